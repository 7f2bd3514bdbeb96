/*
 * Builds the logic-output equations for one command-output node. The node is loaded from the SCL
 * object, and each single-point data object named in indList becomes a LogicOutput over its status
 * attribute. IndList filters them back out of Equations by type.
 */
using System.Collections.Generic;
using System.Linq;
using Components.IEC61850.HMI;
using Components.Logic.Model;
using MU320Configurator.Util;
using Components.Base.Util;
using Components.Logic.Util;
using Components.IEC61850.Objects;
using Components.IEC61850.Base;
using Components.Binary.HMI;

namespace MU320Configurator.Model
{
	public class BinaryOutputLogic : AbstractLnLogic
	{
		#region Propeties

		public List<LogicOutput> IndList { get { return EquationsOfType<LogicOutput>(); } }

		private Cmdoutggio cmdoutggio { get { return ln as Cmdoutggio; } }

		#endregion

		#region Constructor

		public BinaryOutputLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, List<string> indList)
			: base(sclObject, new Cmdoutggio(ldInst, lnInst))
		{
			cmdoutggio.Load(sclObject);

            foreach (SpsDOI doi in cmdoutggio.GetDOList())
            {
                if (indList.Contains(doi.name))
                {
                    // The description is copied first so the output equation can carry it. Data
                    // objects not named in indList are left out.
                    doi.stVal.parentDoiDescription = doi.description;
                    Equations.Add(new LogicOutput(doi.stVal));
                }
            }
        

			LoadShortAddressLn(cmdoutggio, sclObject);
        }

		#endregion
	}
}
