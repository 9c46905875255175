/*
 * Lets the player heal, either gradually with an optional medkit animation or instantly, triggered
 * by a key release or a gamepad button pair. The input handlers only start things: they play the
 * animation or restart one of two stopwatches, and the tick loop does the rest. While healingTimer
 * runs, each tick adds playerHealAmount to health and cancels healing on listed controls, on
 * ragdoll or when readiness fails. After 1.5 seconds the player is queued in Main.pedsToRemove,
 * and after 3.323 seconds the timer resets and the medkit is detached. With the animation enabled,
 * seeing the animation play starts the timer, not the input.
 */
using System.Diagnostics;
using System;
using GTA;
using GTA.Native;
using System.Windows.Forms;
using System.Linq;

namespace MoreGore
{
    public class PlayerHealing : Script
    {
        /// <summary>
        /// Runs for the whole gradual heal; Stop pauses it with its elapsed time kept, while Reset
        /// and Restart zero it.
        /// </summary>
        Stopwatch healingTimer = new Stopwatch();
        /// <summary>
        /// Marks a short window, at least 0.1 seconds, during which instant healing keeps health at
        /// maximum.
        /// </summary>
        Stopwatch instantHealTimer = new Stopwatch();
        /// <summary>
        /// These statics are read on every key event and tick, so a new value takes effect on the
        /// next one; canPlayerRegenHealth is read only in the constructor.
        /// </summary>
        public static bool canPlayerRegenHealth;
        public static bool playHealingAnimation;
        public static bool instantHeal;
        public static bool clearBloodDamageAtFullHealth;
        public static float playerHealAmount;
        public static System.Windows.Forms.Keys playerHealKey;
        public static Utils.ControllerKeybinds playerHealButtonModifier;
        public static Utils.ControllerKeybinds playerHealButton;
        /// <summary>
        /// Pressing or releasing any of these while healing on foot cancels the heal instead of
        /// being blocked.
        /// </summary>
        GTA.Control[] disabledControlsWhileHealing = new GTA.Control[] { GTA.Control.Attack, GTA.Control.Attack2, GTA.Control.VehicleExit, GTA.Control.Aim, GTA.Control.Jump };
        GTA.Control[] disabledControlsWhileHealingInVehicle = new GTA.Control[] { GTA.Control.VehicleExit, GTA.Control.VehicleAim };
        /// <summary>
        /// A null value tells the tick loop that no medkit has been spawned yet for the current
        /// animation.
        /// </summary>
        public static Prop medkit;  
        
