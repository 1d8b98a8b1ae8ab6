/*
 * Decimal stat with bounds, typed dec_lim, carrying max, min and val as attributes. Clone builds a
 * new instance through the private copy constructor, which copies the three numbers and lets the
 * base copy name and description. Value is not clamped to Min..Max here.
 */
using System;
using System.Xml.Serialization;

namespace Talbevia.Contracts.DashboardStats
{
    [Serializable]
    [XmlType("dec_lim")]
    public class DecimalValueLimited : ValueBase
    {
        public DecimalValueLimited()
        {
        }

        private DecimalValueLimited(DecimalValueLimited obj) : base(obj)
        {
            Max = obj.Max;
            Min = obj.Min;
            Value = obj.Value;
        }

        [XmlAttribute("max")]
        public decimal Max { get; set; }

        [XmlAttribute("min")]
        public decimal Min { get; set; }

        [XmlAttribute("val")]
        public decimal Value { get; set; }

        public override object Clone()
        {
            return new DecimalValueLimited(this);
        }
    }
}
