/*
 * Tests how settings are created, loaded and used. They cover writing a default file, loading on
 * the first tick, falling back from bad bindings, reading weapons by name or number, retrying when
 * the file is locked, health regeneration, and the three chat cheats. Start alone writes the file,
 * while the first Tick reads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GTA;
using MoreGore;
using Xunit;

namespace MoreGore.Tests
{
    public class SettingsTests : GameTest
    {
        static XmlDocument ReadSettings()
        {
            var document = new XmlDocument();
            document.Load(SettingsFile);
            return document;
        }

        [Fact]
        public void MissingSettingsFileIsWrittenWithEveryDefaultAndAnExistingOneIsKept()
        {
            // Start, with no tick, writes the missing file with six sections and one weapon per
            // name in WeaponHashForXMLCreation, and says the file was missing.
            Start();

            XmlDocument settings = ReadSettings();
            Assert.Equal(new[] { "Healing", "Other", "BloodAppearance", "BleedOut", "Vehicles", "FallsNCollisions" },
                settings.SelectNodes("//Options/*").Cast<XmlNode>().Select(n => n.Name));
            Assert.Equal("H", settings.SelectSingleNode("//Options/Healing").Attributes["PlayerHealKey"].Value);
            Assert.Equal(Enum.GetNames(typeof(Utils.WeaponHashForXMLCreation)),
                settings.SelectNodes("//Weapons/Weapon").Cast<XmlNode>().Select(n => n.Attributes["Hash"].Value));
            Assert.Contains(Notifications, n => n.Contains("is missing"));

            // A second Start keeps the edited file and sends no notification.
            Edit("Healing.PlayerHealKey=J");
            Notifications.Clear();
            Start();
            Assert.Equal("J", ReadSettings().SelectSingleNode("//Options/Healing").Attributes["PlayerHealKey"].Value);
            Assert.Empty(Notifications);
        }

        [Fact]
        public void FirstTickLoadsTheSettingsAndPedsAreHandledOnlyAfterIt()
        {
            Start();
            // The edits made between Start and the first tick are the values that get loaded.
            Edit("Healing.PlayerHealKey=J", "Vehicles.MinimumSpeed=12", "BloodAppearance.Red=80");
            Ped ped = AddPed();
            ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), 11816, 20);

            Tick();
            Assert.True(Main.settingsLoaded);
            Assert.Equal(Keys.J, PlayerHealing.playerHealKey);
            Assert.Equal(12f, Main.minVehSpeed);
            Assert.Equal(80f, Main.bloodR);
            Assert.Equal(Enum.GetValues(typeof(Utils.WeaponHashForXMLCreation)).Length, Utils.weaponBleed.Count);
            // The shot made before settings load is not turned into a wound on the loading tick.
            // It becomes one on the next tick.
            Assert.False(HasWound(ped, 11816));

            Tick();
            Assert.True(HasWound(ped, 11816));
        }

        [Fact]
        public void BadBindingsFallBackAndWeaponsAreReadByNameOrNumber()
        {
            Start();
            // Each unknown name falls back to its default (H, DPadRight, A) and sends its own
            // notification.
            Edit("Healing.PlayerHealKey=NoSuchKey", "Healing.PlayerHealButtonModifier=NoSuchButton", "Healing.PlayerHealButton=Nope");
            XmlDocument settings = ReadSettings();
            XmlNode weapons = settings.SelectSingleNode("//Weapons");
            XmlNode pistol = settings.SelectSingleNode("//Weapon[@Hash='Pistol']");
            // Two copies of the pistol entry are added: one keyed by Ball's numeric hash, which is
            // accepted with rate 12, and one keyed by an unknown name, which is rejected.
            foreach (string hash in new[] { ((uint)Utils.WeaponHash.Ball).ToString(), "Blaster" })
            {
                XmlNode weapon = pistol.Clone();
                weapon.Attributes["Hash"].Value = hash;
                weapon.Attributes["BleedRate"].Value = "12";
                weapons.AppendChild(weapon);
            }
            settings.Save(SettingsFile);

            Tick();

            Assert.Equal(Keys.H, PlayerHealing.playerHealKey);
            Assert.Equal(Utils.ControllerKeybinds.DPadRight, PlayerHealing.playerHealButtonModifier);
            Assert.Equal(Utils.ControllerKeybinds.A, PlayerHealing.playerHealButton);
            Assert.Contains("NoSuchKey is not a valid key!", Notifications);
            Assert.Contains(Notifications, n => n.StartsWith("NoSuchButton is not a valid button!"));
            Assert.Contains(Notifications, n => n.StartsWith("Nope is not a valid button!"));
            Assert.Equal(12, Utils.WeaponHash.Ball.GetWeaponBaseBleedRate());
            Assert.Contains(Notifications, n => n.StartsWith("Blaster is not a valid weapon"));
        }

        [Fact]
        public void LockedSettingsFileIsLoadedOnALaterTick()
        {
            Start();
            // Holding the file with FileShare.None makes that tick's load fail. The next tick
            // after the lock is released succeeds.
            using (new FileStream(SettingsFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Tick();
                Assert.False(Main.settingsLoaded);
            }
            Tick();
            Assert.True(Main.settingsLoaded);
        }

        [Fact]
        public void HealthRegenerationFollowsTheLoadedSetting()
        {
            Load("Healing.CanPlayerRegenHealth=True");
            // Regeneration on sets RechargeMultiplier to 1, and off sets it to 0.
            Assert.Equal(1f, Game.Player.RechargeMultiplier);

            Reload("Healing.CanPlayerRegenHealth=False");
            Assert.Equal(0f, Game.Player.RechargeMultiplier);
        }

        [Fact]
        public void WeaponInfoCheatShowsTheHeldWeaponOrSaysItIsMissing()
        {
            Load();
            Player.Weapons.Select(Weapon(Utils.WeaponHash.Pistol));
            Game.CheatEntered = "mgweaponinfo";
            Tick();
            string info = Notifications.Last();
            // The pistol shows rate 30 and headshot rate 70. Its body and head size ranges appear
            // on separate lines, joined by CRLF.
            Assert.Contains("~r~Bleed Rate: ~w~30", info);
            Assert.Contains("~r~Headshot Bleed Rate: ~w~70", info);
            Assert.Contains("Min= 0.05\r\nMax= 0.25", info);
            Assert.Contains("Min= 0.2\r\nMax= 0.45", info);

            Player.Weapons.Select(Weapon(Utils.WeaponHash.Ball));
            // The cheat text matches regardless of case. A weapon not in the file gets a message
            // pointing to mgaddweapon.
            Game.CheatEntered = "MGWeaponInfo";
            Tick();
            Assert.Contains("is missing from More Gore Settings.xml", Notifications.Last());
            Assert.Contains("mgaddweapon", Notifications.Last());
        }

        [Fact]
        public void AddWeaponCheatAddsTheHeldWeaponOnceAndReloads()
        {
            Load();
            Player.Weapons.Select(Weapon(Utils.WeaponHash.Ball));
            Game.CheatEntered = "mgaddweapon";
            Tick();
            XmlNode ball = ReadSettings().SelectSingleNode("//Weapon[@Hash='Ball']");
            // The added entry holds the same rates and sizes the pistol shows above, and the
            // settings reload, so Ball has them in memory at once.
            Assert.Equal(new[] { "30", "0.05", "0.25", "70", "0.2", "0.45" },
                new[] { "BleedRate", "BloodSizeMinimum", "BloodSizeMaximum", "HeadshotBleedRate", "HeadshotBloodSizeMinimum", "HeadshotBloodSizeMaximum" }.Select(a => ball.Attributes[a].Value));
            Assert.Contains("has been added to More Gore Settings.xml", Notifications.Last());
            Assert.Equal(30, Utils.WeaponHash.Ball.GetWeaponBaseBleedRate());
            Assert.Equal(new[] { 0.2f, 0.45f }, Utils.WeaponHash.Ball.GetHeadshotBleedSizes());

            // Adding the same weapon again is refused, and the file keeps a single Ball entry.
            Game.CheatEntered = "mgaddweapon";
            Tick();
            Assert.Equal("Weapon already exists!", Notifications.Last());
            Assert.Single(ReadSettings().SelectNodes("//Weapon[@Hash='Ball']").Cast<XmlNode>());
        }

        [Fact]
        public void ReloadCheatAppliesTheEditedFile()
        {
            Load();
            // An edit made after loading has no effect until the reload cheat reads the file
            // again.
            Edit("BleedOut.HealthLossRate=5");
            Game.CheatEntered = "mgreloadsettings";
            Tick();
            Assert.Contains("is being reloaded", Notifications.Last());
            Assert.True(Main.settingsLoaded);
            Assert.Equal(5f, Main.bleedoutHealthLossRate);
        }
    }
}
