/*
 * Reads and edits the GOOSE publishing setup of one logical device and builds the GOOSE, dataset
 * and report sections of the configuration report. Each publisher is stored in two places linked
 * by name: a tGSEControl in the device's LN0, and a tGSE address entry under the first ConnectedAP
 * of the first SubNetwork whose cbName matches it case-insensitively. SaveGOOSETransmit and
 * RemoveGOOSETransmit keep both places in step and set Parameters.MustSave. LoadGOOSETransmit
 * rebuilds the display objects by following that name link. LoadPDFSection reuses
 * LoadGOOSETransmit and other component models to fill the report sections. Most methods catch
 * every exception, log it and return false or an empty result instead of throwing.
 */
using Components.Dataset.Model;
using Components.GOOSE.Model;
using Components.GOOSE.Objects;
using Components.ReportControlBlock.Objects;
using Components.ReportControlBlock.ViewModel;
using IEC61850.SCL;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using OPDFS = MU320Configurator.Util.PDFSection;

namespace MU320Configurator.Model
{
    /// <summary>
    /// The model class for GOOSE Page.
    /// </summary>   
    public class GOOSE
    {
        /// <summary>
        /// Shared by all instances; every caught exception in this class is logged here before the
        /// method returns its fallback value.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("Model.GOOSE");

        /// <summary>
        /// Logical device whose LN0 holds the GSEControl and ReportControl entries read and changed
        /// here; it is set only by the constructor.
        /// </summary>
        tLDevice device;

        /// <summary>
        /// Last port configured for DNP3
        /// </summary>
        public static int SelectedDNP3SerialPort { get; set; }

