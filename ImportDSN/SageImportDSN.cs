/*
 * Static entry point whose string arguments are marshaled as BSTRs for unmanaged callers; each
 * call creates a new MainImportDSN and returns its result unchanged.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.InteropServices;
namespace ImportDSN
{
    public class SageImportDSN
    {
        public static  bool  ImporteFichierDsnDansLaPaie([MarshalAs(UnmanagedType.BStr)]string aConnexionString, [MarshalAs(UnmanagedType.BStr)]string aFileName, [MarshalAs(UnmanagedType.BStr)]string aSiren, [MarshalAs(UnmanagedType.BStr)]string aFileNameMess)
        {
            MainImportDSN MyMainImport = new MainImportDSN();
          return MyMainImport.ImporteFichierDsnDansLaPaie(aConnexionString, aFileName, aSiren, aFileNameMess);
        }

    }
}
