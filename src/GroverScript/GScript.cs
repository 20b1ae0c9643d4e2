using System;
using System.Collections.Generic;

namespace Seldatec.Grover.GroverScript
{
    /// <summary>
    /// The timeline script: screen settings and the scenes in script order. One statement a line;
    /// blank lines and lines starting with # are skipped, keywords ignore case, and a line whose
    /// first word holds '=' is a parameter of the current effect.
    /// </summary>
    public class GScript
    {
        private List<GScene> m_scenes = new List<GScene>();

        // The scene and the effect that the following lines apply to, while parsing.
        private GScene m_scene;
        private GEffectNode m_effect;

        public string ScreenTitle { get; private set; }
        public int ScreenWidth { get; private set; }
        public int ScreenHeight { get; private set; }
        public bool Fullscreen { get; private set; }
        public bool DebugEnable { get; private set; }
        public bool DebugVerbose { get; private set; }

        public List<GScene> Scenes
        {
            get { return m_scenes; }
        }

        public GScript(string script)
        {
            ScreenTitle = "";
            ScreenWidth = 800;
            ScreenHeight = 480;

            string[] lines = script.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                try
                {
                    ParseLine(lines[i].Trim());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Timeline line " + (i + 1) + ": " + lines[i].Trim(), ex);
                }
            }

            // $width and $height in values follow the screen size.
            GVars.SetWidth(ScreenWidth);
            GVars.SetHeight(ScreenHeight);
        }

        private void ParseLine(string line)
        {
            if (line == "" || line.StartsWith("#")) return;

            string[] words = line.Split(new char[] { ' ', '\t' }, 2);
            string rest = (words.Length > 1) ? words[1].Trim() : "";

            if (words[0].Contains("="))
            {
                int eq = line.IndexOf('=');
                Current(m_effect).AddCommand(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                return;
            }

            string[] args = rest.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0].ToLower())
            {
                case "title":
                    ScreenTitle = rest;
                    break;
                case "screen":
                    ScreenWidth = int.Parse(args[0]);
                    ScreenHeight = int.Parse(args[1]);
                    break;
                case "fullscreen":
                    Fullscreen = bool.Parse(rest);
                    break;
                case "debug":
                    DebugEnable = bool.Parse(rest);
                    break;
                case "verbose":
                    DebugVerbose = bool.Parse(rest);
                    break;
                case "setvar":
                    GVars.Add(args[0], args[1]);
                    break;
                case "scene":
                    m_scene = new GScene() { Duration = int.Parse(args[0]), Label = (args.Length > 1) ? args[1] : "" };
                    m_effect = null;
                    m_scenes.Add(m_scene);
                    break;
                case "overlap":
                    Current(m_scene).Overlap = int.Parse(rest);
                    break;
                case "goto":
                    Current(m_scene).GotoLabel = rest;
                    break;
                case "comment":
                    ((GScriptableObject)m_effect ?? Current(m_scene)).RuntimeDebugComment = rest;
                    break;
                case "effect":
                    m_effect = new GEffectNode() { Name = rest };
                    Current(m_scene).Effects.Add(m_effect);
                    break;
                default:
                    throw new ApplicationException("Unknown statement");
            }
        }

        /// <summary>
        /// Throws when a statement needs a scene or an effect and none has been started.
        /// </summary>
        private static T Current<T>(T target) where T : GScriptableObject
        {
            if (target == null)
            {
                throw new ApplicationException("No " + typeof(T).Name + " to apply this to");
            }
            return target;
        }
    }
}
