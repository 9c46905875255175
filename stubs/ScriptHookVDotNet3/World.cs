// Stand-in for the script hook and the game: a small in-memory world on flat ground at height 0.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public sealed class Decal
    {
        public int Type;
        public Vector3 Position;
        public float Width, Height, Red, Green, Blue, Opacity, Timeout;
    }

    public static class World
    {
        public static readonly List<Ped> Peds = new List<Ped>();
        public static readonly List<Vehicle> Vehicles = new List<Vehicle>();
        public static readonly List<Prop> Props = new List<Prop>();
        public static readonly List<Decal> Decals = new List<Decal>();
        public static readonly HashSet<string> AnimDicts = new HashSet<string>();
        static readonly List<Tuple<Ped, Vehicle>> forOneFrame = new List<Tuple<Ped, Vehicle>>();

        static World()
        {
            Reset();
        }

        /// <summary>Each change the scripts make to the world, told as a line.</summary>
        public static Action<string> Log;

        public static Player Player { get; private set; }

        /// <summary>A new world: only the player, at full health, unarmed, at the origin.</summary>
        public static void Reset()
        {
            Entity.lastHandle = 0;
            Peds.Clear();
            Vehicles.Clear();
            Props.Clear();
            Decals.Clear();
            AnimDicts.Clear();
            forOneFrame.Clear();
            UI.Notification.Shown.Clear();
            Player = new Player(CreatePed(new Vector3(0f, 0f, 0f), true));
        }

        public static Ped CreatePed(Vector3 position, bool isPlayer = false)
        {
            var ped = new Ped(position, isPlayer);
            Peds.Add(ped);
            return ped;
        }

        public static Ped[] GetAllPeds() => Peds.ToArray();

        public static Vehicle GetClosestVehicle(Vector3 position, float radius) => GetNearbyVehicles(position, radius).OrderBy(v => v.Position.DistanceTo(position)).FirstOrDefault();

        public static Vehicle[] GetNearbyVehicles(Vector3 position, float radius) => Vehicles.Where(v => v.Position.DistanceTo(position) <= radius).ToArray();

        public static Prop GetClosestProp(Vector3 position, float radius) => Props.Where(p => p.Position.DistanceTo(position) <= radius).OrderBy(p => p.Position.DistanceTo(position)).FirstOrDefault();

        /// <summary>
        /// Here dynamic and placeOnGround are ignored, so the prop stays at the given position,
        /// whereas the script hook would set it on the ground when asked.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            var prop = new Prop(model, position);
            Props.Add(prop);
            Report($"{prop} created at {position}");
            return prop;
        }

        public static float GetGroundHeight(Vector3 position) => 0f;

        internal static void Report(string line) => Log?.Invoke(line);

        internal static void Remove(Entity entity)
        {
            Peds.Remove(entity as Ped);
            Vehicles.Remove(entity as Vehicle);
            Props.Remove(entity as Prop);
        }

        /// <summary>A hit holds for the next frame: the ped's ragdoll, speed and collision, and the vehicle that hit it.</summary>
        internal static void AddForOneFrame(Ped ped, Vehicle vehicle)
        {
            forOneFrame.Add(Tuple.Create(ped, vehicle));
            if (vehicle != null)
            {
                Vehicles.Add(vehicle);
            }
        }

        internal static void EndTick()
        {
            foreach (var hit in forOneFrame)
            {
                hit.Item1.IsRagdoll = false;
                hit.Item1.Speed = 0f;
                hit.Item1.HasCollided = false;
                Vehicles.Remove(hit.Item2);
            }
            forOneFrame.Clear();
        }
    }
}
