/*
 * Tests how vehicle hits, falls and weapon hits become damage packs on the ped and wounds in
 * Main.pedWoundBleedRates, keyed by ped and bone. The theories set the speed boundaries of each
 * tier, and the facts cover stacking hits, one-time face packs and the player's own settings.
 */
using System;
using System.Linq;
using GTA;
using MoreGore;
using Xunit;

namespace MoreGore.Tests
{
    public class DamageTests : GameTest
    {
        /// <summary>Vehicle hits and falls: packs by the speed tier, a wound from the bleed speed on.</summary>
        static void AssertHit(Action<Ped> hit, int packs, double rate)
        {
            Load();
            Ped ped = AddPed();
            hit(ped);
            Tick();
            Assert.Equal(packs, ped.DamagePacks.Count);
            // Only the top tier gives four packs, and one of them is "Fall".
            if (packs == 4)
            {
                Assert.Contains("Fall", ped.DamagePacks);
            }
            // A rate of 0 in the data means no wound is expected.
            Assert.Equal(rate, HasWound(ped, Spine) ? Rate(ped, Spine) : 0);
        }

        /// <summary>
        /// Under 15 nothing happens. From 15 to 24.9 there are two packs and no wound, and the
        /// wound starts at exactly 25. At 45 the tier is still one pack, while 45.1 gives four.
        /// Rates are 60 at 25, 90 at 30 and 115 at 45 and 45.1.
        /// </summary>
        [Theory]
        [InlineData(30f, 1, 90)]
        [InlineData(14.9f, 0, 0)]
        [InlineData(24.9f, 2, 0)]
        [InlineData(25f, 2, 60)]
        [InlineData(45f, 1, 115)]
        [InlineData(45.1f, 4, 115)]
        public void VehicleHitGivesPacksBySpeedTierAndAWoundFromTheBleedSpeed(float speed, int packs, double rate)
        {
            AssertHit(ped => ped.HitByVehicle(speed, Spine, 10f), packs, rate);
        }

        /// <summary>
        /// Falls use the same shape with their own numbers: 30 gives rate 40, and 40 and 46 give
        /// rate 60.
        /// </summary>
        [Theory]
        [InlineData(30f, 1, 40)]
        [InlineData(15f, 0, 0)]
        [InlineData(24.9f, 2, 0)]
        [InlineData(40f, 1, 60)]
        [InlineData(46f, 4, 60)]
        public void FallGivesPacksBySpeedTierAndAWoundFromTheBleedSpeed(float speed, int packs, double rate)
        {
            AssertHit(ped => ped.Fall(speed, Spine, 10f), packs, rate);
        }

        [Fact]
        public void FallThatLastsSeveralTicksCountsOnce()
        {
            Load();
            Ped ped = AddPed();
            ped.Fall(30f, Spine, 10f);
            // Ragdoll, collision and speed are set again after each tick, as if the fall
            // continues. It still adds one pack and one wound at the single-fall rate of 40.
            for (int i = 0; i < 4; i++)
            {
                Tick();
                ped.IsRagdoll = ped.HasCollided = true;
                ped.Speed = 30f;
            }
            Assert.Single(ped.DamagePacks);
            Assert.Equal(new[] { Tuple.Create(ped, Spine) }, Main.pedWoundBleedRates.Keys);
            Assert.Equal(40, Rate(ped, Spine));
        }

        [Fact]
        public void WeaponHitOpensAWoundWithBodyOrHeadshotValues()
        {
            Load();
            // Only Spine gets the body rate of 30. Head and the two other bone ids all get the
            // headshot rate of 70.
            foreach (int bone in new[] { Spine, Head, 39317, 24532 })
            {
                Ped ped = AddPed();
                ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), bone, 20f);
                Tick();
                Assert.Equal(bone == Spine ? 30 : 70, Rate(ped, bone));
                // Gunshots open wounds but add no damage packs.
                Assert.Empty(ped.DamagePacks);
            }
        }

        [Fact]
        public void ExplosiveWeaponAddsSevenPacks()
        {
            Load();
            Ped ped = AddPed();
            ped.ShotBy(Weapon(Utils.WeaponHash.RPG), Spine, 50f);
            Tick();
            Assert.Equal(7, ped.DamagePacks.Count);
            Assert.Equal("Explosion_Large", ped.DamagePacks.Last());
        }

        [Fact]
        public void FirstUnarmedOrMeleeHeadHitAddsFacePacks()
        {
            Load();
            // An unarmed head hit adds one pack, and a knife head hit adds a second face pack. A
            // knife hit on the spine adds none.
            Ped punched = AddPed(), stabbed = AddPed(8f), cut = AddPed(11f);
            punched.ShotBy(Weapon(Utils.WeaponHash.Unarmed), Head, 5f);
            stabbed.ShotBy(Weapon(Utils.WeaponHash.Knife), Head, 5f);
            cut.ShotBy(Weapon(Utils.WeaponHash.Knife), Spine, 5f);
            Tick();
            Assert.Equal(new[] { "TD_MELEE_FRONT" }, punched.DamagePacks);
            Assert.Equal(new[] { "TD_MELEE_FRONT", "Splashback_Face_0" }, stabbed.DamagePacks);
            Assert.Empty(cut.DamagePacks);

            // A second knife hit to the head adds nothing, so the face packs are applied only on
            // the first hit.
            stabbed.ShotBy(Weapon(Utils.WeaponHash.Knife), Head, 5f);
            Tick();
            Assert.Equal(2, stabbed.DamagePacks.Count);
        }

        [Fact]
        public void AnotherHitOnTheSameBoneRaisesTheRate()
        {
            Load();
            Ped ped = AddPed();
            ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), Spine, 20f);
            Tick();
            ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), Spine, 20f);
            Tick();
            ped.ShotBy(Weapon(Utils.WeaponHash.Pistol), Head, 20f);
            Tick();
            // Two 30 hits on the same bone add up to 60. The head wound is a separate key with its
            // own 70.
            Assert.Equal(60, Rate(ped, Spine));
            Assert.Equal(70, Rate(ped, Head));
        }

        [Fact]
        public void PlayerBleedsFromHitsOnlyWithCanPlayerBleed()
        {
            // With bleeding off, the player still gets packs: none from the shot and one each from
            // the vehicle hit and the fall at speed 30, which makes 2.
            Load("Other.CanPlayerBleed=False");
            HitPlayerThreeWays();
            Assert.False(IsBleeding(Player));
            Assert.Equal(2, Player.DamagePacks.Count);

            Reload("Other.CanPlayerBleed=True");
            HitPlayerThreeWays();
            // With bleeding on, each hit keeps its own rate: 30 for the body shot, 90 for the
            // vehicle hit at 30 and 40 for the fall at 30.
            Assert.Equal(30, Rate(Player, Spine));
            Assert.Equal(90, Rate(Player, Head));
            Assert.Equal(40, Rate(Player, 0));
        }

        static void HitPlayerThreeWays()
        {
            Player.ShotBy(Weapon(Utils.WeaponHash.Pistol), Spine, 20f);
            Tick();
            Player.HitByVehicle(30f, Head, 10f);
            Tick();
            Player.Fall(30f, 0, 10f);
            Tick();
        }

        [Fact]
        public void PedsWritheOnlyWithCanPedWrithe()
        {
            Load();
            Ped ped = AddPed();
            Tick();
            // Writhing is off for everyone by default. After the reload only the ped is checked.
            Assert.False(ped.CanWrithe);
            Assert.False(Player.CanWrithe);

            Reload("Other.CanPedWrithe=True");
            Tick();
            Assert.True(ped.CanWrithe);
        }
    }
}
