using System.IO;
using Components.Base.Util;
using Xunit;

namespace MU320Configurator.Tests.Base
{
    /// <summary>
    /// The checks of the editors' fields: each refuses a missing value, a value of another form
    /// and, where it has one, a value out of range.
    /// </summary>
    public class UtilityTests
    {
        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData(null, false)]
        public void ValidateIpAddress(string ip, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateIpAddress(ip));
        }

        [Theory]
        [InlineData("0xaBcD", true)]
        [InlineData("4000", false)]
        [InlineData(null, false)]
        public void ValidateAppId(string appId, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateAppId(appId));
        }

        [Theory]
        [InlineData("01-0c-CD-04-00-01", true)]
        [InlineData("01:0C:CD:04:00:01", false)]
        [InlineData(null, false)]
        public void ValidateMACAddress(string mac, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateMACAddress(mac));
        }

        [Theory]
        [InlineData("4095", true)]
        [InlineData("4096", false)]          // out of range
        [InlineData("0x10", false)]
        [InlineData(null, false)]
        public void ValidateVlanId(string vlanId, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateVlanId(vlanId));
        }

        [Theory]
        [InlineData("7", true)]
        [InlineData("8", false)]
        [InlineData(null, false)]
        public void ValidateVlanPriority(string priority, bool valid)
        {
            Assert.Equal(valid, Utility.ValidateVlanPriority(priority));
        }

        /// <summary>
        /// A missing file (the hash the .st and .extref files are stamped with) throws unless the
        /// caller asks for errors to be logged.
        /// </summary>
        [Fact]
        public void GetMd5Hash_OfAMissingFile_IsEmptyOnlyWhenErrorsAreLogged()
        {
            string file = Path.Combine(Path.GetTempPath(), "missing-" + System.Guid.NewGuid().ToString("N"));

            Assert.Equal(string.Empty, Utility.GetMd5Hash(file, true));
            Assert.Throws<FileNotFoundException>(() => Utility.GetMd5Hash(file, false));
        }
    }
}