        /// <summary>
        /// GOOSE constructor.
        /// </summary>
        public GOOSE(tLDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Checks if it is possible create a new GOOSE Control Block
        /// </summary>
        /// <returns></returns>
        public bool ValidateNewGooseControlBlock()
        {
            // A device with no GSEControl array yet counts as having room, so valid stays true;
            // for example, with a limit of 8 and 8 existing blocks, 8 < 8 is false and a new block
            // is refused.
            bool valid = true;
            try
            {
                if (device.LN0.GSEControl != null)
                    valid = device.LN0.GSEControl.Length < Parameters.ActiveDriver.AllowedGseControlMaxNumber;
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_validating_max_number_of_goose_control_block, ex);
                // Any failure, such as a missing LN0 or active driver, refuses the new block
                // rather than allowing it.
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Loads GOOSE Transmit
        /// </summary>
        /// <returns></returns>
        public List<GOOSETransmitObject> LoadGOOSETransmit()
        {
            List<GOOSETransmitObject> listGooseTransmit = new List<GOOSETransmitObject>();            
            try
            {
                if (device.LN0.GSEControl != null)
                {
                    listGooseTransmit = device.LN0.GSEControl.Select(t =>
                    {
                        // Blocks read from the device are marked enabled; CreateGOOSETransmit
                        // throws if a block has no matching tGSE entry, and the catch below then
                        // empties the whole list.
                        GOOSETransmitObject gooseTransmit = CreateGOOSETransmit(Parameters.ActiveConfiguration, t, true);
                        return gooseTransmit;
                    }).ToList();                       
                }
                
                // The driver's reserved control name is compared case-insensitively; if no loaded
                // block uses it, the reserved block is filled in from the default configuration.
                List<GOOSETransmitObject> listDefault = listGooseTransmit.Where(t => t.MessageName.ToUpper() == Parameters.ActiveDriver.GSEControlName.ToUpper()).ToList();
                
                if (listDefault.Count == 0)
                {
                    // The reserved block comes from the "CTRL" device of the default
                    // configuration, not from this instance's device, and only its first
                    // GSEControl is used.
                    tLDevice defaultDevice = Parameters.DefaultConfiguration.GetLDevice("CTRL");

                    if (defaultDevice.LN0.GSEControl != null)
                    {
                        tGSEControl gseControl = defaultDevice.LN0.GSEControl.ToList()[0];
                        GOOSETransmitObject gooseTransmit = CreateGOOSETransmit(Parameters.DefaultConfiguration, gseControl, false);
                        listGooseTransmit.Add(gooseTransmit);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_Loading_Goose_Publisher, ex);
                // One bad block discards every block loaded so far, so callers get an empty list
                // rather than a partial one.
                listGooseTransmit = new List<GOOSETransmitObject>();
            }

            // Sorting happens after the catch, so both the normal and the empty result are ordered
            // by MessageName.
            List<GOOSETransmitObject> list = listGooseTransmit.OrderBy(o => o.MessageName).ToList();

            return list;
        }

        /// <summary>
        /// Save New GOOSE Transmit
        /// </summary>
        /// <param name="objGooseTransmit"></param>
        /// <returns></returns>
        public bool SaveGOOSETransmit(GOOSETransmitObject objGooseTransmit)
        {
            try
            {              
                List<tP> plist = new List<tP>();

                tP_APPID tappid = new tP_APPID();
                // Assumes AppID starts with a two-character prefix such as "0x": "0x1000" becomes
                // "1000", and "0xA" is padded to "000A"; CreateGOOSETransmit puts the "0x" back
                // when it reads the value.
                tappid.Value = objGooseTransmit.AppID.Substring("0x".Length).PadLeft(4, '0');
                plist.Add(tappid);

                tP_MACAddress tMACAddress = new tP_MACAddress();
                tMACAddress.Value = objGooseTransmit.MACAddress;
                plist.Add(tMACAddress);

                tP_VLANID tVlanid = new tP_VLANID();
                // The VLAN ID is held as a decimal string but stored as at least three hex digits:
                // "100" becomes 100, then "64", then "064"; CreateGOOSETransmit parses it back
                // with base 16.
                tVlanid.Value = string.Format("{0:X}", Convert.ToInt32(objGooseTransmit.VLANID)).PadLeft(3, '0');
                plist.Add(tVlanid);

                tP_VLANPRIORITY tVlanPriority = new tP_VLANPRIORITY();
                tVlanPriority.Value = objGooseTransmit.VLANPriority.ToString();
                plist.Add(tVlanPriority);

                // The tGSE carries the network address and timing, and its cbName must equal the
                // GSEControl name below, because CreateGOOSETransmit finds the tGSE by that name.
                tGSE gseControl = new tGSE();
                gseControl.ldInst = device.inst;
                gseControl.cbName = objGooseTransmit.MessageName;
                gseControl.Address = new tAddress { P = plist.ToArray() };
                
                tDurationInMilliSec minTime = new tDurationInMilliSec();
                minTime.Value = objGooseTransmit.MinimumTime;
                gseControl.MinTime = minTime;
                tDurationInMilliSec maxTime = new tDurationInMilliSec();
                maxTime.Value = objGooseTransmit.MaximumTime;
                gseControl.MaxTime = maxTime;

                List<tGSE> listGse = new List<tGSE>();
                // Only the first SubNetwork and its first ConnectedAP are used; a null GSE array
                // is treated as empty before the new entry is appended and the array is replaced.
                if (Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE != null)
                    listGse = Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE.ToList();
                listGse.Add(gseControl);
                Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE = listGse.ToArray();

                // Every new block starts at configuration revision 1; appID holds the GOOSE ID,
                // not the APPID address value set above.
                tGSEControl gso = new tGSEControl();
                gso.confRev = 1;
                gso.appID = objGooseTransmit.GooseID;
                gso.name = objGooseTransmit.MessageName;
                gso.datSet = objGooseTransmit.Dataset;
                gso.desc = objGooseTransmit.Description;
                gso.fixedOffs = objGooseTransmit.Encoding;

                // No duplicate check is made here; ValidateNewMessageName is the check that keeps
                // names unique, and both entries must be added for LoadGOOSETransmit to find the
                // block again.
                List<tGSEControl> listGso = new List<tGSEControl>();
                if (device.LN0.GSEControl != null)
                    listGso = device.LN0.GSEControl.ToList();
                listGso.Add(gso);
                device.LN0.GSEControl = listGso.ToArray();

                // Marks the active configuration as changed; both new entries live only in memory
                // until it is saved.
                Parameters.MustSave = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_saving_Goose_Publisher, ex);
                return false;
            }
        }

        /// <summary>
        /// Remove a GOOSE transmit
        /// </summary>
        /// <param name="objGooseTransmit"></param>
        /// <returns></returns>
        public bool RemoveGOOSETransmit(GOOSETransmitObject objGooseTransmit)
        {
            try
            {               
                // A null GSEControl array throws here, so the catch returns false and nothing is
                // removed.
                List<tGSEControl> listGso = device.LN0.GSEControl.ToList();
                // Removal is case-insensitive and takes every control block with the name, not
                // just the first.
                listGso.RemoveAll(t => t.name.ToUpper() == objGooseTransmit.MessageName.ToUpper());
                device.LN0.GSEControl = listGso.ToArray();
                
                // The matching tGSE entries are removed by cbName so no address entry is left
                // behind without its control block.
                List<tGSE> tGSE = Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE.ToList();
                tGSE.RemoveAll(t => t.cbName.ToUpper() == objGooseTransmit.MessageName.ToUpper());
                Parameters.ActiveConfiguration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE = tGSE.ToArray();
                
                Parameters.MustSave = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_removing_Goose_Publisher, ex);
                return false;
            }
        }
       
        /// <summary>
        /// Validates if the new Message Name is valid
        /// </summary>
        /// <param name="name"></param>
        /// <param name="editName"></param>
        /// <returns></returns>
        public bool ValidateNewMessageName(string name, string editName = "")
        {
            // Starts empty, so a device with no GSEControl array accepts any name except the
            // reserved one.
            List<tGSEControl> tgsecontrol = new List<tGSEControl>();
            try
            {
                if (device.LN0.GSEControl != null)
                    tgsecontrol = device.LN0.GSEControl.Where(t => t.name.ToUpper() == name.ToUpper() && t.name.ToUpper() != editName.ToUpper()).ToList();
            }
            catch (Exception ex)
            {
                logger.ErrorException(Util.Properties.Resources.Error_validating_message_name, ex);
                // A lookup failure rejects the name rather than allowing a possible duplicate.
                return false;
            }

            // The driver's reserved GSEControl name is refused for new blocks but accepted when
            // the name being edited is that same reserved name.
            bool valid = tgsecontrol.Count == 0
                        && (name.ToUpper() != Parameters.ActiveDriver.GSEControlName.ToUpper() || name.ToUpper() == editName.ToUpper());
            return valid;
        }

        /// <summary>
        /// Create a GOOSETransmitObject from others objects
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="gseControl"></param>
        /// <param name="enabled"></param>
        /// <returns></returns>
        private GOOSETransmitObject CreateGOOSETransmit(Configuration configuration, tGSEControl gseControl, bool enabled)
        {
            // Builds the display object from two sources: identity fields from the tGSEControl,
            // and address and timing fields from its matching tGSE in the given configuration.
            GOOSETransmitObject goosePublisher = new GOOSETransmitObject();
            goosePublisher.GooseID = gseControl.appID;
            goosePublisher.MessageName = gseControl.name;
            goosePublisher.Dataset = gseControl.datSet;
            goosePublisher.Description = gseControl.desc;
            goosePublisher.Enabled = enabled;
            goosePublisher.Encoding = gseControl.fixedOffs;

            //getting goose settings from tGSE Control
            string rtn = string.Empty;
            // First throws if the GSE array has no entry whose cbName matches the control name,
            // and the array itself must not be null; callers catch or pass on that exception.
            tGSE gse = configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE.First(o => o.cbName.ToUpper() == gseControl.name.ToUpper());

            //getting goose settings from P tags
            rtn = gse.Address.P.Where(o => o.type == "APPID").ToList()[0].Value;
            // Each of these four lookups throws if the address has no P entry of that type. A
            // value without "0x" gets it prepended: the {1:X} format has no effect on a string, so
            // "1000" becomes "0x1000".
            goosePublisher.AppID = rtn.StartsWith("0x") ? rtn : string.Format("{0}{1:X}", "0x", rtn);
            goosePublisher.MACAddress = gse.Address.P.Where(o => o.type == "MAC-Address").ToList()[0].Value;
            rtn = gse.Address.P.Where(o => o.type == "VLAN-ID").ToList()[0].Value;
            // Parses the stored hex VLAN ID back to decimal text: "064" gives 100, then "100",
            // reversing what SaveGOOSETransmit does.
            goosePublisher.VLANID = Convert.ToInt32(rtn, 16).ToString();
            goosePublisher.VLANPriority = Convert.ToInt32(gse.Address.P.Where(o => o.type == "VLAN-PRIORITY").ToList()[0].Value);

            //getting min time and max time
            goosePublisher.MinimumTime = Convert.ToDecimal(gse.MinTime.Value);
            // The stored durations are converted to decimal milliseconds for editing.
            goosePublisher.MaximumTime = Convert.ToDecimal(gse.MaxTime.Value);

            return goosePublisher;
        }

        /// <summary>
        /// Load default goose configuration
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="gseControlName"></param>
        /// <returns></returns>
        public GOOSETransmitObject LoadGOOSEDefault(Configuration configuration, string gseControlName)
        {
            // Builds the starting values for a new block: priority, times and encoding come from
            // the named tGSE when a GSE array exists, and fixed values are used otherwise.
            GOOSETransmitObject gooseObj = new GOOSETransmitObject();
            if (configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE != null)
            {
                // Throws if the array exists but holds no entry named gseControlName; this method
                // has no catch, so the exception reaches the caller.
                tGSE gse = configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0].GSE.First(o => o.cbName.ToUpper() == gseControlName.ToUpper());
                gooseObj.VLANPriority = Convert.ToInt32(gse.Address.P.Where(o => o.type == "VLAN-PRIORITY").ToList()[0].Value);
                gooseObj.MinimumTime = Convert.ToDecimal(gse.MinTime.Value);
                gooseObj.MaximumTime = Convert.ToDecimal(gse.MaxTime.Value);
                // A block based on the configuration gets BER encoding (Encoding false), while the
                // fallback below uses fixed-offset encoding.
                gooseObj.Encoding = false;
            }
            else
            {
                gooseObj.VLANPriority = 4;
                // The minimum time fallback comes from the active driver's limit, while maximum
                // time and priority are fixed values.
                gooseObj.MinimumTime = Parameters.ActiveDriver.NormalGooseMinimumTimeLimit;
                gooseObj.MaximumTime = 1000;
                gooseObj.Encoding = true;
            }
            // The name, ID and address fields are the same on both branches; the name is the same
            // "GOCB" every time, so it is still checked with ValidateNewMessageName.
            gooseObj.MessageName = "GOCB";
            gooseObj.Description = "GOOSE Control Block";
            gooseObj.GooseID = "GOID";
            gooseObj.AppID = "0x1000";
            gooseObj.MACAddress = "01-0C-CD-01-00-00";
            gooseObj.VLANID = "0";
            return gooseObj;
        }

