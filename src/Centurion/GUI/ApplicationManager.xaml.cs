/*
 * Builds an administration screen for the lookup lists the rest of the application reads:
 * priorities with colours, statuses, contact types, device types, work-item types and material
 * types, plus one general colour setting. On load, seven loaders run in sequence; six of them
 * clear a stack panel and add one row per database record, storing the record id in the Tag of the
 * row, its colour picker and its remove button. Deletions go through a ConfirmChange form and
 * additions through a ValueInput form, each placed in the main window's frameFormLoader. The
 * confirm and input handlers write to MySQL through MySQLConnector, detach themselves from the
 * form, show a notification through the main window and reload only the list they changed.
 */
using Amazon.CognitoIdentityProvider;
using Amazon.Runtime;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for ApplicationManager.xaml
    /// </summary>
    public partial class ApplicationManager : UserControl
    {
        #region Constructors
        /// <summary>
        /// Resolved once, when the control is constructed, with an 'as' cast. If the application's
        /// main window is not a MainWindow at that moment, this stays null, and every notification,
        /// form load and navigation below would throw.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private AWSCredentials authToken;

        public ApplicationManager()
        {

            InitializeComponent();
            // The lists are filled in the Loaded handler rather than here, so the database reads
            // start only once the control is in the visual tree and its named panels exist.
            this.Loaded += UserControl_Loaded;
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs each time WPF raises Loaded, which can happen more than once if the control is
        /// removed and re-added. Each loader clears its own panel first, so a repeated load
        /// rebuilds the lists instead of adding duplicate rows.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBlockHeadline.Text = "Správce aplikace - " + AppInfo.company;
            // The loaders are awaited one at a time, so the sections fill in this order, and a
            // database failure stops every section after it from loading.
            await LoadPriorities();
            await LoadStatuses();
            await LoadEvidenceContactTypes();
            await LoadEvidenceZarizeni();
            await LoadVyrobaGeneral();
            await LoadZadani();
            await LoadMaterial();
        }

        // Load priorities
        private async Task LoadPriorities()
        {
            this.stackPanelPriorities.Children.Clear();
            // The result maps each row key to a column-name/value dictionary. The code below reads
            // the "id", "value" and "colour" columns by name, so a row missing any of them throws
            // KeyNotFoundException and leaves the panel partly built.
            Dictionary<string, Dictionary<string, string>> priorities = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName);
            foreach (var item in priorities)
            {
                Dictionary<string, string> priorityItem = item.Value;
                // The row id is kept as a string in the Tag of the grid, the picker and the
                // button; the handlers read it back from the sender's Tag to know which record to
                // update or delete.
                Grid priorityItemGrid = new Grid { Tag = priorityItem["id"].ToString(), Margin = new Thickness(5) };
                TextBlock priorityItemText = new TextBlock { Text = priorityItem["id"].ToString() + " - " + priorityItem["value"].ToString() };
                Xceed.Wpf.Toolkit.ColorPicker priorityItemColorPicker = new Xceed.Wpf.Toolkit.ColorPicker
                {
                    Tag = priorityItem["id"].ToString(),
                    ColorMode = Xceed.Wpf.Toolkit.ColorMode.ColorCanvas,
                    ShowTabHeaders = false,
                    Margin = new Thickness(5),
                    SelectedColor = Tools.TranslateColorFromString(priorityItem["colour"]),
                };
                // The save handler is attached to Closed, not to a colour-change event, so the
                // colour is written once per opening of the picker, even when the user closes it
                // without changing anything.
                priorityItemColorPicker.Closed += PriorityColorPicker_SelectedColorChanged;
                Button removeButton = new Button();
                // The handler passed here receives the button as sender and uses its Tag, set two
                // lines below, as the id of the row to remove.
                WPFConstructors.SetRemoveButton(removeButton, RemovePriorityItem);
                removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                removeButton.Tag = priorityItem["id"].ToString();

                // Grididi
                priorityItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                priorityItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                priorityItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                // Columns are sized 2:1:5 in star units, so for a 400-pixel-wide row the label
                // gets 100, the picker 50 and the right-aligned remove button's column 250.
                Grid.SetColumn(priorityItemText, 0);
                Grid.SetColumn(priorityItemColorPicker, 1);
                Grid.SetColumn(removeButton, 2);

                priorityItemGrid.Children.Add(priorityItemText);
                priorityItemGrid.Children.Add(priorityItemColorPicker);
                priorityItemGrid.Children.Add(removeButton);

                this.stackPanelPriorities.Children.Add(priorityItemGrid);
            }
        }

        // Change priority color in DB
        private async Task ChangePriorityColor(string id, string rgbValue)
        {
            // Looks the row up by its "id" column and overwrites only "colour", storing the
            // "r,g,b" text built by the caller.
            await MySQLConnector.UpdateTableValue(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", id, "colour", rgbValue);


            // The notification is marshalled onto the control's dispatcher thread, so it runs on
            // the UI thread whichever thread the continuation after the database await resumes on.
            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Priorita upravena.");
            });
        }
        private async void PriorityColorPicker_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.ColorPicker colorPicker = (Xceed.Wpf.Toolkit.ColorPicker)sender;
            // SelectedColor is a nullable Color, so this cast throws InvalidOperationException if
            // the picker closes with no colour selected.
            Color valueColor = (Color)colorPicker.SelectedColor;
            string tag = colorPicker.Tag.ToString();
            // Produces the same comma-separated form that LoadVyrobaGeneral splits and parses,
            // e.g. R=255, G=128, B=0 gives "255,128,0".
            string rgbValue = string.Format("{0},{1},{2}", valueColor.R, valueColor.G, valueColor.B);

            await ChangePriorityColor(tag, rgbValue);
        }
        // Remove priority item
        private async void RemovePriorityItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // The row is read only to fill the confirmation text; nothing is deleted here. The id
            // travels onward through the form's Value and comes back as the string argument of the
            // confirmed handler.
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Priorita \"" + database["value"] + "\" bude odstraněna",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += PriorityConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            // The form is shown by replacing the main window's form frame content, so any form
            // already open there is displaced.
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void PriorityConfirmRemoval_Confirmed(object sender, string value)
        {
            // The row is read before it is deleted so that its "value" is still available for the
            // notification; reversing these two calls would look up a row that no longer exists.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlPrioritiesTableName, "id", value);
            // Both handlers are detached from this form after the delete, so a second confirm from
            // the same form instance cannot delete again through this control.
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= PriorityConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Priorita \"" + database["value"] + "\" byla odstraněna.");
            });
            // Only the priorities panel is rebuilt; the other sections keep their current rows.
            await LoadPriorities();
        }

        // Load statuses
        private async Task LoadStatuses()
        {
            this.stackPanelStatuses.Children.Clear();
            Dictionary<string, Dictionary<string, string>> statuses = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName);
            foreach (var item in statuses)
            {
                Dictionary<string, string> statusItem = item.Value;
                // The record whose id is "1" is never listed, so it gets no remove button and
                // cannot be deleted from this screen.
                if (statusItem["id"].ToString() != "1")
                {
                    Grid statusItemGrid = new Grid { Tag = statusItem["id"].ToString(), Margin = new Thickness(5) };
                    TextBlock statusItemText = new TextBlock { Text = statusItem["value"].ToString() };
                    Button removeButton = new Button();
                    WPFConstructors.SetRemoveButton(removeButton, RemoveStatusItem);
                    removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                    removeButton.Tag = statusItem["id"].ToString();

                    // Grididi
                    statusItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // Unlike the priority rows, status rows use a star column for the text and an
                    // Auto column sized to the remove button, with no colour picker.
                    statusItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    Grid.SetColumn(statusItemText, 0);
                    Grid.SetColumn(removeButton, 1);

                    statusItemGrid.Children.Add(statusItemText);
                    statusItemGrid.Children.Add(removeButton);

                    this.stackPanelStatuses.Children.Add(statusItemGrid);
                }
            }
        }
        private async void RemoveStatusItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Status \"" + database["value"] + "\" bude odstraněn",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += StatusConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void StatusConfirmRemoval_Confirmed(object sender, string value)
        {
            // Same read-then-delete order as for priorities: the "value" column is captured for
            // the notification before the row is removed.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlStatusesTableName, "id", value);
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= StatusConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Status \"" + database["value"] + "\" byl odstraněn.");
            });
            await LoadStatuses();
        }


        // Load possible evidence contact types
        private async Task LoadEvidenceContactTypes()
        {
            this.stackPanelEvidenceContactType.Children.Clear();
            // Contact types are read by their "name" column rather than "value"; the id shown in
            // no column here is the one NewValue_EvidenceContactTypeInputted derives from the
            // entered name.
            Dictionary<string, Dictionary<string, string>> contactTypes = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlEvidenceContactTypesTableName);
            foreach (var item in contactTypes)
            {
                Dictionary<string, string> contactType = item.Value;
                Grid contactTypeItemGrid = new Grid { Tag = contactType["id"].ToString(), Margin = new Thickness(5) };
                TextBlock contactTypeItemText = new TextBlock { Text = contactType["name"].ToString() };
                Button removeButton = new Button();
                WPFConstructors.SetRemoveButton(removeButton, RemoveEvidenceContactType);
                removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                removeButton.Tag = contactType["id"].ToString();

                // Grididi
                contactTypeItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                contactTypeItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(contactTypeItemText, 0);
                Grid.SetColumn(removeButton, 1);

                contactTypeItemGrid.Children.Add(contactTypeItemText);
                contactTypeItemGrid.Children.Add(removeButton);

                this.stackPanelEvidenceContactType.Children.Add(contactTypeItemGrid);
            }
        }
        // Remove evidence contact type
        private async void RemoveEvidenceContactType(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlEvidenceContactTypesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Typ kontaktu \"" + database["name"] + "\" bude odstraněn",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += EvidenceContactTypeConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void EvidenceContactTypeConfirmRemoval_Confirmed(object sender, string value)
        {
            // Reads the "name" column before deleting, because the notification text below needs
            // it once the row is gone.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlEvidenceContactTypesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlEvidenceContactTypesTableName, "id", value);
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= EvidenceContactTypeConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Typ kontaktu \"" + database["name"] + "\" byl odstraněn.");
            });
            await LoadEvidenceContactTypes();
        }


        // Load possible evidence zarizeni types
        private async Task LoadEvidenceZarizeni()
        {
            this.stackPanelEvidenceStroje.Children.Clear();
            // Device types come from the table named by mysqlWorkMachinesTypesTableName and are
            // listed by their "name" column.
            Dictionary<string, Dictionary<string, string>> strojeTypes = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkMachinesTypesTableName);
            foreach (var item in strojeTypes)
            {
                Dictionary<string, string> strojType = item.Value;
                Grid strojeTypeItemGrid = new Grid { Tag = strojType["id"].ToString(), Margin = new Thickness(5) };
                TextBlock strojeTypeItemText = new TextBlock { Text = strojType["name"].ToString() };
                Button removeButton = new Button();
                WPFConstructors.SetRemoveButton(removeButton, RemoveEvidenceZarizeniItem);
                removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                removeButton.Tag = strojType["id"].ToString();

                // Grididi
                strojeTypeItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                strojeTypeItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(strojeTypeItemText, 0);
                Grid.SetColumn(removeButton, 1);

                strojeTypeItemGrid.Children.Add(strojeTypeItemText);
                strojeTypeItemGrid.Children.Add(removeButton);

                this.stackPanelEvidenceStroje.Children.Add(strojeTypeItemGrid);
            }
        }
        // Remove evidence stroje type
        private async void RemoveEvidenceZarizeniItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkMachinesTypesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Zařízení \"" + database["name"] + "\" bude odstraněno",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += EvidenceZarizeniConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void EvidenceZarizeniConfirmRemoval_Confirmed(object sender, string value)
        {
            // Captures the device's "name" for the notification, then deletes the row by id and
            // rebuilds the device list.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkMachinesTypesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkMachinesTypesTableName, "id", value);
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= EvidenceZarizeniConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Zařízení \"" + database["name"] + "\" bylo odstraněna.");
            });
            await LoadEvidenceZarizeni();
        }


        // Load VyrobaGeneral
        private async Task LoadVyrobaGeneral()
        {
            // Reads a single setting row, not a whole table: the row with id "VyrobaCompletedItem"
            // from the defaults database, whose "value" holds a colour as "r,g,b" text.
            var readedData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appDefaultsDatabaseName, MySQLDefaults.mysqlVyrobaGeneralTableName, "id", "VyrobaCompletedItem");
            // Splitting on commas turns "10,20,30" into three parts; any other count of parts, or
            // a part that is not an integer, falls through to the white fallback below.
            string[] colorArray = readedData["value"].ToString().Split(',');
            Color itemColor;
            // Kontrola rozsahu
            if (colorArray.Length == 3 && int.TryParse(colorArray[0], out int red) && int.TryParse(colorArray[1], out int green) && int.TryParse(colorArray[2], out int blue))
            {
                // The int-to-byte casts keep only the low 8 bits, so a parsed component outside
                // 0–255 wraps rather than failing, e.g. 256 becomes 0 and 300 becomes 44.
                itemColor = Color.FromRgb(
                    (byte)red,
                    (byte)green,
                    (byte)blue
                );
            }
            else
            {
                // Any unparsable stored value shows as white (255,255,255) in the picker.
                itemColor = Color.FromRgb(
                    255,
                    255,
                    255
                );
            }
            // Only the picker is set here; nothing is written back to the database until the
            // color-change handler runs.
            this.ColorPickerVyrobaCompletedItem.SelectedColor = itemColor;
        }

        // Change vyroba general in DB
        private async Task ChangeVyrobaGeneralColor(string rgbValue)
        {
            // The rgbValue comes from VyrobaCompletedItem_SelectedColorChanged, formatted from
            // three byte components, so it matches the "r,g,b" form LoadVyrobaGeneral parses back.
            string query = "UPDATE `vyroba_general` SET `value` = '" + rgbValue + "' WHERE `vyroba_general`.`id` = 'VyrobaCompletedItem';";
            await MySQLConnector.CustomQuery(MySQLDefaults.appDefaultsDatabaseName, query);

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Barva upravena.");
            });
        }
        private async void VyrobaCompletedItem_SelectedColorChanged(object sender, RoutedEventArgs e)
        {
            Xceed.Wpf.Toolkit.ColorPicker colorPicker = (Xceed.Wpf.Toolkit.ColorPicker)sender;
            // The same nullable cast as in the priority handler: it throws if the picker has no
            // selected colour.
            Color valueColor = (Color)colorPicker.SelectedColor;
            string rgbValue = string.Format("{0},{1},{2}", valueColor.R, valueColor.G, valueColor.B);
            await ChangeVyrobaGeneralColor(rgbValue);
        }


        // Load work items
        private async Task LoadZadani()
        {
            this.stackpanelZadani.Children.Clear();
            // Work-item types are listed by their "value" column, and the row id doubles as the
            // remove button's Tag.
            Dictionary<string, Dictionary<string, string>> zadani = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkItemTypesTableName);
            foreach (var item in zadani)
            {
                Dictionary<string, string> zadaniItem = item.Value;
                Grid zadaniItemGrid = new Grid { Tag = zadaniItem["id"].ToString(), Margin = new Thickness(5) };
                TextBlock zadaniItemText = new TextBlock { Text = zadaniItem["value"].ToString() };
                Button removeButton = new Button();
                WPFConstructors.SetRemoveButton(removeButton, RemoveZadaniItem);
                removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                removeButton.Tag = zadaniItem["id"].ToString();

                // Grididi
                zadaniItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                zadaniItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(zadaniItemText, 0);
                Grid.SetColumn(removeButton, 1);

                zadaniItemGrid.Children.Add(zadaniItemText);
                zadaniItemGrid.Children.Add(removeButton);

                this.stackpanelZadani.Children.Add(zadaniItemGrid);
            }
        }
        // Remove zadani item
        private async void RemoveZadaniItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkItemTypesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Možnost \"" + database["value"] + "\" bude odstraněna.",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += ZadaniConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void ZadaniConfirmRemoval_Confirmed(object sender, string value)
        {
            // Reads "value" before the delete so the notification can name the removed option,
            // then rebuilds only the work-item list.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkItemTypesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkItemTypesTableName, "id", value);
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= ZadaniConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Hodnota \"" + database["value"] + "\" byla odstraněna.");
            });
            await LoadZadani();
        }


        // Load material items
        private async Task LoadMaterial()
        {
            this.stackpanelMaterial.Children.Clear();
            // Material types use the "name" column for their text.
            Dictionary<string, Dictionary<string, string>> materialItems = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlMaterialItemTypesTableName);
            foreach (var item in materialItems)
            {
                Dictionary<string, string> materialItem = item.Value;
                Grid materialItemGrid = new Grid { Tag = materialItem["id"].ToString(), Margin = new Thickness(5) };
                TextBlock materialItemText = new TextBlock { Text = materialItem["name"].ToString() };
                Button removeButton = new Button();
                WPFConstructors.SetRemoveButton(removeButton, RemoveMaterialItem);
                removeButton.HorizontalAlignment = HorizontalAlignment.Right;
                removeButton.Tag = materialItem["id"].ToString();

                // Grididi
                materialItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                materialItemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(materialItemText, 0);
                Grid.SetColumn(removeButton, 1);

                materialItemGrid.Children.Add(materialItemText);
                materialItemGrid.Children.Add(removeButton);

                this.stackpanelMaterial.Children.Add(materialItemGrid);
            }
        }
        // Remove material item
        private async void RemoveMaterialItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            Dictionary<string, string> database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlMaterialItemTypesTableName, "id", button.Tag.ToString());
            ConfirmChange confirmForm = new ConfirmChange
            {
                Description = "Možnost \"" + database["name"] + "\" bude odstraněna",
                Value = database["id"]
            };
            confirmForm.InputConfirmed += MaterialConfirmRemoval_Confirmed;
            confirmForm.InputCancelled += ConfirmChange_Cancelled;
            this.mainWindow.frameFormLoader.Content = confirmForm;
        }
        private async void MaterialConfirmRemoval_Confirmed(object sender, string value)
        {
            // Captures "name" before deleting by id, then reloads the material list.
            var database = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlMaterialItemTypesTableName, "id", value);
            await MySQLConnector.DeleteTableRecord(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlMaterialItemTypesTableName, "id", value);
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= MaterialConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Alert", "Hodnota \"" + database["name"] + "\" byla odstraněna.");
            });
            await LoadMaterial();
        }

        // New value
        private void NewValue_InputCancelled(object sender, EventArgs e)
        {
            // One cancel handler serves all six add flows, so it cannot tell which inputted
            // handler was attached; it removes every one of them.
            ValueInput inputValue = sender as ValueInput;
            if (inputValue != null)
            {
                // Removing a delegate that was never added to an event is a no-op in C#, so
                // detaching all six is harmless for the five that do not apply.
                inputValue.InputValue -= NewValue_ZadaniInputted;
                inputValue.InputValue -= NewValue_MaterialInputted;
                inputValue.InputValue -= NewValue_EvidenceContactTypeInputted;
                inputValue.InputValue -= NewValue_PriorityInputted;
                inputValue.InputValue -= NewValue_StatusInputted;
                inputValue.InputValue -= NewValue_EvidenceZarizeniItemInputted;
                inputValue.InputCancelled -= NewValue_InputCancelled;
            }
        }

        // Confirm change
        private void ConfirmChange_Cancelled(object sender, EventArgs e)
        {
            // One cancel handler serves all six delete flows; it detaches every confirmed handler
            // because it does not know which section opened the form.
            ConfirmChange item = sender as ConfirmChange;
            if (item != null)
            {
                item.InputConfirmed -= PriorityConfirmRemoval_Confirmed;
                item.InputConfirmed -= StatusConfirmRemoval_Confirmed;
                item.InputConfirmed -= EvidenceContactTypeConfirmRemoval_Confirmed;
                item.InputConfirmed -= EvidenceZarizeniConfirmRemoval_Confirmed;
                item.InputConfirmed -= ZadaniConfirmRemoval_Confirmed;
                item.InputConfirmed -= MaterialConfirmRemoval_Confirmed;
                item.InputCancelled -= ConfirmChange_Cancelled;
            }
        }
        #endregion

        #region AddNew
        // Escape value for use inside an SQL string literal
        private static string EscapeSqlValue(string value)
        {
            // A null input stays null; when the callers concatenate it between quotes, C# treats
            // null as empty, giving the literal ''.
            if (value == null)
            {
                return null;
            }
            // Backslashes are doubled and single quotes are doubled, e.g. O'Brien\x becomes
            // O''Brien\\x, so the text stays inside a single-quoted MySQL string.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        // Add new priority item
        private void AddPriorityItemButton_Clicked(object sender, EventArgs e)
        {
            // A fresh ValueInput is created on each click, so each form instance carries only the
            // handlers attached here.
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_PriorityInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_PriorityInputted(object sender, string newValue)
        {
            // The id is given as NULL and left for the database to fill; each new priority starts
            // white, which the picker shows until its colour is changed.
            string query = "INSERT INTO `" + MySQLDefaults.mysqlPrioritiesTableName + "` (`id`, `value`, `colour`) VALUES (NULL, @value, '255,255,255');";
            // Unlike the other inserts, this query uses an @value placeholder, and the entered
            // text is handed to CustomQuery as a separate argument instead of being escaped into
            // the query string.
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query, newValue);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                // Detaching both handlers after a successful insert stops a later submit or cancel
                // on the same form from reaching this control.
                item.InputValue -= NewValue_PriorityInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidána nová priorita - " + newValue);
            });
            // Reloading shows the new row with the id the database assigned, which the remove
            // button needs.
            await LoadPriorities();
        }
        // Add new status item
        private void AddStatusItemButton_Clicked(object sender, EventArgs e)
        {
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_StatusInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_StatusInputted(object sender, string newValue)
        {
            // The next id after the highest one below the cancelled status (99), so that ids stay contiguous
            string query = "INSERT INTO `" + MySQLDefaults.mysqlStatusesTableName + "` (`id`, `value`) SELECT COALESCE(MAX(`id`), 0) + 1, @value FROM `" + MySQLDefaults.mysqlStatusesTableName + "` WHERE `id` < 99;";
            // With stored ids 1, 2, 3 and 99, the subquery's MAX over ids below 99 is 3, so the
            // new status gets id 4; on an empty table COALESCE turns the missing MAX into 0,
            // giving id 1.
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query, newValue);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                item.InputValue -= NewValue_StatusInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidán nový status - " + newValue);
            });
            await LoadStatuses();
        }
        // Add new EvidenceContactType item
        private void AddEvidenceContactTypeButton_Clicked(object sender, EventArgs e)
        {
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_EvidenceContactTypeInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_EvidenceContactTypeInputted(object sender, string newValue)
        {
            // The id is derived from the entered name with whitespace removed and lower-cased, so
            // two names that differ only in case or spacing map to the same id.
            string formattedTypeKindName = Tools.RemoveWhiteSpace(newValue).ToLower();
            // Both the derived id and the original name are escaped before being placed in single
            // quotes.
            string query = "INSERT INTO `" + MySQLDefaults.mysqlEvidenceContactTypesTableName + "` (`id`, `name`) VALUES ('" + EscapeSqlValue(formattedTypeKindName) + "', '" + EscapeSqlValue(newValue) + "');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                item.InputValue -= NewValue_EvidenceContactTypeInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidán nový typ kontaktu - " + newValue);
            });
            await LoadEvidenceContactTypes();
        }

        // Add new EvidenceZarizeni item
        private void AddEvidenceZarizeniItemButton_Clicked(object sender, EventArgs e)
        {
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_EvidenceZarizeniItemInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_EvidenceZarizeniItemInputted(object sender, string newValue)
        {
            // The name is escaped and inlined; the id is left NULL for the database to fill.
            string query = "INSERT INTO `" + MySQLDefaults.mysqlWorkMachinesTypesTableName + "` (`id`, `name`) VALUES (NULL, '" + EscapeSqlValue(newValue) + "');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                item.InputValue -= NewValue_EvidenceZarizeniItemInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidáno nové zařízení - " + newValue);
            });
            await LoadEvidenceZarizeni();
        }


        // Add new material item
        private void AddMaterialItemButton_Clicked(object sender, EventArgs e)
        {
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_MaterialInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_MaterialInputted(object sender, string newValue)
        {
            // Same pattern as the device insert, but into the material table with its "name"
            // column.
            string query = "INSERT INTO `" + MySQLDefaults.mysqlMaterialItemTypesTableName + "` (`id`, `name`) VALUES (NULL, '" + EscapeSqlValue(newValue) + "');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                item.InputValue -= NewValue_MaterialInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidána nová možnost - " + newValue);
            });
            await LoadMaterial();
        }
        // Add new zadani item
        private void AddZadaniItemButton_Clicked(object sender, EventArgs e)
        {
            ValueInput newValue = new ValueInput();
            newValue.InputValue += NewValue_ZadaniInputted;
            newValue.InputCancelled += NewValue_InputCancelled;
            this.mainWindow.frameFormLoader.Content = newValue;
        }
        private async void NewValue_ZadaniInputted(object sender, string newValue)
        {
            // Work-item types store their text in "value", not "name", matching what LoadZadani
            // and the removal texts read.
            string query = "INSERT INTO `" + MySQLDefaults.mysqlWorkItemTypesTableName + "` (`id`, `value`) VALUES (NULL, '" + EscapeSqlValue(newValue) + "');";
            await MySQLConnector.CustomQuery(MySQLDefaults.appWorkflowDatabaseName, query);

            ValueInput item = sender as ValueInput;
            if (item != null)
            {
                item.InputValue -= NewValue_ZadaniInputted;
                item.InputCancelled -= NewValue_InputCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                this.mainWindow.HandleNotification("Success", "Přidána nová možnost - " + newValue);
            });
            await LoadZadani();
        }
        #endregion

        #region Buttons
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // Leaving this screen goes through the main window's workspace switch, with
            // "Dashboard" passed as both arguments.
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
        }
        #endregion
    }
}
