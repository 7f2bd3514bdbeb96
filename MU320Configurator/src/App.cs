using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using MU320Configurator.Util;

namespace MU320Configurator.View
{
    /// <summary>
    /// The program: registers the services, sets the user interface language that was saved and
    /// shows the start window as the main window. The program ends when the start window closes.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            // The message box service must be registered before any view model asks for it.
            ServiceInjector.InjectServices();

            // Only the texts follow the language, as when it is changed on the start window: the
            // numbers of the configuration files are read in the invariant format.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(AppConfiguration.AppCulture);

            App app = new App();
            StartWindow startWindow = new StartWindow();
            // Exit on the start window ends the program with every window it opened.
            startWindow.Closed += (s, e) => app.Shutdown();
            app.Run(startWindow);
        }
    }
}
