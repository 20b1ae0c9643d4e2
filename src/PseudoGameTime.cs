using Microsoft.Xna.Framework;

namespace Seldatec.Grover
{
    /// <summary>
    /// The timeline's clock, in microseconds: TimeLine.TimelineMultiplier ticks make one script
    /// second. It only moves when Update is called, so it can be held or rewound.
    /// </summary>
    public static class PseudoGameTime
    {
        public static long Time { get; private set; }

        public static void Change(long time)
        {
            Time = time;
        }

        /// <summary>
        /// Adds the frame's elapsed game time.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            Time += gameTime.ElapsedGameTime.Ticks / 10;
        }
    }
}
