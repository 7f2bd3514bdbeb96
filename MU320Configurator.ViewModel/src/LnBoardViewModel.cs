using Components.Base.ViewModel;
using Components.IEC61850.Base;
using Components.Logic.Model;
using IEC61850.SCL;
using MU320Configurator.Model;
using NLog;
using Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Properties = MU320Configurator.Util.Properties;

namespace MU320Configurator.ViewModel
{
    /// <summary>
    /// What the logic boards of one logical node (XCBR, XSWI, SIMG/SIML) share: the node's logic,
    /// the list of nodes its inputs are picked from, and the node's prefix, which the user may
    /// rename. The equations themselves are edited and saved by the board's components.
    /// </summary>
    public abstract class LnBoardViewModel : ControlViewModelBase
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.LnBoardViewModel");

        private string prefix;
        private double heightBoard;

        /// <summary>
        /// The node's logic, shared with the active logic configuration.
        /// </summary>
        protected AbstractLnLogic LnLogic { get; private set; }

        #region Properties

        public string PrefixLabel { get { return "Prefix"; } }
        public string OkLabel { get { return Properties.Resources.Ok; } }
        public string CancelLabel { get { return Properties.Resources.Cancel; } }

        /// <summary>
        /// The nodes whose data the equations may take as inputs.
        /// </summary>
        public List<AbstractLnLogic> LogicLnList { get; set; }

        public double HeightBoard
        {
            get { return heightBoard; }
            set
            {
                heightBoard = value;
                RaisePropertyChanged("HeightBoard");
            }
        }

        /// <summary>
        /// The prefix as edited; the node keeps its own until <see cref="SavePrefix"/>.
        /// </summary>
        public string Prefix
        {
            get { return prefix; }
            set
            {
                prefix = value;
                RaisePropertyChanged("Prefix");
            }
        }

        #endregion

        #region Public Methods

        public void Load(AbstractLnLogic lnLogic)
        {
            LnLogic = lnLogic;
            LoadPrefix();
            RaisePropertyChanged(string.Empty);
        }

        public void LoadPrefix()
        {
            Prefix = LnLogic.ln.prefix;
        }

        /// <summary>
        /// Renames the node with the edited prefix: in the active configuration, in the dataset
        /// members that point to it and in the logic, whose variables follow the node's name.
        /// Returns true when the prefix changed; a name another node of the device already has is
        /// refused.
        /// </summary>
        public bool SavePrefix()
        {
            LNBase ln = LnLogic.ln;
            string newPrefix = Prefix ?? string.Empty;

            if (newPrefix == ln.prefix)
                return false;

            try
            {
                tLDevice device = Parameters.ActiveConfiguration.GetLDevice(ln.ldInst);

                if (device.LN.Any(o => o.lnClass == ln.lnClass && o.inst == ln.inst && (o.prefix ?? string.Empty) == newPrefix))
                {
                    GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Invalid_Parameter);
                    LoadPrefix();
                    return false;
                }

                tLN sclLn = device.LN.First(o => o.lnClass == ln.lnClass && o.inst == ln.inst && (o.prefix ?? string.Empty) == ln.prefix);

                foreach (tLDevice lDevice in Parameters.ActiveConfiguration.GetLDevices())
                {
                    IEnumerable<tAnyLN> nodes = new tAnyLN[] { lDevice.LN0 }.Concat(lDevice.LN ?? new tLN[0]).Where(o => o != null && o.DataSet != null);
                    foreach (tFCDA fcda in nodes.SelectMany(o => o.DataSet).Where(o => o.FCDA != null).SelectMany(o => o.FCDA))
                    {
                        if (fcda.ldInst == ln.ldInst && fcda.lnClass == ln.lnClass && fcda.lnInst == ln.inst && (fcda.prefix ?? string.Empty) == ln.prefix)
                            fcda.prefix = newPrefix;
                    }
                }

                sclLn.prefix = newPrefix;
                ln.prefix = newPrefix;
                ln.SetFullName();

                Parameters.MustSave = true;
                return true;
            }
            catch (Exception ex)
            {
                logger.ErrorException(string.Format("Unable to change the prefix of {0}.", ln.name), ex);
                GetService<IMessageBoxService>().ShowErrorMessage(Properties.Resources.Error_saving_the_ln_prefix_Please_see_the_log_messages);
                LoadPrefix();
                return false;
            }
        }

        /// <summary>
        /// The components have saved their equations into the logic; the configuration is now
        /// modified.
        /// </summary>
        public void OkButtonClick()
        {
            Parameters.MustSave = true;
            RaiseEditEnded();
        }

        /// <summary>
        /// Ends the edit only when the user answers Yes; the board then reloads its components.
        /// </summary>
        public bool CancelButtonClick()
        {
            if (GetService<IMessageBoxService>().ShowQuestionMessage(Components.LanguageResources.Properties.Resources.Cancel_Edition, false) == MessageBoxResult.Yes)
            {
                RaiseEditEnded();
                return true;
            }

            return false;
        }

        #endregion
    }
}
