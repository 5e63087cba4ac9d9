/*
 * Lets an administrator manage news items stored in two MySQL tables, a live news table and an
 * archive table, and shows each as a list of bordered rows. When the control loads, LoadNews and
 * LoadArchive clear their panels, read the whole table and build one row per record, with the
 * record id kept in every button's Tag. Buttons either change data straight away (hide and unhide)
 * or open a ConfirmChange dialog in the main window's form frame. The dialog's confirm handler
 * then archives, publishes, or deletes the item, shows a notification and rebuilds whichever lists
 * the change touched. Archiving and publishing copy a row into the other table and then delete the
 * source row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Centurion_v1._0.Centurion.Infrastructure;
using TextBlock = System.Windows.Controls.TextBlock;
using Brushes = System.Windows.Media.Brushes;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for NewsManager.xaml
    /// </summary>
    public partial class NewsManager : UserControl
    {
        /// <summary>
        /// Read once when the control is constructed; the as cast leaves it null if the
        /// application's main window is not a MainWindow, and every handler that notifies or swaps
        /// forms goes through it.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        public NewsManager()
        {
            InitializeComponent();

            // Data is loaded on Loaded rather than here, so the XAML-named panels exist before
            // rows are added to them.
            Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// WPF can raise Loaded again when the control is re-added to the visual tree; that is
        /// harmless because both loaders clear their panel before rebuilding. The news list is
        /// awaited before the archive list, so the two queries run one after the other.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textBlockHeadline.Text = "Správce novinek - " + AppInfo.company;
            await LoadNews();
            await LoadArchive();
        }

        private async Task LoadNews()
        {
            // Clearing first means a failed or empty read below leaves an empty list rather than
            // stale rows.
            stackPanelNews.Children.Clear();

            Dictionary<string, Dictionary<string, string>> records = await MySQLConnector.ReadFullTable(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsTableName);

            // A null or empty result returns early, so the panel stays empty after the Clear
            // above.
            if (records == null || records.Count < 1) { return; }

            foreach (KeyValuePair<string, Dictionary<string, string>> recordGroup in records)
            {
                // The outer dictionary key is not used; the row reads columns by name, and a
                // missing id, date, text or visible key throws KeyNotFoundException from the
                // indexer.
                Dictionary<string, string> record = recordGroup.Value;
                Border border = new Border();
                border.Height = 29;

                Grid grid = new Grid();
                border.Child = grid;
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = AppDefaults.grayBorder;
                border.Margin = new Thickness(0, 5, 0, 5);

                BuildNewRow(grid);
                // The id is stored both on the grid and on each button; the click handlers read
                // only the button's own Tag.
                grid.Tag = record["id"];

                TextBlock textBlockDate = new TextBlock();
                textBlockDate.Text = record["date"];
                textBlockDate.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(textBlockDate);

                TextBlock textBlockText = new TextBlock();
                // The ellipsis is always appended, even when the text has seven words or fewer, so
                // a three-word item still shows a trailing "...".
                textBlockText.Text = Tools.GetFirstWords(record["text"], 7) + "...";
                textBlockText.TextWrapping = TextWrapping.Wrap;
                textBlockText.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(textBlockText);

                System.Windows.Controls.Button showButton = new System.Windows.Controls.Button();
                showButton.Tag = record["id"];
                showButton.BorderThickness = new Thickness(0);

                // The visible column text goes through Convert.ToBoolean. A hidden row gets the
                // "show" icon wired to UnhideButton_Clicked and a gray row background. A visible
                // row gets the "hide" icon wired to HideButton_Clicked, so each button toggles the
                // row's current state.
                if (!Convert.ToBoolean(record["visible"]))
                {
                    WPFConstructors.SetButtonValues(showButton, "visibility_on_w");
                    showButton.Background = Brushes.DodgerBlue;
                    showButton.Click += UnhideButton_Clicked;
                    border.Background = Brushes.Gainsboro;
                }
                else
                {
                    WPFConstructors.SetButtonValues(showButton, "visibility_off_w");
                    showButton.Background = Brushes.DarkSlateGray;
                    showButton.Click += HideButton_Clicked;
                }

                grid.Children.Add(showButton);

                System.Windows.Controls.Button archiveButton = new System.Windows.Controls.Button();
                archiveButton.Tag = record["id"];
                archiveButton.BorderThickness = new Thickness(0);
                WPFConstructors.SetButtonValues(archiveButton, "archive");
                archiveButton.Background = Brushes.Transparent;
                archiveButton.Margin = new Thickness(5, 0, 5, 0);
                archiveButton.Click += ArchiveButton_Clicked;
                grid.Children.Add(archiveButton);

                System.Windows.Controls.Button deleteButton = new System.Windows.Controls.Button();
                deleteButton.Tag = record["id"];
                deleteButton.BorderThickness = new Thickness(0);
                WPFConstructors.SetButtonValues(deleteButton, "close");
                deleteButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(216, 85, 85));
                deleteButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                deleteButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                deleteButton.Click += DeleteButton_Clicked;
                grid.Children.Add(deleteButton);

                grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                // Five columns: date and the three buttons size to their content (Auto), and the
                // text column takes all remaining width (Star), so long text wraps instead of
                // pushing the buttons off the row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                // Column indexes must match the order of the ColumnDefinitions added above;
                // without SetColumn every child would stack in column 0.
                Grid.SetColumn(textBlockDate, 0);
                Grid.SetColumn(textBlockText, 1);
                Grid.SetColumn(showButton, 2);
                Grid.SetColumn(archiveButton, 3);
                Grid.SetColumn(deleteButton, 4);

                stackPanelNews.Children.Add(border);
            }
        }

        /// <summary>
        /// Builds the archive list with the same row layout as LoadNews. The third column shows the
        /// archived timestamp instead of a show or hide toggle, and the buttons are publish and
        /// delete-from-archive.
        /// </summary>
        private async Task LoadArchive()
        {
            stackPanelArchive.Children.Clear();

            Dictionary<string, Dictionary<string, string>> records = await MySQLConnector.ReadFullTable(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsArchiveTableName);

            // As in LoadNews, a null or empty read leaves the just-cleared archive panel empty.
            if (records == null || records.Count < 1) { return; }

            foreach (KeyValuePair<string, Dictionary<string, string>> recordGroup in records)
            {
                Dictionary<string, string> record = recordGroup.Value;
                Border border = new Border();

                Grid grid = new Grid();

                BuildNewRow(grid);
                grid.Tag = record["id"];

                border.Height = 29;
                border.Child = grid;
                border.BorderThickness = new Thickness(1);
                border.BorderBrush = AppDefaults.grayBorder;
                border.Margin = new Thickness(0, 5, 0, 5);

                TextBlock textBlockDate = new TextBlock();
                textBlockDate.Text = record["date"];
                textBlockDate.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(textBlockDate);

                TextBlock textBlockText = new TextBlock();
                textBlockText.Text = Tools.GetFirstWords(record["text"], 7) + "...";
                textBlockText.TextWrapping = TextWrapping.Wrap;
                textBlockText.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(textBlockText);

                TextBlock textBlockArchived = new TextBlock();
                // Shows the archived column exactly as read, which ArchiveItem filled from
                // ServerTime.GetNetworkTime when the row was archived.
                textBlockArchived.Text = record["archived"];
                textBlockArchived.Margin = new Thickness(0, 5, 5, 0);
                textBlockArchived.Foreground = AppDefaults.grayBorder;
                textBlockArchived.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                grid.Children.Add(textBlockArchived);

                System.Windows.Controls.Button publishButton = new System.Windows.Controls.Button();
                publishButton.Tag = record["id"];
                publishButton.BorderThickness = new Thickness(0);
                WPFConstructors.SetButtonValues(publishButton, "publish");
                publishButton.Background = Brushes.DodgerBlue;
                publishButton.Click += PublishArchivedRecordButton_Clicked;
                grid.Children.Add(publishButton);

                System.Windows.Controls.Button deleteButton = new System.Windows.Controls.Button();
                deleteButton.Tag = record["id"];
                deleteButton.BorderThickness = new Thickness(0);
                WPFConstructors.SetButtonValues(deleteButton, "close");
                deleteButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(216, 85, 85));
                deleteButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                deleteButton.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                deleteButton.Click += DeleteArchiveButton_Clicked;
                grid.Children.Add(deleteButton);

                grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

                Grid.SetColumn(textBlockDate, 0);
                Grid.SetColumn(textBlockText, 1);
                Grid.SetColumn(textBlockArchived, 2);
                Grid.SetColumn(publishButton, 3);
                Grid.SetColumn(deleteButton, 4);

                stackPanelArchive.Children.Add(border);
            }
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each backslash and each
        /// single quote; null is returned unchanged. For example, it's becomes it''s and a\b
        /// becomes a\\b.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null) { return value; }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Moves a news row into the archive. It reads the row by id, inserts a copy with an
        /// archived timestamp, and then deletes the original. The delete is awaited only after the
        /// insert query has been awaited, so the source row is removed after its copy has been
        /// sent.
        /// </summary>
        private async Task ArchiveItem(string id)
        {
            Dictionary<string, string> record = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsTableName, "id", id);

            // The id is sent as NULL, so the archive row does not carry the news id in this
            // insert. The visible flag is not copied, and the archived value is the network time
            // formatted by string interpolation.
            string query = $"INSERT INTO `{MySQLDefaults.mysqlNewsArchiveTableName}` (`id`, `date`, `text`, `author`,`archived`) VALUES (NULL, '{EscapeSqlValue(record["date"])}', '{EscapeSqlValue(record["text"])}', '{EscapeSqlValue(record["author"])}', '{ServerTime.GetNetworkTime()}');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appUtilitiesDatabaseName, query);
            await DeleteItem(id);
        }

        /// <summary>
        /// Sets visible to '0' for one id, notifies, and then rebuilds only the news list, because
        /// the archive table is not touched.
        /// </summary>
        private async Task HideItem(string id)
        {
            string query = "UPDATE `" + MySQLDefaults.mysqlNewsTableName + "` SET `visible` = '0' WHERE `" + MySQLDefaults.mysqlNewsTableName + "`.`id` = '" + EscapeSqlValue(id) + "'";
            await MySQLConnector.CustomQuery(MySQLDefaults.appUtilitiesDatabaseName, query);

            // The notification is marshalled through the control's Dispatcher so MainWindow is
            // called on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka byla skryta.");
            }));

            await LoadNews();
        }

        /// <summary>
        /// Mirror of HideItem that sets visible to '1'. The notification and the news-only reload
        /// follow the same pattern.
        /// </summary>
        private async Task UnhideItem(string id)
        {
            string query = "UPDATE `" + MySQLDefaults.mysqlNewsTableName + "` SET `visible` = '1' WHERE `" + MySQLDefaults.mysqlNewsTableName + "`.`id` = '" + EscapeSqlValue(id) + "'";
            await MySQLConnector.CustomQuery(MySQLDefaults.appUtilitiesDatabaseName, query);

            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Success", "Novinka publikována.");
            }));

            await LoadNews();
        }

        /// <summary>
        /// Removes a row from the live news table only; callers handle notifying and reloading.
        /// </summary>
        private async Task DeleteItem(string id)
        {
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsTableName, "id", id);
        }

        /// <summary>
        /// Moves an archive row back into the news table. It copies date, text and author, forces
        /// visible to '1' so the item reappears as shown, and sends the id as NULL. The archived
        /// timestamp is not carried over, and the archive row is deleted after the insert.
        /// </summary>
        private async Task PublishArchiveItem(string id)
        {
            Dictionary<string, string> record = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsArchiveTableName, "id", id);
            string query = "INSERT INTO `" + MySQLDefaults.mysqlNewsTableName + "` (`id`, `date`, `text`, `author`, `visible`) VALUES (NULL, '" + EscapeSqlValue(record["date"]) + "', '" + EscapeSqlValue(record["text"]) + "', '" + EscapeSqlValue(record["author"]) + "', '1');";

            await MySQLConnector.CustomQuery(MySQLDefaults.appUtilitiesDatabaseName, query);
            await DeleteArchiveItem(id);
        }

        /// <summary>
        /// Removes a row from the archive table only; callers handle notifying and reloading.
        /// </summary>
        private async Task DeleteArchiveItem(string id)
        {
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appUtilitiesDatabaseName, MySQLDefaults.mysqlNewsArchiveTableName, "id", id);
        }

        /// <summary>
        /// Only asks the main window to open the add form; this list is not reloaded here.
        /// </summary>
        private void AddButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleForm("AddNewsForm");
        }

        /// <summary>
        /// Reads the id from the clicked button's Tag and passes it to the dialog as Value. The
        /// dialog returns that value to the confirm handler, which is how the id reaches
        /// ArchiveItem.
        /// </summary>
        private void ArchiveButton_Clicked(object sender, EventArgs e)
        {
            string newsId = (sender as System.Windows.Controls.Button).Tag.ToString();

            ConfirmChange confirmChange = new ConfirmChange();
            confirmChange.Description = "Archivovat novinku?";
            confirmChange.Value = newsId;
            confirmChange.InputConfirmed += RecordConfirmArchive_Confirmed;
            confirmChange.InputCancelled += ConfirmChange_Cancelled;
            // Placing the dialog in the main window's form frame shows it; nothing happens to the
            // data until the user confirms or cancels.
            mainWindow.frameFormLoader.Content = confirmChange;
        }

        /// <summary>
        /// Detaches both handlers from this dialog first so they are not left attached to it. It
        /// then archives, notifies, and reloads both lists, because the row moved from news to
        /// archive.
        /// </summary>
        private async void RecordConfirmArchive_Confirmed(object sender, String value)
        {
            ConfirmChange confirmChange = sender as ConfirmChange;

            if (confirmChange != null)
            {
                confirmChange.InputConfirmed -= RecordConfirmArchive_Confirmed;
                confirmChange.InputCancelled -= ConfirmChange_Cancelled;
            }

            await ArchiveItem(value);

            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka archivována.");
            }));

            await LoadNews();
            await LoadArchive();
        }

        /// <summary>
        /// Hide and unhide act at once, without a confirmation dialog; the reload inside HideItem
        /// rebuilds the row with the opposite button.
        /// </summary>
        private async void HideButton_Clicked(object sender, EventArgs e)
        {
            string id = (sender as System.Windows.Controls.Button).Tag.ToString();
            await HideItem(id);
        }

        private async void UnhideButton_Clicked(object sender, EventArgs e)
        {
            string id = (sender as System.Windows.Controls.Button).Tag.ToString();
            await UnhideItem(id);
        }

        /// <summary>
        /// Same confirm pattern as archiving, but wired to the permanent-removal handler for the
        /// live news table.
        /// </summary>
        private void DeleteButton_Clicked(object sender, EventArgs e)
        {
            string newsId = (sender as System.Windows.Controls.Button).Tag.ToString();

            ConfirmChange confirmChange = new ConfirmChange();
            confirmChange.Description = "Novinka bude permanentně odstraněna.";
            confirmChange.Value = newsId;
            confirmChange.InputConfirmed += RecordConfirmRemoval_Confirmed;
            confirmChange.InputCancelled += ConfirmChange_Cancelled;
            mainWindow.frameFormLoader.Content = confirmChange;
        }

        /// <summary>
        /// Deletes from the news table and reloads only the news list, because the archive table is
        /// unchanged.
        /// </summary>
        private async void RecordConfirmRemoval_Confirmed(object sender, String value)
        {
            ConfirmChange confirmChange = sender as ConfirmChange;

            if (confirmChange != null)
            {
                confirmChange.InputConfirmed -= RecordConfirmRemoval_Confirmed;
                confirmChange.InputCancelled -= ConfirmChange_Cancelled;
            }

            await DeleteItem(value);

            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka odstraněna.");
            }));

            await LoadNews();
        }

        /// <summary>
        /// Deletes from the archive table and reloads only the archive list.
        /// </summary>
        private async void ArchivedRecordConfirmRemoval_Confirmed(object sender, String value)
        {
            ConfirmChange confirmChange = sender as ConfirmChange;

            if (confirmChange != null)
            {
                confirmChange.InputConfirmed -= ArchivedRecordConfirmRemoval_Confirmed;
                confirmChange.InputCancelled -= ConfirmChange_Cancelled;
            }

            await DeleteArchiveItem(value);

            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka odstraněna.");
            }));

            await LoadArchive();
        }

        /// <summary>
        /// Publishing moves a row from archive to news, so both lists are rebuilt after
        /// PublishArchiveItem finishes.
        /// </summary>
        private async void ArchivedRecordConfirmPublishing_Confirmed(object sender, String value)
        {
            ConfirmChange confirmChange = sender as ConfirmChange;

            if (confirmChange != null)
            {
                confirmChange.InputConfirmed -= ArchivedRecordConfirmPublishing_Confirmed;
                confirmChange.InputCancelled -= ConfirmChange_Cancelled;
            }

            await PublishArchiveItem(value);

            this.Dispatcher.Invoke(new Action(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka odarchivována.");
            }));

            await LoadNews();
            await LoadArchive();
        }

        /// <summary>
        /// Opens the confirmation for restoring an archived item; the id in the button's Tag
        /// travels through the dialog's Value to PublishArchiveItem.
        /// </summary>
        private void PublishArchivedRecordButton_Clicked(object sender, EventArgs e)
        {
            string newsId = (sender as System.Windows.Controls.Button).Tag.ToString();

            ConfirmChange confirmChange = new ConfirmChange();
            confirmChange.Description = "Odarchivovat novinku?";
            confirmChange.Value = newsId;
            confirmChange.InputConfirmed += ArchivedRecordConfirmPublishing_Confirmed;
            confirmChange.InputCancelled += ConfirmChange_Cancelled;
            mainWindow.frameFormLoader.Content = confirmChange;
        }

        /// <summary>
        /// Opens the confirmation for permanently removing an archived item, wired to
        /// ArchivedRecordConfirmRemoval_Confirmed.
        /// </summary>
        private void DeleteArchiveButton_Clicked(object sender, EventArgs e)
        {
            string newsId = (sender as System.Windows.Controls.Button).Tag.ToString();

            ConfirmChange confirmChange = new ConfirmChange();
            confirmChange.Description = "Novinka bude permanentně odstraněna.";
            confirmChange.Value = newsId;
            confirmChange.InputConfirmed += ArchivedRecordConfirmRemoval_Confirmed;
            confirmChange.InputCancelled += ConfirmChange_Cancelled;
            mainWindow.frameFormLoader.Content = confirmChange;
        }

        /// <summary>
        /// One cancel handler is shared by all four dialog kinds, so it detaches every confirm
        /// handler this class might have attached. Removing a delegate that was never subscribed is
        /// a no-op in C#, so only the one actually wired is affected.
        /// </summary>
        private void ConfirmChange_Cancelled(object sender, EventArgs e)
        {
            ConfirmChange confirmChange = sender as ConfirmChange;

            if (confirmChange != null)
            {
                confirmChange.InputConfirmed -= RecordConfirmRemoval_Confirmed;
                confirmChange.InputConfirmed -= RecordConfirmArchive_Confirmed;
                confirmChange.InputConfirmed -= ArchivedRecordConfirmRemoval_Confirmed;
                confirmChange.InputConfirmed -= ArchivedRecordConfirmPublishing_Confirmed;
                confirmChange.InputCancelled -= ConfirmChange_Cancelled;
            }
        }
        /// <summary>
        /// Called by both loaders on each row's grid before children are added, giving every row
        /// the same left inset and full-width stretch.
        /// </summary>
        private void BuildNewRow(Grid grid)
        {
            grid.Margin = new Thickness(5, 0, 0, 0);
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Leaves the news manager by asking the main window to switch its workspace to the
        /// dashboard.
        /// </summary>
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }
    }
}
