namespace Seldatec.Grover.GroverScript
{
    /// <summary>
    /// What every script statement block shares: the name it was given and the comment shown in
    /// the debug overlay when it runs.
    /// </summary>
    public class GScriptableObject
    {
        /// <summary>
        /// For an effect, its type, matched against EffectBase.Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Empty when the script gives no comment.
        /// </summary>
        public string RuntimeDebugComment { get; set; }

        public GScriptableObject()
        {
            Name = "";
            RuntimeDebugComment = "";
        }
    }
}
