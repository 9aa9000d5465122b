using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// One element of an XML document: its attributes by name and its child elements. Setting an
    /// attribute edits the document in place, so ToString of the root shows every edit.
    /// </summary>
    public sealed class DynamicXml
    {
        private readonly XElement m_Element;

        private DynamicXml(XElement element)
        {
            m_Element = element;
        }

        /// <summary>
        /// The root element of the file.
        /// </summary>
        public static DynamicXml FromFile(FileInfo file)
        {
            return new DynamicXml(XDocument.Load(file.FullName).Root);
        }

        /// <summary>
        /// The root element of the text.
        /// </summary>
        public static DynamicXml FromString(string xml)
        {
            return new DynamicXml(XDocument.Parse(xml).Root);
        }

        /// <summary>
        /// The attribute's value, null when the element has no such attribute; setting adds or
        /// replaces it.
        /// </summary>
        public string this[string attributeName]
        {
            get { return m_Element.Attribute(attributeName)?.Value; }
            set { m_Element.SetAttributeValue(attributeName, value); }
        }

        /// <summary>
        /// The first child element with the name, null when there is none.
        /// </summary>
        public DynamicXml GetElement(string name)
        {
            XElement element = m_Element.Element(name);
            return element == null ? null : new DynamicXml(element);
        }

        /// <summary>
        /// The child elements with the name, in document order.
        /// </summary>
        public IEnumerable<DynamicXml> GetElements(string name)
        {
            return m_Element.Elements(name).Select(e => new DynamicXml(e));
        }

        /// <summary>
        /// The first element below this one whose attribute has the value, null when there is none.
        /// </summary>
        public DynamicXml GetElementFromAttribute(string attributeName, string value)
        {
            return Find(e => (string)e.Attribute(attributeName) == value);
        }

        /// <summary>
        /// The first element below this one whose two attributes have the two values (an option by
        /// its group and its name), null when there is none.
        /// </summary>
        public DynamicXml GetOptionElement(string attributeName1, string value1, string attributeName2, string value2)
        {
            return Find(e => (string)e.Attribute(attributeName1) == value1 && (string)e.Attribute(attributeName2) == value2);
        }

        public override string ToString()
        {
            return m_Element.ToString();
        }

        private DynamicXml Find(System.Func<XElement, bool> match)
        {
            XElement element = m_Element.Descendants().FirstOrDefault(match);
            return element == null ? null : new DynamicXml(element);
        }
    }
}
