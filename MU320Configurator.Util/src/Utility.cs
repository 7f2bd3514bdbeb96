/*
 * Static helpers for the configurator that build and unpack configuration archives, check MD5
 * digests, hash passwords, and decode the order-code ("cortec") string into board models and
 * binary I/O indices. LoadConfigurationToSend packs a CID, an ST logic file and an extref file
 * with an md5 manifest into cfg.tar. SaveReceivedConfiguration extracts a received cfg.tar and
 * copies each file out only after its manifest line checks out. The slot helpers all read
 * two-character board models at positions from Constants.Slots and share the HasBI/HasBO board
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Components.Base.Util;
using CryptAPI;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using Components.LanguageResources;
using Components.Logic;
using MU320Configurator.Util.Properties;
using NLog;

namespace MU320Configurator.Util
{
    /// <summary>
    /// Stateless apart from the shared logger, so every member can be called in any order from any
    /// caller.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Single logger shared by every method here; failures are logged and turned into false,
        /// null or empty results rather than rethrown.
        /// </summary>
        private static Logger logger = LogManager.GetLogger("MU320Configurator.Util.Utility");

        /// <summary>
        /// Accepts text only if "0x" followed by one to four hex digits appears in it; the pattern
        /// has no anchors, so "0x1A2B" and "id 0x1" both pass while "1A2B" fails.
        /// </summary>
        public static bool ValidateAppId(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            Regex r = new Regex(string.Format("{0}{1}", "0x", "([0-9a-fA-F]){1,4}"));

            return r.IsMatch(text);
        }

        /// <summary>
        /// Returns the first adjustment rule of the time zone whose start year is at or before the
        /// given year and whose end year is at or after it. For example, 2020 matches a rule
        /// spanning 2007–9999. Returns null when no rule covers the year or the zone id cannot be
        /// found; the lookup error is logged.
        /// </summary>
        public static TimeZoneInfo.AdjustmentRule GetDaylightSavingTime(int year, string timeZone)
        {
            try
            {
                var timeZ = TimeZoneInfo.FindSystemTimeZoneById(timeZone);

                if (timeZ != null)
                {
                    TimeZoneInfo.AdjustmentRule[] rules = timeZ.GetAdjustmentRules();
                    foreach (TimeZoneInfo.AdjustmentRule rule in rules)
                    {
                        if (rule.DateStart.Year <= year && rule.DateEnd.Year >= year)
                            return rule;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Error geting Daylight Saving Time year: {0} timezone: {1}", year.ToString(), timeZone), ex);
            }

            return null;
        }

        /// <summary>
        /// Produces a salted SHA-512 crypt string through CryptAPI with a fresh random salt on each
        /// call, so the same password hashes differently each time.
        /// </summary>
        public static string Crypt(string password)
        {
            SaltRandomGenerator saltedRandomGenerator = new SaltRandomGenerator();
            CryptServiceProvider cryptAPI = new CryptServiceProvider();

            string salt = saltedRandomGenerator.CreateRandomString(8, 8);
            // An eight-character random string loses its first character, leaving a
            // seven-character salt.
            salt = salt.Remove(0, 1);
            HashAlgorithm hashAlgorithm = cryptAPI.GetCryptServiceProvider(Algorithm.SHA512);

            string hashPassword = hashAlgorithm.Encrypt(password, salt);
            // Each "$" in the result is prefixed with a backslash, so the returned text is not the
            // raw crypt string.
            return hashPassword.Replace("$", @"\$");
        }
        /// <summary>
        /// Derives a value from the seed: the MD5 of the seed plus a fixed suffix and a trailing
        /// newline, written as lowercase hex and cut to the seed's length. An 8-character seed
        /// yields the first 8 hex digits. A seed longer than 32 characters makes Substring throw.
        /// </summary>
        public static string PasswordTransformation(string seed)
        {
            var md = System.Security.Cryptography.MD5.Create();

            var md5data = md.ComputeHash(Encoding.UTF8.GetBytes(string.Format("{0}{1}\n", seed, "<SEED_SUFFIX>")));

            string hash = BitConverter.ToString(md5data).Replace("-", string.Empty);

            return hash.ToLower().Substring(0, seed.Length);
        }

        /// <summary>
        /// Hashes the file and compares the digest with the first whitespace-separated token of
        /// md5. This lets a manifest line such as "hash  cfg.cid" be passed as is. The comparison
        /// is exact, so both sides must use the same letter case. Any exception, such as a missing
        /// file, gives false.
        /// </summary>
        public static bool CheckMd5Hash(string sourceFile, string md5)
        {
            try
            {
                string hash = Components.Base.Util.Utility.GetMd5Hash(sourceFile, false);
                string md5Content = md5.Split()[0];
                return md5Content == hash;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes every file under sourceDirectory, recursively, into a new tar at
        /// outputTarFilename, optionally gzip-compressed. Any exception gives false.
        /// </summary>
        public static bool CreateTar(string outputTarFilename, string sourceDirectory, bool gzip = false)
        {
            try
            {
                TarArchive tarArchive;
                FileStream outStream = new FileStream(outputTarFilename, FileMode.Create, FileAccess.Write, FileShare.None);

                if (gzip)
                {
                    // With gzip the tar is written through the compressor, so the file on disk is
                    // a .tar.gz stream.
                    Stream gzoStream = new GZipOutputStream(outStream);
                    tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);
                }
                else
                    tarArchive = TarArchive.CreateOutputTarArchive(outStream);
                
                AddDirectoryFilesToTar(tarArchive, sourceDirectory, true);

                tarArchive.Close();
                outStream.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the files of one directory, then recurses into its subdirectories. Entry names come
        /// from the file paths as passed in, so a relative sourceDirectory such as "cfg" gives
        /// entries under cfg/.
        /// </summary>
        private static void AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recursive)
        {
            var filenames = Directory.GetFiles(sourceDirectory);
            foreach (var filename in filenames)
            {
                TarEntry tarEntry = TarEntry.CreateEntryFromFile(filename);
                tarArchive.WriteEntry(tarEntry, true);
            }

            if (recursive)
            {
                var directories = Directory.GetDirectories(sourceDirectory);
                foreach (var directory in directories)
                    AddDirectoryFilesToTar(tarArchive, directory, recursive);
            }
        }

        /// <summary>
        /// Unpacks a tar into destDir, or into the working directory when destDir is empty. It
        /// returns false on any exception, and also as soon as an entry would land outside the
        /// destination. Files written before that point stay on disk.
        /// </summary>
        public static bool ExtractTar(string tarFile, string destDir)
        {
            try
            {
                Stream inStream = File.OpenRead(tarFile);
                TarInputStream tarInput = new TarInputStream(inStream);

                string destRoot = Path.GetFullPath(string.IsNullOrEmpty(destDir) ? "." : destDir);
                // The prefix ends in a separator so that a sibling such as C:\out2 does not pass a
                // prefix check meant for C:\out.
                string destPrefix = destRoot.EndsWith(Path.DirectorySeparatorChar.ToString())
                    ? destRoot
                    : destRoot + Path.DirectorySeparatorChar;

                TarEntry tarEntry;
                while ((tarEntry = tarInput.GetNextEntry()) != null)
                {
                    // Tar names use '/'; they are converted to the local separator before the
                    // rooted-path test.
                    string name = tarEntry.Name.Replace('/', Path.DirectorySeparatorChar);
                    // Rooted names are made relative by dropping their root, e.g. "\etc\x" becomes
                    // "etc\x", so Path.Combine cannot discard destRoot.
                    if (Path.IsPathRooted(name))
                        name = name.Substring(Path.GetPathRoot(name).Length);

                    // GetFullPath resolves ".." segments, so the bounds test below sees the real
                    // target: "..\x" resolves above destRoot and is rejected.
                    string destPath = Path.GetFullPath(Path.Combine(destRoot, name));
                    if (!destPath.StartsWith(destPrefix, StringComparison.OrdinalIgnoreCase) &&
                        !string.Equals(destPath, destRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        tarInput.Close();
                        inStream.Close();
                        return false;
                    }

                    if (tarEntry.IsDirectory)
                    {
                        Directory.CreateDirectory(destPath);
                        continue;
                    }

                    // Parent folders are created on demand because file entries may come before,
                    // or without, their directory entries.
                    string parentDir = Path.GetDirectoryName(destPath);
                    if (!string.IsNullOrEmpty(parentDir) && !Directory.Exists(parentDir))
                        Directory.CreateDirectory(parentDir);

                    using (FileStream outStream = new FileStream(destPath, FileMode.Create, FileAccess.Write))
                    {
                        tarInput.CopyEntryContents(outStream);
                    }
                }

                tarInput.Close();
                inStream.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decompresses a single gzip file into outputFilepath, creating or truncating it. The
        /// output is opened before the input, so a missing input can leave an empty output file.
        /// Returns false on any exception.
        /// </summary>
        public static bool DecompressGZip(string gzipFilepath, string outputFilepath)
        {
            try
            {
                using (Stream outputStream = File.Open(outputFilepath, FileMode.Create, FileAccess.ReadWrite))
                using (Stream fileStream = File.OpenRead(gzipFilepath))
                using (GZipStream deflateStream = new GZipStream(fileStream, CompressionMode.Decompress))
                {
                    deflateStream.CopyTo(outputStream);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Formats the entry assembly's version. The new format gives Major.Minor.Build, e.g. 1.2.3
        /// as "1.2.3". The old format zero-pads each part to two digits with "A" after the major,
        /// e.g. "01A02.03". Any exception is logged and an empty string is returned.
        /// </summary>
        public static string GetSoftwareVersion(bool isNewFormat = true)
        {
            string versionString = string.Empty;
            try
            {
                Version version = Assembly.GetEntryAssembly().GetName().Version;

                if (isNewFormat)
                    versionString = string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                else
                    versionString = string.Format("{0,0:D2}A{1,0:D2}.{2,0:D2}", version.Major, version.Minor, version.Build);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error getting assembly version", ex);
            }

            return versionString;
        }

        /// <summary>
        /// Installs a configuration received as Constants.TEMP_PATH/cfg.tar into the three
        /// destination paths. It returns true only when extraction and the required MD5 checks
        /// succeed.
        /// </summary>
        public static bool SaveReceivedConfiguration(string destCidFile, string destLogicFile, string destExtRefFile)
        {
            // A timestamped folder name keeps each extraction apart from earlier ones, down to the
            // second.
            string tempFolder = Path.Combine(Constants.TEMP_PATH, "tmp" + DateTime.Now.ToString("_ddMMyyyy_HHmmss"));
                        
            string cfgDir = Path.Combine(tempFolder, "cfg");
            string cidFile = Path.Combine(cfgDir, "cfg.cid");
            string logicFile = Path.Combine(cfgDir, "logic.st");
            string extRefFile = Path.Combine(cfgDir, "references.extref");
            string md5File = Path.Combine(cfgDir, "md5");

            try
            {
                // Existing destination files are removed first, so a failed check leaves them
                // absent rather than stale.
                if (File.Exists(destCidFile))
                    File.Delete(destCidFile);

                if (File.Exists(destLogicFile))
                    File.Delete(destLogicFile);

                if (File.Exists(destExtRefFile))
                    File.Delete(destExtRefFile);

                Directory.CreateDirectory(tempFolder);

                if (ExtractTar(Path.Combine(Constants.TEMP_PATH, "cfg.tar"), tempFolder))
                {
                    // The manifest is expected in the archive's cfg folder, one "hash  name" line
                    // per file, as written by LoadConfigurationToSend.
                    string md5File2Read = File.ReadAllText(md5File);
                    md5File2Read = md5File2Read.Trim();
                    string[] md5 = md5File2Read.Split('\n');

                    // The first manifest line is taken to be the CID entry; the CID must match
                    // before anything is copied.
                    bool copyFile = CheckMd5Hash(cidFile, md5[0]);

                    if (copyFile)
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(destCidFile)))
                            Directory.CreateDirectory(Path.GetDirectoryName(destCidFile));

                        File.Copy(cidFile, destCidFile, true);

                        // A one-line manifest installs only the CID and still counts as success.
                        // Otherwise the .st file must match, and the .extref file is copied only
                        // after the .st check passes.
                        if (md5.Length > 1)
                        {
                            copyFile = CopyFile(md5, ".st", logicFile, destLogicFile);
                            if (copyFile)
                                CopyFile(md5, ".extref", extRefFile, destExtRefFile);
                        }

                    }

                    if (!copyFile)
                    {
                        logger.Error("MD5 hash of configuration file doesn't match");
                        return false;
                    }
                }
                else
                {
                    logger.Error("Error extracting tar file");
                    return false;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error saving config from download", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds cfg.tar in the current working directory from the three given files and returns
        /// its relative name, or an empty string on failure. All paths are relative, so the outcome
        /// depends on the process's working directory.
        /// </summary>
        public static string LoadConfigurationToSend(string fileName, string stFileName, string extRefFileName)
        {
            string cidFile = "cfg.cid";
            string logicFile = "logic.st";
            string referencesFile = "references.extref";

            string tarFile = "cfg.tar";
            string cfgDir = "cfg";

            try
            {
                // A leftover cfg folder is cleared so that no stale files enter the archive.
                if (Directory.Exists(cfgDir))
                    Directory.Delete(cfgDir, true);

                Directory.CreateDirectory(cfgDir);
                File.Copy(fileName, Path.Combine(cfgDir, cidFile), true);
                File.Copy(stFileName, Path.Combine(cfgDir, logicFile), true);
                File.Copy(extRefFileName, Path.Combine(cfgDir, referencesFile), true);

                var cidHash = Components.Base.Util.Utility.GetMd5Hash(Path.Combine(cfgDir, cidFile), false);
                var stHash = Components.Base.Util.Utility.GetMd5Hash(Path.Combine(cfgDir, logicFile), false);
                var extHash = Components.Base.Util.Utility.GetMd5Hash(Path.Combine(cfgDir, referencesFile), false);
                
                // Lines use "hash  name" with two spaces and no trailing newline; CheckMd5Hash
                // reads the first token and CopyFile matches by the line ending.
                string content = string.Format("{0}  {1}\n{2}  {3}\n{4}  {5}", cidHash, cidFile, stHash, logicFile, extHash, referencesFile);

                File.WriteAllText(Path.Combine(cfgDir, "md5"), content);

                // The tar is built from the relative "cfg" folder, so entries are named cfg/...,
                // which is the layout SaveReceivedConfiguration expects after extraction.
                bool okTar = CreateTar(tarFile, cfgDir);

                // The staging folder is deleted whether or not the tar succeeded.
                Directory.Delete(cfgDir, true);
                
                if (!okTar)
                    return string.Empty;
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error generating tar file", ex);
                return string.Empty;
            }

            return tarFile;
        }

        /// <summary>
        /// Returns the iedName attribute of the first ConnectedAP element in the SCL file. It
        /// returns an empty string when the file does not load or has no such element. A
        /// ConnectedAP without iedName makes the attribute access throw.
        /// </summary>
        public static string GetIEDName(string fileName)
        {
            var iedName = "";        
            var parser = new SCLManager();
            XmlDocument xml = parser.Load(fileName);
            if (xml != null)
            {
                var nodes = xml.SelectNodes("//scl:ConnectedAP", parser.XMLManager);
                if (nodes.Count > 0)
                {
                    iedName = nodes[0].Attributes["iedName"].Value;
                }
            }
            return iedName;
        }

        /// <summary>
        /// True when the active address is not among the dictionary's values; keys are ignored.
        /// </summary>
        public static bool ChangedIpAddress(string activeConfigIPAddress, Dictionary<string, string> ipList)
        {
            return !ipList.ContainsValue(activeConfigIPAddress);
        }

        public static string GetVlanIDTooltip()
        {
            // Fixed text "0 - 4095", the VLAN ID range.
            return string.Format("{0} - {1}", 0, 4095);
        }

        /// <summary>
        /// Parses the text as a base-10 integer first, so "255" gives "0xFF"; non-numeric text
        /// throws.
        /// </summary>
        public static string ConvertToHexa(string value)
        {
            return ConvertToHexa(Convert.ToInt32(value));
        }

        public static string ConvertToHexa(int value)
        {
            // Uppercase hex with no padding: 10 gives "0xA".
            return string.Format("{0}{1:X}", "0x", value);
        }

        /// <summary>
        /// The equipment type is the first five characters of the cortec.
        /// </summary>
        public static string GetEquipmentTypeFromCortec(string cortec)
        {
            return cortec.Substring(0, 5);
        }

        /// <summary>
        /// The cortec must have at least nine characters or the substrings throw. The returned map
        /// is the same fixed set of three entries, keyed 6, 6.1 and 6.2, for any cortec.
        /// </summary>
        public static Dictionary<decimal, string> GetConfigVersionFromCortec(string cortec)
        {
            string fw = cortec.Substring(cortec.Length - 3, 2);
            string st = cortec.Substring(cortec.Length - 4, 1);
            string mf = cortec.Substring(7, 1);
            string pc = cortec.Substring(8, 1);

            var cfgVersions = new Dictionary<decimal, string>();
            string firmwareRevision = "FW";
            cfgVersions.Add(6, string.Format("{0:0.0} - {1} 04A00.X", 6m, firmwareRevision));
            cfgVersions.Add(6.1m, string.Format("{0:0.0} - {1} 04A01.X, 04A02.X", 6.1m, firmwareRevision));
            cfgVersions.Add(6.2m, string.Format("{0:0.0} - {1} 04A03 {2}", 6.2m, firmwareRevision, Resources.Or_higher_Check_compatibility_on_FW_release_notes));
            
            return cfgVersions;
        }

        /// <summary>
        /// Reads configVersion from the first IED element. It parses with the invariant culture, so
        /// "6.2" gives 6.2 whatever the machine's locale. It returns zero when the file does not
        /// load, the IED is missing, or the attribute is empty.
        /// </summary>
        public static decimal GetConfigVersionFromFile(string fileName)
        {
            var parser = new SCLManager();
            XmlDocument xml = parser.Load(fileName);
            if (xml != null)
            {
                var node = xml.SelectSingleNode("//scl:IED", parser.XMLManager);

                return node != null && !string.IsNullOrEmpty(node.Attributes["configVersion"].Value)
                    ? decimal.Parse(node.Attributes["configVersion"].Value, NumberStyles.AllowDecimalPoint,
                        CultureInfo.InvariantCulture)
                    : decimal.Zero;
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Version 6.2 and above allow 32 characters; anything lower, including 0 from an
        /// unreadable file, allows 12.
        /// </summary>
        public static int GetUserLabelMaxLength(decimal cfgVersion)
        {
            if (cfgVersion >= 6.2m) return 32;

            return 12;
        }

        /// <summary>
        /// The board model is the two cortec characters starting at the slot's position.
        /// </summary>
        public static string GetBoardModel(int slotPosition, string cortec)
        {
            return cortec.Substring(slotPosition, 2);
        }
        

        /// <summary>
        /// Lists the consecutive binary point indices of one slot. The count comes from the slot's
        /// board model in the given table, and the first index from Constants.InitialIndexBySlot.
        /// For example, a count of 8 with start 16 gives 16..23. Returns null when the board is not
        /// in the table or the slot has no start index. A slot missing from Constants.Slots throws.
        /// </summary>
        public static int[] GetBinary(Dictionary<string, int> binary, string slot, string cortec)
        {            
            int slotPosition = Constants.Slots[slot];
            string boardModel = GetBoardModel(slotPosition, cortec);

            if (!binary.ContainsKey(boardModel) || !Constants.InitialIndexBySlot.Keys.Contains(slot))
                return null;

            int[] result = new int[binary[boardModel]];
            
            int index = Constants.InitialIndexBySlot[slot];
            
            for (int j = 0; j < result.Length; j++)
            {
                result[j] = index;
                index++;
            }

            return result;
        }

        public static int[] GetOutputs(string slot, string cortec)
        {
            return GetBinary(Constants.BinaryOutputs, slot, cortec);
        }
        
        public static int[] GetInputs(string slot, string cortec)
        {
            return GetBinary(Constants.BinaryInputs, slot, cortec);
        }

        /// <summary>
        /// Concatenates the input indices of every slot whose board HasBI accepts, in slot order C
        /// to H. AddRange throws if GetInputs returns null for such a slot, so every board HasBI
        /// accepts needs an entry in Constants.BinaryInputs.
        /// </summary>
        public static List<int> GetAllInputs(string cortec)
        {
            List<int> allInputs = new List<int>();

            var slots = GetBinarySlots(cortec, HasBI);

            int slotsCount = slots.Count;
            for (int i = 0; i < slotsCount; i++)
            {
                string s = slots[i];
                int[] inputs = GetInputs(s, cortec);
                allInputs.AddRange(inputs);
            }
            return allInputs;
        }

        /// <summary>
        /// Checks slots C through H in that fixed order, so the result keeps that order; hasBiBo
        /// receives board models, not slot letters.
        /// </summary>
        public static List<string> GetBinarySlots(string cortec, Func<string, bool> hasBiBo)
        {
            List<string> slots = new List<string>();
            
            string cBoardModel = GetBoardModel(Constants.Slots["C"], cortec);
            string dBoardModel = GetBoardModel(Constants.Slots["D"], cortec);
            string eBoardModel = GetBoardModel(Constants.Slots["E"], cortec);
            string fBoardModel = GetBoardModel(Constants.Slots["F"], cortec);
            string gBoardModel = GetBoardModel(Constants.Slots["G"], cortec);
            string hBoardModel = GetBoardModel(Constants.Slots["H"], cortec);

            if (hasBiBo(cBoardModel))
                slots.Add("C");

            if (hasBiBo(dBoardModel))
                slots.Add("D");

            if (hasBiBo(eBoardModel))
                slots.Add("E");

            if (hasBiBo(fBoardModel))
                slots.Add("F");

            if (hasBiBo(gBoardModel))
                slots.Add("G");

            if (hasBiBo(hBoardModel))
                slots.Add("H");

            return slots;
        }

        /// <summary>
        /// True when any board in slots C to H passes HasBO (outputs) or HasBI (inputs).
        /// </summary>
        public static bool HasDigital(string cortec, bool isOutput = true)
        {
            string cBoardModel = GetBoardModel(Constants.Slots["C"], cortec);
            string dBoardModel = GetBoardModel(Constants.Slots["D"], cortec);
            string eBoardModel = GetBoardModel(Constants.Slots["E"], cortec);
            string fBoardModel = GetBoardModel(Constants.Slots["F"], cortec);
            string gBoardModel = GetBoardModel(Constants.Slots["G"], cortec);
            string hBoardModel = GetBoardModel(Constants.Slots["H"], cortec);

            return isOutput ? HasBO(cBoardModel) || HasBO(dBoardModel) || HasBO(eBoardModel) || HasBO(fBoardModel) || HasBO(gBoardModel) || HasBO(hBoardModel) : HasBI(cBoardModel) || HasBI(dBoardModel) || HasBI(eBoardModel) || HasBI(fBoardModel) || HasBI(gBoardModel) || HasBI(hBoardModel);
        }

        /// <summary>
        /// Despite the parameter name, this takes a board model; B4, B5 and B6 carry outputs.
        /// </summary>
        public static bool HasBO(string slot)
        {
            return slot == "B4" || slot == "B5" || slot == "B6";
        }

        /// <summary>
        /// B3 carries inputs only, while B4 to B6 carry both inputs and outputs.
        /// </summary>
        public static bool HasBI(string slot)
        {
            return slot == "B3" || slot == "B4" || slot == "B5" || slot == "B6";
        }
        
        /// <summary>
        /// Only slots G and H are checked for analog boards.
        /// </summary>
        public static bool HasAnalogSlot(string cortec)
        {
            return HasAnalog("G", cortec) || HasAnalog("H", cortec);
        }

        public static bool HasAnalog(string slot, string cortec)
        {
            int slotPosition = Constants.Slots[slot];
            string boardModel = GetBoardModel(slotPosition, cortec);
            return boardModel == "P1" || boardModel == "P5" || boardModel == "ME";
        }

        /// <summary>
        /// Returns true when the address is outside the recommended multicast block, that is, when
        /// it does not start 01-0C-CD-01 for GOOSE or 01-0C-CD-04 for SMV followed by the allowed
        /// tail. For example, "01-0C-CD-01-00-1A" with isGoose gives false, and "01-0C-CD-04-00-1A"
        /// with isGoose gives true.
        /// </summary>
        public static bool IsMACOutRecommendedRange(string macAddress, bool isGoose = true)
        {
            //G.E.: "01-0C-CD-01-00-XX"
            //      "01-0C-CD-04-00-XX" -SMV
            string gseAndSmvRegex = "(0([0-1]|))(-|)([a-fA-F0-9]|){2}$";

            Regex regex = new Regex(string.Format("^01-0(c|C)-(c|C)(d|D)-{0}-{1}", isGoose ? "01" : "04", gseAndSmvRegex));

            return !regex.IsMatch(macAddress);
        }

        /// <summary>
        /// Converts hex, with or without a "0x" prefix, to a binary string padded to at least 16
        /// digits. For example, "0x1F" gives "0000000000011111". Longer values are not cut:
        /// "0x1FFFF" gives 17 digits. Invalid or null input falls back to empty, which is then
        /// padded to sixteen zeros.
        /// </summary>
        public static string HexToBinary(string hexValue)
        {
            string binary;
            try
            {
                if (hexValue.StartsWith("0x"))
                    hexValue = hexValue.Substring("0x".Length);

                binary = Convert.ToString(Convert.ToInt32(hexValue, 16), 2);
            }
            catch
            {
                binary = string.Empty;
            }

            if (binary.Length < 16)
            {
                int aux = 16 - binary.Length;
                for (int i = 0; i < aux; i++)
                    binary = string.Concat("0", binary);
            }

            return binary;
        }

        /// <summary>
        /// Each space-separated hex group becomes one character, e.g. "0048 0069" gives "Hi".
        /// Values above 0xFFFF or extra spaces make the conversion throw.
        /// </summary>
        public static string UnicodeHexToString(string hexString)
        {
            return new string(hexString.Split(' ').Select(hex => Convert.ToChar(Convert.ToInt32(hex, 16))).ToArray());
        }

        /// <summary>
        /// MU01 is described from slot G and MU02 from slot H, with the board added only when that
        /// slot holds an analog board. Any other instance name gives an empty string.
        /// </summary>
        public static string GetSlotDescription(string inst, string cortec)
        {
            string name = string.Empty;
            switch (inst)
            {
                case "MU01":
                    if (HasAnalog("G", cortec))
                        name = string.Format("{0} ({1})", inst, GetSlotBoardModel("G", Constants.Slots["G"], cortec));
                    else
                        name = inst;
                    break;
                case "MU02":

                    if (HasAnalog("H", cortec))
                        name = string.Format("{0} ({1})", inst, GetSlotBoardModel("H", Constants.Slots["H"], cortec));
                    else
                        name = inst;
                    break;
                default:
                    break;
            }

            return name;
        }

        public static string GetSlotBoardModel(string slot, int slotPosition, string cortec)
        {
            return string.Format("{0} {1} - {2} {3}", Resources.Slot, slot, Components.LanguageResources.Properties.Resources.Board, GetBoardModel(slotPosition, cortec));
        }

        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; Resources.Slot, giving "Slot". A
        /// body that is not a member access throws NullReferenceException.
        /// </summary>
        public static string GetResourceName<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            return ((property.Body as System.Linq.Expressions.MemberExpression).Member.Name);
        }

        /// <summary>
        /// Each value must contain a '-'. The text before the first '-' becomes the instance name
        /// and the text between the first and second '-' becomes the description; anything after a
        /// second '-' is dropped. With no '-', parts[1] throws.
        /// </summary>
        public static Dictionary<string, string> LoadDigitalInputs(Dictionary<string, string> inputsDescription)
        {
            Dictionary<string, string> inputs = new Dictionary<string, string>();

            foreach (var option in inputsDescription)
            {
                var parts = option.Value.Split('-');
                var instName = parts[0].Trim();
                var descName = parts[1].Trim();

                string label = string.Empty;
                // A blank description, as in "DI1 -", is replaced by the localized binary-input
                // label plus a translation looked up by instance name; a missing resource yields
                // null, which formats as empty. Duplicate keys in the source cannot occur, as it
                // is a dictionary.
                if (descName != "")
                {
                    label = string.Format("{0} - {1}", instName, descName);
                }
                else
                {
                    var resxTranslation = Components.Logic.Properties.Resources.ResourceManager.GetString(instName);
                    label = string.Format("{0} - {1} {2}", instName, Components.LanguageResources.Properties.Resources.Binary_Input, resxTranslation);

                }
                inputs.Add(option.Key, label);
            }

            return inputs;
        }
        
        /// <summary>
        /// Finds the first manifest line ending with the extension, checks the extracted file
        /// against it, and copies the file over the destination only on a match. A missing line
        /// counts as a failure.
        /// </summary>
        private static bool CopyFile(string[] lines, string extension, string sourceFile, string destFile)
        {
            string md5Line = lines.FirstOrDefault(o => o.EndsWith(extension));

            bool ok = false;

            if (md5Line != null)
            {
                ok = CheckMd5Hash(sourceFile, md5Line);

                if (ok)
                    File.Copy(sourceFile, destFile, true);
            }

            return ok;
        }
    }
}
