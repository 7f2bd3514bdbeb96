using System.Collections.Concurrent;
using Services;

namespace MU320Configurator.Tests
{
    /// <summary>
    /// The dialog service as the user answers it: keeps the messages shown, answers questions with
    /// Answer and the save dialog with SaveFileName.
    /// </summary>
    internal class MessageBoxRecorder : IMessageBoxService
    {
        public readonly BlockingCollection<string> Errors = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Infos = new BlockingCollection<string>();
        public MessageBoxResult Answer = MessageBoxResult.Yes;
        public string SaveFileName = string.Empty;

        /// <summary>
        /// A new recorder, registered in ServiceContainer, where the view models look the service up.
        /// </summary>
        public static MessageBoxRecorder Register()
        {
            MessageBoxRecorder recorder = new MessageBoxRecorder();
            ServiceContainer.Instance.AddService<IMessageBoxService>(recorder);
            return recorder;
        }

        public void ShowErrorMessage(string message) => Errors.Add(message);

        public void ShowInfoMessage(string message) => Infos.Add(message);

        public MessageBoxResult ShowConfirmationMessage(string message) => Answer;

        public MessageBoxResult ShowQuestionMessage(string message, bool showCancel = false) => Answer;

        public string OpenFileDialog(string extension, string filter) => string.Empty;

        public string SaveFileDialog(string extension, string filter, string defaultName, string defaultDirectory) => SaveFileName;

        public string SelectFolderDialog(string defaultDirectory) => string.Empty;
    }
}
