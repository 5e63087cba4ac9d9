/*
 * Handles the actions on the order screen's tabs: adding and removing employees, refreshing
 * history and chat, listing files, recording equipment evidence and notes, and handling the quote,
 * purchase-order and work-item editors. An employee change keeps two JSON columns in step: the
 * order row's employees map, keyed by user id, and the user row's orders map, keyed by order id.
 * It reads both rows, edits both maps and writes each one back with its own UPDATE. Popup editors
 * get their event handlers attached when opened, and the completion and cancel handlers here
 * detach them from the sender. Work items are held in WorkItems, and every change rewrites the
 * whole vyroba_work_items column from that collection.
 */
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using Centurion_v1._0.Centurion.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;


namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interaction logic for OrderOverview.xaml
    /// </summary>
    public partial class OrderOverview : UserControl
    {
        async void RemoveEmployee(object sender, EventArgs e)
        {
            var button = sender as Button;
            // The button's Tag is a 1-based position in dockUsers, so Tag "2" picks childs[1].
            // That row's Grid Tag holds the username, which is lowercased before the lookup.
            int workerIndex = int.Parse(button.Tag.ToString());
            var childs = dockUsers.Children.Cast<object>().ToList();
            var userLine = childs[workerIndex - 1] as Grid;
            string username = userLine.Tag.ToString().ToLower();

            // The user row supplies its id (the key in the order's employees map), its orders
            // column and the fullname used for history and the notification.
            var userData = await MySQLConnector.ReadRowFromTable(
                                        MySQLDefaults.appIdentitiesDatabaseName,
                                        MySQLDefaults.mysqlUsersTableName,
                                        "username",
                                        username
                                        );

            var orderData = await MySQLConnector.ReadRowFromTable(
                                        MySQLDefaults.ordersDatabaseName,
                                        MySQLDefaults.mysqlActiveOrdersTableName, 
                                        "id", 
                                        OrderId
                                        );
            var employeesJson = JsonModule.DeserializeIntoDictionary(orderData["employees"]);
            // Removing by the user's id drops this user's entry from the order's map. The entry
            // was added under the same key in UsersSelection_ItemSelected.
            employeesJson.Remove(userData["id"]);

            string employeesJsonString = JsonModule.SerializeDictionary(employeesJson);
            // The whole map is serialized and written back. Values go through EscapeSqlValue
            // because they sit inside quoted SQL literals.
            string query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `employees` = '{EscapeSqlValue(employeesJsonString)}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = '{EscapeSqlValue(OrderId)}';";
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

            // This mirrors the step above on the user's side, where the key is the order id.
            var userOrdersJson = JsonModule.DeserializeIntoDictionary(userData["orders"]);
            userOrdersJson.Remove(OrderId);

            string userOrdersJsonString = JsonModule.SerializeDictionary(userOrdersJson);
            string userQuery = $"UPDATE `{MySQLDefaults.mysqlUsersTableName}` SET `orders` = '{EscapeSqlValue(userOrdersJsonString)}' WHERE `{MySQLDefaults.mysqlUsersTableName}`.`id` = '{EscapeSqlValue(userData["id"])}';";
            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, userQuery);
            // AddHistoryRecord also reloads the history panel, so the new entry shows at once.
            await AddHistoryRecord($"{userData["fullname"]} odebrán ze zakázky.");

            // The notification is raised through the control's Dispatcher, because the code runs
            // after several awaits.
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", $"{userData["fullname"]} odebrán ze zakázky.");
            });

            // The user list is rebuilt from the locally edited map rather than by reading the
            // order row again.
            await LoadUsersData(employeesJson);
        }

        private async void UsersSelection_ItemSelected(object sender, string selectedItem)
        {
            // selectedItem is the username picked in UsersSelection. Both rows are read before
            // anything is written, and AddEmployee receives the user row before either update
            // runs.
            var userData = await MySQLConnector.ReadRowFromTable(
                                            MySQLDefaults.appIdentitiesDatabaseName,
                                            MySQLDefaults.mysqlUsersTableName,
                                            "username", 
                                            selectedItem
                                            );
            var orderData = await MySQLConnector.ReadRowFromTable(
                                            MySQLDefaults.ordersDatabaseName,
                                            MySQLDefaults.mysqlActiveOrdersTableName, 
                                            "id", 
                                            OrderId
                                            );

            await AddEmployee(userData);

            var employeesJson = JsonModule.DeserializeIntoDictionary(orderData["employees"]);
            // Both maps store the assignment date as the value, using the same keys that
            // RemoveEmployee removes.
            employeesJson.Add(userData["id"], Tools.TodaysDate());
            string employeesJsonString = JsonModule.SerializeDictionary(employeesJson);
            string query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `employees` = '{EscapeSqlValue(employeesJsonString)}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = '{EscapeSqlValue(OrderId)}';";
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

            var userOrdersJson = JsonModule.DeserializeIntoDictionary(userData["orders"]);
            userOrdersJson.Add(OrderId, Tools.TodaysDate());
            string userOrdersJsonString = JsonModule.SerializeDictionary(userOrdersJson);
            string userQuery = $"UPDATE `{MySQLDefaults.mysqlUsersTableName}` SET `orders` = '{EscapeSqlValue(userOrdersJsonString)}' WHERE `{MySQLDefaults.mysqlUsersTableName}`.`id` = '{EscapeSqlValue(userData["id"])}'; ";
            await MySQLConnector.CustomQuery(MySQLDefaults.appIdentitiesDatabaseName, userQuery);

            await AddHistoryRecord($"{userData["fullname"]} přiřazen k zakázce.");

            // Detaching both handlers keeps a later event from this selection control from running
            // the assignment again. ClearFormLoader then closes the form that HandleAddUser
            // opened.
            var item = sender as UsersSelection;
            if (item != null)
            {
                item.ItemSelected -= UsersSelection_ItemSelected;
                item.SelectionCanceled -= UsersSelection_SelectionCanceled;

                mainWindow.ClearFormLoader();
            }

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"{userData["fullname"]} přiřazen k zakázce {OrderId}");
            });
        }

        private void UsersSelection_SelectionCanceled(object sender, EventArgs e)
        {
            // Cancelling does the same cleanup as a completed selection but writes nothing.
            var item = sender as UsersSelection;
            if (item != null)
            {
                item.ItemSelected -= UsersSelection_ItemSelected;
                item.SelectionCanceled -= UsersSelection_SelectionCanceled;

                mainWindow.ClearFormLoader();
            }
        }

        private void HandleAddUser(object sender, EventArgs e)
        {
            // The users already listed in dockUsers are passed as ExceptionsList to the selection
            // control.
            var childs = dockUsers.Children.Cast<object>().ToList();

            var element = new UsersSelection() { ExceptionsList = childs };

            element.ItemSelected += UsersSelection_ItemSelected;
            element.SelectionCanceled += UsersSelection_SelectionCanceled;
            // The selection is shown in mainWindow's form loader. The handlers attached just above
            // are removed again by UsersSelection_ItemSelected or
            // UsersSelection_SelectionCanceled.
            mainWindow.frameFormLoader.Content = element;
        }

        private void HandleUserLoad(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // The button's Tag is passed unchanged to LoadUserOverview.
            mainWindow.LoadUserOverview(button.Tag.ToString());
        }

        private async Task LoadHistory()
        {
            // The panel is cleared before loading so a reload does not duplicate entries.
            stackpanelHistory.Children.Clear();
            await OrderItemHandler.LoadHistoryItemsIntoStackpanel(stackpanelHistory, OrderId);
        }

        private async Task AddHistoryRecord(string action)
        {
            // The record is stored under this control's username, and the history is then reloaded
            // so the new action appears.
            await OrderItemHandler.CreateHistoryRecord(OrderId, username, action);
            await LoadHistory();
        }

        private async Task LoadChatData()
        {
            stackpanelChat.Children.Clear();
            await OrderItemHandler.LoadChatItemsIntoStackpanel(stackpanelChat, OrderId);
        }

        private async Task SendChatMessage(string message)
        {
            // The textbox is cleared only after the message has been stored and the chat reloaded,
            // so a failed send leaves the text in place.
            await OrderItemHandler.CreateChatRecord(OrderId, username, message);
            await LoadChatData();
            textboxChatbox.Text = default;
        }

        private async Task LoadSouboryData()
        {
            stackpanelFiles.Children.Clear();

            // The files tab lists the evidence subfolder of a path built from OrderId.
            // LoadEvidencePodklady reads the same folder.
            string path = $"//docker/production/orders/{OrderId}";
            await FileItemHandler.LoadFilesIntoStackpanel(stackpanelFiles, $"{path}/evidence/");
        }

        ///////////////////////////////////////////////////////// evidence //
        private async Task LoadEvidenceZarizeni()
        {
            // Builds one checkbox row for each machine type in the full table, with every box
            // unchecked. Each row's StackPanel Tag holds the machine name, and these rows are what
            // UpdateEvidenceZarizeni sends.
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Visible;

            var machinesDictionary = await MySQLConnector.ReadFullTable(
                                                            MySQLDefaults.appWorkflowDatabaseName,
                                                            MySQLDefaults.mysqlWorkMachinesTypesTableName
                                                            );

            foreach (var machine in machinesDictionary)
            {
                var data = machine.Value;
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                sp.Tag = data["name"].ToString();

                CheckBox cb = new CheckBox();
                cb.Margin = new Thickness(5);
                // Every click uploads the state of the whole list, not just the box that changed.
                cb.Click += UpdateEvidenceZarizeni;
                sp.Children.Add(cb);

                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(5);
                tb.Text = data["name"];
                sp.Children.Add(tb);

                stackPanelEvidenceStroje.Children.Add(sp);
            }
        }

        private async Task LoadEvidenceZarizeni(string machinesJson)
        {
            // Rebuilds the list from saved JSON that maps a machine name to its state. Only
            // machines present in that JSON appear, and only the exact string "true" checks a box.
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Visible;

            var data = JsonModule.DeserializeIntoDictionary(machinesJson);

            foreach (var machine in data)
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                // The Tag and the text both use the saved key, matching the layout built by the
                // parameterless overload.
                sp.Tag = machine.Key.ToString();

                CheckBox cb = new CheckBox();
                cb.Margin = new Thickness(5);
                cb.Click += UpdateEvidenceZarizeni;
                if (machine.Value == "true")
                {
                    cb.IsChecked = true;
                }
                sp.Children.Add(cb);

                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(5);
                tb.Text = machine.Key.ToString();
                sp.Children.Add(tb);

                stackPanelEvidenceStroje.Children.Add(sp);
            }
        }

        private async Task LoadEvidencePodklady()
        {
            stackPanelEvidencePodklady.Children.Clear();

            string path = $"//docker/production/orders/{OrderId}";
            await FileItemHandler.LoadFilesIntoStackpanel(stackPanelEvidencePodklady, $"{path}/evidence/");
        }

        private void UnloadEvidenceZarizeni()
        {
            stackPanelEvidenceStroje.Children.Clear();
            panelEvidenceZarizeni.Visibility = Visibility.Collapsed;
        }

        private async void UpdateEvidenceZarizeni(object sender, EventArgs e)
        {
            // All rows are passed, so the handler derives the saved state from the current UI.
            var childs = stackPanelEvidenceStroje.Children.Cast<UIElement>().ToList();

            await EvidenceItemHandler.UploadEvidenceZarizeni(OrderId, childs);
        }

        private async void UpdateEvidenceNotes(object sender, EventArgs e)
        {
            // The whole text of the notes box is sent on each call.
            var notes = textboxEvidenceNotes.Text;

            await EvidenceItemHandler.UploadEvidenceNotes(OrderId, notes);
        }

        /////////////////////////////////////////////////////// nabidka data //
        private async void NabidkaOverview_NabidkaItemEdited(object sender, NabidkaItemModel nabidkaItem)
        {
            // The change is persisted before the editor's handlers are detached and before the
            // notification is shown.
            await NabidkaItemHandler.UpdateNabidkaItem(nabidkaItem);

            var item = sender as NabidkaOverview;
            if (item != null)
            {
                item.NabidkaItem -= NabidkaOverview_NabidkaItemEdited;
                item.OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Nabídka {nabidkaItem.Id.ToString()} upravena.");
            });

            // Reloads the quote list so it reflects the saved item.
            await LoadNabidkaData();
        }

        private async void NabidkaOverview_OverviewCancelled(object sender, EventArgs e)
        {
            var item = sender as NabidkaOverview;
            if (item != null)
            {
                // Both the created and the edited handler are removed because either one may be
                // attached. Removing a delegate that is not attached leaves a C# event unchanged.
                item.NabidkaItem -= NabidkaOverview_NabidkaItemCreated;
                item.NabidkaItem -= NabidkaOverview_NabidkaItemEdited;
                item.OverviewCancelled -= NabidkaOverview_OverviewCancelled;
            }

            await LoadNabidkaData();
        }

        /////////////////////////////////////////////////////// objednavka data //
        private async void ObjednavkaOverview_ObjednavkaItemEdited(object sender, ObjednavkaItemModel objednavkaItem)
        {
            // Follows the same order as the quote editor: save, detach, notify, then reload.
            await ObjednavkaItemHandler.UpdateObjednavkaItem(objednavkaItem);

            var item = sender as ObjednavkaOverview;
            if (item != null)
            {
                item.ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemEdited;
                item.OverviewCancelled -= ObjednavkaOverview_OverviewCancelled;
            }

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Objednávka {objednavkaItem.Id.ToString()} upravena.");
            });
            await LoadObjednavkaData();
        }

        private async void ObjednavkaOverview_OverviewCancelled(object sender, EventArgs e)
        {
            var item = sender as ObjednavkaOverview;
            if (item != null)
            {
                // As in the quote cancel handler, both possible completion handlers are removed.
                item.ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemCreated;
                item.ObjednavkaItem -= ObjednavkaOverview_ObjednavkaItemEdited;
                item.OverviewCancelled -= ObjednavkaOverview_OverviewCancelled;
            }

            await LoadObjednavkaData();
        }

        ////////////////////////////////////////////////////////// work data //
        private void CreateWorkItem(WorkItemModel workItem)
        {
            // Converts a work item's raw JSON into a display model and appends it to WorkItems. It
            // does not persist anything, so callers follow it with UploadWorkItems.
            var panelZpracovani = new ObservableCollection<TextBlock>();
            var progressBar = new ObservableCollection<ProgressBar>();

            int uspesneZpracovaniKpi = 0;
            int celkovaZpracovaniKpi = 0;

            // Materials are joined by prefixing each with ", " and then stripping the first two
            // characters: ["a","b"] gives ", a, b" and then "a, b". An empty array leaves "" and
            // skips Substring, which would throw on a string that short.
            string materialString = "";
            var materialArray = JsonModule.DeserializeIntoDynamicArray(workItem.MaterialRaw);
            foreach (var item in materialArray)
            {
                materialString += $", {item}";
            }
            if (materialArray.Any())
            {
                materialString = materialString.Substring(2);
            }

            var zpracovaniData = JsonModule.DeserializeIntoDictionary(workItem.ZpracovaniRaw);
            // Each key is a processing step. Only the value "true" counts as done (green, Tag
            // "true"); any other value is shown orange-red.
            foreach (var zpracovaniItem in zpracovaniData)
            {
                var panel = new TextBlock();
                celkovaZpracovaniKpi += 1;
                panel.Text = zpracovaniItem.Key;
                panel.Margin = new Thickness(5, 0, 5, 0);

                if (zpracovaniItem.Value == "true")
                {
                    panel.Foreground = Brushes.ForestGreen;
                    panel.Tag = "true";
                    uspesneZpracovaniKpi += 1;
                }
                else
                {
                    panel.Foreground = Brushes.OrangeRed;
                    panel.Tag = "false";
                }
                panelZpracovani.Add(panel);
            }

            // Gives the percentage of steps done. With 3 steps and 2 done, kpiAmount is 33.33 and
            // 2 × 33.33 rounds to 67. With no steps the guard gives 0 and avoids dividing by zero.
            double kpiAmount = celkovaZpracovaniKpi > 0 ? 100.0 / celkovaZpracovaniKpi : 0;
            int progressBarValue = (int)Math.Round(uspesneZpracovaniKpi * kpiAmount);

            // The progress bar is wrapped in a one-element collection because the model's
            // ProgressBar property takes a collection.
            var progressBarPanel = new ProgressBar();
            progressBarPanel.Value = progressBarValue;
            progressBarPanel.Height = 30;
            progressBarPanel.Background = Brushes.White;
            progressBarPanel.BorderThickness = new Thickness(0);
            progressBar.Add(progressBarPanel);

            // The new model keeps both the display values and the raw forms. UploadWorkItems
            // serializes ZpracovaniDictionary and MaterialArray, not the display text.
            WorkItems.Add(new WorkItemModel
            {
                Produkt = workItem.Produkt,
                Popis = workItem.Popis,
                Rozmer = workItem.Rozmer,
                Mnozstvi = workItem.Mnozstvi,

                Material = materialString,
                MaterialRaw = workItem.MaterialRaw,
                MaterialArray = materialArray,

                Zpracovani = panelZpracovani,
                ZpracovaniRaw = workItem.ZpracovaniRaw,
                ZpracovaniDictionary = zpracovaniData,

                ProgressBar = progressBar
            });
        }

        async Task DeleteWorkItem()
        {
            // Removes the selected grid row if there is one, and uploads in either case.
            var item = dataGridWorkItems.SelectedItem as WorkItemModel;
            if (item != null)
            {
                WorkItems.Remove(item);
            }
            await UploadWorkItems();

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", $"Zadání bylo smazáno.");
            });
        }

        async Task UploadWorkItems()
        {
            // Rebuilds a JSON object keyed "1", "2", … in WorkItems order, so the keys are
            // renumbered after a delete. The whole column is replaced, and LoadWorkItemsData then
            // reloads it.
            var json = new Dictionary<string, object>();
            int i = 0;
            foreach (var item in WorkItems)
            {
                i += 1;
                var workData = new Dictionary<string, object>
                {
                    { "Zpracovani", item.ZpracovaniDictionary },
                    { "Produkt", item.Produkt },
                    { "Popis", item.Popis },
                    { "Rozmer", item.Rozmer },
                    { "Mnozstvi", item.Mnozstvi },
                    { "Material", item.MaterialArray }
                };
                json.Add(i.ToString(), workData);
            }
            string workItemsJson = JsonModule.SerializeDynamic(json);
            string query = $"UPDATE `{MySQLDefaults.mysqlActiveOrdersTableName}` SET `vyroba_work_items` = '{EscapeSqlValue(workItemsJson)}' WHERE `{MySQLDefaults.mysqlActiveOrdersTableName}`.`id` = '{EscapeSqlValue(OrderId)}';";
            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);
            await LoadWorkItemsData();
        }

        async private void WorkOverview_WorkItemCreated(object sender, object workItem)
        {
            // workItem arrives as object and is cast to dynamic, so the call binds to
            // CreateWorkItem(WorkItemModel) at run time.
            CreateWorkItem((dynamic)workItem);

            var item = sender as WorkOverview;
            if (item != null)
            {
                item.WorkItem -= WorkOverview_WorkItemCreated;
                item.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }

            // CreateWorkItem only changed memory, and this upload persists it.
            await UploadWorkItems();
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", $"Nové zadání přidáno k zakázce {OrderId}");
            });
        }

        private async void WorkOverview_WorkItemEdited(object sender, WorkItemModel workItem)
        {
            // An edit removes lastSelectedWorkItem and appends the new version. The edited item
            // therefore moves to the end and gets the last key on upload.
            WorkItems.Remove(lastSelectedWorkItem);
            CreateWorkItem(workItem);

            var item = sender as WorkOverview;
            if (item != null)
            {
                item.WorkItem -= WorkOverview_WorkItemEdited;
                item.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }

            await UploadWorkItems();

            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", $"Zadání bylo upraveno");
            });
        }

        private void WorkOverview_OverviewCancelled(object sender, EventArgs e)
        {
            // Both possible completion handlers are detached, because the editor may have been
            // opened for either creating or editing.
            var item = sender as WorkOverview;
            if (item != null)
            {
                item.WorkItem -= WorkOverview_WorkItemCreated;
                item.WorkItem -= WorkOverview_WorkItemEdited;
                item.OverviewCanceled -= WorkOverview_OverviewCancelled;
            }

        }
    }
}
