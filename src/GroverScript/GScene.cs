using System.Collections.Generic;

namespace Seldatec.Grover.GroverScript
{
    /// <summary>
    /// One scene of the script: how long it lasts, how far it overlaps the scene before, where it
    /// jumps back to, and its effects in script order.
    /// </summary>
    public class GScene : GScriptableObject
    {
        private List<GEffectNode> m_effects = new List<GEffectNode>();

        /// <summary>
        /// Duration and Overlap are whole script seconds.
        /// </summary>
        public int Duration { get; set; }
        public int Overlap { get; set; }
        public string Label { get; set; }
        public string GotoLabel { get; set; }

        public List<GEffectNode> Effects
        {
            get { return m_effects; }
        }
    }
}
