/*
 * Models import scenarios that are read as XML from the native ConnectImport.dll and managed
 * through P/Invoke calls. Preference keeps each flag as TRUE or FALSE text for XML and exposes
 * matching boolean views. PreferencesManager lists, adds, updates and deletes scenarios. Each list
 * it returns ends with an uncoded custom entry. GetByCode reloads the whole list on every call.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace ConnectImport.Model
{
    /// <summary>
    /// Root of the scenario list XML; each item is read from a Preference element.
    /// </summary>
    [XmlRoot(ElementName = "Preferences")]
    public class ListPreferences : ObservableCollection<Preference>
    {

        public ListPreferences()
        {
        }
    }

    [XmlType("Preference")]
    [XmlRoot("Preference")]
    public class Preference
    {
        /// <summary>
        /// An empty Code marks the custom entry, which IsEditable treats as editable.
        /// </summary>
        [XmlAttribute(AttributeName = "Code")]
        public string Code { get; set; }

        [XmlAttribute(AttributeName = "Name")]
        public string Nom { get; set; }

        /// <summary>
        /// Flags are stored as text so they serialize as element content. The AsBool properties
        /// below read and write these strings.
        /// </summary>
        [XmlElement(ElementName = "Update")]
        public string UpdateAsString { get; set; }

        [XmlElement(ElementName = "UpdateHistory")]
        public string UpdateHistoryAsString { get; set; }

        [XmlElement(ElementName = "FourDigitYear")]
        public string FourDigitYearAsString { get; set; }

        [XmlElement(ElementName = "CalcLengthService")]
        public string CalcLengthServiceAsString { get; set; }

        [XmlElement(ElementName = "AlwaysCreateEvent")]
        public string AlwaysCreateEventAsString { get; set; }

        [XmlElement(ElementName = "CancelAndReplaceAnalyticalBreakdown")]
        public string CancelAndReplaceAnalyticalBreakdownAsString { get; set; }

        [XmlElement(ElementName = "DeleteAfterImport")]
        public string DeleteAfterImportAsString { get; set; }

        public bool UpdateAsBool 
        {
            get 
            {
                // Upper-casing makes the test case-insensitive: "true" and "True" both give true,
                // and any other text gives false. The other AsBool properties convert the same
                // way.
                if (UpdateAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set 
            {
                // Writes the upper-case form, which the getter accepts.
                if (value)
                {
                    UpdateAsString = "TRUE";
                }
                else
                {
                    UpdateAsString = "FALSE";
                }

            }
        }

        public bool UpdateHistoryAsBool
        {
            get
            {
                if (UpdateHistoryAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    UpdateHistoryAsString = "TRUE";
                }
                else
                {
                    UpdateHistoryAsString = "FALSE";
                }

            }


        }

        public bool FourDigitYearAsBool
        {
            get 
            {
                if (FourDigitYearAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    FourDigitYearAsString = "TRUE";
                }
                else
                {
                    FourDigitYearAsString = "FALSE";
                }

            }
        }

        public bool CalcLengthServiceAsBool
        {
            get 
            {
                if (CalcLengthServiceAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set 
            {
                if (value)
                {
                    CalcLengthServiceAsString = "TRUE";
                }
                else
                {
                    CalcLengthServiceAsString = "FALSE";
                }

            }
        }

        public bool AlwaysCreateEventAsBool
        {
            get
            {
                if (AlwaysCreateEventAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    AlwaysCreateEventAsString = "TRUE";
                }
                else
                {
                    AlwaysCreateEventAsString = "FALSE";
                }

            }
        }

        public bool CancelAndReplaceAnalyticalBreakdownAsBool
        {
            get
            {
                if (CancelAndReplaceAnalyticalBreakdownAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    CancelAndReplaceAnalyticalBreakdownAsString = "TRUE";
                }
                else
                {
                    CancelAndReplaceAnalyticalBreakdownAsString = "FALSE";
                }

            }
        }

        public bool DeleteAfterImportAsBool
        {
            get
            {
                if (DeleteAfterImportAsString.ToUpper().Equals("TRUE"))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    DeleteAfterImportAsString = "TRUE";
                }
                else
                {
                    DeleteAfterImportAsString = "FALSE";
                }

            }
        }

        public bool IsEditable
        {
            get
            {
                // Only entries without a code are editable, such as the custom entry
                // GetAllPreferences appends. Scenarios loaded from the library carry their own
                // codes.
                return Code.Equals("");
            }
        }

        /// <summary>
        /// Starting every flag at FALSE keeps the AsBool getters working for entries built in code.
        /// It also covers XML that omits an element, since XmlSerializer calls this constructor and
        /// then overwrites only the elements it finds.
        /// </summary>
        public Preference()
        {
            Code = "";
            Nom = "";
            UpdateAsString = "FALSE";
            UpdateHistoryAsString = "FALSE";
            FourDigitYearAsString = "FALSE";
            CalcLengthServiceAsString = "FALSE";
            AlwaysCreateEventAsString = "FALSE";
            CancelAndReplaceAnalyticalBreakdownAsString = "FALSE";
            DeleteAfterImportAsString = "FALSE";
        }
    }

    public static class PreferencesManager
    {
        /// <summary>
        /// These native entry points use stdcall and ANSI strings, and their bool parameters use
        /// the default Win32 BOOL marshaling.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string GetAllScenarios();

        /// <summary>
        /// The flag parameters follow the same order as the Preference flags and the GetOptions
        /// bits.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern string AddScenario([MarshalAs(UnmanagedType.LPStr)] string aScenarioName, bool aWithUpdate, bool aMakeHisto
                                                , bool a4DigitYear, bool aCalcAnciennete, bool aAlwaysCreateEvt, bool aImportVentilAnnulRemp, bool aDeleteAfterImport);

        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern void UpdateScenario([MarshalAs(UnmanagedType.LPStr)] string aScenarioCode, [MarshalAs(UnmanagedType.LPStr)] string aScenarioName, bool aWithUpdate, bool aMakeHisto
                                                    , bool a4DigitYear, bool aCalcAnciennete, bool aAlwaysCreateEvt, bool aImportVentilAnnulRemp, bool aDeleteAfterImport);

        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        private static extern void DeleteScenario([MarshalAs(UnmanagedType.LPStr)] string aScenarioCode);

        /// <summary>
        /// Each call queries the library afresh. The appended entry gets an empty Code and all
        /// flags FALSE from the Preference constructor, and it always comes last in the list.
        /// </summary>
        public static ListPreferences GetAllPreferences()
        {
            StringReader sr = new StringReader(GetAllScenarios());
            XmlSerializer deserializer = new XmlSerializer(typeof(ListPreferences));
            ListPreferences l = (ListPreferences)deserializer.Deserialize(sr);

            // Ajout d'un scenario vide "Personnalisé"
            l.Add(new Preference 
            { 
                Nom = "Personnalisé" 
            });
                        
            return l;
        }

        /// <summary>
        /// Permet d'ajouter une préférence pour l'import depuis la fenêtre
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Update"></param>
        /// <param name="UpdateHistory"></param>
        /// <param name="FourDigitYear"></param>
        /// <param name="CalcLengthService"></param>
        /// <param name="AlwaysCreateEvent"></param>
        /// <param name="CancelAndReplaceAnalyticalBreakdown"></param>
        /// <param name="DeleteAfterImport"></param>
        /// <returns>code de la preference</returns>
        public static string AddPreference(string Name, bool Update, bool UpdateHistory, bool FourDigitYear, bool CalcLengthService, 
                                             bool AlwaysCreateEvent, bool CancelAndReplaceAnalyticalBreakdown, bool DeleteAfterImport)
        {
            // This class keeps no list, so GetAllPreferences and GetByCode see any added, updated
            // or deleted scenario on their next call.
            return AddScenario(Name, Update, UpdateHistory, FourDigitYear, CalcLengthService, AlwaysCreateEvent, CancelAndReplaceAnalyticalBreakdown, DeleteAfterImport);
        }

        public static void UpdatePreference(string Code, string Name, bool Update, bool UpdateHistory, bool FourDigitYear, bool CalcLengthService, 
                                            bool AlwaysCreateEvent, bool CancelAndReplaceAnalyticalBreakdown, bool DeleteAfterImport)
        {
            UpdateScenario(Code, Name, Update, UpdateHistory, FourDigitYear, CalcLengthService, AlwaysCreateEvent, CancelAndReplaceAnalyticalBreakdown, DeleteAfterImport);
        }

        public static void DeletePreference(string Code)
        {
            DeleteScenario(Code);
        }

        /// <summary>
        /// Scans the whole freshly loaded list with ordinal, case-sensitive comparison and keeps
        /// the last match. It returns null when no code matches. For an empty code it returns the
        /// appended custom entry, because that entry comes last.
        /// </summary>
        public static Preference GetByCode(string code)
        {
            ListPreferences allScenarios = PreferencesManager.GetAllPreferences();
            Preference selectedPreference = null;
            foreach (var pref in allScenarios)
            {
                if (pref.Code.Equals(code))
                {
                    selectedPreference = pref;
                }
            }
            return selectedPreference;
        }



    }
}
