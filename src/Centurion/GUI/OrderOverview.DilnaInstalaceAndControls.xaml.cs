/*
 * Builds, deletes and saves the Dilna and Instalace item lists of an order and handles the view's
 * smaller UI events. Incoming dynamic items have their JSON arrays flattened into comma-joined
 * display text, while the raw arrays are kept on the model for saving. A delete removes the grid's
 * selected row, writes the whole remaining collection as one JSON value into the order's row, and
 * then calls the matching Load method to refresh the grid. The other handlers enable the save
 * button, set combobox-opened flags, load a tab's data when it is selected, remember grid
 * selections, and turn Enter into a newline in text boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.App;
using System.Net.Mail;
using Xceed.Wpf.Toolkit;
using System.Windows.Input;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Only rows whose DateTime differs from the empty string get the brush from
        /// FetchGreenLineBrush. Every other row stays black.
        /// </summary>
        private async Task CreateDilnaItem(dynamic item)
        {
            Brush dateTimeColor = Brushes.Black;
            if (item.DateTime != "")
            {
                dateTimeColor = await FetchGreenLineBrush();
            }
            string materialLine = "";
            // Each element is prefixed with ", " and the leading separator is cut off afterwards.
            // For example, ["a","b"] becomes ", a, b" and then "a, b".
            object[] materialInDynamics = JsonModule.DeserializeIntoDynamicArray(item.Material.ToString());
            foreach (var material in materialInDynamics)
            {
                materialLine += ", " + material;
            }
            // The Any check matters because Substring(2) on the empty string left by an empty
            // array would throw ArgumentOutOfRangeException.
            if (materialInDynamics.Any())
                materialLine = materialLine.Substring(2);
            // MaterialRaw keeps the deserialized array so that UploadDilnaItems can write the
            // original elements back instead of the joined display string.
            DilnaItems.Add(new DilnaItemModel { Produkt = item.Produkt, Material = materialLine, MaterialRaw = materialInDynamics, DateTime = item.DateTime, RowForegroundColor = dateTimeColor });
        }

        /// <summary>
        /// The upload and the notification run even when nothing is selected. In that case the
        /// unchanged collection is rewritten to the database.
        /// </summary>
        private async Task DeleteDilnaItem()
        {
            var selectedItem = dataGridDilnaItems.SelectedItem as DilnaItemModel;
            if (selectedItem != null)
            {
                DilnaItems.Remove(selectedItem);
            }

            await UploadDilnaItems();

            // Dispatcher.Invoke runs the notification on the UI thread that owns the control.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Zadání bylo smazáno.");
            });
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped. If quotes were escaped first, the
        /// backslash added before each quote would be doubled too, turning it's into it\\' and
        /// leaving the quote unescaped. In the chosen order, a\b becomes a\\b and it's becomes
        /// it\'s. A null input returns null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        private async Task UploadDilnaItems()
        {
            // Populate dictionary
            Dictionary<string, object> dilnaItems = new Dictionary<string, object>();
            // Items are keyed "1", "2", … in collection order, so the stored JSON is an object
            // rather than an array. For example, two items give {"1":{...},"2":{...}}.
            int itemNumber = 0;
            foreach (var dilnaItem in DilnaItems)
            {
                itemNumber++;
                Dictionary<string, object> oneDilnaItem = new Dictionary<string, object>();
                oneDilnaItem.Add("Produkt", dilnaItem.Produkt);
                oneDilnaItem.Add("Material", dilnaItem.MaterialRaw);
                oneDilnaItem.Add("DateTime", dilnaItem.DateTime);
                dilnaItems.Add($"{itemNumber}", oneDilnaItem);
            }

            // Serialize json
            string serialized = JsonModule.SerializeDynamic(dilnaItems);

            // Update database
            string query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `vyroba_dilna_items` = '{EscapeSqlLiteral(serialized)}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = '{EscapeSqlLiteral(OrderId)}';";
            // The UPDATE replaces the whole vyroba_dilna_items value of the row whose id equals
            // OrderId. After it runs, the stored list mirrors the in-memory collection, including
            // any removals.
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

            // Refresh the grid
            await LoadDilnaItemsData();
        }

        /// <summary>
        /// Both the created and edited handlers are removed because either one may be attached to
        /// the same DilnaItem event. Removing a handler that was never attached does nothing.
        /// </summary>
        private void DilnaOverview_OverviewCancelled(object sender, EventArgs e)
        {
            if (sender is DilnaOverview dilnaOverview)
            {
                dilnaOverview.DilnaItem -= DilnaOverview_DilnaItemCreated;
                dilnaOverview.DilnaItem -= DilnaOverview_DilnaItemEdited;
                dilnaOverview.OverviewCanceled -= DilnaOverview_OverviewCancelled;
            }
        }

        /// <summary>
        /// Unlike CreateDilnaItem, each element is cast to string before joining, and the body
        /// contains no await, so the task completes synchronously. Every row is given a black
        /// foreground.
        /// </summary>
        private async Task CreateInstalaceItem(dynamic item)
        {
            string materialLine = "";
            object[] materialInDynamics = JsonModule.DeserializeIntoDynamicArray(item.Material.ToString());
            foreach (var material in materialInDynamics)
            {
                materialLine += ", " + $"{(string)material}";
            }
            if (materialInDynamics.Any())
                materialLine = materialLine.Substring(2);

            string employeesLine = "";
            // Employees are flattened the same way as materials. ["x"] gives "x", and an empty
            // array gives "".
            object[] employeesInDynamics = JsonModule.DeserializeIntoDynamicArray(item.Employees.ToString());
            foreach (var employee in employeesInDynamics)
            {
                employeesLine += ", " + $"{(string)employee}";
            }
            if (employeesInDynamics.Any())
                employeesLine = employeesLine.Substring(2);


            // MaterialRaw and EmployeesRaw keep the arrays for UploadInstalaceItems. Material and
            // Employees hold only the display text.
            InstalaceItems.Add(new InstalaceItemModel { Produkt = item.Produkt, Address = item.Address, Material = materialLine, PlannedDateTime = item.PlannedDateTime, ExpectedTime = item.ExpectedTime, Employees = employeesLine, RealTime = item.RealTime, Doprava = item.Doprava, MaterialRaw = materialInDynamics, EmployeesRaw = employeesInDynamics, RowForegroundColor = Brushes.Black });
        }

        /// <summary>
        /// This mirrors DeleteDilnaItem. It uploads and notifies even when no row is selected.
        /// </summary>
        private async Task DeleteInstalaceItem()
        {
            var selectedItem = dataGridInstalaceItems.SelectedItem as InstalaceItemModel;
            if (selectedItem != null)
            {
                InstalaceItems.Remove(selectedItem);
            }

            await UploadInstalaceItems();

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Zadání bylo smazáno.");
            });
        }

        private async Task UploadInstalaceItems()
        {
            // Populate dictionary
            Dictionary<string, object> instalaceItems = new Dictionary<string, object>();
            // Keys are numbered from "1" in grid order, as in UploadDilnaItems.
            int itemNumber = 0;
            foreach (var instalaceItem in InstalaceItems)
            {
                itemNumber++;
                Dictionary<string, object> oneInstalaceItem = new Dictionary<string, object>();
                oneInstalaceItem.Add("Produkt", instalaceItem.Produkt);
                oneInstalaceItem.Add("Address", instalaceItem.Address);
                oneInstalaceItem.Add("Material", instalaceItem.MaterialRaw);
                oneInstalaceItem.Add("PlannedDateTime", instalaceItem.PlannedDateTime);
                oneInstalaceItem.Add("ExpectedTime", instalaceItem.ExpectedTime);
                oneInstalaceItem.Add("Employees", instalaceItem.EmployeesRaw);
                oneInstalaceItem.Add("RealTime", instalaceItem.RealTime);
                oneInstalaceItem.Add("Doprava", instalaceItem.Doprava);
                instalaceItems.Add($"{itemNumber}", oneInstalaceItem);
            }

            // Serialize json
            string serialized = JsonModule.SerializeDynamic(instalaceItems);

            // Update database
            string query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `vyroba_instalace_items` = '{EscapeSqlLiteral(serialized)}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = '{EscapeSqlLiteral(OrderId)}';";
            // This overwrites vyroba_instalace_items for the order's row with the serialized
            // collection.
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

            // Refresh the grid
            await LoadInstalaceItemsData();
        }

        /// <summary>
        /// Detaches both possible InstalaceItem handlers and this cancel handler from the overview
        /// that raised the event.
        /// </summary>
        private void InstalaceOverview_OverviewCancelled(object sender, EventArgs e)
        {
            if (sender is InstalaceOverview instalaceOverview)
            {
                instalaceOverview.InstalaceItem -= InstalaceOverview_InstalaceItemCreated;
                instalaceOverview.InstalaceItem -= InstalaceOverview_InstalaceItemEdited;
                instalaceOverview.OverviewCanceled -= InstalaceOverview_OverviewCancelled;
            }
        }

        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            // Any text edit enables saving.
            btnSave.IsEnabled = true;
        }

        private void ChatboxChanged(object sender, TextChangedEventArgs e)
        {
            // Clears the red border that SendButton_Clicked sets when the message is empty.
            textboxChatbox.BorderBrush = AppDefaults.grayBorder;
        }

        private void ComboboxOpened(object sender, EventArgs e)
        {
            // The sender must be a ComboBox, since the as-cast result is dereferenced directly.
            // Names not listed in the switch set no flag.
            string selectedComboboxName = (sender as ComboBox).Name;
            switch (selectedComboboxName)
            {
                case "comboboxCustomer":
                    customerComboBoxOpened = true;
                    break;
                case "comboboxPriority":
                    priorityComboBoxOpened = true;
                    break;
                case "comboboxStatus":
                    statusesComboBoxOpened = true;
                    break;
            }
        }

        /// <summary>
        /// This is an async void event handler that awaits the change handler chosen by the
        /// combobox name. Unknown names do nothing.
        /// </summary>
        private async void ComboboxChanged(object sender, SelectionChangedEventArgs e)
        {
            string selectedComboboxName = (sender as ComboBox).Name;
            switch (selectedComboboxName)
            {
                case "comboboxCustomer":
                    await HandleCustomerChange();
                    break;
                case "comboboxPriority":
                    await HandlePriorityChange();
                    break;
                case "comboboxStatus":
                    await HandleStatusChange();
                    break;
            }
        }

        /// <summary>
        /// A deadline change enables saving, in the same way as a text edit.
        /// </summary>
        private void DeadlineChanged(object sender, SelectionChangedEventArgs e)
        {
            btnSave.IsEnabled = true;
        }

        private async void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, such as
            // comboboxes and data grids. Comparing OriginalSource with sender keeps those events
            // from reloading tab data.
            if (sender is TabControl tabControl && e.OriginalSource == sender)
            {
                // The tab is chosen by its header text. A header not matched below loads nothing.
                string selectedTabItemName = (tabControl.SelectedItem as TabItem).Header.ToString();
                switch (selectedTabItemName)
                {
                    case "Evidence":
                        await LoadEvidenceData();
                        break;
                    case "Nabídka":
                        await LoadNabidkaData();
                        break;
                    case "Objednávka":
                        await LoadObjednavkaData();
                        break;
                    case "Výroba":
                        await LoadVyrobaData();
                        break;
                    case "Soubory":
                        await LoadSouboryData();
                        break;
                }
            }
        }

        /// <summary>
        /// lastSelectedWorkItem is left unchanged when the selection clears, so it holds the most
        /// recent non-null selection. Only the delete button state follows the current selection.
        /// </summary>
        private void WorkItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGridWorkItems.SelectedItem != null)
            {
                buttonWorkItemDelete.IsEnabled = true;
                lastSelectedWorkItem = dataGridWorkItems.SelectedItem as WorkItemModel;
            }
            else
            {
                buttonWorkItemDelete.IsEnabled = false;
            }
        }

        private void GrafikaItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGridGrafikaItems.SelectedItem != null)
            {
                buttonGrafikaItemDelete.IsEnabled = true;
                lastSelectedGrafikaItem = dataGridGrafikaItems.SelectedItem as GrafikaItemModel;
            }
            else
            {
                buttonGrafikaItemDelete.IsEnabled = false;
            }
        }

        private void PrintItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGridPrintItems.SelectedItem != null)
            {
                buttonPrintItemDelete.IsEnabled = true;
                lastSelectedPrintItem = dataGridPrintItems.SelectedItem as PrintItemModel;
            }
            else
            {
                buttonPrintItemDelete.IsEnabled = false;
            }
        }

        /// <summary>
        /// This follows the same pattern for Dilna rows and keeps lastSelectedDilnaItem after the
        /// selection is cleared.
        /// </summary>
        private void DilnaItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGridDilnaItems.SelectedItem != null)
            {
                buttonDilnaItemDelete.IsEnabled = true;
                lastSelectedDilnaItem = dataGridDilnaItems.SelectedItem as DilnaItemModel;
            }
            else
            {
                buttonDilnaItemDelete.IsEnabled = false;
            }
        }
        /// <summary>
        /// This follows the same pattern for Instalace rows.
        /// </summary>
        private void InstalaceItems_SelectionChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataGridInstalaceItems.SelectedItem != null)
            {
                buttonInstalaceItemDelete.IsEnabled = true;
                lastSelectedInstalaceItem = dataGridInstalaceItems.SelectedItem as InstalaceItemModel;
            }
            else
            {
                buttonInstalaceItemDelete.IsEnabled = false;
            }
        }
        private void BackButton_Clicked(object sender, EventArgs e)
        {
            mainWindow.HandleWorkspace("OrdersListing", "Zakázky");
        }
        private void RefreshButton_Clicked(object sender, EventArgs e)
        {
            // Asks the main window to load the overview for the same OrderId again, rather than
            // refreshing the individual grids.
            mainWindow.LoadOrderOverview(OrderId);
        }

        private async void SendButton_Clicked(object sender, EventArgs e)
        {
            // Only null or empty text is rejected, so a message made only of whitespace is still
            // sent.
            if (String.IsNullOrEmpty(textboxChatbox.Text))
            {
                textboxChatbox.BorderBrush = AppDefaults.redBorder;
                return;
            }
            await SendChatMessage(textboxChatbox.Text);
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter is intercepted in preview so the text box inserts a line break instead of
            // acting on the key.
            if (e.Key == Key.Return)
            {
                if (sender is TextBox textBox)
                {
                    // The newline goes in at the caret, and any selected text is kept. For
                    // example, "ab" with the caret at 1 becomes "a", Environment.NewLine, "b", and
                    // with "\r\n" the caret moves to 3.
                    int caretIndex = textBox.CaretIndex;
                    string textBeforeCaret = textBox.Text.Substring(0, caretIndex);
                    string textAfterCaret = textBox.Text.Substring(caretIndex);
                    textBox.Text = textBeforeCaret + Environment.NewLine + textAfterCaret;
                    textBox.CaretIndex = caretIndex + Environment.NewLine.Length;
                    // Marking the event handled stops the Return key from being processed further.
                    e.Handled = true;
                }

            }
        }
    }
}
