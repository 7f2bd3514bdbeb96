/*
 * Hosts one binary board's output editors as children of BinaryPanel and relays their edit, OK and
 * Cancel actions to a BinaryBoardViewModel and to its own listeners. The constructor creates the
 * view model, makes it the data context and forwards its EditStarted and EditEnded events.
 * BuildView must then be called to create one BinaryOutputComponent per LogicOutputs entry.
 * Dispose releases the children and the view model subscriptions.
 */
using Components.Base.Model;
using Components.Logic.Model;
using Components.Logic.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Services;
using Components.Logic.Commands;

namespace Components.Logic.View
{
    ///<summary>
    /// Interaction logic for BinaryBoardComponent.xaml
    ///</summary>
    public partial class BinaryBoardComponent : UserControl, IDisposable
    {
        public BinaryBoardViewModel bbViewModel;
        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers never throws.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CancelButtonClicked = (e, o) => { };
        public event EventHandler<EventArgs> EditEnded = (e, o) => { };
        public event EventHandler<EventArgs> EditStarted = (e, o) => { };
        public event EventHandler<RoutedEventArgs> OkButtonClicked = (e, o) => { };
        /// <summary>
        /// Rebuilt on every access from the panel's current children in panel order, skipping any
        /// child of another type.
        /// </summary>
        private List<BinaryOutputComponent> BinaryOutputs
        {
                get
                {
                    return BinaryPanel.Children.OfType<BinaryOutputComponent>().ToList();
                }
        }

        /// <summary>
        /// One flag per output in panel order, the same indexing that SetIsCommandOnly uses.
        /// </summary>
        public List<bool> IsCommandOnly
        {
            get
            {
                List<bool> list = new List<bool>();
                foreach(BinaryOutputComponent bc in BinaryOutputs)
                {
                    list.Add(bc.IsCommandOnly);
                }
                return list;
            }
        }

        public string Slot
        {
            get
            {
                return bbViewModel.Slot;
            }          
        }

        public BinaryBoardComponent(string slot, string cortec, string boardModel)
        {
            InitializeComponent();

            bbViewModel = new BinaryBoardViewModel(slot, cortec, boardModel);

            DataContext = bbViewModel;

            //Hook into viewmodels edit events
            bbViewModel.EditEnded += new EventHandler<EventArgs>(RaiseEditEnded);
            bbViewModel.EditStarted += new EventHandler<EventArgs>(RaiseEditStarted);          
        }

        /// <summary>
        /// Any earlier children are disposed and removed first, so calling this again replaces the
        /// outputs instead of appending to them. Each child's Load runs only after its view model
        /// has received both the output and the board's LogicLnList.
        /// </summary>
        public void BuildView()
        {
            DisposeChildren();

            for (int i = 0; i < bbViewModel.LogicOutputs.Count; i++)
            {                
                BinaryOutputComponent boc = new BinaryOutputComponent(bbViewModel.LogicOutputs[i].FormType);

                boc.boViewModel.Load(bbViewModel.LogicOutputs[i]);
                boc.boViewModel.LogicLnList = bbViewModel.LogicLnList;
                boc.Load();

                BinaryPanel.Children.Add(boc);
            }
        }

        public void SetIsCommandOnly(List<bool> list)
        {
            List<BinaryOutputComponent> binaryOutputs = BinaryOutputs;
            // Flags pair with outputs by index and any surplus on either side is ignored. For
            // example, with 3 outputs and 5 flags only the first 3 flags are used.
            int length = Math.Min(binaryOutputs.Count, list.Count);
            for (int i = 0; i < length; i++)
            {
                binaryOutputs[i].IsCommandOnly = list[i];
            }
        }
        
        private void DisposeChildren()
        {
            foreach (BinaryOutputComponent boc in BinaryOutputs)
            {
                // Children are disposed before Clear, since afterwards BinaryOutputs would no
                // longer find them.
                boc.Dispose();
            }

            // Clear the container, this will remove all the items from memory.
            BinaryPanel.Children.Clear();
        }

        public void UpdateHeight(double height)
        {
            bbViewModel.HeightBoard = height;
        }

        private bool Validate()
        {
            // All stops at the first output that fails, so later outputs are not checked; an empty
            // panel counts as valid.
            return BinaryOutputs.All(binaryOutput => binaryOutput.Validate());
        }

        private void OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            // A failed check saves nothing and raises no event.
            if (!Validate())
            {
                return;
            }

            foreach (BinaryOutputComponent boc in BinaryOutputs)
            {
                boc.Save();
            }

            // Outputs save first, then the view model completes its OK step, and only then are
            // listeners told.
            bbViewModel.OkButtonClick();
            OkButtonClicked(this, e);
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // The view model decides whether the cancel goes ahead; if it refuses, no output is
            // reloaded and no event is raised.
            if (!bbViewModel.CancelButtonClick())
            {
                return;
            }

            foreach (BinaryOutputComponent boc in BinaryOutputs)
            {
                boc.Load();
            }

            CancelButtonClicked(this, e);
        }

        private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Any keyboard focus entering the control counts as the start of an edit.
            RaiseEditStarted(sender, e);
        }

        private void RaiseEditEnded(object sender, EventArgs e)
        {
            // Re-raised with this control as sender, so listeners see the board rather than the
            // view model.
            EditEnded(this, new EventArgs());
        }

        private void RaiseEditStarted(object sender, EventArgs e)
        {
            EditStarted(this, new EventArgs());
        }

        public void Refresh()
        {
            foreach (BinaryOutputComponent boc in BinaryOutputs)
            {
                boc.Refresh();
            }
        }

        public void Dispose()
        {
            DisposeChildren();
            // Removing a newly created delegate works because delegates compare equal when they
            // wrap the same method on the same target.
            bbViewModel.EditEnded -= new EventHandler<EventArgs>(RaiseEditEnded);
            bbViewModel.EditStarted -= new EventHandler<EventArgs>(RaiseEditStarted);
            bbViewModel.UnregisterEvents();
        }
    }
}
