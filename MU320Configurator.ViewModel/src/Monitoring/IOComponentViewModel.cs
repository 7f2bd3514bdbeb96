/*
 * Holds the state and user label of one binary input or output for a row of the binary monitoring
 * window. Load copies the name, type, state and label, and IsOn and UserLabel announce their own
 * changes. A closing empty-name change refreshes the rest, since Name and Type have private
 * setters that raise nothing.
 */
using Components.Base.ViewModel;
using MU320Configurator.Util;

namespace MU320Configurator.ViewModel.Monitoring
{
    /// <summary>
    /// View model of one binary input or output in the binary monitoring window.
    /// </summary>
    public class IOComponentViewModel : ControlViewModelBase
    {
        #region Members

        private bool isOn;
        private string userLabel;

        #endregion

        #region Properties

        public string Name { get; private set; }
        public IOType Type { get; private set; }
        /// <summary>
        /// Both widths are set from outside and raise no change notice.
        /// </summary>
        public int UserLabelWidth { get; set; }
        public int StackPanelWidth { get; set; }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                isOn = value;
                RaisePropertyChanged("IsOn");
            }
        }

        public string UserLabel
        {
            get { return userLabel; }
            set
            {
                userLabel = value;
                RaisePropertyChanged("UserLabel");
            }
        }

        #endregion

        #region Methods

        public void Load(string name, bool isOn, IOType type, string userLabel)
        {
            Name = name;
            Type = type;
            IsOn = isOn;
            UserLabel = userLabel;
            RaisePropertyChanged(string.Empty);
        }

        #endregion
    }
}
