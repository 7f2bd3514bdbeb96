using System;
using Connections.SSH;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Connections
{
    /// <summary>
    /// SSHConnection against the device stand-in (stubs/device/start.sh: OpenSSH on 127.0.0.1:22):
    /// the branches the device jobs' runs against the stand-in don't take, the failover to the
    /// plain password and a remote file (the old log) that is missing.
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
