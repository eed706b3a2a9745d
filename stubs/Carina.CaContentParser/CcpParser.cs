// Stand-in for the Carina.CaContentParser library, which can't be had here. It defines its own
// CCX format: an XML file whose MedicalInfo element holds Item children, <Item No="3">F</Item>,
// the number being the item's field. Only the members that CcxEdit calls are here.
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Carina.CaContentParser {
    /// <summary>
    /// A CCX file, read whole into memory.
    /// </summary>
    public class CcpParser {
        private readonly XDocument _document;

        public string FilePath { get; }

        public CcpMedicalInfo MedicalInfo { get; }

        /// <summary>
        /// Reads the file; throws when it is not XML or has no MedicalInfo.
        /// </summary>
        public CcpParser(string filePath) {
            _document = XDocument.Load(filePath, LoadOptions.PreserveWhitespace);
            var element = _document.Descendants("MedicalInfo").FirstOrDefault();
            if (element == null) {
                throw new InvalidDataException("No MedicalInfo in " + filePath);
            }
            FilePath = filePath;
            MedicalInfo = new CcpMedicalInfo(element);
        }

        /// <summary>
        /// Writes the whole file back to its path, in UTF-8, with an XML declaration only if it had one.
        /// </summary>
        public void Save() {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = _document.Declaration == null, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(FilePath, settings)) {
                _document.Save(writer);
            }
        }
    }

    /// <summary>
    /// The medical information of a CCX file: values by item number.
    /// </summary>
    public class CcpMedicalInfo {
        private readonly XElement _element;

        internal CcpMedicalInfo(XElement element) {
            _element = element;
        }

        private XElement FindItem(int no) {
            return _element.Elements("Item").FirstOrDefault(i => (string)i.Attribute("No") == no.ToString());
        }

        /// <summary>
        /// The item's value; an absent item reads as empty.
        /// </summary>
        public string GetValue(int no) {
            var item = FindItem(no);
            return item == null ? string.Empty : item.Value;
        }

        /// <summary>
        /// Sets the item's value, adding the item when it is absent.
        /// </summary>
        public void SetValue(int no, string value) {
            var item = FindItem(no);
            if (item == null) {
                _element.Add(new XElement("Item", new XAttribute("No", no), value));
            } else {
                item.Value = value;
            }
        }
    }
}
