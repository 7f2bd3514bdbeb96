/*
 * Hosts the binary outputs editor, a WPF control that hands the logical device and output indexes
 * to BinaryOutputsViewModel and passes its label and data to the embedded label control. The view
 * model's edit-ended, data-updated and status events and the label control's edit-started event
 * are re-raised as this control's own events, with the control as sender and new empty EventArgs.
 * Callers construct it, call Load to fill it, and call Dispose to detach the handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Services;
using Components.Binary.ViewModel;
using IEC61850.SCL;
using NLog;
using Components.Base.ViewModel;

namespace Components.Binary.View
{
    /// <summary>
    /// Interaction logic for BinaryOutputsUserControl.xaml
    /// </summary>
    public partial class BinaryOutputsUserControl : UserControl
    {
        #region Internal events

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        public event EventHandler<EventArgs> UpdateStatusRequested;
        public event EventHandler<EventArgs> DataUpdated;

        #endregion

        #region Private fields

        private BinaryOutputsViewModel boViewModel;

        private tLDevice parentDevice;

        private int[] outputs;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BinaryOutputsUserControl(tLDevice parentDevice, int[] outputs, string title)
        {
            // Must run first: it creates the named XAML elements, including UserLabel_UserControl,
            // which the handler hookup below uses.
            InitializeComponent();
            
            this.parentDevice = parentDevice;
            this.outputs = outputs;

            // Creates the view model to control binary outputs
            boViewModel = new BinaryOutputsViewModel(title);
           
            // Binds view model events
            boViewModel.EditEnded += this.RaiseEditEnded;
            boViewModel.DataUpdated += this.RaiseDataUpdated;
            boViewModel.UpdateStatusRequested += this.RaiseUpdateStatus;
            UserLabel_UserControl.EditStarted += this.RaiseEditStarted;

            // DataContext for the current UserControl (current View)
            this.DataContext = boViewModel;
        }

        /// <summary>
        /// Constructor; a user label takes at most userLabelMaxLength characters.
        /// </summary>
        public BinaryOutputsUserControl(tLDevice parentDevice, int[] outputs, string title, int userLabelMaxLength)
            : this(parentDevice, outputs, title)
        {
            // Runs after the chained constructor, so the label control already exists and its
            // handler is attached.
            UserLabel_UserControl.MaxLength = userLabelMaxLength;
        }

        #endregion

        #region Public methods

        public void Load()
        {
            // The view model loads first because the label control is given its label text and
            // Data right after.
            boViewModel.Load(parentDevice, outputs);
            UserLabel_UserControl.Load(boViewModel.BinaryOutputLabel, boViewModel.Data);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The original sender and arguments are dropped; subscribers always see this control as
        /// sender.
        /// </summary>
        protected void RaiseEditEnded(object sender, EventArgs e)
        {
            if (EditEnded != null)
                EditEnded(this, new EventArgs());
        }

        protected void RaiseEditStarted(object sender, EventArgs e)
        {
            if (EditStarted != null)
                EditStarted(this, new EventArgs());
        }

        protected void RaiseUpdateStatus(object sender, EventArgs e)
        {
            if (UpdateStatusRequested != null)
                UpdateStatusRequested(this, new EventArgs());
        }

        /// <summary>
        /// The ParameterEventArgs payload is discarded; subscribers get an empty EventArgs.
        /// </summary>
        protected void RaiseDataUpdated(object sender, ParameterEventArgs e)
        {
            if (DataUpdated != null)
                DataUpdated(this, new EventArgs());
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Releases resources
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes every handler the constructor attached, so the view model and label
            // control stop holding references to this control.
            UserLabel_UserControl.Dispose();
            UserLabel_UserControl.EditStarted -= this.RaiseEditStarted;
            boViewModel.EditEnded -= this.RaiseEditEnded;
            boViewModel.DataUpdated -= this.RaiseDataUpdated;
            boViewModel.UpdateStatusRequested -= this.RaiseUpdateStatus;
            boViewModel.UnregisterEvents();
        }

        #endregion
    }
}
