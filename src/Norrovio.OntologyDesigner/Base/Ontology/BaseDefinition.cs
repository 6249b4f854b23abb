using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Norrovio.OntologyDesigner.Base.Ontology
{
    /// <summary>
    /// Represents one loaded definition file: a root Definition element whose child
    /// elements are its sections (PropertyClasses, ContentClasses, ...), each holding its
    /// items (classes, properties, containers, value lists). The file is saved as it was
    /// loaded, apart from the edits made through this class.
    /// </summary>
    public class BaseDefinition
    {
        private readonly XmlDocument xml = new XmlDocument { PreserveWhitespace = true };

        public BaseDefinition(string path)
        {
            xml.Load(path);
        }

        /// <summary>
        /// Is true when the definition was edited since it was loaded or last saved.
        /// </summary>
        public bool Changed { get; private set; }

        public IEnumerable<XmlElement> Sections
        {
            get { return xml.DocumentElement.ChildNodes.OfType<XmlElement>(); }
        }

        public static IEnumerable<XmlElement> GetItems(XmlElement section)
        {
            return section.ChildNodes.OfType<XmlElement>();
        }

        /// <summary>
        /// Adds a copy of a template's item into the section of the same name, which is
        /// made if the definition has none.
        /// </summary>
        public XmlElement AddItem(XmlElement templateItem)
        {
            var sectionName = templateItem.ParentNode.Name;
            var section = Sections.FirstOrDefault(s => s.Name == sectionName)
                ?? (XmlElement)xml.DocumentElement.AppendChild(xml.CreateElement(sectionName, xml.DocumentElement.NamespaceURI));
            var item = (XmlElement)section.AppendChild(xml.ImportNode(templateItem, true));
            Changed = true;
            return item;
        }

        public void SetAttribute(XmlElement item, string name, string value)
        {
            item.SetAttribute(name, value);
            Changed = true;
        }

        public void Save(string path)
        {
            xml.Save(path);
            Changed = false;
        }
    }
}
