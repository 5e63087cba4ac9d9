/*
 * Keeps the order's grafika item list in step with MySQL. Items are built from dynamic data, the
 * grid's selected row can be removed, and the whole list is written back as JSON to the order's
 * row before the view is reloaded. Handlers for GrafikaOverview events drive this: creating
 * appends and uploads, and editing removes the selected row, appends the replacement and uploads
 * again. Each handler detaches all three handlers from the sending overview. The shared state is
 * GrafikaItems, the grid selection and OrderId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.App;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Centurion.GUI
{
    public partial class OrderOverview : UserControl
    {
        /// <summary>
        /// Reads its fields from the dynamic item at run time, so a missing member fails only when
        /// the call runs. Only an empty DateTime keeps the black row colour; any other value gets
        /// the brush from FetchGreenLineBrush.
        /// </summary>
        private async Task CreateGrafikaItem(dynamic item) 
        {
            Brush dataGridForegroundColor = Brushes.Black;

            //Deadline color test
            if (item.DateTime != "")
            { 
                dataGridForegroundColor = await FetchGreenLineBrush();
            }

            // Only changes the in-memory collection; nothing reaches the database until
            // UploadGrafikaItems runs.
            GrafikaItems.Add(new GrafikaItemModel {
                Produkt = item.Produkt,
                Version = item.Version,
                Korektura = item.Korektura,
                InternalCheck = item.InternalCheck,
                InternalCheckNote = item.InternalCheckNote,
                CustomerCheck = item.CustomerCheck,
                CustomerCheckNote = item.CustomerCheckNote,
                FinalOverview = item.FinalOverview,
                FinalData = item.FinalData,
                DateTime = item.DateTime,
                RowForegroundColor = dataGridForegroundColor,
            });
        }

        private async Task DeleteGrafikaItem()
        {
            // If nothing is selected, or the selection is not a GrafikaItemModel, nothing is
            // removed, but the upload and the notification still happen.
            GrafikaItemModel selectedItem = dataGridGrafikaItems.SelectedItem as GrafikaItemModel;

            if (selectedItem != null)
            {
                GrafikaItems.Remove(selectedItem);
            }

            await UploadGrafikaItems();

            //Notify
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Zadání bylo smazáno.");
            });
        }

        /// <summary>
        /// The column is overwritten as a whole, so the in-memory GrafikaItems list becomes the
        /// stored state. With two items the JSON is shaped like {"1": {...}, "2": {...}}, in
        /// collection order.
        /// </summary>
        private async Task UploadGrafikaItems()
        {
            //Create dictionary
            Dictionary<string, object> grafikaItemsGroup = new Dictionary<string, object>();
            // The counter is raised before use, so keys start at "1". Each key is unique, so Add
            // cannot collide.
            int i = 0;
            foreach (var element in GrafikaItems)
            {
                i++;

                Dictionary<string, object> grafikaItem = new Dictionary<string, object>();
                grafikaItem.Add("Produkt", element.Produkt);
                grafikaItem.Add("Version", element.Version);
                grafikaItem.Add("Korektura", element.Korektura);
                grafikaItem.Add("InternalCheck", element.InternalCheck);
                grafikaItem.Add("InternalCheckNote", element.InternalCheckNote);
                grafikaItem.Add("CustomerCheck", element.CustomerCheck);
                grafikaItem.Add("CustomerCheckNote", element.CustomerCheckNote);
                grafikaItem.Add("FinalOverview", element.FinalOverview);
                grafikaItem.Add("FinalData", element.FinalData);
                grafikaItem.Add("DateTime", element.DateTime);
                grafikaItemsGroup.Add(i.ToString(), grafikaItem);    
            }

            //Create string in JSON format
            string jsonData = JsonModule.SerializeDynamic(grafikaItemsGroup);

            //Create statement and upload to udpate matching row in MySQL
            var statement = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `vyroba_grafika_items` = '" + EscapeSqlValue(jsonData) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + EscapeSqlValue(OrderId) + "';";
            // Targets the row whose id equals OrderId. Both the JSON and the id pass through
            // EscapeSqlValue before they are placed inside the quoted literals.
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, statement);

            //Update UI
            await LoadGrafikaItemsData();
        }

        /// <summary>
        /// Doubles backslashes and single quotes, so a'b\c becomes a''b\\c inside the literal. A
        /// null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        private async void GrafikaOverview_GrafikaItemCreated(object sender, dynamic grafikaItem)
        {
            // When the stored username differs from the current one, the event is ignored and the
            // overview's handlers stay attached.
            if (mainWindow.UserData.Username == mainWindow.GetCurrentUsername())
            {
                //Create new grafika item
                await CreateGrafikaItem(grafikaItem);

                //Upload grafika items to MySQL
                await UploadGrafikaItems();

                //Close overview
                var grafikaOverview = sender as GrafikaOverview;
                if (grafikaOverview != null)
                {
                    // The same overview may have been wired for either creating or editing, so all
                    // three handlers are removed. Removing one that was never added has no effect.
                    grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                    grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemEdited;
                    grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
                }

                // Dispatcher.Invoke runs the notification on the UI thread after the awaited work.
                this.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Info", "Zadání bylo zapsáno.");
                });
            }
        }

        /// <summary>
        /// Relies on the grid selection still being the item under edit. The list is uploaded once
        /// after the removal and again after the replacement is appended. The replacement moves to
        /// the end of the list.
        /// </summary>
        private async void GrafikaOverview_GrafikaItemEdited(object sender, dynamic grafikaItem)
        {
            if (mainWindow.UserData.Username == mainWindow.GetCurrentUsername())
            {
                //Delete old grafika item
                await DeleteGrafikaItem();

                //Create new grafika item
                await CreateGrafikaItem(grafikaItem);

                //Upload grafika items to MySQL
                await UploadGrafikaItems();

                //Close overview
                var grafikaOverview = sender as GrafikaOverview;
                if (grafikaOverview != null)
                {
                    grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                    grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemEdited;
                    grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
                }

                this.Dispatcher.Invoke(() =>
                {
                    mainWindow.HandleNotification("Info", "Změny byly uloženy.");
                });
            }
        }

        /// <summary>
        /// Cancelling only detaches the handlers and leaves the items and the database as they are.
        /// </summary>
        private void GrafikaOverview_OverviewCancelled(object sender, EventArgs e)
        {
            //Close overview
            var grafikaOverview = sender as GrafikaOverview;
            if (grafikaOverview != null)
            {
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemCreated;
                grafikaOverview.GrafikaItem -= GrafikaOverview_GrafikaItemEdited;
                grafikaOverview.OverviewCanceled -= GrafikaOverview_OverviewCancelled;
            }
        }
    }
}
