namespace Services
{
    /// <summary>
    /// The answer of a message box.
    /// </summary>
    public enum MessageBoxResult
    {
        Abort,
        Cancel,
        Ignore,
        No,
        Ok,
        Retry,
        Timeout,
        Yes
    }

    /// <summary>
    /// Message boxes and file dialogs, as view models and views ask for them; the program
    /// registers its implementation in the ServiceContainer.
    /// </summary>
    public interface IMessageBoxService
    {
        void ShowErrorMessage(string message);

        void ShowInfoMessage(string message);

        MessageBoxResult ShowConfirmationMessage(string message);

        MessageBoxResult ShowQuestionMessage(string message, bool showCancel = false);

        /// <summary>
        /// The chosen file, or an empty string when cancelled.
        /// </summary>
        string OpenFileDialog(string extension, string filter);

        /// <summary>
        /// The chosen file, or an empty string when cancelled.
        /// </summary>
        string SaveFileDialog(string extension, string filter, string defaultName, string defaultDirectory);

        /// <summary>
        /// The chosen folder, or an empty string when cancelled.
        /// </summary>
        string SelectFolderDialog(string defaultDirectory);
    }
}
