/*
 * Maps company-tree XML to objects and back. The constructor parses XML into a Companies object,
 * Children exposes its company list, and ToString writes that list back out as XML. Error maps an
 * element's inner text to a message string.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace ConnectImport.Model
{
    public class Error
    {
        [XmlText]
        public string errorMessage { get; set; }
        
        public Error()
        {

        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
            }
        }
    }

    public class ImportTreeView : GenericTreeViewObject
    {
        /// <summary>
        /// Filled by the constructor; Children reads through it.
        /// </summary>
        public Companies children;

        public override string ToString()
        {
            // The same encoding writes the bytes and decodes them back, so the text round-trips
            // and its XML declaration names ISO-8859-1.
            Encoding encoding = Encoding.GetEncoding("ISO-8859-1");
            var settings = new System.Xml.XmlWriterSettings()
            {
                Encoding = encoding
            };


            using (var stream = new System.IO.MemoryStream())
            using (var xmlWriter = System.Xml.XmlWriter.Create(stream, settings))
            {
                // The root element is named Companies instead of the default name derived from the
                // collection type.
                var serializer = new XmlSerializer(typeof(ObservableCollection<Company>), new XmlRootAttribute("Companies"));
                serializer.Serialize(xmlWriter, Children);

                return encoding.GetString(stream.ToArray());
            }
            
        }

        public ImportTreeView(string importTreeXml)
        {
            System.IO.StringReader sr = new System.IO.StringReader(importTreeXml);
            XmlSerializer deserializer = new XmlSerializer(typeof(Companies));
            children = (Companies)deserializer.Deserialize(sr);
        }

        public ObservableCollection<Company> Children
        {
            get
            {
                return children.Children;
            }
            // Assignments are ignored, so the list always comes from the XML given to the
            // constructor.
            set
            {
            }
        }
    }
}
