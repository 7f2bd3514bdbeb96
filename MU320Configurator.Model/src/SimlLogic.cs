/*
 * Wraps a Siml node in logic equations. The constructor creates the node from the device instance,
 * node instance and prefix. It then registers one AssociationLogicEquation for the stVal of each
 * of the node's thirteen indications, and last calls LoadShortAddressLn with that node and the SCL
 * object. Each public property finds its equation again by the same stVal through
 * FirstOrDefaultEquation, so the properties rely on the equations added in the constructor. The
 * private siml accessor recovers the typed node from the base's ln member.
 */
using Components.Logic.Model;
using OpenSCL;
using System;

namespace MU320Configurator.Model
{
    public class SimlLogic : AbstractLnLogic
    {
        /// <summary>
        /// The "as" cast yields null for anything that is not a Siml. The constructor hands the
        /// base a new Siml, so here it returns that node.
        /// </summary>
        private Siml siml { get { return ln as Siml; } }

        /// <summary>
        /// Each getter searches Equations by one stVal attribute and returns the equation the
        /// constructor registered for it. A new Siml field needs both a getter here and a matching
        /// Equations.Add below, or the lookup has nothing of its own to find.
        /// </summary>
        public AssociationLogicEquation InsAlm
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.InsAlm.stVal);
            }
        }

        public AssociationLogicEquation InsBlk
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.InsBlk.stVal);
            }
        }

        public AssociationLogicEquation InsTr
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.InsTr.stVal);
            }
        }

        public AssociationLogicEquation TmpAlm
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.TmpAlm.stVal);
            }
        }

        public AssociationLogicEquation GasInsAlm
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.GasInsAlm.stVal);
            }
        }

        public AssociationLogicEquation GasInsTr
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.GasInsTr.stVal);
            }
        }

        public AssociationLogicEquation GasFlwTr
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.GasFlwTr.stVal);
            }
        }

        public AssociationLogicEquation InsLevMax
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.InsLevMax.stVal);
            }
        }

        public AssociationLogicEquation InsLevMin
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.InsLevMin.stVal);
            }
        }

        public AssociationLogicEquation H2Alm
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.H2Alm.stVal);
            }
        }

        public AssociationLogicEquation H2Wrn
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.H2Wrn.stVal);
            }
        }

        public AssociationLogicEquation MstAlm
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.MstAlm.stVal);
            }
        }

        public AssociationLogicEquation MstWrn
        {
            get
            {
                return FirstOrDefaultEquation<AssociationLogicEquation>(siml.MstWrn.stVal);
            }
        }

        /// <summary>
        /// sclObject goes both to the base constructor and to LoadShortAddressLn, and lnPrefix
        /// becomes the Siml prefix.
        /// </summary>
        public SimlLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, string lnPrefix) : base(sclObject, new Siml(ldInst, lnInst, lnPrefix))
        {
            // Adds thirteen equations, one per Siml field and in field order, each bound to that
            // field's stVal.
            Equations.Add(new AssociationLogicEquation(siml.InsAlm.stVal));
            Equations.Add(new AssociationLogicEquation(siml.InsBlk.stVal));
            Equations.Add(new AssociationLogicEquation(siml.InsTr.stVal));
            Equations.Add(new AssociationLogicEquation(siml.TmpAlm.stVal));
            Equations.Add(new AssociationLogicEquation(siml.GasInsAlm.stVal));
            Equations.Add(new AssociationLogicEquation(siml.GasInsTr.stVal));
            Equations.Add(new AssociationLogicEquation(siml.GasFlwTr.stVal));
            Equations.Add(new AssociationLogicEquation(siml.InsLevMax.stVal));
            Equations.Add(new AssociationLogicEquation(siml.InsLevMin.stVal));
            Equations.Add(new AssociationLogicEquation(siml.H2Alm.stVal));
            Equations.Add(new AssociationLogicEquation(siml.H2Wrn.stVal));
            Equations.Add(new AssociationLogicEquation(siml.MstAlm.stVal));
            Equations.Add(new AssociationLogicEquation(siml.MstWrn.stVal));
            // Runs last, so every equation above is already registered when it is given the node
            // created for the base.
            LoadShortAddressLn(siml, sclObject);
        }
    }
}
