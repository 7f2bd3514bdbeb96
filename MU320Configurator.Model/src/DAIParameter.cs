/*
 * Wraps one DOI of a logical node as an editable numeric parameter. The constructor finds the DOI
 * by name and reads its setVal, minVal, maxVal and stepSize DAI values into the base-class fields,
 * dividing them by 1000 to give seconds when isMs is set. Save writes only setVal back, scaled up
 * again when isMs is set. If the DOI is absent, the parameter is disabled and node stays null, so
 * Save changes nothing.
 */
using IEC61850.SCL;
using MU320Configurator.Util;
using System;
using System.Linq;

namespace MU320Configurator.Model
{
    public class DAIParameter : ParameterBase
    {
        public DAIParameter(tLN functionNode, string name, string doiName, bool isMs = true)
        {
            this.isMs = isMs;
            this.doiName = doiName;
            this.functionNode = functionNode;

            // Checked first so that the [0] index below never runs on an empty list.
            if (((tAnyLN)functionNode).DOI.FirstOrDefault(o => o.name == doiName) != null)
            {
                node = ((tAnyLN)functionNode).DOI.Where(o => o.name == doiName).ToList()[0];

                ParameterName = name;
                if (isMs)
                {
                    // Each DAI must exist with at least one Val, or indexing the empty list throws
                    // out of the constructor. Example: a setVal of "250" becomes 0.25 with unit
                    // "s".
                    ParameterValue = Convert.ToDecimal(node.DAI.Where(a => a.name == "setVal").ToList()[0].Val[0].Value) / 1000;
                    ParameterMin = Convert.ToDecimal(node.DAI.Where(a => a.name == "minVal").ToList()[0].Val[0].Value) / 1000;
                    ParameterMax = Convert.ToDecimal(node.DAI.Where(a => a.name == "maxVal").ToList()[0].Val[0].Value) / 1000;
                    ParameterStep = Convert.ToDecimal(node.DAI.Where(a => a.name == "stepSize").ToList()[0].Val[0].Value) / 1000;
                    ParameterUnit = "s";
                }
                else
                {
                    string value = node.DAI.Where(a => a.name == "setVal").ToList()[0].Val[0].Value;
                    ParameterValue = Convert.ToDecimal(value);
                    ParameterMin = Convert.ToDecimal(node.DAI.Where(a => a.name == "minVal").ToList()[0].Val[0].Value);
                    ParameterMax = Convert.ToDecimal(node.DAI.Where(a => a.name == "maxVal").ToList()[0].Val[0].Value);
                    ParameterStep = Convert.ToDecimal(node.DAI.Where(a => a.name == "stepSize").ToList()[0].Val[0].Value);
                    ParameterUnit = "";
                }
                // ParameterFormat is set here and reused by Save when it formats the millisecond
                // value.
                ParameterFormat = GetFormat();
                UpdateTooltip();
            }
            else
            {
                ParameterEnabled = false;
            }
        }
        private bool isMs;
        private string doiName;
        private tLN functionNode;
        private tDOI node;

        public void Save()
        {
            if (node != null)
            {
                // Reverses the constructor's scaling. Example: 0.25 becomes 250, then is formatted
                // with ParameterFormat before being stored.
                if (isMs)
                    node.DAI.Where(a => a.name == "setVal").ToList()[0].Val[0].Value = (ParameterValue.Value * 1000).ToString(ParameterFormat);
                else
                    node.DAI.Where(a => a.name == "setVal").ToList()[0].Val[0].Value = ParameterValueFormatted;
            }
        }
    }
}
