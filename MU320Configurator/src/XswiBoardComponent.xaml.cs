/*
 * Hosts the editor board for XSWI logic in XSWIPanel, working the same way as the XCBR board but
 * bound to an XSWIBoardViewModel. BuildView creates nine child editors from the view model's items
 * and must run before the OK, Cancel or Refresh handlers touch the child fields. Here the open and
 * close operation editors have the same shape: each pairs a column item with one AND group. The
 * view model's edit events and keyboard focus are re-raised with this control as sender until
 * Dispose detaches them.
 */
using Components.Base.ViewModel;
using Components.Logic.View;
using MU320Configurator.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MU320Configurator.View
{
    /// <summary>
    /// Lógica de interacción para XswiBoardComponent.xaml
    /// </summary>
    public partial class XswiBoardComponent : UserControl, IDisposable
    {
        /// <summary>
        /// Controlador que se lanza cuando el prefijo del ied se actualiza
        /// </summary>
        public event EventHandler UpdatedPrefix = delegate { };
        /// <summary>
        /// The empty delegates let these events be raised safely when nothing has subscribed.
        /// </summary>
        public event EventHandler<EventArgs> EditEnded = delegate { };
        public event EventHandler<EventArgs> EditStarted = delegate { };

        /// <summary>
        /// These fields hold the current child editors for the save, reload and refresh handlers.
        /// They are null until BuildView runs, and each call replaces them.
        /// </summary>
        GenericOutputComponent eehealthInput1, eehealthInput2;
        GenericOutputComponent posInput1, posInput2;
        GenericOutputComponent loc;
        private BlockOutputComponent blkOpn, blkCls;
        private LogicOrAndOutputComponent opOpn;
        private LogicOrAndOutputComponent opCls;

        /// <summary>
        /// Reads XSWIPanel's children afresh each time and keeps only those implementing
        /// IDisposable.
        /// </summary>
        private List<IDisposable> Components
        {
            get
            {
                return XSWIPanel.Children.OfType<IDisposable>().ToList();
            }
        }

        /// <summary>
        /// ViewModel de XSWI
        /// </summary>
        public XSWIBoardViewModel xswiViewModel = new XSWIBoardViewModel();

        /// <summary>
        /// Texto previo en los textbox
        /// </summary>
        Dictionary<string, string> previousText = new Dictionary<string, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public XswiBoardComponent()
        {
            InitializeComponent();

            //Asignamos los ViewModel a los headers
            this.DataContext = xswiViewModel;
            // Forwards the view model's edit events with this control as sender. Dispose
            // unsubscribes the same handlers.
            xswiViewModel.EditEnded += RaiseEditEnded;
            xswiViewModel.EditStarted += RaiseEditStarted;
        }

        /// <summary>
        /// Handling this bubbling routed event keeps inner selection changes from reaching
        /// enclosing controls.
        /// </summary>
        private void UserControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Evitar que se propage 
            e.Handled = true;
        }

        /// <summary>
        /// Disposes the previous children, then builds each editor in the order it should appear.
        /// Each editor loads its view model item, receives the shared LogicLnList, loads, and is
        /// added to the panel.
        /// </summary>
        public void BuildView()
        {
            DisposeChildren();

            eehealthInput1 = new GenericOutputComponent();
            eehealthInput1.goViewModel.Load(xswiViewModel.EEHealthInput1);
            eehealthInput1.goViewModel.LogicLnList = xswiViewModel.LogicLnList;
            eehealthInput1.Load();
            XSWIPanel.Children.Add(eehealthInput1);

            eehealthInput2 = new GenericOutputComponent();
            eehealthInput2.goViewModel.Load(xswiViewModel.EEHealthInput2);
            eehealthInput2.goViewModel.LogicLnList = xswiViewModel.LogicLnList;
            eehealthInput2.Load();
            XSWIPanel.Children.Add(eehealthInput2);

            posInput1 = new GenericOutputComponent();
            posInput1.goViewModel.Load(xswiViewModel.PosInput1);
            posInput1.goViewModel.LogicLnList = xswiViewModel.LogicLnList;
            posInput1.Load();
            XSWIPanel.Children.Add(posInput1);

            posInput2 = new GenericOutputComponent();
            posInput2.goViewModel.Load(xswiViewModel.PosInput2);
            posInput2.goViewModel.LogicLnList = xswiViewModel.LogicLnList;
            posInput2.Load();
            XSWIPanel.Children.Add(posInput2);

            loc = new GenericOutputComponent();
            loc.goViewModel.Load(xswiViewModel.Loc);
            loc.goViewModel.LogicLnList = xswiViewModel.LogicLnList;
            loc.Load();
            XSWIPanel.Children.Add(loc);

            blkOpn = new BlockOutputComponent();
            blkOpn.boViewModel.Load(xswiViewModel.BlkOpn);
            blkOpn.boViewModel.LogicLnList = xswiViewModel.LogicLnList;
            blkOpn.Load();
            XSWIPanel.Children.Add(blkOpn);

            blkCls = new BlockOutputComponent();
            blkCls.boViewModel.Load(xswiViewModel.BlkCls);
            blkCls.boViewModel.LogicLnList = xswiViewModel.LogicLnList;
            blkCls.Load();
            XSWIPanel.Children.Add(blkCls);

            // The close editor pairs ClsCol with an AND group of OpCls, BlkCls and Loc, reusing
            // the block and local items loaded above.
            opCls = new LogicOrAndOutputComponent();
            opCls.loaViewModel.Load(xswiViewModel.ClsCol);
            opCls.LoafViewModel.Load(xswiViewModel.OpCls, xswiViewModel.BlkCls, xswiViewModel.Loc);
            opCls.loaViewModel.LogicLnList = xswiViewModel.LogicLnList;
            opCls.Load();
            XSWIPanel.Children.Add(opCls);

            // The open editor mirrors the close editor: OpnCol with an AND group of OpOpn, BlkOpn
            // and Loc, and no second group.
            opOpn = new LogicOrAndOutputComponent();
            opOpn.loaViewModel.Load(xswiViewModel.OpnCol);
            opOpn.LoafViewModel.Load(xswiViewModel.OpOpn, xswiViewModel.BlkOpn, xswiViewModel.Loc);
            opOpn.loaViewModel.LogicLnList = xswiViewModel.LogicLnList;
            opOpn.Load();
            XSWIPanel.Children.Add(opOpn);
        }

        /// <summary>
        /// Disposes the children first, then removes them from the panel.
        /// </summary>
        private void DisposeChildren()
        {
            foreach (IDisposable dis in Components)
                dis.Dispose();

            XSWIPanel.Children.Clear();
        }

        public void UpdateHeight(double height)
        {
            xswiViewModel.HeightBoard = height;
        }

        /// <summary>
        /// A failed check on either block editor aborts the click before anything is saved.
        /// Otherwise all children save, then the prefix. UpdatedPrefix is raised with null args
        /// only when SavePrefix reports true, and the view model's OK handling runs last.
        /// </summary>
        private void OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            if (!Validate())
                return;

            eehealthInput1.Save();
            eehealthInput2.Save();
            posInput1.Save();
            posInput2.Save();
            loc.Save();
            blkOpn.Save();
            blkCls.Save();
            opOpn.Save();
            opCls.Save();

            if (xswiViewModel.SavePrefix())
                UpdatedPrefix(this, null);

            xswiViewModel.OkButtonClick();
        }

        /// <summary>
        /// A false result from CancelButtonClick leaves everything as it is. Otherwise each child
        /// reloads from its view model item, and then the prefix is reloaded.
        /// </summary>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            if (!xswiViewModel.CancelButtonClick())
                return;

            eehealthInput1.Load();
            eehealthInput2.Load();
            posInput1.Load();
            posInput2.Load();
            loc.Load();
            blkOpn.Load();
            blkCls.Load();
            opOpn.Load();
            opCls.Load();

            xswiViewModel.LoadPrefix();
        }

        public void Refresh()
        {
            eehealthInput1.Refresh();
            eehealthInput2.Refresh();
            posInput1.Refresh();
            posInput2.Refresh();
            loc.Refresh();
            blkOpn.Refresh();
            blkCls.Refresh();
            opOpn.Refresh();
            opCls.Refresh();
        }

        /// <summary>
        /// Accepts empty text, or text that begins with a letter followed only by letters, digits
        /// or underscores. For example, "Q0" is accepted but "_Q0" is not. Rejected input is
        /// replaced by the last accepted text for the same box Name, or by empty text, and the
        /// replacement re-enters this handler and is stored.
        /// </summary>
        private void textbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var expresion = new Regex("^([a-zA-Z]+[a-zA-Z0-9_]*)${1}");

            TextBox textbox = sender as TextBox;
            if (!string.IsNullOrEmpty(textbox.Text) && !expresion.IsMatch(textbox.Text))
            {
                textbox.Text = previousText.ContainsKey(textbox.Name) ? previousText[textbox.Name] : "";
                // Places the caret after the restored text.
                textbox.SelectionStart = textbox.Text.Length;
                e.Handled = true;
            }

            else
                previousText[textbox.Name] = textbox.Text;
        }

        /// <summary>
        /// Reports keyboard focus moving into the board as the start of an edit.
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
        /// <summary>
        /// Validation covers the two block editors only.
        /// </summary>
        bool Validate()
        {
            return (blkOpn.Validate() && blkCls.Validate());
        }

        /// <summary>
        /// Disposes the children, removes the constructor's two handlers, and has the view model
        /// unregister its events.
        /// </summary>
        public void Dispose()
        {
            DisposeChildren();
            xswiViewModel.EditEnded -= RaiseEditEnded;
            xswiViewModel.EditStarted -= RaiseEditStarted;
            xswiViewModel.UnregisterEvents();
        }
    }
}
