// Stand-in for the script hook and the game: vectors, notifications and the enums the scripts name.
using System.Collections.Generic;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float DistanceTo(Vector3 other)
        {
            float dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
            return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public override string ToString() => $"({X:0.##}, {Y:0.##}, {Z:0.##})";
    }
}

namespace GTA.UI
{
    public static class Notification
    {
        /// <summary>Every message shown since the world was reset, oldest first.</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// The script hook shows the message on screen and returns a handle, but this stub returns
        /// nothing, ignores blinking and only records and reports the text.
        /// </summary>
        public static void Show(string message, bool blinking = false)
        {
            Shown.Add(message);
            World.Report("notification: " + message);
        }
    }
}

namespace GTA
{
    public enum Bone
    {
        SkelRightFinger30 = 64096
    }

    public enum WeaponHash : uint
    {
    }

    public enum WeaponGroup : uint
    {
        Unarmed = 0xA00FC1E4,
        Melee = 0xD49321D4
    }

    public enum Control
    {
        Jump = 22,
        Attack = 24,
        Aim = 25,
        VehicleAim = 68,
        VehicleExit = 75,
        Attack2 = 257
    }

    public enum InputMethod
    {
        MouseAndKeyboard,
        GamePad
    }
}
