// Stand-in for ScriptHookVDotNet's Script and ScriptSettings: the host raises Tick once a frame through Stage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        protected Script()
        {
            Stage.scripts.Add(this);
        }

        public event EventHandler Tick;
        /// <summary>
        /// Never raised in this stub.
        /// </summary>
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Returns at once here, whereas ScriptHookVDotNet pauses the script for about the given
        /// milliseconds.
        /// </summary>
        public static void Wait(int ms)
        {
        }

        public static void Yield()
        {
        }

        internal void OnTick()
        {
            if (Tick != null) Tick(this, EventArgs.Empty);
        }
    }

    public class ScriptSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static ScriptSettings Load(string filename)
        {
            ScriptSettings settings = new ScriptSettings();
            if (!File.Exists(filename)) return settings;

            string section = "";
            foreach (string line in File.ReadAllLines(filename))
            {
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2).Trim();
                }
                else if (equals > 0)
                {
                    settings.values[section + "]" + text.Substring(0, equals).Trim()] = text.Substring(equals + 1).Trim();
                }
            }
            return settings;
        }

        public T GetValue<T>(string section, string name, T defaultvalue)
        {
            string text;
            if (!values.TryGetValue(section + "]" + name, out text)) return defaultvalue;

            try
            {
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultvalue;
            }
            catch (OverflowException)
            {
                return defaultvalue;
            }
        }
    }
}
