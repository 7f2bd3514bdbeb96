/*
 * Holds what one read gives for a GOOSE input, so that a row of the monitoring window can bind to
 * it. Load copies the input's state, quality, subscription state and quality, the two availability
 * flags and its source into the properties, and each setter announces its own change. A final
 * change with an empty name then refreshes every binding. UserLabelWidth is set from outside and
 * raises no change notice, so a later change is not picked up by bindings already made.
 */
using Components.Base.ViewModel;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of one GOOSE input in the binary monitoring window: its state and quality, the
    /// state and quality of its subscription, and its source.
    /// </summary>
    public class GooseInputComponentViewModel : ControlViewModelBase
    {
        #region Members

        private bool isOn;
        private string userLabel;
        private string quality;
        private bool subscriptionIsOn;
        private string subscriptionQuality;
        private bool subscriptionQAvailable;
        private bool subscriptionIsOnAvailable;
        private string labelToolTip;

        #endregion

        #region Properties

        public int Id { get; private set; }
        public string Name { get; private set; }
        public int UserLabelWidth { get; set; }

        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; RaisePropertyChanged("IsOn"); }
        }

        public string UserLabel
        {
            get { return userLabel; }
            set { userLabel = value; RaisePropertyChanged("UserLabel"); }
        }

        public string Quality
        {
            get { return quality; }
            set { quality = value; RaisePropertyChanged("Quality"); }
        }

        public bool SubscriptionIsOn
        {
            get { return subscriptionIsOn; }
            set { subscriptionIsOn = value; RaisePropertyChanged("SubscriptionIsOn"); }
        }

        public string SubscriptionQuality
        {
            get { return subscriptionQuality; }
            set { subscriptionQuality = value; RaisePropertyChanged("SubscriptionQuality"); }
        }

        public bool SubscriptionQAvailable
        {
            get { return subscriptionQAvailable; }
            set { subscriptionQAvailable = value; RaisePropertyChanged("SubscriptionQAvailable"); }
        }

        public bool SubscriptionIsOnAvailable
        {
            get { return subscriptionIsOnAvailable; }
            set { subscriptionIsOnAvailable = value; RaisePropertyChanged("SubscriptionIsOnAvailable"); }
        }

        /// <summary>
        /// The source on the first line and its control block on the second.
        /// </summary>
        public string LabelToolTip
        {
            get { return labelToolTip; }
            set { labelToolTip = value; RaisePropertyChanged("LabelToolTip"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The arguments are copied in as given, with no checks, so a null label or quality stays
        /// null.
        /// </summary>
        public void Load(string name, bool isOn, int id, string userLabel, string quality, bool subscriptionIsOn, string subscriptionQuality,
                         bool subscriptionQAvailable, bool subscriptionIsOnAvailable, string src, string srcCB)
        {
            Name = name;
            Id = id;
            IsOn = isOn;
            UserLabel = userLabel;
            Quality = quality;
            SubscriptionIsOn = subscriptionIsOn;
            SubscriptionQuality = subscriptionQuality;
            SubscriptionQAvailable = subscriptionQAvailable;
            SubscriptionIsOnAvailable = subscriptionIsOnAvailable;
            // The source and its control block are joined by a newline, as given. A null one
            // leaves its line empty, since string.Format writes null as an empty string.
            LabelToolTip = string.Format("{0}\n{1}", src, srcCB);
            // Name and Id have plain private setters that raise nothing, so only this empty-name
            // change brings them to the view.
            RaisePropertyChanged(string.Empty);
        }

        #endregion
    }
}
