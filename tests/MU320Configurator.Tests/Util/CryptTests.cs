using System.Diagnostics;
using System.Text.RegularExpressions;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Util
{
    public class CryptTests
    {
        /// <summary>
        /// The device's update_password takes the hash as glibc writes it; openssl computes the same
        /// crypt(3) SHA-512 for the salt the configurator drew.
        /// </summary>
        [Fact]
        public void CryptGivesAShaCryptHashThatGlibcVerifies()
        {
            string password = Utility.PasswordTransformation("cfgpass");

            string escaped = Utility.Crypt(password);

            string hash = escaped.Replace(@"\$", "$");
            Match match = Regex.Match(hash, @"^\$6\$([./0-9A-Za-z]{7})\$[./0-9A-Za-z]{86}$");
            Assert.True(match.Success, escaped);
            Assert.DoesNotContain("$", escaped.Replace(@"\$", ""));

            var openssl = Process.Start(new ProcessStartInfo("openssl", $"passwd -6 -salt {match.Groups[1].Value} {password}") { RedirectStandardOutput = true });
            string expected = openssl.StandardOutput.ReadToEnd().Trim();
            openssl.WaitForExit();
            Assert.Equal(expected, hash);
        }
    }
}
