/*
 * View model for editing one binary board. It exposes a title built from the slot and board model,
 * the board's logic outputs, and OK and Cancel handlers that end the edit. Property setters raise
 * change notifications by property name so bindings update. Load supplies the outputs to show, and
 * Cancel asks for confirmation before ending the edit.
 */
using Components.Base.ViewModel;
using Components.Logic.Model;
using Components.Logic.Properties;
using System.Collections.Generic;
using Services;

namespace Components.Logic.ViewModel
{
    public class BinaryBoardViewModel : ControlViewModelBase
    {
        public List<AbstractLnLogic> LogicLnList { get; set; }

        private string title;
        public string Title
        {
            get { return title; }

            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string slot;
        public string Slot
        {
            get { return slot; }

            set
            {
                slot = value;
                // Title is rebuilt on every Slot change and reads boardModel, which is why the
                // constructor assigns boardModel before Slot. Setting Title raises its own
                // notification before Slot's.
                Title = string.Format("{0} - {1}", string.Format(Resources.Slot, slot), string.Format(Resources.Board, boardModel));
                RaisePropertyChanged("Slot");
            }
        }

        private string cortec;
        public string Cortec
        {
            get { return cortec; }

            set
            {
                cortec = value;
                RaisePropertyChanged("Cortec");
            }
        }

        /// <summary>
        /// Stays null until Load is called; the constructor fills only the private logicOutputs
        /// field, not this property.
        /// </summary>
        public List<LogicOutput> LogicOutputs
        {
            get;
            private set;
        }

        private string boardModel; 
        private bool okCancelEnabled;
        public bool OkCancelEnabled
        {
            get { return okCancelEnabled; }

            set
            {
                okCancelEnabled = value;
                RaisePropertyChanged("OkCancelEnabled");
            }
        }

        private List<LogicOutput> logicOutputs;
        private double heightBoard;

        public double HeightBoard
        {
            get { return heightBoard; }

            set
            {
                heightBoard = value;
                RaisePropertyChanged("HeightBoard");
            }
        }

        public BinaryBoardViewModel(string slot, string cortec, string boardModel)
        {
            this.boardModel = boardModel;
            Slot = slot;
            Cortec = cortec;
            logicOutputs = new List<LogicOutput>();
            OkCancelEnabled = true;
        }

        public void OkButtonClick()
        {
            // Ends the edit without asking for confirmation.
            RaiseEditEnded();
        }

        public bool CancelButtonClick()
        {
            // Only a Yes answer ends the edit and returns true; any other answer leaves editing
            // open and returns false.
            MessageBoxResult result = GetService<IMessageBoxService>().ShowQuestionMessage(Components.LanguageResources.Properties.Resources.Cancel_Edition, false) ;
            if (result == MessageBoxResult.Yes)
            {
                RaiseEditEnded();
                return true;
            }
            else
                return false;

        }

        public void Load(List<LogicOutput> logicOutputs)
        {
            // Stores the caller's list reference as is, without copying it.
            LogicOutputs = logicOutputs;
            
        }
    }
}
