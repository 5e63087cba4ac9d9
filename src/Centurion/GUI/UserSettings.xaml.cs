using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Logika interakce pro UserSettings.xaml
    /// </summary>
    public partial class UserSettings : System.Windows.Controls.UserControl
    {
        // direct access to user data
        UserItemModel UserData { get; set; }

        // setup reference to the parent
        MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// UserData is copied from the main window at construction; later changes there are not
        /// picked up by this page.
        /// </summary>
        public UserSettings()
        {
            // Initialize the UserControl
            InitializeComponent();

            // Get predefined values from MainWindow
            UserData = this.mainWindow.UserData;

            // Attach Loaded event handler
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the main window's workspace caption before data loads.
            this.mainWindow.lblWorkspace.Content = "Uživatel";
            await this.LoadUserData();
        }

        /// <summary>
        /// Function that reacts for back button actions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // Back returns to the dashboard workspace.
            this.mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }

        /// <summary>
        /// Function that is load on the start of opening user settings page
        /// </summary>
        private async Task LoadUserData()
        {
            // get predefined values for the workspace
            Dictionary<string, string> user = await UserItemHandler.GetUserDataByUsername(UserData.Username);
            // load the data to the page
            this.SetUserData(user);
            // load the profile picture (file frame picture)
            await this.SetUserPicture(UserData.ProfilePicture);
            // load the custom overlay settings
            await this.LoadUserSettings(user);
        }

        /// <summary>
        /// Function that loads the user data to the page labels
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        private void SetUserData(Dictionary<string, string> userInfo)
        {
            // Null means the user row was not found; labels keep their designer defaults.
            if (userInfo == null)
            {
                return;
            }

            // A missing key throws and is reported as a notification, leaving any later labels
            // unset.
            try
            {
                // specified fields have to be there always; once they are missing, method shouldnt be redirected here
                this.textblockFullname.Text = userInfo["fullname"];
                // Company and job title are optional, so a null value keeps the existing label
                // text.
                if (userInfo["company"] != null) this.textblockCompany.Text = userInfo["company"];
                if (userInfo["job_title"] != null) this.textblockJobTitle.Text = userInfo["job_title"];
                // Shown with a leading hash, for example 7 becomes "#7".
                this.textblockId.Text = "#" + userInfo["id"];
            }
            catch(Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);

                MainWindow? mainWindow = Application.Current.MainWindow as MainWindow;
                mainWindow.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Error", "SetUserData - " + ex.Message);
                });
            }
        }

        /// <summary>
        /// Method, that handle profile picture change by user
        /// </summary>
        private async Task ReloadProfilePicture()
        {
            // load the data from given user
            var profile = await UserItemHandler.FetchProfilePicture(UserData.Username);

            // set the image into position
            await this.SetUserPicture(profile);
        }

        /// <summary>
        /// Function that handles picture teleport to the UI
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private async Task SetUserPicture(System.Windows.Media.Imaging.BitmapImage image)
        {
            // handle UI change
            this.imageProfilePicture.Source = image;
        }

        /// <summary>
        /// Function that handles the setting changing for the user
        /// </summary>
        /// <returns></returns>
        private async Task LoadUserSettings(Dictionary<string, string> user)
        {
            // setup value onto overlays
            if (user == null)
            {
                // Without a user row there are no settings to apply.
                return;
            }

            // Load the test settings for the user
            dynamic userSettings = JsonModule.DeserializeIntoDynamic(user["personal_settings"]);
            // Compared as the string "true" because Checkbox_Clicked stores booleans lower-cased;
            // the checkbox is only ever set, never cleared, here.
            if (userSettings.TestSettings.ToString() == "true")
            {
                this.checkboxUserTestSettings.IsChecked = true;
            }
        }


        /// <summary>
        /// Function that reacts for user setting checkbox being clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Checkbox_Clicked(object sender, RoutedEventArgs e)
        {
            // parse the name to get the setting resource and get the state
            System.Windows.Controls.CheckBox element = (System.Windows.Controls.CheckBox)sender;
            // The setting key comes from the control name, for example checkboxUserTestSettings
            // gives TestSettings, so new checkboxes must follow this naming.
            string resource = Tools.RemoveString(element.Name, "checkboxUser");
            // Settings are read fresh from the database before changing one key, so other keys
            // written elsewhere are preserved.
            var data = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", UserData.Username);
            if (data == null)
            {
                return;
            }
            // An indeterminate checkbox is stored as false.
            bool isChecked = element.IsChecked ?? false;

            // update the local settings data
            Dictionary<string, string> sets = JsonModule.DeserializeIntoDictionary(data["personal_settings"]);
            // Stored lower-cased, for example true becomes "true", matching the comparison in
            // LoadUserSettings.
            sets[resource] = isChecked.ToString().ToLower();

            // serialize the settings in string format
            string settings = JsonModule.SerializeDictionary(sets);

            // push the data to the database
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", UserData.Username, "personal_settings", settings);
        }

        /// <summary>
        /// Function that lets the user pick and upload a new profile picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeProfilePicture_Clicked(object sender, RoutedEventArgs e)
        {
            // create instance of form constructor
            OpenFileConstructor form = new OpenFileConstructor();
            // Filter pairs are label|pattern; both PNG and JPEG are uploaded under the name
            // profile.png.
            form.Filter = "PNG Obrázky (*.png)|*.png|" 
                        + "JPG/JPEG Obrázky (*.jpg, jpeg)|*.jpg;*.jpeg|";

            // link methods to the form
            form.LocationConfirmed += (eventSender, filePath) =>
            {
                // Handle the file path
                Console.WriteLine("Saving confirmed. File path: " + filePath);
                
                // upload the file to the server
                SFTPConnector.UploadTheFile(filePath, "//docker/users/" + UserData.Username.ToLower() + "/", "profile.png");

                // reload the profile page if selected
                this.ReloadProfilePicture();

                // open again the user profile
                this.mainWindow.LoadUserProfile(UserData.Username);

                // feed back the operation was successful
                this.Dispatcher.Invoke(() =>
                {
                    // Reported as successful once the upload and reload calls have been issued;
                    // neither is awaited here, so this does not depend on their outcome.
                    mainWindow.HandleNotification("Success", "Profilovka úspěšně změněna.");
                });
            };
            // Cancelling only logs; no server or page state changes.
            form.PromptCancelled += (eventSender, args) =>
            {
                Console.WriteLine("Saving cancelled.");
                // Handle the cancellation event as needed
            };

            // call the opening method
            form.PromptOpeningFile();
        }
    }
}
