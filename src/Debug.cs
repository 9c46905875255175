/*
 * Provides in-game cheat-string commands for inspecting and editing the gore settings, and makes
 * sure the settings file exists at startup. The constructor asks Utils to create the XML file when
 * it is absent, then hooks the tick handler. Each tick, once Main.settingsLoaded is true, the
 * handler checks three cheat strings. Two of them act on the player's current weapon through the
 * shared Utils.weaponBleed list, and the third clears the loaded flag to request a reload.
 */
using System;
using System.Linq;
using GTA;
using GTA.UI;
using System.IO;

namespace MoreGore
{
    public class Debug : Script
    {       
        public Debug()
        {                                                                                
            // The path is relative, so it resolves against the process's current directory rather
            // than this script's location.
            if (!File.Exists("scripts/More Gore Settings.xml"))
            {
                Utils.CreateSettings();
                GTA.UI.Notification.Show("More Gore Settings.xml is missing. Please wait a few seconds while its created.");
            }
            Tick += OnTick;
        }
             
        void OnTick(object sender, EventArgs e)
        {
            // No cheat is checked until settings are loaded, so all three codes are ignored while
            // a reload is pending.
            if(Main.settingsLoaded == true)
            {
                // The name is lowercased before the comparison, so the string actually matched is
                // "mgweaponinfo".
                if (Game.WasCheatStringJustEntered("MGWeaponInfo".ToLower()))
                {
                    if (Game.Player.Character.Weapons.Current != null)
                    {
                        // The hash is cast to the mod's own WeaponHash enum to match the list's
                        // Item1; Any and FirstOrDefault then search the same list twice for the
                        // same key.
                        if (Utils.weaponBleed.Any(m => m.Item1 == (Utils.WeaponHash)Game.Player.Character.Weapons.Current.Hash) == true)
                        {
                            var weapon = Utils.weaponBleed.FirstOrDefault(m => m.Item1 == (Utils.WeaponHash)Game.Player.Character.Weapons.Current.Hash);
                            // Item4 and Item5 are read at indexes 0 and 1 as min and max sizes, so
                            // each entry's arrays must hold at least two values.
                            GTA.UI.Notification.Show("~r~Bleed Rate: ~w~" + weapon.Item2 + "\r\n~r~Headshot Bleed Rate: ~w~" + weapon.Item3
                                + "\r\n~r~Blood Size: ~w~\r\nMin= " + weapon.Item4[0] + "\r\nMax= " + weapon.Item4[1]
                                + "\r\n~r~Headshot Blood Size: ~w~\r\nMin= " + weapon.Item5[0] + "\r\nMax= " + weapon.Item5[1]);
                        }
                        else
                        {
                            // Unlisted weapons are shown by their raw hash name, pointing the
                            // player to the add-weapon cheat.
                            GTA.UI.Notification.Show("~r~" + Game.Player.Character.Weapons.Current.Hash.ToString() + "~w~ is missing from More Gore Settings.xml! " +
                        "\r\nUse cheat code ~r~'mgaddweapon'~w~ to add the weapon to More Gore Settings.xml");
                        }
                    }
                }
                if (Game.WasCheatStringJustEntered("MGAddWeapon".ToLower()))
                {
                    if (Game.Player.Character.Weapons.Current != null)
                    {
                        Utils.AddNewWeaponToXML((Utils.WeaponHash)Game.Player.Character.Weapons.Current.Hash);
                    }
                }
                if (Game.WasCheatStringJustEntered("MGReloadSettings".ToLower()))
                {
                    GTA.UI.Notification.Show("More Gore Settings.xml is being reloaded. Please wait a few seconds while all settings get loaded back in.");
                    // Clearing the flag also switches off this handler's own cheat checks until
                    // something sets it true again.
                    Main.settingsLoaded = false;
                }
            }           
        }
    }
}
