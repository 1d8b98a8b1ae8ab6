/*
 * Named decimal stat typed dec, with the number in a val attribute. Clone goes through a private
 * copy constructor that also has the base copy name and description.
 */
using System;
using System.Xml.Serialization;

namespace Talbevia.Contracts.DashboardStats
{
    [Serializable]
    [XmlType("dec")]
    public class DecimalValue : ValueBase
    {
        public DecimalValue()
        {
        }

        private DecimalValue(DecimalValue obj) : base(obj)
        {
            Value = obj.Value;
        }

        [XmlAttribute("val")]
        public decimal Value { get; set; }

        public override object Clone()
        {
            return new DecimalValue(this);
        }
    }
}
