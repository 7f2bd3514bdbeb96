using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Connections.Base;
using Connections.SSH;
using MU320Configurator.Util;
using Xunit;

namespace MU320Configurator.Tests.Connections
{
    /// <summary>
    /// SSHConnection against the device stand-in (stubs/device/start.sh: OpenSSH on 127.0.0.1:22).
    /// </summary>
    public class SSHConnectionTests : IDisposable
    {
        private const string Host = "127.0.0.1";
        private const string User = "mon";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "conn-tests-" + Guid.NewGuid().ToString("N"));
        private readonly SSHConnection connection = new SSHConnection(Host, User, Password("monpass"));

        /// <summary>
        /// The account's real password: 014's Utility.PasswordTransformation (lower hex MD5 of
        /// plain + suffix + "\n", cut to the plain's length).
        /// </summary>
        private static string Password(string plain)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(plain + "<SEED_SUFFIX>\n"));
            return Convert.ToHexString(hash).ToLower().Substring(0, plain.Length);
        }

        public void Dispose()
        {
            connection.Disconnect();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void Connect_WithThePassword_Connects()
        {
            Assert.Equal(MUResult.OK, connection.Connect());
            Assert.True(connection.IsConnected);
        }

        [Fact]
        public void Connect_WithAWrongPassword_GivesAuthenticationFailure()
        {
            SSHConnection wrong = new SSHConnection(Host, User, "wrong");

            Assert.Equal(MUResult.AUTHENTICATION_ERROR, wrong.Connect());
            Assert.False(wrong.IsConnected);
        }

        [Fact]
        public void Connect_WhenThePasswordIsRefused_TriesTheFailoverPassword()
        {
            SSHConnection failover = new SSHConnection(Host, User, "wrong", Password("monpass"));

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
        public void SendFile_ThenReceiveFile_GivesTheSameContentAndReportsItsSize()
        {
            connection.Connect();
            Directory.CreateDirectory(dir);
            string local = Path.Combine(dir, "sent.txt");
            string back = Path.Combine(dir, "back", "received.txt");
            string remote = "conn-test-" + Guid.NewGuid().ToString("N") + ".txt";
            File.WriteAllText(local, "key=value\nline two\n");

            Assert.Equal(MUResult.OK, connection.SendFile(remote, local));
            Assert.Equal(19, connection.FileSize);
            Assert.Equal(MUResult.OK, connection.ReceiveFile(remote, back));
            Assert.Equal(19, connection.FileSizeTransferred);

            Assert.Equal("key=value\nline two\n", File.ReadAllText(back));
            connection.RunCommand("rm -f " + remote);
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