        /// <summary>
        /// Create a PDFSection
        /// </summary>
        /// <returns>The PDFSection</returns>
        public List<PDFSection> LoadPDFSection()
        {
            // pdfs, textFields and pdff are reused across all four sections; each is replaced with
            // a new object right after being added, so entries already added are never changed.
            List<PDFSection> pdfSection = new List<PDFSection>();
            OPDFS pdfs = new OPDFS();
            Dictionary<string, string> textFields = new Dictionary<string, string>();
            PDFFields pdff = new PDFFields();
            try
            {
                //LogicalDatasetForm
                tLDevice ctrlDevice = Parameters.ActiveConfiguration.GetLDevice("CTRL");
                
                pdfs.Subtitle = Util.Properties.Resources.DataSets;
                pdfs.Fields = new List<PDFFields>();
                // The dataset section is built from the active configuration's "CTRL" device, not
                // from this instance's device.
                var datasets = DatasetModel.LoadDatasets(ctrlDevice);
                foreach (var ds in datasets)
                {
                    // Each dataset gets a new dictionary (see the reset at the end of the loop),
                    // so these keys do not clash between datasets.
                    textFields.Add(Util.Properties.Resources.Dataset_Name, ds.DatasetName);
                    textFields.Add(Util.Properties.Resources.Description, ds.DatasetDesc);

                    List<string> fcdas = new List<string>();
                    foreach (var f in ds.ListFCDA)
                        fcdas.Add(FCDAModel.GetFCDAText(f));

                    pdff.TitleFields = string.Format("{0} - {1}", ds.DatasetName, ds.DatasetDesc);
                    // The style depends on how many fields the section already holds: the first
                    // dataset has none, and after a dataset with FCDAs the count is 2, so later
                    // dataset titles use HeadingTitle2.
                    if (pdfs.Fields.Count > 1)
                        pdff.StyleTitleFields = "HeadingTitle2";
                    pdff.TextFields = textFields;
                    pdfs.Fields.Add(pdff);
                    // The FCDA list is added as its own field right after its dataset's header,
                    // and only when the dataset has at least one FCDA.
                    if (fcdas.Count > 0)
                    {
                        pdff = new PDFFields();
                        pdff.TitleFields = string.Format("{0}{1}", Util.Properties.Resources.List_of_FCDAs, ":");
                        pdff.StyleTitleFields = "HeadingTitle1";
                        pdff.ValueFields = fcdas;
                        pdff.StyleValueFields = "FC3";
                        pdfs.Fields.Add(pdff);
                    }

                    pdff = new PDFFields();
                    textFields = new Dictionary<string, string>();

                }
                pdfSection.Add(pdfs);

                #region GOOSE Subscriptions
                pdfs = new PDFSection();
                pdfs.Fields = new List<PDFFields>();
                Components.GOOSE.Model.Goose goose = new Components.GOOSE.Model.Goose(ctrlDevice, null, Parameters.ActiveExternalReferences, "MU320", true, true);
                List<GooseSubscriberObject> List = goose.LoadGooseSubscriber();
                List<string> listControlBlock = new List<string>();
                // textFields is the empty dictionary left by the dataset loop (or the first one
                // when there are no datasets); this first pair is the header row of the inputs
                // table.
                textFields.Add(Util.Properties.Resources.Input, Util.Properties.Resources.Description);

                foreach (GooseSubscriberObject gso in List)
                {
                    //ExtRef obj
                    ExtRefObject extRefObject = gso.ExtRef;
                    if (extRefObject != null)
                    {
                        // The quality reference, when present, goes on a second line of the same
                        // table cell.
                        string gsoText = getDescriptionText(extRefObject);

                        // Quality or CrossReference if exists
                        ExtRefObject extRefQObject = gso.ExtRefQuality;
                        if (extRefQObject != null)                        
                            gsoText += "\n" + getQualityDescriptionText(extRefQObject);

                        // Dictionary.Add throws on a repeated input name; the outer catch then
                        // stops the report and returns only the sections already added.
                        textFields.Add(gso.Input, gsoText);
                        // The fourth ';'-separated part of IntAddr is taken as the control block
                        // name; an IntAddr with fewer than four parts throws and ends the report
                        // the same way.
                        string cb_temp = extRefObject.IntAddr.Split(';')[3]; //CB
                        // Each control block is listed once, in the order its first input appears.
                        if (!listControlBlock.Contains(cb_temp)) listControlBlock.Add(cb_temp);
                    }
                       
                }
                // The table is added only when at least one subscribed input has a control block;
                // otherwise the section is replaced by a single "no settings" entry.
                if (listControlBlock.Count > 0)
                {
                    pdff.TitleFields = string.Format("{0}{1}", Util.Properties.Resources.List_of_Control_Blocks, ":");
                    pdff.ValueFields = listControlBlock;
                    pdfs.Fields.Add(pdff);
                    pdff = new PDFFields();
                    pdff.IsTable = true;
                    pdff.TitleFields = Util.Properties.Resources.List_of_Goose_Inputs;
                    pdff.TextFields = textFields;
                    pdfs.Fields.Add(pdff);
                }
                else
                {
                    pdfs = new PDFSection();
                    pdfs.Fields = new List<PDFFields>();
                    pdff = new PDFFields();
                    pdff.TitleFields = Util.Properties.Resources.No_settings;
                    pdfs.Fields.Add(pdff);
                }

                // Both branches share this subtitle and page break.
                pdfs.Subtitle = Util.Properties.Resources.Goose_Subscription;
                pdfs.IsPageBreak = true;
                pdfSection.Add(pdfs);
                #endregion

                #region GOOSE Publisher
                pdfs = new PDFSection();
                pdfs.Subtitle = Util.Properties.Resources.Goose_Publisher;
                pdfs.Fields = new List<PDFFields>();
                pdff = new PDFFields();
                textFields = new Dictionary<string, string>();

                List<GOOSETransmitObject> transmit = LoadGOOSETransmit();
                foreach (GOOSETransmitObject g in transmit)
                {
                    textFields.Add(Util.Properties.Resources.Status, g.Enabled ? Util.Properties.Resources.Enabled : Util.Properties.Resources.Disabled);
                    // Disabled blocks get only a status row; the full settings are listed only for
                    // enabled ones.
                    if (g.Enabled)
                    {   
                        textFields.Add(Util.Properties.Resources.Message_Name, g.MessageName);
                        textFields.Add(Util.Properties.Resources.Description, g.Description);
                        textFields.Add(Util.Properties.Resources.Goose_ID, g.GooseID);
                        textFields.Add(Util.Properties.Resources.DataSet, g.Dataset);
                        textFields.Add(Util.Properties.Resources.APP_ID, g.AppID);
                        textFields.Add(Util.Properties.Resources.MAC_Address, g.MACAddress);
                        textFields.Add(Util.Properties.Resources.VLAN_PRIORITY, g.VLANPriority.ToString());
                        // The VLAN ID is shown in decimal followed by its Utility.ConvertToHexa
                        // form in parentheses, such as "100 (...)".
                        textFields.Add(Util.Properties.Resources.VLAN_ID, string.Format("{0} ({1})", g.VLANID, Utility.ConvertToHexa(g.VLANID)));
                        textFields.Add(Util.Properties.Resources.Minimum_Time, g.MinimumTime.ToString() + "ms");
                        textFields.Add(Util.Properties.Resources.Maximum_Time, g.MaximumTime.ToString() + "ms");
                        // Encoding true means fixed-offset encoding and false means BER, as in
                        // LoadGOOSEDefault.
                        textFields.Add(Util.Properties.Resources.Encoding, g.Encoding ? "Fixed" : "BER");
                    }
                    pdff.TitleFields = string.Format("{0} - {1}", g.MessageName, g.Description);
                    // Every publisher title after the first one uses HeadingTitle2.
                    if (pdfs.Fields.Count > 0)
                        pdff.StyleTitleFields = "HeadingTitle2";
                    pdff.TextFields = textFields;
                    pdfs.Fields.Add(pdff);
                    pdff = new PDFFields();
                    textFields = new Dictionary<string, string>();

                }
                pdfs.IsPageBreak = true;
                pdfSection.Add(pdfs);
                #endregion

                #region Report
                pdfs = new PDFSection();
                pdfs.Subtitle = Util.Properties.Resources.Report;
                pdfs.Fields = new List<PDFFields>();
                pdff = new PDFFields();
                textFields = new Dictionary<string, string>();

                // The report section reads this instance's device; LN0 is cast to tAnyLN to reach
                // ReportControl, and a null array gives a single "no settings" entry.
                if (((IEC61850.SCL.tAnyLN)device.LN0).ReportControl != null)
                {
                    ReportControlBlockViewModel rpt = new ReportControlBlockViewModel(device, null);
                    foreach (ReportControlBlockObject rcbobj in rpt.ReportItemSource)
                    {
                        textFields.Add(rpt.MessageNameLabel, rcbobj.MessageName);
                        textFields.Add(rpt.DescriptionLabel, rcbobj.Description);
                        textFields.Add(rpt.DatasetLabel, rcbobj.Dataset);
                        // Empty values make the report-type and optional-field labels act as
                        // headings; the tab-prefixed labels under them are shown as indented
                        // sub-items.
                        textFields.Add(rpt.ReportTypeLabel, "");
                        // Buffered and integrity rows add their time in ms, and the indexed row
                        // adds the instance count, only when the option is on.
                        textFields.Add("\t" + rpt.BufferedLabel, rcbobj.Bufferd ? Util.Properties.Resources.Yes + ", " + rcbobj.BuferTime.ToString() + "ms" : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.IndexedLabel, rcbobj.Indexed ? Util.Properties.Resources.Yes + ", " + rcbobj.NumInstances.ToString() : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.DChgTriggerLabel, rcbobj.DChgTrigger ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.QChgTriggerLabel, rcbobj.QChgTrigger ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.DUpdTriggerLabel, rcbobj.DUpdTrigger ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.GiTriggerLabel, rcbobj.GiTrigger ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.IntegrityLabel, rcbobj.IntegrityTrigger ? Util.Properties.Resources.Yes + ", " + rcbobj.IntegritPeriod.ToString() + "ms" : Util.Properties.Resources.No);
                        textFields.Add(rpt.OptionalFieldsLabel, "");
                        textFields.Add("\t" + rpt.SeqNumOptLabel, rcbobj.SeqNumOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.DataSetNameOptLabel, rcbobj.DataSetNameOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.DataRefOptLabel, rcbobj.DataRefOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.BufferOverFlowOptLabel, rcbobj.BufOvflOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.ReportTimeStampOptLabel, rcbobj.ReportTimeStampOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.ReasonForInclusionOptLabel, rcbobj.ReasonForInclusionOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.EntryIdOptLabel, rcbobj.EntryIdOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);
                        textFields.Add("\t" + rpt.ConfigRevOptLabel, rcbobj.ConfigRefOpt ? Util.Properties.Resources.Yes : Util.Properties.Resources.No);

                        pdff.TitleFields = string.Format("{0} - {1}", rcbobj.MessageName, rcbobj.Description);
                        if (pdfs.Fields.Count > 0)
                            pdff.StyleTitleFields = "HeadingTitle2";
                        pdff.TextFields = textFields;
                        pdfs.Fields.Add(pdff);
                        pdff = new PDFFields();
                        textFields = new Dictionary<string, string>();
                    }
                }
                else
                {
                    pdff.TitleFields = Util.Properties.Resources.No_settings;
                    pdfs.Fields.Add(pdff);
                }

                pdfs.IsPageBreak = true;
                pdfSection.Add(pdfs);
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller receives whichever sections were added
                // before the failure.
                logger.ErrorException("Error loading goose's section to the configuration report.", ex);
            }

            return pdfSection;
        }

