/*
 * Implements the application's message and file-dialog service. Each message method builds a new
 * MessageBoxEx with an empty caption, an icon for its kind and the TopMost flag, then shows it
 * over the current main window, but only when that window is a MainWindow or a StartWindow. The
 * clicked button comes back as a string, which GetResult turns into a Services.MessageBoxResult.
 * The open, save and folder dialogs return the chosen path, or an empty string when the user backs
 * out.
 */
using System;
using System.Windows;
using Services;
using System.Windows.Forms;
using ResourcesLanguage;
using Microsoft.Win32;
using Utils.MessageBoxExLib;
using Application = System.Windows.Application;
using MessageBoxResult = Services.MessageBoxResult;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace MU320Configurator.View
{
    /// <summary>
    /// Service used only on MU320ExtendedConfigurator
    /// </summary>
    class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="message">The message.</param>
        void IMessageBoxService.ShowErrorMessage(string message)
        {
            // A fresh box is built on every call. The same setup appears in all four message
            // methods; only the buttons and the icon differ.
            MessageBoxEx messageBox = MessageBoxExManager.CreateMessageBox();
            messageBox.AddButtons(MessageBoxButtons.OK);
            messageBox.Caption = string.Empty;
            messageBox.Text = message;
            messageBox.Icon = MessageBoxExIcon.Error;
            messageBox.TopMost = true;
            // The box appears only for these two window types. With any other main window, or a
            // null one, nothing is shown and the message is silently dropped.
            if (Application.Current.MainWindow is MainWindow)
            {
                messageBox.Show((MainWindow)Application.Current.MainWindow);
            }
            else if (Application.Current.MainWindow is StartWindow)
            {
                messageBox.Show((StartWindow)Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Shows the info message.
        /// </summary>
        /// <param name="message">The message.</param>
        void IMessageBoxService.ShowInfoMessage(string message)
        {
            // Same as ShowErrorMessage apart from the Information icon. Nothing is returned, so
            // the caller cannot tell whether the box was shown.
            MessageBoxEx messageBox = MessageBoxExManager.CreateMessageBox();
            messageBox.AddButtons(MessageBoxButtons.OK);
            messageBox.Caption = string.Empty;
            messageBox.Text = message;
            messageBox.Icon = MessageBoxExIcon.Information;
            messageBox.TopMost = true;
            if (Application.Current.MainWindow is MainWindow)
            {
                messageBox.Show((MainWindow)Application.Current.MainWindow);
            }
            else if (Application.Current.MainWindow is StartWindow)
            {
                messageBox.Show((StartWindow)Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Shows the confirmation message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        MessageBoxResult IMessageBoxService.ShowConfirmationMessage(string message)
        {
            MessageBoxEx messageBox = MessageBoxExManager.CreateMessageBox();
            messageBox.AddButtons(MessageBoxButtons.OKCancel);
            messageBox.Caption = string.Empty;
            messageBox.Text = message;
            messageBox.Icon = MessageBoxExIcon.Question;
            messageBox.TopMost = true;
            if (Application.Current.MainWindow is MainWindow)
            {
                // Show returns the clicked button's result as a string; GetResult maps it to the
                // service's enum.
                return GetResult(messageBox.Show((MainWindow)Application.Current.MainWindow));
            }
            else if (Application.Current.MainWindow is StartWindow)
            {
                return GetResult(messageBox.Show((StartWindow)Application.Current.MainWindow));
            }

            // Reached only when no box could be shown. Cancel makes the confirmation count as
            // declined.
            return MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Shows the question message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="showCancel">if set to <c>true</c> [show cancel].</param>
        /// <returns></returns>
        MessageBoxResult IMessageBoxService.ShowQuestionMessage(string message, bool showCancel)
        {
            // Shows Yes and No, plus Cancel when showCancel is set.
            MessageBoxEx messageBox = MessageBoxExManager.CreateMessageBox();
            // With showCancel set, closing the box can also yield Cancel, so callers must handle
            // three outcomes rather than two.
            messageBox.AddButtons(showCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo);
            messageBox.Caption = string.Empty;
            messageBox.Text = message;
            messageBox.Icon = MessageBoxExIcon.Question;
            messageBox.TopMost = true;
            if (Application.Current.MainWindow is MainWindow)
            {
                return GetResult(messageBox.Show((MainWindow)Application.Current.MainWindow));
            }
            else if (Application.Current.MainWindow is StartWindow)
            {
                return GetResult(messageBox.Show((StartWindow)Application.Current.MainWindow));
            }

            // The fallback is No even when showCancel is true, so an unshown question reads as a
            // refusal, not a cancel.
            return MessageBoxResult.No;
        }

        /// <summary>
        /// Converts the result of MessageBoxExButtonManager.GetDialogResult to Services.MessageBoxResult
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private MessageBoxResult GetResult(string result)
        {
            // Matching is exact and case-sensitive. Any string not listed, including null, falls
            // through to the default and is treated as Cancel.
            switch (result)
            {
                case "Abort":
                    return MessageBoxResult.Abort;
                case "Cancel":
                    return MessageBoxResult.Cancel;
                case "Ignore":
                    return MessageBoxResult.Ignore;
                case "No":
                    return MessageBoxResult.No;
                case "Ok":
                    return MessageBoxResult.Ok;
                case "Retry":
                    return MessageBoxResult.Retry;
                case "Timeout":
                    return MessageBoxResult.Timeout;
                case "Yes":
                    return MessageBoxResult.Yes;
                default:
                    return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Opens the file dialog.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        string IMessageBoxService.OpenFileDialog(string extension, string filter)
        {
            // DefaultExt is appended when the user types a file name without an extension. The
            // filter uses the usual "Description|pattern" pairs.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = extension;
            dlg.Filter = filter;

            bool? result = dlg.ShowDialog();

            // ShowDialog returns true only when the user confirmed a file. Any other outcome gives
            // an empty string, which callers must test for.
            if (result.Value)
                return dlg.FileName;
            else return "";
        }

        /// <summary>
        /// Saves the file dialog.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="defaultName">Default the name.</param>
        /// <param name="defaultDirectory">The default directory.</param>
        /// <returns></returns>
        string IMessageBoxService.SaveFileDialog(string extension, string filter, string defaultName, string defaultDirectory)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // defaultName and defaultDirectory prefill the dialog, so the user can accept a
            // suggested file location with one click.
            dlg.FileName = defaultName;
            dlg.InitialDirectory = defaultDirectory;
            dlg.DefaultExt = extension;
            dlg.Filter = filter;

            bool? result = dlg.ShowDialog();

            // As in OpenFileDialog, a cancelled dialog yields an empty string, never null.
            if (result.Value)
                return dlg.FileName;
            else return "";
        }

        /// <summary>
        /// Uses the Windows Forms folder browser, because the WPF dialog namespace used above has
        /// no folder picker here.
        /// </summary>
        string IMessageBoxService.SelectFolderDialog(string defaultDirectory)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            // Rooting at the Desktop keeps the whole tree reachable. SelectedPath then preselects
            // defaultDirectory when that folder exists.
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            dialog.SelectedPath = defaultDirectory;
            // The main window is used as owner when it can serve as one.
            DialogResult result = dialog.ShowDialog(Application.Current.MainWindow as IWin32Window);
            // Any result other than OK, such as Cancel, yields string.Empty, matching the file
            // dialogs' convention.
            return result == DialogResult.OK ? dialog.SelectedPath : string.Empty;
        }
    }
}
