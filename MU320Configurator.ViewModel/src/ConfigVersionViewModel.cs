/*
 * Holds the configuration versions offered to the view and the currently selected one. The
 * constructor preselects the last entry of the supplied dictionary, and Close asks the view to
 * close.
 */
using Components.Base.ViewModel;
using MU320Configurator.Util;
using System.Collections.Generic;
using System.Linq;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    public class ConfigVersionViewModel : ControlViewModelBase
    {
        #region Private Members

        /// <summary>
        /// The caller's dictionary is used directly, and the view model never changes it.
        /// </summary>
        private Dictionary<decimal, string> configVersionItemSource = null;
        private KeyValuePair<decimal, string> configVersion;
        #endregion

        #region Public Members

        public string ConfigurationVersionTitle
        {
            get { return Properties.Resources.Configuration_Version; }
        }

        public string VersionLabel
        {
            get { return Properties.Resources.Version; }
        }
        /// <summary>
        /// Config version Items
        /// </summary>
        public Dictionary<decimal, string> ConfigVersionItemSource
        {
            get { return configVersionItemSource; }
        }
        /// <summary>
        /// Selected config Version
        /// </summary>
        public KeyValuePair<decimal, string> ConfigVersion
        {
            get { return this.configVersion; }

            set
            {
                // There is no equality check, so assigning the same pair still raises the change
                // notification.
                this.configVersion = value;
                this.RaisePropertyChanged("ConfigVersion");
            }
        }
        #endregion

        public ConfigVersionViewModel(Dictionary<decimal, string> configVersionItems)
        {
            this.configVersionItemSource = configVersionItems;
            // Picks the last entry in the dictionary's enumeration order. Last() throws
            // InvalidOperationException when the dictionary is empty.
            configVersion = configVersionItemSource.Last();
        }

        #region Public Methods
        public void Close()
        {
            RaiseCloseRequested(true);
        }
        #endregion
    }
}
