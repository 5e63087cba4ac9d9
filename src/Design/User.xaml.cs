/*
 * Shows the signed-in user's profile and a test-setting checkbox. The constructor takes the
 * username from the main window, sets the workspace label and starts two independent async loads
 * without awaiting them. One load reads the profile from Users by Username; the other reads a
 * TestSettings item from a table named after the lowercased username. Clicking the checkbox writes
 * IsActive back to that same item, and the back button returns to the dashboard.
 */
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
    public partial class User : UserControl
    {
        MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private string username = null;
        private Amazon.Runtime.AWSCredentials authToken = null;

        public User()
        {
            InitializeComponent();

            username = mainWindow.GetCurrentUsername();
            mainWindow.lblWorkspace.Content = "Uživatel";

            authToken = mainWindow.authToken;

            LoadUserData();
            LoadUserSettings();
        }

        private async void LoadUserData()
        {
            // A missing user is handled in SetUserData, which returns early on null.
            Document userDocument = await AWSConnector.FetchTableItem("Users", "Username", username, "string");

            SetUserData(userDocument);
        }

        private void SetUserData(Document document)
        {
            if (document == null)
            {
                return;
            }
            // Fullname and UserId are read without checks, while Company and JobTitle are
            // optional.
            textblockFullname.Text = (string)document["Fullname"];

            if (document.ContainsKey("Company"))
            {
                textblockCompany.Text = (string)document["Company"];
            }

            if (document.ContainsKey("JobTitle"))
            {
                textblockJobTitle.Text = (string)document["JobTitle"];
            }

            textblockId.Text = "#" + (string)document["UserId"];
        }


        private async void LoadUserSettings()
        {
            // The table name is the lowercased username, for example "Admin" reads table "admin",
            // keyed by Resource = "TestSettings".
            Document settingsDocument = await AWSConnector.FetchTableItem(username.ToLower(), "Resource", "TestSettings", "string");

            if (settingsDocument == null) return;

            // Bool
            DynamoDBBool dynamoDBBoolValue = (DynamoDBBool)settingsDocument["IsActive"];
            bool actualBoolValue = dynamoDBBoolValue.Value;

            if (actualBoolValue)
            {
                checkboxUserTestSettings.IsChecked = true;
            }
        }


        private void Checkbox_Clicked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            // The setting name comes from the control name, so checkboxUserTestSettings yields
            // "TestSettings", the same Resource key that LoadUserSettings reads.
            string settingName = Tools.RemoveString(checkBox.Name, "checkboxUser");
            // An indeterminate (null) state is written as false; the write that follows is not
            // awaited.
            bool value = checkBox.IsChecked.GetValueOrDefault();

            Console.WriteLine("Clicked: " +  settingName);
            Console.WriteLine("Set to: " + value.ToString());

            // Modify test setting.
            AWSConnector.ModifyTableItemBool(this.username.ToLower(), "Resource", settingName, "IsActive", value, "string");
        }

        private void backButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }
    }
}
