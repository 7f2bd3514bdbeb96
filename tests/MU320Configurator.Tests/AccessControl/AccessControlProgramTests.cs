using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MU320Configurator.Tests.AccessControl
{
    /// <summary>
    /// The console program run as its users run it, `dotnet MU320ConfiguratorAccessControl.dll …`,
    /// against the device stand-in (stubs/device/start.sh: OpenSSH on 127.0.0.1:22, cfg/cfgpass).
    /// Main ends with Environment.Exit, so each run is a process of its own; the printed line is read.
    /// </summary>
    public class AccessControlProgramTests
    {
        /// <summary>
        /// Runs the program built beside the tests (the ProjectReference copies it there) and gives
        /// the line it printed.
        /// </summary>
        private static string Run(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MU320ConfiguratorAccessControl.dll"));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);

            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output.Trim();
            }
        }

        [Theory]
        [InlineData("127.0.0.1", "cfgpass", "2000: Password validated")]
        [InlineData("127.0.0.1", "wrongpass", "2100: Invalid password")]
        // A password may begin with a dash.
        [InlineData("127.0.0.1", "-wrongpass", "2100: Invalid password")]
        // Nothing listens on port 22 at this address of the machine.
        [InlineData("127.0.0.2", "cfgpass", "2207: Bad connection")]
        public void ValidatePassword_PrintsTheLoginOutcome(string ip, string password, string expected)
        {
            Assert.Equal(expected, Run("-action", "validatePassword", "-ip", ip, "-user1", "cfg", "-pass1", password));
        }

        [Fact]
        public void ChangePassword_SetsTheNewPasswordOnTheDevice_AndRefusesTheOldOne()
        {
            Assert.Equal("1000: Password changed",
                Run("-action", "changePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgpass", "-user2", "cfg", "-pass2", "cfgnewpass"));
            try
            {
                Assert.Equal("2100: Invalid password", Run("-action", "validatePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgpass"));
                Assert.Equal("2000: Password validated", Run("-action", "validatePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgnewpass"));
            }
            finally
            {
                Assert.Equal("1000: Password changed",
                    Run("-action", "changePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgnewpass", "-user2", "cfg", "-pass2", "cfgpass"));
            }
        }

        /// <summary>
        /// Role and length rules, checked before any connection: mon changes only mon, cfg never adm,
        /// and the new password has 6 to 20 characters.
        /// </summary>
        [Theory]
        [InlineData("mon", "monpass", "cfg", "cfgnewpass", "1112: Unauthorized change")]
        [InlineData("cfg", "cfgpass", "adm", "admnewpass", "1112: Unauthorized change")]
        [InlineData("cfg", "cfgpass", "cfg", "short", "1110: Password length required")]
        [InlineData("cfg", "cfgpass", "cfg", "twentyonecharacters!!", "1111: Password length too long")]
        public void ChangePassword_RefusesWhatTheRulesForbid(string user1, string pass1, string user2, string pass2, string expected)
        {
            Assert.Equal(expected, Run("-action", "changePassword", "-ip", "127.0.0.1", "-user1", user1, "-pass1", pass1, "-user2", user2, "-pass2", pass2));
        }

        /// <summary>
        /// ReadAction and LoadData: the first fault found gives the program's line, in the table of
        /// the action (1xxx changePassword, 2xxx validatePassword).
        /// </summary>
        [Theory]
        [InlineData("100: Action required", "-ip", "127.0.0.1")]
        [InlineData("101: Invalid action", "-action", "resetPassword")]
        [InlineData("2201: Invalid argument", "-action", "validatePassword", "-port", "22")]
        [InlineData("2202: IP Address required", "-action", "validatePassword", "-user1", "cfg", "-pass1", "cfgpass")]
        [InlineData("2203: Invalid IP address", "-action", "validatePassword", "-ip", "127.0.0")]
        [InlineData("2204: Device username required", "-action", "validatePassword", "-ip", "127.0.0.1", "-pass1", "cfgpass")]
        [InlineData("2205: Invalid device username", "-action", "validatePassword", "-ip", "127.0.0.1", "-user1", "root")]
        [InlineData("2206: Device username password required", "-action", "validatePassword", "-ip", "127.0.0.1", "-user1", "cfg")]
        [InlineData("1107: Username required", "-action", "changePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgpass", "-pass2", "cfgnewpass")]
        [InlineData("1108: Invalid username", "-action", "changePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgpass", "-user2", "root")]
        [InlineData("1109: Password required", "-action", "changePassword", "-ip", "127.0.0.1", "-user1", "cfg", "-pass1", "cfgpass", "-user2", "cfg")]
        public void Arguments_AFaultGivesItsCode(string expected, params string[] args)
        {
            Assert.Equal(expected, Run(args));
        }
    }
}
