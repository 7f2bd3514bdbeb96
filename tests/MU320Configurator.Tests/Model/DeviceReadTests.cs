/*
 * Feeds the device reads fixed answers through AnswerConnection, a dictionary from each requested
 * name to the text returned, and checks how the reads fail on answers the device itself does not
 * give. EquipmentInfo.ReadInfo meets a repeated key, Log.ReadLogRecords meets a malformed line,
 * and BinaryStatus.ReadIOStatus meets stVal and desc lines whose counts differ. The reads keep
 * their results in static members, so each test seeds or captures that state first and then
 * asserts on the same objects after the read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Model
{
    /// <summary>
    /// The device reads' error paths, on answers the device stand-in never gives (duplicate keys,
    /// malformed lines, counts that differ), through AnswerConnection. The reads share
    /// Constants.TEMP_PATH and static state, so they run in the "TempFolder" collection.
    /// </summary>
    [Collection("TempFolder")]
    public class DeviceReadTests : IDisposable
    {
        public DeviceReadTests()
        {
            // The reads work under Constants.TEMP_PATH, so the folder has to exist before each
            // test.
            Directory.CreateDirectory(Constants.TEMP_PATH);
        }

        public void Dispose()
        {
            // A read without a connection clears the slots read, so no other test starts from them.
            BinaryStatus.ReadIOStatus(IOType.BinaryInput, NewConfigurationFixture.PartNumber, null, "binaryInputs", string.Empty);
        }

        [Fact]
        public void EquipmentInfo_ReadInfo_RefusesADuplicateKeyAndClearsTheValues()
        {
            // Cortec is given a value first, so the assertion below shows that the failed read
            // cleared it rather than that it was already empty.
            EquipmentInfo.Cortec = NewConfigurationFixture.PartNumber;
            // Only serial appears twice (values 1 and 2) and every other key appears once, so the
            // repeat alone is what makes the read fail.
            string info = "serial=1\nserial=2\niedname=MU320\ncfgver=6.2\nfwver=04A03\ncortec=" + NewConfigurationFixture.PartNumber;

            Assert.Equal(MUResult.GENERIC_ERROR, EquipmentInfo.ReadInfo(new AnswerConnection(new Dictionary<string, string> { { "info", info } })));
            Assert.Equal(string.Empty, EquipmentInfo.Cortec);
        }

        [Fact]
        public void Log_ReadLogRecords_DropsAMalformedLineAndReportsTheFormat()
        {
            // The first line parses: the date is day first, so 02/12/2025,08:00:01 120 becomes 2
            // December 2025 at 08:00:01.120, and code 1 is padded to "001". The second line has a
            // space instead of the comma and no milliseconds, so it is dropped.
            string log = "INFO;02/12/2025,08:00:01 120;1\nINFO;02/12/2025 08:00:02;002\n";
            List<LogObject> records = new List<LogObject>();

            // The read returns WrongLogFormat but still fills records with the lines that parsed.
            MUResult result = Log.ReadLogRecords(new AnswerConnection(new Dictionary<string, string> { { "/data/log/general_log", log } }), ref records);

            Assert.Equal(MUResult.WrongLogFormat, result);
            LogObject record = Assert.Single(records);
            Assert.Equal("001", record.Code);
            Assert.Equal(new DateTime(2025, 12, 2, 8, 0, 1, 120), record.TimeStamp);
        }

        [Fact]
        public void BinaryStatus_ReadIOStatus_KeepsTheSlotsWhenStValAndDescCountsDiffer()
        {
            const string command = "sudo muget binaryInputs > binaryInputs";
            // Slot C is taken before either read, and the same object is checked after the second
            // read.
            BinaryStatus.SlotStatus slotC = BinaryStatus.BI.Slots.First(o => o.SlotId == "C");
            // In the first answer the stVal and desc counts match, so the read succeeds and leaves
            // Ind1 off with the label Breaker.
            AnswerConnection device = new AnswerConnection(new Dictionary<string, string> { { "binaryInputs", "Ind1.stVal=0\nInd1.desc=Breaker" } });
            Assert.Equal(MUResult.Success, BinaryStatus.ReadIOStatus(IOType.BI, NewConfigurationFixture.PartNumber, device, "binaryInputs", command));

            // The second answer has two stVal lines against one desc. Its result is not checked;
            // only its effect on the slot is.
            device = new AnswerConnection(new Dictionary<string, string> { { "binaryInputs", "Ind1.stVal=1\nInd2.stVal=1\nInd1.desc=Other" } });
            BinaryStatus.ReadIOStatus(IOType.BI, NewConfigurationFixture.PartNumber, device, "binaryInputs", command);

            // Exactly one indicator with Id 1 or 2 remains, and it still holds the first read's
            // values, so none of the second answer was applied.
            BinaryStatus.IndStatus ind = Assert.Single(slotC.indList, o => o.Id == 1 || o.Id == 2);
            Assert.False(ind.IsOn);
            Assert.Equal("Breaker", ind.UserLabel);
        }
    }
}
