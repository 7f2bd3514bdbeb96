using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.GOOSE.Model;
using Components.GOOSE.Objects;
using IEC61850.SCL;
using NLog;
using Services;

namespace Components.GOOSE.View
{
    /// <summary>
    /// Edits the GOOSE subscriptions of the device: each GOOSE input receives one data attribute
    /// (and its quality) that another IED publishes. The publishers are read from an SCL file
    /// (.scd/.cid/.icd): every member of a dataset sent by a GOOSE control block. OK keeps the
    /// subscriptions in the configuration and its external references and tells the host that
    /// the data changed; Cancel shows them as they are again.
    /// </summary>
    public partial class GooseSubscriberUserControl : Components.Base.View.EditorUserControl
    {
        private static Logger logger = LogManager.GetLogger("Components.GOOSE.View.GooseSubscriberUserControl");
        private const string QUALITY = "q";

        public event EventHandler<EventArgs> UpdateStatusRequested;
        public event EventHandler<EventArgs> DataUpdated;

        private Goose goose;
        private string iedName;
        private bool withQuality;
        private bool booleanOnly;
        private List<GooseSubscriberObject> subscribers = new List<GooseSubscriberObject>();

        public GooseSubscriberUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the subscriptions of the GOOSE inputs of the CTRL (else DIG) device of the IED
        /// iedName, read from externalReference when useExternalReference. withQuality also
        /// subscribes each input to the quality of its data; booleanOnly offers only boolean data,
        /// as an indication input takes.
        /// </summary>
        public void Load(tLDevice ctrlDevice, tLDevice digDevice, ExternalReference externalReference, string iedName, bool useExternalReference, bool withQuality, bool booleanOnly)
        {
            this.iedName = iedName;
            this.withQuality = withQuality;
            this.booleanOnly = booleanOnly;
            column_Quality.Width = withQuality ? double.NaN : 0;
            goose = new Goose(ctrlDevice, digDevice, externalReference, iedName, useExternalReference, withQuality);
            Reload();
        }

        #region Private methods

        protected override void Reload()
        {
            subscribers = goose.LoadGooseSubscriber();
            ShowSubscribers();
        }

        private void ShowSubscribers()
        {
            listview_Inputs.ItemsSource = subscribers.Select(o => new
            {
                o.Input,
                Signal = o.ExtRef != null ? o.ExtRef.Signal() : string.Empty,
                Quality = o.ExtRefQuality != null ? o.ExtRefQuality.Signal() : string.Empty,
                ControlBlock = o.ExtRef != null ? string.Format("{0}{1}/LLN0.{2}", o.ExtRef.IEDName, o.ExtRef.CBLDInst, o.ExtRef.CBName) : string.Empty
            }).ToList();
        }

        /// <summary>
        /// The data that the GOOSE control blocks of the file send, but those of this IED: each
        /// member of their datasets that names a data attribute, with the quality member of the
        /// same data object as its pair.
        /// </summary>
        private List<KeyValuePair<string, ExtRefObject[]>> ReadPublishers(string fileName)
        {
            List<KeyValuePair<string, ExtRefObject[]>> signals = new List<KeyValuePair<string, ExtRefObject[]>>();
            OpenSCL.Object scl = new OpenSCL.Object(fileName, "Ed2");

            foreach (tIED ied in (scl.Devices ?? new tIED[0]).Where(o => o.name != iedName && o.AccessPoint != null))
            {
                foreach (tLDevice ld in ied.AccessPoint.Where(o => o.Server != null && o.Server.LDevice != null).SelectMany(o => o.Server.LDevice))
                {
                    if (ld.LN0 == null || ld.LN0.GSEControl == null || ld.LN0.DataSet == null)
                        continue;

                    foreach (tGSEControl control in ld.LN0.GSEControl)
                    {
                        tDataSet dataSet = ld.LN0.DataSet.FirstOrDefault(o => o.name == control.datSet);
                        foreach (tFCDA fcda in (dataSet != null && dataSet.FCDA != null ? dataSet.FCDA : new tFCDA[0]).Where(o => !string.IsNullOrEmpty(o.daName) && o.daName != QUALITY))
                        {
                            if (booleanOnly && GetBType(scl, ied, fcda) != "BOOLEAN")
                                continue;

                            ExtRefObject value = NewExtRef(ied, ld, control, fcda, fcda.daName);
                            bool hasQuality = dataSet.FCDA.Any(o => o.ldInst == fcda.ldInst && o.prefix == fcda.prefix && o.lnClass == fcda.lnClass && o.lnInst == fcda.lnInst && o.doName == fcda.doName && o.daName == QUALITY);
                            ExtRefObject quality = withQuality && hasQuality ? NewExtRef(ied, ld, control, fcda, QUALITY) : null;
                            signals.Add(new KeyValuePair<string, ExtRefObject[]>(string.Format("{0} ({1})", value.Signal(), control.name), new[] { value, quality }));
                        }
                    }
                }
            }

            return signals;
        }

