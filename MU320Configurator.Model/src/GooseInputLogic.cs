/*
 * Builds GOOSE input equations. The GOOSE GGIO node is loaded, and subscribers are read from the
 * CTRL and DIG logical devices of the first device's first access point. Each single-point data
 * object named in indList then becomes a LogicGooseInput linked to its matching subscriber.
 */
using Components.IEC61850.HMI;
using Components.Logic.Model;
using MU320Configurator.Objects;
using OpenSCL;
using System.Collections.Generic;
using System.Linq;
using Components.IEC61850.Util;
using Components.GOOSE.Objects;
using IEC61850.SCL;
using Components.Base.Util;
using Components.IEC61850.Containers;
using Components.GOOSE.Model;
using System;
using Components.IEC61850.Objects;
using Components.IEC61850.Base;

namespace MU320Configurator.Model
{
    public class GooseInputLogic : AbstractLnLogic
    {
        #region Propeties

        public List<LogicInput> Ind { get { return EquationsOfType<LogicInput>(); } }

        private Gooseggio gooseggio { get { return ln as Gooseggio; } }

        #endregion

        #region Constructor

        public GooseInputLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, List<string> indList)
            : base(sclObject, new Gooseggio(ldInst, lnInst))
        {
            gooseggio.Load(sclObject);

            // FirstOrDefault yields null when no logical device has that inst.
            tLDevice ldCtrl = sclObject.Devices[0].AccessPoint[0].Server.LDevice.ToList().FirstOrDefault(o => o.inst == "CTRL");
            tLDevice ldDig = sclObject.Devices[0].AccessPoint[0].Server.LDevice.ToList().FirstOrDefault(o => o.inst == "DIG");
            Goose goose = new Goose(ldCtrl, ldDig, null, "MU320", false, true);
            List<GooseSubscriberObject> gooseSubs = goose.LoadGooseSubscriber();

                foreach (SpsDOI doi in gooseggio.GetDOList())
                {
                    if (indList.Contains(doi.name))
                    {
                        doi.stVal.parentDoiDescription = doi.description;
                        LogicGooseInput equation = new LogicGooseInput(doi.stVal);
                        // The link is made by position: the Ind index minus one must equal the
                        // subscriber Index. For example, a GetIndIndex result of 5 matches the
                        // subscriber with Index 4. Find leaves GooseSubscriber null when nothing
                        // matches.
                        equation.GooseSubscriber = gooseSubs.Find(o => o.Index == GetGooseIndex(doi.name));

                        Equations.Add(equation);
                    }
                }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Shifts the result of GetIndIndex down by one to line it up with the subscriber Index
        /// numbering.
        /// </summary>
        private int GetGooseIndex(string name)
        {
            return Components.IEC61850.Util.Utility.GetIndIndex(name) - 1;
        }

        #endregion

	}
}
