using System.Collections.Generic;
using Services;

namespace MU320Configurator.Tests.ViewModel
{
    /// <summary>
    /// The tests' message box service: answers every question as the test sets, returns the test's
    /// file for a save dialog and keeps the errors shown. Registered in ServiceContainer, where
    /// the view models look it up.
    /// </summary>
    internal class AnsweringMessageBoxService : IMessageBoxService
    {
        private static readonly object registration = new object();
        private static AnsweringMessageBoxService instance;

        public MessageBoxResult Answer = MessageBoxResult.Yes;
        public string SaveFileName = string.Empty;
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// The service, registered and with its answers reset.
        /// </summary>
        public static AnsweringMessageBoxService Registered()
        {
            lock (registration)
            {
                if (instance == null)
                    instance = new AnsweringMessageBoxService();
                // Registered again each time, in case another test registered its own.
                ServiceContainer.Instance.AddService<IMessageBoxService>(instance);
                instance.Answer = MessageBoxResult.Yes;
                instance.SaveFileName = string.Empty;
                instance.Errors.Clear();
                return instance;
            }
        }

        public void ShowErrorMessage(string message) { Errors.Add(message); }
        public void ShowInfoMessage(string message) { }
        public MessageBoxResult ShowConfirmationMessage(string message) { return Answer; }
        public MessageBoxResult ShowQuestionMessage(string message, bool showCancel) { return Answer; }
        public string OpenFileDialog(string extension, string filter) { return string.Empty; }
        public string SaveFileDialog(string extension, string filter, string defaultName, string defaultDirectory) { return SaveFileName; }
        public string SelectFolderDialog(string defaultDirectory) { return string.Empty; }
    }
}
