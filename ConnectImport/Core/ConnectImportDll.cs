/*
 * Declares the native import engine's entry points and the stdcall progress delegate the engine
 * calls back. The usual flow is GetImportTree to turn a folder into tree XML, then
 * ImportByImportTreeOptions or ImportByImportTreeScenario with that XML. The folder variants skip
 * the tree step and take the path directly. Each import takes a user, a password and a string
 * array, plus either an options mask or a scenario code, and it returns a string. Two further
 * entry points list and delete history entries.
 */
using System;
using System.Runtime.InteropServices;

namespace ConnectImport.Core
{
    /// <summary>
    /// Entry points of the native import engine. Strings travel as ANSI, and the calls use stdcall.
    /// </summary>
    static class ConnectImportDll
    {
        /// <summary>
        /// Takes a folder path and returns the tree as XML text, which the ImportTreeView
        /// constructor deserializes as Companies. ImportTreeView.ToString produces the text that
        /// the ByImportTree imports take back, so any edits made to the tree reach the engine that
        /// way.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetImportTree([MarshalAs(UnmanagedType.LPStr)] string folderToImport);

        /// <summary>
        /// Options is the bit mask built by GetOptions. The callback reports progress while the
        /// call runs.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string ImportByImportTreeOptions([MarshalAs(UnmanagedType.LPStr)] String aImportTree, [MarshalAs(UnmanagedType.LPStr)] string aUser, [MarshalAs(UnmanagedType.LPStr)] string aPassword,
                                                               [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 1)] String[] aPassSoc, int Options, ProcDefShowProgress showProgressCallBack);

        /// <summary>
        /// Matches ImportByImportTreeOptions argument for argument, except that the first is a
        /// folder path rather than tree XML.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string ImportFolderOptions([MarshalAs(UnmanagedType.LPStr)] String aFolder, [MarshalAs(UnmanagedType.LPStr)] string aUser, [MarshalAs(UnmanagedType.LPStr)] string aPassword,
                                                   [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 1)] String[] aPassSoc, int Options, ProcDefShowProgress showProgressCallBack);

        /// <summary>
        /// Uses the options stored under aCodeScenario instead of a bit mask.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string ImportByImportTreeScenario([MarshalAs(UnmanagedType.LPStr)] String aImportTree, [MarshalAs(UnmanagedType.LPStr)] string aUser, [MarshalAs(UnmanagedType.LPStr)] string aPassword,
                                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 1)] String[] aPassSoc, [MarshalAs(UnmanagedType.LPStr)] string aCodeScenario, 
                                                       ProcDefShowProgress showProgressCallBack);
        
        /// <summary>
        /// The folder counterpart of ImportByImportTreeScenario. aCodeScenario is a scenario code
        /// such as one returned by PreferencesManager.AddPreference or read from GetAllPreferences.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string ImportFolderScenario([MarshalAs(UnmanagedType.LPStr)] String aFolder, [MarshalAs(UnmanagedType.LPStr)] string aUser, [MarshalAs(UnmanagedType.LPStr)] string aPassword,
                                                       [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 1)] String[] aPassSoc, [MarshalAs(UnmanagedType.LPStr)] string aCodeScenario, 
                                                       ProcDefShowProgress showProgressCallBack);

        /// <summary>
        /// Takes no arguments and returns every history entry as a single string.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetAllHistoriques();

        /// <summary>
        /// Returns nothing, so a caller gets no success or failure value to check. Calling
        /// GetAllHistoriques again shows whether the entry is gone.
        /// </summary>
        [DllImport("ConnectImport.dll", CallingConvention = CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern void DeleteHistory([MarshalAs(UnmanagedType.LPStr)] string aHistoryId);   

    }
    /// <summary>
    /// Must stay stdcall to match the engine. The delegate has to stay referenced until the call
    /// returns, which the ShowProgress property ensures.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ProcDefShowProgress(int initProgress, int itemCompany, int itemFile);
}
