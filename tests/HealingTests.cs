/*
 * Tests the player's heal. It can be started by key or gamepad combination, and it plays the
 * medkit animation with an attached prop. The tests also cover refusal when unhurt or aiming,
 * instant healing, healing over time without the animation, and cancelling by attacking.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using Control = GTA.Control;
using MoreGore;
using Xunit;

namespace MoreGore.Tests
{
    public class HealingTests : GameTest
    {
        /// <summary>
        /// Animation dictionary and name, joined by a space as Player.Anim reports them.
        /// </summary>
        const string MedkitAnim = "amb@prop_human_movie_studio_light@base base";

        static void Wound()
        {
            // 50 damage leaves the player at 150.
            Player.ShotBy(Weapon(Utils.WeaponHash.Pistol), 11816, 50f);
            Tick();
        }

        [Fact]
        public void HealKeyPlaysTheMedkitAnimationAndHeals()
        {
            Load();
            Player.Weapons.Select(Weapon(Utils.WeaponHash.Pistol));
            Wound();
            // The key release starts the animation at once, before any tick. The prop appears on
            // the next tick.
            ScriptHost.KeyUp(Keys.H);
            Assert.Equal(MedkitAnim, Player.Anim);

            Tick();
            Prop medkit = World.Props.Single();
            Assert.Equal("prop_ld_health_pack", medkit.Model.Name);
            Assert.True(medkit.IsAttachedTo(Player));
            Assert.False(Player.Weapons.CurrentWeaponObject.IsVisible);

            // By 1.6 s health has risen and bleeding has stopped, with the medkit still held.
            // About 1.9 s later the medkit is detached and released.
            RunFor(1.6);
            Assert.InRange(Player.Health, 151, 199);
            Assert.False(IsBleeding(Player));
            Assert.True(medkit.IsAttachedTo(Player));

            RunFor(1.9);
            Assert.False(medkit.IsAttached());
            Assert.True(medkit.MarkedNoLongerNeeded);
        }

        [Fact]
        public void GamepadCombinationHealsAsTheKeyDoes()
        {
            Load();
            Wound();
            // The combination only counts while the last input method is the gamepad. The modifier
            // must be held and the button released.
            Game.LastInputMethod = InputMethod.GamePad;
            Game.Pressed.Add((Control)Utils.ControllerKeybinds.DPadRight);
            Game.Released.Add((Control)Utils.ControllerKeybinds.A);
            Tick();
            Assert.Equal(MedkitAnim, Player.Anim);
            Assert.True(World.Props.Single().IsAttachedTo(Player));
        }

        [Fact]
        public void HealIsRefusedWhenUnhurtOrUnable()
        {
            Load();
            // At full health the key does nothing. Once wounded, aiming blocks the heal.
            ScriptHost.KeyUp(Keys.H);
            Tick();
            Assert.Null(Player.Anim);

            Wound();
            Player.IsAiming = true;
            ScriptHost.KeyUp(Keys.H);
            Tick();
            Assert.Null(Player.Anim);
            Assert.Empty(World.Props);
        }

        [Fact]
        public void InstantHealRestoresHealthAtOnceAndStopsTheBleeding()
        {
            Load("Healing.InstantHeal=True", "Healing.PlayHealingAnimation=False");
            Wound();
            // Instant heal works even while aiming, which blocks the normal heal.
            Player.IsAiming = true;
            ScriptHost.KeyUp(Keys.H);
            Tick();
            Assert.Equal(200, Player.Health);
            RunFor(0.15);
            Assert.False(IsBleeding(Player));
            Assert.NotEqual(0, Player.BloodClears);
        }

        [Fact]
        public void WithoutTheAnimationHealingRunsOverTimeUntilFull()
        {
            // Bleeding is off, so only the heal moves health, at 1 per tick: 150 becomes 155 after
            // 5 ticks and 200 before 55.
            Load("Healing.PlayHealingAnimation=False", "Healing.PlayerHealAmount=1", "Other.CanPlayerBleed=False");
            Wound();
            ScriptHost.KeyUp(Keys.H);
            Tick(5);
            Assert.Equal(155, Player.Health);

            Tick(50);
            Assert.Equal(200, Player.Health);
            Assert.NotEqual(0, Player.BloodClears);
            // Once the heal has finished, losing health does not restart it.
            Player.HealthFloat = 150f;
            Tick(5);
            Assert.Equal(150, Player.Health);
        }

        [Fact]
        public void AttackCancelsTheHeal()
        {
            Load();
            Wound();
            ScriptHost.KeyUp(Keys.H);
            Tick();
            // Pressing attack ends the animation within two ticks, drops the medkit and stops any
            // further gain.
            Game.Pressed.Add(Control.Attack);
            Tick(2);
            Assert.Null(Player.Anim);
            Assert.False(World.Props.Single().IsAttached());
            float health = Player.HealthFloat;
            Tick(5);
            Assert.True(Player.HealthFloat <= health);
        }
    }
}
