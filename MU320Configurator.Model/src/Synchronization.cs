/*
 * Moves the time synchronization settings between flat editable properties and the active
 * configuration in Parameters. It covers the time source with its PTP parameters, the local time
 * zone and the daylight saving rules. The time source lives in
 * PrivateParameters.TimeSourceConfiguration. Local time is kept as string values in the DOI, SDI
 * and DAI nodes of the LTIM logical node of the BASE logical device. Load methods fill the
 * properties, Validate methods check or correct them, and Save methods write them back and set
 * Parameters.MustSave. LoadLocalTimeSettings also builds the weekday and month maps from the
 * default configuration, and saving manual dates and the report section depend on those maps, so
 * it has to run first.
 */
using IEC61850.SCL;
using MU320Configurator.Util;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using static Components.Base.Util.Utility;
using static MU320Configurator.Util.Constants;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.Model
{
    public class Synchronization
    {
        private static Logger _logger = LogManager.GetLogger("Business.Synchronization");

        /// <summary>
        /// Holds a TimeSourceType value as an int; it picks which description SaveTimeSource builds
        /// and which fields LoadPDFSection lists.
        /// </summary>
        public int TimeSource { get; set; }
        #region PTP
        /// <summary>
        /// A key of GetProfile, so 0 or 2 for the report lookup to succeed.
        /// </summary>
        public int Profile { get; set; }
        public int DomainNumber { get; set; }
        /// <summary>
        /// NetworkProtocol and DelayMechanism are keys of GetNetworkProtocol and GetDelayMechanism
        /// (0 or 1); the report indexes those tables with them.
        /// </summary>
        public int NetworkProtocol { get; set; }
        public bool VLAN { get; set; }
        /// <summary>
        /// VLAN ID and priority kept as text; ValidateTimeSource rejects invalid values only while
        /// VLAN is true.
        /// </summary>
        public string ID { get; set; }
        public string Priority { get; set; }
        public int OperationMode { get; set; }
        public int DelayMechanism { get; set; }
        /// <summary>
        /// Filled by LoadPTP, but SaveTimeSource writes fixed grandmaster priorities and operation
        /// mode instead of these values.
        /// </summary>
        public string GrandmasterPriority1 { get; set; }
        public string GrandmasterPriority2 { get; set; }
        /// <summary>
        /// Text that must parse to an integer from 2 to 255 when the source is PTP; the report
        /// shows it with an "s" suffix.
        /// </summary>
        public string AnnounceReceiptTimeout { get; set; }
        #endregion

        #region Local Time Settings
        /// <summary>
        /// LoadLocalTimeSettings sets these two as opposites; SaveLocalTimeSettings tests
        /// AutoTimeZone first.
        /// </summary>
        public bool AutoTimeZone { get; set; }
        public bool ManualTimeZone { get; set; }
        /// <summary>
        /// Whole hours; the configuration stores minutes, so it is multiplied or divided by 60 on
        /// the way through.
        /// </summary>
        public int ManualTimeZoneValue { get; set; }
        /// <summary>
        /// Daylight saving mode flags; SaveLocalTimeSettings tests ManualDst, then AutoDst, then
        /// DisableDst, so manual wins if more than one is true.
        /// </summary>
        public bool DisableDst { get; set; }
        public bool AutoDst { get; set; }
        public bool ManualDst { get; set; }
        /// <summary>
        /// Transition rule fields: the week is a key of GetWeeksOfMonth, the day a key of the
        /// weekday map, the month 1 to 12.
        /// </summary>
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
        public int StartWeek { get; set; }
        public int StartDayOfWeek { get; set; }
        public int StartMonth { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public int EndWeek { get; set; }
        public int EndDayOfWeek { get; set; }
        public int EndMonth { get; set; }
        #endregion

        /// <summary>
        /// Ord-to-text maps taken from the default configuration's WeekdayKind and MonthKind enum
        /// types; they stay empty until LoadLocalTimeSettings runs.
        /// </summary>
        private Dictionary<int, string> daysOfWeek = new Dictionary<int, string>();
        private Dictionary<int, string> monthsOfYear = new Dictionary<int, string>();

        public Synchronization()
        {
        }

        #region Time Source

        /// <summary>
        /// Gets the Profile.
        /// </summary>
        /// <returns>The Profile.</returns>
        public static Dictionary<int, string> GetProfile()
        {
            // Keys are the stored profile codes. There is no key 1, so a stored profile 1 must
            // first be rewritten to 2 by UpdatePtpProfile, or the report lookup throws.
            return new Dictionary<int, string>() {
                { 0, "Power (IEEE C37.238-2011)" },
                { 2, Properties.Resources.Custom } };
        }

        /// <summary>
        /// Gets the network protocol.
        /// </summary>
        /// <returns>The network protocol.</returns>
        public static Dictionary<int, string> GetNetworkProtocol()
        {
            return new Dictionary<int, string>() { { 0, "UDP" }, { 1, "Ethernet Level 2" } };
        }

        /// <summary>
        /// Gets the delay mechanism.
        /// </summary>
        /// <returns>The delay mechanism.</returns>
        public static Dictionary<int, string> GetDelayMechanism()
        {
            return new Dictionary<int, string>() { { 0, "End-to-end" }, { 1, "Peer-to-peer" } };
        }

        /// <summary>
        /// Gets the days of the week.
        /// </summary>
        /// <returns>The days of the week.</returns>
        public static Dictionary<int, string> GetDaysOfWeek()
        {
            // Keys 1 to 7 count from Monday, the numbering SetDefaultDaylightSavingTime produces
            // from DayOfWeek.
            return new Dictionary<int, string>() {
                { 1, Properties.Resources.Monday },
                { 2, Properties.Resources.Tuesday },
                { 3, Properties.Resources.Wednesday },
                { 4, Properties.Resources.Thursday },
                { 5, Properties.Resources.Friday },
                { 6, Properties.Resources.Saturday },
                { 7, Properties.Resources.Sunday } };
        }

        /// <summary>
        /// Gets the weeks of the month.
        /// </summary>
        /// <returns>The weeks of the month.</returns>
        public static Dictionary<int, string> GetWeeksOfMonth()
        {
            // Keys are week occurrences within the month, and key 5 is labelled as the last one.
            return new Dictionary<int, string>() {
                { 1, Properties.Resources.First },
                { 2, Properties.Resources.Second },
                { 3, Properties.Resources.Third },
                { 4, Properties.Resources.Fourth },
                { 5, Properties.Resources.Last } };
        }

        /// <summary>
        /// Gets the months of the year.
        /// </summary>
        /// <returns>The months of the year.</returns>
        public static Dictionary<int, string> GetMonthsOfYear()
        {
            // Keys 1 to 12 match calendar month numbers, so a transition month can be stored
            // directly as a key.
            return new Dictionary<int, string>() {
                { 1, Properties.Resources.January },
                { 2, Properties.Resources.February },
                { 3, Properties.Resources.March },
                { 4, Properties.Resources.April },
                { 5, Properties.Resources.May },
                { 6, Properties.Resources.June },
                { 7, Properties.Resources.July },
                { 8, Properties.Resources.August },
                { 9, Properties.Resources.September },
                { 10, Properties.Resources.October },
                { 11, Properties.Resources.November },
                { 12, Properties.Resources.December } };
        }

        /// <summary>
        /// Updates the PTP profile of the active configuration.
        /// </summary>
        public static void UpdatePtpProfile()
        {
            // Only a PTP source with a description is changed; any other source is left untouched.
            var timeSourceConfig = Parameters.ActiveConfiguration.PrivateParameters.TimeSourceConfiguration;
            if (timeSourceConfig != null && timeSourceConfig.timeSourceDesc != null && timeSourceConfig.timeSourceDesc.Item != null && timeSourceConfig.sourceId == (int)TimeSourceType.PTP)
            {
                var ptp = (ptp_timesource_t)timeSourceConfig.timeSourceDesc.Item;
                // Forces the same fixed operation mode and grandmaster priorities that
                // SaveTimeSource writes, so older stored values match what the editor saves.
                ptp.operationMode = (int)PTP_Operation_Mode.FullIEEE1588Operation;
                ptp.grandmasterPriority1 = ptp.grandmasterPriority2 = ((int)Grandmaster_Priorities.LOWER_PRIORITY).ToString();

                // Profile 1 has no entry in GetProfile, so it is rewritten to 2 to keep the
                // profile lookups valid.
                if (ptp.profile == 1)
                    ptp.profile = 2;
            }
        }

        /// <summary>
        /// Loads the time source configuration.
        /// </summary>
        public void LoadTimeSource()
        {
            var timeSourceConfig = MU320Configurator.Model.Parameters.ActiveConfiguration.PrivateParameters.TimeSourceConfiguration;
            // A configuration without a time source description counts as having none, and the
            // else branch then falls back to IRIG-B.
            if (timeSourceConfig != null && timeSourceConfig.timeSourceDesc != null && timeSourceConfig.timeSourceDesc.Item != null)
            {
                TimeSource = timeSourceConfig.sourceId;

                if (TimeSource == (int)TimeSourceType.PTP)
                    LoadPTP((ptp_timesource_t)timeSourceConfig.timeSourceDesc.Item);
            }
            else
            {
                TimeSource = (int)TimeSourceType.IRIGB;
            }

            // Any non-PTP source gets its PTP properties from a fresh ptp_timesource_t, so values
            // from an earlier PTP load don't survive into this one.
            if (TimeSource != (int)TimeSourceType.PTP)
                LoadPTP(new ptp_timesource_t());
        }

        /// <summary>
        /// Saves the time source configuration.
        /// </summary>
        public void SaveTimeSource()
        {
            // Builds a new description and replaces the stored one as a whole; nothing from the
            // previous time source object is kept.
            timesource_t timeSource = new timesource_t();

            timeSource.timeSourceDesc = new timesource_types_t();
            // A TimeSource value outside the three cases leaves Item null with sourceId still set,
            // and LoadTimeSource then reads that back as IRIG-B.
            switch (TimeSource)
            {
                case (int)TimeSourceType.IRIGB:
                    var irigb = new irigb_timesource_t();
                    timeSource.timeSourceDesc.Item = irigb;
                    break;
                case (int)TimeSourceType.PTP:
                    var ptp = new ptp_timesource_t();
                    ptp.annoucedReceiptTimeout = AnnounceReceiptTimeout;
                    ptp.delayMechanism = DelayMechanism;
                    ptp.domainNumber = DomainNumber;
                    // Grandmaster priorities and operation mode are written as fixed values, not
                    // taken from the corresponding properties.
                    ptp.grandmasterPriority1 = ((int)Grandmaster_Priorities.LOWER_PRIORITY).ToString();
                    ptp.grandmasterPriority2 = ((int)Grandmaster_Priorities.LOWER_PRIORITY).ToString();
                    ptp.networkProtocol = NetworkProtocol;
                    ptp.operationMode = (int)PTP_Operation_Mode.FullIEEE1588Operation;
                    ptp.profile = Profile;
                    ptp.vlan = VLAN;
                    ptp.vlanId = ID;
                    ptp.vlanPriority = Priority;
                    timeSource.timeSourceDesc.Item = ptp;
                    break;
                case (int)TimeSourceType.WITHOUT_SYNCH:
                    var withoutSynch = new withoutSynch_timesource_t();
                    timeSource.timeSourceDesc.Item = withoutSynch;
                    break;
            }

            timeSource.sourceId = TimeSource;

            // MustSave marks the active configuration as changed for whoever persists it.
            Parameters.ActiveConfiguration.PrivateParameters.TimeSourceConfiguration = timeSource;
            Parameters.MustSave = true;
        }

        /// <summary>
        /// Throws an Exception whose Data["ParameterName"] names the offending property. ID and
        /// Priority may be rewritten here, so running it before SaveTimeSource puts those defaults
        /// into the saved description.
        /// </summary>
        public void ValidateTimeSource()
        {
            if (TimeSource == (int)TimeSourceType.PTP)
            {
                // Convert.ToInt32 throws a FormatException for non-numeric text before the range
                // check. For example, "1" fails because it is below 2, while "3" passes.
                if (string.IsNullOrEmpty(AnnounceReceiptTimeout) || Convert.ToInt32(AnnounceReceiptTimeout) < 2 || Convert.ToInt32(AnnounceReceiptTimeout) > 255)
                {
                    var ex = new Exception(Properties.Resources.Invalid_Parameter);
                    ex.Data.Add("ParameterName", "AnnounceReceiptTimeout");

                    throw ex;
                }

                // Both checks run before the VLAN branch because the disabled case also uses their
                // results.
                bool isValidId = ValidateVlanId(ID);
                bool isValidPriority = ValidateVlanPriority(Priority);

                if (VLAN)
                {
                    if (!isValidId)
                    {
                        var ex = new Exception(Properties.Resources.Invalid_Parameter);
                        ex.Data.Add("ParameterName", "ID");

                        throw ex;
                    }
                    if (!isValidPriority)
                    {
                        var ex = new Exception(Properties.Resources.Invalid_Parameter);
                        ex.Data.Add("ParameterName", "Priority");

                        throw ex;
                    }
                }
                else
                {
                    // With VLAN off, invalid values are replaced instead of rejected: the ID
                    // becomes "0" and the priority "7". The report doesn't show them while VLAN is
                    // disabled.
                    if (!isValidId) ID = 0.ToString();
                    if (!isValidPriority) Priority = 7.ToString();
                }
            }
        }

        /// <summary>
        /// Loads the PTP properties.
        /// </summary>
        /// <param name="ptp">The ptp properties.</param>
        private void LoadPTP(ptp_timesource_t ptp)
        {
            // Copies every PTP field into the properties, including the ones SaveTimeSource later
            // overrides with fixed values.
            AnnounceReceiptTimeout = ptp.annoucedReceiptTimeout;
            DelayMechanism = ptp.delayMechanism;
            DomainNumber = ptp.domainNumber;
            GrandmasterPriority1 = ptp.grandmasterPriority1;
            GrandmasterPriority2 = ptp.grandmasterPriority2;
            NetworkProtocol = ptp.networkProtocol;
            OperationMode = ptp.operationMode;
            Profile = ptp.profile;
            VLAN = ptp.vlan;
            ID = ptp.vlanId;
            Priority = ptp.vlanPriority;
        }
        #endregion

        #region Local Time

        /// <summary>
        /// Reads the LTIM node into the properties. Any missing node or value along the way throws,
        /// and the catch only logs it, so properties assigned before the failure keep their new
        /// values and the rest keep their old ones.
        /// </summary>
        public void LoadLocalTimeSettings()
        {
            try
            {
                // These maps are rebuilt on every load; SaveLocalTimeSettings and LoadPDFSection
                // index them for manual dates.
                daysOfWeek = getEnumTypesOfTime("WeekdayKind");
                monthsOfYear = getEnumTypesOfTime("MonthKind");

                if (Parameters.ActiveConfiguration != null)
                {
                    // GetLDevice("BASE") returning null throws inside the try, and the error is
                    // logged.
                    var lLTimeConfig = Parameters.ActiveConfiguration.GetLDevice("BASE").LN.Where(o => o.lnClass == "LTIM").FirstOrDefault();
                    if (lLTimeConfig != null)
                    {
                        #region AutoTimeZone

                        var autoTimeZone = lLTimeConfig.DOI.Where(o => o.name == "AutoTmOfsTmm").FirstOrDefault();
                        if (autoTimeZone != null)
                        {
                            // bool.Parse accepts "true" or "false" in any letter case, and
                            // SaveLocalTimeSettings writes them in lower case.
                            AutoTimeZone = bool.Parse(autoTimeZone.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value);

                            ManualTimeZone = !AutoTimeZone;

                            var timeZone = lLTimeConfig.DOI.Where(o => o.name == "TmOfsTmm").FirstOrDefault().DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0];
                            // TmOfsTmm holds minutes and integer division converts it to hours:
                            // "-180" becomes -3. In auto mode the stored value is ignored and the
                            // fixed default is used.
                            ManualTimeZoneValue = AutoTimeZone ? (int)TimezoneDefaultValue.UTC_MINUS3 : Convert.ToInt32(timeZone.Value) / 60;
                        }
                        #endregion

                        #region AutoDst
                        // TmUseDT false means DST is disabled. True with both TmChgDayTm and
                        // TmChgStdTm present means manual, and true with either one missing means
                        // auto. A missing TmUseDT sets no mode flag.
                        var autoDst = lLTimeConfig.DOI.Where(o => o.name == "TmUseDT").FirstOrDefault();
                        if (autoDst != null)
                        {
                            if (bool.Parse(autoDst.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value))
                            {
                                var tDayManual = lLTimeConfig.DOI.Where(o => o.name == "TmChgDayTm").FirstOrDefault();
                                var tStdManual = lLTimeConfig.DOI.Where(o => o.name == "TmChgStdTm").FirstOrDefault();

                                // Manual and auto are told apart only by whether these two DOIs
                                // exist, so saving in auto mode reloads as auto only when they are
                                // no longer present.
                                if (tDayManual != null && tStdManual != null)
                                {
                                    ManualDst = true;

                                    var tDayManualnode = tDayManual.SDI.Where(o => o.name == "setCal").FirstOrDefault();
                                    var tStdManualnode = tStdManual.SDI.Where(o => o.name == "setCal").FirstOrDefault();

                                    // If either setCal node is missing, ManualDst is still true
                                    // but the date fields keep their previous values.
                                    if (tDayManualnode != null && tStdManualnode != null)
                                    {
                                        StartWeek = Convert.ToInt32(tDayManualnode.DAI.Where(o => o.name == "occ").FirstOrDefault().Val[0].Value);
                                        // The weekday and month are stored as enum text and turned
                                        // back into keys by reverse lookup. Text with no match
                                        // yields the default KeyValuePair, whose Key is 0.
                                        StartDayOfWeek = daysOfWeek.Where(o => o.Value == tDayManualnode.DAI.Where(t => t.name == "weekDay").FirstOrDefault().Val[0].Value).FirstOrDefault().Key;
                                        StartMonth = monthsOfYear.Where(o => o.Value == tDayManualnode.DAI.Where(t => t.name == "month").FirstOrDefault().Val[0].Value).FirstOrDefault().Key;
                                        StartHour = Convert.ToInt32(tDayManualnode.DAI.Where(o => o.name == "hr").FirstOrDefault().Val[0].Value);
                                        StartMinute = Convert.ToInt32(tDayManualnode.DAI.Where(o => o.name == "mn").FirstOrDefault().Val[0].Value);

                                        EndWeek = Convert.ToInt32(tStdManualnode.DAI.Where(o => o.name == "occ").FirstOrDefault().Val[0].Value);
                                        EndDayOfWeek = daysOfWeek.Where(o => o.Value == tStdManualnode.DAI.Where(t => t.name == "weekDay").FirstOrDefault().Val[0].Value).FirstOrDefault().Key;
                                        EndMonth = monthsOfYear.Where(o => o.Value == tStdManualnode.DAI.Where(t => t.name == "month").FirstOrDefault().Val[0].Value).FirstOrDefault().Key;
                                        EndHour = Convert.ToInt32(tStdManualnode.DAI.Where(o => o.name == "hr").FirstOrDefault().Val[0].Value);
                                        EndMinute = Convert.ToInt32(tStdManualnode.DAI.Where(o => o.name == "mn").FirstOrDefault().Val[0].Value);
                                    }
                                }
                                else
                                {
                                    // Auto mode still fills the date fields with defaults so the
                                    // editor has values to show.
                                    AutoDst = true;

                                    SetDefaultDaylightSavingTime();
                                }
                            }
                            else
                            {
                                DisableDst = true;

                                SetDefaultDaylightSavingTime();
                            }
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so callers can't tell a failed load from a successful
                // one.
                _logger.ErrorException("Error loading local time settings", ex);
            }
        }

        /// <summary>
        /// Fills the DST rule fields from the default time zone's rule for the current year, using
        /// fixed January and first-week values when no rule is available.
        /// </summary>
        private void SetDefaultDaylightSavingTime()
        {
            // Transition times are not copied: the start hour and minute are set to 00:00 instead.
            var dstDefault = Utility.GetDaylightSavingTime(DateTime.Now.Year, DEFAULT_DST_TIMEZONE);
            if (dstDefault != null)
            {
                StartHour = 0;
                StartMinute = 0;
                StartMonth = dstDefault.DaylightTransitionStart.Month;
                StartWeek = dstDefault.DaylightTransitionStart.Week;
                // DayOfWeek counts Sunday as 0, while the weekday table here starts at Monday as
                // 1; the value is shifted so Monday becomes 1 and Sunday becomes 7, matching the
                // Monday-first numbering of GetDaysOfWeek.
                StartDayOfWeek = ((int)dstDefault.DaylightTransitionStart.DayOfWeek + 6) % 7 + 1;

                // An end month earlier than the start month means the period crosses the new year,
                // for example a start in October and an end in April (4 < 10), so the end rule is
                // taken from next year.
                if (dstDefault.DaylightTransitionEnd.Month < dstDefault.DaylightTransitionStart.Month)
                {
                    // If next year has no rule, both dates fall back to the fixed defaults, and
                    // the start values computed above are overwritten.
                    dstDefault = Utility.GetDaylightSavingTime(DateTime.Now.Year + 1, DEFAULT_DST_TIMEZONE);
                    if (dstDefault != null)
                    {
                        EndHour = 0;
                        EndMinute = 0;
                        EndMonth = dstDefault.DaylightTransitionEnd.Month;
                        EndWeek = dstDefault.DaylightTransitionEnd.Week;
                        // The same Sunday-to-Monday-first shift as for the start, for example
                        // Saturday 6 becomes (6 + 6) % 7 + 1 = 6.
                        EndDayOfWeek = ((int)dstDefault.DaylightTransitionEnd.DayOfWeek + 6) % 7 + 1;
                    }
                    else
                    {
                        StartMonth = (int)MonthKind.January;
                        EndMonth = (int)MonthKind.January;
                        StartWeek = (int)WeekDayKind.First;
                        EndWeek = (int)WeekDayKind.First;
                        StartDayOfWeek = (int)WeekDayKind.Day_Of_Week;
                        EndDayOfWeek = (int)WeekDayKind.Day_Of_Week;
                    }
                }
                else
                {
                    // The end rule comes from the same year when the end month is not before the
                    // start month; EndHour and EndMinute are not reset on this path.
                    EndMonth = dstDefault.DaylightTransitionEnd.Month;
                    EndWeek = dstDefault.DaylightTransitionEnd.Week;
                    EndDayOfWeek = ((int)dstDefault.DaylightTransitionEnd.DayOfWeek + 6) % 7 + 1;
                }
            }
            else
            {
                // With no rule at all, start and end share the same fixed values, which
                // ValidateLocalTimeSettings would reject as identical dates.
                StartMonth = (int)MonthKind.January;
                EndMonth = (int)MonthKind.January;
                StartWeek = (int)WeekDayKind.First;
                EndWeek = (int)WeekDayKind.First;
                StartDayOfWeek = (int)WeekDayKind.Day_Of_Week;
                EndDayOfWeek = (int)WeekDayKind.Day_Of_Week;
            }
        }

        public void LoadDaylightTimeDatesFromDefault()
        {
            try
            {
                // Copies the whole LTIM DOI list and the LTIM LNodeType DO list from the default
                // configuration, so every LTIM setting is replaced, not just the daylight saving
                // dates. The lists are cloned, so later edits leave the default configuration as it
                // was.
                var baseDeviceDefaut = Parameters.DefaultConfiguration.GetLDevice("BASE");

                if (baseDeviceDefaut != null)
                {
                    // A default BASE device without an LTIM node makes FirstOrDefault return null,
                    // and the property access throws into the catch.
                    var ltimeDefault = baseDeviceDefaut.LN.Where(o => o.lnClass == "LTIM").FirstOrDefault().DOI;

                    Parameters.ActiveConfiguration.GetLDevice("BASE").LN.Where(o => o.lnClass == "LTIM").FirstOrDefault().DOI = Clone(ltimeDefault);
                }

                var tDataTypeDefault = Parameters.DefaultConfiguration.SCLObject.Configuration.DataTypeTemplates.LNodeType.Where(o => o.lnClass == "LTIM").FirstOrDefault();
                // This step runs even when the default BASE device was missing. If it fails after
                // the DOI copy, the DOIs are already replaced while the DO list is not.
                if (tDataTypeDefault != null)
                {
                    Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates.LNodeType.Where(o => o.lnClass == "LTIM").FirstOrDefault().DO = Clone(tDataTypeDefault.DO);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error Loading DaylightTimeManual", ex);
            }
        }

        /// <summary>
        /// A copy of SCL elements through their XML form, sharing no object with the original.
        /// </summary>
        private static T Clone<T>(T elements)
        {
            // T is the declared type, so a whole list or array is serialized in one pass.
            // XmlSerializer copies only public read/write members, and it can only build T if T is
            // XML-serializable.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, elements);
                using (StringReader reader = new StringReader(writer.ToString()))
                    return (T)serializer.Deserialize(reader);
            }
        }

        public void RemoveDaylightTimeManual()
        {
            // The active configuration is passed as the target of its own removal method.
            Parameters.ActiveConfiguration.RemoveDaylightTimeDates(Parameters.ActiveConfiguration);
        }

        /// <summary>
        /// Gets the enum types of time.
        /// </summary>
        /// <param name="idEnum">The identifier enum.</param>
        /// <returns>The dictionary time of enum types.</returns>
        private Dictionary<int, string> getEnumTypesOfTime(string idEnum)
        {
            // Returns an empty map when there is no default configuration; the key is the numeric
            // ord and the value is the enum text.
            var resultTime = new Dictionary<int, string>();

            if (Parameters.DefaultConfiguration != null)
            {
                var DataTypeTemplates = Parameters.DefaultConfiguration.SCLObject.Configuration.DataTypeTemplates;
                var enumType = DataTypeTemplates.EnumType.Where(o => o.id == idEnum).FirstOrDefault();

                // An enum type id missing from the templates leaves enumType null, and the foreach
                // throws.
                foreach (var item in enumType.EnumVal)
                {
                    // Dictionary.Add throws on a duplicate ord, and Convert.ToInt32 throws on
                    // non-numeric ord text.
                    resultTime.Add(Convert.ToInt32(item.ord), item.Value);
                }
            }

            return resultTime;
        }
        #endregion

        #region Reports

        /// <summary>
        /// Loads the PDF in the synchronization section for the configuration report.
        /// </summary>
        /// <returns>The synchronization data for the configuration report.</returns>
        public List<PDFSection> LoadPDFSection()
        {
            // Builds two sections, time source and local time. An exception stops the build, and
            // the list returned holds only the sections finished before it.
            var pdfSectionList = new List<PDFSection>();
            var pdfSection = new PDFSection();
            var textFields = new Dictionary<string, string>();
            var fields = new PDFFields();

            try
            {
                #region General Settings
                pdfSection.Subtitle = Properties.Resources.Time_Source;
                pdfSection.Fields = new List<PDFFields>();

                // Reloads from the stored configuration, so the report shows saved values and any
                // unsaved edits in the properties are overwritten.
                LoadTimeSource();
                switch (TimeSource)
                {
                    case (int)TimeSourceType.IRIGB:
                        textFields.Add(Properties.Resources.Time_Source, "IRIG-B");
                        break;
                    case (int)TimeSourceType.PTP:
                        textFields.Add(Properties.Resources.Time_Source, "PTP");
                        // These indexers throw KeyNotFoundException for codes missing from the
                        // tables, for example a stored profile 1.
                        textFields.Add(Properties.Resources.Profile, GetProfile()[Profile]);
                        textFields.Add(Properties.Resources.Domain_Number, DomainNumber.ToString());
                        textFields.Add(Properties.Resources.Network_Protocol, GetNetworkProtocol()[NetworkProtocol]);
                        textFields.Add(Properties.Resources.VLAN, VLAN ? Properties.Resources.Enabled : Properties.Resources.Disabled);
                        if (VLAN)
                        {
                            // Shows the ID in decimal followed by the form Utility.ConvertToHexa
                            // gives, for example "100 (...)".
                            textFields.Add(Properties.Resources.VLAN_ID, string.Format("{0} ({1})", ID, Utility.ConvertToHexa(ID)));
                            textFields.Add(Properties.Resources.VLAN_PRIORITY, Priority);
                        }
                        textFields.Add(Properties.Resources.Delay_Mechanism, GetDelayMechanism()[DelayMechanism]);
                        textFields.Add(Properties.Resources.Announce_Receipt_Timeout, AnnounceReceiptTimeout + "s");
                        break;
                    case (int)TimeSourceType.WITHOUT_SYNCH:
                        textFields.Add(Properties.Resources.Time_Source, Properties.Resources.Without_Synch);
                        break;
                }

                fields.TextFields = textFields;
                pdfSection.Fields.Add(fields);
                pdfSection.AddSpaceAfter = true;
                pdfSectionList.Add(pdfSection);
                #endregion

                #region Local Time Settings
                pdfSection = new PDFSection();
                pdfSection.Fields = new List<PDFFields>();

                fields = new PDFFields();
                textFields = new Dictionary<string, string>();
                pdfSection.Subtitle = Properties.Resources.Local_Time_Settings;

                LoadLocalTimeSettings();

                // In auto mode the UTC field shows the fixed default offset instead of
                // ManualTimeZoneValue.
                textFields.Add(Properties.Resources.Mode, AutoTimeZone ? Properties.Resources.Auto_IRIG_B_with_extensions_or_PTP : "Manual");
                textFields.Add("UTC", AutoTimeZone ? ((int)TimezoneDefaultValue.UTC_MINUS3).ToString() : ManualTimeZoneValue.ToString());
                fields.TextFields = textFields;
                fields.TitleFields = Properties.Resources.Timezone;
                pdfSection.Fields.Add(fields);

                fields = new PDFFields();
                textFields = new Dictionary<string, string>();

                if (ManualDst)
                {
                    textFields.Add(Properties.Resources.Mode, "Manual");
                    // D2 pads to two digits, so hour 7 and minute 5 print as "07:05". The enum
                    // text from the maps is used as a resource key to get the displayed day and
                    // month names.
                    textFields.Add(Properties.Resources.Start, string.Format("{0,0:D2}:{1,0:D2} - {2} {3} {4}", StartHour, StartMinute, GetWeeksOfMonth()[StartWeek], Properties.Resources.ResourceManager.GetString(daysOfWeek[StartDayOfWeek]), Properties.Resources.ResourceManager.GetString(monthsOfYear[StartMonth])));
                    textFields.Add(Properties.Resources.Ends, string.Format("{0,0:D2}:{1,0:D2} - {2} {3} {4}", EndHour, EndMinute, GetWeeksOfMonth()[EndWeek], Properties.Resources.ResourceManager.GetString(daysOfWeek[EndDayOfWeek]), Properties.Resources.ResourceManager.GetString(monthsOfYear[EndMonth])));
                }
                else
                {
                    textFields.Add(Properties.Resources.Mode, AutoDst ? Properties.Resources.Auto_IRIG_B_with_extensions_or_PTP : Properties.Resources.Disabled);
                }

                fields.TextFields = textFields;
                fields.TitleFields = Properties.Resources.Daylight_saving_time;
                pdfSection.Fields.Add(fields);
                pdfSectionList.Add(pdfSection);
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the partly built list is still returned.
                _logger.ErrorException("Error loading the synchronization section to the configuration report.", ex);
            }

            return pdfSectionList;
        }

        #endregion

        /// <summary>
        /// Saves the local time settings.
        /// </summary>
        public void SaveLocalTimeSettings()
        {
            // The weekday and month maps must already be filled by LoadLocalTimeSettings, or the
            // manual branch throws. The catch only logs it, leaves the earlier writes in place and
            // skips setting MustSave.
            try
            {
                var lLTimeConfig = Parameters.ActiveConfiguration.GetLDevice("BASE").LN.Where(o => o.lnClass == "LTIM").FirstOrDefault();
                if (lLTimeConfig != null)
                {
                    #region AutoTimezone

                    var autoTimeZone = lLTimeConfig.DOI.Where(o => o.name == "AutoTmOfsTmm").FirstOrDefault();
                    // Booleans are written in lower case, for example "true".
                    autoTimeZone.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = AutoTimeZone.ToString().ToLower();

                    if (AutoTimeZone)
                    {
                        // In auto mode the stored offset is reset to the fixed default in minutes.
                        lLTimeConfig.DOI.Where(o => o.name == "TmOfsTmm").FirstOrDefault().DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = ((int)TimezoneDefaultValue.UTC_MINUS3 * 60).ToString();
                    }
                    else if (ManualTimeZone)
                    {
                        // Hours are converted to minutes: -3 is stored as "-180". If neither time
                        // zone flag is set, TmOfsTmm is left unchanged.
                        var value = (ManualTimeZoneValue * 60).ToString();
                        lLTimeConfig.DOI.Where(o => o.name == "TmOfsTmm").FirstOrDefault().DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = value;
                    }
                    #endregion

                    var autoDst = lLTimeConfig.DOI.Where(o => o.name == "TmUseDT").FirstOrDefault();

                    if (ManualDst)
                    {
                        #region Manual
                        // Writes "true", because this branch runs only when ManualDst is set.
                        autoDst.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = ManualDst.ToString().ToLower();

                        // The manual branch expects both transition DOIs and their setCal nodes to
                        // exist; a missing one throws into the catch.
                        var tDayManual = lLTimeConfig.DOI.Where(o => o.name == "TmChgDayTm").FirstOrDefault();
                        var tDayManualnode = tDayManual.SDI.Where(o => o.name == "setCal").FirstOrDefault();
                        tDayManualnode.DAI.Where(o => o.name == "occ").FirstOrDefault().Val[0].Value = StartWeek.ToString();
                        // Keys are turned back into enum text. A key missing from the map, such as
                        // 0 from a failed reverse lookup, throws KeyNotFoundException.
                        tDayManualnode.DAI.Where(t => t.name == "weekDay").FirstOrDefault().Val[0].Value = daysOfWeek[StartDayOfWeek];
                        tDayManualnode.DAI.Where(t => t.name == "month").FirstOrDefault().Val[0].Value = monthsOfYear[StartMonth];
                        tDayManualnode.DAI.Where(o => o.name == "hr").FirstOrDefault().Val[0].Value = StartHour.ToString();
                        tDayManualnode.DAI.Where(o => o.name == "mn").FirstOrDefault().Val[0].Value = StartMinute.ToString();

                        var tStdManual = lLTimeConfig.DOI.Where(o => o.name == "TmChgStdTm").FirstOrDefault();
                        var tStdManualnode = tStdManual.SDI.Where(o => o.name == "setCal").FirstOrDefault();
                        tStdManualnode.DAI.Where(o => o.name == "occ").FirstOrDefault().Val[0].Value = EndWeek.ToString();
                        tStdManualnode.DAI.Where(t => t.name == "weekDay").FirstOrDefault().Val[0].Value = daysOfWeek[EndDayOfWeek];
                        tStdManualnode.DAI.Where(t => t.name == "month").FirstOrDefault().Val[0].Value = monthsOfYear[EndMonth];
                        tStdManualnode.DAI.Where(o => o.name == "hr").FirstOrDefault().Val[0].Value = EndHour.ToString();
                        tStdManualnode.DAI.Where(o => o.name == "mn").FirstOrDefault().Val[0].Value = EndMinute.ToString();
                        #endregion
                    }
                    else if (AutoDst)
                    {
                        #region Auto
                        // Writes "true" but leaves the transition DOIs in place, and
                        // LoadLocalTimeSettings reads their presence as manual mode.
                        autoDst.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = AutoDst.ToString().ToLower();
                        #endregion
                    }
                    else if (DisableDst)
                    {
                        #region Disable
                        // ManualDst is false whenever this branch is reached, so "false" is
                        // written.
                        autoDst.DAI.Where(o => o.name == "setVal").FirstOrDefault().Val[0].Value = ManualDst.ToString().ToLower();
                        #endregion
                    }
                }

                // Set only when no exception occurred above.
                Parameters.MustSave = true;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error saving local time settings", ex);
            }
        }

        /// <summary>
        /// Rejects a start and end that fall on the same week, weekday and month, whatever the hour
        /// and minute and whatever the DST mode.
        /// </summary>
        public void ValidateLocalTimeSettings()
        {
            // For example, the last Sunday of March at 01:00 and at 02:00 fails, because the hours
            // are not compared.
            if ((StartWeek == EndWeek) && (StartDayOfWeek == EndDayOfWeek) && (StartMonth == EndMonth))
                throw new Exception(Properties.Resources.The_start_and_end_dates_of_daylight_saving_time_must_be_different);
        }
    }
}
