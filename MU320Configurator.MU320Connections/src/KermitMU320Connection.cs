/*
 * Connects to an MU320 over a serial line. A raw SerialPort session first walks the console back
 * to its login prompt and logs in. The Kermit base opens its own connection only after the reply
 * shows the Kermit server is ready, so the serial login must close the port before base.Connect
 * reuses that port number. Once connected, configuration transfer runs a sudo command on the
 * device and moves a tar archive through the base RunCommand, ReceiveFile and SendFile.
 */
using Connections.Base;
using Connections.Kermit;
using MU320Configurator.Util;
using NLog;
using System;
using System.IO.Ports;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;
using Components.Communication.Objects;
using System.IO;

namespace MU320Configurator.MU320Connections
{
    public class KermitMU320Connection : KermitConnection, IMU320Connection
    {
        /// <summary>
        /// Hides the base logger, so this class's messages are filed under its own full type name.
        /// </summary>
        private static new Logger logger = LogManager.GetLogger(typeof(KermitMU320Connection).FullName);
        /// <summary>
        /// Short and long pauses in milliseconds; device output is picked up only after these fixed
        /// waits, never by waiting on an event.
        /// </summary>
        private const int SLEEP_LEVEL_1 = 500;
        private const int SLEEP_LEVEL_2 = 2000;
        /// <summary>
        /// Used three ways: as the write timeout in seconds (5 × 1000 = 5000 ms), as the number of
        /// 'exit' attempts while seeking the login prompt, and, plus one, as the number of polls
        /// for a rejection message.
        /// </summary>
        private const int CONNECT_TIMEOUT = 5;
        private string user;
        private readonly string password;

        public override Result Connect(bool failover = false)
        {
            // The serial login must succeed first; any other MUResult is handed back as the
            // connection result, and the Kermit link is not opened.
            MUResult result = ConnectSerial(user, password);
            if (result == MUResult.Success)
                return base.Connect(failover);
            return result;
        }

        /// <summary>
        /// Opens the port given to the constructor, drives the console back to the login prompt,
        /// sends the credentials and classifies the reply. The port is always closed on the way out,
        /// so the Kermit base opens it afresh.
        /// </summary>
        private MUResult ConnectSerial(string user, string password)
        {
            SerialPort port = new SerialPort();

            port.PortName = $"COM{this.port}";
            port.BaudRate = (int)baud;
            port.DataBits = dataBits;
            // Any stop-bit count other than 1 gives two stop bits.
            port.StopBits = stopBits == 1 ? StopBits.One : StopBits.Two;

            // The parity numbers of the Kermit settings (0 none, 1 odd, 2 even, 3 mark, 4 space)
            // are those of Parity.
            port.Parity = (Parity)parity;

            port.WriteTimeout = CONNECT_TIMEOUT * 1000;

            try
            {
                port.Open();
                Thread.Sleep(SLEEP_LEVEL_1);
                RefreshSerialPortInput(port);
                string response = port.ReadExisting();

                // Each pass sends 'exit' and waits 2000 ms plus the 3000 ms of
                // RefreshSerialPortInput. With no prompt, the search gives up after about 3.5 s +
                // 5 × 5 s = 28.5 s, and the read after the fifth 'exit' is still checked below.
                for (int i = 0; i < CONNECT_TIMEOUT; i++)
                {
                    if (response.Contains("mu320 login:"))
                        break;

                    port.WriteLine("exit");
                    Thread.Sleep(SLEEP_LEVEL_2);
                    RefreshSerialPortInput(port);
                    response = port.ReadExisting();
                }

                if (response.Contains("mu320 login:"))
                {
                    //Send Credentials
                    port.WriteLine(user);
                    Thread.Sleep(SLEEP_LEVEL_1);
                    port.WriteLine(password);
                    Thread.Sleep(SLEEP_LEVEL_2);
                    response = port.ReadExisting();

                    // The reply to the password is read once, after a 2000 ms wait, and the ready
                    // text in it is taken as a successful login.
                    if (response.Contains("KERMIT READY TO SERVE"))
                    {
                        return Regex.Matches(response, "KERMIT READY TO SERVE").Count > 0 ? MUResult.Success : MUResult.FailedToConnect;
                    }
                    else
                    {
                        // Otherwise the port is polled six times (CONNECT_TIMEOUT + 1), 500 ms
                        // apart, for the rejection text; each ReadExisting returns only what
                        // arrived since the last read. Without that text the outcome is
                        // FailedToConnect, even when nothing was received.
                        int i = 0;
                        int times = CONNECT_TIMEOUT + 1;
                        bool fail = false;
                        while (!(fail) && i < times)
                        {
                            Thread.Sleep(SLEEP_LEVEL_1);
                            i++;
                            response = port.ReadExisting();
                            fail = response.Contains("Login incorrect");
                        }
                        if (fail)
                            return MUResult.InvalidUserOrPassword;
                        else
                            return MUResult.FailedToConnect;
                    }
                }

                return MUResult.FailedToConnect;
            }
            catch (Exception ex)
            {
                // Any exception from opening, writing or reading, such as a write timing out after
                // 5000 ms, is logged and reported as a failed connection.
                logger.ErrorException($"Unable to connect to serial port {port.PortName}.", ex);
                return MUResult.FailedToConnect;
            }
            finally
            {
                port.Close();
            }
        }

