/*
 * Builds the logic-input equations for one binary-input logical node. The node is loaded from the
 * SCL object, and each single-point data object whose name is in indList becomes a LogicInput with
 * the DIGIN prefix. IndList reads those equations back out by type.
 */
using System.Collections.Generic;
using System.Linq;
using MU320Configurator.Objects;
using Components.IEC61850.HMI;
using Components.Logic.Model;
using MU320Configurator.Util;
using Components.Base.Util;
using Components.Logic.Util;
using IEC61850.SCL;
using SclObject = OpenSCL.Object;
using Components.IEC61850.Util;
using Components.IEC61850.Objects;
using Components.IEC61850.Base;
using Components.GOOSE.Model;
using System;

namespace MU320Configurator.Model
{
	public class BinaryInputLogic : AbstractLnLogic
	{
		#region Propeties

		public List<LogicInput> IndList { get { return EquationsOfType<LogicInput>(); } }

		private Bininggio bininggio { get { return ln as Bininggio; } }

		#endregion

		#region Constructor

		public BinaryInputLogic(SclObject sclObject, string ldInst, string lnInst, List<string> indList)
			: base(sclObject, new Bininggio(ldInst, lnInst))
		{
			bininggio.Load(sclObject);

            foreach (SpsDOI doi in bininggio.GetDOList())
            {
                if(indList.Contains(doi.name))
                {
                    // The data object's description is copied onto its status attribute before
                    // wrapping, so the equation carries it. Names that are not in indList get no
                    // equation.
                    doi.stVal.parentDoiDescription = doi.description;
                    Equations.Add(new LogicInput(doi.stVal, LogicVariablePrefix.DIGIN));
                }
            }

        

            LoadShortAddressLn(bininggio, sclObject);
		}

		#endregion
	}
}
