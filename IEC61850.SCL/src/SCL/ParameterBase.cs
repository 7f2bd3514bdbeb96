using System;
using System.Globalization;

namespace IEC61850.SCL
{
    /// <summary>
    /// A numeric setting read from an SCL node for editing: its value, limits, step and unit. The
    /// display format follows the decimals of the step, e.g. a step of 0.01 gives "F2".
    /// </summary>
    public class ParameterBase
    {
        public string ParameterName { get; set; }

        public decimal? ParameterValue { get; set; }

        public decimal? ParameterMin { get; set; }

        public decimal? ParameterMax { get; set; }

        public decimal? ParameterStep { get; set; }

        public string ParameterUnit { get; set; }

        public string ParameterFormat { get; set; }

        /// <summary>
        /// Null or true while the node exists; false when the setting is missing from the file.
        /// </summary>
        public bool? ParameterEnabled { get; set; }

        /// <summary>
        /// The allowed range, e.g. "0.5 - 10.0 s".
        /// </summary>
        public string ParameterTooltip { get; set; }

        /// <summary>
        /// The value in the display format, invariant culture, as it is written to the file.
        /// </summary>
        public string ParameterValueFormatted
        {
            get { return ParameterValue.HasValue ? ParameterValue.Value.ToString(ParameterFormat, CultureInfo.InvariantCulture) : string.Empty; }
        }

        /// <summary>
        /// "F" and the number of decimals of the step (trailing zeros ignored); "F0" without a step.
        /// </summary>
        protected string GetFormat()
        {
            int decimals = 0;

            if (ParameterStep.HasValue)
            {
                string[] parts = ParameterStep.Value.ToString(CultureInfo.InvariantCulture).Split('.');

                if (parts.Length > 1)
                {
                    decimals = parts[1].TrimEnd('0').Length;
                }
            }

            return string.Concat("F", decimals.ToString(CultureInfo.InvariantCulture));
        }

        protected void UpdateTooltip()
        {
            ParameterTooltip = string.Format("{0} - {1} {2}", ParameterMin.HasValue ? ParameterMin.Value.ToString(ParameterFormat) : string.Empty,
                ParameterMax.HasValue ? ParameterMax.Value.ToString(ParameterFormat) : string.Empty, ParameterUnit).Trim();
        }

        /// <summary>
        /// An enabled setting must lie between its limits and be a whole multiple of its step (a
        /// step of 0 checks no multiple). Otherwise an exception is thrown whose Data holds
        /// "ParameterName", the name of the rejected setting.
        /// </summary>
        public void Validate()
        {
            if (ParameterEnabled == false)
            {
                return;
            }

            bool valid = ParameterValue.HasValue &&
                !(ParameterMin.HasValue && ParameterValue < ParameterMin) &&
                !(ParameterMax.HasValue && ParameterValue > ParameterMax) &&
                !(ParameterStep.HasValue && ParameterStep.Value != 0 && ParameterValue.Value % ParameterStep.Value != 0);

            if (!valid)
            {
                Exception exception = new Exception("Invalid parameter");
                exception.Data.Add("ParameterName", ParameterName);
                throw exception;
            }
        }
    }
}
