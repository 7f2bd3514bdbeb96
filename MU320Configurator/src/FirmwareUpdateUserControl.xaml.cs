/*
 * Hosts the firmware-update view by creating a FirmwareUpdateViewModel on first load, subscribing
 * to its events and making it the DataContext. Edit, status and dialog events from the view model
 * are raised again with this control as sender, so outer containers listen to the control rather
 * than to the view model. Two view-model events touch the HMI through Utility: a file-send event
 * refreshes IsHMIRunning on the view model, and the HMI-running event closes HMI windows.
 */
using Components.Base;
using Components.Base.ViewModel;
using MU320Configurator.ViewModel;
using Services;
using System;
using System.Windows;
using System.Windows.Controls;


namespace MU320Configurator.View
{
	/// <summary>
	/// Interaction logic for FirmwareUpdateUserControl.xaml
	/// </summary>
	public partial class FirmwareUpdateUserControl : UserControl
	{
		#region Private Member Variable
		FirmwareUpdateViewModel fwUpdateViewModel;
		#endregion
		#region Public Member Events

		public event System.EventHandler<System.EventArgs> EditStarted;

		public event System.EventHandler<System.EventArgs> EditEnded;

		public event System.EventHandler<ParameterEventArgs> OpenDialogStarted;

		public event System.EventHandler<ParameterEventArgs> UpdateStatus;

		#endregion
		#region Public Methods
		public FirmwareUpdateUserControl()
		{
			InitializeComponent();
		}
		private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// Loaded can fire more than once in WPF, so this check keeps a second view model
				// and duplicate subscriptions from being created.
				if (this.fwUpdateViewModel == null)
				{
					this.Load();
				}
			}
			catch (Exception exception)
			{
				// Any exception from Load is shown to the user as an error message instead of
				// propagating.
				IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
				messageBox.ShowErrorMessage(exception.Message);
			}
		}
		public void Load()
		{
			this.fwUpdateViewModel = new MU320Configurator.ViewModel.FirmwareUpdateViewModel();

			this.fwUpdateViewModel.EditStarted += RaiseEditStarted;
			this.fwUpdateViewModel.EditEnded += RaiseEditEnded;
			this.fwUpdateViewModel.OpenDialogRequested += OpenDlgEvent;
			this.fwUpdateViewModel.UpdateStatusRequested += RaiseUpdateStatus;
			this.fwUpdateViewModel.OnSendFile += OnSendFileEvent;
			this.fwUpdateViewModel.OnHMIRunning += OnHMIRunningEvent;

			this.DataContext = fwUpdateViewModel;
		}
		#endregion

		#region EventHandlers
		private void RaiseEditStarted(object sender, System.EventArgs e)
		{
			if (this.EditStarted != null)
			{
				// The sender becomes this control and fresh empty args are passed, so the view
				// model's own args are dropped.
				EditStarted.Invoke(this, new System.EventArgs());
			}
		}

		private void RaiseEditEnded(object sender, System.EventArgs e)
		{
			if (this.EditEnded != null)
			{
				EditEnded.Invoke(this, new System.EventArgs());
			}
		}

		private void RaiseUpdateStatus(object sender, ParameterEventArgs e)
		{
			if (this.UpdateStatus != null)
			{
				// Unlike the edit events, the status args are passed through unchanged.
				UpdateStatus.Invoke(this, e);
			}
		}
		private void OpenDlgEvent(object sender, ParameterEventArgs e)
		{
			this.RaiseOpenDialogStarted(e);
		}

		private void RaiseOpenDialogStarted(ParameterEventArgs e)
		{
			if (this.OpenDialogStarted != null)
			{
				this.OpenDialogStarted(this, e);
			}
		}

		private void OnSendFileEvent(object sender, System.EventArgs e)
		{
			// The HMI state is queried again on each send signal and stored on the view model.
			this.fwUpdateViewModel.IsHMIRunning = Utility.IsHMIRunning();
		}

		private void OnHMIRunningEvent(object sender, System.EventArgs e)
		{
			Utility.CloseHMIWindows();
		}
		#endregion
	}
}
