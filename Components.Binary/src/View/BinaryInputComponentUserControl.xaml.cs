/*
 * Presents the binary input rows through its view model and filters what users type into the
 * grid's text boxes. When a box's text contains a character outside its allowed set, it reverts to
 * the last accepted text for that box and row. Timer boxes also report to the view model whether
 * they are empty. The view model's edit events are re-raised with this control as the sender.
 * Clicking an "all" check box enables or disables one timer kind on every row. Load clears the
 * rollback cache before handing over a new collection, and Dispose detaches the control from the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Components.Base.Objects;
using Components.Binary.ViewModel;
using Components.Base.Properties;
using System.Text.RegularExpressions;

namespace Components.Binary.View
{
	public partial class BinaryInputComponentUserControl : UserControl
	{
		/// <summary>
		/// Both events start with an empty delegate, so raising them needs no null check.
		/// </summary>
		public event EventHandler<EventArgs> EditEnded = delegate { };
		public event EventHandler<EventArgs> EditStarted = delegate { };

		/// <summary>
		/// Holds the last text that passed the filter, keyed by text box name and the row item
		/// bound as its DataContext; a rejected edit is rolled back to this text.
		/// </summary>
		private Dictionary<Tuple<string, object>, string> previousText;
		public BinaryInputComponentViewModel binaryInputViewModel = new BinaryInputComponentViewModel();

		/// <summary>
		/// Characters a user label takes at most; 0 sets no limit.
		/// </summary>
		public int UserLabelMaxLength { get; set; }

		public BinaryInputComponentUserControl()
		{
			InitializeComponent();
			this.DataContext = binaryInputViewModel;
			// View-model edit notifications are forwarded as this control's own events.
			binaryInputViewModel.EditEnded += RaiseEditEnded;
			binaryInputViewModel.EditStarted += RaiseEditStarted;
			previousText = new Dictionary<Tuple<string, object>, string>();
		}

		#region interface methods
		public void Load(ObservableCollection<BinaryInput> data)
		{
			// Cleared first so that row items from an earlier collection cannot supply rollback
			// text.
			previousText.Clear();
			binaryInputViewModel.Load(data);
		}
		#endregion

		#region Private_Methods
		private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Disables ListView control ScrollIntoView 
			e.Handled = true;
		}

		/// <summary>
		/// Picks a pattern of disallowed characters from the box name and updates the row's
		/// empty-time flag for timer boxes, then either accepts or reverts the text.
		/// </summary>
		private void textbox_TextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = sender as TextBox;
			Regex regex;
			var type = string.Empty;

			switch (textBox.Name)
			{
				case "textbox_UserLabel":
					// User labels accept letters, digits and underscore; any other character
					// matches and is rejected.
					regex = new Regex("[^a-zA-Z0-9_]");
					break;
				case "textbox_DebounceTime":
				case "textbox_DebounceTimeGlobal":
					type = "debounceTime";
					regex = new Regex("[^0-9]");
					// The empty flag comes from the raw text; if the text is reverted below, the
					// next TextChanged sets the flag again from the restored text.
					binaryInputViewModel.IsTimeNull(textBox.DataContext, type, textBox.Text);
					break;
				case "textbox_PickupTime":
				case "textbox_PickupTimeGlobal":
					type = "pickupTime";
					regex = new Regex("[^0-9]");
					binaryInputViewModel.IsTimeNull(textBox.DataContext, type, textBox.Text);
					break;
				case "textbox_DropoffTime":
				case "textbox_DropoffTimeGlobal":
					type = "dropoffTime";
					regex = new Regex("[^0-9]");
					binaryInputViewModel.IsTimeNull(textBox.DataContext, type, textBox.Text);
					break;
				default:
					// Any other box is digits-only; with an empty type, IsTimeNull changes no
					// flag.
					regex = new Regex("[^0-9]");
					binaryInputViewModel.IsTimeNull(textBox.DataContext, type, textBox.Text);
					break;
			}

			var textKey = Tuple.Create(textBox.Name, textBox.DataContext);
			// Example: typing "12a" into a debounce box matches [^0-9], so the text returns to the
			// last accepted "12". Empty text is always accepted and stored.
			if (!string.IsNullOrEmpty(textBox.Text) &&
				regex.IsMatch(textBox.Text))
			{
				// Writing Text raises TextChanged again; the restored text passes the filter, so
				// this does not loop. Entries are keyed by control name and row item, so each row
				// keeps its own entry.
				textBox.Text = previousText.ContainsKey(textKey) ? previousText[textKey] : string.Empty;
				// Puts the caret after the restored text so that typing continues from the end.
				textBox.SelectionStart = textBox.Text.Length;
			}
			else
			{
				previousText[textKey] = textBox.Text;
			}
		}

		/// <summary>
		/// Any keyboard focus inside the control counts as the start of an edit.
		/// </summary>
		private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			RaiseEditStarted(sender, e);
		}

		private void RaiseEditEnded(object sender, EventArgs e)
		{
			EditEnded(this, new EventArgs());
		}

		private void RaiseEditStarted(object sender, EventArgs e)
		{
			EditStarted(this, new EventArgs());
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Unhooks both forwarding handlers and the view model's registrations, so the view model
		/// stops calling into this control.
		/// </summary>
		public void Dispose()
		{
			binaryInputViewModel.EditEnded -= RaiseEditEnded;
			binaryInputViewModel.EditStarted -= RaiseEditStarted;

			binaryInputViewModel.UnregisterEvents();
		}
		#endregion

		private void CheckBoxEnableAllDebounceTimeClick(object sender, RoutedEventArgs e)
		{
			EnableAll(sender, "debounceTime");
		}

		private void CheckBoxEnableAllPickupTimeClick(object sender, RoutedEventArgs e)
		{
			EnableAll(sender, "pickupTime");
		}

		private void CheckBoxEnableAllDropoffTimeClick(object sender, RoutedEventArgs e)
		{
			EnableAll(sender, "dropoffTime");
		}

		/// <summary>
		/// Checking the box enables the timer kind on every row and then copies the global value
		/// into each row. Unchecking only disables the timer and leaves each row's value unchanged.
		/// </summary>
		private void EnableAll(object sender, string type)
		{
			var checkbox = (CheckBox)sender;
			// Needs a two-state check box, because IsChecked.Value throws when IsChecked is null.
			if (checkbox.IsChecked.Value)
			{
				binaryInputViewModel.EnableAllInputs(type);
				binaryInputViewModel.ApplyAll(type);
			}
			else
			{
				binaryInputViewModel.EnableAllInputs(type, false);
			}
		}
	}
}
