using IEC61850.SCL;
using MU320Configurator.Objects;
using System.Linq;

namespace MU320Configurator.Model
{
    /// <summary>
    /// A rating or ratio setting (setMag of one DOI of a TCTR/TVTR node) for editing. The active
    /// driver reads the value and its limits (GetSDIParameter) and writes the value back
    /// (SaveSDIParameter).
    /// </summary>
    public class SDIParameter : ParameterBase
    {
        public SDIParameter(tLN functionNode, string name, string doiName)
        {
            // A node without that DOI leaves the parameter disabled, and Save writes nothing.
            node = ((tAnyLN)functionNode).DOI == null ? null : ((tAnyLN)functionNode).DOI.FirstOrDefault(o => o.name == doiName);

            if (node != null)
            {
                ParameterObject parameter = Parameters.ActiveDriver.GetSDIParameter(node);

                ParameterName = name;
                ParameterValue = parameter.Value;
                ParameterMin = parameter.Min;
                ParameterMax = parameter.Max;
                ParameterStep = parameter.StepSize;
                ParameterUnit = parameter.Unit;
                ParameterFormat = GetFormat();
                UpdateTooltip();
            }
            else
            {
                ParameterEnabled = false;
            }
        }

        /// <summary>
        /// The DOI the setting is read from.
        /// </summary>
        public tDOI node { get; private set; }

        public void Save()
        {
            if (node != null)
            {
                Parameters.ActiveDriver.SaveSDIParameter(node, ParameterValueFormatted);
            }
        }
    }
}
