using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ConnectImport.Model;

namespace ConnectImport.ViewModel
{
    /// <summary>
    /// The import window's data: the scenarios, the company tree of the folder, the progress of
    /// the running import and the engine's answer. Holds the Core.Import that runs it.
    /// </summary>
    public class ImportViewModel : INotifyPropertyChanged
    {
        private Preference _selectedPreference;
        private int _fileCount, _progressCompany, _progressFile;
        private string _result = "";
        private bool _running;

        public event PropertyChangedEventHandler PropertyChanged;

        internal Core.Import Import { get; } = new Core.Import();

        public Credential UserCredential { get; set; }

        public ListPreferences Preferences { get; private set; }

        public ObservableCollection<Company> Companies { get; private set; }

        public ICommand ImportCommand { get; }

        public Preference SelectedPreference
        {
            get { return _selectedPreference; }
            set { _selectedPreference = value; Notify(nameof(SelectedPreference)); }
        }

        public int CompanyCount
        {
            get { return Companies == null ? 0 : Companies.Count; }
        }

        public int FileCount
        {
            get { return _fileCount; }
            private set { _fileCount = value; Notify(nameof(FileCount)); }
        }

        public int ProgressCompany
        {
            get { return _progressCompany; }
            private set { _progressCompany = value; Notify(nameof(ProgressCompany)); }
        }

        public int ProgressFile
        {
            get { return _progressFile; }
            private set { _progressFile = value; Notify(nameof(ProgressFile)); }
        }

        public string Result
        {
            get { return _result; }
            private set { _result = value; Notify(nameof(Result)); }
        }

        public ImportViewModel()
        {
            ImportCommand = new RelayCommand(async () => await RunImport(), () => !_running && SelectedPreference != null);
        }

        /// <summary>
        /// Scans the folder through the engine, lists the scenarios and chooses the one whose code
        /// was given (the "Personnalisé" entry when none matches). An empty token keeps the login.
        /// </summary>
        public void Load(string aFolder, string aPreferenceCode, string aToken)
        {
            Import.Directory = aFolder;
            Import.Token = aToken ?? "";
            Companies = Import.ImportTreeView.Children;
            Preferences = PreferencesManager.GetAllPreferences();
            SelectedPreference = Preferences.LastOrDefault(p => p.Code == (aPreferenceCode ?? "")) ?? Preferences.Last();
            Notify(nameof(Companies));
            Notify(nameof(CompanyCount));
            Notify(nameof(Preferences));
        }

        /// <summary>
        /// Runs the engine off the UI thread with the credential (or the token when there is none)
        /// and the chosen scenario, then shows its answer.
        /// </summary>
        public async Task RunImport()
        {
            _running = true;
            CommandManager.InvalidateRequerySuggested();
            try
            {
                Import.UserCredential = UserCredential;
                Import.PreferenceCode = SelectedPreference.Code;
                Import.ShowProgress = OnProgress;
                Result = await Task.Run(() => Import.Run());
            }
            catch (Exception e)
            {
                Result = e.Message;
            }
            finally
            {
                _running = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// The engine's progress callback: a company's first call (initProgress set) restarts the
        /// file bar with that company's file count.
        /// </summary>
        private void OnProgress(int aInitProgress, int aItemCompany, int aItemFile)
        {
            if (aInitProgress != 0 && aItemCompany >= 1 && aItemCompany <= CompanyCount)
            {
                FileCount = Companies[aItemCompany - 1].Files.Count;
            }
            ProgressCompany = aItemCompany;
            ProgressFile = aItemFile;
        }

        private void Notify(string aProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aProperty));
        }
    }

    /// <summary>
    /// A command that runs an action while its condition holds.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action aExecute, Func<bool> aCanExecute)
        {
            _execute = aExecute;
            _canExecute = aCanExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object aParameter)
        {
            return _canExecute();
        }

        public void Execute(object aParameter)
        {
            _execute();
        }
    }
}
