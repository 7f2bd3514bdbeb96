/*
 * Lets the user edit a logical device's datasets in memory and writes them to the SCL only on OK.
 * Load stores the device and limits, fills the member picker from every DO instance of the
 * configuration, and calls Reload, which reads the datasets and records each one's SCL name in
 * sclNames. The event handlers change the DatasetObject list and call StartEdit. ShowDataset
 * redraws the selected dataset while the loading flag is set. OK runs Validate and then Save,
 * which finds each dataset's SCL element through sclNames, points its control blocks at the new
 * name and replaces the device's dataset array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Components.Dataset.Model;
using Components.IEC61850.Util;
using IEC61850.SCL;
using Services;

namespace Components.Dataset.View
{
    /// <summary>
    /// Edits the datasets of a logical device: creates, renames and removes them and chooses
    /// their members among the status (ST) and measured (MX) data of the configuration. OK writes
    /// them into the SCL, with the control blocks that send a dataset kept pointing at it (and a
    /// new configuration revision when its members changed), and asks the host to update its
    /// status; Cancel shows the datasets as they are in the SCL again.
    /// </summary>
    public partial class DatasetUserControl : Components.Base.View.EditorUserControl
    {
        /// <summary>
        /// Functional constraints offered for members, in this order: a data object with both gives
        /// its ST entry before its MX entry.
        /// </summary>
        private static readonly string[] DATA_FC = { "ST", "MX" };
        /// <summary>
        /// A name must start with a letter and then hold only letters, digits or underscores:
        /// "Meas_1" passes, "1Meas" and "Meas-1" fail.
        /// </summary>
        private static readonly Regex NAME = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

        public event EventHandler<EventArgs> UpdateStatusRequested;

        private tLDevice device;
        private string defaultDatasetName;
        private int maxAttributes;
        private int maxNumber;
        private int maxNameLength;
        private bool canCreate;
        private bool canRemove;

        private List<DatasetObject> datasets = new List<DatasetObject>();
        /// <summary>
        /// Name each shown dataset has in the SCL; new datasets have none.
        /// </summary>
        private Dictionary<DatasetObject, string> sclNames = new Dictionary<DatasetObject, string>();
        /// <summary>
        /// Set while ShowDataset fills the text boxes, so textbox_TextChanged does not write those
        /// values back or start an edit.
        /// </summary>
        private bool loading;

        public DatasetUserControl()
        {
            InitializeComponent();
        }

        #region Public methods

        /// <summary>
        /// Shows the datasets of device; the members may be any data of sclObject. The default
        /// dataset can be neither renamed nor removed; a dataset holds at most maxAttributes
        /// members, the device at most maxNumber datasets, and a name at most maxNameLength
        /// characters. canCreate and canRemove offer the New and Remove buttons.
        /// </summary>
        public void Load(OpenSCL.Object sclObject, tLDevice device, string defaultDatasetName, int maxAttributes, int maxNumber, int maxNameLength, bool canCreate, bool canRemove)
        {
            this.device = device;
            this.defaultDatasetName = defaultDatasetName;
            this.maxAttributes = maxAttributes;
            this.maxNumber = maxNumber;
            this.maxNameLength = maxNameLength;
            this.canCreate = canCreate;
            this.canRemove = canRemove;

            textbox_Name.MaxLength = maxNameLength;
            button_New.Visibility = canCreate ? Visibility.Visible : Visibility.Collapsed;
            button_Remove.Visibility = canRemove ? Visibility.Visible : Visibility.Collapsed;
            // The picker is filled once per Load; each entry is a KeyValuePair, and
            // DisplayMemberPath "Key" shows its text.
            combobox_Data.ItemsSource = GetData(sclObject);
            combobox_Data.DisplayMemberPath = "Key";

            Reload();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every DO instance of the configuration with the ST and MX constraints its type has.
        /// </summary>
        private static List<KeyValuePair<string, tFCDA>> GetData(OpenSCL.Object sclObject)
        {
            List<KeyValuePair<string, tFCDA>> data = new List<KeyValuePair<string, tFCDA>>();
            // A missing object or template section leaves the picker empty instead of failing.
            tDataTypeTemplates templates = sclObject != null ? sclObject.Configuration.DataTypeTemplates : null;
            if (templates == null || templates.LNodeType == null || templates.DOType == null)
                return data;

            foreach (tLDevice ld in SCLObjectManagerBase.GetAllDevices(sclObject))
            {
                // LN0 goes first, followed by the other LNs; nodes that are null or have no DOI
                // are skipped.
                IEnumerable<tAnyLN> lns = new tAnyLN[] { ld.LN0 }.Concat(ld.LN ?? new tLN[0]).Where(o => o != null && o.DOI != null);
                foreach (tAnyLN ln in lns)
                {
                    // Null for LN0, which gives the entry class "LLN0", an empty instance and no
                    // prefix, e.g. "CTRL/LLN0.Mod [ST]".
                    tLN lnn = ln as tLN;
                    tLNodeType lnType = templates.LNodeType.FirstOrDefault(o => o.id == ln.lnType);
                    foreach (tDOI doi in ln.DOI)
                    {
                        // A DOI whose DO or DO type is missing from the templates offers no entry.
                        tDO dO = lnType != null && lnType.DO != null ? lnType.DO.FirstOrDefault(o => o.name == doi.name) : null;
                        tDOType doType = dO != null ? templates.DOType.FirstOrDefault(o => o.id == dO.type) : null;
                        if (doType == null || doType.DA == null)
                            continue;

                        // A constraint is offered when any DA of the DO type carries it: a DO with
                        // stVal and q in ST and nothing in MX gives only an ST entry.
                        foreach (string fc in DATA_FC.Where(o => doType.DA.Any(da => da.fc == o)))
                        {
                            // No daName is set, so each entry stands for the whole data object,
                            // e.g. "CTRL/BININGGIO1.Ind1 [ST]".
                            tFCDA fcda = new tFCDA()
                            {
                                ldInst = ld.inst,
                                prefix = lnn != null ? lnn.prefix : null,
                                lnClass = lnn != null ? lnn.lnClass : "LLN0",
                                lnInst = lnn != null ? lnn.inst : string.Empty,
                                doName = doi.name,
                                fc = fc
                            };
                            data.Add(new KeyValuePair<string, tFCDA>(FCDAModel.GetFCDAText(fcda), fcda));
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Shows the datasets as the SCL holds them.
        /// </summary>
        protected override void Reload()
        {
            datasets = DatasetModel.LoadDatasets(device);
            // Keys are the loaded objects, so renaming a dataset later still leaves its SCL name
            // reachable for Save and for the control block lookups.
            sclNames = datasets.ToDictionary(o => o, o => o.DatasetName);
            listbox_Datasets.ItemsSource = datasets;
            listbox_Datasets.SelectedIndex = datasets.Count > 0 ? 0 : -1;
            ShowDataset();
        }

        private void ShowDataset()
        {
            DatasetObject dataset = listbox_Datasets.SelectedItem as DatasetObject;
            // Default status is taken from the SCL name, so a new dataset renamed to the default
            // name can still be edited and removed.
            bool isDefault = dataset != null && sclNames.ContainsKey(dataset) && sclNames[dataset] == defaultDatasetName;

            loading = true;
            grid_Dataset.IsEnabled = dataset != null;
            textbox_Name.Text = dataset != null ? dataset.DatasetName : string.Empty;
            textbox_Name.IsReadOnly = isDefault;
            textbox_Description.Text = dataset != null ? dataset.DatasetDesc : string.Empty;
            // The shown texts follow ListFCDA order, so a selected index in this list is also the
            // member's index in ListFCDA.
            listbox_Members.ItemsSource = dataset != null ? dataset.ListFCDA.Select(FCDAModel.GetFCDAText).ToList() : null;
            label_Members.Content = string.Format("Members ({0} of {1})", dataset != null ? dataset.ListFCDA.Count : 0, maxAttributes);
            button_Remove.IsEnabled = canRemove && dataset != null && !isDefault;
            // New is disabled once the count reaches maxNumber; the click handler checks the same
            // limit again.
            button_New.IsEnabled = canCreate && datasets.Count < maxNumber;
            loading = false;
        }

        private static void ShowError(string message)
        {
            IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
            // Without the service the message is not shown.
            if (messageBox != null)
                messageBox.ShowErrorMessage(message);
        }

        /// <summary>
        /// The control blocks of the device that send the dataset named dataSetName.
        /// </summary>
        private IEnumerable<tControl> ControlBlocks(string dataSetName)
        {
            tLN0 ln0 = device.LN0;
            // Every GSE, sampled value and report control block of LN0 is included; the match on
            // datSet is exact and case-sensitive.
            return (ln0.GSEControl ?? new tGSEControl[0]).Cast<tControl>()
                .Concat(ln0.SampledValueControl ?? new tSampledValueControl[0])
                .Concat(ln0.ReportControl ?? new tReportControl[0])
                .Where(o => o.datSet == dataSetName);
        }

        /// <summary>
        /// Every dataset has a valid name of its own and at least one member.
        /// </summary>
        private bool Validate()
        {
            // Names are compared ordinally, so "DS1" and "ds1" count as distinct. An empty dataset
            // list passes.
            return datasets.All(o => o.DatasetName != null && o.DatasetName.Length <= maxNameLength && NAME.IsMatch(o.DatasetName)
                && o.ListFCDA.Count > 0 && o.ListFCDA.Count <= maxAttributes)
                && datasets.Select(o => o.DatasetName).Distinct().Count() == datasets.Count;
        }

        private void Save()
        {
            List<tDataSet> saved = new List<tDataSet>();
            foreach (DatasetObject dataset in datasets)
            {
                string sclName = sclNames.ContainsKey(dataset) ? sclNames[dataset] : null;
                // A dataset loaded from the SCL gets its existing element back by its loaded name;
                // a new one gets a fresh element whose null FCDA counts as changed.
                tDataSet dataSet = sclName != null ? device.LN0.DataSet.First(o => o.name == sclName) : new tDataSet();
                bool membersChanged = dataSet.FCDA == null || !dataSet.FCDA.SequenceEqual(dataset.ListFCDA);

                if (sclName != null)
                {
                    // Both calls use the loaded name because the control blocks still carry it;
                    // once they have been renamed, a lookup by the old name would find none.
                    if (membersChanged)
                        DatasetModel.UpdateControlBlocks(device.LN0, sclName);
                    foreach (tControl control in ControlBlocks(sclName).ToList())
                        control.datSet = dataset.DatasetName;
                }

                dataSet.name = dataset.DatasetName;
                // An empty description is stored as null rather than as an empty string.
                dataSet.desc = string.IsNullOrEmpty(dataset.DatasetDesc) ? null : dataset.DatasetDesc;
                dataSet.FCDA = dataset.ListFCDA.ToArray();
                saved.Add(dataSet);
            }

            // Datasets removed in the editor are absent from saved, so the array drops them; when
            // nothing is left the array becomes null.
            device.LN0.DataSet = saved.Count > 0 ? saved.ToArray() : null;
        }

        #endregion

        #region Events

        private void listbox_Datasets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowDataset();
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            DatasetObject dataset = listbox_Datasets.SelectedItem as DatasetObject;
            // The handler is shared by the name and description boxes and copies both on every
            // change.
            if (loading || dataset == null)
                return;

            StartEdit();
            dataset.DatasetName = textbox_Name.Text;
            dataset.DatasetDesc = textbox_Description.Text;
            // Refresh makes the list show the edited name straight away.
            listbox_Datasets.Items.Refresh();
        }

        private void button_New_Click(object sender, RoutedEventArgs e)
        {
            if (datasets.Count >= maxNumber)
            {
                ShowError(Base.Properties.Resources.No_dataset_available);
                return;
            }

            StartEdit();
            // Takes the lowest free number: with DataSet1 and DataSet3 present, the new dataset is
            // DataSet2.
            int number = 1;
            while (datasets.Any(o => o.DatasetName == "DataSet" + number))
                number++;

            // The new dataset has no entry in sclNames, so it counts as new for Save, Remove and
            // ShowDataset.
            DatasetObject dataset = new DatasetObject() { DatasetName = "DataSet" + number, ListFCDA = new List<tFCDA>() };
            datasets.Add(dataset);
            listbox_Datasets.Items.Refresh();
            listbox_Datasets.SelectedItem = dataset;
        }

        private void button_Remove_Click(object sender, RoutedEventArgs e)
        {
            DatasetObject dataset = listbox_Datasets.SelectedItem as DatasetObject;
            if (dataset == null)
                return;

            // A dataset that a control block sends stays: the block would send nothing.
            if (sclNames.ContainsKey(dataset) && ControlBlocks(sclNames[dataset]).Any())
            {
                // The error lists the blocks that still send the dataset.
                ShowError(string.Format("{0}: {1}", Base.Properties.Resources.Invalid_Dataset, string.Join(", ", ControlBlocks(sclNames[dataset]).Select(o => o.name))));
                return;
            }

            IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
            // When no message box service exists, the removal goes ahead without asking.
            if (messageBox != null && messageBox.ShowQuestionMessage(Base.Properties.Resources.Remove_this_item) != Services.MessageBoxResult.Yes)
                return;

            StartEdit();
            // Only the editor list changes; the SCL dataset disappears when Save rebuilds the
            // array.
            datasets.Remove(dataset);
            listbox_Datasets.Items.Refresh();
            listbox_Datasets.SelectedIndex = datasets.Count > 0 ? 0 : -1;
        }

        private void button_AddMember_Click(object sender, RoutedEventArgs e)
        {
            DatasetObject dataset = listbox_Datasets.SelectedItem as DatasetObject;
            // Does nothing unless a dataset and a picker entry are both selected.
            if (dataset == null || !(combobox_Data.SelectedItem is KeyValuePair<string, tFCDA> data))
                return;

            if (dataset.ListFCDA.Count >= maxAttributes)
            {
                ShowError(Base.Properties.Resources.Invalid_Parameter);
                return;
            }

            StartEdit();
            tFCDA fcda = data.Value;
            // A new tFCDA is added, so later edits to the member do not touch the picker entry it
            // came from.
            dataset.ListFCDA.Add(new tFCDA() { ldInst = fcda.ldInst, prefix = fcda.prefix, lnClass = fcda.lnClass, lnInst = fcda.lnInst, doName = fcda.doName, fc = fcda.fc });
            ShowDataset();
        }

        private void button_RemoveMember_Click(object sender, RoutedEventArgs e)
        {
            DatasetObject dataset = listbox_Datasets.SelectedItem as DatasetObject;
            if (dataset == null || listbox_Members.SelectedIndex < 0)
                return;

            StartEdit();
            // Relies on the member list following ListFCDA order, as ShowDataset fills it.
            dataset.ListFCDA.RemoveAt(listbox_Members.SelectedIndex);
            ShowDataset();
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written while any dataset fails the checks, so a partly valid set never
            // reaches the SCL.
            if (!Validate())
            {
                ShowError(Base.Properties.Resources.Invalid_Dataset);
                return;
            }

            Save();
            UpdateStatusRequested?.Invoke(this, EventArgs.Empty);
            EndEdit();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEdit();
        }

        #endregion
    }
}
