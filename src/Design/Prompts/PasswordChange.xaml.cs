/*
 * Prompt for setting a new password for the signed-in user. The constructor takes the username and
 * cached password from the main window and then clears that cache. Accept checks the new password
 * for at least eight characters, for Tools.CheckPasswordValidity and for a match with the repeat
 * box, then calls ChangeAmazonPassword with the old and new passwords and closes. Close only shows
 * an alert and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Centurion_v1._0.Design.Prompts
{
    public partial class PasswordChange : UserControl
    {
        public string username;
        public string password;

        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        public PasswordChange()
        {
            InitializeComponent();

            username = mainWindow.GetCurrentUsername();
            // The cached password is copied before the cache is cleared, so the main window must
            // have cached it before this prompt is built.
            password = mainWindow.GetCachedPassword();

            mainWindow.ClearCachedPassword();
        }

        private async void Accept_Click(object sender, RoutedEventArgs e)
        {

            string firstValue = passwordBoxPassword1.Password;
            string secondValue = passwordBoxPassword2.Password;

            // Checks run in order and stop at the first failure; a seven-character entry shows the
            // length message even if the two boxes differ.
            if (firstValue.Length < 8)
            {
                promptError.Text = "Heslo je příliš krátké, je potřeba minimálně 8 znaků.";
                return;
            }

            if (!Tools.CheckPasswordValidity(firstValue))
            {
                promptError.Text = "Nevhodné heslo. Zkuste to znovu.";
                return;
            }

            if (firstValue != secondValue)
            {
                promptError.Text = "Hesla se neshoduji. Zkuste to znovu.";
                return;
            }

            string newPassword = firstValue;

            // The old password captured at construction goes with the new one; the prompt closes
            // only after this call finishes.
            await mainWindow.ChangeAmazonPassword(username, password, newPassword);

            mainWindow.ClearFormLoader();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.HandleNotification("Alert", "Heslo nebylo změněno.");

            mainWindow.ClearFormLoader();
        }
    }
}
