/*
 * Holds the scale factor and offset stored in the "sVC" attribute type of one data object in the
 * active configuration's SCL data type templates, and writes them back. The constructor finds the
 * named DOI on the given logical node, follows the matching DOType and its sVC DA to a DAType, and
 * parses that type's scaleFactor and offset BDA values. If the DOI is absent, the parameter is
 * disabled instead. Values pass through formatted string properties that round them to three
 * decimals. Validate enforces ranges and that precision, and Save writes the formatted values back
 * in invariant culture.
 */
using IEC61850.SCL;
using MU320Configurator.Util.Properties;
using System;
using System.Globalization;
using System.Linq;

namespace MU320Configurator.Model
{
    public class SVCParameter : ParameterBase
    {
        private string scaleFactorTooltip;

        private string offsetTooltip;

        private decimal? scaleFactor;

        private decimal? offset;

        private string doiName;

        /// <summary>
        /// Logical node whose DOI list is searched by doiName.
        /// </summary>
        private tLN functionNode;

        /// <summary>
        /// First DOI on functionNode named doiName; it stays null when none matches, and Save then
        /// does nothing.
        /// </summary>
        private tDOI node;

        public virtual decimal? ScaleFactor
        {
            get
            {
                return this.scaleFactor;
            }
            set
            {
                // Returns early when both are null or both hold the same value. Otherwise the
                // value goes through ScaleFactorFormatted as a current-culture string and is
                // parsed back; null becomes an empty string, which clears the field.
                decimal? nullable = this.scaleFactor;
                if (nullable.GetValueOrDefault() == value.GetValueOrDefault() & nullable.HasValue == value.HasValue)
                {
                    return;
                }
                this.ScaleFactorFormatted = value.ToString();
            }
        }

        public string ScaleFactorFormat { get; set; }

        public string ScaleFactorFormatted
        {
            get
            {
                // Formats with the pattern from GetScaleFactorFormat and stores the parsed result
                // back, so reading this property also rounds the field: 0.12345 becomes "0.123"
                // and the field becomes 0.123.
                string empty;
                if (this.ScaleFactor.HasValue)
                {
                    empty = this.scaleFactor.Value.ToString(this.GetScaleFactorFormat());
                    this.scaleFactor = new decimal?(decimal.Parse(empty));
                }
                else
                {
                    empty = "";
                }
                return empty;
            }
            set
            {
                // Empty text clears the value. Text that fails to parse in the current culture
                // leaves the previous value unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    this.scaleFactor = new decimal?();
                    return;
                }
                decimal num;
                if (decimal.TryParse(value, out num))
                {
                    this.scaleFactor = new decimal?(num);
                }
            }
        }

        public string ScaleFactorTooltip
        {
            get
            {
                return this.scaleFactorTooltip;
            }
            set
            {
                if (this.scaleFactorTooltip == value)
                {
                    return;
                }
                this.scaleFactorTooltip = value;
            }
        }

        public virtual decimal? Offset
        {
            get
            {
                return this.offset;
            }
            set
            {
                decimal? nullable = this.offset;
                // Same change check and string round trip as ScaleFactor: null clears the field
                // and other values go through OffsetFormatted.
                if (nullable.GetValueOrDefault() == value.GetValueOrDefault() & nullable.HasValue == value.HasValue)
                {
                    return;
                }
                this.OffsetFormatted = value.ToString();
            }
        }

        public string OffsetFormat { get; set; }

