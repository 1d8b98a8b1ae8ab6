/*
 * XML shape of a stats report: a groups root holding group elements, each with a name attribute
 * and a mixed list of decimal, limited-decimal and string values. Both constructors start their
 * lists empty, so callers can add items at once. MachineName and Type are kept out of the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Talbevia.Contracts.DashboardStats
{
    [Serializable]
    [XmlRoot("groups")]
    public class DashboardStats
    {
        public DashboardStats()
        {
            Groups = new List<Group>();
        }

        [XmlElement("group")]
        public List<Group> Groups { get; set; }

        [XmlIgnore]
        public string MachineName { get; set; }

        [XmlIgnore]
        public DashboardStatsType Type { get; set; }
    }

    [Serializable]
    public class Group
    {
        public Group()
        {
            Values = new List<ValueBase>();
        }

        [XmlElement(typeof(DecimalValue))]
        [XmlElement(typeof(DecimalValueLimited))]
        [XmlElement(typeof(StringValue))]
        public List<ValueBase> Values { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
