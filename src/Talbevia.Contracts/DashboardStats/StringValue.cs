/*
 * Text stat typed str; XmlText makes Value the element's text content while name and desc stay
 * attributes. Clone copies through the private constructor.
 */
using System;
using System.Xml.Serialization;

namespace Talbevia.Contracts.DashboardStats
{
    [Serializable]
    [XmlType("str")]
    public class StringValue : ValueBase
    {
        public StringValue()
        {
        }

        private StringValue(StringValue obj) : base(obj)
        {
            Value = obj.Value;
        }

        [XmlText]
        public string Value { get; set; }

        public override object Clone()
        {
            return new StringValue(this);
        }
    }
}
