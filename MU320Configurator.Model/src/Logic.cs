/*
 * Structured-text logic model for the unit. ReloadDefaultEquations rebuilds LnList by walking the
 * logical nodes of the first device's first access point in the SCL object. It creates one logic
 * object per recognised node type: switch, breaker, SIMG, SIML, binary outputs, binary inputs and
 * GOOSE inputs. The parameterless constructor builds this default set at once, while the other two
 * constructors leave loading to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using Components.GOOSE.Model;
using Components.IEC61850.Containers;
using Components.IEC61850.HMI;
using Components.IEC61850.Util;
using Components.Logic.Model;
using IEC61850.SCL;
using MU320Configurator.Objects;
using OpenSCL;
using SclObject = OpenSCL.Object;
using NLog;

namespace MU320Configurator.Model
{
    public class Logic : AbstractLogic
    {
        #region Private Fields

        private static Logger logger = LogManager.GetLogger("MU320Configurator.Model.Logic");

        #endregion

        #region Properties

        #endregion

        #region Constructor

        public Logic()
        {
            // Runs with whatever sclObject holds at this point. When it is null, the active
            // configuration in Parameters supplies it.
            ReloadDefaultEquations();
        }

        public Logic(string Filename, OpenSCL.Object sclObject)
            : base(Filename, sclObject)
        {
        }

        public Logic(tPrivate data, SclObject sclObject)
            : base(data, sclObject)
        {
        }

        #endregion

        public override uint? FirstInternalIndex
        {
            // Fixed value overriding the base class's first internal index.
            get { return 0x801; }
        }

        #region Public methods
        public override void ReloadDefaultEquations()
        {
            // LnList is cleared first so repeated calls replace the node logic rather than append
            // to it.
            LnList.Clear();
            if (sclObject == null && Parameters.ActiveConfiguration !=null)
            {              
                sclObject = Parameters.ActiveConfiguration.SCLObject;
            }
            if(sclObject == null)
            {
                // With no SCL object at all, the error is logged and LnList stays empty.
                logger.Error("Unable to reload default equations: null configuration.");
                return;
            }

            List<tLDevice> ldDeviceList = sclObject.Devices[0].AccessPoint[0].Server.LDevice.ToList();
            foreach(tLDevice ld in ldDeviceList)
            {
                // Logical devices without LNs are skipped.
                if (ld.LN == null) continue;
                List<tLN> lnDeviceList = ld.LN.ToList();
                if (lnDeviceList == null) continue;
                    foreach(tLN ln in lnDeviceList)
                {
                    // Node types not listed here get no logic object.
                    switch (ln.lnType)
                    {
                        case "XSWI_TYPE":
                            LnList.Add(new XswiLogic(sclObject, ld.inst, ln.inst, ln.prefix));
                            break;
                        case "XCBR_TYPE":
                            LnList.Add(new XcbrLogic(sclObject, ld.inst, ln.inst, ln.prefix));
                            break;
                        case "SIMG_TYPE":
                            LnList.Add(new SimgLogic(sclObject, ld.inst, ln.inst, ln.prefix));
                            break;
                        case "SIML_TYPE":
                            LnList.Add(new SimlLogic(sclObject, ld.inst, ln.inst, ln.prefix));
                            break;
                        case "CMDOUT":
                            // The DOI names declared on this node in the SCL restrict which data
                            // objects become equations.
                            List<string> cmdoutIndList = ln.DOI.Select(doi => doi.name).ToList();
                            LnList.Add(new BinaryOutputLogic(sclObject, ld.inst, ln.inst, cmdoutIndList));
                            break;
                        case "BININ":
                            List<string> bininIndList = ln.DOI.Select(doi => doi.name).ToList();
                            LnList.Add(new BinaryInputLogic(sclObject, ld.inst, ln.inst, bininIndList));
                            break;
                        case "GGIO_GOOSE":
                            {
                                List<string> gooseIndList = ln.DOI.Select(doi => doi.name).ToList();
                                // The GOOSE logic is created with instance "3", not with the
                                // node's own inst.
                                LnList.Add(new GooseInputLogic(sclObject, ld.inst, "3", gooseIndList));
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
