using MU320Configurator.Model;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.ViewModel
{
    [Collection("TempFolder")]
    public class DebouncingViewModelTests : IClassFixture<NewConfiguration60Fixture>
    {
        public DebouncingViewModelTests(NewConfiguration60Fixture fixture)
        {
        }

        /// <summary>
        /// Enabled debouncing needs a time, which the view reports missing while its box is empty;
        /// a time in range is written to the digital section.
        /// </summary>
        [Fact]
        public void EnabledDebouncingWithoutTimeIsRefusedAndWithTimeSaved()
        {
            var box = MessageBoxRecorder.Register();
            var editor = new DebouncingViewModel { IsDebouncingEnabled = true, IsDebouncingTimeNull = true };
            string focused = null;
            editor.FocusRequested += (s, e) => focused = e.Parameters[0].ToString();
            editor.OkCommand.Execute(null);

            Assert.Equal("Debouncing", focused);
            Assert.Single(box.Errors);
            Assert.Equal(0, Parameters.ActiveConfiguration.PrivateParameters.DigitalConfiguration.debouncingEnable);

            editor.IsDebouncingTimeNull = false;
            editor.DebouncingTime = 25;
            editor.OkCommand.Execute(null);

            var stored = new DebouncingViewModel();
            Assert.True(stored.IsDebouncingEnabled);
            Assert.Equal(25, stored.DebouncingTime);
        }
    }
}
