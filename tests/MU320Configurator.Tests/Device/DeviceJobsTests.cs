/*
 * Runs device jobs over an SSH session opened by the inherited Connect, and checks both their
 * results and what they leave on disk or in shared static objects. The tests share state:
 * Parameters holds the connection, the driver and the active configuration, and BinaryStatus keeps
 * the slots last read until Dispose clears them. A job that changes the device is undone in a
 * finally block, where temporary backups and log copies are also deleted. Tests under the
 * TempFolder collection do not run in parallel with one another, so this shared state is never
 * touched by two of them at once.
 */
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.Linq;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.ViewModel;
using Constants = MU320Configurator.Util.Constants;
using Xunit;

namespace MU320Configurator.Tests.Device
{
    /// <summary>
    /// The device jobs whose view models can't run here (a WPF MessageBox or DispatcherTimer is
    /// on their path), through the model calls those view models make, against the device
    /// stand-in: receive (3), send (12), binary monitoring (37), firmware (42) and licence (43)
    /// update. What a job changes on the stand-in (the stored configuration's owner text) is put
    /// back.
    /// </summary>
    [Collection("TempFolder")]
    public class DeviceJobsTests : DeviceSession
    {
        /// <summary>
        /// This is the serial number the device reports. The received identification must show it,
        /// and the licence file is built with it.
        /// </summary>
        private const string Serial = "MU2024000117";

        public override void Dispose()
        {
            // The base disposal runs first. The clearing read after it is given a null connection
            // and an empty command.
            base.Dispose();
            // A read without a connection clears the slots read, as a disconnect does, so no
            // other test starts from them.
            BinaryStatus.ReadIOStatus(IOType.BinaryInput, NewConfigurationFixture.PartNumber, null, "binaryInputs", string.Empty);
        }

        private static List<LogObject> ReadLog()
        {
            List<LogObject> records = new List<LogObject>();
            // Records are filled through the ref argument, and the whole list is returned for the
            // callers to search.
            Assert.Equal(MUResult.Success, Log.ReadLogRecords(Parameters.CommunicationConnection, ref records));
            return records;
        }

        #region Configuration

        [Fact]
        public void ReceiveConfiguration_WritesTheTempFilesThatOpenConfigLoads()
        {
            Assert.Equal(MUResult.OK, Connect("CFG", "cfgpass"));
            // Deleting the .st first means the Exists check below can only pass if this receive
            // wrote the file, not an earlier test.
            File.Delete(Path.Combine(Constants.TEMP_PATH, "configuration.st"));

            Assert.Equal(MUResult.MUX0000MU320_SUCCESS, ReceiveAndOpen());

            Assert.True(File.Exists(Path.Combine(Constants.TEMP_PATH, "configuration.st")));
            Assert.True(File.Exists(Path.Combine(Constants.TEMP_PATH, "configuration.extref")));
            Assert.Equal(NewConfigurationFixture.PartNumber, Parameters.SelectedPartNumber);
            Assert.Equal(6.2m, Parameters.ActiveConfiguration.ConfigVersion);
            Assert.True(Parameters.MustSave);
            Identification identification = new Identification();
            Assert.Equal(Serial, identification.SerialNumber);
            Assert.Equal(EquipmentInfo.HwRev, identification.HardwareVersion);
        }

        [Fact]
        public void SendConfiguration_ThenReceiveConfiguration_FindsTheChange()
        {
            Assert.Equal(MUResult.OK, Connect("CFG", "cfgpass"));
            Assert.Equal(MUResult.OK, ReceiveAndOpen());
            Identification identification = new Identification();
            string owner = identification.Owner;
            // Adding the time of day makes the owner text differ from run to run, so reading it
            // back after a send shows that the send reached the device.
            string changed = "Device test " + DateTime.Now.ToString("HHmmss");
            try
            {
                identification.Owner = changed;
                // Save puts the new owner into the active configuration, which SendConfiguration
                // then uploads through the active driver.
                identification.Save();

                Assert.Equal(MUResult.OK, ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, Parameters.ActiveDriver));

                Assert.Equal(MUResult.OK, ReceiveAndOpen());
                Assert.Equal(changed, new Identification().Owner);
            }
            finally
            {
                // The identification is read again so the restore also works when a later step
                // failed. The old owner is sent back only when the changed text is what is
                // currently loaded.
                identification = new Identification();
                if (identification.Owner == changed)
                {
                    identification.Owner = owner;
                    identification.Save();
                    ConfigurationTransfer.SendConfiguration(Parameters.CommunicationConnection, Parameters.ActiveDriver);
                }
            }
        }

