using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Seldatec.Grover.GroverScript;

namespace Seldatec.Grover
{
    /// <summary>
    /// Makes the effect that a script node names, from every EffectBase subclass in the program.
    /// </summary>
    public class EffectFactory
    {
        private static Dictionary<string, Type> s_effects;

        private GGraphics m_graphics;
        private ContentManager m_content;

        public EffectFactory(GGraphics graphics, ContentManager content)
        {
            m_graphics = graphics;
            m_content = content;

            // The table is static, so it is built only by the first factory made. The graphics and
            // content passed to later factories never change it.
            if (s_effects == null)
            {
                s_effects = new Dictionary<string, Type>();
                foreach (Type type in typeof(EffectBase).Assembly.GetTypes())
                {
                    if (type.IsSubclassOf(typeof(EffectBase)) && !type.IsAbstract)
                    {
                        // One instance is made only to read its Name, so every concrete subclass
                        // needs a parameterless constructor. Two classes with the same Name make
                        // Add throw.
                        s_effects.Add(((EffectBase)Activator.CreateInstance(type)).Name, type);
                    }
                }
            }
        }

        /// <summary>
        /// The effect runs for its scene's time, unless start= or end= give script seconds after
        /// the scene's start.
        /// </summary>
        public EffectBase Create(GEffectNode node, TimeScene scene)
        {
            Type type;
            // The lookup uses the default comparer, so effect names are case-sensitive.
            if (!s_effects.TryGetValue(node.Name, out type))
            {
                throw new ApplicationException("Unknown effect: " + node.Name);
            }

            EffectBase effect = (EffectBase)Activator.CreateInstance(type);
            effect.GSParams = node;
            effect.Sprites = scene.Sprites;
            effect.Content = m_content;
            effect.Graphics = m_graphics;
            effect.StartTime = scene.StartTime;
            effect.EndTime = scene.EndTime;
            if (node.HasParameter("start"))
            {
                // start= and end= are seconds from the scene's start, not from the timeline's. The
                // cast to long drops any fraction of a tick.
                effect.StartTime = scene.StartTime + (long)(node.GetValueAsFloat("start") * TimeLine.TimelineMultiplier);
            }
            if (node.HasParameter("end"))
            {
                effect.EndTime = scene.StartTime + (long)(node.GetValueAsFloat("end") * TimeLine.TimelineMultiplier);
            }
            // Setup runs last, so it sees the final times and every parameter.
            effect.Setup();
            return effect;
        }
    }
}
