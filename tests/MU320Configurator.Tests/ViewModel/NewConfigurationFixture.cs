using System;
using System.IO;
using System.Threading;
using MU320Configurator.Model;
using MU320Configurator.ViewModel;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// A new configuration as the start window opens it after the part number dialog: the main
    /// window's view model generates the 6.2 driver's template for the part number and opens it.
    /// </summary>
    public class NewConfigurationFixture : IDisposable
    {
        public const string PartNumber = "MU320A1B3B4B5B6P1P1N1A04A";

        public MainWindowViewModel MainWindow { get; private set; }

        /// <summary>
        /// A folder of the test's own for the files it saves.
        /// </summary>
        public string Folder { get; private set; }

        public NewConfigurationFixture() : this(6.2m)
        {
        }

        protected NewConfigurationFixture(decimal configVersion)
        {
            AnsweringMessageBoxService.Registered();
            Folder = Path.Combine(Path.GetTempPath(), "vm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            Parameters.SelectedPartNumber = PartNumber;
            Parameters.ConfigVersion = configVersion;

            MainWindow = new MainWindowViewModel();
            using (var opened = new ManualResetEventSlim())
            {
                MainWindow.OnOpenFile += (s, e) => opened.Set();
                MainWindow.OpenDefaultConfiguration();
                if (!opened.Wait(TimeSpan.FromMinutes(2)))
                    throw new TimeoutException("The new configuration was not opened.");
            }
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}

namespace MU320Configurator.Tests.ViewModel
{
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
