/*
 * Backs the logic tree view with queries over the shared structured-text logic held in
 * Parameters.ActiveStructuredTextConfiguration. The constructor creates that object when it is
 * missing and keeps a reference in logic, which every later query reads. Logical nodes are picked
 * either by runtime type or by the lnType strings "CMDOUT", "BININ" and "GGIO_GOOSE".
 * GetOutputsEquations maps output numbers onto "Ind" data objects and tags them with a form type.
 * RefreshUserLabels and RefreshSubscribedData change the cached nodes in place rather than
 * rebuilding them.
 */
using Components.Base.ViewModel;
using Components.GOOSE.Model;
using Components.Logic.Model;
using Components.LanguageResources.Properties;
using MU320Configurator.Model;
using MU320Configurator.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Components.Base.Util;
using Utility = MU320Configurator.Util.Utility;

namespace MU320Configurator.ViewModel
{
    public class TreeViewLogicViewModel : ControlViewModelBase
    {
        private static Logger logger = LogManager.GetLogger("ViewModel.TreeViewLogicViewModel ");
        /// <summary>
        /// Captured once in the constructor; if Parameters later holds a different Logic object,
        /// this instance keeps querying the old one.
        /// </summary>
        private MU320Configurator.Model.Logic logic;
        private bool binaryOutputsEnabled;

        #region Properties

        public string MonitoringLabel => MU320Configurator.Util.Properties.Resources.Monitoring;
        public string XCBRLabel => "XCBR";
        public string XSWILabel => "XSWI";
        public string BinaryOutputsLabel => Resources.Binary_Outputs;
        public string CircuitBreakersLabel => MU320Configurator.Util.Properties.Resources.Circuit_Breakers;
        public string CircuitSwitchesLabel => MU320Configurator.Util.Properties.Resources.Circuit_Switches;
        public string Cortec
        {
            get
            {
                if (Parameters.ActiveConfiguration != null)
                    return Parameters.ActiveConfiguration.Model;
                return string.Empty;
            }
        }

        public bool BinaryOutputsEnabled
        {
            get => binaryOutputsEnabled;
            set
            {
                binaryOutputsEnabled = value;
                RaisePropertyChanged(nameof(BinaryOutputsEnabled));
            }
        }

        #endregion

        public TreeViewLogicViewModel()
        {
            if (Parameters.SelectedPartNumber != null)
                BinaryOutputsEnabled =
                    Utility.HasDigital(Parameters.ActiveConfiguration.Model, true);

            // Storing the new object back into Parameters lets other view models share the same
            // logic instance.
            if (Parameters.ActiveStructuredTextConfiguration == null)
                Parameters.ActiveStructuredTextConfiguration = new MU320Configurator.Model.Logic();

            logic = Parameters.ActiveStructuredTextConfiguration;
        }

        public AbstractLnLogic GetLnLogic(string iec61850Name)
            => logic.LnList.FirstOrDefault(lnLogic => lnLogic.ln.name == iec61850Name);

        /// <summary>
        /// outputs and formType are parallel arrays. A null outputs gives an empty list, and a
        /// length mismatch logs an error and also gives an empty list. Example: outputs {3, 7} with
        /// formType {A, B} looks for "Ind3" and "Ind7" in the first BinaryOutputLogic. A match gets
        /// its FormType set on the shared object before being added, and a number with no match is
        /// skipped.
        /// </summary>
        public List<LogicOutput> GetOutputsEquations(int[] outputs, FormType[] formType)
        {
            List<LogicOutput> connections = new List<LogicOutput>();

            if (outputs == null)
                return connections;

            if (outputs.Length != formType.Length)
            {
                logger.Error($"Outputs length [{outputs.Length}] not match FormType length [{formType.Length}].");
                return connections;
            }

            BinaryOutputLogic binaryOutputLogic =
                logic.LnList.OfType<BinaryOutputLogic>().FirstOrDefault();

            for (int i = 0; i < outputs.Length; i++)
            {
                string doiName = $"Ind{outputs[i]}";

                LogicOutput logicOutput =
                    binaryOutputLogic.IndList.FirstOrDefault(o => o.dataAttribute.parentDoiName == doiName);
                if (logicOutput != null)
                {
                    logicOutput.FormType = formType[i];
                    connections.Add(logicOutput);
                }
            }

            return connections;
        }