        private static ExtRefObject NewExtRef(tIED ied, tLDevice ld, tGSEControl control, tFCDA fcda, string daName)
        {
            return new ExtRefObject()
            {
                IEDName = ied.name,
                LDInst = fcda.ldInst,
                Prefix = fcda.prefix,
                LNClass = fcda.lnClass,
                LNInst = fcda.lnInst,
                DOName = fcda.doName,
                DAName = daName,
                CBLDInst = ld.inst,
                CBName = control.name,
                DataSetName = control.datSet
            };
        }

        /// <summary>
        /// The basic type of the member's data attribute in the file's type templates; null when
        /// it is not found.
        /// </summary>
        private static string GetBType(OpenSCL.Object scl, tIED ied, tFCDA fcda)
        {
            tDataTypeTemplates templates = scl.Configuration.DataTypeTemplates;
            tLDevice ld = ied.AccessPoint.Where(o => o.Server != null && o.Server.LDevice != null).SelectMany(o => o.Server.LDevice).FirstOrDefault(o => o.inst == fcda.ldInst);
            tAnyLN ln = ld == null ? null : fcda.lnClass == "LLN0" ? (tAnyLN)ld.LN0
                : (ld.LN ?? new tLN[0]).FirstOrDefault(o => o.lnClass == fcda.lnClass && o.inst == fcda.lnInst && (o.prefix ?? string.Empty) == (fcda.prefix ?? string.Empty));
            if (templates == null || templates.LNodeType == null || templates.DOType == null || ln == null)
                return null;

            tLNodeType lnType = templates.LNodeType.FirstOrDefault(o => o.id == ln.lnType);
            tDO dO = lnType != null && lnType.DO != null ? lnType.DO.FirstOrDefault(o => o.name == fcda.doName) : null;
            tDOType doType = dO != null ? templates.DOType.FirstOrDefault(o => o.id == dO.type) : null;
            tDA da = doType != null && doType.DA != null ? doType.DA.FirstOrDefault(o => o.name == fcda.daName.Split('.')[0]) : null;
            return da != null ? da.bType : null;
        }

        #endregion

        #region Events

        private void button_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
            string fileName = messageBox != null ? messageBox.OpenFileDialog(".scd", "SCL Files|*.scd;*.cid;*.icd;*.iid|All Files|*.*") : string.Empty;
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                listbox_Signals.ItemsSource = ReadPublishers(fileName);
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Unable to read the publishers of {0}", fileName), ex);
                messageBox.ShowErrorMessage(ex.Message);
            }
        }

        private void button_Subscribe_Click(object sender, RoutedEventArgs e)
        {
            if (listview_Inputs.SelectedIndex < 0 || !(listbox_Signals.SelectedItem is KeyValuePair<string, ExtRefObject[]> signal))
                return;

            StartEdit();
            int index = listview_Inputs.SelectedIndex;
            // Each input gets data of its own: saving sets the input the data feeds.
            subscribers[index].ExtRef = new ExtRefObject(signal.Value[0].ToExtRef());
            subscribers[index].ExtRefQuality = signal.Value[1] != null ? new ExtRefObject(signal.Value[1].ToExtRef()) : null;
            ShowSubscribers();
            listview_Inputs.SelectedIndex = index;
        }

        private void button_Unsubscribe_Click(object sender, RoutedEventArgs e)
        {
            if (listview_Inputs.SelectedIndex < 0)
                return;

            StartEdit();
            int index = listview_Inputs.SelectedIndex;
            subscribers[index].ExtRef = null;
            subscribers[index].ExtRefQuality = null;
            ShowSubscribers();
            listview_Inputs.SelectedIndex = index;
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            goose.SaveGooseSubscriber(subscribers);
            UpdateStatusRequested?.Invoke(this, EventArgs.Empty);
            DataUpdated?.Invoke(this, EventArgs.Empty);
            EndEdit();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEdit();
        }

        #endregion
    }
}
