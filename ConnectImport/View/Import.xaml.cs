/*
 * Window backed by a new ImportViewModel created in the constructor; Cred reads and writes that
 * view model's UserCredential, so a caller can hand in a credential before showing the window.
 */
namespace ConnectImport.View {
    
    public partial class ImportWindow : System.Windows.Window {
        
        public ImportWindow() {
            this.InitializeComponent();
            this.DataContext = new ConnectImport.ViewModel.ImportViewModel();
        }
        
        
        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }


        public ConnectImport.Model.Credential Cred
        {
            get 
            {
                return ((ConnectImport.ViewModel.ImportViewModel)this.DataContext).UserCredential;
            }
            set
            {
                // A null value is ignored, so the view model keeps its current credential.
                if (value != null)
                    ((ConnectImport.ViewModel.ImportViewModel)this.DataContext).UserCredential = value;
            }
        }
    }
}
