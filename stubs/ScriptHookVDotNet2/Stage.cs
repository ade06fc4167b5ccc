// Stand-in's host-facing side: what ScriptHookVDotNet and the player's controller do to GTA V's world, and the player's screen on standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class Stage
    {
        internal static List<Script> scripts = new List<Script>();
        internal static string help;
        internal static List<string> texts = new List<string>();
        private static Dictionary<string, string> shown = new Dictionary<string, string>();
        private static List<Blip> shownBlips = new List<Blip>();

        public static IEnumerable<Entity> Entities
        {
            get { return World.entities; }
        }

        public static void Reset(PedHash player, Vector3 position, int? seed, params string[] dlcs)
        {
            World.Reset(seed, dlcs);
            scripts.Clear();
            shown.Clear();
            shownBlips.Clear();
            Game.Player = new Player(World.CreatePed(player, position, 0f));
        }

        public static void RunFrame()
        {
            foreach (Script script in scripts.ToArray())
            {
                script.OnTick();
            }

            Show("help", help);
            Show("hud", texts.Count > 0 ? string.Join(" | ", texts) : null);
            foreach (Blip blip in World.blips.Except(shownBlips))
            {
                Console.WriteLine("blip added: " + blip.Label);
            }
            foreach (Blip blip in shownBlips.Except(World.blips))
            {
                Console.WriteLine("blip removed: " + blip.Label);
            }
            shownBlips = World.blips.ToList();
            Show("money", Game.Player.Money.ToString());
            Show("wanted level", Game.Player.WantedLevel.ToString());
            Show("fake wanted level", World.fakeWantedLevel.ToString());
            help = null;
            texts.Clear();

            World.MoveOn();
        }

        public static void Press(Control control)
        {
            World.pressed.Add(control);
        }

        public static void Target(Entity entity)
        {
            World.target = entity;
        }

        public static void Shoot()
        {
            World.shooting = true;
        }

        public static void FireAnimEvent(string name)
        {
            World.animEvents.Add(World.Joaat(name));
        }

        public static void Die()
        {
            Game.Player.Character.dead = true;
        }

        public static Entity Find(string model)
        {
            int hash = World.Joaat(model);
            return World.entities.Find(entity => entity.Model.hash == hash);
        }

        public static bool IsCowering(Ped ped)
        {
            return ped.cowering;
        }

        public static int Variation(Ped ped, int component)
        {
            int drawable;
            ped.variations.TryGetValue(component, out drawable);
            return drawable;
        }

        internal static void Show(string what, string text)
        {
            string last;
            shown.TryGetValue(what, out last);
            if (text == last) return;

            shown[what] = text;
            if (text != null) Console.WriteLine(what + ": " + text);
        }
    }
}
