// Stand-in for the script hook and the game: the entities of the in-memory world and what is done to them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GTA.Math;
using GTA.NaturalMotion;

namespace GTA
{
    public struct Model
    {
        public Model(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static implicit operator Model(string name) => new Model(name);

        public static bool operator ==(Model a, Model b) => string.Equals(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);

        public static bool operator !=(Model a, Model b) => !(a == b);

        public override bool Equals(object obj) => obj is Model other && this == other;

        public override int GetHashCode() => (Name ?? "").ToLowerInvariant().GetHashCode();

        public override string ToString() => Name;
    }

    public abstract class Entity
    {
        internal static int lastHandle;
        readonly HashSet<WeaponHash> damagedBy = new HashSet<WeaponHash>();
        bool exists = true;
        bool visible = true;

        protected Entity(Model model, Vector3 position)
        {
            Handle = ++lastHandle;
            Model = model;
            Position = position;
        }

        public int Handle { get; }

        public Model Model { get; }

        public Vector3 Position { get; set; }

        public float HealthFloat { get; set; } = 200;

        public int Health
        {
            get => (int)HealthFloat;
            set => HealthFloat = value;
        }

        public int MaxHealth { get; set; } = 200;

        /// <summary>The game's health scale: at 100 or below an entity is dead.</summary>
        public bool IsDead => Health <= 100;

        public float Speed { get; set; }

        public bool IsInAir { get; set; }

        public bool HasCollided { get; set; }

        public bool IsPersistent { get; set; }

        public bool MarkedNoLongerNeeded { get; private set; }

        public bool DamagedByVehicle { get; internal set; }

        public Entity AttachedTo { get; private set; }

        public bool IsVisible
        {
            get => visible;
            set
            {
                if (visible != value)
                {
                    World.Report($"{this} {(value ? "shown" : "hidden")}");
                }
                visible = value;
            }
        }

        /// <summary>
        /// In this stub the flag turns false only through Delete, whereas the script hook asks the
        /// game whether the entity still exists.
        /// </summary>
        public bool Exists() => exists;

        public void Delete()
        {
            exists = false;
            World.Remove(this);
            World.Report($"{this} deleted");
        }

        public void MarkAsNoLongerNeeded() => MarkedNoLongerNeeded = true;

        public bool IsAttached() => AttachedTo != null;

        public bool IsAttachedTo(Entity entity) => AttachedTo == entity;

        /// <summary>
        /// The position and rotation offsets are ignored here, unlike the script hook, which passes
        /// them to the game to place the attached entity relative to the bone.
        /// </summary>
        public void AttachTo(EntityBone bone, Vector3 position, Vector3 rotation)
        {
            AttachedTo = bone.Owner;
            World.Report($"{this} attached to {bone.Owner} bone {bone.Index}");
        }

        public void Detach()
        {
            World.Report($"{this} detached from {AttachedTo}");
            AttachedTo = null;
        }

        public bool HasBeenDamagedBy(WeaponHash weapon) => damagedBy.Contains(weapon);

        public bool HasBeenDamagedByAnyWeapon() => damagedBy.Count > 0;

        public void ClearLastWeaponDamage()
        {
            damagedBy.Clear();
            DamagedByVehicle = false;
        }

        internal void RecordWeaponDamage(WeaponHash weapon) => damagedBy.Add(weapon);
    }

    public sealed class Vehicle : Entity
    {
        public Vehicle(Vector3 position, float speed) : base("vehicle", position)
        {
            Speed = speed;
        }

        public override string ToString() => $"vehicle {Handle}";
    }

    public sealed class Prop : Entity
    {
        public Prop(Model model, Vector3 position) : base(model, position)
        {
        }

        public override string ToString() => $"prop {Model} {Handle}";
    }

    public sealed class EntityBone
    {
        public EntityBone(Entity owner, int index)
        {
            Owner = owner;
            Index = index;
        }

        public Entity Owner { get; }

        public int Index { get; }

        /// <summary>A bone stands at a fixed offset from its entity: the head bones above it, the right hand beside it.</summary>
        public Vector3 Position
        {
            get
            {
                switch (Index)
                {
                    case 31086:
                    case 39317:
                    case 24532:
                        return Owner.Position + new Vector3(0f, 0f, 0.65f);
                    case (int)Bone.SkelRightFinger30:
                        return Owner.Position + new Vector3(0.3f, 0.1f, 0.1f);
                    default:
                        return Owner.Position;
                }
            }
        }
    }

    public sealed class PedBoneCollection
    {
        readonly Ped ped;

        internal PedBoneCollection(Ped ped)
        {
            this.ped = ped;
        }

        public EntityBone this[Bone bone] => new EntityBone(ped, (int)bone);

        public void ClearLastDamaged() => ped.LastDamagedBone = null;
    }

    public sealed class Weapon
    {
        internal Weapon(WeaponHash hash)
        {
            Hash = hash;
        }

        public WeaponHash Hash { get; }
    }

    public sealed class WeaponCollection
    {
        public const WeaponHash Unarmed = (WeaponHash)0xA2719263;
        readonly Ped ped;

        internal WeaponCollection(Ped ped)
        {
            this.ped = ped;
            Select(Unarmed);
        }

        public Weapon Current { get; private set; }

