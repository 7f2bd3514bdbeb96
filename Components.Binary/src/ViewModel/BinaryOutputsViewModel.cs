/*
 * Builds binary output rows from an IEC 61850 SCL logical device and saves them on OK. Load finds
 * the first logical node whose lnType is "CMDOUT" and keeps its data object instances whose names
 * start with "Ind". It then creates one BinaryObject for each requested output index whose
 * "Ind<index>" instance exists. OkClick saves every row and signals a data update when any user
 * label changed, then ends the edit. If a save throws, the message is shown and, when the
 * exception carries a ParameterName, focus is requested on that field.
 */
using IEC61850.SCL;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Base.Objects;
using Components.Base.ViewModel;

namespace Components.Binary.ViewModel
{
	public class BinaryOutputsViewModel : ControlViewModelBase
	{
		private static Logger logger = LogManager.GetLogger("Components.Binary.ViewModel.BinaryOutputsViewModel");

		private string title;

		public ObservableCollection<BinaryObject> Data { get; private set; }

		#region ViewModelProperties
		public string BinaryOutputLabel
		{
			get { return LanguageResources.Properties.Resources.Binary_Output; }
		}

		public string Title
		{
			get { return title; }
			private set
			{
				title = value;
				RaisePropertyChanged("Title");
			}
		}
		#endregion

		#region ViewModelConstructors
		public BinaryOutputsViewModel(string title)
		{
			Title = title;
		}
		#endregion

		#region ControllerMethods
		/// <summary>
		/// Data is replaced with an empty collection before any check, so every early return leaves
		/// an empty list rather than the previous rows.
		/// </summary>
		public void Load(tLDevice parentDevice, int[] outputs)
		{
			List<tDOI> lst_DOIs = new List<tDOI>();
			Data = new ObservableCollection<BinaryObject>();
			try
			{
				if (outputs == null)
				{
					logger.Error(string.Format("There are no Binary Outputs indexes in {0}.", Title));
					return;
				}

				// Busca os nodos lógicos de saída
				if (parentDevice == null)
				{
					logger.Error(string.Format("Parent device of Binary Outputs does not exist."));
					return;
				}

				// Only the first CMDOUT node is searched; without one the list stays empty and
				// Load returns.
				tLN lnDevice = parentDevice.LN.FirstOrDefault(o => o.lnType == "CMDOUT");
				if (lnDevice != null)
				{
					lst_DOIs = lnDevice.DOI.Where(o => o.name.StartsWith("Ind")).ToList();
				}

				if (lst_DOIs.Count == 0)
				{
					logger.Error(string.Format("There is no Binary Outputs in configuration [lnType = '{0}'].", "CMDOUT"));
					return;
				}

				// Row numbers count only outputs that were found. For example, outputs {3, 5, 7}
				// with no Ind5 give "1 - Ind3" and "2 - Ind7".
				var indexOffset = 1;

				foreach (var output in outputs)
				{
					var doiName = string.Format("{0}{1}", "Ind", output);
					var DOI = lst_DOIs.FirstOrDefault(o => o.name == doiName);
					if (DOI != null)
					{
						Data.Add(new BinaryObject(DOI, output) { Input = string.Format("{0} - {1}", indexOffset++, DOI.name) });							
					}
				}

			}
			catch (Exception e)
			{
				// Exceptions are logged; rows added before the failure stay in Data.
				logger.Error(string.Format("Error loading Binary outputs data: [{0}]", e.Message));
			}
		}
		#endregion

		#region ViewModelMethods
		protected override void OkClick()
		{
			try
			{
				// A Save that throws stops the loop. Earlier rows stay saved, the edit does not
				// end, and the error is shown below.
				foreach (var item in Data)
				{						
					item.Save();
				}

				if (Data.FirstOrDefault(o => o.UserLabelChanged) != null)
				{
					RaiseUpdateStatus(string.Empty);
					RaiseDataUpdated(true);
				}

				RaiseEditEnded();
			}
			catch (Exception e)
			{
				GetService<Services.IMessageBoxService>().ShowErrorMessage(e.Message);
				if (e.Data.Contains("ParameterName"))
				{
					// The field name is upper-cased before focus is requested.
					RaiseSetFocusRequested(e.Data["ParameterName"].ToString().ToUpper());
				}
			}
		}
		#endregion
	}
}
