/*
 * Keeps the order's list of print items in PrintItems: it turns dynamic records into grid rows,
 * removes the selected row, and writes the whole list back to the active orders table as JSON.
 * Each upload ends by calling LoadPrintItemsData, so the grid is rebuilt from what was just
 * stored. When a print dialog is cancelled, its handlers are detached.
 */
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        private async Task CreatePrintItem(dynamic item)
        {
            Brush foregroundColor = Brushes.Black;
            // Rows with any DateTime other than empty get the fetched green brush; the rest stay
            // black.
            if(item.DateTime != "")
            {
                foregroundColor = await FetchGreenLineBrush();
            }
            string material = "";
            dynamic[] materialRaw = JsonModule.DeserializeIntoDynamicArray(item.Material.ToString());
            foreach(dynamic rawMaterialLine in materialRaw)
            {
                material += ", " + rawMaterialLine;
            }
            // Example: materials ["A","B"] build ", A, B", which becomes "A, B". The guard matters
            // because Substring(2) on an empty string would throw.
            if (materialRaw.Any())
            {
                material = material.Substring(2); //Remove initial ", "
            }
            // MaterialRaw keeps the original array, so an upload writes back the materials and not
            // the joined display text.
            PrintItems.Add(new PrintItemModel()
            {
                Produkt = item.Produkt,
                Mnozstvi = item.Mnozstvi,
                Material = material,
                MaterialRaw = materialRaw,
                DateTime = item.DateTime,
                RowForegroundColor = foregroundColor
            });
        }

        private async Task DeletePrintItem()
        {
            PrintItemModel selectedItem = dataGridPrintItems.SelectedItem as PrintItemModel;
            if (selectedItem != null)
            {
                PrintItems.Remove(selectedItem);
            }
            // The upload and the notification run even when no row was selected.
            await UploadPrintItems();
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Zadání bylo smazáno.");
            });
        }

        private async Task UploadPrintItems()
        {
            Dictionary<string, dynamic> dataDictionary = new Dictionary<string, dynamic>();
            int index = 0;
            foreach (PrintItemModel printItem in PrintItems)
            {
                // Keys are 1-based positions ("1", "2", ...), so they are renumbered on every
                // upload after a removal.
                index += 1;
                var inputDict = new Dictionary<string, dynamic>();
                inputDict.Add("Produkt", printItem.Produkt);
                inputDict.Add("Mnozstvi", printItem.Mnozstvi);
                inputDict.Add("Material", printItem.MaterialRaw);
                inputDict.Add("DateTime", printItem.DateTime);
                dataDictionary.Add(index.ToString(), inputDict);
            }
            string jsonData = JsonModule.SerializeDynamic(dataDictionary);
            // The serialized list replaces the whole vyroba_print_items value of the row whose id
            // matches OrderId.
            string query = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `vyroba_print_items` = '" + EscapeSqlValue(jsonData) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + EscapeSqlValue(this.OrderId) + "';";
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);
            await LoadPrintItemsData();
        }

        private void PrintOverview_OverviewCancelled(object sender, EventArgs e)
        {
            PrintOverview printOverview = sender as PrintOverview;
            if (printOverview != null)
            {
                // Removing a handler that was never attached does nothing, so both handlers can be
                // detached without knowing which one was used.
                printOverview.PrintItem -= PrintOverview_PrintItemCreated;
                printOverview.PrintItem -= PrintOverview_PrintItemEdited;
                printOverview.OverviewCanceled -= PrintOverview_OverviewCancelled;
            }
        }
    }
}