        /// <summary>The object of the weapon in the ped's hand; none when unarmed.</summary>
        public Prop CurrentWeaponObject { get; private set; }

        public void Select(WeaponHash hash)
        {
            Current = new Weapon(hash);
            CurrentWeaponObject = hash == Unarmed ? null : new Prop("weapon " + (uint)hash, ped.Position);
        }
    }

    public sealed class PedTasks
    {
        readonly Ped ped;

        internal PedTasks(Ped ped)
        {
            this.ped = ped;
        }

        public void ClearAnimation(string dict, string name)
        {
            if (ped.AnimTime(dict, name) > 0)
            {
                ped.ClearAnim();
                World.Report($"{ped}: anim {dict} {name} cleared");
            }
        }
    }

    public sealed class Ped : Entity
    {
        readonly Stopwatch animClock = new Stopwatch();
        string anim;
        int animMilliseconds;

        public Ped(Vector3 position, bool isPlayer) : base("ped", position)
        {
            IsPlayer = isPlayer;
            Bones = new PedBoneCollection(this);
            Weapons = new WeaponCollection(this);
            Task = new PedTasks(this);
            Euphoria = new Euphoria(this);
        }

        public bool IsPlayer { get; }

        public bool CanWrithe { get; set; } = true;

        public bool InVehicle { get; set; }

        public bool IsInTrain { get; set; }

        public bool IsRagdoll { get; set; }

        public bool IsGettingUp { get; set; }

        public bool IsClimbing { get; set; }

        public bool IsAiming { get; set; }

        public bool IsStopped => Speed == 0;

        public PedBoneCollection Bones { get; }

        public WeaponCollection Weapons { get; }

        public PedTasks Task { get; }

        public Euphoria Euphoria { get; }

        public int? LastDamagedBone { get; internal set; }

        /// <summary>Task indices the game runs on the ped, such as 160 entering a vehicle or 2 leaving one.</summary>
        public HashSet<int> ActiveTasks { get; } = new HashSet<int>();

        public List<string> DamagePacks { get; } = new List<string>();

        public List<int> PainSounds { get; } = new List<int>();

        public int SpeechStops { get; internal set; }

        public int BloodClears { get; private set; }

        /// <summary>The anim playing, as "dict name": one plays for its duration or until cleared.</summary>
        public string Anim => animClock.ElapsedMilliseconds < animMilliseconds ? anim : null;

        public bool IsInVehicle() => InVehicle;

        public void ClearBloodDamage()
        {
            BloodClears++;
            DamagePacks.Clear();
            World.Report($"{this}: blood damage cleared");
        }

        /// <summary>A weapon hit: the ped is hurt on the bone and the weapon is recorded.</summary>
        public void ShotBy(WeaponHash weapon, int bone, float damage)
        {
            Hurt(bone, damage);
            RecordWeaponDamage(weapon);
        }

        /// <summary>A vehicle at the speed hits the ped, which ragdolls; the vehicle stands there for the next frame.</summary>
        public void HitByVehicle(float speed, int bone, float damage)
        {
            Hurt(bone, damage);
            DamagedByVehicle = true;
            IsRagdoll = true;
            World.AddForOneFrame(this, new Vehicle(Position, speed));
        }

        /// <summary>The ped ragdolls at the speed and collides, for the next frame.</summary>
        public void Fall(float speed, int bone, float damage)
        {
            Hurt(bone, damage);
            IsRagdoll = true;
            Speed = speed;
            HasCollided = true;
            World.AddForOneFrame(this, null);
        }

        public override string ToString() => IsPlayer ? "player" : $"ped {Handle}";

        internal void PlayAnim(string dict, string name, int milliseconds)
        {
            anim = dict + " " + name;
            animMilliseconds = milliseconds;
            animClock.Restart();
            World.Report($"{this}: anim {anim} started for {milliseconds} ms");
        }

        /// <summary>The share of the anim's duration played so far; 0 when it is not playing.</summary>
        internal float AnimTime(string dict, string name)
        {
            if (Anim != dict + " " + name)
            {
                return 0f;
            }
            return (float)(animClock.Elapsed.TotalMilliseconds / animMilliseconds);
        }

        internal void ClearAnim() => animMilliseconds = 0;

        internal void ApplyDamagePack(string pack)
        {
            DamagePacks.Add(pack);
            World.Report($"{this}: damage pack {pack}");
        }

        void Hurt(int bone, float damage)
        {
            HealthFloat -= damage;
            LastDamagedBone = bone;
        }
    }
}

namespace GTA.NaturalMotion
{
    public sealed class Euphoria
    {
        internal Euphoria(Ped ped)
        {
            InjuredOnGround = new InjuredOnGroundHelper(ped);
        }

        public InjuredOnGroundHelper InjuredOnGround { get; }
    }

    public sealed class InjuredOnGroundHelper
    {
        readonly Ped ped;

        internal InjuredOnGroundHelper(Ped ped)
        {
            this.ped = ped;
        }

        public bool StrongRollForce { get; set; }

        public int Starts { get; private set; }

        /// <summary>
        /// This stub only counts and reports the start and ignores StrongRollForce, whereas the
        /// script hook sends the behaviour to the ped's NaturalMotion.
        /// </summary>
        public void Start(int duration)
        {
            Starts++;
            World.Report($"{ped}: euphoria injured on ground started ({duration} ms)");
        }
    }
}
