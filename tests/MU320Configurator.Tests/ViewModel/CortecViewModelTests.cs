using MU320Configurator.Model;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Services;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// New configuration: the part number and version dialogs (CortecWindow, ConfigVersionWindow),
    /// then the main window opening the template.
    /// </summary>
    [Collection("TempFolder")]
    public class CortecViewModelTests
    {
        [Fact]
        public void NewConfiguration_OpensTheTemplateOfThePartNumberAndVersionUnsaved()
        {
            MessageBoxRecorder.Register();
            var cortec = new CortecViewModel { SelectedPartNumber = NewConfigurationFixture.PartNumber };
            Assert.True(cortec.IsSelectedPartNumberValid());
            // Binary inputs and outputs on board: nothing to confirm.
            Assert.False(cortec.VerifyInputs());
            cortec.SetSelectedPartNumber();
            var version = new ConfigVersionViewModel(Utility.GetConfigVersionFromCortec(cortec.SelectedPartNumber));
            // The version dialog's OK: the window hands the chosen version on.
            version.CloseRequested += (s, e) => cortec.SetSelectedConfigVersion(version.ConfigVersion.Key);
            version.Close();

            MainWindowViewModel mainWindow = NewConfigurationFixture.OpenNew();
            mainWindow.UnregisterEvents();

            Assert.Equal(NewConfigurationFixture.PartNumber, Parameters.ActiveConfiguration.Model);
            Assert.Equal(6.2m, Parameters.ActiveConfiguration.ConfigVersion);
            Assert.Equal(6.2m, Parameters.ActiveDriver.ConfigVersion);
            Assert.True(mainWindow.EnabledAnalogicTab);
            Assert.False(mainWindow.EnabledUpdateCID);
            // Never saved: saving asks where.
            Assert.False(mainWindow.IsSaved);
        }

        [Fact]
        public void PartNumberOfAnotherDeviceOrLengthIsRefused()
        {
            Assert.False(new CortecViewModel { SelectedPartNumber = "MU310A1B3B4B5B6P1P1N1A04A" }.IsSelectedPartNumberValid());
            Assert.False(new CortecViewModel { SelectedPartNumber = "MU320A1B3B4B5B6P1P1N1A04" }.IsSelectedPartNumberValid());
            Assert.False(new CortecViewModel().IsSelectedPartNumberValid());
        }

        [Fact]
        public void PartNumberWithoutBinaryOutputsGoesOnOnlyWhenConfirmed()
        {
            var box = MessageBoxRecorder.Register();
            // Slots C to F hold input-only boards (B3): no binary output.
            var cortec = new CortecViewModel { SelectedPartNumber = "MU320A1B3B3B3B3P1P1N1A04A" };

            Assert.True(cortec.IsSelectedPartNumberValid());
            Assert.True(cortec.VerifyInputs());

            box.Answer = MessageBoxResult.No;
            Assert.False(cortec.ShowQuestionMessage());
            box.Answer = MessageBoxResult.Yes;
            Assert.True(cortec.ShowQuestionMessage());
        }
    }
}
