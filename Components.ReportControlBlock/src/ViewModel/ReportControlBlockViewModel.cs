/*
 * Edits the report control blocks of one logical device: the model created from the device and
 * report configuration supplies the list of stored blocks and the dataset names, and takes the
 * saves and removals. Starting a new block or editing the selected one copies values into bindable
 * properties, with the numeric fields held as text. It also switches the form into edit mode and
 * sets the instance limit that validation uses. OK validates those properties, removes the old
 * block when editing, saves a new object built from the form and reloads the list. Cancel and
 * delete also return to browse mode and reload the list. EditReport and delete act on
 * SelectedReport, so a block must be selected before either runs.
 */
using Commands;
using Components.Base.ViewModel;
using Components.ReportControlBlock.Model;
using Components.ReportControlBlock.Objects;
using Components.ReportControlBlock.Properties;
using Components.ReportControlBlock.Util;
using IEC61850.SCL;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Components.ReportControlBlock.ViewModel
{
    /// <summary>
    /// Component View Model
    /// </summary>
    public class ReportControlBlockViewModel : ControlViewModelBase
    {
        #region Text Properties

        /// <summary>
        /// Gets New Label
        /// </summary>
        public string NewLabel { get => Resources.New; }

        /// <summary>
        /// Gets Edit Label
        /// </summary>
        public string EditLabel { get => Resources.Edit; }

        /// <summary>
        /// Gets Delete Label
        /// </summary>
        public string DeleteLabel { get => Resources.Delete; }

        /// <summary>
        /// Gets Message Name Label
        /// </summary>
        public string MessageNameLabel { get => Resources.Message_Name; }

        /// <summary>
        /// Gets Description Label
        /// </summary>
        public string DescriptionLabel { get => Resources.Description; }

        /// <summary>
        /// Gets Dataset Label
        /// </summary>
        public string DatasetLabel { get => Resources.Dataset; }

        /// <summary>
        /// Gets Integrity Period Label
        /// </summary>
        public string IntegrityPeriodLabel { get => Resources.Integrity_Period; }

        /// <summary>
        /// Gets Report ID Label
        /// </summary>
        public string ReportIDLabel { get => Resources.Report_ID; }

        /// <summary>
        /// Gets Buffered Label
        /// </summary>
        public string BufferedLabel { get => Resources.Buffered; }

        /// <summary>
        /// Gets Buffer Time Label
        /// </summary>
        public string BufferTimeLabel { get => Resources.Buffer_Time; }

        /// <summary>
        /// Gets Num Instances Label
        /// </summary>
        public string NumInstancesLabel { get => Resources.Instance_Number; }

        /// <summary>
        /// Gets Indexed Label
        /// </summary>
        public string IndexedLabel { get => Resources.Indexed; }

        /// <summary>
        /// Gets Data Change Label
        /// </summary>
        public string DChgTriggerLabel { get => Resources.Data_Change; }

        /// <summary>
        /// Gets Quality Change Label
        /// </summary>
        public string QChgTriggerLabel { get => Resources.Quality_Change; }

        /// <summary>
        /// Gets Data Update Label
        /// </summary>
        public string DUpdTriggerLabel { get => Resources.Data_Update; }

        /// <summary>
        /// Gets Integrity Label
        /// </summary>
        public string IntegrityLabel { get => Resources.Integrity; }

        /// <summary>
        /// Gets General Interrogation Label
        /// </summary>
        public string GiTriggerLabel { get => Resources.General_Interrogation; }

        /// <summary>
        /// Gets Sequence Number Label
        /// </summary>
        public string SeqNumOptLabel { get => Resources.Sequence_Number; }

        /// <summary>
        /// Gets Report Time Stamp Label
        /// </summary>
        public string ReportTimeStampOptLabel { get => Resources.Report_Timestamp; }

        /// <summary>
        /// Gets Data Set Name Label
        /// </summary>
        public string DataSetNameOptLabel { get => Resources.Dataset_Name; }

        /// <summary>
        /// Gets Reason For Inclusion Label
        /// </summary>
        public string ReasonForInclusionOptLabel { get => Resources.Reason_For_Inclusion; }

        /// <summary>
        /// Gets Data Reference Label
        /// </summary>
        public string DataRefOptLabel { get => Resources.DataReference; }

        /// <summary>
        /// Gets Entry ID Label
        /// </summary>
        public string EntryIdOptLabel { get => Resources.Entry_ID; }

        /// <summary>
        /// Gets Configuration Revision Label
        /// </summary>
        public string ConfigRevOptLabel { get => Resources.Configuration_Revision; }

        /// <summary>
        /// Gets Buffer Over Flow Label
        /// </summary>
        public string BufferOverFlowOptLabel { get => Resources.Buffer_Overflow; }

        /// <summary>
        /// Gets Optional Fields Label
        /// </summary>
        public string OptionalFieldsLabel { get => Resources.Optional_Fields; }

        /// <summary>
        /// Gets Trigger Options Label
        /// </summary>
        public string TriggerOptionsLabel { get => Resources.Trigger_Options; }

        /// <summary>
        /// Gets Report Type Label
        /// </summary>
        public string ReportTypeLabel { get => Resources.Report_Type; }

        /// <summary>
        /// Gets Saved Report Control Blocks Label
        /// </summary>
        public string SavedReportControlBlocksLabel { get => Resources.Saved_Report_Control_Blocks; }

        #endregion

        #region Commands

        /// <summary>
        /// Gets New Report Command
        /// </summary>
        public ICommand NewReportCommand
        {
            get
            {
                if (this.newReportCommand == null)
                {
                    // The command is created on the first read and kept in the field, so every
                    // binding gets the same instance. It ignores its parameter and always calls
                    // NewReportControl.
                    this.newReportCommand = new RelayCommand((param) => this.NewReportControl());
                }

                return this.newReportCommand;
            }
        }

        /// <summary>
        /// Gets Edit Report Command
        /// </summary>
        public ICommand EditReportCommand
        {
            get
            {
                if (this.editReportCommand == null)
                {
                    // Cached like the new command. EditReport reads every value from
                    // SelectedReport, so a block must be selected before this command runs.
                    this.editReportCommand = new RelayCommand((param) => this.EditReport());
                }

                return this.editReportCommand;
            }
        }

        /// <summary>
        /// Gets Delete Report Command
        /// </summary>
        public ICommand DeleteReportCommand
        {
            get
            {
                if (this.deleteReportCommand == null)
                {
                    // Cached like the others. It goes through DeleteReport, so a confirmation
                    // question comes before any removal.
                    this.deleteReportCommand = new RelayCommand((param) => this.DeleteReport());
                }

                return this.deleteReportCommand;
            }
        }

        #endregion

        #region Commands Fields

        /// <summary>
        /// New Report Command
        /// </summary>
        private ICommand newReportCommand;

        /// <summary>
        /// Edit Report Command
        /// </summary>
        private ICommand editReportCommand;

        /// <summary>
        /// Delete Report Command
        /// </summary>
        private ICommand deleteReportCommand;

        #endregion

        #region ItemSources

        /// <summary>
        /// Gets or Sets Report Item Source
        /// </summary>
        public List<ReportControlBlockObject> ReportItemSource
        {
            get
            {
                // The stored blocks shown for selection. After every save, delete or cancel the
                // whole list is replaced from the model, not changed in place.
                return this.reportItemSource;
            }

            set
            {
                // Only this setter raises the notification, so the view sees a change only when a
                // new list is assigned, not when the current one is changed.
                this.reportItemSource = value;
                this.RaisePropertyChanged("ReportItemSource");
            }
        }

        /// <summary>
        /// Gets or Sets Dataset Item Source
        /// </summary>
        public List<string> DatasetItemSource
        {
            get
            {
                // Dataset names a block may reference. ValidateFields accepts Dataset only if it
                // equals one of these entries, and NewReportControl does not open the form when
                // this list is null or empty.
                return this.datasetItemSource;
            }

            set
            {
                this.datasetItemSource = value;
                this.RaisePropertyChanged("DatasetItemSource");
            }
        }

        #endregion

        #region Enabled Properties

        /// <summary>
        /// Gets or Sets EditReportPanelEnabled
        /// </summary>
        public bool EditReportPanelEnabled
        {
            get
            {
                return this.editReportPanelEnabled;
            }

            set
            {
                this.editReportPanelEnabled = value;
                this.RaisePropertyChanged("EditReportPanelEnabled");
            }
        }

        /// <summary>
        /// Gets or Sets SelectPanelEnabled
        /// </summary>
        public bool SelectPanelEnabled
        {
            get
            {
                return this.selectPanelEnabled;
            }

            set
            {
                // True while no edit is running: NewReportControl and EditReport set it false, and
                // OK, Cancel and delete set it back to true.
                this.selectPanelEnabled = value;
                this.RaisePropertyChanged("SelectPanelEnabled");
            }
        }

        /// <summary>
        /// Gets or Sets EditPanelVisible
        /// </summary>
        public bool? EditPanelVisible
        {
            get
            {
                // Null until the first edit starts, because the field is a nullable bool. After
                // that it is true while a block is being edited and false once the edit is saved,
                // cancelled or the block is deleted.
                return this.editPanelVisible;
            }

            set
            {
                this.editPanelVisible = value;
                this.RaisePropertyChanged("EditPanelVisible");
            }
        }

        /// <summary>
        /// Gets if Delete button enabled
        /// </summary>
        public bool DeleteEnabled => this.SelectedReport != null;

        #endregion

        #region Tips

        /// <summary>
        /// Gets Max Length Message Name
        /// </summary>
        public int MaxLengthMessageName => Constants.MAX_LENGTH_MESSAGE_NAME;

        /// <summary>
        /// Gets Name/ID Tooltip
        /// </summary>
        public string NameIdTooltip => Common.GetNameToolTip();

        /// <summary>
        /// Gets Description Tooltip
        /// </summary>
        public string DescriptionTooltip => $"{Components.Base.Properties.Resources.Except_Characters}: < , >";

        /// <summary>
        /// Gets Integrity Period Tooltip
        /// </summary>
        public string IntegrityPeriodToolTip => $"{Constants.REPORT_CONTROL_MIN_INTEGRIT_PERIOD} - {Constants.REPORT_CONTROL_MAX_INTEGRIT_PERIOD}";

        /// <summary>
        /// Gets Buffer Time Tooltip
        /// </summary>
        public string BufferTimeTooltip => $"{Constants.REPORT_CONTROL_MIN_BUFFER_TIME} - {Constants.REPORT_CONTROL_MAX_BUFFER_TIME}";

        /// <summary>
        /// Gets Number Instances Tooltip
        /// </summary>
        public string NumInstancesTooltip => $"{Constants.REPORT_CONTROL_MIN_INSTANCES} - {this.MaxInstances}";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or Sets Max Instances
        /// </summary>
        private uint MaxInstances
        {
            get
            {
                return this.maxInstances;
            }

            set
            {
                this.maxInstances = value;
                // NumInstancesTooltip is built from this limit, so it is notified here as well.
                // The property is private, so only NewReportControl and EditReport change the
                // limit.
                this.RaisePropertyChanged("NumInstancesTooltip");
            }
        }

        /// <summary>
        /// Gets or Sets IntegrityPeriod
        /// </summary>
        public string IntegrityPeriod
        {
            get
            {
                // Integrity period, buffer time and instance count are kept as text so the text
                // boxes can hold any input. ValidateFields checks the range of each one, and
                // OkClick converts it to uint.
                return this.integrityPeriod;
            }

            set
            {
                this.integrityPeriod = value;
                this.RaisePropertyChanged("IntegrityPeriod");
            }
        }

        /// <summary>
        /// Gets or Sets SelectedReport
        /// </summary>
        public ReportControlBlockObject SelectedReport
        {
            get
            {
                // Null means a new block is being created. OkClick uses this to decide between
                // replacing the selected block and adding one.
                return this.selectedReport;
            }
            set
            {
                this.selectedReport = value;
                this.RaisePropertyChanged("SelectedReport");
                // DeleteEnabled is computed from SelectedReport and has no setter, so it must be
                // notified here, or the Delete button would keep its old state.
                this.RaisePropertyChanged("DeleteEnabled");
            }
        }

        /// <summary>
        /// Gets or Sets MessageName
        /// </summary>
        public string MessageName
        {
            get
            {
                return this.messageName;
            }

            set
            {
                this.messageName = value;
                this.RaisePropertyChanged("MessageName");
            }
        }

        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        public string Description
        {
            get 
            { 
                return this.description;
            }

            set 
            {
                this.description = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or Sets Dataset
        /// </summary>
        public string Dataset
        {
            get 
            {
                return this.dataset;
            }

            set 
            {
                this.dataset = value;
                this.RaisePropertyChanged("Dataset");
            }
        }

        /// <summary>
        /// Gets or Sets ReportId
        /// </summary>
        public string ReportId
        {
            get 
            { 
                return this.reportId;
            }

            set 
            {
                this.reportId = value;
                this.RaisePropertyChanged("ReportId");
            }
        }

        /// <summary>
        /// Gets or Sets IsBuffered
        /// </summary>
        public bool IsBuffered
        {
            get 
            { 
                // When false, ValidateFields does not check BufferTime at all.
                return this.isBuffered;
            }

            set 
            {
                this.isBuffered = value;
                this.RaisePropertyChanged("IsBuffered");
            }
        }

        /// <summary>
        /// Gets or Sets BufferTime
        /// </summary>
        public string BufferTime
        {
            get 
            { 
                return this.bufferTime;
            }

            set 
            {
                this.bufferTime = value;
                this.RaisePropertyChanged("BufferTime");
            }
        }

        /// <summary>
        /// Gets or Sets IsIndexed
        /// </summary>
        public bool IsIndexed
        {
            get 
            { 
                // When false, ValidateFields does not check NumInstances at all.
                return this.isIndexed;
            }

            set 
            {
                this.isIndexed = value;
                this.RaisePropertyChanged("IsIndexed");
            }
        }

        /// <summary>
        /// Gets or Sets NumInstances
        /// </summary>
        public string NumInstances
        {
            get 
            { 
                // Text form of the instance count. When IsIndexed is true it must parse to a value
                // from 1 up to MaxInstances.
                return this.numInstances;
            }

            set 
            {
                this.numInstances = value;
                this.RaisePropertyChanged("NumInstances");
            }
        }

        /// <summary>
        /// Gets or Sets DChgTrigger
        /// </summary>
        public bool DChgTrigger
        {
            get 
            { 
                return this.dchgTrigger;
            }

            set 
            {
                this.dchgTrigger = value;
                this.RaisePropertyChanged("DChgTrigger");
            }
        }

        /// <summary>
        /// Gets or Sets QChgTrigger
        /// </summary>
        public bool QChgTrigger
        {
            get 
            { 
                return this.qchgTrigger;
            }

            set 
            {
                this.qchgTrigger = value;
                this.RaisePropertyChanged("QChgTrigger");
            }
        }

        /// <summary>
        /// Gets or Sets DUpdTrigger
        /// </summary>
        public bool DUpdTrigger
        {
            get 
            { 
                return this.dupdTrigger;
            }

            set 
            {
                this.dupdTrigger = value;
                this.RaisePropertyChanged("DUpdTrigger");
            }
        }

        /// <summary>
        /// Gets or Sets IntegrityTrigger
        /// </summary>
        public bool IntegrityTrigger
        {
            get 
            { 
                return this.integrityTrigger;
            }

            set 
            {
                this.integrityTrigger = value;
                this.RaisePropertyChanged("IntegrityTrigger");
                // IntegrityPeriodEnabled only returns this flag, so it must be notified here too.
                // This keeps the period box enabled under the same condition that makes
                // ValidateFields check the period.
                this.RaisePropertyChanged("IntegrityPeriodEnabled");
            }
        }

        /// <summary>
        /// Gets Integrity Period Enabled
        /// </summary>
        public bool IntegrityPeriodEnabled => this.integrityTrigger;

        /// <summary>
        /// Gets or Sets GiTrigger
        /// </summary>
        public bool GiTrigger
        {
            get 
            {
                return this.giTrigger;
            }

            set 
            {
                this.giTrigger = value;
                this.RaisePropertyChanged("GiTrigger");
            }
        }

        /// <summary>
        /// Gets or Sets SeqNumOpt
        /// </summary>
        public bool SeqNumOpt
        {
            get 
            {
                return this.seqNumOpt;
            }

            set 
            {
                this.seqNumOpt = value;
                this.RaisePropertyChanged("SeqNumOpt");
            }
        }

        /// <summary>
        /// Gets or Sets ReportTimeStampOpt
        /// </summary>
        public bool ReportTimeStampOpt
        {
            get 
            {
                return this.reportTimeStampOpt;
            }

            set 
            {
                this.reportTimeStampOpt = value;
                this.RaisePropertyChanged("ReportTimeStampOpt");
            }
        }

        /// <summary>
        /// Gets or Sets DataSetNameOpt
        /// </summary>
        public bool DataSetNameOpt
        {
            get 
            {
                return this.dataSetNameOpt;
            }

            set 
            {
                this.dataSetNameOpt = value;
                this.RaisePropertyChanged("DataSetNameOpt");
            }
        }

        /// <summary>
        /// Gets or Sets ReasonForInclusionOpt
        /// </summary>
        public bool ReasonForInclusionOpt
        {
            get 
            {
                return this.reasonForInclusionOpt;
            }

            set 
            {
                this.reasonForInclusionOpt = value;
                this.RaisePropertyChanged("ReasonForInclusionOpt");
            }
        }

        /// <summary>
        /// Gets or Sets DataRefOpt
        /// </summary>
        public bool DataRefOpt
        {
            get 
            {
                return this.dataRefOpt;
            }

            set 
            {
                this.dataRefOpt = value;
                this.RaisePropertyChanged("DataRefOpt");
            }
        }

        /// <summary>
        /// Gets or Sets EntryIdOpt
        /// </summary>
        public bool EntryIdOpt
        {
            get 
            {
                return this.entryIdOpt;
            }

            set 
            {
                this.entryIdOpt = value;
                this.RaisePropertyChanged("EntryIdOpt");
            }
        }

        /// <summary>
        /// Gets or Sets ConfigRevOpt
        /// </summary>
        public bool ConfigRevOpt
        {
            get 
            {
                return this.configRevOpt;
            }

            set 
            {
                // The object property this value is copied to and from is named ConfigRefOpt.
                // EditReport and OkClick link the two names.
                this.configRevOpt = value;
                this.RaisePropertyChanged("ConfigRevOpt");
            }
        }

        /// <summary>
        /// Gets or Sets BufferOverFlowOpt
        /// </summary>
        public bool BufferOverFlowOpt
        {
            get 
            {
                return this.bufferOverFlowOpt;
            }

            set 
            {
                this.bufferOverFlowOpt = value;
                this.RaisePropertyChanged("BufferOverFlowOpt");
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Model
        /// </summary>
        private ReportControlBlockModel reportModel;

        /// <summary>
        /// Max Instanes
        /// </summary>
        private uint maxInstances;

        /// <summary>
        /// Report Item Source
        /// </summary>
        private List<ReportControlBlockObject> reportItemSource;

        /// <summary>
        /// Dataset Item Source
        /// </summary>
        private List<string> datasetItemSource;

        /// <summary>
        /// Selected Report
        /// </summary>
        private ReportControlBlockObject selectedReport;

        /// <summary>
        /// Message Name
        /// </summary>
        private string messageName;

        /// <summary>
        /// Description
        /// </summary>
        private string description;

        /// <summary>
        /// Dataset
        /// </summary>
        private string dataset;

        /// <summary>
        /// ReportId
        /// </summary>
        private string reportId;

        /// <summary>
        /// BufferTime
        /// </summary>
        private string bufferTime;

        /// <summary>
        /// NumInstances
        /// </summary>
        private string numInstances;

        /// <summary>
        /// IntegrityPeriod
        /// </summary>
        private string integrityPeriod;

        /// <summary>
        /// IsBuffered
        /// </summary>
        private bool isBuffered;

        /// <summary>
        /// IsIndexed
        /// </summary>
        private bool isIndexed;

        /// <summary>
        /// DChgTrigger
        /// </summary>
        private bool dchgTrigger;

        /// <summary>
        /// QChgTrigger
        /// </summary>
        private bool qchgTrigger;

        /// <summary>
        /// DUpdTrigger
        /// </summary>
        private bool dupdTrigger;

        /// <summary>
        /// IntegrityTrigger
        /// </summary>
        private bool integrityTrigger;

        /// <summary>
        /// GiTrigger
        /// </summary>
        private bool giTrigger;

        /// <summary>
        /// SeqNumOpt
        /// </summary>
        private bool seqNumOpt;

        /// <summary>
        /// ReportTimeStampOpt
        /// </summary>
        private bool reportTimeStampOpt;

        /// <summary>
        /// DataSetNameOpt
        /// </summary>
        private bool dataSetNameOpt;

        /// <summary>
        /// ReasonForInclusionOpt
        /// </summary>
        private bool reasonForInclusionOpt;

        /// <summary>
        /// DataRefOpt
        /// </summary>
        private bool dataRefOpt;

        /// <summary>
        /// EntryIdOpt
        /// </summary>
        private bool entryIdOpt;

        /// <summary>
        /// ConfigRevOpt
        /// </summary>
        private bool configRevOpt;

        /// <summary>
        /// BufferOverFlowOpt
        /// </summary>
        private bool bufferOverFlowOpt;

        /// <summary>
        /// EditReportPanelEnabled
        /// </summary>
        private bool editReportPanelEnabled;

        /// <summary>
        /// SelectPanelEnabled
        /// </summary>
        private bool selectPanelEnabled;

        /// <summary>
        /// EditPanelVisible
        /// </summary>
        private bool? editPanelVisible;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportControlBlockViewModel"/> class.
        /// Component View Model
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="confReportControl">Report configuration</param>
        public ReportControlBlockViewModel(tLDevice device, tServiceConfReportControl confReportControl)
        {
            // Both lists are read from this model. The report list is read again after every save,
            // delete or cancel, so the model is the only place where blocks are stored.
            this.reportModel = new ReportControlBlockModel(device, confReportControl);
            this.DatasetItemSource = this.reportModel.LoadDatasets();
            this.ReportItemSource = this.reportModel.LoadReport();
            // Start in browse mode: the selection panel is usable and no edit has started yet.
            this.SelectPanelEnabled = true;
            this.EditReportPanelEnabled = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// New report Control
        /// </summary>
        private void NewReportControl()
        {
            // The model decides whether another block may be added. When it refuses, the limit
            // message is shown and the edit is ended without changing the form.
            if (this.reportModel.ValidateNewReportControlBlock())
            {
                // A block needs a dataset, so the form does not open when there is none. Instead
                // the report list is reloaded, an error is shown and the edit is ended.
                if ((this.DatasetItemSource != null) && (this.DatasetItemSource.Count > 0))
                {
                    // Clearing the selection marks this as a new block for OkClick, and through
                    // DeleteEnabled it also disables Delete.
                    this.SelectedReport = null;
                    this.EditPanelVisible = true;
                    this.SelectPanelEnabled = false;
                    this.EditReportPanelEnabled = true;

                    this.MessageName = string.Empty;
                    this.Description = string.Empty;
                    // An empty Dataset fails the dataset check in ValidateFields unless the
                    // dataset list holds an empty entry, so in practice a dataset must be chosen
                    // before OK succeeds.
                    this.Dataset = string.Empty;
                    this.IsBuffered = false;
                    // "0" is below the minimum of 1000 for the integrity period and the minimum of
                    // 1 for the buffer time. Both defaults pass only while IntegrityTrigger and
                    // IsBuffered stay off, and switching either on requires a value in range.
                    this.IntegrityPeriod = "0";
                    this.IsIndexed = true;
                    this.ReportId = string.Empty;
                    this.BufferTime = "0";
                    // "1" is the smallest allowed instance count, and it is checked because
                    // IsIndexed starts as true.
                    this.NumInstances = "1";

                    this.DChgTrigger = false;
                    this.QChgTrigger = false;
                    this.DUpdTrigger = false;
                    this.IntegrityTrigger = false;
                    this.GiTrigger = true;

                    this.SeqNumOpt = false;
                    this.ReportTimeStampOpt = false;
                    this.DataSetNameOpt = false;
                    this.ReasonForInclusionOpt = false;
                    this.DataRefOpt = false;
                    this.EntryIdOpt = false;
                    this.ConfigRevOpt = false;
                    this.BufferOverFlowOpt = true;

                    // A new block may use only the instances the model reports as free. Example:
                    // if AvailableReportInstances is 0, the default "1" is above the limit, and
                    // ValidateFields rejects OK while IsIndexed is on.
                    this.MaxInstances = this.reportModel.AvailableReportInstances;

                    this.RaiseEditStarted();
                }
                else
                {
                    this.ReportItemSource = this.reportModel.LoadReport();
                    this.GetService<IMessageBoxService>().ShowErrorMessage(Components.Base.Properties.Resources.No_dataset_available);
                    this.RaiseEditEnded();
                }
            }
            else
            {
                this.GetService<IMessageBoxService>().ShowErrorMessage(Resources.Max_number_of_allowed_report_control_block_has_been_exceeded);
                this.RaiseEditEnded();
            }
        }

        /// <summary>
        /// Edits Report
        /// </summary>
        public void EditReport()
        {
            // SelectedReport must not be null here, since every value below is read from it. The
            // selected object is not changed: edits go into the view-model properties until OK
            // builds a new object.
            this.EditPanelVisible = true;
            this.SelectPanelEnabled = false;

            this.MessageName = this.SelectedReport.MessageName;
            this.Description = this.SelectedReport.Description;
            this.ReportId = this.SelectedReport.ReportID;
            this.Dataset = this.SelectedReport.Dataset;
            // The uint values are turned into text for the text boxes, and OkClick parses them
            // back on save.
            this.IntegrityPeriod = this.SelectedReport.IntegritPeriod.ToString();

            this.IsBuffered = this.SelectedReport.Bufferd;
            this.NumInstances = this.SelectedReport.NumInstances.ToString();
            this.BufferTime = this.SelectedReport.BuferTime.ToString();
            this.IsIndexed = this.SelectedReport.Indexed;

            this.DChgTrigger = this.SelectedReport.DChgTrigger;
            this.QChgTrigger = this.SelectedReport.QChgTrigger;
            this.DUpdTrigger = this.SelectedReport.DUpdTrigger;
            // This setter also refreshes IntegrityPeriodEnabled, so the period box follows the
            // loaded trigger.
            this.IntegrityTrigger = this.SelectedReport.IntegrityTrigger;
            this.GiTrigger = this.SelectedReport.GiTrigger;

            this.SeqNumOpt = this.SelectedReport.SeqNumOpt;
            this.ReportTimeStampOpt = this.SelectedReport.ReportTimeStampOpt;
            this.DataSetNameOpt = this.SelectedReport.DataSetNameOpt;
            this.ReasonForInclusionOpt = this.SelectedReport.ReasonForInclusionOpt;
            this.DataRefOpt = this.SelectedReport.DataRefOpt;
            this.EntryIdOpt = this.SelectedReport.EntryIdOpt;
            this.ConfigRevOpt = this.SelectedReport.ConfigRefOpt;
            this.BufferOverFlowOpt = this.SelectedReport.BufOvflOpt;
            
            // The edited block already holds its own instances, and OkClick removes it before
            // saving the new version, so those instances count as available again. Example: 3 free
            // plus 2 held by this block allows a count of up to 5.
            this.MaxInstances = this.reportModel.AvailableReportInstances + this.SelectedReport.NumInstances;

            this.RaiseEditStarted();
        }

        /// <summary>
        /// Deletes Report
        /// </summary>
        private void DeleteReport()
        {
            // Only an explicit Yes removes the block. Any other answer leaves the list, the
            // selection and the mode as they are.
            if (this.GetService<IMessageBoxService>().ShowQuestionMessage(Components.Base.Properties.Resources.Remove_this_item, false) == MessageBoxResult.Yes)
            {
                this.RemoveReport();
            }
        }
        #endregion

        #region Override methods

        /// <summary>
        /// Raised when OK button pressed
        /// </summary>
        protected override void OkClick()
        {
            // Nothing is saved or removed unless every check passes. On failure ValidateFields has
            // already shown the error, and the form stays open.
            if (this.ValidateFields())
            {
                if (this.SelectedReport != null)
                {
                    // For an edit the model receives the new name together with the block's
                    // current name. If it rejects them, an error is shown, focus goes to the name
                    // box and the old block stays stored.
                    if (!this.reportModel.ValidateNewMessageName(this.MessageName, this.SelectedReport.MessageName))
                    {
                        this.GetService<IMessageBoxService>().ShowErrorMessage(Components.Base.Properties.Resources.Invalid_Parameter);
                        this.RaiseSetFocusRequested("textbox_MessageName");
                        return;
                    }

                    // An edit is done as a remove followed by a save. The old block is removed
                    // only after both checks pass, and the object built below is saved in its
                    // place.
                    this.reportModel.RemoveReport(this.SelectedReport);
                }
                else
                {
                    // A new block has no current name, so an empty string is passed in its place.
                    if (!this.reportModel.ValidateNewMessageName(this.MessageName, string.Empty))
                    {
                        this.GetService<IMessageBoxService>().ShowErrorMessage(Components.Base.Properties.Resources.Invalid_Parameter);
                        this.RaiseSetFocusRequested("textbox_MessageName");
                        return;
                    }
                }

                // A new object is built instead of changing SelectedReport, so the entry in the
                // current list keeps its old values until the list is reloaded from the model.
                ReportControlBlockObject newReport = new ReportControlBlockObject();
                newReport.MessageName = this.MessageName;
                newReport.Description = this.Description;
                newReport.Dataset = this.Dataset;
                newReport.ReportID = this.ReportId;
                newReport.Bufferd = this.IsBuffered;
                // Text that is not a number or is negative is stored as 0. This can only happen
                // in fields that ValidateFields skipped, because those values are not in use.
                newReport.BuferTime = uint.TryParse(this.BufferTime, out uint bufferTimeValue) ? bufferTimeValue : 0;
                // When IsIndexed is off, the count is not checked, so text that does not parse
                // ends up as 0 through the fallback.
                newReport.NumInstances = uint.TryParse(this.NumInstances, out uint numInstancesValue) ? numInstancesValue : 0;
                newReport.Indexed = this.IsIndexed;
                newReport.IntegritPeriod = uint.TryParse(this.IntegrityPeriod, out uint integrityPeriodValue) ? integrityPeriodValue : 0;
                newReport.DChgTrigger = this.DChgTrigger;
                newReport.QChgTrigger = this.QChgTrigger;
                newReport.DUpdTrigger = this.DUpdTrigger;
                newReport.IntegrityTrigger = this.IntegrityTrigger;
                newReport.GiTrigger = this.GiTrigger;
                newReport.SeqNumOpt = this.SeqNumOpt;
                newReport.ReportTimeStampOpt = this.ReportTimeStampOpt;
                newReport.DataSetNameOpt = this.DataSetNameOpt;
                newReport.ReasonForInclusionOpt = this.ReasonForInclusionOpt;
                newReport.DataRefOpt = this.DataRefOpt;
                newReport.EntryIdOpt = this.EntryIdOpt;
                newReport.ConfigRefOpt = this.ConfigRevOpt;
                newReport.BufOvflOpt = this.BufferOverFlowOpt;

                // The model stores the new object. This is the only point where form values reach
                // the model.
                this.reportModel.SaveReport(newReport);

                // Go back to browse mode. The selection is cleared first, so DeleteEnabled turns
                // false.
                this.SelectedReport = null;
                this.SelectPanelEnabled = true;
                this.EditPanelVisible = false;
                // Reloading from the model shows the saved block, and when editing, the removal of
                // the old one.
                this.ReportItemSource = this.reportModel.LoadReport();
                this.RaiseEditEnded();
                // The status line is reset to an empty string after a successful save.
                this.RaiseUpdateStatus(string.Empty);
            }
        }

        /// <summary>
        /// Raised when Cancel button pressed
        /// </summary>
        protected override void CancelClick()
        {
            // Cancel asks first. On Yes the view leaves edit mode and reloads the list from the
            // model. The shown edit steps write nothing to the model before OK, so the form values
            // are simply dropped.
            if (this.GetService<IMessageBoxService>().ShowQuestionMessage(Components.Base.Properties.Resources.Cancel_Edition, false) == MessageBoxResult.Yes)
            {
                this.SelectedReport = null;
                this.SelectPanelEnabled = true;
                this.EditPanelVisible = false;
                this.ReportItemSource = this.reportModel.LoadReport();
                this.RaiseEditEnded();
            }
        }

        /// <summary>
        /// Validates all fields
        /// </summary>
        /// <returns>Result of the validation</returns>
        public bool ValidateFields()
        {
            // The checks run in a fixed order and stop at the first failure, which shows one error
            // and, for fields typed in a text box, asks for focus on that box.
            if (string.IsNullOrEmpty(this.MessageName))
            {
                this.GetService<IMessageBoxService>().ShowErrorMessage(Components.Base.Properties.Resources.Invalid_Parameter);
                this.RaiseSetFocusRequested("textbox_MessageName");
                return false;
            }

            // Dataset must be equal to one entry, compared with ==, which is an ordinal,
            // case-sensitive string comparison. An empty or unknown name fails. This check moves
            // no focus.
            if (this.datasetItemSource.Where(o => o == this.Dataset).ToList().Count == 0)
            {
                this.GetService<IMessageBoxService>().ShowErrorMessage(Components.Base.Properties.Resources.Invalid_Dataset);
                return false;
            }

            // Buffer time is checked only for buffered blocks and must lie from 1 to 3600000.
            // Example: "0" fails the lower bound, and "-5" or "abc" fail to parse as uint.
            if (this.IsBuffered)
            {
                if ((!uint.TryParse(this.BufferTime, out uint bufferTime)) || (bufferTime < Constants.REPORT_CONTROL_MIN_BUFFER_TIME) || (bufferTime > Constants.REPORT_CONTROL_MAX_BUFFER_TIME))
                {
                    this.GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Buffer_Time);
                    this.RaiseSetFocusRequested("textbox_BufferTime");
                    return false;
                }
            }

            // The instance count is checked only for indexed blocks and must lie from 1 up to
            // MaxInstances, the limit set when the edit started.
            if (this.IsIndexed)
            {
                if ((!uint.TryParse(this.NumInstances, out uint numInstances
                    )) || (numInstances < Constants.REPORT_CONTROL_MIN_INSTANCES) 
                    || (numInstances > this.MaxInstances))
                {
                    this.GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Number_of_Instances);
                    this.RaiseSetFocusRequested("textbox_NumInstances");
                    return false;
                }
            }

            // The integrity period is checked only while the integrity trigger is on, and must lie
            // from 1000 to 3600000. Example: the default "0" fails as soon as the trigger is
            // switched on.
            if (this.IntegrityTrigger)
            {
                if ((!uint.TryParse(this.IntegrityPeriod, out uint integrityPeriod)) || (integrityPeriod < Constants.REPORT_CONTROL_MIN_INTEGRIT_PERIOD) || (integrityPeriod > Constants.REPORT_CONTROL_MAX_INTEGRIT_PERIOD))
                {
                    this.GetService<IMessageBoxService>().ShowErrorMessage(Resources.Invalid_Integrity_Period_Time);
                    this.RaiseSetFocusRequested("textbox_IntegrityPeriod");
                    return false;
                }
            }

            // Every check that applies to the current flags has passed. Fields whose flag is off
            // may still hold any text.
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes Report
        /// </summary>
        private void RemoveReport()
        {
            // Called only after the Yes answer in DeleteReport. DeleteEnabled is false while
            // nothing is selected, and afterwards the view returns to browse mode as it does after
            // a save, including a fresh list and an empty status line.
            this.reportModel.RemoveReport(this.SelectedReport);
            this.SelectedReport = null;
            this.SelectPanelEnabled = true;
            this.EditPanelVisible = false;
            this.ReportItemSource = this.reportModel.LoadReport();
            this.RaiseEditEnded();
            this.RaiseUpdateStatus(string.Empty);
        }

        #endregion
    }
}
