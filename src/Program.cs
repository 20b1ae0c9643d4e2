using System;

namespace Seldatec.Grover
{
#if WINDOWS || XBOX
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string folder;
            if (args.Length < 1)
            {
                folder = Environment.CurrentDirectory;
            }
            else
            {
                folder = args[0];
            }
            using (DemoMain main = new DemoMain(folder))
            {
                main.Run();
            }
        }        
    }
#endif
}