        public List<string> GetSimgLogicNames()
            => logic.LnList.OfType<SimgLogic>().Select(lnLogic => lnLogic.ln.name).ToList();

        public List<string> GetSimlLogicNames()
            => logic.LnList.OfType<SimlLogic>().Select(lnLogic => lnLogic.ln.name).ToList();

        public List<string> GetXcbrLogicNames()
            => logic.LnList.OfType<XcbrLogic>().Select(lnLogic => lnLogic.ln.name).ToList();

        public List<string> GetXswiLogicNames()
            => logic.LnList.OfType<XswiLogic>().Select(lnLogic => lnLogic.ln.name).ToList();

        /// <summary>
        /// Every node except command outputs, whatever their other type.
        /// </summary>
        public List<AbstractLnLogic> GetLogicLnList()
            => logic.LnList.Where(lnLogic => lnLogic.ln.lnType != "CMDOUT").ToList();

        public List<AbstractLnLogic> GetLogicLnList(string type)
            => logic.LnList.Where(lnLogic => lnLogic.ln.lnType == type).ToList();

        public List<AbstractLnLogic> GetOutputLogicLnList()
            => GetLogicLnList("CMDOUT");

        public List<AbstractLnLogic> GetInputLogicLnList()
            => GetLogicLnList("BININ");

        public List<AbstractLnLogic> GetGooseLogicLnList()
            => GetLogicLnList("GGIO_GOOSE");

        public List<bool> ReadIsCommandOnly(string slotId)
            => IsCommandOnly.Read(slotId);

        public bool WriteIsCommandOnly(string slotId, List<bool> values)
            => IsCommandOnly.Write(slotId, values);

        /// <summary>
        /// Output, input and GOOSE nodes are gathered into one list, so each of their data objects
        /// has its description reset in a single pass.
        /// </summary>
        public void RefreshUserLabels()
        {
            List<AbstractLnLogic> lnLogicList = GetOutputLogicLnList();
            lnLogicList.AddRange(GetInputLogicLnList());
            lnLogicList.AddRange(GetGooseLogicLnList());

            foreach (AbstractLnLogic lnLogic in lnLogicList)
                foreach (var doi in lnLogic.ln.GetDOList())
                    doi.SetDescription();
        }

        /// <summary>
        /// Subscribers are loaded from the "CTRL" and "DIG" logical devices. Only the first
        /// GGIO_GOOSE node is updated, and nothing happens if there is none. Each equation gets the
        /// subscriber whose Index matches its own Ind index, or null when none matches.
        /// </summary>
        public void RefreshSubscribedData()
        {
            Goose goose = new Goose(Parameters.ActiveConfiguration.GetLDevice("CTRL"),
                Parameters.ActiveConfiguration.GetLDevice("DIG"), (ExternalReference)null, "MU320", false, true);

            List<Components.GOOSE.Objects.GooseSubscriberObject> subscribers = goose.LoadGooseSubscriber();

            List<AbstractLnLogic> lnLogicList = GetGooseLogicLnList();
            if (lnLogicList.Count == 0)
                return;

            AbstractLnLogic lnLogic = lnLogicList[0];

            foreach (LogicGooseInput equation in lnLogic.Equations)
                equation.GooseSubscriber = subscribers.Find(o => o.Index == GetGooseIndex(equation.dataAttribute.parentDoiName));
        }

        public void UpdateStatus() => Parameters.MustSave = true;

        /// <summary>
        /// Subtracts one from GetIndIndex's result, so Ind index 1 pairs with subscriber Index 0.
        /// </summary>
        private int GetGooseIndex(string name)
            => Components.IEC61850.Util.Utility.GetIndIndex(name) - 1;
    }
}
