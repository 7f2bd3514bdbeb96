using Connections.Base;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using ProtocolType = Connections.Base.ProtocolType;

namespace Connections.Telnet
{
    /// <summary>
    /// A small Telnet client over TcpClient: it answers the login and password prompts, then sends
    /// each command as a line and reads the reply until WaitFor shows (or, with no WaitFor, until
    /// the unit stays silent for Timeout ms). It moves no files: subclasses add a file transfer.
    /// </summary>
    public class TelnetConnection : IConnection
    {
        private static Logger logger = LogManager.GetLogger("Connections.TelnetConnection");

        private const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;

        private TcpClient client;
        private NetworkStream stream;

        public TelnetConnection(string host, string user, string password, string waitFor, int port = 23, int timeout = 500)
        {
            Host = host;
            User = user;
            Password = password;
            WaitFor = waitFor;
            Port = port;
            Timeout = timeout;
        }

        public string Host { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Text that tells a command has finished.
        /// </summary>
        public string WaitFor { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Silence, in ms, after which a reply counts as complete.
        /// </summary>
        public int Timeout { get; set; }

        public virtual bool IsConnected { get; set; }

        /// <summary>
        /// Logs in; "Login incorrect" gives AuthFailed. The login prompts may take ten times
        /// Timeout to come.
        /// </summary>
        public virtual Result Connect(bool failover = false)
        {
            try
            {
                client = new TcpClient(Host, Port);
                stream = client.GetStream();
                Read(text => text.EndsWith("login:"), Timeout * 10);
                Write(User);
                Read(text => text.EndsWith("assword:"), Timeout * 10);
                Write(Password);
                string reply = Read(text => text.Contains("incorrect") || text.EndsWith("$") || text.EndsWith("#"), Timeout * 10);
                if (reply.Contains("incorrect"))
                {
                    Disconnect();
                    return Result.AuthFailed;
                }
                IsConnected = true;
                return Result.OK;
            }
            catch (Exception ex)
            {
                logger.ErrorException(String.Format("Error connecting to {0} via {1}", Host, "Telnet"), ex);
                Disconnect();
                return Result.Failed;
            }
        }

        public virtual Result Disconnect()
        {
            IsConnected = false;
            if (client != null)
            {
                client.Dispose();
                client = null;
                stream = null;
            }
            return Result.OK;
        }

        /// <summary>
        /// The reply, without the echoed command line, is StdOut; it is Failed when WaitFor is set
        /// and does not show.
        /// </summary>
        public RunCommandInfo RunCommand(string command)
        {
            RunCommandInfo info = new RunCommandInfo(command, ProtocolType.Telnet);
            try
            {
                if (stream == null)
                {
                    info.Result = Result.SessCloseExc;
                    return info;
                }
                Write(command);
                string reply = Read(text => !String.IsNullOrEmpty(WaitFor) && text.Contains(WaitFor), Timeout);
                int start = reply.IndexOf('\n') + 1;
                if (String.IsNullOrEmpty(WaitFor) || reply.Contains(WaitFor))
                {
                    info.StdOut = reply.Substring(start);
                    info.Result = Result.OK;
                }
                else
                {
                    info.StdErr = reply.Substring(start);
                    logger.Error(info.LogMessage);
                }
            }
            catch (Exception ex)
            {
                Disconnect();
                info.Result = Result.SessCloseExc;
                logger.ErrorException(info.LogMessage, ex);
            }
            return info;
        }

        public Result RunCommand(string command, ref string result)
        {
            RunCommandInfo info = RunCommand(command);
            result = info.Result == Result.OK ? info.StdOut : info.StdErr;
            return info.Result;
        }

        /// <summary>
        /// Telnet moves no files.
        /// </summary>
        public virtual Result SendFile(string remoteFilePath, string localFilePath)
        {
            return Result.Failed;
        }

        /// <summary>
        /// Telnet moves no files.
        /// </summary>
        public virtual Result ReceiveFile(string remoteFilePath, string localFilePath)
        {
            return Result.Failed;
        }

        public bool FileExists(string remoteFilePath)
        {
            string response = string.Empty;
            string quotedPath = "'" + (remoteFilePath ?? string.Empty).Replace("'", "'\\''") + "'";
            RunCommand(String.Format("test -e {0} && echo OK", quotedPath), ref response);
            return response.TrimStart().StartsWith("OK");
        }

        private void Write(string line)
        {
            byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads text until done says so or the unit is silent for quietMs, refusing every Telnet
        /// option the unit offers or asks for.
        /// </summary>
        private string Read(Func<string, bool> done, int quietMs)
        {
            StringBuilder text = new StringBuilder();
            List<byte> answer = new List<byte>();
            Stopwatch silence = Stopwatch.StartNew();
            while (!done(text.ToString().TrimEnd()) && silence.ElapsedMilliseconds < quietMs)
            {
                if (!stream.DataAvailable)
                {
                    System.Threading.Thread.Sleep(10);
                    continue;
                }
                silence.Restart();
                int b = stream.ReadByte();
                if (b < 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                if (b != IAC)
                {
                    text.Append((char)b);
                    continue;
                }
                int verb = stream.ReadByte();
                if (verb == DO || verb == WILL)
                    answer.AddRange(new byte[] { IAC, verb == DO ? WONT : DONT, (byte)stream.ReadByte() });
                else if (verb == DONT || verb == WONT)
                    stream.ReadByte();
                else if (verb == SB)
                    for (int c = 0; c >= 0 && c != SE; c = stream.ReadByte()) { }
                if (answer.Count > 0)
                {
                    stream.Write(answer.ToArray(), 0, answer.Count);
                    answer.Clear();
                }
            }
            return text.ToString();
        }
    }
}
