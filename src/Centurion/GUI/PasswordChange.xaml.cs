using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Extensions.CognitoAuthentication;
using Centurion_v1._0.Centurion.App;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Logika interakce pro PasswordChange.xaml
    /// </summary>
    public partial class PasswordChange : System.Windows.Controls.UserControl
    {
        // credentials of the user changing the password
        public string username;
        /// <summary>
        /// Held in memory for the password change call, which needs the current password along with
        /// the new one.
        /// </summary>
        public string password;

        // reference to the main application window
        MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Username and cached password are taken at construction, so the main window must hold
        /// both before this prompt is created.
        /// </summary>
        public PasswordChange()
        {
            // Initialize the UserControl
            InitializeComponent();

            // Get username from MainWindow
            this.username = mainWindow.GetCurrentUsername();

            // Get password from MainWindow and clear it there
            this.password = mainWindow.GetCachedPassword();
            // The cached copy in the main window is cleared right away, leaving this control as
            // the only holder.
            mainWindow.ClearCachedPassword();

            // Attach Loaded event handler
            this.Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// Focus the password box
        /// </summary>
        /// <param name="sender"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the TextBox after the control is loaded
            this.passwordBoxPassword1.Focus();
        }

        /// <summary>
        /// Function reacting on the Accept click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Accept_Click(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password returns an empty string, not null, when nothing is typed, so
            // the checks below can use Length safely.
            string inp1 = this.passwordBoxPassword1.Password;
            string inp2 = this.passwordBoxPassword2.Password;

            // initiate password check for lenght
            if (inp1.Length < 8)
            {
                // Length is checked first so a short password gets the specific message rather
                // than the generic invalid one.
                this.promptError.Text = "Heslo je příliš krátké, je potřeba minimálně 8 znaků.";
                return;
            }

            // initiate check for unsupported signs
            if (!Tools.CheckPasswordValidity(inp1))
            {
                // Character rules are decided by Tools.CheckPasswordValidity.
                this.promptError.Text = "Nevhodné heslo. Zkuste to znovu.";
                return;
            }

            // initiate the typing check
            if (inp1 != inp2)
            {
                // Compared last, after the first entry already passed length and character checks.
                this.promptError.Text = "Hesla se neshoduji. Zkuste to znovu.";
                return;
            }

            // fire the save data method
            string newPassword = inp1;
            // The form is closed after the call returns whatever its outcome; error reporting is
            // left to ChangeAmazonPassword.
            await mainWindow.ChangeAmazonPassword(this.username, this.password, newPassword);

            // close this form      
            this.mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Function reacting on the Close click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling tells the user the password stayed unchanged before closing the form.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Heslo nebylo změněno.");
            });
            this.mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Function reacting on the 'esc' key press event, performing similar activity as
        /// close button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Check if the key pressed is the Escape key
            if (e.Key == Key.Escape)
            {
                // Escape behaves the same as the Close button.
                this.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Alert", "Heslo nebylo změněno.");
                });
                this.mainWindow.ClearFormLoader();
            }
        }
    }
}
