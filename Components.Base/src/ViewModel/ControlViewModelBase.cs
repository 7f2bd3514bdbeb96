using System;
using System.ComponentModel;
using Commands;
using Services;

namespace Components.Base.ViewModel
{
    /// <summary>
    /// Base of the view models: property change notification, the services and the mediator,
    /// the OK/Cancel commands and the events through which a view model asks its view to open a
    /// dialog, close, focus a field, show a status or learn that an edition started or ended.
    /// Touches no WPF type, so view models run without a UI.
    /// </summary>
    public abstract class ControlViewModelBase : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<ParameterEventArgs> OpenDialogRequested;
        public event EventHandler<ParameterEventArgs> CloseRequested;
        public event EventHandler<ParameterEventArgs> FocusRequested;
        public event EventHandler<ParameterEventArgs> UpdateStatusRequested;
        public event EventHandler<ParameterEventArgs> DataUpdated;
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        public event EventHandler LanguageUpdated;

        #endregion

        #region Private fields

        private readonly Action<object> languageChangedAction;
        private bool progressBarVisibility;
        private RelayCommand okCommand;
        private RelayCommand cancelCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Registers the view model for language changes; UnregisterEvents removes it.
        /// </summary>
        protected ControlViewModelBase()
        {
            languageChangedAction = o => UpdateLanguage();
            Mediator.Register(ViewModelMessages.LanguageChanged, languageChangedAction);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The mediator shared by all view models.
        /// </summary>
        public Mediator Mediator
        {
            get { return Mediator.Instance; }
        }

        /// <summary>
        /// Whether the view shows its progress bar.
        /// </summary>
        public bool ProgressBarVisibility
        {
            get { return progressBarVisibility; }
            set
            {
                progressBarVisibility = value;
                RaisePropertyChanged("ProgressBarVisibility");
            }
        }

        /// <summary>
        /// The OK button: calls OkClick.
        /// </summary>
        public RelayCommand OkCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(param => OkClick())); }
        }

        /// <summary>
        /// The Cancel button: calls CancelClick.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(param => CancelClick())); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The service registered for T in the ServiceContainer, or null.
        /// </summary>
        public T GetService<T>() where T : class
        {
            return ServiceContainer.Instance.GetService<T>();
        }

        /// <summary>
        /// Detaches the view model from the mediator. Views call it when they close.
        /// </summary>
        public virtual void UnregisterEvents()
        {
            Mediator.Unregister(ViewModelMessages.LanguageChanged, languageChangedAction);
        }

        /// <summary>
        /// What the OK button does; nothing unless overridden.
        /// </summary>
        protected virtual void OkClick()
        {
        }

        /// <summary>
        /// What the Cancel button does: ends the edition unless overridden.
        /// </summary>
        protected virtual void CancelClick()
        {
            RaiseEditEnded();
        }

        /// <summary>
        /// Called when the language changes: refreshes every binding and tells the view
        /// (LanguageUpdated).
        /// </summary>
        protected virtual void UpdateLanguage()
        {
            RaisePropertyChanged(string.Empty);
            RaiseUpdatedLanguage();
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Asks the view to open a dialog; the first parameter is the window type.
        /// </summary>
        protected void RaiseOpenDialog(params object[] parameters)
        {
            OpenDialogRequested?.Invoke(this, new ParameterEventArgs(parameters));
        }

        /// <summary>
        /// Asks the view to close; a given value becomes the dialog result.
        /// </summary>
        protected void RaiseCloseRequested(params object[] parameters)
        {
            CloseRequested?.Invoke(this, new ParameterEventArgs(parameters));
        }

        /// <summary>
        /// Asks the view to focus the named field.
        /// </summary>
        protected void RaiseSetFocusRequested(string field)
        {
            FocusRequested?.Invoke(this, new ParameterEventArgs(field));
        }

        /// <summary>
        /// Asks the view to show a status text.
        /// </summary>
        protected void RaiseUpdateStatus(string status)
        {
            UpdateStatusRequested?.Invoke(this, new ParameterEventArgs(status));
        }

        /// <summary>
        /// Tells the view that the data it shows changed.
        /// </summary>
        protected void RaiseDataUpdated(params object[] parameters)
        {
            DataUpdated?.Invoke(this, new ParameterEventArgs(parameters));
        }

        protected void RaiseEditStarted()
        {
            EditStarted?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseEditEnded()
        {
            EditEnded?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseUpdatedLanguage()
        {
            LanguageUpdated?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