        #endregion

        #region Monitoring

        /// <summary>
        /// The reads of BinaryMonitoringViewModel.UpdateValues (its window refreshes them with a
        /// WPF DispatcherTimer): behaviour, binary inputs and outputs placed in their slots and
        /// GOOSE inputs.
        /// </summary>
        [Fact]
        public void BinaryMonitoringReads_GiveTheBehaviourTheSlotsAndTheGooseInputs()
        {
            Assert.Equal(MUResult.OK, Connect("MON", "monpass"));

            // Each read fills a static object (GeneralStatus, BI, BO or GooseInputs) that the
            // asserts below inspect. Each command redirects muget's output into the file named in
            // the argument before it.
            Assert.Equal(MUResult.Success, BinaryGeneralStatus.ReadGeneralStatus(Parameters.CommunicationConnection));
            Assert.Equal(MUResult.Success, BinaryStatus.ReadIOStatus(IOType.BinaryInput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "binaryInputs", "sudo muget binaryInputs > binaryInputs"));
            Assert.Equal(MUResult.Success, BinaryStatus.ReadIOStatus(IOType.BinaryOutput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "binaryOutputs", "sudo muget binaryOutputs > binaryOutputs"));
            Assert.Equal(MUResult.Success, BinaryStatus.ReadIOStatus(IOType.Gooseinput, EquipmentInfo.Cortec, Parameters.CommunicationConnection, "gooseInputs", "sudo muget gooseInputs > gooseInputs"));

            // The stored configuration's logical devices are on (1), without simulation.
            Assert.Equal(1, BinaryGeneralStatus.GeneralStatus.LD_BASE.Mode);
            Assert.Equal(1, BinaryGeneralStatus.GeneralStatus.LD_CTRL.Behavior);
            Assert.False(BinaryGeneralStatus.GeneralStatus.SimulatedGooseMsg);
            // Inputs 1, 3, 17 and 49 and outputs 17, 33 and 49 are on; slot C (B3) has 16 inputs
            // and no outputs, slot D (B4) 6 inputs and 8 outputs.
            BinaryStatus.SlotStatus inputsC = BinaryStatus.BI.Slots.First(o => o.SlotId == "C");
            // Slot C reports 16 inputs. Its output list is null rather than empty, because the
            // slot has no outputs.
            Assert.Equal(16, inputsC.indList.Count);
            Assert.Equal(new[] { 1, 3 }, inputsC.indList.Where(o => o.IsOn).Select(o => o.Id));
            Assert.Equal(new[] { 17 }, BinaryStatus.BI.Slots.First(o => o.SlotId == "D").indList.Where(o => o.IsOn).Select(o => o.Id));
            Assert.Null(BinaryStatus.BO.Slots.First(o => o.SlotId == "C").indList);
            BinaryStatus.SlotStatus outputsD = BinaryStatus.BO.Slots.First(o => o.SlotId == "D");
            Assert.Equal(8, outputsD.indList.Count);
            Assert.Equal(new[] { 17 }, outputsD.indList.Where(o => o.IsOn).Select(o => o.Id));
            Assert.Equal(new[] { 33 }, BinaryStatus.BO.Slots.First(o => o.SlotId == "E").indList.Where(o => o.IsOn).Select(o => o.Id));
            // Input 1 is on while its subscription is not. Its quality is sixteen zeros and its
            // source is the not-used text.
            BinaryStatus.IndGooseStatus first = BinaryStatus.GooseInputs.indList.Single(o => o.Id == 1);
            Assert.True(first.IsOn);
            Assert.False(first.SubscriptionIsOn);
            Assert.Equal(new string('0', 16), first.Quality);
            Assert.Equal(MU320Configurator.Util.Properties.Resources.Not_used, first.Src);
            Assert.All(BinaryStatus.GooseInputs.indList.Where(o => o.Id != 1), o => Assert.False(o.IsOn));
        }

        #endregion

        #region Administration

