/*
 * Stores one dimension value as text, the number that goes with it, and a flag telling whether
 * that text may be read as a number.
 */
using System;
using System.Linq;

namespace Assets.FactLib
{
    /// <summary>
    /// A part of a fact consists of a dimension value and an accompanying value.
    /// Example: "1992 and 250.000", "2003 and 450.000" are fact parts of the fact "Amsterdam population size: 1992 is 250.000, 2003 is 450.000"
    /// </summary>
    public class FactPart
    {
        public FactPart(String dimValue, decimal value, bool dimIsNumerical)
        {
            this.dimIsNumerical = dimIsNumerical;
            this.dimValue = dimValue;
            this.value = value;
        }

        private String dimValue;
        public String DimValue
        {
            get { return this.dimValue; }
            set { this.dimValue = value; }
        }

        /// <summary>
        /// Parses the stored text on every read, with invariant culture and any number style, so
        /// "1992" gives 1992. It throws when the flag is false. The parse itself also throws if the
        /// flag is set but the text is not a number.
        /// </summary>
        public decimal DimDecimal
        {
            get
            {
                if (!this.DimIsNumerical)
                {
                    throw new Exception("This dimension is not numerical");
                }
                return Decimal.Parse(this.dimValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private decimal value;
        public decimal Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        private bool dimIsNumerical;
        public bool DimIsNumerical
        {
            get { return dimIsNumerical; }
            set { this.dimIsNumerical = value; }
        }

        /// <summary>
        /// The copy shares no state with this part, so changing it leaves the Fact's stored values
        /// as they were.
        /// </summary>
        public FactPart Clone()
        {
            return new FactPart(dimValue, value, dimIsNumerical);
        }

        public override string ToString()
        {
            return Value + "(" + DimValue + ")";
        }
    }
}