        public KermitMU320Connection(int port, string user, string password, uint baud, int dataBits, int parity, int stopBits)
            : base(port, string.Empty, string.Empty, baud, dataBits, parity, stopBits)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>
        /// Writes the single byte 0x03 three times, pausing 500, 500 and 2000 ms (3000 ms in all),
        /// before the caller reads whatever the device has produced by then.
        /// </summary>
        private static void RefreshSerialPortInput(SerialPort serialPort)
        {
            serialPort.Write(new byte[] { 0x03 }, 0, 1);
            Thread.Sleep(SLEEP_LEVEL_1);
            serialPort.Write(new byte[] { 0x03 }, 0, 1);
            Thread.Sleep(SLEEP_LEVEL_1);
            serialPort.Write(new byte[] { 0x03 }, 0, 1);
            Thread.Sleep(SLEEP_LEVEL_2);
        }

        public MUResult ReceiveConfiguration()
        {
            try
            {
                if (IsConnected)
                {
                    string errorMessage = string.Empty;

                    // The device command runs first; cfg.tar is fetched into Constants.TEMP_PATH
                    // only after the command succeeds.
                    Result result = RunCommand("sudo downloadconfig", ref errorMessage);
                    if (result != Result.Success)
                    {
                        string message = $"Unable to receive configuration. Error: '{errorMessage}'";
                        logger.Error(message);
                        return result;
                    }
                    result = ReceiveFile("cfg.tar", System.IO.Path.Combine(Constants.TEMP_PATH, "cfg.tar"));
                    return result;
                }
                else
                {
                    return MUResult.NotConnected;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error downloading file", ex);
                // After an exception the link state decides the outcome: Fail while still
                // connected, NotConnected once the link has dropped.
                return IsConnected ? MUResult.Fail : MUResult.NotConnected;
            }
        }

        public MUResult SendConfiguration(string fileName)
        {
            try
            {
                if (IsConnected)
                {
                    string[] parts = "cfg.tar".Split('.');
                    string firstPart = parts[0];
                    // Splitting 'cfg.tar' at '.' gives 'cfg', so the remote name is 'cfg', then
                    // the local time in _ddMMyyyy_HHmmss form, then '.tar'. The same name goes to
                    // updateconfig, so the command targets exactly the uploaded file.
                    string lastPart = $"{firstPart}{DateTime.Now.ToString("_ddMMyyyy_HHmmss")}.tar";
                    Result result = SendFile(lastPart, fileName);
                    if (result != Result.Success)
                    {
                        string message = $"Error uploading file";
                        logger.Error(message);
                        return result;
                    }
                    string errorMessage = string.Empty;
                    // An updateconfig failure is logged, and its result is still returned to the
                    // caller.
                    result = RunCommand($"sudo updateconfig {lastPart}", ref errorMessage);
                    if (result != Result.Success)
                    {
                        string message = $"Error uploading file: '{errorMessage}'";
                        logger.Error(message);
                    }
                    return result;
                }
                else
                {
                    return MUResult.NotConnected;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error uploading file", ex);
                return IsConnected ? MUResult.Fail : MUResult.NotConnected;
            }
        }

        public bool IsEquipmentAlive(int timeout = 60000)
        {
            bool result;
            try
            {
                // Reachability is judged by running the shell command true over the Kermit link;
                // only Success counts, and any exception counts as not alive.
                result = RunCommand("true").Result == Result.Success;
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
}
