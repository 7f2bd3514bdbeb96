/*
 * Runs the access control, reboot and support file view models on DeviceSession's device, starting
 * with no session open. Any command that needs a login raises OpenDialogRequested, and the
 * handlers here act as the user by setting Parameters.User and Password. Outcomes arrive through
 * the messages recorder: infos are awaited with TryTake for up to Timeout, and errors are read as
 * a list. A password changed on the device is put back in a finally block, so later tests can log
 * in with the usual credentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MU320Configurator.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using MU320Configurator.ViewModel;
using Xunit;

namespace MU320Configurator.Tests.Monitoring
{
    /// <summary>
    /// The reboot and support file tools against the device stand-in, started with no session
    /// open, so each logs in through the login dialog (answered here as the user would).
    /// </summary>
    [Collection("TempFolder")]
    public class AdminToolsTests : DeviceSession
    {
        /// <summary>
        /// With no session the CFG password is changed after a login as CFG; an ADM session is
        /// then reused, with no login, to put it back.
        /// </summary>
        [Fact]
        public void AccessControl_ApplyCfgPassword_ChangesThePasswordOnTheDevice()
        {
            AccessControlViewModel viewModel = new AccessControlViewModel();
            // Counts the login requests, so the end of the test can show that only the first
            // command asked for one.
            int logins = 0;
            viewModel.OpenDialogRequested += (s, e) =>
            {
                logins++;
                // The CFG password command asks for the connection dialog with user CFG preset.
                Assert.Equal(new object[] { WindowType.ConnectionDialog, "CFG" }, e.Parameters);
                Parameters.User = "CFG";
                Parameters.Password = "cfgpass";
            };
            // Both fields take the same value so the confirmation check passes. "cfgtest2" has 8
            // characters, above the minimum of 6 checked in the next test.
            viewModel.ConfigurationPassword = viewModel.ConfirmConfigurationPassword = "cfgtest2";
            try
            {
                viewModel.ApplyCfgPasswordCommand.Execute(null);

                // The change reports its success as an info message, which is awaited for up to
                // Timeout.
                Assert.True(messages.Infos.TryTake(out string info, Timeout));
                Assert.Equal(Resources.Password_changed_successfully, info);
                // The old password is refused, also as the failover's plain password.
                Assert.Equal(MUResult.AuthenticationFail, Connect("CFG", "cfgpass", false));
                Assert.False(Parameters.IsConnected);
                // The new password is accepted, so the change reached the device.
                Assert.Equal(MUResult.OK, Connect("CFG", "cfgtest2", false));
            }
            finally
            {
                // The ADM connection leaves a session open, so the command below reuses it without
                // raising OpenDialogRequested; logins staying at 1 proves this.
                Assert.Equal(MUResult.OK, Connect("ADM", "admpass", false));
                viewModel.ConfigurationPassword = viewModel.ConfirmConfigurationPassword = "cfgpass";
                viewModel.ApplyCfgPasswordCommand.Execute(null);
                // Waiting for the info makes sure the restore has finished before the final
                // checks.
                Assert.True(messages.Infos.TryTake(out string info, Timeout));
            }
            Assert.Equal(1, logins);
            // The original password works again, so the restore succeeded.
            Assert.Equal(MUResult.OK, Connect("CFG", "cfgpass", false));
        }

        [Fact]
        public void AccessControl_AShortOrUnconfirmedPassword_IsRefusedAndItsFieldFocused()
        {
            AccessControlViewModel viewModel = new AccessControlViewModel();
            List<object> focused = new List<object>();
            viewModel.FocusRequested += (s, e) => focused.Add(e.Parameters[0]);
            viewModel.OpenDialogRequested += (s, e) => Assert.Fail("no login");

            // "mon12" has 5 characters, one fewer than 6, so this apply fails on length.
            viewModel.MonitoringPassword = viewModel.ConfirmMonitoringPassword = "mon12";
            viewModel.ApplyMonPasswordCommand.Execute(null);
            // "mon123" meets the length rule, but the empty confirmation makes this apply fail on
            // the match.
            viewModel.MonitoringPassword = "mon123";
            viewModel.ConfirmMonitoringPassword = string.Empty;
            viewModel.ApplyMonPasswordCommand.Execute(null);

            // Each apply yields one error, in order. Neither one logs in, since the login handler
            // would fail the test.
            Assert.Equal(new[] { string.Format(Resources.The_password_must_be_at_least_X_characters_long, 6), Resources.Passwords_do_not_match }, messages.Errors);
            // Each failure moves focus to its own field: the length error to the password, the
            // mismatch to the confirmation.
            Assert.Equal(new object[] { "MonitoringPassword", "ConfirmMonitoringPassword" }, focused);
        }

        [Fact]
        public void Reboot_AfterConfirmAndAdmLogin_AsksTheDeviceToRestart()
        {
            // One second is taken off, which gives slack when comparing with the time of the
            // device's log record.
            DateTime start = DateTime.Now.AddSeconds(-1);
            RebootViewModel viewModel = new RebootViewModel();
            viewModel.OpenDialogRequested += (s, e) =>
            {
                // The reboot asks for the Login window with ADM preset.
                Assert.Equal(new object[] { WindowType.Login, "ADM" }, e.Parameters);
                Parameters.User = "ADM";
                Parameters.Password = "admpass";
            };

            viewModel.OkCommand.Execute(null);

            Assert.True(messages.Infos.TryTake(out string info, Timeout));
            Assert.Equal(Resources.The_device_is_being_started, info);
            // The session ended with the reboot (DeviceDisconnected): the log is read in a new one.
            Assert.Equal(MUResult.OK, Connect("MON", "monpass", false));
            List<LogObject> records = new List<LogObject>();
            Assert.Equal(MUResult.Success, Log.ReadLogRecords(Parameters.CommunicationConnection, ref records));
            // Event 006 with "adm" as its first parameter, stamped at or after start, is the
            // reboot requested in this test.
            Assert.Contains(records, o => o.Code == "006" && o.Parameters[0] == "adm" && o.TimeStamp >= start);
        }

        [Fact]
        public void Reboot_WhenTheLoginIsCancelled_RestartsNothing()
        {
            RebootViewModel viewModel = new RebootViewModel();
            bool started = false;
            // No handler answers the login, so the login fails; EditStarted would only be raised
            // if the restart went ahead.
            viewModel.EditStarted += (s, e) => started = true;

            viewModel.OkCommand.Execute(null);

            // The error joins the restart failure and the login failure with a newline.
            Assert.Equal(string.Format("{0}\n{1}", Resources.Unable_to_restart_the_device, Resources.Invalid_username_password), Assert.Single(messages.Errors));
            Assert.False(started);
        }

        [Fact]
        public void SupportFile_PacksTheDeviceInfoLogAndConfiguration()
        {
            // This answers the save dialog with a path in the class's folder.
            messages.SaveFileName = Path.Combine(folder, "support.tar");
            SupportFileViewModel viewModel = new SupportFileViewModel();
            viewModel.OpenDialogRequested += (s, e) =>
            {
                Parameters.User = "CFG";
                Parameters.Password = "cfgpass";
            };

            viewModel.OkCommand.Execute(null);

            Assert.True(messages.Infos.TryTake(out string info, Timeout));
            Assert.Equal(Resources.Downloaded_support_file_successfully, info);
            string content = Path.Combine(folder, "content");
            // The tar is unpacked and each file is searched for in any subfolder. Single in Read
            // fails if a name is missing or appears more than once.
            Assert.True(Utility.ExtractTar(messages.SaveFileName, content));
            string Read(string name) => File.ReadAllText(Directory.GetFiles(content, name, SearchOption.AllDirectories).Single());
            // The device information, the log, the CID with the fixture's part number and logic.st
            // must all be in the archive.
            Assert.Contains("serial=MU2024000117", Read("info.txt"));
            Assert.Contains("Equipment started", Read("log.txt"));
            Assert.Contains(NewConfigurationFixture.PartNumber, Read("cfg.cid"));
            Assert.Single(Directory.GetFiles(content, "logic.st", SearchOption.AllDirectories));
        }
    }
}