        /// <summary>
        /// A firmware or licence file: a tar holding the "version" text FirmwareValidator reads
        /// and an image, which carries no signature the device accepts.
        /// </summary>
        private string UpdateFile(string name, string version)
        {
            // The two files are written to a folder of their own and packed without a
            // base-directory entry, so version and image sit at the root of the archive.
            string content = Path.Combine(folder, name + ".content");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, "version"), version);
            File.WriteAllText(Path.Combine(content, "image"), "unsigned");
            string file = Path.Combine(folder, name);
            TarFile.CreateFromDirectory(content, file, false);
            return file;
        }

        [Fact]
        public void FirmwareUpdate_ValidatesAndBacksUp_ThenTheDeviceRefusesTheFirmware()
        {
            // The version text gives firmware 04A04, model MU320, hardware revision A and
            // configuration version 6.2. VersionFileData returns the fwver value, and
            // NewConfiguration's model must equal the fixture's part number.
            string firmware = UpdateFile("mu320_04A04.sfw", "fwver=04A04\nmodel=MU320\nhwrev=A\ncfgver=6.2\n");
            string backupDir = Path.Combine(Constants.BACKUP_PATH, "device-test-" + Guid.NewGuid().ToString("N"));
            string logBackup = Path.Combine(Constants.LOG_BACKUP_PATH, "log_device-test.txt");
            // Starting one second early lets a record stamped within the start second still count,
            // while 004 events from earlier runs are left out.
            DateTime start = DateTime.Now.AddSeconds(-1);
            try
            {
                Assert.Equal(MUResult.Success, Connect("ADM", "admpass"));
                Assert.Equal(MUResult.Success, EquipmentInfo.ReadInfo(Parameters.CommunicationConnection));
                using (FirmwareValidator validator = new FirmwareValidator(firmware))
                {
                    Assert.Equal(MUResult.Success, validator.Validate());
                    Assert.Equal("04A04", validator.VersionFileData);
                    Assert.Equal(NewConfigurationFixture.PartNumber, validator.NewConfiguration.Model);
                }

                // FirmwareUpdateViewModel.MakeLogBackup, then the configuration backup.
                Directory.CreateDirectory(Constants.LOG_BACKUP_PATH);
                List<LogObject> records = ReadLog();
                Assert.True(Log.SaveLogFile(logBackup, records));
                ConfigurationBackup backup = new ConfigurationBackup();
                Assert.Equal(MUResult.Success, backup.Execute(Parameters.CommunicationConnection, backupDir));
                Assert.True(File.Exists(backup.CidFilePath));

                // SendFirmware gives Failed when the device refuses the file. The log check below
                // separates that case from an upload that never arrived.
                Assert.Equal(MUResult.Failed, Transfer.SendFirmware(Parameters.CommunicationConnection, firmware));
                // The upload went through: the device's update refused the file (event 004).
                Assert.Contains(ReadLog(), o => o.Code == "004" && o.Parameters[0] == "mu320_04A04.sfw" && o.TimeStamp >= start);
                // A file name with a space reaches the device's update whole.
                string spaced = UpdateFile("mu320 04A04.sfw", "fwver=04A04\nmodel=MU320\nhwrev=A\ncfgver=6.2\n");
                // The content is the same under a name containing a space, and the device's 004
                // record must carry that name unbroken.
                Assert.Equal(MUResult.Failed, Transfer.SendFirmware(Parameters.CommunicationConnection, spaced));
                Assert.Contains(ReadLog(), o => o.Code == "004" && o.Parameters[0] == "mu320 04A04.sfw" && o.TimeStamp >= start);
            }
            finally
            {
                // The backup folder exists only if the backup step was reached, so it is deleted
                // only when present. These deletions run even when an assert fails.
                if (Directory.Exists(backupDir))
                    Directory.Delete(backupDir, true);
                File.Delete(logBackup);
            }
        }

        [Fact]
        public void UpdateLicense_BacksUp_ThenTheDeviceRefusesTheLicenceAsWrongLicenseFile()
        {
            // The licence text carries the device's serial number, and the image inside it is
            // unsigned as with the firmware.
            string licence = UpdateFile("mu320.sdat", "serial=" + Serial + "\n");
            string backupDir = Path.Combine(Constants.BACKUP_PATH, "device-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.Equal(MUResult.Success, Connect("ADM", "admpass"));
                Assert.Equal(MUResult.Success, EquipmentInfo.ReadInfo(Parameters.CommunicationConnection));
                // The backup runs before the update, as in the firmware test, and its folder is
                // removed in finally.
                Assert.Equal(MUResult.Success, new ConfigurationBackup().Execute(Parameters.CommunicationConnection, backupDir));

                // UpdateLicense reports the device's refusal as WrongLicenseFile, rather than as
                // the generic Failed that SendFirmware returns.
                Assert.Equal(MUResult.WrongLicenseFile, Transfer.UpdateLicense(Parameters.CommunicationConnection, licence));
            }
            finally
            {
                if (Directory.Exists(backupDir))
                    Directory.Delete(backupDir, true);
            }
        }

        #endregion
    }
}