        public string OffsetFormatted
        {
            get
            {
                string empty;
                // Reading also rounds the stored offset, for example 12.3456 to 12.346.
                if (this.Offset.HasValue)
                {
                    empty = this.offset.Value.ToString(this.GetOffsetFormat());
                    this.offset = new decimal?(decimal.Parse(empty));
                }
                else
                {
                    empty = "";
                }
                return empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.offset = new decimal?();
                    return;
                }
                decimal num;
                if (decimal.TryParse(value, out num))
                {
                    this.offset = new decimal?(num);
                }
            }
        }

        public string OffsetTooltip
        {
            get
            {
                return this.offsetTooltip;
            }
            set
            {
                if (this.offsetTooltip == value)
                {
                    return;
                }
                this.offsetTooltip = value;
            }
        }

        public SVCParameter(tLN functionNode, string name, string doiName)
        {
            this.doiName = doiName;
            this.functionNode = functionNode;
            // When the DOI exists, the DOType is looked up by an id equal to doiName, not by the
            // DOI's type. Its DA named sVC supplies the DAType id, whose scaleFactor and offset
            // BDAs are parsed with the invariant culture, as stored in the SCL.
            if (((tAnyLN)functionNode).DOI.FirstOrDefault<tDOI>((tDOI o) => o.name == doiName) != null)
            {
                this.node = ((tAnyLN)functionNode).DOI.Where<tDOI>((tDOI o) => o.name == doiName).ToList<tDOI>()[0];
                tDataTypeTemplates dataTypeTemplates = Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates;
                tDA daNode = dataTypeTemplates.DOType.FirstOrDefault<tDOType>((tDOType a) => a.id == doiName).DA.FirstOrDefault<tDA>((tDA a) => a.name == "sVC");
                tDAType daType = dataTypeTemplates.DAType.FirstOrDefault<tDAType>((tDAType a) => a.id == daNode.type);
                this.ScaleFactor = new decimal?(decimal.Parse(daType.BDA.FirstOrDefault<tBDA>((tBDA a) => a.name == "scaleFactor").Val[0].Value, CultureInfo.InvariantCulture));
                this.Offset = new decimal?(decimal.Parse(daType.BDA.FirstOrDefault<tBDA>((tBDA a) => a.name == "offset").Val[0].Value, CultureInfo.InvariantCulture));
                base.ParameterName = name;
                // The formats must be set before UpdateTooltip, which reads them to build the
                // range text.
                this.ScaleFactorFormat = this.GetScaleFactorFormat();
                this.OffsetFormat = this.GetOffsetFormat();
                this.UpdateTooltip();
                return;
            }
            // With no DOI, node and both values stay null. Because the parameter is disabled,
            // validation resets the values to zero instead of throwing.
            this.ParameterEnabled = new bool?(false);
        }

        public void Save()
        {
            if (this.node != null)
            {
                tDataTypeTemplates dataTypeTemplates = Parameters.ActiveConfiguration.SCLObject.Configuration.DataTypeTemplates;
                // Walks the same DOType, sVC DA and DAType chain as the constructor to reach the
                // BDAs to overwrite.
                tDAType daType = dataTypeTemplates.DAType.FirstOrDefault<tDAType>((tDAType a) => a.id == dataTypeTemplates.DOType.FirstOrDefault<tDOType>((tDOType a) => a.id == this.doiName).DA.FirstOrDefault<tDA>((tDA a) => a.name == "sVC").type);
                // Reading ScaleFactorFormatted rounds the value to three decimals before it is
                // converted to invariant text.
                daType.BDA.FirstOrDefault<tBDA>((tBDA a) => a.name == "scaleFactor").Val[0].Value = ToInvariant(this.ScaleFactorFormatted);
                daType.BDA.FirstOrDefault<tBDA>((tBDA a) => a.name == "offset").Val[0].Value = ToInvariant(this.OffsetFormatted);
            }
        }

        private static string ToInvariant(string formatted)
        {
            // Parses text in the current culture and writes it in the invariant culture, so the
            // SCL always gets a period separator. For example, "0,500" in a comma culture becomes
            // "0.500". Empty text stays empty.
            return string.IsNullOrEmpty(formatted) ? "" : decimal.Parse(formatted).ToString(CultureInfo.InvariantCulture);
        }

        protected void UpdateTooltip()
        {
            // With the F3 format these read "0.000 - 1.000" and "0.000 - 1000.000", the same
            // bounds Validate checks. A tooltip is empty when its value is null.
            this.ScaleFactorTooltip = (!this.ScaleFactor.HasValue ? "" : string.Concat(decimal.Zero.ToString(this.ScaleFactorFormat), " - ", decimal.One.ToString(this.ScaleFactorFormat)));
            this.OffsetTooltip = (!this.Offset.HasValue ? "" : string.Concat(decimal.Zero.ToString(this.OffsetFormat), " - ", (new decimal(1000)).ToString(this.OffsetFormat)));
        }

        public void Validate()
        {
            // The scale factor is checked first, so an exception there skips the offset check.
            this.ValidateScaleFactor();
            this.ValidateOffset();
        }

        protected void ValidateOffset()
        {
            decimal? nullable = this.Offset;
            // An offset passes only if it lies from 0 to 1000 and is a multiple of 0.001, since
            // new decimal(1,0,0,false,3) is 0.001. For example, 12.3456 % 0.001 is 0.0006, so it
            // fails. A null offset passes both range tests, but the modulo is null, so it also
            // fails.
            if (!(nullable.HasValue ? nullable.GetValueOrDefault() < decimal.Zero : false))
            {
                nullable = this.Offset;
                decimal num = new decimal(1000);
                if (!(nullable.HasValue ? nullable.GetValueOrDefault() > num : false))
                {
                    decimal? offset = this.Offset;
                    decimal num1 = new decimal(1, 0, 0, false, 3);
                    nullable = (offset.HasValue ? new decimal?(offset.GetValueOrDefault() % num1) : null);
                    decimal num2 = new decimal();
                    if (nullable.GetValueOrDefault() == num2 & nullable.HasValue)
                    {
                        return;
                    }
                }
            }
            // If the parameter is enabled or its state is unset, the code throws with a
            // "ParameterName" Data entry that names the parameter and the field. If it is
            // explicitly disabled, the offset is silently set to zero.
            bool? parameterEnabled = this.ParameterEnabled;
            if (!parameterEnabled.HasValue || parameterEnabled.HasValue && parameterEnabled.Value)
            {
                Exception exception = new Exception(Resources.Invalid_Parameter);
                exception.Data.Add("ParameterName", string.Concat(base.ParameterName, " ", Resources.Offset));
                throw exception;
            }
            this.Offset = new decimal?(decimal.Zero);
        }

        protected void ValidateScaleFactor()
        {
            decimal? nullable = this.ScaleFactor;
            // Same checks as the offset, but the range is 0 to 1. A null value also fails here.
            if (!(nullable.HasValue ? nullable.GetValueOrDefault() < decimal.Zero : false))
            {
                nullable = this.ScaleFactor;
                decimal num = decimal.One;
                if (!(nullable.HasValue ? nullable.GetValueOrDefault() > num : false))
                {
                    decimal? scaleFactor = this.ScaleFactor;
                    decimal num1 = new decimal(1, 0, 0, false, 3);
                    nullable = (scaleFactor.HasValue ? new decimal?(scaleFactor.GetValueOrDefault() % num1) : null);
                    decimal num2 = new decimal();
                    if (nullable.GetValueOrDefault() == num2 & nullable.HasValue)
                    {
                        return;
                    }
                }
            }
            // Throws for an enabled or unset parameter; a disabled one gets a scale factor of
            // zero.
            bool? parameterEnabled = this.ParameterEnabled;
            if (!parameterEnabled.HasValue || parameterEnabled.HasValue && parameterEnabled.Value)
            {
                Exception exception = new Exception(Resources.Invalid_Parameter);
                exception.Data.Add("ParameterName", string.Concat(base.ParameterName, " ", Resources.Scale_Factor));
                throw exception;
            }
            this.ScaleFactor = new decimal?(decimal.Zero);
        }

        protected string GetScaleFactorFormat()
        {
            int decimals = 0;
            // 0.001 in the invariant culture is "0.001", which splits into "0" and "001". That
            // gives 3 decimals and the format "F3".
            string[] parts = new decimal(1, 0, 0, false, 3).ToString(CultureInfo.InvariantCulture).Split(new char[] { '.' });
            if (parts.Length > 1)
            {
                decimals = parts[1].Length;
            }
            return string.Concat("F", decimals.ToString());
        }

        protected string GetOffsetFormat()
        {
            int decimals = 0;
            // Derived from the same 0.001 step as the scale factor format, so it also yields "F3".
            string[] parts = new decimal(1, 0, 0, false, 3).ToString(CultureInfo.InvariantCulture).Split(new char[] { '.' });
            if (parts.Length > 1)
            {
                decimals = parts[1].Length;
            }
            return string.Concat("F", decimals.ToString());
        }
    }
}
