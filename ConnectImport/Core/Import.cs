/*
 * Runs an import through native ConnectImportDll calls, either from a folder or from an in-memory
 * company tree, and with either a saved scenario code or an options bit mask. Setting Directory
 * loads the tree for that folder. Setting ImportTreeView clears the folder, so Run uses the tree
 * instead. PreferenceCode picks the scenario that Run applies, and Token supplies a default
 * credential when UserCredential is unset. Run turns each company password and the user password
 * into plain strings just before the native call, and frees the user password's BSTR afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using ConnectImport.Model;

namespace ConnectImport.Core
{
    class Import
    {
        /// <summary>
        /// Folder path. When it is null or empty, Run imports from importTree instead of from a
        /// folder.
        /// </summary>
        private String directory;
        /// <summary>
        /// Company tree. Run reads company passwords from it in both modes, so it must be set
        /// before Run is called.
        /// </summary>
        private ImportTreeView importTree;
        private string _preferenceCode = "";
        /// <summary>
        /// Holds the characters written through Token. Run uses this same instance as the password
        /// of the default credential.
        /// </summary>
        private SecureString _token = new SecureString();

        public ProcDefShowProgress ShowProgress { get; set; }

        public String Directory
        {
            get
            {
                return directory;
            }
            set
            {
                directory = value;
                // The tree is rebuilt from the XML that the native GetImportTree returns for this
                // folder, so each assignment reloads it.
                importTree = new ImportTreeView(ConnectImportDll.GetImportTree(this.directory));
            }
        }


        public ImportTreeView ImportTreeView
        {
            get
            {
                return importTree;
            }
            set
            {
                importTree = value;
                // Clearing the folder makes Run take the tree branch. Whichever of Directory and
                // ImportTreeView was set last decides the mode.
                directory = "";
            }
        }

        public Preference ImportPreference
        {
            get;
            set;
        }

        public string PreferenceCode
        {
            get
            {
                return _preferenceCode;
            }
            set
            {
                _preferenceCode = value;
                // Each assignment reloads every scenario from the native library. An unknown code
                // leaves ImportPreference null. An empty code selects the appended custom entry,
                // because GetByCode keeps the last match.
                ImportPreference = PreferencesManager.GetByCode(value);
            }
        }

        public Credential UserCredential { get; set; }

        public String Token
        {
            get
            {
                // The BSTR copy is freed at once; the caller receives an ordinary managed string.
                IntPtr unsecureToken = Marshal.SecureStringToBSTR(_token);
                String unsecureTokenStr = Marshal.PtrToStringBSTR(unsecureToken);
                Marshal.FreeBSTR(unsecureToken);

                return unsecureTokenStr;
            }
            set
            {
                // Clearing first makes a new token replace the previous characters instead of
                // being appended to them.
                this._token.Clear();

                for (int i = 0; i < value.Length; i++)
                {
                    char c = value[i];
                    this._token.AppendChar(c);
                }
                
            }
        }

        /// <summary>
        /// Builds a bit mask with one bit per flag: Update 1, UpdateHistory 2, FourDigitYear 4,
        /// CalcLengthService 8, AlwaysCreateEvent 16, CancelAndReplaceAnalyticalBreakdown 32,
        /// DeleteAfterImport 64. For example, Update plus FourDigitYear gives 1 + 4 = 5, and all
        /// seven flags give 127.
        /// </summary>
        private int GetOptions()
        {
            int options = 0;

            if (ImportPreference.UpdateAsBool)
            {
                options = options + 1;
            }
            if (ImportPreference.UpdateHistoryAsBool)
            {
                options = options + 2;
            }
            if (ImportPreference.FourDigitYearAsBool)
            {
                options = options + 4;
            }
            if (ImportPreference.CalcLengthServiceAsBool)
            {
                options = options + 8;
            }
            if (ImportPreference.AlwaysCreateEventAsBool)
            {
                options = options + 16;
            }
            if (ImportPreference.CancelAndReplaceAnalyticalBreakdownAsBool)
            {
                options = options + 32;
            }
            if (ImportPreference.DeleteAfterImportAsBool)
            {
                options = options + 64;
            }
            return options;
        }

        /// <summary>
        /// Returns one plain password per company, in the tree's child order, so positions line up
        /// with the companies the native import receives. Each BSTR copy is freed right after it is
        /// read.
        /// </summary>
        private String[] GetCnyPasswordList()
        {
            List<string> passwords;
            try
            {
                passwords = new List<string>();

                foreach (Company c in importTree.Children)
                {
                    IntPtr credentialToken = Marshal.SecureStringToBSTR(c.Password);
                    passwords.Add(Marshal.PtrToStringBSTR(credentialToken));
                    Marshal.FreeBSTR(credentialToken);
                }

                return passwords.ToArray();
            }
            finally
            {
                passwords = null;
            }
        }
         
        public string Run()
        {
            // Without an explicit credential, the login is the literal "_TOK" and the password is
            // the token set through Token.
            if (UserCredential == null) 
            {
                UserCredential = new Credential();
                UserCredential.Login = "_TOK";
                UserCredential.Password = _token;
            }

            // Passwords are read before the mode is chosen, so importTree must be non-null even
            // for a folder import.
            string[] companyPasswords = GetCnyPasswordList();
            // This BSTR is freed in the finally block, after whichever native call runs has
            // returned or thrown.
            IntPtr unsecureCredentialPassword = Marshal.SecureStringToBSTR(UserCredential.Password);
            try
            {
                // A folder that is set means the import runs from the folder path; its tree only
                // gives the company passwords.
                if (!String.IsNullOrEmpty(directory))
                {
                    // An empty Code marks the custom entry, whose flags are sent as a GetOptions
                    // mask. Any other code is passed as-is so the stored scenario applies.
                    if ("" == ImportPreference.Code)
                    {
                        return ConnectImportDll.ImportFolderOptions(directory, UserCredential.Login, Marshal.PtrToStringBSTR(unsecureCredentialPassword),
                                                                     companyPasswords, GetOptions(), ShowProgress);
                    }
                    return ConnectImportDll.ImportFolderScenario(directory, UserCredential.Login, Marshal.PtrToStringBSTR(unsecureCredentialPassword),
                                                                    companyPasswords, ImportPreference.Code, ShowProgress);
                }
                // In tree mode, the tree is sent as the ISO-8859-1 XML text built by
                // ImportTreeView.ToString.
                if ("" == ImportPreference.Code)
                {
                    return ConnectImportDll.ImportByImportTreeOptions(importTree.ToString(), UserCredential.Login, Marshal.PtrToStringBSTR(unsecureCredentialPassword), 
                                                                      companyPasswords, GetOptions(), ShowProgress);
                }
                return ConnectImportDll.ImportByImportTreeScenario(importTree.ToString(), UserCredential.Login, Marshal.PtrToStringBSTR(unsecureCredentialPassword), 
                                                                   companyPasswords, ImportPreference.Code, ShowProgress);
            }
            finally
            {
                Marshal.FreeBSTR(unsecureCredentialPassword);
                companyPasswords = null;
            }
        }


    }
}
