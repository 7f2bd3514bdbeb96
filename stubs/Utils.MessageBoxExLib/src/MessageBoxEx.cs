// Stand-in for the outside Utils.MessageBoxExLib library (no package serves it): only the members
// that MU320Configurator.View.MessageBoxService calls, written from its callers. It shows the
// Windows Forms message box, owned by the window given to Show, and answers with the name of the
// button pressed ("Ok", "Cancel", "Yes", "No", "Abort", "Retry", "Ignore").
using System.Windows.Forms;

namespace Utils.MessageBoxExLib
{
    /// <summary>
    /// The symbol the message box shows.
    /// </summary>
    public enum MessageBoxExIcon
    {
        None,
        Error,
        Information,
        Question
    }

    /// <summary>
    /// Creates the message boxes.
    /// </summary>
    public static class MessageBoxExManager
    {
        public static MessageBoxEx CreateMessageBox()
        {
            return new MessageBoxEx();
        }
    }

    /// <summary>
    /// A message box: set its text, caption, icon and buttons, then Show it.
    /// </summary>
    public class MessageBoxEx
    {
        private MessageBoxButtons buttons = MessageBoxButtons.OK;

        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxExIcon Icon { get; set; }

        /// <summary>
        /// Keeps the box above every window. A Windows Forms message box that has an owner is kept
        /// above its owner only, so this applies to a box shown without owner.
        /// </summary>
        public bool TopMost { get; set; }

        /// <summary>
        /// The buttons the box offers.
        /// </summary>
        public void AddButtons(MessageBoxButtons buttons)
        {
            this.buttons = buttons;
        }

        /// <summary>
        /// Shows the box modal to owner (or alone when owner is null) and returns the name of the
        /// button pressed; closing the box counts as "Cancel".
        /// </summary>
        public string Show(IWin32Window owner)
        {
            MessageBoxIcon icon = Icon == MessageBoxExIcon.Error ? MessageBoxIcon.Error
                : Icon == MessageBoxExIcon.Information ? MessageBoxIcon.Information
                : Icon == MessageBoxExIcon.Question ? MessageBoxIcon.Question
                : MessageBoxIcon.None;

            DialogResult result = owner != null
                ? MessageBox.Show(owner, Text, Caption, buttons, icon)
                : MessageBox.Show(Text, Caption, buttons, icon, MessageBoxDefaultButton.Button1,
                    TopMost ? MessageBoxOptions.DefaultDesktopOnly : 0);

            switch (result)
            {
                case DialogResult.OK:
                    return "Ok";
                case DialogResult.Yes:
                case DialogResult.No:
                case DialogResult.Abort:
                case DialogResult.Retry:
                case DialogResult.Ignore:
                    return result.ToString();
                default:
                    return "Cancel";
            }
        }
    }
}