        public PlayerHealing()
        {
            
            // Requests the dictionary once up front so the later TASK_PLAY_ANIM calls can find the
            // clip.
            Function.Call(Hash.REQUEST_ANIM_DICT, "amb@prop_human_movie_studio_light@base");
            // Deletes a health pack prop found within 2 units of the right hand bone, so a medkit
            // left near the hand does not stay there.
            if (World.GetClosestProp(Game.Player.Character.Bones[Bone.SkelRightFinger30].Position, 2) != null && World.GetClosestProp(Game.Player.Character.Bones[Bone.SkelRightFinger30].Position, 2).Model == "prop_ld_health_pack")
            {
                World.GetClosestProp(Game.Player.Character.Bones[Bone.SkelRightFinger30].Position, 2).Delete();
            }
            // Applies the regen setting once, from whatever value the static holds when this
            // script is constructed.
            if (!canPlayerRegenHealth)
            {
                Function.Call(Hash.SET_PLAYER_HEALTH_RECHARGE_MULTIPLIER, Game.Player, 0f);
            }
            else
            {
                Function.Call(Hash.SET_PLAYER_HEALTH_RECHARGE_MULTIPLIER, Game.Player, 1f);
            }
            Tick += OnTick;
            KeyUp += OnKeyUp;
        }
        void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == playerHealKey)
            {
                // Readiness is checked only here and in the gamepad path, so the start conditions
                // belong to Utils.IsReadyForHealing.
                if (Utils.IsReadyForHealing() == true)
                {
                    if(playHealingAnimation == true)
                    {
                        if (Game.Player.Character.IsInVehicle() == false)
                        {
                            // A time of zero or less means the clip isn't playing, which stops a
                            // second press from restarting it mid-way.
                            if (Utils.GetAnimTime("amb@prop_human_movie_studio_light@base", "base") <= 0)
                            {                              
                                // Plays the clip with a 4000 ms duration; the timer is not started
                                // here but by the tick loop once it sees the clip running.
                                Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "amb@prop_human_movie_studio_light@base", "base", 5f, 5f, 4000, 48, 0f, 0, 0, 0);
                            }
                        }
                        else
                        {
                            // In a vehicle the clip is skipped and the heal starts straight away,
                            // with the animation setting still on.
                            healingTimer.Restart();
                        }
                    }               
                    else
                    {                      
                        if (instantHeal == false)
                        {
                            healingTimer.Restart();
                        }
                        else
                        {
                            instantHealTimer.Restart();
                        }
                    }
                }
            }
        }
        void OnTick(object sender, EventArgs e)
        {
            // Mirrors OnKeyUp for controllers: the modifier must be held when the main button is
            // released, and only while the gamepad was the last input used.
            if(Game.LastInputMethod == InputMethod.GamePad)
            {
                if (Game.IsControlPressed((GTA.Control)playerHealButtonModifier) && Game.IsControlJustReleased((GTA.Control)playerHealButton))
                {
                    if (Utils.IsReadyForHealing() == true)
                    {
                        if (playHealingAnimation == true)
                        {
                            if (Game.Player.Character.IsInVehicle() == false)
                            {
                                if (Utils.GetAnimTime("amb@prop_human_movie_studio_light@base", "base") <= 0)
                                {
                                    Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, "amb@prop_human_movie_studio_light@base", "base", 5f, 5f, 4000, 48, 0f, 0, 0, 0);
                                }
                            }
                            else
                            {
                                healingTimer.Restart();
                            }
                        }
                        else
                        {
                            if (instantHeal == false)
                            {
                                healingTimer.Restart();
                            }
                            else
                            {
                                instantHealTimer.Restart();
                            }
                        }
                    }
                }
            }
            if (instantHeal == true)
            {
                if (instantHealTimer.IsRunning == true)
                {
                    Game.Player.Character.Health = Game.Player.Character.MaxHealth;                    
                    // Elapsed.Milliseconds is never negative, so the player is queued for removal
                    // on every tick the timer runs, once they have an entry in
                    // pedWoundBleedRateTimers.
                    if (instantHealTimer.Elapsed.Milliseconds >= 0)
                    {
                        if (Main.pedWoundBleedRateTimers.Any(m => m.Key.Item1 == Game.Player.Character) == true)
                        {
                            // The Contains check stops the player from being added twice while the
                            // window lasts several ticks.
                            if (Main.pedsToRemove.Contains(Game.Player.Character) == false)
                            {
                                Main.pedsToRemove.Add(Game.Player.Character);
                            }
                        }
                    }                
                    // About 0.1 seconds of forced full health passes before blood is cleared and
                    // the timer reset, which ends the instant heal.
                    if (instantHealTimer.Elapsed.TotalSeconds >= 0.1f)
                    {
                        if (clearBloodDamageAtFullHealth == true)
                        {
                            Game.Player.Character.ClearBloodDamage();
                        }
                        instantHealTimer.Reset();                       
                    }                                                             
                }
            }   
            if (playHealingAnimation == true)
            {
                // Healing follows the animation itself: while the clip plays, the weapon is
                // hidden, the timer started if idle and a medkit spawned if there is none.
                if (Utils.GetAnimTime("amb@prop_human_movie_studio_light@base", "base") > 0)
                {
                    if (Game.Player.Character.Weapons.CurrentWeaponObject != null)
                    {
                        Game.Player.Character.Weapons.CurrentWeaponObject.IsVisible = false;
                    }
                    if (healingTimer.IsRunning == false)
                    {
                        healingTimer.Restart();
                    }
                    if (medkit == null)
                    {
                        Utils.SpawnMedkit();
                    }
                }
                else
                {
                    // When the clip is not playing, the weapon is made visible again on every
                    // tick, including ticks with no heal in progress.
                    if (Game.Player.Character.Weapons.CurrentWeaponObject != null)
                    {
                        Game.Player.Character.Weapons.CurrentWeaponObject.IsVisible = true;
                    }                                                
                }
            }
            if (healingTimer.IsRunning == true)
            {
                if (playHealingAnimation == true)
                {
                    if (Game.Player.Character.IsInVehicle() == false)
                    {
                        foreach (var control in disabledControlsWhileHealing)
                        {
                            // Ragdoll is tested inside the loop, so a ragdolling player cancels
                            // the heal on the first control checked, whatever that control is.
                            if (Game.IsControlJustReleased(control) || Game.IsControlPressed(control) || Game.Player.Character.IsRagdoll == true)
                            {
                                if (control == GTA.Control.VehicleExit)
                                {
                                    // Exit input alone doesn't cancel; it cancels only when the
                                    // native reports task 160 active for the player.
                                    if (Function.Call<bool>(Hash.GET_IS_TASK_ACTIVE, Game.Player.Character, 160) == true)
                                    {
                                        Game.Player.Character.Task.ClearAnimation("amb@prop_human_movie_studio_light@base", "base");
                                        // Stop keeps the elapsed time and makes IsRunning false,
                                        // but the rest of this block still runs once in the
                                        // current tick.
                                        healingTimer.Stop();
                                    }
                                }
                                else if (control != GTA.Control.VehicleExit)
                                {
                                    Game.Player.Character.Task.ClearAnimation("amb@prop_human_movie_studio_light@base", "base");
                                    healingTimer.Stop();
                                }
                            }
                        }
                        // If the readiness conditions fail mid-heal, the clip and timer stop just
                        // as for a cancelling control.
                        if (Utils.IsReadyForHealing() == false)
                        {
                            Game.Player.Character.Task.ClearAnimation("amb@prop_human_movie_studio_light@base", "base");
                            healingTimer.Stop();
                        }
                    }
                    else
                    {
                        foreach (var control in disabledControlsWhileHealingInVehicle)
                        {
                            if (Game.IsControlJustReleased(control) || Game.IsControlPressed(control) || Game.Player.Character.IsRagdoll == true)
                            {
                                if (control == GTA.Control.VehicleExit)
                                {
                                    // In a vehicle nothing clears the clip, since none was played;
                                    // exit cancels only while the native reports task 2 active.
                                    if (Function.Call<bool>(Hash.GET_IS_TASK_ACTIVE, Game.Player.Character, 2) == true)
                                    {
                                        healingTimer.Stop();
                                    }
                                }
                                else if (control != GTA.Control.VehicleExit)
                                {                                  
                                    healingTimer.Stop();
                                }
                            }
                        }
                    }
                }
                if (Game.Player.Character.Health < Game.Player.Character.MaxHealth)
                {
                    // Health grows by playerHealAmount per tick, not per second; for example, from
                    // 150 of 200 with an amount of 2, about 25 ticks reach full.
                    Game.Player.Character.HealthFloat += playerHealAmount;
                }                              
                // The float step can overshoot the maximum, so health is clamped back the same
                // tick.
                if (Game.Player.Character.Health > Game.Player.Character.MaxHealth)
                {
                    Game.Player.Character.Health = Game.Player.Character.MaxHealth;
                }
                if (Game.Player.Character.Health == Game.Player.Character.MaxHealth)
                {
                    if (clearBloodDamageAtFullHealth == true)
                    {
                        Game.Player.Character.ClearBloodDamage();
                    }
                    // Without the animation the heal ends as soon as health is full; with it, the
                    // timer keeps running to the 3.323-second end.
                    if (playHealingAnimation == false)
                    {
                        healingTimer.Reset();
                    }
                }             
                // After 1.5 seconds the player's wound bleeding is queued for removal, once per
                // heal because of the Contains check.
                if (healingTimer.Elapsed.TotalSeconds >= 1.5f)
                {
                    if (Main.pedWoundBleedRateTimers.Any(m => m.Key.Item1 == Game.Player.Character) == true)
                    {
                        if (Main.pedsToRemove.Contains(Game.Player.Character) == false)
                        {
                            Main.pedsToRemove.Add(Game.Player.Character);
                        }
                    }
                }
                // 3.323 seconds marks the end of a full animated heal, after which the medkit is
                // detached; an unanimated heal that never reaches full health also stops here.
                if (healingTimer.Elapsed.TotalSeconds >= 3.323f)
                {
                    healingTimer.Reset();
                    Utils.DetachMedkit();
                }
            }
            else
            {
                // Runs on every idle tick, so Utils.DetachMedkit is called repeatedly even when no
                // medkit is attached.
                Utils.DetachMedkit();
            }

        }
    }
}
