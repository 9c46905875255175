/*
 * Tests the bleeding cycle. A pistol shot opens a wound, and the host's ticks then drip blood
 * decals, drain health, put badly hurt peds on the ground, and drop the wound when the ped dies or
 * is healed. Each ped is placed at its own X, so the decals it leaves can be picked out by
 * position.
 */
using System.Linq;
using GTA;
using MoreGore;
using Xunit;

namespace MoreGore.Tests
{
    public class BleedingTests : GameTest
    {
        /// <summary>
        /// Shoots a new ped standing at x with a pistol. Peds start at 200 health, so 20 damage
        /// leaves 180 before any bleeding.
        /// </summary>
        static Ped Shot(float x, int bone, float damage)
        {
            Ped ped = AddPed(x);
            ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), bone, damage);
            return ped;
        }

        [Fact]
        public void WoundsDripColouredDecalsSizedByBoneAndDrainHealth()
        {
            // Colour and opacity are written as 0 to 255 and come back divided by 255, so 102, 51
            // and 204 become 0.4, 0.2 and 0.8. The timeout passes through unchanged.
            Load("BloodAppearance.Red=102", "BloodAppearance.Green=51", "BloodAppearance.Blue=0", "BloodAppearance.Opacity=204", "BloodAppearance.Timeout=7");
            Ped body = Shot(5f, Spine, 20f), head = Shot(8f, Head, 20f);
            // RunFor ticks about every 16 ms. Over 0.3 s that is enough ticks for both wounds to
            // drip.
            RunFor(0.3);

            Assert.All(World.Decals, d =>
            {
                Assert.Equal((int)Utils.DecalTypes.splatters_blood2, d.Type);
                // The peds stand at Z 0, and every decal lands at that height.
                Assert.Equal(0f, d.Position.Z);
                Assert.Equal(new[] { 0.4f, 0.2f, 0f, 0.8f, 7f }, new[] { d.Red, d.Green, d.Blue, d.Opacity, d.Timeout });
            });
            var bodyDecals = World.Decals.Where(d => d.Position.X == 5f).ToList();
            var headDecals = World.Decals.Where(d => d.Position.X == 8f).ToList();
            Assert.NotEmpty(bodyDecals);
            Assert.NotEmpty(headDecals);
            // These bounds match the pistol's body and headshot blood sizes that the weapon info
            // cheat reports.
            Assert.All(bodyDecals, d => Assert.InRange(d.Width, 0.05f, 0.25f));
            Assert.All(headDecals, d => Assert.InRange(d.Height, 0.2f, 0.45f));
            // Below 180 shows the wound drained health after the 20 damage. Above 170 keeps that
            // drain small over 0.3 s.
            Assert.InRange(body.HealthFloat, 170f, 179.999f);
            Assert.InRange(head.HealthFloat, 170f, 179.999f);
        }

        [Fact]
        public void PlayerDrainsByPlayerHealthLossRateAndPedsByHealthLossRate()
        {
            // A ped loss rate of 0 holds the ped at exactly 180, while the player, on its own
            // rate, falls below that.
            Load("BleedOut.HealthLossRate=0", "BleedOut.PlayerHealthLossRate=100");
            Ped ped = Shot(5f, Spine, 20f);
            Player.ShotBy(Weapon(Utils.WeaponHash.Pistol), Spine, 20f);
            RunFor(0.3);
            Assert.Equal(180f, ped.HealthFloat);
            Assert.InRange(Player.HealthFloat, 100f, 179.9f);
        }

        [Fact]
        public void LowHealthPedGoesInjuredOnGroundOnlyWithWrithingOff()
        {
            Load();
            // 95 damage leaves 105 health, which is low enough to start InjuredOnGround. 20 damage
            // leaves 180, which is not.
            Ped low = Shot(5f, Spine, 95f), high = Shot(8f, Spine, 20f);
            RunFor(0.2);
            Assert.NotEqual(0, low.Euphoria.InjuredOnGround.Starts);
            Assert.True(low.Euphoria.InjuredOnGround.StrongRollForce);
            // Pain audio is off by default, so no sound plays until the reload below turns it on.
            Assert.Empty(low.PainSounds);
            Assert.Equal(0, high.Euphoria.InjuredOnGround.Starts);

            Reload("Other.CanPedPlayInjuredPainAudio=True");
            RunFor(0.2);
            Assert.Contains(27, low.PainSounds);

            // With writhing allowed, the InjuredOnGround start count stops rising. Restarts happen
            // only while writhing is off.
            Reload("Other.CanPedWrithe=True");
            int starts = low.Euphoria.InjuredOnGround.Starts;
            RunFor(0.2);
            Assert.Equal(starts, low.Euphoria.InjuredOnGround.Starts);
        }

        [Fact]
        public void DeadPedStopsSpeakingAndLosesItsWoundsOnceStill()
        {
            Load();
            Ped ped = Shot(5f, Spine, 60f);
            // The fall after the shot leaves the ped dead on the first tick, and its speech is
            // stopped exactly once.
            ped.Fall(10f, Spine, 40f);
            Tick();
            Assert.True(ped.IsDead);
            Assert.Equal(1, ped.SpeechStops);
            Assert.True(IsBleeding(ped));

            // One more tick clears the dead ped's bleed timers and its wound entry.
            Tick();
            Assert.False(IsBleeding(ped));
            Assert.False(HasWound(ped, Spine));
        }

        [Fact]
        public void WoundOfAPedBackAtFullHealthIsDropped()
        {
            Load();
            Ped ped = Shot(5f, Spine, 20f);
            Tick();
            // Setting health back to the full 200 is enough to remove the wound on the next tick.
            ped.HealthFloat = 200f;
            Tick();
            Assert.False(IsBleeding(ped));
        }

        [Fact]
        public void PedInAVehicleBleedsWithoutDecals()
        {
            Load();
            Ped ped = Shot(5f, Spine, 20f);
            // A ped in a vehicle leaves no decals but still loses health.
            ped.InVehicle = true;
            RunFor(0.3);
            Assert.Empty(World.Decals);
            Assert.True(ped.HealthFloat < 180f);
        }
    }
}
