using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.Base.View
{
    /// <summary>
    /// Base of the editor views whose OK and Cancel buttons (named button_Ok and button_Cancel)
    /// are enabled while an edit is open: the first change opens it, OK or Cancel closes it, and
    /// the view's owner hears both.
    /// </summary>
    public class EditorUserControl : UserControl
    {
        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;

        private bool editing;

        /// <summary>
        /// Opens the edit on the first change; later changes keep it open.
        /// </summary>
        protected void StartEdit()
        {
            if (editing)
                return;

            SetEditing(true);
            EditStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the edit (after OK saved it, or on Cancel); the view shows again what the
        /// configuration holds.
        /// </summary>
        protected void EndEdit()
        {
            Reload();
            SetEditing(false);
            EditEnded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows what the configuration holds; nothing here.
        /// </summary>
        protected virtual void Reload()
        {
        }

        private void SetEditing(bool value)
        {
            editing = value;
            ((UIElement)FindName("button_Ok")).IsEnabled = ((UIElement)FindName("button_Cancel")).IsEnabled = value;
        }
    }
}
