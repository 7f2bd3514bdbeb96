using System;
using Connections.Base;
using Connections.SSH;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Connections
{
    /// <summary>
    /// SSHConnection against the device stand-in (stubs/device/start.sh: OpenSSH on 127.0.0.1:22):
    /// the failover password, a command's outcome and a remote file's existence, which the
    /// device jobs rest on.
    /// </summary>
    public class SSHConnectionTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        private const string User = "mon";

        private readonly SSHConnection connection = new SSHConnection(Host, User, Utility.PasswordTransformation("monpass"));

        public void Dispose()
        {
            connection.Disconnect();
        }

        [Fact]
        public void Connect_WhenThePasswordIsRefused_TriesTheFailoverPassword()
        {
            SSHConnection failover = new SSHConnection(Host, User, "wrong", Utility.PasswordTransformation("monpass"));

            Assert.Equal(MUResult.OK, failover.Connect());
            Assert.True(failover.IsConnected);
            failover.Disconnect();
        }

        [Fact]
        public void RunCommand_GivesStdOutOnSuccess_AndExitStatusAndStdErrOnFailure()
        {
            connection.Connect();

            RunCommandInfo ok = connection.RunCommand("echo hello");
            Assert.Equal(MUResult.OK, ok.Result);
            Assert.Equal(0, ok.ReturnCode);
            Assert.Equal("hello\n", ok.StdOut);

            RunCommandInfo failed = connection.RunCommand("echo out; echo oops >&2; exit 3");
            Assert.Equal(MUResult.Failed, failed.Result);
            Assert.Equal(3, failed.ReturnCode);
            Assert.Equal("oops\n", failed.StdErr);

            string text = string.Empty;
            Assert.Equal(MUResult.Failed, connection.RunCommand("echo oops >&2; false", ref text));
            Assert.Equal("oops\n", text);
        }

        [Fact]
        public void FileExists_IsTrueForAnExistingQuotedName_AndFalseForAMissingOne()
        {
            connection.Connect();
            string name = "it's here " + Guid.NewGuid().ToString("N");
            connection.RunCommand("touch \"" + name + "\"");

            Assert.True(connection.FileExists(name));
            Assert.False(connection.FileExists(name + ".missing"));
            connection.RunCommand("rm -f \"" + name + "\"");
        }
    }
}