        private string getDescriptionText(ExtRefObject extRef)
        {
            // Builds a dotted reference: IEDName "IED1", DataSetName "DS1", Prefix "", LNClass
            // "GGIO", LNInst "1", DOName "Ind1", DAName "stVal" give "IED1.DS1.GGIO1.Ind1.stVal".
            return string.Format("{0}.{1}.{2}{3}{4}.{5}.{6}", extRef.IEDName, extRef.DataSetName, extRef.Prefix, extRef.LNClass, extRef.LNInst, extRef.DOName, extRef.DAName);
        }
 
        private string getQualityDescriptionText(ExtRefObject extRefQuality)
        {
            // Uses the same dotted format as getDescriptionText, applied to the quality reference.
            return string.Format("{0}.{1}.{2}{3}{4}.{5}.{6}", extRefQuality.IEDName, extRefQuality.DataSetName, extRefQuality.Prefix, extRefQuality.LNClass, extRefQuality.LNInst, extRefQuality.DOName, extRefQuality.DAName);
        }

        /// <summary>
        /// Returns a new array one element longer with extRef appended after copies of the existing
        /// elements; the passed array is not changed, and a null array throws.
        /// </summary>
        private tExtRef[] AddExtRefQuality(tExtRef[] extRefArray, tExtRef extRef) 
        {
            tExtRef[] newArray = new tExtRef[extRefArray.Length + 1];
            for (int i = 0; i < extRefArray.Length; i++)
                newArray[i] = extRefArray[i];
            newArray[extRefArray.Length] = extRef;
            return newArray;
        }
    }
}
