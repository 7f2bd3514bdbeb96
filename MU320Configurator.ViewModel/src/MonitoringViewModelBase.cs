using System;
using System.ComponentModel;
using System.Threading;
using Components.Base.ViewModel;
using MU320Configurator.Util;
using NLog;
using Services;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// Base of the view models of the HMI monitoring windows. A read of the device runs on a
    /// background worker and its values are shown on the thread the view model was made on (the UI
    /// thread in the program). A view model that refreshes reads again every REFRESH_PERIOD from its
    /// first good read until its window closes. A failed read stops the refresh, shows the view
    /// model's error and asks the window to close. The window also closes with the HMI window
    /// (CloseHMINotification) and when another monitoring window lost the connection (CloseWindow).
    /// </summary>
    public abstract class MonitoringViewModelBase : ControlViewModelBase
    {
        #region Members

        /// <summary>
        /// Milliseconds between two reads, as the binary monitoring polls.
        /// </summary>
        protected const int REFRESH_PERIOD = 5000;

        private static Logger logger = LogManager.GetLogger("MU320Configurator.ViewModel.MonitoringViewModelBase");

        /// <summary>
        /// The UI thread's context (the dispatcher's in the program), null where none runs.
        /// </summary>
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;
        private readonly bool refresh;
        private readonly Action<object> closeAction;
        private Timer timer;
        private bool updatingData;
        private bool closed;

        #endregion

        #region Constructor

        protected MonitoringViewModelBase(bool refresh)
        {
            this.refresh = refresh;
            closeAction = o => CloseWindow();
            Mediator.Register(ViewModelMessages.CloseHMINotification, closeAction);
            Mediator.Register(ViewModelMessages.CloseWindow, closeAction);
        }

        #endregion

        #region Abstract members

        /// <summary>
        /// Reads the device; runs on the background worker.
        /// </summary>
        protected abstract MUResult ReadValues();

        /// <summary>
        /// Shows what a good read gave; runs on the view model's thread.
        /// </summary>
        protected abstract void ShowValues();

        /// <summary>
        /// The message shown when a read fails.
        /// </summary>
        protected abstract string ReadErrorMessage { get; }

        /// <summary>
        /// Whether a timer tick may read now; a view model pauses its refresh by returning false.
        /// </summary>
        protected virtual bool RefreshAllowed
        {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the device on a background worker and shows the result. A tick that comes while
        /// a read runs is dropped.
        /// </summary>
        public void UpdateValues()
        {
            updatingData = true;
            MUResult result = MUResult.UnknownError;
            BackgroundWorker worker = new BackgroundWorker();
            ProgressBarVisibility = true;
            worker.DoWork += (s, args) => { result = ReadValues(); };
            worker.RunWorkerCompleted += (s, args) =>
            {
                ProgressBarVisibility = false;
                if (args.Error != null)
                {
                    logger.ErrorException(ReadErrorMessage, args.Error);
                    result = MUResult.UnknownError;
                }

                // A read that ends after the window closed shows nothing.
                if (!closed)
                    ShowResult(result);
                updatingData = false;
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// A good read is shown, tells the view (DataUpdated) and starts the refresh; any other
        /// result stops it, shows the error and asks the window to close.
        /// </summary>
        protected void ShowResult(MUResult result)
        {
            if (result == MUResult.Success)
            {
                ShowValues();
                RaiseDataUpdated();
                if (refresh && timer == null && !closed)
                    timer = new Timer(o => OnUIThread(Tick), null, REFRESH_PERIOD, REFRESH_PERIOD);
            }
            else
            {
                StopRefresh();
                GetService<IMessageBoxService>().ShowErrorMessage(ReadErrorMessage);
                RaiseCloseRequested();
            }
        }

        /// <summary>
        /// Stops the refresh and detaches the view model; with close true it also asks the window
        /// to close. The window calls it with false once it has closed.
        /// </summary>
        public void CloseWindow(bool close = true)
        {
            closed = true;
            StopRefresh();
            UnregisterEvents();
            if (close)
                RaiseCloseRequested();
        }

        /// <summary>
        /// Also leaves the close messages.
        /// </summary>
        public override void UnregisterEvents()
        {
            base.UnregisterEvents();
            Mediator.Unregister(ViewModelMessages.CloseHMINotification, closeAction);
            Mediator.Unregister(ViewModelMessages.CloseWindow, closeAction);
        }

        private void StopRefresh()
        {
            Timer stopped = timer;
            timer = null;
            if (stopped != null)
                stopped.Dispose();
        }

        private void Tick()
        {
            if (timer != null && !updatingData && RefreshAllowed)
                UpdateValues();
        }

        /// <summary>
        /// Runs the action on the view model's thread, or at once where there is no UI thread.
        /// </summary>
        private void OnUIThread(Action action)
        {
            if (uiContext != null)
                uiContext.Post(o => action(), null);
            else
                action();
        }

        #endregion
    }
}
