/*
 * Form for publishing a news item. Publish_Clicked requires non-empty text, then inserts a row
 * into the news table through MySQLConnector, using the network time and the main window's
 * username in lower case. After the insert it closes the form, shows a success notification and
 * opens the NewsManager workspace. Typing clears the red error border and re-enables saving, while
 * Close or Escape only clear the form loader.
 */
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro AddNewsForm.xaml
    /// </summary>

    public partial class AddNewsForm : UserControl
    {
        /// <summary>
        /// Every handler depends on this; the as-cast gives null when the application's main window
        /// is not a MainWindow.
        /// </summary>
        MainWindow mainWindow = Application.Current.MainWindow as MainWindow;

        public AddNewsForm()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textboxObsah.Focus();
        }

        #region Błąd/Walidacja

        /// <summary>
        /// The sender must be a TextBox; this puts back the default gray border after an error.
        /// </summary>
        private void ResetError(object inputObject)
        {
            (inputObject as TextBox).BorderBrush = AppDefaults.grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the text can sit inside a single-quoted
        /// SQL literal; for example it's becomes it''s. A null value stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        #endregion

        #region Event handlers

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private async void Publish_Clicked(object sender, EventArgs e)
        {
            // Empty text turns the box red and disables saving; TextBoxChanged enables it again
            // once the user types.
            if (string.IsNullOrEmpty(textboxObsah.Text))
            {
                HandleIncorrectInput(textboxObsah);
                return;
            }

            // Off while the insert runs, so a second click does not publish the item twice.
            btnSave.IsEnabled = false;
            // id is sent as NULL so the database supplies it, and visible is always 1; the date is
            // the value of ServerTime.GetNetworkTime formatted by string.Format.
            string query = string.Format("INSERT INTO `{0}` (`id`, `date`, `text`, `author`,`visible`) VALUES (NULL, '{1}', '{2}', '{3}', '1');",
                            MySQLDefaults.mysqlNewsTableName, ServerTime.GetNetworkTime(), EscapeSql(textboxObsah.Text), EscapeSql(mainWindow.username.ToLower()));
            await MySQLConnector.CustomQuery(MySQLDefaults.appUtilitiesDatabaseName, query);

            // The form closes only after the awaited insert has finished.
            mainWindow.ClearFormLoader();
            Dispatcher.Invoke(() => mainWindow.HandleNotification("Success", "Novinka publikována."));
            mainWindow.HandleWorkspace("NewsManager", "Správce novinek");
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { mainWindow.ClearFormLoader(); }
        }

        #endregion
    }
}
