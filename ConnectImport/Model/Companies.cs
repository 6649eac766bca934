using System.Collections.ObjectModel;
using System.Security;
using System.Xml.Serialization;

namespace ConnectImport.Model
{
    /// <summary>
    /// The companies of a folder to import, as GetImportTree returns them. [XmlElement] keeps the
    /// items directly under the root, the shape ImportTreeView.ToString writes back.
    /// </summary>
    [XmlRoot("Companies")]
    public class Companies
    {
        [XmlElement("Company")]
        public ObservableCollection<Company> Children { get; set; }

        public Companies()
        {
            Children = new ObservableCollection<Company>();
        }
    }

    /// <summary>
    /// One company of the tree and its files. The password travels in the engine's passSoc array,
    /// never in the XML.
    /// </summary>
    [XmlType("Company")]
    public class Company
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("File")]
        public ObservableCollection<string> Files { get; set; }

        [XmlIgnore]
        public SecureString Password { get; set; }

        public Company()
        {
            Name = "";
            Files = new ObservableCollection<string>();
            Password = new SecureString();
        }
    }
}
