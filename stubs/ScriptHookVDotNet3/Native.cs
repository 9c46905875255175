// Stand-in for the script hook and the game: native calls, each dispatched by its hash to the in-memory world.
using System;
using System.Globalization;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE = 0xDFD5033FDBA0A9C8,
        APPLY_PED_DAMAGE_PACK = 0x46DF918788CB093F,
        PLAY_PAIN = 0xBC9AE166038A5CEC,
        REQUEST_ANIM_DICT = 0xD3BD40951412FEF6,
        SET_PLAYER_HEALTH_RECHARGE_MULTIPLIER = 0x5DB660B38DD98A31,
        TASK_PLAY_ANIM = 0xEA47FE3719165B94,
        GET_IS_TASK_ACTIVE = 0xB0760331C7AA4155,
        GET_PED_BONE_COORDS = 0x17C07FC640E86B4E,
        GET_PED_LAST_DAMAGE_BONE = 0xD75960F6BD9EA49C,
        GET_ENTITY_ANIM_CURRENT_TIME = 0x346D81500D088F42,
        GET_WEAPONTYPE_GROUP = 0xC3287EE3050FB74C,
        ADD_DECAL = 0xB302244A1839BDAD,
        STOP_CURRENT_PLAYING_SPEECH = 0x7A73D05A607734C7
    }

    public class InputArgument
    {
        public InputArgument(object value)
        {
            Value = value;
        }

        public object Value { get; internal set; }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(uint value) => new InputArgument(value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(double value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Enum value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static implicit operator InputArgument(Player value) => new InputArgument(value);

        internal float Float => Convert.ToSingle(Value, CultureInfo.InvariantCulture);

        internal int Int => Convert.ToInt32(Value, CultureInfo.InvariantCulture);
    }

    public sealed class OutputArgument : InputArgument
    {
        public OutputArgument() : base(null)
        {
        }

        public T GetResult<T>() => Value == null ? default(T) : (T)Value;
    }

    public static class Function
    {
        /// <summary>The melee weapons' hashes: Knife to StoneHatchet, Dagger, Hatchet, KnuckleDuster, Machete and Flashlight.</summary>
        static readonly uint[] meleeWeapons =
        {
            2578778090, 1737195953, 1317494643, 2508868239, 1141786504, 2227010557, 4192643659, 3756226112,
            3441901897, 2484171525, 419712736, 940833800, 2460120199, 4191993645, 3638508604, 3713923289, 2343591895
        };

        public static void Call(Hash hash, params InputArgument[] arguments) => Dispatch(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            object result = Dispatch(hash, arguments);
            return result == null ? default(T) : (T)result;
        }

        static object Dispatch(Hash hash, InputArgument[] a)
        {
            Ped ped = a.Length > 0 ? a[0].Value as Ped : null;
            switch (hash)
            {
                case Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_VEHICLE:
                    return ped.DamagedByVehicle;
                case Hash.APPLY_PED_DAMAGE_PACK:
                    ped.ApplyDamagePack((string)a[1].Value);
                    return null;
                case Hash.PLAY_PAIN:
                    ped.PainSounds.Add(a[1].Int);
                    World.Report($"{ped}: pain {a[1].Int}");
                    return null;
                case Hash.REQUEST_ANIM_DICT:
                    World.AnimDicts.Add((string)a[0].Value);
                    return null;
                case Hash.SET_PLAYER_HEALTH_RECHARGE_MULTIPLIER:
                    ((Player)a[0].Value).RechargeMultiplier = a[1].Float;
                    World.Report($"health recharge multiplier {a[1].Float}");
                    return null;
                case Hash.TASK_PLAY_ANIM:
                    ped.PlayAnim((string)a[1].Value, (string)a[2].Value, a[5].Int);
                    return null;
                case Hash.GET_IS_TASK_ACTIVE:
                    return ped.ActiveTasks.Contains(a[1].Int);
                case Hash.GET_PED_BONE_COORDS:
                    return new EntityBone(ped, a[1].Int).Position + new Vector3(a[2].Float, a[3].Float, a[4].Float);
                case Hash.GET_PED_LAST_DAMAGE_BONE:
                    a[1].Value = ped.LastDamagedBone ?? 0;
                    return ped.LastDamagedBone.HasValue;
                case Hash.GET_ENTITY_ANIM_CURRENT_TIME:
                    return ped.AnimTime((string)a[1].Value, (string)a[2].Value);
                // Only the unarmed and melee groups are told apart here, so any other weapon gives
                // 0 rather than its group in the game.
                case Hash.GET_WEAPONTYPE_GROUP:
                    uint weapon = Convert.ToUInt32(a[0].Value, CultureInfo.InvariantCulture);
                    return weapon == (uint)WeaponCollection.Unarmed ? WeaponGroup.Unarmed : meleeWeapons.Contains(weapon) ? WeaponGroup.Melee : default(WeaponGroup);
                // The decal is only stored, arguments 4 to 9 are ignored, and the returned id is
                // the count of decals so far.
                case Hash.ADD_DECAL:
                    World.Decals.Add(new Decal
                    {
                        Type = a[0].Int,
                        Position = new Vector3(a[1].Float, a[2].Float, a[3].Float),
                        Width = a[10].Float,
                        Height = a[11].Float,
                        Red = a[12].Float,
                        Green = a[13].Float,
                        Blue = a[14].Float,
                        Opacity = a[15].Float,
                        Timeout = a[16].Float
                    });
                    return World.Decals.Count;
                case Hash.STOP_CURRENT_PLAYING_SPEECH:
                    ped.SpeechStops++;
                    World.Report($"{ped}: speech stopped");
                    return null;
                default:
                    // Any native not listed here throws, whereas the script hook passes every hash
                    // on to the game.
                    throw new NotSupportedException($"native {hash} is not in the stand-in");
            }
        }
    }
}
