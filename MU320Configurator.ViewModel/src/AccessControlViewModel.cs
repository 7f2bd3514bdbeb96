/*
 * Lets the user set new passwords for the ADM, CFG and MON profiles on a device. Each apply
 * command checks the entered password against its confirmation. ChangePassword then encodes the
 * password, shows a connection dialog when the current session cannot make the change, and runs a
 * remote update_password command on a BackgroundWorker. While it runs, Enable and
 * ProgressBarVisibility are switched and the shared Parameters.ProcessRunning flag is set. The
 * completion handler restores them and reports the result through the message box service and the
 * mediator.
 */
using Commands;
using Components.Base.ViewModel;
using MU320Configurator.Model;
using MU320Configurator.Util;
using Services;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace MU320Configurator.ViewModel
{
	public class AccessControlViewModel : ControlViewModelBase
	{
		#region Labels

		public string AccessControlLabel { get { return Util.Properties.Resources.Access_Control; } }

		public string AdministrationLabel { get { return Util.Properties.Resources.Administration; } }

		public string ConfigurationLabel { get { return Util.Properties.Resources.Configuration; } }

		public string MonitoringLabel { get { return Util.Properties.Resources.Monitoring; } }

		public string NewPasswordLabel { get { return Util.Properties.Resources.New_Password; } }

		public string ConfirmLabel { get { return Util.Properties.Resources.Confirm; } }

		public string ApplyLabel { get { return Util.Properties.Resources.Apply; } }

		#endregion

		#region RelayCommands

		/// <summary>
		/// Created on first read, so the view binds to a single command instance per password
		/// level.
		/// </summary>
		private ICommand applyAdmCommand;
		public ICommand ApplyAdmPasswordCommand
		{
			get
			{
				if (applyAdmCommand == null)
				{
					applyAdmCommand = new RelayCommand((param) => ApplyAdmPasswordClick());
				}
				return applyAdmCommand;
			}
		}

		private ICommand applyCfgCommand;
		public ICommand ApplyCfgPasswordCommand
		{
			get
			{
				if (applyCfgCommand == null)
				{
					applyCfgCommand = new RelayCommand((param) => ApplyCfgPasswordClick());
				}
				return applyCfgCommand;
			}
		}

		private ICommand applyMonCommand;
		public ICommand ApplyMonPasswordCommand
		{
			get
			{
				if (applyMonCommand == null)
				{
					applyMonCommand = new RelayCommand((param) => ApplyMonPasswordClick());
				}
				return applyMonCommand;
			}
		}

		#endregion

		#region Commom properties

		/// <summary>
		/// Bound to the input controls and cleared while a password change runs, so the view can
		/// block another apply until the worker completes.
		/// </summary>
		private bool enable;
		public bool Enable
		{
			get
			{
				return enable;
			}
			set
			{
				if (enable != value)
				{
					enable = value;
					RaisePropertyChanged("Enable");
				}
			}
		}
		#endregion

		#region Users properties

		private string administrationPassword;
		public string AdministrationPassword
		{
			get
			{
				return administrationPassword;
			}
			set
			{
				if (administrationPassword != value)
				{
					administrationPassword = value;
					RaisePropertyChanged("AdministrationPassword");
				}
			}
		}

		private string configurationPassword;
		public string ConfigurationPassword
		{
			get
			{
				return configurationPassword;
			}
			set
			{
				if (configurationPassword != value)
				{
					configurationPassword = value;
					RaisePropertyChanged("ConfigurationPassword");
				}
			}
		}

		private string monitoringPassword;
		public string MonitoringPassword
		{
			get
			{
				return monitoringPassword;
			}
			set
			{
				if (monitoringPassword != value)
				{
					monitoringPassword = value;
					RaisePropertyChanged("MonitoringPassword");
				}
			}
		}

		// Confirm
		private string confirmAdministrationPassword;
		public string ConfirmAdministrationPassword
		{
			get
			{
				return confirmAdministrationPassword;
			}
			set
			{
				if (confirmAdministrationPassword != value)
				{
					confirmAdministrationPassword = value;
					RaisePropertyChanged("ConfirmAdministrationPassword");
				}
			}
		}

		private string confirmConfigurationPassword;
		public string ConfirmConfigurationPassword
		{
			get
			{
				return confirmConfigurationPassword;
			}
			set
			{
				if (confirmConfigurationPassword != value)
				{
					confirmConfigurationPassword = value;
					RaisePropertyChanged("ConfirmConfigurationPassword");
				}
			}
		}

		private string confirmMonitoringPassword;
		public string ConfirmMonitoringPassword
		{
			get
			{
				return confirmMonitoringPassword;
			}
			set
			{
				if (confirmMonitoringPassword != value)
				{
					confirmMonitoringPassword = value;
					RaisePropertyChanged("ConfirmMonitoringPassword");
				}
			}
		}

		#endregion

		public AccessControlViewModel()
		{
			Enable = true;
		}

		/// <summary>
		/// Returns true only when the password has at least 6 characters and equals confirm. A
		/// null, empty or shorter password fails first and leaves emptyConfirmField untouched; a
		/// mismatch sets it to whether confirm is empty. Example: "abcdef" against "" is a mismatch
		/// with the flag true, while "abc" gives the length error with the flag false.
		/// </summary>
		private bool ValidatePasswords(string password, string confirm, ref bool emptyConfirmField)
		{
			bool isEqual = false;

			if (string.IsNullOrEmpty(password) || (password.Length < 6))
			{
				GetService<IMessageBoxService>().ShowErrorMessage(string.Format(Util.Properties.Resources.The_password_must_be_at_least_X_characters_long, 6));
				return isEqual;
			}

			if (password != confirm)
			{
				emptyConfirmField = string.IsNullOrEmpty(confirm);
				GetService<IMessageBoxService>().ShowErrorMessage(Util.Properties.Resources.Passwords_do_not_match);
			}
			else
				isEqual = true;

			return isEqual;
		}

		/// <summary>
		/// Everything before the worker runs on the calling thread, including the modal connection
		/// dialog. Only opening the connection and running the command happen in DoWork, and result
		/// is shared between both worker handlers through the closure.
		/// </summary>
		private void ChangePassword(string user, string password)
		{
			// The password is transformed and then encrypted by Utility before it goes into the
			// quoted command; the user name is sent in lower case.
			String newPassword = Utility.PasswordTransformation(password);
			String newPasswordEncrypted = Utility.Crypt(newPassword);
			string commandChangePassword = string.Format("sudo update_password \"{0}\" \"{1}\"", user.ToLower(), newPasswordEncrypted);
			MUResult result = MUResult.OK;

			BackgroundWorker bw = new BackgroundWorker();
			bool OpenConnection = true;

			// Profile requested in the connection dialog if a new connection is needed; CFG unless
			// changed below.
			string connectUserProfile = "CFG";
			//connect connectionuser at CFG 
			if (Parameters.IsConnected  && Parameters.CommunicationConnection != null  && Parameters.CommunicationConnection.IsConnected)
			{
				// && binds tighter than ||, so no new connection is opened if the session user is
				// adm, or if it is cfg and the target is not ADM; otherwise an ADM change asks for
				// the ADM profile.
				if (Parameters.CommunicationConnection.User == "ADM".ToLower() || Parameters.CommunicationConnection.User == "CFG".ToLower() && user != "ADM")
					OpenConnection = false;
				else if (user == "ADM")
					connectUserProfile = "ADM";
			}
			else
			{
				 // Without a live connection the dialog asks for the target profile itself, except
				 // for MON, which keeps CFG.
				 if (user != "MON")
					 connectUserProfile = user;
			}
			
			if (OpenConnection)
			{
				RaiseOpenDialog( WindowType.ConnectionDialog, connectUserProfile);

				// An empty user or password after the dialog marks the operation as cancelled; the
				// worker then skips both steps and the completion switch takes its default branch.
				if (String.IsNullOrEmpty(Parameters.User) || String.IsNullOrEmpty(Parameters.Password))
					result = MUResult.Cancel;
			}
			// Together with RaiseEditStarted and RaiseEditEnded, this flag brackets the whole
			// operation and is cleared in the completion handler.
			Parameters.ProcessRunning = true;

			RaiseEditStarted();
			RaiseUpdateStatus(string.Format(Util.Properties.Resources.Changing_the_password_for_the_X_user_please_wait, user));

			ProgressBarVisibility = true;
			Enable = false;

			bw.DoWork += (s, args) =>
			{
				string result_command = string.Empty;

				// The connection is opened only if the dialog was shown and not cancelled, and the
				// command runs only if every earlier step succeeded, so the first failure is the
				// one reported.
				if (result == MUResult.OK && OpenConnection)
				result = ConfigurationTransfer.OpenConnection(true);

				if (result == MUResult.OK)
                    result = RunCommand.Execute(Parameters.CommunicationConnection, commandChangePassword, ref result_command);
			};

			// BackgroundWorker raises this on the synchronization context captured at
			// RunWorkerAsync, normally the UI thread, which is why UI state and message boxes are
			// updated here.
			bw.RunWorkerCompleted += (s, args) =>
			{
				Parameters.ProcessRunning = false;
				RaiseEditEnded();

				RaiseUpdateStatus(Util.Properties.Resources.Administrative_Tools);

				ProgressBarVisibility = false;
				Enable = true;

				switch (result)
				{
					case MUResult.OK:

						// After a successful change, colleagues are asked to upload config files;
						// authentication and connection failures instead ask them to update the
						// profile.
						Mediator.NotifyColleagues(ViewModelMessages.UploadConfigFiles, this);
                        GetService<IMessageBoxService>().ShowInfoMessage(Util.Properties.Resources.Password_changed_successfully);
						break;

					case MUResult.AuthenticationFail:
						Mediator.NotifyColleagues(ViewModelMessages.UpdateProfile, this);
						GetService<IMessageBoxService>().ShowErrorMessage(Util.Properties.Resources.Authentication_fail);
						break;

					case MUResult.ConnectionFail:
						Mediator.NotifyColleagues(ViewModelMessages.UpdateProfile, this);
						GetService<IMessageBoxService>().ShowErrorMessage(Util.Properties.Resources.Unable_to_connect_to_device);
						break;

                    case MUResult.UnableToReadFileFromRelay:
                        GetService<IMessageBoxService>().ShowErrorMessage(Util.Properties.Resources.Unable_to_read_info_from_device);
                        break;

					default:
                        GetService<IMessageBoxService>().ShowErrorMessage(string.Format(Util.Properties.Resources.Unable_to_change_user_password, user));
						break;
				}
			};

			// If the worker cannot be started, a generic error message is shown.
			try
			{
				bw.RunWorkerAsync();
			}
			catch
			{
				GetService<IMessageBoxService>().ShowErrorMessage(Util.Properties.Resources.An_illegal_operation_was_performed_See_log_for_details);
			}
		}

		/// <summary>
		/// Changes the ADM password when validation passes; otherwise focus moves to the confirm
		/// field if it was left empty on a mismatch, else to the password field.
		/// </summary>
		protected void ApplyAdmPasswordClick()
		{
			bool emptyConfirmField = false;
			if (ValidatePasswords(AdministrationPassword, ConfirmAdministrationPassword, ref emptyConfirmField))
                ChangePassword("ADM", AdministrationPassword);
			else
				RaiseSetFocusRequested(emptyConfirmField ? nameof(ConfirmAdministrationPassword) : nameof(AdministrationPassword));
		}

		/// <summary>
		/// Same flow as ApplyAdmPasswordClick, applied to the CFG fields.
		/// </summary>
		protected void ApplyCfgPasswordClick()
		{
			bool emptyConfirmField = false;
			if (ValidatePasswords(ConfigurationPassword, ConfirmConfigurationPassword, ref emptyConfirmField))
                ChangePassword("CFG", ConfigurationPassword);
			else
				RaiseSetFocusRequested(emptyConfirmField ? nameof(ConfirmConfigurationPassword) : nameof(ConfigurationPassword));
		}

		/// <summary>
		/// Same flow, applied to the MON fields.
		/// </summary>
		protected void ApplyMonPasswordClick()
		{
			bool emptyConfirmField = false;
			if (ValidatePasswords(MonitoringPassword, ConfirmMonitoringPassword, ref emptyConfirmField))
				ChangePassword("MON", MonitoringPassword);
			else
				RaiseSetFocusRequested(emptyConfirmField ? nameof(ConfirmMonitoringPassword) : nameof(MonitoringPassword));
		}
	}
}
