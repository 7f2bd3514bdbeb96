using System.IO;
using System.Threading;
using MU320Configurator.Model;
using MU320Configurator.Util.Properties;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    [Collection("TempFolder")]
    public class UpdateFileTests : IClassFixture<NewConfiguration60Fixture>
    {
        private readonly NewConfiguration60Fixture fixture;

        public UpdateFileTests(NewConfiguration60Fixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Update CID to 6.2 on a 6.0 configuration: the content moves into the 6.2 template, the
        /// upgraded file is saved where the user chose and opened, and the identification stays,
        /// with the firmware revision the update needs, and the 6.0 debounce setting last edited,
        /// after the file was saved and reopened and not saved again, goes to every binary input.
        /// </summary>
        [Fact]
        public void UpdateFile_SavesAndOpensThe62ConfigurationWithItsIdentification()
        {
            var box = MessageBoxRecorder.Register();
            Assert.True(fixture.MainWindow.EnabledUpdateCID);
            var identification = new Identification();
            identification.Location = "Substation North";
            identification.SerialNumber = "SN1234";
            identification.Save();
            new MU320Configurator.ViewModel.DebouncingViewModel { IsDebouncingEnabled = true, DebouncingTime = 12 }.OkCommand.Execute(null);
            box.SaveFileName = Path.Combine(fixture.Folder, "v60.cid");
            Assert.True(fixture.MainWindow.SaveFileAs());
            NewConfigurationFixture.OpenFile(box.SaveFileName).UnregisterEvents();
            new MU320Configurator.ViewModel.DebouncingViewModel { IsDebouncingEnabled = true, DebouncingTime = 25 }.OkCommand.Execute(null);
            box.SaveFileName = Path.Combine(fixture.Folder, "v62.cid");
            int opened = 0;
            fixture.MainWindow.OnOpenFile += (s, e) => Interlocked.Increment(ref opened);

            fixture.MainWindow.UpdateFile();

            Assert.True(box.Infos.TryTake(out string info, System.TimeSpan.FromMinutes(1)));
            Assert.Equal(Resources.The_updated_configuration_was_loaded, info);
            // The views are reloaded after the update and again by the opening of the saved file.
            Assert.True(SpinWait.SpinUntil(() => opened == 2, System.TimeSpan.FromMinutes(1)));
            Assert.Equal(box.SaveFileName, Parameters.ActiveConfiguration.FileName);
            Assert.Equal(6.2m, Parameters.ActiveConfiguration.ConfigVersion);
            Assert.Equal(6.2m, Parameters.ActiveDriver.ConfigVersion);
            var reloaded = new Identification();
            Assert.Equal("Substation North", reloaded.Location);
            Assert.Equal("SN1234", reloaded.SerialNumber);
            Assert.Equal(NewConfigurationFixture.PartNumber, reloaded.Model);
            Assert.Equal("04A03", reloaded.FirmwareVersion);
            // The edited 6.0 debounce setting is carried to every binary input of the opened file.
            var inputs = Parameters.ActiveBinaryInputSetting.BinaryInputSettings;
            Assert.Equal(new[] { 1, 25, 1, 25 }, new[] { inputs.BinaryInput1.debounceEnable, inputs.BinaryInput1.debounceTime, inputs.BinaryInput22.debounceEnable, inputs.BinaryInput22.debounceTime });
            Assert.False(fixture.MainWindow.EnabledUpdateCID);
        }
    }
}
