using System;
using Avalonia;
using Avalonia.Controls;

namespace DYMOScale
{
    internal class Program
    {
        /// <summary>
        /// Main entry point
        /// </summary>
        /// <param name="args">Command line arguments</param>
        [STAThread]
        public static void Main(string[] args)
        {
            // see if an instance is already created, if so stop here
            using SingleInstanceMgr instmgr = new();
            // When another process already owns the named mutex the program exits before Avalonia
            // starts; the using still releases this copy's handle.
            if (!instmgr.Created) { return; }

            // run the avalonia application
            BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnLastWindowClose);
        }


        /// <summary>
        /// Also used by the design-time previewer, so keep it public, static and side-effect free.
        /// </summary>
        public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
    }
}
