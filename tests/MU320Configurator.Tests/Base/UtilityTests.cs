using System;
using System.IO;
using System.Text;
using Components.Base.Util;
using Xunit;

namespace MU320Configurator.Tests.Base
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("255.255.255.0", true)]
        [InlineData("256.1.1.1", false)]     // number out of range
        [InlineData("10.0.0", false)]        // three numbers
        [InlineData("10.0.0.1.5", false)]    // five numbers
        [InlineData("10.0.0.a", false)]      // not a number
        [InlineData("010.0.0.1", false)]     // leading zero
        [InlineData(" 10.0.0.1", false)]     // surrounding text
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidateIpAddress(string ip, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateIpAddress(ip));
        }

        [Theory]
        [InlineData("0x4000", true)]
        [InlineData("0x1", true)]
        [InlineData("0xaBcD", true)]
        [InlineData("4000", false)]          // no 0x
        [InlineData("0x12345", false)]       // five digits
        [InlineData("0x40G0", false)]        // not hex
        [InlineData("0x", false)]
        [InlineData(null, false)]
        public void ValidateAppId(string appId, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateAppId(appId));
        }

        [Theory]
        [InlineData("01-0C-CD-04-00-01", true)]
        [InlineData("01-0c-cd-01-ff-ff", true)]
        [InlineData("01:0C:CD:04:00:01", false)] // other separator
        [InlineData("01-0C-CD-04-00", false)]    // five pairs
        [InlineData("01-0C-CD-04-00-01-02", false)] // seven pairs
        [InlineData("01-0C-CD-04-00-0G", false)] // not hex
        [InlineData("1-0C-CD-04-00-01", false)]  // one digit
        [InlineData(null, false)]
        public void ValidateMACAddress(string mac, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateMACAddress(mac));
        }

        [Theory]
        [InlineData("0", true)]
        [InlineData("4095", true)]
        [InlineData("4096", false)]          // out of range
        [InlineData("-1", false)]            // negative
        [InlineData("0x10", false)]          // not decimal
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidateVlanId(string vlanId, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateVlanId(vlanId));
        }

        [Theory]
        [InlineData("0", true)]
        [InlineData("7", true)]
        [InlineData("8", false)]             // out of range
        [InlineData("4 ", false)]            // surrounding text
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidateVlanPriority(string priority, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateVlanPriority(priority));
        }

        /// <summary>
        /// The hash is md5sum's: the device compares it with its own manifest. A missing file
        /// throws unless the caller asks for errors to be logged.
        /// </summary>
        [Fact]
        public void GetMd5HashIsMd5sumOfTheFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utility.GetMd5Hash(file, false));
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Equal(string.Empty, Utility.GetMd5Hash(file, true));
            Assert.Throws<FileNotFoundException>(() => Utility.GetMd5Hash(file, false));
        }

        /// <summary>
        /// A private section's text comes back unchanged, and is stored as plain XML text.
        /// </summary>
        [Fact]
        public void CompressManagerRoundTrip()
        {
            string text = "PROGRAM x\n\tVAR\n\tEQ1 : BOOL; (* \u00e7\u00e3o <&> *)\n\tEND_VAR\nEND_PROGRAM";

            string packed = CompressManager.Compress(text);

            Assert.Matches("^[A-Za-z0-9+/=]+$", packed);
            Assert.Equal(text, CompressManager.Decompress(packed));
        }
    }
}
