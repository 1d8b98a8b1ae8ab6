/*
 * Common base for stat values: holds the name and desc XML attributes and requires each subclass
 * to implement Clone, whose copy constructors chain to the protected one here to copy both
 * strings.
 */
using System.Xml.Serialization;

namespace Talbevia.Contracts.DashboardStats
{
    [System.Serializable]
    public abstract class ValueBase : System.ICloneable
    {
        public abstract object Clone();

        protected ValueBase()
        {
        }

        protected ValueBase(ValueBase obj)
        {
            Name = obj.Name;
            Description = obj.Description;
        }

        [XmlAttribute("desc")]
        public string Description { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
