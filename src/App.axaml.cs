using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using DYMOScale.ViewModels;
using DYMOScale.Views;

namespace DYMOScale
{
    /// <summary>
    /// Application class
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Called once at the start of the Avalonia lifetime
        /// </summary>
        public override void Initialize() => AvaloniaXamlLoader.Load(this);

        /// <summary>
        /// Called when the Avalonia framework is finished loading.
        /// <para>This is to load the start window when the runtime is conditioned</para>
        /// </summary>
        public override void OnFrameworkInitializationCompleted()
        {
            // Only a classic desktop lifetime gets MainWindow; MainWindow is created without a
            // data context here, while the single-view path always gets a fresh MainViewModel.
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // show the window when desktop is detected
                desktop.MainWindow = new MainWindow();
            }
            else if (ApplicationLifetime is ISingleViewApplicationLifetime single)
            {
                // show the view when in mode of a single page
                single.MainView = new MainView
                {
                    DataContext = new MainViewModel()
                };
            }

            // Call the base last so that MainWindow or MainView is already set when the framework
            // finishes initializing.
            base.OnFrameworkInitializationCompleted();
        }
    }
}
