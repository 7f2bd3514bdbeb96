using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Base.Objects;
using Components.Base.ViewModel;

namespace Components.Base.View
{
    /// <summary>
    /// Edits the user labels of a list of binary objects (name and label per row).
    /// </summary>
    public partial class UserLabelUserControl : UserControl
    {
        public event EventHandler<EventArgs> EditStarted;

        private static readonly Regex notAllowed = new Regex("[^a-zA-Z0-9_]");

        private string previousText = string.Empty;

        /// <summary>
        /// Characters a label takes at most; 0 sets no limit.
        /// </summary>
        public int MaxLength { get; set; }

        public UserLabelUserControl()
        {
            InitializeComponent();
            column_UserLabel.Header = Properties.Resources.User_Label;
        }

        /// <summary>
        /// Shows the objects; header names the column of their names.
        /// </summary>
        public void Load(string header, IEnumerable<BinaryObject> data)
        {
            previousText = string.Empty;
            column_Input.Header = header;
            listview_data.ItemsSource = data;
        }

        /// <summary>
        /// Releases the objects shown.
        /// </summary>
        public void Dispose()
        {
            listview_data.ItemsSource = null;
        }

        /// <summary>
        /// A label takes letters, digits and underscore; other input is undone.
        /// </summary>
        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.ToolTip = Common.GetNameToolTip();
            if (notAllowed.IsMatch(textBox.Text))
            {
                textBox.Text = previousText;
                textBox.SelectionStart = textBox.Text.Length;
            }
            else
            {
                previousText = textBox.Text;
            }
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            EditStarted?.Invoke(this, new EventArgs());
        }
    }
}
