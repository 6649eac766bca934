using System.Windows;
using ConnectImport.View;
using ConnectImport.ViewModel;

namespace ConnectImport
{
    /// <summary>
    /// Starts the program as the payroll program calls it: ConnectImport &lt;folder&gt;
    /// [scenario code] [token]. Without a token the login dialog asks for the credential first.
    /// </summary>
    public static class Launcher
    {
        public static void Start(StartupEventArgs e)
        {
            string folder = e.Args.Length > 0 ? e.Args[0] : "";
            string preferenceCode = e.Args.Length > 1 ? e.Args[1] : "";
            string token = e.Args.Length > 2 ? e.Args[2] : "";
            Application application = Application.Current;
            // The login dialog closes before the import window opens: only an explicit shutdown
            // may end the program until then.
            application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Model.Credential credential = null;
            if (token == "")
            {
                LoginView login = new LoginView();
                if (login.ShowDialog() != true)
                {
                    application.Shutdown();
                    return;
                }
                credential = login.Cred;
            }
            ImportWindow importWindow = new ImportWindow();
            importWindow.Cred = credential;
            ((ImportViewModel)importWindow.DataContext).Load(folder, preferenceCode, token);
            application.MainWindow = importWindow;
            application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            importWindow.Show();
        }
    }
}
