/*
 * Runs the tool once from the command line: it reads the action, loads the arguments, performs the
 * change or the validation, and prints a single status line. While it works, console output goes
 * to a temporary file, so only the final message reaches standard output.
 */
using NLog;
using System;
using System.IO;

namespace MU320Configurator.AccessControl
{
    class Program
    {
        private static Logger logger = LogManager.GetLogger("AccessControl");

        static void Main(string[] args)
        {
            string additionalMessage = "An illegal operation was performed. ";
            string message = string.Empty;
            string outputLog = ".\\out.txt";
            AccessControl accessControl = new AccessControl();

            try
            {
                using (StreamWriter outputFile = new StreamWriter(outputLog))
                {
                    outputFile.AutoFlush = true;
                    // Anything the called code writes to Console lands in out.txt, which is
                    // deleted in finally.
                    Console.SetOut(outputFile);

                    if (accessControl.ReadAction(args))
                    {
                        // LoadData runs even when ReadAction cleared an invalid action, and its
                        // errors then keep '101: Invalid action'.
                        if (accessControl.LoadData(args))
                        {
                            if (accessControl.Action == Constants.CHANGE_PASS_ACTION)
                            {
                                accessControl.ChangeUserPassword();
                            }
                            else if (accessControl.Action == Constants.VALIDATE_PASS_ACTION)
                            {
                                accessControl.ValidateUserPassword(accessControl.User1, accessControl.Pass1);
                            }
                        }
                    }
                    else
                    {
                        message = Constants.ReadAction[Constants.ACTION_REQUIRED];
                    }
                }

                // Restores real standard output for the one result line.
                using (StreamWriter outputFile = new StreamWriter(Console.OpenStandardOutput()))
                {
                    outputFile.AutoFlush = true;
                    Console.SetOut(outputFile);
                    // The local message is set only when '-action' is missing; otherwise
                    // AccessControl's message is printed.
                    Console.Out.WriteLine(message == string.Empty ? accessControl.Message : message);
                }
            }
            catch (Exception ex)
            {
                // The error goes only to the NLog log, so an exception before the print leaves
                // standard output without a status line.
                logger.Error(string.Format("{0}Reason: {1}", additionalMessage, ex.Message));
            }
            finally
            {
                if (File.Exists(outputLog))
                {
                    File.Delete(outputLog);
                }

                // The exit code is always 0, so callers must read the printed 'code: text' line to
                // learn the outcome.
                Environment.Exit(0);
            }
        }
    }
}
