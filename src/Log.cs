/*
 * Accepts a message and discards it; Out has no effect.
 */
namespace Seldatec.Grover
{
    public class Log
    {
        private static Log log = new Log();

        private Log()
        {
        }

        public static void Out(string msg)
        {
        }
    }
}
