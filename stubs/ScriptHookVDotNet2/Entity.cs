// Stand-in for ScriptHookVDotNet's entities, tasks, blips and models: GTA V's world reduced to what Main.cs reads back.
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public class Entity
    {
        internal const int ClipFrames = 60;

        internal string animDict;
        internal string animClip;
        internal int animFrames;
        internal int scene;
        internal string sceneDict;
        internal string sceneClip;

        internal Entity(Model model, Vector3 position, Vector3 rotation)
        {
            Model = model;
            Position = position;
            Rotation = rotation;
            IsVisible = true;
            HasCollision = true;
            World.entities.Add(this);
        }

        public Model Model { get; private set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public bool FreezePosition { get; set; }
        public bool IsVisible { get; set; }
        public bool HasCollision { get; set; }
        public bool IsInvincible { get; set; }
        public bool IsPersistent { get; set; }

        public Blip CurrentBlip
        {
            get { return World.blips.Find(blip => blip.entity == this) ?? new Blip(this); }
        }

        public Blip AddBlip()
        {
            Blip blip = new Blip(this);
            World.blips.Add(blip);
            return blip;
        }

        public void Delete()
        {
            World.entities.Remove(this);
        }

        /// <summary>
        /// Does nothing here; in the game this lets the engine clean the entity up, but here it
        /// stays in the world until Delete.
        /// </summary>
        public void MarkAsNoLongerNeeded()
        {
        }

        internal void Play(string dict, string clip, bool loop)
        {
            animDict = dict;
            animClip = clip;
            // A one-shot clip counts as playing for a fixed 60 frames whatever its real length,
            // and a looped one plays until cleared.
            animFrames = loop ? -1 : ClipFrames;
        }

        internal bool IsPlaying(string dict, string clip)
        {
            Scene running;
            return (animDict == dict && animClip == clip && animFrames != 0)
                || (sceneDict == dict && sceneClip == clip && World.scenes.TryGetValue(scene, out running) && running.phase < 1f);
        }
    }

    public class Prop : Entity
    {
        internal Prop(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
        }
    }

    public class Ped : Entity
    {
        internal const float WalkPace = 0.025f;

        internal bool cowering;
        internal bool dead;
        internal List<Step> steps = new List<Step>();
        internal Dictionary<int, int> variations = new Dictionary<int, int>();

        internal Ped(Model model, Vector3 position, Vector3 rotation) : base(model, position, rotation)
        {
            Task = new Tasks(this);
            Weapons = new WeaponCollection();
        }

        public Tasks Task { get; private set; }
        public WeaponCollection Weapons { get; private set; }
        public bool CanBeTargetted { get; set; }
        public bool AlwaysKeepTask { get; set; }
        public bool BlockPermanentEvents { get; set; }

        public bool IsShooting
        {
            get { return World.shooting && this == Game.Player.Character; }
        }

        public bool IsDead
        {
            get { return dead; }
        }

        public int GetBoneIndex(Bone bone)
        {
            return (int)bone;
        }

        /// <summary>
        /// Empty here, so the ped's clothing never changes, unlike ScriptHookVDotNet, which picks
        /// random component variations.
        /// </summary>
        public void RandomizeOutfit()
        {
        }

        internal void FollowSteps()
        {
            while (steps.Count > 0 && steps[0].goal == null)
            {
                Play(steps[0].dict, steps[0].clip, steps[0].loop);
                steps.RemoveAt(0);
            }
            if (steps.Count == 0) return;

            Vector3 goal = steps[0].goal.Value;
            float distance = Position.DistanceTo(goal);
            if (distance <= WalkPace)
            {
                Position = goal;
                steps.RemoveAt(0);
            }
            else
            {
                float part = WalkPace / distance;
                Position = new Vector3(Position.X + (goal.X - Position.X) * part, Position.Y + (goal.Y - Position.Y) * part, Position.Z + (goal.Z - Position.Z) * part);
            }
        }
    }

    internal class Step
    {
        internal string dict;
        internal string clip;
        internal bool loop;
        internal Vector3? goal;
    }

    public class Tasks
    {
        private readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void PlayAnimation(string animDict, string animName)
        {
            ped.Play(animDict, animName, false);
        }

        /// <summary>
        /// The duration is ignored: the ped cowers until its tasks are cleared rather than for the
        /// given time.
        /// </summary>
        public void Cower(int duration)
        {
            ped.cowering = true;
        }

        public void ClearAll()
        {
            ped.animClip = null;
            ped.sceneClip = null;
            ped.steps.Clear();
            ped.cowering = false;
        }

        public void ClearAllImmediately()
        {
            ClearAll();
        }
    }

    public class WeaponCollection
    {
        /// <summary>
        /// Empty here, whereas the game would switch the ped's current weapon.
        /// </summary>
        public void Select(WeaponHash weapon)
        {
        }
    }

    public class Blip
    {
        internal readonly Entity entity;

        internal Blip(Entity entity)
        {
            this.entity = entity;
        }

        public BlipSprite Sprite { get; set; }
        public BlipColor Color { get; set; }
        public bool IsShortRange { get; set; }
        public bool IsFlashing { get; set; }
        public float Scale { get; set; }
        public string Name { get; set; }

        internal string Label
        {
            get { return Name ?? (entity == null ? "map" : World.NameOf(entity.Model)); }
        }

        public bool Exists()
        {
            return World.blips.Contains(this);
        }

        public void Remove()
        {
            World.blips.Remove(this);
        }
    }

    public struct Model
    {
        internal readonly int hash;

        public Model(int hash)
        {
            this.hash = hash;
        }

        public Model(string name) : this(World.Joaat(name))
        {
            World.names[hash] = name;
        }

        /// <summary>
        /// Any nonzero hash counts as valid here, where the game checks that the model exists.
        /// </summary>
        public bool IsValid
        {
            get { return hash != 0; }
        }

        public bool IsInCdImage
        {
            get { return hash != 0; }
        }

        public bool IsLoaded
        {
            get { return World.models.Contains(hash); }
        }

        /// <summary>
        /// Loads at once and ignores the timeout.
        /// </summary>
        public void Request(int timeout)
        {
            World.models.Add(hash);
        }

        public void MarkAsNoLongerNeeded()
        {
            World.models.Remove(hash);
        }

        public static implicit operator Model(int hash)
        {
            return new Model(hash);
        }

        public static implicit operator Model(string name)
        {
            return new Model(name);
        }

        public static implicit operator Model(PedHash hash)
        {
            return new Model(unchecked((int)hash));
        }

        public static bool operator ==(Model left, Model right)
        {
            return left.hash == right.hash;
        }

        public static bool operator !=(Model left, Model right)
        {
            return left.hash != right.hash;
        }

        public override bool Equals(object obj)
        {
            return obj is Model && ((Model)obj).hash == hash;
        }

        public override int GetHashCode()
        {
            return hash;
        }
    }
}
