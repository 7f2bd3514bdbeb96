/*
 * Edits the sampled value control blocks of one logical device, given by its ldInst, in the active
 * configuration, together with each block's SMV address in the first ConnectedAP of the first
 * subnetwork. Loading reads each block and its address into a SampledValueObject and adds the
 * default configuration's blocks that the device lacks as disabled entries. Saving and removing
 * change both the LN0 block array and the SMV array, then set Parameters.MustSave. The address
 * fields are converted between their stored and displayed forms: the APPID gains or loses a "0x"
 * prefix, and the VLAN-ID is stored as hexadecimal but held as decimal in the model. Apart from
 * LoadDatasets, each public method catches its own exceptions, logs them and returns an empty,
 * partial or false result.
 */
using Components.Dataset.Model;
using IEC61850.SCL;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using Resources = MU320Configurator.Util.Properties.Resources;

namespace MU320Configurator.Model
{
    /// <summary>
    /// The model class for the Sampled Values page: the sampled value control blocks of one
    /// analog logical device (MU01 or MU02) and their SMV addresses.
    /// </summary>
    public class SampledValue
    {
        private static Logger logger = LogManager.GetLogger("Model.SampledValue");

        private readonly string ldInst;

        /// <summary>
        /// SampledValue constructor.
        /// </summary>
        /// <param name="ldInst">Instance of the logical device, e.g. MU01.</param>
        public SampledValue(string ldInst)
        {
            this.ldInst = ldInst;
        }

        /// <summary>
        /// The device is looked up again on each use, so it follows whichever configuration is
        /// active at that moment. A missing device makes the first member access throw, and the
        /// catch blocks of the calling methods turn that into their failure result.
        /// </summary>
        private tLDevice Device => Parameters.ActiveConfiguration.GetLDevice(ldInst);

        /// <summary>
        /// Only the first ConnectedAP of the first subnetwork is used, both for reading and for
        /// writing SMV addresses. An empty array at either level throws an index error.
        /// </summary>
        private tConnectedAP ConnectedAP(Configuration configuration) => configuration.SCLObject.Configuration.Communication.SubNetwork[0].ConnectedAP[0];

        /// <summary>
        /// Datasets of the logical device, offered for the control block's datSet.
        /// </summary>
        public List<Components.Dataset.Model.DatasetObject> LoadDatasets()
        {
            // There is no catch here, so any error reaches the caller.
            return DatasetModel.LoadDatasets(Device);
        }

