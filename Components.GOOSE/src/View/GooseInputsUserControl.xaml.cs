using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.Base.Objects;
using Components.GOOSE.Model;
using IEC61850.SCL;
using Services;

namespace Components.GOOSE.View
{
    /// <summary>
    /// Edits the GOOSE inputs of the device (the Ind data objects of its GGIO_GOOSE node): the
    /// user label of each, and, from configuration version 6.1 on, the state it takes while it
    /// receives nothing valid. OK keeps them in the configuration and asks the host to update its
    /// status; Cancel shows them as they are again.
    /// </summary>
    public partial class GooseInputsUserControl : UserControl
    {
        private const string GOOSE_LN_TYPE = "GGIO_GOOSE";

        public event EventHandler<EventArgs> EditStarted;
        public event EventHandler<EventArgs> EditEnded;
        public event EventHandler<EventArgs> UpdateStatusRequested;
        public event EventHandler<EventArgs> DataUpdated;

        private readonly tLDevice device;
        private readonly GooseInputDefaultState defaultState;
        private readonly int userLabelMaxLength;
        private List<GooseInputObject> inputs = new List<GooseInputObject>();
        private bool withDefaultState;
        private bool editing;

        /// <summary>
        /// A GOOSE input as the editor shows it: its label and its default state.
        /// </summary>
        public class GooseInputObject : BinaryObject
        {
            public GooseInputObject(tDOI doi, int index) : base(doi, index)
            {
            }

            public int MaxLength { get; set; }
            public string DefaultState { get; set; }
            public string[] States { get { return new[] { "OFF", "ON" }; } }
        }

        public GooseInputsUserControl(tLDevice device, GooseInputDefaultState defaultState, int userLabelMaxLength)
        {
            InitializeComponent();
            this.device = device;
            this.defaultState = defaultState;
            this.userLabelMaxLength = userLabelMaxLength;
            label_Title.Content = LanguageResources.Properties.Resources.GOOSE_Inputs;
            column_UserLabel.Header = Base.Properties.Resources.User_Label;
        }

        /// <summary>
        /// Shows the inputs; a base configuration (6.0) keeps no default states.
        /// </summary>
        public void Load(bool isBaseConfigVersion)
        {
            withDefaultState = !isBaseConfigVersion && defaultState != null;
            column_DefaultState.Width = withDefaultState ? double.NaN : 0;

            tLN ln = device != null && device.LN != null ? device.LN.FirstOrDefault(o => o.lnType == GOOSE_LN_TYPE) : null;
            inputs = ln != null && ln.DOI != null
                ? ln.DOI.Select(o => new { DOI = o, Index = IEC61850.Util.Utility.GetIndIndex(o.name) })
                    .Where(o => o.Index > 0)
                    .Select(o => new GooseInputObject(o.DOI, o.Index)
                    {
                        Input = o.DOI.name,
                        MaxLength = userLabelMaxLength,
                        DefaultState = withDefaultState && o.Index <= defaultState.States.Count ? defaultState.States[o.Index - 1] : null
                    }).ToList()
                : new List<GooseInputObject>();

            editing = false;
            button_Ok.IsEnabled = button_Cancel.IsEnabled = false;
            listview_Inputs.ItemsSource = inputs;
        }

        public void Dispose()
        {
            listview_Inputs.ItemsSource = null;
        }

        private void Edited(object sender, RoutedEventArgs e)
        {
            // Values shown while loading are no edition; a change in a focused cell is.
            if (editing || !(e.OriginalSource is FrameworkElement element) || !element.IsKeyboardFocusWithin || element == listview_Inputs)
                return;

            editing = true;
            button_Ok.IsEnabled = button_Cancel.IsEnabled = true;
            EditStarted?.Invoke(this, EventArgs.Empty);
        }

        private void button_Ok_Click(object sender, RoutedEventArgs e)
        {
            if (inputs.Any(o => o.UserLabel.Length > userLabelMaxLength))
            {
                IMessageBoxService messageBox = ServiceContainer.Instance.GetService<IMessageBoxService>();
                if (messageBox != null)
                    messageBox.ShowErrorMessage(Base.Properties.Resources.Invalid_Parameter);
                return;
            }

            foreach (GooseInputObject input in inputs)
            {
                input.Save();
                if (withDefaultState && input.Index <= defaultState.States.Count)
                    defaultState.States[input.Index - 1] = input.DefaultState;
            }

            UpdateStatusRequested?.Invoke(this, EventArgs.Empty);
            DataUpdated?.Invoke(this, EventArgs.Empty);
            EndEdit();
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEdit();
        }

        private void EndEdit()
        {
            Load(!withDefaultState);
            EditEnded?.Invoke(this, EventArgs.Empty);
        }
    }
}
