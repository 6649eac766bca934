/*
 * Holds a single boolean flag, stored in a private field behind a plain property.
 */
using System.Xml.Serialization;

namespace ConnectImport.Model
{
    class PreRequis
    {
        private bool nePlusAfficher;

        public bool NePlusAfficher
        {
            get { return nePlusAfficher; }
            set { nePlusAfficher = value; }
        }
    }
}
