/*
 * Edits one work item of an order in a form. On load it reads the order and its customer from
 * MySQL for the header. When ExistingValues is set, it also fills the text boxes, rebuilds the
 * material rows and shows the work steps as read-only status lines. Each material or work-step row
 * is a Grid whose Tag holds the chosen value; a combo-box selection writes into that Tag, and the
 * remove buttons drop rows. Saving validates the four text boxes, packs the texts and row Tags
 * into the shared zadani model, raises WorkItem with it and clears the main window's form loader;
 * closing or Escape raises OverviewCanceled instead. OrderId has to be set before the control
 * loads.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro WorkOverview.xaml
    /// </summary>
    public partial class WorkOverview : UserControl
    {
        /// <summary>
        /// Raised on a valid save with the zadani field itself as the argument, so every save from
        /// this control passes the same instance with its properties overwritten.
        /// </summary>
        public event EventHandler<WorkItemModel> WorkItem;
        public event EventHandler OverviewCanceled;

        /// <summary>
        /// Key of the row read from the active orders table in LoadValues; it is used when the
        /// control loads, so it must be assigned before then.
        /// </summary>
        public string OrderId { get; set; }
        public string BoxStatus { get; set; }

        /// <summary>
        /// When null the form starts empty for a new item; when set, its values fill the form and
        /// its work-step data is carried through unchanged on save.
        /// </summary>
        public WorkItemModel ExistingValues { get; set; }

        /// <summary>
        /// The as cast gives null if the application's main window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        private WorkItemModel zadani = new WorkItemModel();

        public WorkOverview()
        {
            InitializeComponent();

            // All loading happens in UserControl_Loaded rather than here, because OrderId,
            // BoxStatus and ExistingValues are set through properties after construction.
            Loaded += UserControl_Loaded;
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // BoxStatus is shown as the headline; the database is read before focus moves to the
            // product box.
            textblockHeadline.Text = BoxStatus;

            await LoadValues();

            textboxProdukt.Focus();
        }

        /// <summary>
        /// Writing the four text boxes fills the form before the material rows, which need a table
        /// read per row, are added.
        /// </summary>
        private async Task SetWorkItemValues(WorkItemModel values)
        {
            // First set only Strings
            textboxProdukt.Text = values.Produkt;
            textboxPopis.Text = values.Popis;
            textboxRozmery.Text = values.Rozmer;
            textboxMnozstvi.Text = values.Mnozstvi;

            // Set Material
            if (ExistingValues.Any())
            {
                await LoadMaterial(values.MaterialArray);
            }
            
            // Set Zpracovani
            if (ExistingValues.Any())
            {
                // With existing values, the work steps are shown as status lines rather than
                // editable rows, so adding new steps is hidden.
                buttonAddZadaniItem.Visibility = Visibility.Collapsed;
                LoadZpracovani(values.ZpracovaniDictionary);
            }
        }

        /// <summary>
        /// Checks the boxes in a fixed order and stops at the first bad one. Only that box turns
        /// red and Save is disabled. Produkt and Popis need at least two characters, Rozmery and
        /// Mnozstvi at least one. A false result from Tools.CheckDangerousSymbols also rejects the
        /// box. For example, a one-letter Produkt is rejected before Popis is looked at.
        /// </summary>
        private bool CheckInput()
        {
            var inputStatus = Tools.CheckDangerousSymbols(textboxProdukt.Text);
            if (!inputStatus || textboxProdukt.Text.Length < 2)
            {
                HandleIncorrectInput(textboxProdukt);
                return false;
            }

            inputStatus = Tools.CheckDangerousSymbols(textboxPopis.Text);
            if (!inputStatus || textboxPopis.Text.Length < 2)
            {
                HandleIncorrectInput(textboxPopis);
                return false;
            }

            inputStatus = Tools.CheckDangerousSymbols(textboxRozmery.Text);
            if (!inputStatus || textboxRozmery.Text.Length < 1)
            {
                HandleIncorrectInput(textboxRozmery);
                return false;
            }

            inputStatus = Tools.CheckDangerousSymbols(textboxMnozstvi.Text);
            if (!inputStatus || textboxMnozstvi.Text.Length < 1)
            {
                HandleIncorrectInput(textboxMnozstvi);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called from TextBoxChanged, so typing into a red box restores the gray border set by
        /// AppDefaults.
        /// </summary>
        private void ResetError(object inputObject)
        {
            var textBox = inputObject as TextBox;
            textBox.BorderBrush = AppDefaults.grayBorder;
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest Grid ancestor, or null when none
        /// exists. For a row combo box this is the row Grid, because a panel's children have the
        /// panel as their visual parent.
        /// </summary>
        private Grid FindParentGrid(DependencyObject child)
        {
            // Traverse up the visual tree until a "Grid" object is found
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            while (parentObject != null && !(parentObject is Grid))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }

            // Return the parent grid if found; otherwise, return null
            return parentObject as Grid;
        }

        /// <summary>
        /// Copies the text boxes into zadani and serializes the rows. Material tags become a JSON
        /// list in panel order, and duplicates are kept.
        /// </summary>
        private void NewDictionaries()
        {
            zadani.Produkt = textboxProdukt.Text;
            zadani.Popis = textboxPopis.Text;
            zadani.Rozmer = textboxRozmery.Text;
            zadani.Mnozstvi = textboxMnozstvi.Text;

            // Materialy
            List<string> materialList = new List<string>();

            var list = stackpanelMaterialItems.Children.Cast<UIElement>().ToList();
            foreach (var item in list)
            {
                var grid = item as Grid;
                materialList.Add(grid.Tag.ToString());
            }

            zadani.MaterialRaw = JsonModule.SerializeDynamic(materialList);
           
            // Zpracovani
            if (ExistingValues != null && ExistingValues.Any())
            {
                // The status lines built by LoadZpracovani have no Tag, so the stored work-step
                // data is reused as it is instead of being read from the panel.
                zadani.ZpracovaniRaw = ExistingValues.ZpracovaniRaw;
            }
            else
            {
                Dictionary<string, string> zpracovaniDictionary = new Dictionary<string, string>();
                var subItemsList = stackpanelZadani.Children.Cast<UIElement>().ToList();
                foreach (var item in subItemsList)
                {
                    var grid = item as Grid;
                    // Every step starts as "false". The indexer overwrites, so two rows with the
                    // same type, for example two "Laminace" rows, give one key.
                    zpracovaniDictionary[grid.Tag.ToString()] = "false";
                }

                zadani.ZpracovaniRaw = JsonModule.SerializeDictionary(zpracovaniDictionary);
            }

        }



        private async Task LoadValues()
        {
            var orderData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            // The order's "customer" column is used as the id of the customer row, so the order
            // must be read first.
            var customerData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlCustomersTableName, "id", orderData["customer"]);

            // For example, order id 15 for a customer named "Novak" with subject "Boxes" shows "15
            // - Novak - Boxes".
            textblockOrderDetails.Text = orderData["id"].ToString() + " - " + customerData["name"] + " - " + orderData["subject"];

            if (ExistingValues == null) return;

            // Set values
            await SetWorkItemValues(ExistingValues);

            // Filling the boxes can fire the text-change handling that enables Save, so it is
            // turned off here; it stays off until the user edits or selects something.
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Each element is converted to a string and added one at a time. Awaiting in turn keeps
        /// the rows in array order, so their counter tags match their positions.
        /// </summary>
        private async Task LoadMaterial(dynamic values)
        {
            foreach (dynamic item in values)
            {
                string materialId = item;
                await AddNewMaterialItem(materialId);
            }
        }

        private void LoadZpracovani(dynamic values)
        {
            foreach (dynamic item in values)
            {
                // Create a new grid
                Grid grid = new Grid();

                TextBlock zpracovaniBlockId = new TextBlock();
                zpracovaniBlockId.Text = item.Key + " - ";

                TextBlock zpracovaniBlockCompleted = new TextBlock();
                // Only the exact string "true" counts as done; any other value is shown as still
                // in production.
                if (item.Value == "true")
                {
                    zpracovaniBlockCompleted.Text = "Hotovo";
                    zpracovaniBlockCompleted.Foreground = System.Windows.Media.Brushes.ForestGreen;
                }
                else
                {
                    zpracovaniBlockCompleted.Text = "V produkci";
                    zpracovaniBlockCompleted.Foreground = System.Windows.Media.Brushes.OrangeRed;
                }

                // An auto-width id column next to a star column, so the status text takes the
                // remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                // Set the column indices for both text blocks
                Grid.SetColumn(zpracovaniBlockId, 0);
                Grid.SetColumn(zpracovaniBlockCompleted, 1);

                // Add the text blocks to the grid
                grid.Children.Add(zpracovaniBlockId);
                grid.Children.Add(zpracovaniBlockCompleted);

                stackpanelZadani.Children.Add(grid);
            }
        }

        /// <summary>
        /// Empties the panel and adds a fresh row for each Tag in the given list. The rows are
        /// rebuilt in order, so their counter tags become 0, 1, 2 and so on again.
        /// </summary>
        private async void LoadMaterialItems(List<UIElement> list)
        {
            stackpanelMaterialItems.Children.Clear();
            foreach (var item in list)
            {
                var grid = item as Grid;
                await AddNewMaterialItem(grid.Tag.ToString());
            }
        }

        private async void LoadSubItems(List<UIElement> list)
        {
            stackpanelZadani.Children.Clear();
            foreach (var item in list)
            {
                var grid = item as Grid;
                await AddNewSubItem(grid.Tag.ToString());
            }
        }

        /// <summary>
        /// The red border stays until TextBoxChanged resets it for that box.
        /// </summary>
        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = AppDefaults.redBorder;
            btnSave.IsEnabled = false;
        }

        // Item controls
        private async Task AddNewMaterialItem(string materialType)
        {
            // The row Grid's Tag holds the selected material name; NewDictionaries and the rebuild
            // after a removal read it from here.
            Grid grid = new Grid();
            grid.Margin = new Thickness(1);
            grid.Tag = materialType;

            ComboBox comboBox = new ComboBox();
            comboBox.VerticalContentAlignment = VerticalAlignment.Center;
            comboBox.Height = 27;

            // Get data from database
            var values = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlMaterialItemTypesTableName);
            int index = 0;
            int position = 0;
            foreach (var value in values)
            {
                var entry = value.Value;

                ComboBoxItem comboboxItem = new ComboBoxItem();
                comboboxItem.Content = entry["name"].ToString();
                comboboxItem.Tag = entry["name"].ToString();
                // The item whose name equals the requested type is preselected. If none matches,
                // index stays 0 and the first entry is shown. For example, with types Plast and
                // Kov, requesting "Kov" gives index 1.
                if (grid.Tag.ToString() == comboboxItem.Content.ToString())
                {
                    index = position;
                }

                comboBox.Items.Add(comboboxItem);

                position++;
            }
            comboBox.SelectedIndex = index;
            // SelectionChanged is attached after SelectedIndex is set, so the initial selection
            // neither changes the row Tag nor enables Save.
            comboBox.SelectionChanged += ItemSelectionChanged;
            // Counter is the number of rows before this one, so it is the zero-based position this
            // row will take in the panel. It is counted after the read, so two adds in quick
            // succession get positions of their own.
            var list = stackpanelMaterialItems.Children.Cast<UIElement>().ToList();
            int counter = list.Count();
            comboBox.Tag = counter;

            // Remove button
            Button removeButton = new Button();
            WPFConstructors.SetRemoveButton(removeButton, RemoveMaterialItem);
            // Align button to the right
            removeButton.HorizontalAlignment = HorizontalAlignment.Right;
            // The remove handler reads this number as the row's index in the panel.
            removeButton.Tag = counter;

            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // Set the column indices for the combo box and the button
            Grid.SetColumn(comboBox, 0);
            Grid.SetColumn(removeButton, 1);

            grid.Children.Add(comboBox);
            grid.Children.Add(removeButton);

            stackpanelMaterialItems.Children.Add(grid);
        }

        /// <summary>
        /// Removes the row at the index stored on the button from a copy of the panel's children,
        /// then rebuilds the panel from the remaining Tags. For example, removing index 1 of three
        /// rows rebuilds two rows with tags 0 and 1.
        /// </summary>
        private void RemoveMaterialItem(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            int tag = int.Parse(button.Tag.ToString());

            var list = stackpanelMaterialItems.Children.Cast<UIElement>().ToList();
            list.RemoveAt(tag);

            LoadMaterialItems(list);
        }

        /// <summary>
        /// Builds a work-step row the same way as a material row, but fills it from the work item
        /// types table and its "value" column.
        /// </summary>
        private async Task AddNewSubItem(string workType)
        {
            // Create a new grid
            Grid workLine = new Grid();

            workLine.Tag = workType;
            workLine.Margin = new Thickness(0, 5, 0, 5);

            ComboBox comboBlock = new ComboBox();
            comboBlock.Height = 27;

            // Get data from database
            var values = await MySQLConnector.ReadFullTable(MySQLDefaults.appWorkflowDatabaseName, MySQLDefaults.mysqlWorkItemTypesTableName);
            int index = 0;
            int position = 0;
            foreach (var value in values)
            {
                var entry = value.Value;

                ComboBoxItem comboboxItem = new ComboBoxItem();
                comboboxItem.Content = entry["value"].ToString();
                comboboxItem.Tag = entry["value"].ToString();
                if (workLine.Tag.ToString() == comboboxItem.Content.ToString())
                {
                    index = position;
                }

                comboBlock.Items.Add(comboboxItem);

                position++;
            }
            comboBlock.SelectedIndex = index;
            comboBlock.SelectionChanged += ItemSelectionChanged;
            // Counted after the read, as for the material rows.
            var list = stackpanelZadani.Children.Cast<UIElement>().ToList();
            int counter = list.Count();
            comboBlock.Tag = counter;

            // Remove button
            Button removeButton = new Button();
            WPFConstructors.SetRemoveButton(removeButton, RemoveSubItem);
            // Align button to the right
            removeButton.HorizontalAlignment = HorizontalAlignment.Right;
            // The counter is set for symmetry with material rows, but RemoveSubItem finds its row
            // through Parent instead of using this number.
            removeButton.Tag = counter;

            workLine.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            workLine.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // Set the column indices for the combo box and the button
            Grid.SetColumn(comboBlock, 0);
            Grid.SetColumn(removeButton, 1);

            workLine.Children.Add(comboBlock);
            workLine.Children.Add(removeButton);

            stackpanelZadani.Children.Add(workLine);
        }

        /// <summary>
        /// Removes the button's own row Grid from its StackPanel. It works by reference, so no
        /// rebuild or renumbering of the other rows is needed.
        /// </summary>
        private void RemoveSubItem(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            Grid grid = new Grid();

            if (btn.Parent is Grid parent)
            {
                grid = parent;
            }
            else
            {
                return;
            }

            if (grid.Parent is StackPanel stackPanel)
            {
                stackPanel.Children.Remove(grid);
            }
        }

        /// <summary>
        /// Copies the chosen item's Tag, which is its display text, into the row Grid's Tag, so
        /// that the row records the current choice. Save is enabled even if the selection became
        /// empty.
        /// </summary>
        private void ItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if(comboBox.SelectedItem != null)
            {
                var tag = ((ComboBoxItem)comboBox.SelectedItem).Tag;
                var grid = FindParentGrid(comboBox);
                if (grid != null)
                {
                    grid.Tag = tag;
                }
            }

            btnSave.IsEnabled = true;
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Cancels without building zadani, so nothing in the form is passed on.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            OverviewCanceled?.Invoke(this, EventArgs.Empty);
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// Validation must come first; NewDictionaries only runs on valid input, and the WorkItem
        /// event only ever receives a fully filled zadani.
        /// </summary>
        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            bool inputStatus = CheckInput();
            if (!inputStatus) return;

            NewDictionaries();

            WorkItem?.Invoke(this, zadani);
            mainWindow.ClearFormLoader();
        }

        /// <summary>
        /// New material rows start at "Plast"; Save is enabled only after the row exists.
        /// </summary>
        private async void AddMaterialItemButton_Clicked(object sender, EventArgs e)
        {
            await AddNewMaterialItem("Plast");
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// New work-step rows start at "Laminace".
        /// </summary>
        private async void AddWorkItemButton_Clicked(object sender, EventArgs e)
        {
            await AddNewSubItem("Laminace");
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Escape acts like the close button: it raises OverviewCanceled and clears the form
        /// loader.
        /// </summary>
        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OverviewCanceled?.Invoke(this, EventArgs.Empty);
                mainWindow.ClearFormLoader();
            }
        }

    }
}
