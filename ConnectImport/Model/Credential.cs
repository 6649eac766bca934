using System.Security;

namespace ConnectImport.Model
{
    /// <summary>
    /// The payroll login and its password, kept as a SecureString so it never sits in a plain
    /// string longer than an engine call needs.
    /// </summary>
    public class Credential
    {
        public string Login { get; set; }

        public SecureString Password { get; set; }

        public Credential()
        {
            Login = "";
            Password = new SecureString();
        }
    }
}
