/*
 * Forwards the application's startup event arguments to Launcher.Start when the application
 * starts.
 */
namespace ConnectImport {
    
    public partial class App : System.Windows.Application {
        
        private void Application_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            Launcher.Start(e);
        }
    }
}