        /// <summary>
        /// The blocks of the logical device, enabled, and the blocks of the default configuration
        /// the device lacks, disabled; sorted by MessageName.
        /// </summary>
        public List<SampledValueObject> LoadSampledValues()
        {
            List<SampledValueObject> list = new List<SampledValueObject>();
            try
            {
                // Blocks in the active device are returned as enabled.
                if (Device.LN0.SampledValueControl != null)
                    list.AddRange(Device.LN0.SampledValueControl.Select(t => CreateSampledValue(Parameters.ActiveConfiguration, t, true)));

                // The default configuration supplies the blocks the device lacks, matched by name
                // in any letter case. For example, with "SV1" active and "sv1" and "SV2" in the
                // default, only SV2 is added, as disabled. Its address is read from the default
                // configuration's ConnectedAP.
                tLDevice defaultDevice = Parameters.DefaultConfiguration?.GetLDevice(ldInst);
                if (defaultDevice != null && defaultDevice.LN0.SampledValueControl != null)
                {
                    list.AddRange(defaultDevice.LN0.SampledValueControl
                        .Where(t => !list.Any(o => o.MessageName.ToUpper() == t.name.ToUpper()))
                        .Select(t => CreateSampledValue(Parameters.DefaultConfiguration, t, false)));
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(Resources.Error_Loading_Sampled_Value, ex);
                // Any failure discards the partial list, so the page shows no blocks instead of
                // only some of them.
                list = new List<SampledValueObject>();
            }

            // The merged list is sorted, so active and default blocks are interleaved by name
            // instead of appearing in two groups.
            return list.OrderBy(o => o.MessageName).ToList();
        }

        /// <summary>
        /// Number of sampled value control blocks enabled in all the analog logical devices.
        /// </summary>
        public int GetNumberOfSampledValuesEnabled()
        {
            int count = 0;
            try
            {
                // Counts the blocks of each device in Constants.SampledValuesLDevices and skips
                // devices absent from the active configuration. Default-only blocks are not
                // counted.
                foreach (string inst in Constants.SampledValuesLDevices)
                {
                    tLDevice device = Parameters.ActiveConfiguration.GetLDevice(inst);
                    if (device != null && device.LN0.SampledValueControl != null)
                        count += device.LN0.SampledValueControl.Length;
                }
            }
            catch (Exception ex)
            {
                // On failure, the count gathered so far is returned, not zero.
                logger.ErrorException(Resources.Error_getting_number_of_Sampled_Values_enabled, ex);
            }
            return count;
        }

        /// <summary>
        /// A name is valid when no other block of the logical device has it, in any letter case;
        /// editName is the block's own current name.
        /// </summary>
        public bool ValidateNewMessageName(string name, string editName = "")
        {
            try
            {
                // A device without blocks accepts every name.
                tSampledValueControl[] blocks = Device.LN0.SampledValueControl ?? new tSampledValueControl[0];
                // Letter case is ignored on both sides. With blocks SV1 and SV2, renaming SV1 to
                // "sv2" gives false, while keeping "sv1" gives true because the block's own name
                // is excluded. A null name throws and yields false.
                return !blocks.Any(t => t.name.ToUpper() == name.ToUpper() && t.name.ToUpper() != editName.ToUpper());
            }
            catch (Exception ex)
            {
                logger.ErrorException(Resources.Error_validating_message_name, ex);
                return false;
            }
        }

        /// <summary>
        /// Adds the control block to the LN0 and its address to the first ConnectedAP. The AppID
        /// carries a "0x" prefix and the VLANID is decimal text, stored as hex, as for GOOSE.
        /// </summary>
        public bool SaveSampledValue(SampledValueObject sampledValue)
        {
            try
            {
                // The APPID loses its first two characters and is padded to four digits, so
                // "0x4000" becomes "4000" and "0x1" becomes "0001". The VLANID goes from decimal
                // to hex padded to three digits, so "100" becomes "064".
                List<tP> plist = new List<tP>
                {
                    new tP_MACAddress { Value = sampledValue.MACAddress },
                    new tP_APPID { Value = sampledValue.AppID.Substring("0x".Length).PadLeft(4, '0') },
                    new tP_VLANID { Value = string.Format("{0:X}", Convert.ToInt32(sampledValue.VLANID)).PadLeft(3, '0') },
                    new tP_VLANPRIORITY { Value = sampledValue.VLANPriority.ToString() }
                };
                // No duplicate check is made here, so an existing address with the same block name
                // stays in the array beside the new one.
                tSMV smv = new tSMV { ldInst = ldInst, cbName = sampledValue.MessageName, Address = new tAddress { P = plist.ToArray() } };

                tConnectedAP connectedAP = ConnectedAP(Parameters.ActiveConfiguration);
                // The SMV array is rebuilt with the new address appended, and a null array is
                // treated as empty.
                connectedAP.SMV = (connectedAP.SMV ?? new tSMV[0]).Concat(new[] { smv }).ToArray();

                tSampledValueControl control = new tSampledValueControl
                {
                    name = sampledValue.MessageName,
                    desc = sampledValue.Description,
                    smvID = sampledValue.SMVID,
                    datSet = sampledValue.Dataset,
                    multicast = sampledValue.Multicast,
                    smpRate = sampledValue.SmpRate,
                    nofASDU = sampledValue.NofASDU,
                    // New blocks always start at configuration revision 1.
                    confRev = 1,
                    SmvOpts = new tSmvOpts
                    {
                        dataSet = sampledValue.DataRef,
                        refreshTime = sampledValue.RefreshTime,
                        sampleSynchronized = sampledValue.SampleSynchronized,
                        sampleRate = sampledValue.SampleRate,
                        security = sampledValue.Security
                    }
                };

                tLDevice device = Device;
                // The LN0 block array is rebuilt the same way, with the new block appended.
                device.LN0.SampledValueControl = (device.LN0.SampledValueControl ?? new tSampledValueControl[0]).Concat(new[] { control }).ToArray();

                Parameters.MustSave = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(Resources.Error_saving_Sampled_Value, ex);
                return false;
            }
        }

        /// <summary>
        /// Removes the control block and its address, matched by name in any letter case. A block
        /// the device does not hold leaves both lists unchanged.
        /// </summary>
        public bool RemoveSampledValue(SampledValueObject sampledValue)
        {
            try
            {
                // The name is upper-cased once and compared with each upper-cased name, so every
                // block and address that matches in any letter case is removed.
                string name = sampledValue.MessageName.ToUpper();
                tLDevice device = Device;
                if (device.LN0.SampledValueControl != null)
                    device.LN0.SampledValueControl = device.LN0.SampledValueControl.Where(t => t.name.ToUpper() != name).ToArray();

                tConnectedAP connectedAP = ConnectedAP(Parameters.ActiveConfiguration);
                if (connectedAP.SMV != null)
                    connectedAP.SMV = connectedAP.SMV.Where(t => !(t.cbName.ToUpper() == name && t.ldInst.ToUpper() == ldInst.ToUpper())).ToArray();

                // MustSave is set even when nothing matched, and the method still returns true.
                Parameters.MustSave = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(Resources.Error_removing_Sampled_Value, ex);
                return false;
            }
        }

        /// <summary>
        /// One section per control block of the logical device; disabled blocks show only their
        /// status.
        /// </summary>
        public List<PDFSection> LoadPDFSection()
        {
            List<PDFSection> pdfSection = new List<PDFSection>();
            try
            {
                // LoadSampledValues is used here, so disabled default blocks also get a section.
                foreach (SampledValueObject s in LoadSampledValues())
                {
                    Dictionary<string, string> textFields = new Dictionary<string, string>();
                    textFields.Add(Resources.Status, s.Enabled ? Resources.Enabled : Resources.Disabled);
                    if (s.Enabled)
                    {
                        textFields.Add(Resources.Message_Name, s.MessageName);
                        textFields.Add(Resources.Description, s.Description);
                        textFields.Add(Resources.SV_ID, s.SMVID);
                        textFields.Add(Resources.DataSet, s.Dataset);
                        textFields.Add(Resources.Sample_Rate, s.SmpRate.ToString());
                        textFields.Add(Resources.Number_Of_ASDUs, s.NofASDU.ToString());
                        // The empty value makes Options a heading for the option lines below it.
                        textFields.Add(Resources.Options, "");
                        // The tab prefix indents the option lines. It also keeps this Sample_Rate
                        // key apart from the block's own Sample_Rate key above, which would
                        // otherwise throw as a duplicate dictionary key.
                        textFields.Add("\t" + Resources.Data_Ref, s.DataRef ? Resources.Yes : Resources.No);
                        textFields.Add("\t" + Resources.Refresh_Time, s.RefreshTime ? Resources.Yes : Resources.No);
                        textFields.Add("\t" + Resources.Sample_Synchronized, s.SampleSynchronized ? Resources.Yes : Resources.No);
                        textFields.Add("\t" + Resources.Sample_Rate, s.SampleRate ? Resources.Yes : Resources.No);
                        textFields.Add("\t" + Resources.Security, s.Security ? Resources.Yes : Resources.No);
                        textFields.Add(Resources.APP_ID, s.AppID);
                        textFields.Add(Resources.MAC_Address, s.MACAddress);
                        textFields.Add(Resources.VLAN_PRIORITY, s.VLANPriority.ToString());
                        // Shows the decimal VLAN ID with its hex form in parentheses.
                        textFields.Add(Resources.VLAN_ID, string.Format("{0} ({1})", s.VLANID, Utility.ConvertToHexa(s.VLANID)));
                    }

                    pdfSection.Add(new PDFSection
                    {
                        Subtitle = string.Format("{0} - {1}", ldInst, s.MessageName),
                        Fields = new List<PDFFields> { new PDFFields { TitleFields = s.Description, TextFields = textFields } }
                    });
                }
            }
            catch (Exception ex)
            {
                // Sections built before a failure are kept and returned.
                logger.ErrorException("Error loading sampled value's section to the configuration report.", ex);
            }

            return pdfSection;
        }

        /// <summary>
        /// Builds a SampledValueObject from the control block and its SMV address in the given
        /// configuration.
        /// </summary>
        private SampledValueObject CreateSampledValue(Configuration configuration, tSampledValueControl control, bool enabled)
        {
            SampledValueObject sampledValue = new SampledValueObject
            {
                MessageName = control.name,
                Description = control.desc,
                SMVID = control.smvID,
                Dataset = control.datSet,
                Multicast = control.multicast,
                SmpRate = control.smpRate,
                NofASDU = control.nofASDU,
                Enabled = enabled
            };

            // Without SmvOpts, the option flags keep their default values.
            if (control.SmvOpts != null)
            {
                sampledValue.DataRef = control.SmvOpts.dataSet;
                sampledValue.RefreshTime = control.SmvOpts.refreshTime;
                sampledValue.SampleSynchronized = control.SmvOpts.sampleSynchronized;
                sampledValue.SampleRate = control.SmvOpts.sampleRate;
                sampledValue.Security = control.SmvOpts.security;
            }

            // Throws when the block has no address, like the GOOSE page.
            tSMV smv = ConnectedAP(configuration).SMV.First(o => o.cbName.ToUpper() == control.name.ToUpper() && o.ldInst.ToUpper() == ldInst.ToUpper());
            // The stored APPID may or may not carry the prefix, and both "4000" and "0x4000" give
            // "0x4000". Each First call throws when that parameter is missing.
            string appId = smv.Address.P.First(o => o.type == "APPID").Value;
            sampledValue.AppID = appId.StartsWith("0x") ? appId : "0x" + appId;
            sampledValue.MACAddress = smv.Address.P.First(o => o.type == "MAC-Address").Value;
            // The stored VLAN-ID is hexadecimal, so "064" becomes "100", the reverse of the
            // conversion in SaveSampledValue.
            sampledValue.VLANID = Convert.ToInt32(smv.Address.P.First(o => o.type == "VLAN-ID").Value, 16).ToString();
            sampledValue.VLANPriority = Convert.ToInt32(smv.Address.P.First(o => o.type == "VLAN-PRIORITY").Value);

            return sampledValue;
        }
    }
}
