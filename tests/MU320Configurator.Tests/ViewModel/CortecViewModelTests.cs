using MU320Configurator.Model;
using MU320Configurator.ViewModel;
using Services;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// The part number entered for a new configuration.
    /// </summary>
    [Collection("TempFolder")]
    public class CortecViewModelTests
    {
        [Fact]
        public void PartNumberOfAnMU320IsAcceptedAndSelectedWithItsVersion()
        {
            var cortec = new CortecViewModel { SelectedPartNumber = NewConfigurationFixture.PartNumber };

            Assert.True(cortec.IsSelectedPartNumberValid());
            // Binary inputs and outputs on board: nothing to confirm.
            Assert.False(cortec.VerifyInputs());

            cortec.SetSelectedPartNumber();
            cortec.SetSelectedConfigVersion(6.2m);

            Assert.Equal(NewConfigurationFixture.PartNumber, Parameters.SelectedPartNumber);
            Assert.Equal(6.2m, Parameters.ConfigVersion);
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
            var box = AnsweringMessageBoxService.Registered();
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
