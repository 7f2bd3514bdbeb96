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
    /// The device reads of the model: the jobs against the device stand-in, connected as
    /// ConfigurationTransfer.OpenConnection connects (the settings beside the program point at
    /// 127.0.0.1), and the answers the stand-in never gives through AnswerConnection. The reads
    /// share Constants.TEMP_PATH and static state, so they run in the "TempFolder" collection.
    /// </summary>
    [Collection("TempFolder")]
    public class DeviceReadTests : IDisposable
    {
        private const string Cortec = "MU320A1B3B4B5B6P1P1N1A04A";

        public DeviceReadTests()
        {
            Directory.CreateDirectory(Constants.TEMP_PATH);
        }

        public void Dispose()
        {
            Parameters.CommunicationConnection?.Disconnect();
            Parameters.CommunicationConnection = null;
            Parameters.IsConnected = false;
        }

        private static MUResult ConnectAsAdm(bool withInfo)
        {
            Parameters.User = "ADM";
            Parameters.Password = "admpass";
            return ConfigurationTransfer.OpenConnection(withInfo);
        }

        [Fact]
        public void EquipmentInfo_ReadInfo_ReadsTheDeviceInfo()
        {
            Assert.Equal(MUResult.OK, ConnectAsAdm(true));

            Assert.Equal(Cortec, EquipmentInfo.Cortec);
            Assert.Equal("6.2", EquipmentInfo.CfgVer);
            Assert.Equal("A", EquipmentInfo.HwRev);
            Assert.Equal("127.0.0.1", EquipmentInfo.Eth0_IP);
            // Slot C holds a B3 board, slot A the CPU; no line names slot G's board apart.
            Assert.StartsWith("B3 - ", EquipmentInfo.SlotC);
            Assert.StartsWith("CPU - ", EquipmentInfo.SlotA);
        }

        [Fact]
        public void EquipmentInfo_ReadInfo_RefusesADuplicateKeyAndClearsTheValues()
        {
            EquipmentInfo.Cortec = Cortec;
            string info = "serial=1\nserial=2\niedname=MU320\ncfgver=6.2\nfwver=04A03\ncortec=" + Cortec;

            Assert.Equal(MUResult.GENERIC_ERROR, EquipmentInfo.ReadInfo(new AnswerConnection(new Dictionary<string, string> { { "info", info } })));
            Assert.Equal(string.Empty, EquipmentInfo.Cortec);
        }

        [Fact]
        public void Log_ReadLogRecords_ReadsBothLogsNewestFirst()
        {
            Assert.Equal(MUResult.OK, ConnectAsAdm(false));
            List<LogObject> records = new List<LogObject>();

            Assert.Equal(MUResult.Success, Log.ReadLogRecords(Parameters.CommunicationConnection, ref records));

            // The old log's first line is event 1 and comes last; the main log's events follow
            // on from the old log's, so the newest is the last event number.
            Assert.Equal(1u, records.Last().EventID);
            Assert.Equal((uint)records.Count, records.First().EventID);
            Assert.All(records, o => Assert.Matches("^[0-9]{3}$", o.Code));
        }

        [Fact]
        public void Log_ReadLogRecords_DropsAMalformedLineAndReportsTheFormat()
        {
            string log = "INFO;02/12/2025,08:00:01 120;1\nINFO;02/12/2025 08:00:02;002\n";
            List<LogObject> records = new List<LogObject>();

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
            BinaryStatus.SlotStatus slotC = BinaryStatus.BI.Slots.First(o => o.SlotId == "C");
            AnswerConnection device = new AnswerConnection(new Dictionary<string, string> { { "binaryInputs", "Ind1.stVal=0\nInd1.desc=Breaker" } });
            Assert.Equal(MUResult.Success, BinaryStatus.ReadIOStatus(IOType.BI, Cortec, device, "binaryInputs", command));

            device = new AnswerConnection(new Dictionary<string, string> { { "binaryInputs", "Ind1.stVal=1\nInd2.stVal=1\nInd1.desc=Other" } });
            BinaryStatus.ReadIOStatus(IOType.BI, Cortec, device, "binaryInputs", command);

            BinaryStatus.IndStatus ind = Assert.Single(slotC.indList, o => o.Id == 1 || o.Id == 2);
            Assert.False(ind.IsOn);
            Assert.Equal("Breaker", ind.UserLabel);
        }
    }
}
