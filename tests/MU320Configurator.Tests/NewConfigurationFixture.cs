using System;
using System.IO;
using System.Threading;
using MU320Configurator.Model;
using MU320Configurator.ViewModel;

namespace MU320Configurator.Tests
{
    /// <summary>
    /// A new configuration, opened once for a test class as the start window opens it after the
    /// part number and version dialogs. The tests of the class share it, each setting the dialog
    /// service it answers with.
    /// </summary>
    public class NewConfigurationFixture : IDisposable
    {
        /// <summary>
        /// The part number of every configuration of the tests, and of the device stand-in: slots C
        /// to F hold binary boards B3, B4, B5 and B6, G and H the analog boards P1.
        /// </summary>
        public const string PartNumber = "MU320A1B3B4B5B6P1P1N1A04A";

        public MainWindowViewModel MainWindow { get; private set; }

        /// <summary>
        /// A folder of the class's own for the files it saves.
        /// </summary>
        public string Folder { get; private set; }

        public NewConfigurationFixture() : this(6.2m)
        {
        }

        protected NewConfigurationFixture(decimal configVersion)
        {
            MessageBoxRecorder.Register();
            Folder = Path.Combine(Path.GetTempPath(), "vm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Parameters.SelectedPartNumber = PartNumber;
            Parameters.ConfigVersion = configVersion;
            MainWindow = OpenNew();
        }

        /// <summary>
        /// MainWindow(string.Empty, true): the main window's view model opens the template of the
        /// part number and version chosen (Parameters) and tells the views (OnOpenFile).
        /// </summary>
        public static MainWindowViewModel OpenNew()
        {
            return Opened(mainWindow => mainWindow.OpenDefaultConfiguration());
        }

        /// <summary>
        /// Open of a saved .cid (MainWindow(path, false)); the caller unregisters the window's events.
        /// </summary>
        public static MainWindowViewModel OpenFile(string fileName)
        {
            return Opened(mainWindow => mainWindow.Open(fileName));
        }

        private static MainWindowViewModel Opened(Action<MainWindowViewModel> open)
        {
            MainWindowViewModel mainWindow = new MainWindowViewModel();
            using (ManualResetEventSlim opened = new ManualResetEventSlim())
            {
                mainWindow.OnOpenFile += (s, e) => opened.Set();
                open(mainWindow);
                if (!opened.Wait(TimeSpan.FromMinutes(2)))
                    throw new TimeoutException("The configuration was not opened.");
            }
            return mainWindow;
        }

        public void Dispose()
        {
            MainWindow.UnregisterEvents();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// A new configuration of version 6.0, whose binary inputs share one debouncing setting.
    /// </summary>
    public class NewConfiguration60Fixture : NewConfigurationFixture
    {
        public NewConfiguration60Fixture() : base(6.0m)
        {
        }
    }
}
