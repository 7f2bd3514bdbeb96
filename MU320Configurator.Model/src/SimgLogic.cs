/*
 * Logic for one SIMG node. The constructor adds eight association equations, one per status
 * attribute of InsAlm, InsBlk, InsTr, PresAlm, DenAlm, TmpAlm, InsLevMax and InsLevMin, and then
 * loads the short-address information. Each property finds its equation again by that same status
 * attribute, so the properties and the constructor must cover the same attributes.
 */
using IEC61850.SCL;
using Components.IEC61850.HMI;
using Components.Logic.Model;
using MU320Configurator.Objects;
using MU320Configurator.Util;
using OpenSCL;
using Components.Base.Util;
using Components.Logic.Util;

namespace MU320Configurator.Model
{
    public class SimgLogic : AbstractLnLogic
    {
        #region Properties

        /// <summary>
        /// Looks up the equation built over InsAlm.stVal. The key is the very stVal object added in
        /// the constructor, so removing that Add leaves this property with no match.
        /// </summary>
        public Components.Logic.Model.AssociationLogicEquation InsAlm { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.InsAlm.stVal); } }
        public Components.Logic.Model.AssociationLogicEquation InsBlk { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.InsBlk.stVal); } }
        public Components.Logic.Model.AssociationLogicEquation InsTr { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.InsTr.stVal); } }

        public Components.Logic.Model.AssociationLogicEquation PresAlm { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.PresAlm.stVal); } }
        public Components.Logic.Model.AssociationLogicEquation DenAlm { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.DenAlm.stVal); } }
        public Components.Logic.Model.AssociationLogicEquation TmpAlm { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.TmpAlm.stVal); } }

        public Components.Logic.Model.AssociationLogicEquation InsLevMax { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.InsLevMax.stVal); } }
        public Components.Logic.Model.AssociationLogicEquation InsLevMin { get { return FirstOrDefaultEquation<Components.Logic.Model.AssociationLogicEquation>(simg.InsLevMin.stVal); } }

        /// <summary>
        /// This is the node created in the base constructor call, cast back to Simg. Both the
        /// properties and the constructor read its data objects through it.
        /// </summary>
        private Simg simg { get { return ln as Simg; } }

        #endregion

        #region Constructor

        public SimgLogic(OpenSCL.Object sclObject, string ldInst, string lnInst, string lnPrefix)
            : base(sclObject, new Simg(ldInst, lnInst, lnPrefix))
        {
            // Each equation wraps the stVal attribute itself, which the properties above use as
            // their lookup key.
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.InsAlm.stVal));
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.InsBlk.stVal));
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.InsTr.stVal));

            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.PresAlm.stVal));
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.DenAlm.stVal));
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.TmpAlm.stVal));

            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.InsLevMax.stVal));
            Equations.Add(new Components.Logic.Model.AssociationLogicEquation(simg.InsLevMin.stVal));

            // Runs after all eight equations exist, the same order used by the other node logic
            // classes.
            LoadShortAddressLn(simg, sclObject);
        }

        #endregion
    }
}
