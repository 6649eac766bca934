/*
 * Login dialog backed by a new LoginViewModel. Each password change is pushed as a SecureString
 * into an attached property. The OK and cancel buttons set DialogResult. After the dialog closes,
 * the caller reads the view model's UserCredential through Cred.
 */
namespace ConnectImport.View {
    
    public partial class LoginView : System.Windows.Window {
        
        public LoginView() {
            this.InitializeComponent();
            this.DataContext = new ConnectImport.ViewModel.LoginViewModel();
        }
        
        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.PasswordBox passwordBox = sender as System.Windows.Controls.PasswordBox;
            Model.PasswordBoxMVVMAttachedProperties.SetEncryptedPassword(passwordBox, passwordBox.SecurePassword);
        }

        private void BtnAnnuler_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog
            // returns this value.
            this.DialogResult = false;
        }

        private void BtnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        
        public ConnectImport.Model.Credential Cred
        {
            get
            {
                return ((ConnectImport.ViewModel.LoginViewModel)this.DataContext).UserCredential;
            }
        }
    }
}
