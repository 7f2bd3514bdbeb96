using System;
using System.Windows.Controls;
using Components.Binary.ViewModel;
using Components.Binary.Model;
using IEC61850.SCL;

namespace Components.Binary.View
{
	/// <summary>
	/// Binary inputs UserControl
	/// </summary>
	public partial class BinaryInputsUserControl : UserControl
	{
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        public event EventHandler<EventArgs> UpdateStatusRequested;
        public event EventHandler<EventArgs> DataUpdated;
        private BinaryInputsViewModel biViewModel;
        private tLDevice parentDevice;
        private int[] inputs;
        private string title;

        /// <summary>
        /// Creating a new BinaryInputsUserControl
        /// </summary>
        /// <param name="parentDevice">The parent <see cref="IEC61850.SCL.tLDevice"></see></param>
        /// <param name="inputs">The inputs that should be used</param>
        public BinaryInputsUserControl(tLDevice parentDevice, int[] inputs)
        {
            // InitializeComponent must run first, because InitializeViewModel uses button_Ok,
            // button_Cancel and BinaryInput_Component, which it creates.
            InitializeComponent();

            this.parentDevice = parentDevice;
            this.inputs = inputs;

            // Standalone use shows Ok and Cancel; the parameterless constructor hides both.
            InitializeViewModel(true, true);
        }

        /// <summary>
        /// Creating a new BinaryInputsUserControl for a board
        /// </summary>
        /// <param name="boardName">The board's slot</param>
        /// <param name="title">Heading title</param>
        /// <param name="userLabelMaxLength">Characters a user label takes at most</param>
        public BinaryInputsUserControl(tLDevice parentDevice, int[] inputs, string boardName, string title, int userLabelMaxLength)
            : this(parentDevice, inputs)
        {
            this.title = title;
            BinaryInput_Component.UserLabelMaxLength = userLabelMaxLength;
        }

        /// <summary>
		/// Creating a new BinaryInputsUserControl
		/// </summary>
		public BinaryInputsUserControl()
        {
            InitializeComponent();

            InitializeViewModel(false, false);
		}

        /// <summary>
        /// Loads the control with corresponding data
        /// </summary>
        /// <param name="parentDevice">The parent <see cref="IEC61850.SCL.tLDevice"></see></param>
        /// <param name="inputs">The inputs that should be used</param>
        /// <param name="title">Heading title</param>
        /// <param name="isBaseCfgVersion"></param>
        /// <param name="binarySettings">If not null, data comes from a pcf</param>
        public void Load(tLDevice parentDevice, int[] inputs, string title, bool isBaseCfgVersion, BinaryInputSetting binarySettings = null)
        {
            this.parentDevice = parentDevice;
            this.inputs = inputs;
            this.title = title;

            Load(isBaseCfgVersion, binarySettings);
        }

        /// <summary>
        /// Inputs the defined data to the BinaryInput_Component
        /// </summary>
        /// <param name="isBaseCfgVersion">Version with bitstring (case true) or binary (case false) for the binary inputs (important for the limitation of the max number of inputs)</param>
        /// <param name="binarySettings">The <see cref="BinaryInputSetting"></see> which should be loaded</param>
        public void Load(bool isBaseCfgVersion, BinaryInputSetting binarySettings = null)
        {
            biViewModel.Load(parentDevice, inputs, title, isBaseCfgVersion, binarySettings);
            // Set the version on the component's view model before loading its data, so the input
            // limit matches the data just loaded.
            BinaryInput_Component.binaryInputViewModel.IsBaseCfgVersion = isBaseCfgVersion;
            BinaryInput_Component.Load(biViewModel.Data);
        }

        public void Save()
		{
			// Save only if the binary inputs are valid
			if (this.BinaryInput_Component.binaryInputViewModel.ValidateBinaryInputs())
			{
				// Invalid inputs are not saved and no event reports it; the host learns nothing
				// from this call.
				this.biViewModel.Save();
			}
		}
        private void button_Ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Save();
        }

        #region Page setup

        /// <summary>
        /// Sets the visibility of the "Save" and "Cancel"-Button
        /// </summary>
        /// <param name="buttonOkEnabled">Should the Ok button be visible?</param>
        /// <param name="buttonCancelEnabled">Should the Cancel button be visible?</param>
        private void InitializeViewModel(bool buttonOkEnabled, bool buttonCancelEnabled)
        {
            this.button_Ok.Visibility = buttonOkEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.button_Cancel.Visibility = buttonCancelEnabled ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            biViewModel = new BinaryInputsViewModel();

            biViewModel.EditEnded += RaiseEditEnded;
            biViewModel.DataUpdated += RaiseDataUpdated;
            biViewModel.UpdateStatusRequested += RaiseUpdateStatus;
            // EditStarted comes from the inner component, while the other three events come from
            // the view model.
            BinaryInput_Component.EditStarted += RaiseEditStarted;

            DataContext = biViewModel;
        }

        protected void RaiseEditEnded(object sender, EventArgs e)
        {
            if (EditEnded != null)
                EditEnded(this, new EventArgs());
        }
        protected void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
                EditStarted(this, new EventArgs());
        }

        protected void RaiseUpdateStatus(object sender, EventArgs e)
        {
            if (UpdateStatusRequested != null)
                UpdateStatusRequested(this, new EventArgs());
        }

        /// <summary>
        /// The ParameterEventArgs are dropped; hosts get plain EventArgs with this control as the
        /// sender.
        /// </summary>
        protected void RaiseDataUpdated(object sender, Base.ViewModel.ParameterEventArgs e)
        {
            if (DataUpdated != null)
                DataUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Removes every handler added in InitializeViewModel, so the view model and component stop
        /// calling this control.
        /// </summary>
        public void Dispose()
        {
            BinaryInput_Component.Dispose();
            BinaryInput_Component.EditStarted -= RaiseEditStarted;
            biViewModel.EditEnded -= RaiseEditEnded;
            biViewModel.DataUpdated -= RaiseDataUpdated;
            biViewModel.UpdateStatusRequested -= RaiseUpdateStatus;
            biViewModel.UnregisterEvents();
        }
        #endregion
    }
}
