/*
 * Reads the mode and behaviour of the BASE and CTRL logical devices, plus a simulated GOOSE flag,
 * into the static GeneralStatus holder. ReadGeneralStatus runs a fixed muget command that writes a
 * file named behavior on the device, copies it to the temp folder and matches exact keys from its
 * key=value lines. Every successful parse starts from reset values, so a key missing from the file
 * reads as 0 or false. Disconnects and exceptions also reset the holder.
 */
using MU320Configurator.MU320Connections;
using MU320Configurator.Util;
using MU320Configurator.Util.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;

namespace MU320Configurator.Model
{
    public class BinaryGeneralStatus
    {
        public static class GeneralStatus
        {
            /// <summary>
            /// ResetValues assigns new objects through the LD_BASE and LD_CTRL setters, so a caller
            /// holding an older LDevice reference keeps the old values after a reset.
            /// </summary>
            private static LDevice ld_base = new LDevice();
            private static LDevice ld_ctrl = new LDevice();                
            public static LDevice LD_BASE
            {
                get { return ld_base; }
                set { ld_base = value; }
            }
            public static LDevice LD_CTRL
            {
                get { return ld_ctrl; }
                set { ld_ctrl = value; }
            }
            public static bool SimulatedGooseMsg { get; set; }
        }

        public class LDevice
        {
            public int Mode { get; set; }
            public int Behavior { get; set; }
        }
        private static NLog.Logger logger = NLog.LogManager.GetLogger("Model.BinaryGeneralStatus");
        

        /// <summary>
        /// Returns Success, DeviceDisconnected or UnknownError. A failed transfer while still
        /// connected returns the code from ExecuteCommandAndGetFile and leaves the previous values
        /// in place.
        /// </summary>
        public static MUResult ReadGeneralStatus(IMU320Connection connection)
        {
            string filePath = Path.Combine(Constants.TEMP_PATH, Path.GetFileName("behavior"));
            string command = "sudo muget behavior > behavior";
            string responseExpected = string.Empty;
            MUResult retValue = MUResult.UnknownError;
            
            try
            {
                if (connection != null && connection.IsConnected)
                {
                    retValue = EquipmentStatus.ExecuteCommandAndGetFile(filePath, connection, command, responseExpected,"behavior");
                    if(retValue == MUResult.Success)
                    {
                        Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                        // Every line must contain '='; otherwise keyValue[1] throws. A repeated
                        // key makes Add throw. Either case ends in UnknownError with the values
                        // reset. Text after a second '=' on a line is dropped.
                        foreach (var line in File.ReadAllLines(filePath))
                        {
                            var keyValue = line.Split('=');
                            keyValuePairs.Add(keyValue[0], keyValue[1]);
                        }
                        // The reset comes after the file has been read, so values absent from the
                        // file read as 0 or false. Keys not matched below are ignored.
                        ResetValues();
                        foreach (var pair in keyValuePairs)
                        {                          
                            switch (pair.Key)
                            {
                                // BASE
                                case "BASE/LLN0/mod":
                                    BinaryGeneralStatus.GeneralStatus.LD_BASE.Mode = Convert.ToInt32(pair.Value);
                                    break;
                                case "BASE/LLN0/beh":
                                    BinaryGeneralStatus.GeneralStatus.LD_BASE.Behavior = Convert.ToInt32(pair.Value);
                                    break;
                                // CTRL
                                case "CTRL/LLN0/mod":
                                    BinaryGeneralStatus.GeneralStatus.LD_CTRL.Mode = Convert.ToInt32(pair.Value);
                                    break;
                                case "CTRL/LLN0/beh":
                                    BinaryGeneralStatus.GeneralStatus.LD_CTRL.Behavior = Convert.ToInt32(pair.Value);
                                    break;
                                // Simulated GOOSE messages
                                case "BASE/PHD/Sim":
                                    // Only the exact value 1 sets the flag; anything else reads as
                                    // false.
                                    BinaryGeneralStatus.GeneralStatus.SimulatedGooseMsg = pair.Value == "1";
                                    break;
                            }
                        }
                        retValue = MUResult.Success;
                    }
                    else if(!connection.IsConnected)
                    {
                        retValue = MUResult.DeviceDisconnected;
                        ResetValues();
                    }

                }
                else
                {
                    retValue = MUResult.DeviceDisconnected;
                    ResetValues();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException($"{Resources.Unable_to_receive_mod_beh_status}: [{ex.Message}]", ex);
                retValue = MUResult.UnknownError;
                ResetValues();
            }
            return retValue;
        }

        private static void ResetValues()
        {
            GeneralStatus.LD_BASE = new LDevice();
            GeneralStatus.LD_CTRL = new LDevice();
            GeneralStatus.SimulatedGooseMsg = false;
        }
    }
}
