using ConnectImport.Model;

namespace ConnectImport.ViewModel
{
    /// <summary>
    /// The login dialog's data: LoginTextBox and the PasswordBox are bound to UserCredential.
    /// </summary>
    public class LoginViewModel
    {
        public Credential UserCredential { get; set; }

        public LoginViewModel()
        {
            UserCredential = new Credential();
        }
    }
}
