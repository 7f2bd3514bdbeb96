/*
 * Holds the binary input rows and, for each of three timer kinds (debounce, pickup, dropoff), an
 * apply-to-all flag and a global value. Load derives the flags and global values from the rows.
 * While a flag is on, setting that kind's global value writes it to every row through ApplyAll,
 * which then rebuilds the collection so bound views refresh. The view calls IsTimeNull on each
 * text change to track empty time fields. ValidateBinaryInputs checks enabled timers against their
 * range and fills defaults into disabled empty ones. Timer kinds are chosen by the strings
 * "debounceTime", "pickupTime" and "dropoffTime", and the switches ignore any other string.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Components.Base.Objects;
using Components.Base.Properties;
using Components.Base.ViewModel;
using NLog;

namespace Components.Binary.ViewModel
{
	public class BinaryInputComponentViewModel : ControlViewModelBase
	{
		private bool isBaseCfgVersion;
		private ObservableCollection<BinaryInput> binaryData;
		private bool enabledAllDebounce;
		private bool enabledAllPickup;
		private bool enabledAllDropoff;
		// globals debounce and timer values
		private int debounceTimeGlobalValue;
		private int pickupTimeGlobalValue;
		private int dropoffTimeGlobalValue;

		#region ViewModelProperties
		/// <summary>
		/// The two size properties below are computed from this flag, so their change notices are
		/// raised with it.
		/// </summary>
		public bool IsBaseCfgVersion
		{
			get { return isBaseCfgVersion; }

			set
			{
				isBaseCfgVersion = value;
				RaisePropertyChanged("IsBaseCfgVersion");
				RaisePropertyChanged("WidthGridColumn");
				RaisePropertyChanged("HeightStackPanel");
			}
		}

		public bool VerticalLineVisible
		{
			get { return !isBaseCfgVersion; }
		}

		public bool CanResizeColumn
		{
			get { return !IsBaseCfgVersion; }
		}

		public ObservableCollection<BinaryInput> BinaryData
		{
			get { return binaryData; }

			set
			{
				binaryData = value;
				RaisePropertyChanged("BinaryData");
			}
		}

		public bool EnabledAllDebounce
		{
			get { return enabledAllDebounce; }

			set
			{
				enabledAllDebounce = value;
				RaisePropertyChanged("EnabledAllDebounce");
			}
		}

		public bool EnabledAllPickup
		{
			get { return enabledAllPickup; }

			set
			{
				enabledAllPickup = value;
				RaisePropertyChanged("EnabledAllPickup");
			}
		}

		public bool EnabledAllDropoff
		{
			get { return enabledAllDropoff; }

			set
			{
				enabledAllDropoff = value;
				RaisePropertyChanged("EnabledAllDropoff");
			}
		}

		/// <summary>
		/// A kind's fields can be edited row by row only while its apply-to-all flag is off.
		/// </summary>
		public bool EnabledIndividualDebounceEdition
		{
			get { return !EnabledAllDebounce; }
		}

		public bool EnabledIndividualPickupEdition
		{
			get { return !EnabledAllPickup; }
		}

		public bool EnabledIndividualDropoffEdition
		{
			get { return !EnabledAllDropoff; }
		}

		/// <summary>
		/// Assigning the current value does nothing. A new value is pushed to every row only while
		/// EnabledAllDebounce is true; the pickup and dropoff setters follow the same pattern.
		/// </summary>
		public int DebounceTimeGlobalValue
		{
			get
			{
				return debounceTimeGlobalValue;
			}

			set
			{
				if (debounceTimeGlobalValue != value)
				{
					debounceTimeGlobalValue = value;
					RaisePropertyChanged("DebounceTimeGlobalValue");

					if (EnabledAllDebounce)
					{
						ApplyAll("debounceTime");
					}
				}
			}
		}

		public int PickupTimeGlobalValue
		{
			get
			{
				return pickupTimeGlobalValue;
			}
			set
			{
				if (pickupTimeGlobalValue != value)
				{
					pickupTimeGlobalValue = value;
					RaisePropertyChanged("PickupTimeGlobalValue");

					if (EnabledAllPickup)
					{
						ApplyAll("pickupTime");
					}
				}
			}
		}

		public int DropoffTimeGlobalValue
		{
			get
			{
				return dropoffTimeGlobalValue;
			}
			set
			{
				if (dropoffTimeGlobalValue != value)
				{
					dropoffTimeGlobalValue = value;
					RaisePropertyChanged("DropoffTimeGlobalValue");

					if (EnabledAllDropoff)
					{
						ApplyAll("dropoffTime");
					}
				}
			}
		}

		/// <summary>
		/// In the base configuration version, the column and panel collapse to zero size; otherwise
		/// they are 130 and 30.
		/// </summary>
		public int WidthGridColumn
		{
			get { return IsBaseCfgVersion ? 0 : 130; }
		}

		public int HeightStackPanel
		{
			get { return IsBaseCfgVersion ? 0 : 30; }
		}

		public string UserLabelHeader
		{
			get { return Resources.User_Label; }
		}

		public string UserLabelToolTip
		{
			get { return Common.GetNameToolTip(); }
		}

		public string BinaryInputHeader
		{
			get { return LanguageResources.Properties.Resources.Binary_Input; }
		}

		public string DebounceTimeHeader
		{
			get { return LanguageResources.Properties.Resources.Debounce_Time; }
		}

		public string PickupTimeHeader
		{
			get { return LanguageResources.Properties.Resources.Pickup_Time; }
		}

		public string DropoffTimeHeader
		{
			get { return LanguageResources.Properties.Resources.Dropoff_Time; }
		}

		public string EnableToolTip
		{
			get { return LanguageResources.Properties.Resources.Enable; }
		}

		public string UnitLabel
		{
			get { return "ms"; }
		}

		public string EnableAndApplyAllDebounceTimeToolTip
		{
			get { return LanguageResources.Properties.Resources.Enable_all_inputs_and_apply_a_global_debounce_time_for_all_inputs; }
		}

		public string EnableAndApplyAllPickupTimeToolTip
		{
			get { return LanguageResources.Properties.Resources.Enable_all_inputs_and_apply_a_global_pickup_time_for_all_inputs; }
		}

		public string EnableAndApplyAllDropoffTimeToolTip
		{
			get { return LanguageResources.Properties.Resources.Enable_all_inputs_and_apply_a_global_dropoff_time_for_all_inputs; }
		}

		/// <summary>
		/// Uses the first row's tooltip, and is empty when there are no rows.
		/// </summary>
		public string DebounceGlobalTimeToolTip
		{
			get
			{
				return BinaryData.Count > 0 ? BinaryData[0].DebounceTime.TimeToolTip : string.Empty;
			}
		}

		public string PickupGlobalTimeToolTip
		{
			get
			{
				return BinaryData.Count > 0 ? BinaryData[0].PickupTime.TimeToolTip : string.Empty;
			}
		}

		public string DropoffGlobalTimeToolTip
		{
			get
			{
				return BinaryData.Count > 0 ? BinaryData[0].DropoffTime.TimeToolTip : string.Empty;
			}
		}

		/// <summary>
		/// The limit is the digit count of the bound: 1000 gives 4, and 60000 gives 5.
		/// </summary>
		public int DebounceGlobalTimeMaxLength
		{
			get { return 1000.ToString().Length; }
		}

		public int PickupGlobalTimeMaxLength
		{
			get { return 60000.ToString().Length; }
		}

		public int DropoffGlobalTimeMaxLength
		{
			get { return 60000.ToString().Length; }
		}
		#endregion

		#region ControllerMethods
		/// <summary>
		/// A kind is "all enabled" only if every row has the same enabled state, that state is
		/// true, and every row has the same value. Example: debounce values 20, 20, 20, all
		/// enabled, give the flag true and global 20; values 20 and 30 give false and the global
		/// 11. An empty collection yields zero distinct entries, so every flag is false.
		/// </summary>
		public void Load(ObservableCollection<BinaryInput> data)
		{
			BinaryData = data;

			var debounceIsEnabled = BinaryData.Select(o => o.DebounceTime.Enabled).Distinct().ToList();
			var pickupIsEnabled = BinaryData.Select(o => o.PickupTime.Enabled).Distinct().ToList();
			var dropoffIsEnabled = BinaryData.Select(o => o.DropoffTime.Enabled).Distinct().ToList();

			var debounceUniqueTimer = BinaryData.Select(o => o.DebounceTime.Value).Distinct().ToList();
			var pickupUniqueTimer = BinaryData.Select(o => o.PickupTime.Value).Distinct().ToList();
			var dropoffUniqueTimer = BinaryData.Select(o => o.DropoffTime.Value).Distinct().ToList();

			// The flag is set before the value. If the shared value differs from the old global,
			// the setter runs ApplyAll, which rewrites the rows with the value they already share.
			EnabledAllDebounce = debounceIsEnabled.Count == 1 && debounceUniqueTimer.Count == 1 && debounceIsEnabled[0];
			// The fallback 11 matches the debounce default that CheckValues writes; pickup and
			// dropoff fall back to 100 in both places.
			DebounceTimeGlobalValue = EnabledAllDebounce ? debounceUniqueTimer[0] : 11;

			EnabledAllPickup = pickupIsEnabled.Count == 1 && pickupUniqueTimer.Count == 1 && pickupIsEnabled[0];
			PickupTimeGlobalValue = EnabledAllPickup ? pickupUniqueTimer[0] : 100;

			EnabledAllDropoff = dropoffIsEnabled.Count == 1 && dropoffUniqueTimer.Count == 1 && dropoffIsEnabled[0];
			DropoffTimeGlobalValue = EnabledAllDropoff ? dropoffUniqueTimer[0] : 100;
		}

		/// <summary>
		/// Failures are logged and not rethrown, so the caller cannot tell that the rows were only
		/// partly updated.
		/// </summary>
		public void ApplyAll(string type)
		{
			try
			{
				foreach (var data in BinaryData)
				{
					switch (type)
					{
						case "debounceTime":
							data.DebounceTime.Value = DebounceTimeGlobalValue;
							break;
						case "pickupTime":
							data.PickupTime.Value = PickupTimeGlobalValue;
							break;
						case "dropoffTime":
							data.DropoffTime.Value = DropoffTimeGlobalValue;
							break;
						default:
							break;
					}
				}

				// The collection is rebuilt only after every row has been written.
				UpdateAllInputs();
			}
			catch (Exception e)
			{
				logger.ErrorException(string.Format("Error applying {0} configuration for all Binary Inputs.", type), e);
			}
		}

		public void EnableAllInputs(string type, bool enable = true)
		{
			try
			{
				foreach (var data in BinaryData)
				{
					switch (type)
					{
						case "debounceTime":
							data.DebounceTime.Enabled = enable;
							break;
						case "pickupTime":
							data.PickupTime.Enabled = enable;
							break;
						case "dropoffTime":
							data.DropoffTime.Enabled = enable;
							break;
						default:
							break;
					}
				}

				UpdateAllInputs();
			}
			catch (Exception e)
			{
				logger.ErrorException(string.Format("Error to enable the timer configuration for all Binary Inputs."), e);
			}
		}

		/// <summary>
		/// A null parameter (no row bound) is ignored; any other parameter is cast to BinaryInput.
		/// Null and empty text both count as an empty time.
		/// </summary>
		public void IsTimeNull(object parameter, string type, string time)
		{
			if (parameter == null)
				return;

			var data = (BinaryInput) parameter;
			switch (type)
			{
				case "debounceTime":
					data.DebounceTime.IsTimeNull = string.IsNullOrEmpty(time);
					break;
				case "pickupTime":
					data.PickupTime.IsTimeNull = string.IsNullOrEmpty(time);
					break;
				case "dropoffTime":
					data.DropoffTime.IsTimeNull = string.IsNullOrEmpty(time);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Stops at the first invalid timer: CheckValues throws, the message box shows its text,
		/// and the result is false. Disabled empty timers in rows checked earlier keep the defaults
		/// already written.
		/// </summary>
		public bool ValidateBinaryInputs()
		{
			try
			{
				foreach (var item in BinaryData)
				{
					CheckValues(item.DebounceTime, item.Input, "debounceTime");
					CheckValues(item.PickupTime, item.Input, "pickupTime");
					CheckValues(item.DropoffTime, item.Input, "dropoffTime");
				}
				return true;
			}
			catch (Exception e)
			{
				GetService<Services.IMessageBoxService>().ShowErrorMessage(e.Message);
				return false;
			}
		}
		#endregion

		#region PrivateMethods
		/// <summary>
		/// Clearing and re-adding the same items in the same order makes the ObservableCollection
		/// raise collection-change notices, so bound rows re-read their values even though the
		/// items are unchanged.
		/// </summary>
		private void UpdateAllInputs()
		{
			var aux = BinaryData.ToList();
			BinaryData.Clear();

			foreach (var data in aux)
			{
				BinaryData.Add(data);
			}

			RaisePropertyChanged("BinaryData");
		}

		/// <summary>
		/// An enabled time fails if it is empty or outside MinValue..MaxValue, with both bounds
		/// inclusive. A disabled empty time gets its kind's default: 11 for debounce, 100
		/// otherwise.
		/// </summary>
		private void CheckValues(TimeObject time, string input, string type)
		{
			if (time.Enabled && (time.IsTimeNull || time.Value < time.MinValue || time.Value > time.MaxValue))
			{
				var exception = new Exception(LanguageResources.Properties.Resources.Invalid_Parameter);
				// The Data entry names the failing field as the row's Input and the kind joined by
				// an underscore.
				exception.Data.Add("ParameterName", string.Format("{0}_{1}", input, type));
				throw exception;
			}

			else if (!time.Enabled && time.IsTimeNull)
			{
				switch (type)
				{
					case "debounceTime":
						time.Value = 11;
						break;
					case "pickupTime":
						time.Value = 100;
						break;
					case "dropoffTime":
						time.Value = 100;
						break;
					default:
						break;
				}
			}
		}
		#endregion

		#region Constructor
		private static Logger logger = LogManager.GetLogger("Components.Binary.ViewModel.BinaryInputComponentViewModel");
		#endregion
	}
}
