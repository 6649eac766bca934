using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ConnectImport.Model
{
    /// <summary>
    /// PasswordBox offers no bindable password: the view copies SecurePassword into this attached
    /// property, whose binding hands it to the view model.
    /// </summary>
    public static class PasswordBoxMVVMAttachedProperties
    {
        public static readonly DependencyProperty EncryptedPasswordProperty = DependencyProperty.RegisterAttached(
            "EncryptedPassword", typeof(SecureString), typeof(PasswordBoxMVVMAttachedProperties),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static SecureString GetEncryptedPassword(PasswordBox aPasswordBox)
        {
            return (SecureString)aPasswordBox.GetValue(EncryptedPasswordProperty);
        }

        public static void SetEncryptedPassword(PasswordBox aPasswordBox, SecureString aValue)
        {
            aPasswordBox.SetValue(EncryptedPasswordProperty, aValue);
        }
    }
}
