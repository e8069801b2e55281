using System;
using Eto.Forms;

namespace NorraLia
{
    public static class Program
    {
        /// <summary>
        /// Runs the main form on the desktop platform Eto finds, or on the headless platform
        /// (stubs/Eto.Headless) where none is installed.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Eto.Platform platform = null;
            try
            {
                platform = Eto.Platform.Detect;
            }
            catch (Exception)
            {
            }
            new Application(platform ?? new Eto.Headless.HeadlessPlatform()).Run(new MainForm());
        }
    }
}
