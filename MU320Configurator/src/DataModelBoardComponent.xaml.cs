/*
 * Edits a board of logic equations. BuildView replaces the panel's children with one
 * GenericOutputComponent per equation, each given the board's shared LogicLnList. OK saves every
 * component and the prefix, raising UpdatedPrefix when SavePrefix returns true, then calls
 * OkButtonClick. Cancel, when the view model allows it, reloads every component and the prefix.
 * Dispose removes the children and detaches from the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Components.Logic.View;
using MU320Configurator.ViewModel;
using System.Text.RegularExpressions;
using Components.Base.ViewModel;

namespace MU320Configurator.View {

    public partial class DataModelBoardComponent : UserControl, IDisposable {
        public DataModelBoardViewModel dmbViewModel = new DataModelBoardViewModel();
        public event EventHandler<EventArgs> EditEnded = delegate { };
        public event EventHandler<EventArgs> EditStarted = delegate { };
        public event EventHandler UpdatedPrefix = delegate { };
        /// <summary>
        /// Holds the last accepted text per TextBox Name and is used to roll back a rejected edit;
        /// boxes sharing a Name share an entry.
        /// </summary>
        private Dictionary<string, string> previousText = new Dictionary<string, string>();

        /// <summary>
        /// A new list is built on every read, so DisposeChildren can dispose items while looping.
        /// Children of any other type are left out.
        /// </summary>
        private List<GenericOutputComponent> Components {
            get {
                return DataModelPanel.Children.OfType<GenericOutputComponent>().ToList();
            }
        }

        public DataModelBoardComponent() {
            InitializeComponent();            

            this.DataContext = dmbViewModel;
            dmbViewModel.EditEnded += RaiseEditEnded;
            dmbViewModel.EditStarted += RaiseEditStarted;
        }

        public void BuildView() {
            // Replaced components are disposed and removed first, so each build starts from an
            // empty panel.
            DisposeChildren();
            for (int i = 0; i < dmbViewModel.LogicEquations.Count; i++) {
                GenericOutputComponent goComponent = new GenericOutputComponent();
                goComponent.goViewModel.Load(dmbViewModel.LogicEquations[i]);
                goComponent.goViewModel.LogicLnList = dmbViewModel.LogicLnList;
                // Load runs only after the equation and LogicLnList are both set.
                goComponent.Load();
                DataModelPanel.Children.Add(goComponent);
            }
        }

        private void DisposeChildren() {
            foreach(GenericOutputComponent component in this.Components) {
                component.Dispose();
            }
            DataModelPanel.Children.Clear();
        }

        public void Refresh() {
            foreach(GenericOutputComponent component in this.Components) {
                component.Refresh();
            }
        }

        public void UpdateHeight(double height) {
            dmbViewModel.HeightBoard = height;
        }

        private void OnButtonOKClick(object sender, RoutedEventArgs e) {
            foreach(GenericOutputComponent component in this.Components) {
                component.Save();
            }

            if (dmbViewModel.SavePrefix()) {
                // Raised with null arguments, and only when SavePrefix returns true.
                UpdatedPrefix(this, null);
            }

            dmbViewModel.OkButtonClick();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e) {
            // If CancelButtonClick returns false, nothing is reloaded and the current edits stay
            // on screen.
            if (!dmbViewModel.CancelButtonClick()) {
                return;
            }
            foreach(GenericOutputComponent component in this.Components) {
                component.Load();
            }
            dmbViewModel.LoadPrefix();
        }

        private void textbox_TextChanged(object sender, TextChangedEventArgs e) {
            // Accepts text that starts with a letter followed only by letters, digits or
            // underscores: "a1_b" passes, while "1ab" and "a-b" fail. Empty text is always
            // accepted by the check below.
            Regex r = new Regex("^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");
            TextBox textbox = sender as TextBox;

            if ((!string.IsNullOrEmpty(textbox.Text)) && (!r.IsMatch(textbox.Text))) {
                //Reset to previous text
                textbox.Text = previousText.ContainsKey(textbox.Name) ? previousText[textbox.Name] : "";
                textbox.SelectionStart = textbox.Text.Length;
                e.Handled = true;
            } else {
                previousText[textbox.Name] = textbox.Text;
            }
        }

        /// <summary>
        /// Disposes the child components and detaches both event handlers before the view model
        /// unregisters its own events.
        /// </summary>
        public void Dispose() {
            DisposeChildren();
            dmbViewModel.EditEnded -= RaiseEditEnded;
            dmbViewModel.EditStarted -= RaiseEditStarted;
            dmbViewModel.UnregisterEvents();
        }

        /// <summary>
        /// Any keyboard focus entering the control counts as the start of an edit.
        /// </summary>
        private void UserControl_GotKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e) {
            RaiseEditStarted(sender, e);
        }

        /// <summary>
        /// Re-raised with this control as sender and fresh EventArgs; the original arguments are
        /// dropped.
        /// </summary>
        private void RaiseEditEnded(object sender, EventArgs e) {
            EditEnded(this, new EventArgs());
        }

        private void RaiseEditStarted(object sender, EventArgs e) {
            EditStarted(this, new EventArgs());
        }
    }
}
