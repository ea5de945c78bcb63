/*
 * Copies the command-line image path and optional mode into the shared config before the main
 * window opens, and on exit returns that config's AppExitCode as the process exit code. With no
 * arguments the app shuts down without showing a window.
 */
using SimpleAcquisition.TeltaLorData;
using System.Windows;
using ImageEditViewModule.Config;
using DataModule;
using UtilityModule;

namespace OneImageEditor
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// OneImageEditor.exe &lt;image path&gt; [ProgramMode]: with no path the program ends at once.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args.Length == 0)
            {
                // Clearing StartupUri stops the main window from being created during this
                // shutdown.
                StartupUri = null;
                Shutdown();
                return;
            }

            var config = ImageEditConfigModel.Handle;
            config.ImageOriginPath = e.Args[0];
            if (e.Args.Length > 1)
            {
                config.CurrentMode = e.Args[1].ToEnum<ProgramMode>();
            }
            config.Load();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The window's Cancel button sets this to UserCancel before closing.
            e.ApplicationExitCode = (int)ImageEditConfigModel.Handle.AppExitCode;
            base.OnExit(e);
        }
    }
}
