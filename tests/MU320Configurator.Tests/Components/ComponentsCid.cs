using System;
using System.IO;
using System.Linq;
using IEC61850.SCL;

namespace MU320Configurator.Tests.ComponentModels
{
    /// <summary>
    /// A small CID for the component tests: a CTRL device with two datasets (DigInput, whose Ind9
    /// member has no data, and Spare, whose only member has none), each sent by a GOOSE control
    /// block, the binary inputs node, the GOOSE inputs node and the two GOOSE private sections as a
    /// new configuration holds them.
    /// </summary>
    internal static class ComponentsCid
    {
        private const string Text = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<SCL xmlns=""http://www.iec.ch/61850/2003/SCL"" version=""2007"" revision=""B"">
<Header id=""MU320""/>
<Communication><SubNetwork name=""LAN1""><ConnectedAP iedName=""MU320"" apName=""Ethernet_1"">
<Address><P type=""IP"">127.0.0.1</P></Address>
<GSE ldInst=""CTRL"" cbName=""FastGOOSE1""><Address><P type=""APPID"">0001</P></Address></GSE>
<GSE ldInst=""CTRL"" cbName=""SpareGOOSE""><Address><P type=""APPID"">0002</P></Address></GSE>
</ConnectedAP></SubNetwork></Communication>
<IED name=""MU320"" configVersion=""6.2"">
<Private type=""REASON_GOOSE_REFERENCES"">empty
</Private>
<Private type=""REASON_GOOSE_INPUTS"">empty
</Private>
<AccessPoint name=""Ethernet_1""><Server><LDevice inst=""CTRL"">
<LN0 lnClass=""LLN0"" inst="""" lnType=""LLN0_T"">
<DataSet name=""DigInput"">
<FCDA ldInst=""CTRL"" prefix=""BININ"" lnClass=""GGIO"" lnInst=""1"" doName=""Ind1"" daName=""stVal"" fc=""ST""/>
<FCDA ldInst=""CTRL"" prefix=""BININ"" lnClass=""GGIO"" lnInst=""1"" doName=""Ind9"" daName=""stVal"" fc=""ST""/>
<FCDA ldInst=""CTRL"" lnClass=""LLN0"" doName=""Mod"" daName=""stVal"" fc=""ST""/>
</DataSet>
<DataSet name=""Spare"">
<FCDA ldInst=""MU01"" prefix=""IA"" lnClass=""TCTR"" lnInst=""1"" doName=""AmpSv"" fc=""MX""/>
</DataSet>
<DOI name=""Mod""/>
<GSEControl name=""FastGOOSE1"" datSet=""DigInput"" confRev=""1"" appID=""GOID""/>
<GSEControl name=""SpareGOOSE"" datSet=""Spare"" confRev=""1"" appID=""SPARE""/>
</LN0>
<LN prefix=""BININ"" lnClass=""GGIO"" inst=""1"" lnType=""BININ"">
<DOI name=""Ind1"" desc=""Breaker closed""><DAI name=""stVal"" sAddr=""0|0|0|0|7""/></DOI>
</LN>
<LN prefix=""GOOSE"" lnClass=""GGIO"" inst=""3"" lnType=""GGIO_GOOSE"">
<DOI name=""Beh""/><DOI name=""Ind1""/><DOI name=""Ind2""/><DOI name=""Ind3""/>
</LN>
</LDevice></Server></AccessPoint>
</IED>
</SCL>";

        /// <summary>
        /// The CID written to a new file of folder and loaded.
        /// </summary>
        public static OpenSCL.Object Load(string folder)
        {
            string fileName = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".cid");
            File.WriteAllText(fileName, Text);
            return new OpenSCL.Object(fileName, "Ed2");
        }

        public static tLDevice Ctrl(OpenSCL.Object scl)
        {
            return scl.Devices[0].AccessPoint[0].Server.LDevice.First(o => o.inst == "CTRL");
        }

        public static tPrivate Section(OpenSCL.Object scl, string type)
        {
            return scl.Devices[0].Private.First(o => o.type == type);
        }
    }
}
