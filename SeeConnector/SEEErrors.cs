using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeeConnector
{
    /// <summary>
    /// The platform's error catalogue: one message a key "&lt;full type name of the call&gt;:&lt;code&gt;".
    /// </summary>
    [XmlRoot("SEEErrors")]
    public class SEEErrors
    {
        [XmlElement("SEEError")]
        public List<SEEError<string, string>> Errors = new List<SEEError<string, string>>();

        /// <summary>
        /// The entry of that key, or null.
        /// </summary>
        public SEEError<string, string> GetErrorByCode(string aKey)
        {
            return Errors.Find(e => e.key == aKey);
        }
    }

    [XmlType("SEEError")]
    public class SEEError<TKey, TValue>
    {
        public TKey key;
        public TValue value;
    }
}
