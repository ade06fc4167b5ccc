// The host's part: does what ScriptHookVDotNet and the player's controller do in GTA V, on the stand-in of stubs/ScriptHookVDotNet2.
using System;
using System.Collections.Generic;
using System.Globalization;
using GTA;
using GTA.Math;

namespace HeistHost
{
    public static class Program
    {
        /// <summary>
        /// Arguments come in pairs, so "--seed 7 --dlc a --dlc b" gives seed 7 and two DLC names. A
        /// lone last argument is skipped, and a seed that is not an integer makes int.Parse throw.
        /// </summary>
        public static void Main(string[] args)
        {
            int? seed = null;
            List<string> dlcs = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
                if (args[i] == "--dlc") dlcs.Add(args[i + 1]);
            }

            Start(seed, dlcs.ToArray());
            string line;
            while ((line = Console.ReadLine()) != null) Run(line);
        }

        public static void Start(int? seed, params string[] dlcs)
        {
            Stage.Reset(PedHash.Franklin, new Vector3(-118.9f, 6455.2f, 31.4641f), seed, dlcs);
            MapObject(-1185205679, new Vector3(-104.6049f, 6473.444f, 31.7953f));
            MapObject(-353187150, new Vector3(-110.5f, 6464.9f, 31.985f));
            MapObject(-1666470363, new Vector3(-112.4f, 6463.1f, 31.985f));
            MapObject(-1184592117, new Vector3(-108.9147f, 6469.105f, 31.9103f));
            // The script is built last, so the four props above already exist when its constructor
            // runs.
            new PaletoBankHeist.Main();
        }

        /// <summary>
        /// The switch key is the first word plus the word count, so "goto 1 2 3" matches goto4 and
        /// "goto door" matches goto2, and a wrong count lands in default. A line that cannot be
        /// carried out prints why and runs no frame; any other runs one frame, or N frames for
        /// "wait N".
        /// </summary>
        public static void Run(string line)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are comments and run no frame.
            if (words.Length == 0 || words[0].StartsWith("#")) return;

            string problem = null;
            float x, y, z;
            int number = 1;
            Entity entity = words.Length == 2 ? Stage.Find(words[1]) : null;
            switch (words[0] + words.Length)
            {
                case "goto4":
                    if (Read(words[1], out x) && Read(words[2], out y) && Read(words[3], out z)) Game.Player.Character.Position = new Vector3(x, y, z);
                    else problem = "cannot read: " + line;
                    break;
                case "goto2":
                    if (entity != null) Game.Player.Character.Position = entity.Position;
                    else problem = "no " + words[1] + " here";
                    break;
                case "aim2":
                    if (entity is Ped) Stage.Target(entity);
                    else problem = "no " + words[1] + " here";
                    break;
                case "press2":
                    // Enum.IsDefined matches names exactly, so "press Context" works but "press
                    // context" or "press 0" is rejected.
                    if (Enum.IsDefined(typeof(Control), words[1])) Stage.Press((Control)Enum.Parse(typeof(Control), words[1]));
                    else problem = "cannot read: " + line;
                    break;
                case "shoot1": Stage.Shoot(); break;
                case "die1": Stage.Die(); break;
                case "event2": Stage.FireAnimEvent(words[1]); break;
                case "wanted2":
                case "wait2":
                    // The wanted and wait commands share the integer check; "wanted 3" sets the
                    // level and then still runs one frame.
                    if (!int.TryParse(words[1], out number)) problem = "cannot read: " + line;
                    else if (words[0] == "wanted") Game.Player.WantedLevel = number;
                    break;
                default: problem = "cannot read: " + line; break;
            }

            if (problem != null)
            {
                Console.WriteLine(problem);
                return;
            }
            // A "wait 0" or a negative count runs no frame.
            for (int frame = words[0] == "wait" ? number : 1; frame > 0; frame--) Stage.RunFrame();
        }

        private static void MapObject(int model, Vector3 position)
        {
            World.CreateProp(model, position, new Vector3(), false, false).FreezePosition = true;
        }

        private static bool Read(string word, out float number)
        {
            // Invariant culture keeps "31.4" readable where the local decimal separator is a
            // comma.
            return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
