/*
 * Runs the application's main window, which holds a sign-in screen, a workspace area whose pages
 * are loaded from XAML components, overlay forms and prompts, timed notifications and an update
 * button. Sign-in checks the typed credentials locally, then authenticates against an AWS Cognito
 * user pool with SRP and turns the ID token into identity-pool credentials. With those credentials
 * it creates a DynamoDB client and loads MySQL and SFTP connection details into static properties
 * through AWSConnector. Those details must be loaded before the reachability check and the
 * users-table lookup, which together choose between a relogin prompt, first-sign-in setup, or
 * opening the workspace and applying permissions. A sixth login attempt without a logout in
 * between locks the window, and logging out clears credentials and brings back the sign-in grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Extensions.CognitoAuthentication;
using Amazon.Runtime;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.GUI;
using Document = Amazon.DynamoDBv2.DocumentModel.Document;
using System.Net.Http;
using Amazon.CognitoIdentity;
using System.Windows.Threading;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Policy;
using MySqlConnector;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System.IO;
using System.Xml.Linq;
using Renci.SshNet.Messages;
using Renci.SshNet.Common;
using System.Security.Cryptography;

namespace Centurion_v1._0
{
    /// <summary>
    /// Interakční logika pro MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// DynamoDB client that LogIn builds from the Cognito-derived credentials and the app
        /// region. It stays null until a sign-in succeeds, and LockApplication sets it back to
        /// null.
        /// </summary>
        public AmazonDynamoDBClient client;

        /// <summary>
        /// These are static, so every MainWindow instance shares the values. LoadMySQLDetails fills
        /// them and LogOut nulls them. mysqlServer is also the host used in the wake-up URL in
        /// LogIn.
        /// </summary>
        public static string mysqlServer { get; set; }
        public static string mysqlUsername { get; set; }
        public static string mysqlPassword { get; set; }
        public static string mysqlPort { get; set; }

        /// <summary>
        /// Holds what AmazonLogin returned. A non-null value means Cognito accepted the user and
        /// the identity-pool login was attached. LogOut and LockApplication clear it.
        /// </summary>
        public AWSCredentials authToken { get; set; }
        /// <summary>
        /// LoadSFTPDetails fills these from the same server-details table as the MySQL values,
        /// using the SFTP id.
        /// </summary>
        public static string sftpServer { get; set; }
        public static string sftpUsername { get; set; }
        public static string sftpPassword { get; set; }
        public static string sftpPort { get; set; }

        /// <summary>
        /// Set from the username box on every attempt, so it holds the last name tried even when
        /// sign-in fails. The users-table lookup in LogIn and LoadPermissions read it.
        /// </summary>
        public string username { get; set; }
        public UserItemModel UserData { get; set; }
        /// <summary>
        /// Set only when Cognito answers with a new-password challenge, so that the password-change
        /// step can authenticate again. ClearCachedPassword and LockApplication erase it.
        /// </summary>
        public string passwordCache { get; set; }
        /// <summary>
        /// Label of the last workspace that loaded without error. A failed load leaves it
        /// unchanged.
        /// </summary>
        public string activeWorkspace;
        /// <summary>
        /// Counts every call to LoginAttempt, including calls rejected by the local format checks
        /// and calls that succeed. Only LogOut resets it to zero.
        /// </summary>
        private int loginCounter;

        //INITIALIZER OF MAIN WINDOW
        public MainWindow()
        {
            InitializeComponent();
            // Calling LogOut here puts the window in its signed-out state. Because loginCounter is
            // still zero, no logout notification is shown.
            LogOut();
            SetInfo();
            // VersionCheck is async void, so the constructor returns without waiting for it. The
            // update button is restyled later if a newer version is reported.
            VersionCheck();

        }

        //##INTERFACE CONTROLS
        
        //###################
        //EVENTS MANAGEMENT##
        
        private async void LoginAttempt()
        {
            // The counter is checked before it is increased. Calls one to five go ahead, and the
            // sixth call, with the counter at 5, locks the application.
            if (loginCounter >= 5) { LockApplication(); return; }
            // The counter rises before any validation, so malformed input also uses up an attempt.
            loginCounter++;
            username = loginUsername.Text;
            string password = loginPassword.Password;
            // Every rejection shows the same message, so the user cannot tell which rule failed or
            // whether the server refused the login.
            if (username.Length < 3) { loginError.Content = "Špatné přihlašovací údaje"; return; }
            if (!Tools.CheckUsernameValidity(username)) { loginError.Content = "Špatné přihlašovací údaje"; return; }
            if (password.Length < 8) { loginError.Content = "Špatné přihlašovací údaje"; return; }
            if (!Tools.CheckPasswordValidity(password)) { loginError.Content = "Špatné přihlašovací údaje"; return; }

            // AmazonLogin may continue on a pool thread internally, but this await captured the UI
            // context, so the lines after it can touch controls directly.
            authToken = await AmazonLogin(username, password);
            // The password box and the local copy are cleared whatever the result.
            loginPassword.Password = null; password = null;
            
            // AmazonLogin also returns null after a new-password challenge opens the
            // PasswordChange prompt, so in that case the error label is shown next to that prompt.
            if (authToken != null)
            {
                await LoggedIn(true);
            }
            else
            {
                loginError.Content = "Špatné přihlašovací údaje";
            }
        }

        /// <summary>
        /// Chooses between LogIn and LogOut. LoginAttempt calls it only with true.
        /// </summary>
        private async Task LoggedIn(bool value)
        {
            if (value)
            {
                await LogIn();
            }
            else
            {
                LogOut();
            }
        }

        private async Task LogIn()
        {
            // The login grid is hidden before any awaits, so the form cannot be sent again while
            // the steps below are running.
            gridLogin.Visibility = Visibility.Hidden;

            client = new AmazonDynamoDBClient(authToken, AppDefaults.amazonRegion);

            // Both detail loads must finish before the wake-up URL below is built, because that
            // URL uses mysqlServer as its host.
            await LoadMySQLDetails();
            await LoadSFTPDetails();

            if (!await APIConnector.WakeUpCall("https://"+mysqlServer+":5001/webapi/entry.cgi?api=SYNO.API.Info&version=1&method=query")){
                //fail on wake up call -> means the network is not available
                HandlePrompt("RelogPrompt");
            }
            else if (!await MySQLConnector.CheckItemExists(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username))
            {
                //first sign in
                await HandleFirstSignIn(authToken, username);
                // After the first-sign-in row and folder are created, the user is asked to sign in
                // again instead of entering the workspace now.
                HandlePrompt("RelogPrompt");
            }
            else {
                // OpenWorkspace calls CloseAll, which hides the admin and test buttons.
                // LoadPermissions therefore has to run after it, or the buttons it reveals would
                // be hidden again.
                OpenWorkspace();
                await LoadUserProfile(username);
                await LoadPermissions();
            }
        }

        public void LogOut()
        {
            loginPassword.Password = null;
            authToken = null;

            mysqlServer = null;
            mysqlUsername = null;
            mysqlPassword = null;
            mysqlPort = null;

            // CloseAll hides the workspace and collapses the admin and test buttons, so the next
            // user does not see the previous user's extra buttons.
            CloseAll();
            gridLogin.Visibility = Visibility.Visible;

            // Drops the loaded workspace page. A form or prompt in frameFormLoader is not cleared
            // here.
            frameContentLoader.Content = null;

            // The counter is zero only when no attempt has been made since the last reset, as in
            // the constructor's call, so starting the window shows no logout message.
            if (loginCounter != 0){
                HandleNotification("Success", "Uživatel úspěšně odhlášen.");
            }
            // A signed-in session ends here, so the next sign-in has its five attempts again.
            loginCounter = 0;
        }

        

        //INTERFACE RELATED 
        private void LoginResetError(){
            loginError.Content = "";
        }

        public void ClearFormLoader()
        {
            frameFormLoader.Content = null;
        }

        /// <summary>
        /// Hides the workspace grid and collapses the admin and test buttons. Only LoadPermissions
        /// makes those two buttons visible again.
        /// </summary>
        private void CloseAll()
        {
            gridWorkspace.Visibility = Visibility.Hidden;
            buttonAdminHub.Visibility = Visibility.Collapsed;
            buttonTestEnvironment.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Collapses every submenu and gives every menu button the shared dark background, so
        /// LoadSubMenu only has to highlight one of them.
        /// </summary>
        private void CollapseAllSubMenus()
        {
            stackPanelWorkplacePanel.Visibility = Visibility.Collapsed;
            stackPanelStockPanel.Visibility = Visibility.Collapsed;
            stackPanelAdminHubPanel.Visibility = Visibility.Collapsed;
            stackPanelDocumentsPanel.Visibility = Visibility.Collapsed;

            buttonWorkspace.Background = new SolidColorBrush(Color.FromRgb(8, 9, 12));
            buttonStock.Background = new SolidColorBrush(Color.FromRgb(8, 9, 12));
            buttonAdminHub.Background = new SolidColorBrush(Color.FromRgb(8, 9, 12));
            buttonDocuments.Background = new SolidColorBrush(Color.FromRgb(8, 9, 12));
        }
        /// <summary>
        /// The workspace always opens on the Dashboard, and loading the Dashboard also selects the
        /// Workspace submenu.
        /// </summary>
        private void OpenWorkspace()
        {
            CloseAll();
            gridWorkspace.Visibility = Visibility.Visible;
            HandleWorkspace("Dashboard", "Dashboard");
        }
        private void SetInfo()
        {
            lblCenturion.Content = AppInfo.AppVersion();
        }

        private async void VersionCheck()
        {
            if(!await GitHubUpdater.CheckVersion()) {
                HandleAvailableUpdate(); //last version is available
            }
        }

        //###############################
        //IDENTITY MANAGEMENT/CONTROLLER/
        private void LockApplication()
        {
            // Erases the username, cached password, credentials and DynamoDB client, then hides
            // the login grid, the workspace and the update button, leaving only the lock notice.
            username = null;
            passwordCache = null;
            authToken = null;
            client = null;
           
            gridLogin.Visibility = Visibility.Hidden;
            gridWorkspace.Visibility = Visibility.Hidden;
            btnUpdate.Visibility = Visibility.Collapsed;

            // The lock notice is built in code as a 330 by 100 grid, centred on mainframeGrid,
            // that holds a bold centred message.
            Grid lockGrid = new Grid();
            mainframeGrid.Children.Add(lockGrid);
            lockGrid.Background = new SolidColorBrush(Color.FromRgb(251, 121, 121));
            lockGrid.Height = 100;
            lockGrid.Width = 330;
            lockGrid.VerticalAlignment = VerticalAlignment.Center;
            lockGrid.HorizontalAlignment = HorizontalAlignment.Center;

            TextBlock lockMessage = new TextBlock();
            lockGrid.Children.Add(lockMessage);
            lockMessage.Text = "Aplikace uzamčena.";
            lockMessage.FontSize = 13;
            lockMessage.FontWeight = FontWeights.Bold;
            lockMessage.HorizontalAlignment = HorizontalAlignment.Center;
            lockMessage.VerticalAlignment = VerticalAlignment.Center;

        }

        private async Task LoadMySQLDetails()
        {
            // Fetches the item whose id is the MySQL id from the server-details table. Its server,
            // user, password and port entries are each cast to string.
            Document mysqlDetails = await AWSConnector.FetchTableItem(AppDefaults.amazonServerDetailsTableName, "id", AppDefaults.mysqlAmazonId, "string");
            mysqlServer = (string)mysqlDetails["server"];
            mysqlUsername = (string)mysqlDetails["user"];
            mysqlPassword = (string)mysqlDetails["password"];
            mysqlPort = (string)mysqlDetails["port"];
        }

        private async Task LoadSFTPDetails()
        {
            // Same lookup as LoadMySQLDetails, but with the SFTP id. The item uses the same four
            // field names.
            Document sftpDetails = await AWSConnector.FetchTableItem(AppDefaults.amazonServerDetailsTableName, "id", AppDefaults.sftpAmazonId, "string");
            sftpServer = (string)sftpDetails["server"];
            sftpUsername = (string)sftpDetails["user"];
            sftpPassword = (string)sftpDetails["password"];
            sftpPort = (string)sftpDetails["port"];
        }

        private async Task LoadPermissions()
        {
            // Reads the user's row and converts permission_level to an int. A level of 3 or more
            // shows the Admin Hub button; a level of 2 keeps it hidden.
            int permission = Convert.ToInt32((await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username))["permission_level"]);
            if (permission > 2)
            {
                buttonAdminHub.Visibility = Visibility.Visible;
            }
            // The test environment button appears only for the exact, case-sensitive username
            // "Admin".
            if (username == "Admin")
            {
                buttonTestEnvironment.Visibility = Visibility.Visible;
            }
        }


        public async Task LoadUserProfile(string username)
        {
            // UserItemHandler builds the profile model, and its picture becomes the background of
            // the UserSettings button.
            UserData = await UserItemHandler.LoadItem(username);

            UserSettings.Background = new ImageBrush { ImageSource = UserData.ProfilePicture };

        }

        public void LoadUserOverview(string userId)
        {
            // Each overview loader creates a new page with its id set and puts it in the main
            // content frame. It replaces the current workspace page but leaves the workspace label
            // unchanged.
            UserOverview overview = new UserOverview { UsernameId = userId };
            frameContentLoader.Content = overview;
        }

        public void LoadOrderOverview(string orderId)
        {
            OrderOverview order = new OrderOverview { OrderId = orderId };
            frameContentLoader.Content = order;
        }

        public void LoadCustomerOverview(string customerName)
        {
            CustomerOverview customer = new CustomerOverview { CustomerId = customerName };
            frameContentLoader.Content = customer;
        }

        //################
        //MENU CONTROLLER/
        private void LoadSubMenu(string submenuName)
        {
            // Everything is collapsed first. The switch then opens one panel and paints its button
            // and the menu line in that panel's colour.
            CollapseAllSubMenus();
            switch (submenuName)
            {
                case "Workspace" :
                    stackPanelWorkplacePanel.Visibility = Visibility.Visible;
                    buttonWorkspace.Background = Brushes.DodgerBlue;
                    gridMenuLine.Background = Brushes.DodgerBlue;
                    break;

                case "Stock":
                    stackPanelStockPanel.Visibility = Visibility.Visible;
                    buttonStock.Background = Brushes.LawnGreen;
                    gridMenuLine.Background = Brushes.LawnGreen;
                    break;

                case "AdminHub":
                    stackPanelAdminHubPanel.Visibility = Visibility.Visible;
                    buttonAdminHub.Background = Brushes.Red;
                    gridMenuLine.Background = Brushes.Red;
                    break;

                case "Documents":
                    stackPanelDocumentsPanel.Visibility = Visibility.Visible;
                    buttonDocuments.Background = new SolidColorBrush(Color.FromRgb(255, 194, 71));
                    gridMenuLine.Background = new SolidColorBrush(Color.FromRgb(255, 194, 71));
                    break;

                // Any other name gets the same result as "Workspace".
                default:
                    stackPanelWorkplacePanel.Visibility = Visibility.Visible;
                    buttonWorkspace.Background = Brushes.DodgerBlue;
                    gridMenuLine.Background = Brushes.DodgerBlue;
                    break;
            }
        }

        //#######################
        //UI CONTENT LOADERS/
        public void HandleWorkspace(string workspaceName, string shownName)
        {
            // Only the Dashboard also switches the submenu. Other workspaces keep whichever
            // submenu is open.
            if (workspaceName == "Dashboard")
            {
                LoadSubMenu("Workspace");
            }

            UserControl content;
            // The name is a XAML file name under Centurion.GUI/Workplaces. For example,
            // "Dashboard" loads Centurion.GUI/Workplaces/Dashboard.xaml as a relative application
            // resource.
            Uri uri = new Uri(@"Centurion.GUI/Workplaces/" + workspaceName + ".xaml", UriKind.Relative);
            try
            {
                // Vytvoření instance UserControl ze údajů v Uri
                content = (UserControl)Application.LoadComponent(uri);
            }
            catch (System.IO.IOException ex)
            {
                // On any load failure the error appears as a notification and the method returns,
                // so the current page, the label and activeWorkspace stay as they were.
                Dispatcher.Invoke(() =>
                {
                    HandleNotification("Error", "Error: HandleWorkspace - " + ex.Message);
                });
                return;
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() =>
                {
                    HandleNotification("Error", "Error: HandleWorkspace - " + ex.Message);
                });
                return;
            }

            // activeWorkspace and the label change only after a successful load.
            activeWorkspace = shownName;
            lblWorkspace.Content = activeWorkspace;
            frameContentLoader.Content = content;
        }

        public void HandleForm(string formName)
        {
            UserControl content;
            // Uses the same loading scheme as HandleWorkspace, but reads from Centurion.GUI/Forms
            // and puts the result in the separate form frame, so the workspace page stays loaded.
            Uri uri = new Uri(@"Centurion.GUI/Forms/" + formName + ".xaml", UriKind.Relative);
            try
            {
                // Vytvoření instance UserControl ze údajů v Uri
                content = (UserControl)Application.LoadComponent(uri);
            }
            catch (System.IO.IOException ex)
            {
                Dispatcher.Invoke(() =>
                {
                    HandleNotification("Error", "Error: HandleForm - " + ex.Message);
                });
                return;
            }
            catch (Exception ex)
            {
                Dispatcher.Invoke(() =>
                {
                    HandleNotification("Error", "Error: HandleForm - " + ex.Message);
                });
                return;
            }
            frameFormLoader.Content = content;
        }

        /// <summary>
        /// Unlike HandleWorkspace and HandleForm, this method does not catch load errors; they
        /// reach the caller. The loaded control is returned to the caller.
        /// </summary>
        public UserControl HandlePrompt(string promptName)
        {
            UserControl content;
            Uri uri = new Uri(@"Centurion.GUI/Prompts/" + promptName + ".xaml", UriKind.Relative);
            content = (UserControl)Application.LoadComponent(uri);
            // This is the same frame HandleForm uses, so opening a prompt replaces any open form.
            frameFormLoader.Content = content;
            return content;
        }

        public void HandleNotification(string type, string message)
        {
            // Alerts stack in alertContainer in the order they arrive. Each alert has its own
            // timer, so each one disappears five seconds after it was added, independently of the
            // others.
            Centurion.GUI.AlertUserControl alert = new Centurion.GUI.AlertUserControl
            {
                Type = type,  // Nastavení typu alertu
                Message = message  // Nastavení zprávy alertu
            };

            // Přidání do StackPanelu
            alertContainer.Children.Add(alert);

            // Nastavení timeru pro odstranění alertu po 5 sekundách
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);  // Alert zmizí po 5 sekundách
            timer.Tick += (sender, e) =>
            {
                alertContainer.Children.Remove(alert);  // Odebrání alertu z kontejneru
                // Stopping the timer inside its first tick means the removal happens only once.
                timer.Stop();  // Zastavení timeru
            };
            timer.Start();  // Spuštění timeru
        }


        //####################
        //COGNITO HANDLER/

        //on first log in check if user is registered, if not - > new DB entry
        private async Task HandleFirstSignIn(AWSCredentials authToken, string username)
        {
            // Nothing is inserted or created when either value is null.
            if (authToken != null && username != null)
            {
                string fullname = "Nový uživatel";
                int permissionLevel = 0;
                string settingsJson = JsonModule.SerializeDictionary(NewUserConstructor.BuildDefaultSettings());

                // String.Format turns {{}} into {}, so orders starts as an empty JSON object. The
                // id is sent as NULL, status is '1', permission_level is 0, job_title is empty,
                // and personal_settings gets the serialized default settings. The username,
                // company and settings values pass through EscapeSqlValue.
                string command = String.Format("INSERT INTO `{0}` (`id`, `username`, `fullname`, `job_title`, `company`, `status`, `permission_level`, `permission_access`, `orders`, `personal_settings`) VALUES (NULL, '{1}', '{2}', '{3}', '{4}', '1', '{5}', NULL, '{{}}', '{6}');",
                    MySQLDefaults.mysqlUsersTableName, EscapeSqlValue(username), fullname, "", EscapeSqlValue(AppInfo.company), permissionLevel, EscapeSqlValue(settingsJson));

                // The row is inserted before the folder is created, so if the query throws, no
                // folder is made.
                await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, command);
                // The user's folder, where the profile picture is kept.
                await SFTPConnector.CreateNewFolder("//docker/users", username.ToLower());
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside a single-quoted MySQL literal; for
        /// example, O'Neil\x becomes O''Neil\\x. A null input stays null, and String.Format then
        /// writes it as an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        //#########################
        //MANAGING APP UPDATER/

        private void HandleAvailableUpdate()
        {
            // Turns the update button into an enabled green "Update" button. It runs both when an
            // update is first found and when an update attempt returns.
            btnUpdate.Content = "Update";
            btnUpdate.Background = new SolidColorBrush(Color.FromRgb(170, 251, 121));
            btnUpdate.Foreground = new SolidColorBrush(Color.FromRgb(85, 10, 10));
            btnUpdate.BorderBrush = new SolidColorBrush(Color.FromRgb(85, 10, 10));
            btnUpdate.IsEnabled = true;
        }


        private async void ButtonUpdate_Clicked(object sender, RoutedEventArgs e)
        {
            // A click handler already runs on the UI thread, so Invoke runs HandleUpdateInProgress
            // synchronously, and updateTimer is set before the update starts.
            Dispatcher.Invoke(() =>
            {
                HandleUpdateInProgress();
            });

            // Invoke returns the Task from HandleNewVersion. Awaiting that task keeps the dot
            // animation running until it finishes, and only then is updateTimer stopped.
            await Dispatcher.Invoke(() =>
            {
                return GitHubUpdater.HandleNewVersion();
            });

            // HandleNewVersion comes back only when the update could not be downloaded: the
            // update is offered again.
            updateTimer.Stop();
            HandleAvailableUpdate();
        }

        /// <summary>
        /// Keeps the animation timer created in HandleUpdateInProgress so that the click handler
        /// can stop it.
        /// </summary>
        private DispatcherTimer updateTimer;

        private void HandleUpdateInProgress()
        {
            // Zakáže tlačítko
            btnUpdate.IsEnabled = false;
            btnUpdate.Content = ".";

            // Vytvoření timeru, který bude postupně přidávat tečky
            DispatcherTimer timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(0.5)  // Interval pro animaci tlačítka
            };

            // Funkce, která se spustí při každém kliknutí timeru
            timer.Tick += (sender, e) =>
            {
                // Content is an object, so += joins its string form with a dot. Starting from ".",
                // half-second ticks give "..", then "...", then "....", which resets to ".", so
                // three states repeat.
                btnUpdate.Content += ".";

                // Pokud jsou už 4 tečky, resetuj na 1 tečku
                if (btnUpdate.Content.ToString() == "....")
                {
                    btnUpdate.Content = ".";
                }
            };

            // Spuštění timeru pro animaci
            timer.Start();
            // Stored so ButtonUpdate_Clicked can stop this animation once the update task ends.
            updateTimer = timer;
        }

        //####################
        //UNIVERSAL GETTERS/
        public string GetCurrentUsername()
        {
            return username;
        }


        public string GetCachedPassword()
        {
            // Non-null only between a new-password challenge in AmazonLogin and a later
            // ClearCachedPassword or LockApplication.
            return passwordCache;
        }

        //erasing cached password from memory
        public void ClearCachedPassword()
        {
            passwordCache = null;
        }

        public AWSCredentials GetAmazonAuthToken()
        {
            // Both branches give the same value: the token, or null when no one is signed in.
            if (authToken != null)
            {
                return authToken;
            }
            return null;
        }

        //###################
        //AMAZON AUTHENTICATION/
        public async Task<AWSCredentials> AmazonLogin(string username, string password)
        {

            //defaults from AppDefaults
            string poolId = AppDefaults.amazonPoolId;
            string clientId = AppDefaults.amazonClientId;
            RegionEndpoint region = AppDefaults.amazonRegion;
            string identityPoolId = AppDefaults.amazonIdentityPoolId;

            // SRP sign-in to a user pool needs no AWS credentials, so the provider client is
            // created with anonymous ones.
            AmazonCognitoIdentityProviderClient provider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), region);
            CognitoUserPool userPool = new CognitoUserPool(poolId, clientId, provider);
            // GetUser only builds a local user object. Nothing is checked against the pool until
            // StartWithSrpAuthAsync.
            CognitoUser user = userPool.GetUser(username);



            InitiateSrpAuthRequest authRequest = new InitiateSrpAuthRequest() {
                Password = password
            };
            // This notification, like every UI call in this method, goes through
            // Dispatcher.Invoke, because after the ConfigureAwait(false) await the code may no
            // longer run on the UI thread.
            Dispatcher.Invoke(() => {
                HandleNotification("Alert", "Přihlašování...");
            });


            try
            {
                //if this section does not fail, then the user is valid
                //if a new password is required, the password is cached and the user is prompted to change it
                AuthFlowResponse authResponse = await user.StartWithSrpAuthAsync(authRequest).ConfigureAwait(false);
                // Returning null here makes LoginAttempt treat the challenge as a sign-in without
                // a token, while the prompt stays open for the password change.
                if (authResponse.ChallengeName == ChallengeNameType.NEW_PASSWORD_REQUIRED)
                {
                    passwordCache = password;
                    Dispatcher.Invoke(() => {
                        HandlePrompt("PasswordChange");
                    });
                    return null;
                }

                Dispatcher.Invoke(() => {
                    HandleNotification("Alert", "HandShaking...");
                });

                string idToken = authResponse.AuthenticationResult.IdToken;
                // The provider name has the form cognito-idp.<region>.amazonaws.com/<pool id>.
                // This is the key under which the user pool's ID token is attached to the identity
                // pool login.
                string providerName = $"cognito-idp.{region.SystemName}.amazonaws.com/{userPool.PoolID}";
                CognitoAWSCredentials awsCredentials = new CognitoAWSCredentials(identityPoolId, region);
                awsCredentials.AddLogin(providerName, idToken);

                Dispatcher.Invoke(() => {
                    HandleNotification("Success", "Přihlášení bylo úspěšné.");
                });

                return awsCredentials;
            }
            catch (Amazon.CognitoIdentityProvider.Model.NotAuthorizedException ex)
            {
                // Wrong credentials and any other failure both end in a console line and a null
                // result, so the caller sees only a failed sign-in.
                Console.WriteLine("Incorrect password: " + ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Signs in again with SRP using the current password to obtain the challenge session, then
        /// answers the new-password challenge with that SessionID. Exceptions from either call are
        /// not caught here and reach the caller.
        /// </summary>
        public async Task ChangeAmazonPassword(string username, string password, string newPassword)
        {

            //defaults from AppDefaults

            AmazonCognitoIdentityProviderClient provider = new AmazonCognitoIdentityProviderClient(new AnonymousAWSCredentials(), AppDefaults.amazonRegion);
            CognitoUserPool userPool = new CognitoUserPool(AppDefaults.amazonPoolId, AppDefaults.amazonClientId, provider);
            CognitoUser user = userPool.GetUser(username);

            InitiateSrpAuthRequest authRequest = new InitiateSrpAuthRequest() {
                Password = password
            };
            AuthFlowResponse authResponse = await user.StartWithSrpAuthAsync(authRequest).ConfigureAwait(false);

            //change user password
            if ((await user.RespondToNewPasswordRequiredAsync(new RespondToNewPasswordRequiredRequest
            {
                SessionID = authResponse.SessionID,
                NewPassword = newPassword
            })).AuthenticationResult != null)
            {
                // Success is judged by whether the challenge reply carries an
                // AuthenticationResult; without one, the error notification is shown instead.
                Console.WriteLine("Password change successful.");
                Dispatcher.Invoke(() => {
                    HandleNotification("Success", "Heslo bylo úspěšně změněno.");
                });
            }
            else
            {
                Console.WriteLine("Password change failed.");
                Dispatcher.Invoke(() => {
                    HandleNotification("Error", "Došlo k chybě, heslo se nepodařilo změnit.");
                });
            }
        }

        //#################
        //##BUTTON EVENTS##
        private void LoginUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Editing either login field clears the error label, so an old message disappears as
            // soon as the user types again.
            LoginResetError();
        }

        private void LoginPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            LoginResetError();
        }

        /// <summary>
        /// LoginAttempt is async void, so the click returns at once while sign-in continues in the
        /// background.
        /// </summary>
        private void LoginButton_Clicked(object sender, RoutedEventArgs e)
        {
            LoginAttempt();
        }

        private void ButtonLogOut_Clicked(object sender, RoutedEventArgs e)
        {
            LogOut();
        }

        private void ButtonSubMenu_Clicked(object sender, RoutedEventArgs e)
        {
            // The button's Name must match a XAML file in Centurion.GUI/Workplaces, and its
            // Content becomes the workspace label. UserSettings is the exception and gets the
            // fixed label "Uživatel".
            Button clickedButton = (Button)sender;
            if(clickedButton.Name == "UserSettings")
            {
                HandleWorkspace(clickedButton.Name, "Uživatel");
            }
            else HandleWorkspace(clickedButton.Name, clickedButton.Content.ToString());
        }

        private void ButtonSupport_Clicked(object sender, RoutedEventArgs e)
        {
            HandleForm("SupportForm");
        }

        private void ButtonMenu_Clicked(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            // The button's Tag names the submenu, and an unrecognised tag opens the Workspace
            // panel.
            LoadSubMenu(clickedButton.Tag.ToString());
        }

        private void LoginBox_OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the login boxes does the same as clicking the login button, and it
            // also counts as an attempt.
            if (e.Key == Key.Enter)
            {
                LoginAttempt();
            }
        }

        //TESTBUTTON
        private async void Button_Click_Test(object sender, RoutedEventArgs e)
        {
            TestRunner.RunTheTest();
        }

    }
}
