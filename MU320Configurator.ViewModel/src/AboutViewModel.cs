/*
 * Supplies the About dialog's localized labels, built from resource strings and fixed text, and
 * closes the dialog when OK is pressed.
 */
using Components.Base.ViewModel;
using System;
using System.Windows;

namespace MU320Configurator.ViewModel
{
	public class AboutViewModel : ControlViewModelBase
	{
		#region Labels & URL
		public string TitleLabel { get { return string.Format("{0} {1}", Util.Properties.Resources.About, "MU320 Extended Configurator"); } }

        public string VersionLabel
        {
			get 
			{
				// Any exception from the version lookup yields an empty label instead of breaking
				// the binding.
				try
				{
					return string.Format("{0} {1}", Util.Properties.Resources.Version, Util.Utility.GetSoftwareVersion(true));
				}
				catch { return string.Empty; }
			}
		}

		public string CopyrightLabel
		{
			get { return string.Format("© {0} {1} {2} {3}", "2025", "Example Grid Systems", Util.Properties.Resources.And_or_its_affiliates, AllRightText); }
		}

		public string TrademarkLabel { get { return Util.Properties.Resources.GE_is_a_trademark_of_General_Electric_Company_and_is_used_under_trademark_license; } }

		public string URL { get { return "https://www.vendor.example"; } }

		#endregion

		private string AllRightText { get { return Components.LanguageResources.Properties.Resources.All_rights_reserved; } }

		#region RelayCommands

		protected override void OkClick()
		{
			RaiseCloseRequested(true);
		}

		#endregion
	}
}
