using MU320Configurator.Model;
using Services;
using System;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Editor of the binary input debouncing of a configuration of version 6.0: one switch and one
    /// time (ms) for all inputs, kept in the digital section of the private parameters.
    /// </summary>
    public class DebouncingViewModel : EditorViewModelBase
    {
        private Digital digital;

        #region Labels

        public string TitleLabel { get { return Properties.Resources.Debouncing_configuration; } }
        public string EnableLabel { get { return Properties.Resources.Enable; } }
        public string DebouncingTimeLabel { get { return Properties.Resources.Debouncing_time; } }
        public string DebouncingTimeTooltip { get { return string.Format("{0} - {1} ms", digital.MinDebouncingTime, digital.MaxDebouncingTime); } }

        #endregion

        #region Properties

        public bool IsDebouncingEnabled
        {
            get { return digital.IsDebouncingEnabled; }
            set
            {
                digital.IsDebouncingEnabled = value;
                RaisePropertyChanged("IsDebouncingEnabled");
            }
        }

        public int DebouncingTime
        {
            get { return digital.DebouncingTime; }
            set
            {
                digital.DebouncingTime = value;
                RaisePropertyChanged("DebouncingTime");
            }
        }

        /// <summary>
        /// Set by the view while the time box is empty, which no number can show.
        /// </summary>
        public bool IsDebouncingTimeNull { get; set; }

        #endregion

        public DebouncingViewModel()
        {
            Load();
        }

        #region Public Methods

        protected override void OkClick()
        {
            try
            {
                if (IsDebouncingEnabled && IsDebouncingTimeNull)
                    throw new Exception(Properties.Resources.Invalid_Parameter);

                digital.Validate();
            }
            catch (Exception ex)
            {
                GetService<IMessageBoxService>().ShowErrorMessage(ex.Message);
                RaiseSetFocusRequested("Debouncing");
                return;
            }

            digital.Save();
            RaiseEditEnded();
        }

        #endregion

        protected override void Load()
        {
            digital = new Digital();
            digital.Load();
            IsDebouncingTimeNull = false;
            RaisePropertyChanged(string.Empty);
        }
    }
}
