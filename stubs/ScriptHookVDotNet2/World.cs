// Stand-in for ScriptHookVDotNet's World, Game, Player and UI: GTA V's one world, kept as static state, moving on a frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        internal const float SceneStep = 0.005f;

        internal static List<Entity> entities;
        internal static List<Blip> blips;
        internal static HashSet<int> models;
        internal static Dictionary<int, string> names = new Dictionary<int, string>();
        internal static HashSet<string> dicts;
        internal static Dictionary<int, Scene> scenes;
        internal static int lastScene;
        internal static Dictionary<int, List<Step>> sequences;
        internal static int lastSequence;
        internal static Random random;
        internal static HashSet<int> dlcs;
        internal static HashSet<Control> pressed = new HashSet<Control>();
        internal static Entity target;
        internal static bool shooting;
        internal static HashSet<int> animEvents = new HashSet<int>();
        internal static int fakeWantedLevel;

        public static Blip CreateBlip(Vector3 position)
        {
            Blip blip = new Blip(null);
            blips.Add(blip);
            return blip;
        }

        /// <summary>
        /// Both overloads ignore dynamic and placeOnGround, so the prop stays at the given height.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            return new Prop(model, position, new Vector3());
        }

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            return new Prop(model, position, rotation);
        }

        public static Ped CreatePed(Model model, Vector3 position, float heading)
        {
            return new Ped(model, position, new Vector3(0f, 0f, heading));
        }

        public static Prop[] GetNearbyProps(Vector3 position, float radius)
        {
            return entities.OfType<Prop>().Where(prop => prop.Position.DistanceTo(position) <= radius).ToArray();
        }

        internal static void Reset(int? seed, string[] dlcnames)
        {
            entities = new List<Entity>();
            blips = new List<Blip>();
            models = new HashSet<int>();
            dicts = new HashSet<string>();
            scenes = new Dictionary<int, Scene>();
            lastScene = 0;
            sequences = new Dictionary<int, List<Step>>();
            lastSequence = 0;
            random = seed.HasValue ? new Random(seed.Value) : new Random();
            dlcs = new HashSet<int>(dlcnames.Select(Joaat));
            fakeWantedLevel = 0;
        }

        internal static void MoveOn()
        {
            foreach (Scene scene in scenes.Values)
            {
                // At rate 1 a scene gains 0.005 a frame and ends after 200 frames, whatever its
                // clips' real length.
                scene.phase = System.Math.Min(1f, scene.phase + scene.rate * SceneStep);
            }
            foreach (Entity entity in entities)
            {
                if (entity.animFrames > 0) entity.animFrames--;
                if (entity is Ped) ((Ped)entity).FollowSteps();
            }
            pressed.Clear();
            target = null;
            shooting = false;
            animEvents.Clear();
        }

        internal static int Joaat(string name)
        {
            uint hash = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        internal static string NameOf(Model model)
        {
            string name;
            return names.TryGetValue(model.hash, out name) ? name : model.hash.ToString();
        }
    }

    internal class Scene
    {
        internal float phase;
        internal float rate = 1f;
    }

    public static class Game
    {
        public static Player Player { get; internal set; }

        public static InputMode CurrentInputMode
        {
            // Always keyboard and mouse here, unlike the game, which reports a pad while one is in
            // use.
            get { return InputMode.MouseAndKeyboard; }
        }
    }

    public class Player
    {
        internal Player(Ped character)
        {
            Character = character;
        }

        public Ped Character { get; private set; }
        /// <summary>
        /// Only stored here, whereas the game would change the player's real wanted level.
        /// </summary>
        public int WantedLevel { get; set; }
        public int Money { get; set; }
    }

    public static class UI
    {
        public static void ShowSubtitle(string message)
        {
            Stage.Show("subtitle", message);
        }

        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static void ShowSubtitle(string message, int duration)
        {
            Stage.Show("subtitle", message);
        }

        public static void Notify(string message)
        {
            Console.WriteLine("notification: " + message);
        }
    }
}
