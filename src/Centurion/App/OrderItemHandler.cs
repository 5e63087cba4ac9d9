/*
 * Loads order rows from the active-orders table into OrderItemModel objects and writes single
 * columns such as priority and status back by order id. Each order also keeps two JSON logs,
 * history and chat, in its own columns. Each log maps a server-time key to a "userId | text"
 * value. The Create*Record methods read the row, append an entry under a key from NewTimeKey and
 * write the whole column back with an UPDATE. The Load*IntoStackpanel methods read the same
 * column, split each value on '|', look up the user and add one WPF grid per entry to the given
 * StackPanel.
 */
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Centurion_v1._0.Centurion.App
{
    /// <summary>
    /// Only static members and no fields, so every call reads from or writes to the database
    /// afresh.
    /// </summary>
    public class OrderItemHandler
    {

        /// <summary>
        /// An empty table yields an empty collection, not null.
        /// </summary>
        public static async Task<ObservableCollection<OrderItemModel>> LoadItems()
        {
            var OrderItems = new ObservableCollection<OrderItemModel>();

            // Each entry of the result is one row, given as a column-name to value dictionary;
            // FeedOrderItems uses only the values.
            var orders = await MySQLConnector.ReadFullTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName);

            if (!orders.Any())
            {
                return OrderItems;
            }

            // FeedOrderItems adds to OrderItems in place, so its returned collection is not needed
            // here.
            await FeedOrderItems(OrderItems, orders);

            return OrderItems;
        }

        /* Load the items one by one */

        public static async Task<OrderItemModel> LoadItem(string OrderId)
        {
            // Builds the model from the single row whose id column equals OrderId, then parses
            // EmployeesData the same way FeedOrderItems does. EmployeesDictionary is null when
            // that column holds JSON null.
            var orderItem = new OrderItemModel(await GetOrderDataById(OrderId));

            orderItem.EmployeesDictionary = JsonModule.DeserializeIntoDictionary(orderItem.EmployeesData);

            return orderItem;
        }

        public static async Task<Dictionary<string, string>> GetOrderDataById(string OrderId)
        {
            return await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
        }

        /* Manages and loads data loaded into the orderination table */

        private static async Task<ObservableCollection<OrderItemModel>> FeedOrderItems(ObservableCollection<OrderItemModel> OrderItems, Dictionary<string, Dictionary<string, string>> orders)
        {
            // Items are added in the enumeration order of the row dictionary returned by
            // ReadFullTable.
            foreach (var order in orders.Values)
            {
                var orderItem = new OrderItemModel(order);

                orderItem.EmployeesDictionary = JsonModule.DeserializeIntoDictionary(orderItem.EmployeesData);

                OrderItems.Add(orderItem);
            }

            return OrderItems;
        }

        /// <summary>
        /// The value is written to the priority column.
        /// </summary>
        public static async Task UpdateOrderPriority(string OrderId, string priority)
        {
            // The row is matched on the id column, and the value is passed through as a string.
            await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, "priority", priority);
        }

        public static async Task UpdateOrderStatus(string OrderId, string status)
        {
            // Same single-column update as UpdateOrderPriority, aimed at the status column.
            await MySQLConnector.UpdateTableValue(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId, "status", status);
        }

        public static async Task LoadHistoryItemsIntoStackpanel(System.Windows.Controls.StackPanel stackpanel, string OrderId)
        {
            var orderdata = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // A null or empty history returns early and adds nothing to the panel.
            var history = JsonModule.DeserializeIntoDictionary(orderdata["history"]);

            if (history == null || history.Count < 1) { return; }

            char[] delimiter = new char[] { '|' };

            foreach (var row in history)
            {
                // A stored value such as "7 | Opened" splits into "7 " and " Opened". Only the
                // first two parts are used, so any text after a further '|' in the action is not
                // shown.
                var substrings = row.Value.Split(delimiter);

                // The history stores a user id, but FeedHistoryMessage takes a username and looks
                // the user up again by that name. Each entry therefore costs two user-table reads.
                var userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", substrings[0].Trim());

                // The dictionary key, which is the server-time string written by
                // CreateHistoryRecord, becomes the displayed timestamp.
                await FeedHistoryMessage(stackpanel, userData["username"], substrings[1], row.Key);
            }
        }

        /// <summary>
        /// Builds one history line as a two-column grid: a 30x30 avatar on the left and, on the
        /// right, a header with full name and timestamp above the wrapped action text. The grid is
        /// appended to stackpanel.Children, so it must run on the panel's UI thread.
        /// </summary>
        public static async Task FeedHistoryMessage(System.Windows.Controls.StackPanel stackpanel, string user, string action, string date)
        {
            // The row is looked up by username here, unlike FeedChatMessage, which looks it up by
            // id.
            var userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", user);

            var chatLine = new System.Windows.Controls.Grid
            {
                Margin = new System.Windows.Thickness(5),
            };

            // The avatar path lower-cases the username, as the user's folder and FetchProfilePicture do.
            var profilePicture = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + user.ToLower() + "/profile.png");
            var UserAvatar = new System.Windows.Controls.Image
            {
                Source = profilePicture,
                Width = 30,
                Height = 30,
                Margin = new System.Windows.Thickness(5),
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            System.Windows.Controls.StackPanel UserMetadataRow = new System.Windows.Controls.StackPanel();

            // A DockPanel fills its remaining space with its last child, the timestamp; that
            // child's Right alignment pins it to the right edge while the name stays left.
            System.Windows.Controls.DockPanel MessageHeader = new System.Windows.Controls.DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            };
            UserMetadataRow.Children.Add(MessageHeader);

            System.Windows.Controls.TextBlock UserName = new System.Windows.Controls.TextBlock
            {
                Text = userData["fullname"],
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Bold,

            };
            MessageHeader.Children.Add(UserName);

            System.Windows.Controls.TextBlock Timestamp = new System.Windows.Controls.TextBlock
            {
                Text = date,
                Foreground = System.Windows.Media.Brushes.Gray,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,

            };
            MessageHeader.Children.Add(Timestamp);

            System.Windows.Controls.TextBlock ChatLogValue = new System.Windows.Controls.TextBlock
            {
                Text = action,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Padding = new System.Windows.Thickness(0, 5, 0, 5)
            };
            UserMetadataRow.Children.Add(ChatLogValue);


            // The auto column sizes to the avatar plus its margins (30 + 5 + 5 = 40), and the star
            // column takes the rest of the width.
            chatLine.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = System.Windows.GridLength.Auto });
            chatLine.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });

            System.Windows.Controls.Grid.SetColumn(UserAvatar, 0);
            System.Windows.Controls.Grid.SetColumn(UserMetadataRow, 1);

            chatLine.Children.Add(UserAvatar);
            chatLine.Children.Add(UserMetadataRow);

            // Appending at the end keeps the panel in the order the loader enumerates entries.
            stackpanel.Children.Add(chatLine);
        }

        /// <summary>
        /// Appends one entry to the order's history column. It is a read, change and full rewrite
        /// of that column, and the stored record holds the user's id rather than the username.
        /// </summary>
        public static async Task CreateHistoryRecord(string OrderId, string username, string action)
        {
            var userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username);

            var orderdata = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            // A history column holding the JSON literal null starts an empty history.
            var history = JsonModule.DeserializeIntoDictionary(orderdata["history"]) ?? new Dictionary<string, string>();

            // For example, id "7" and action "Opened" give "7 | Opened", which
            // LoadHistoryItemsIntoStackpanel splits back on '|'.
            string parsedrecord = userData["id"] + " | " + action;

            // The server time string is the dictionary key (see NewTimeKey).
            history.Add(NewTimeKey(history), parsedrecord);

            string parsedhistory = JsonModule.SerializeDictionary(history);

            // Both the JSON and the order id go through MySqlHelper.EscapeString before being
            // placed inside quotes. The table name comes from MySQLDefaults, and the database is
            // chosen by CustomQuery's first argument.
            string query = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `history` = '" + MySqlHelper.EscapeString(parsedhistory) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + MySqlHelper.EscapeString(OrderId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

        }

        /* Manages and loads data loaded into the timeboard chatlog */

        public static async Task LoadChatItemsIntoStackpanel(System.Windows.Controls.StackPanel stackpanel, string OrderId)
        {
            // Works like LoadHistoryItemsIntoStackpanel, but passes the trimmed user id straight
            // on, because FeedChatMessage looks users up by id.
            var orderdata = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);

            var chatlog = JsonModule.DeserializeIntoDictionary(orderdata["chat"]);

            if (chatlog == null || chatlog.Count < 1) return;

            char[] delimiter = new char[] { '|' };

            foreach (var row in chatlog)
            {
                // Records written by CreateChatRecord carry no '|' in the message, so they split
                // into exactly the id and the message; the message keeps its leading space.
                var substrings = row.Value.Split(delimiter);

                await FeedChatMessage(stackpanel, substrings[0].Trim(), substrings[1], row.Key);
            }
        }

        public static async Task FeedChatMessage(System.Windows.Controls.StackPanel stackpanel, string user, string message, string date)
        {
            /* Defines the struct for chat log entry */

            //    |-----|----------------------------------|
            //    | PP  |  Username - [date]               |
            //    |     |  MESSAGE                         |  
            //    |-----|----------------------------------|
            //
            //    PP = profile picture
            //    GRID {auto, *}

            var userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", user);

            System.Windows.Controls.Grid chatLine = new System.Windows.Controls.Grid
            {
                Margin = new System.Windows.Thickness(5),
            };

            // The avatar path uses the username from the looked-up row, lower-cased as in
            // FetchProfilePicture.
            var profilePicture = await SFTPConnector.LoadImageIntoMemory("//docker/users/" + userData["username"].ToLower() + "/profile.png");
            var UserAvatar = new System.Windows.Controls.Image
            {
                Source = profilePicture,
                Width = 30,
                Height = 30,
                Margin = new System.Windows.Thickness(5),
                VerticalAlignment = System.Windows.VerticalAlignment.Top

            };

            System.Windows.Controls.StackPanel UserMetadataRow = new System.Windows.Controls.StackPanel();

            System.Windows.Controls.DockPanel MessageHeader = new System.Windows.Controls.DockPanel
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            };
            UserMetadataRow.Children.Add(MessageHeader);

            System.Windows.Controls.TextBlock UserName = new System.Windows.Controls.TextBlock
            {
                Text = userData["fullname"],
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = System.Windows.FontWeights.Bold,

            };
            MessageHeader.Children.Add(UserName);

            System.Windows.Controls.TextBlock Timestamp = new System.Windows.Controls.TextBlock
            {
                Text = date,
                Foreground = System.Windows.Media.Brushes.Gray,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,

            };
            MessageHeader.Children.Add(Timestamp);

            // The AliceBlue background is the only visual difference from a history line built by
            // FeedHistoryMessage.
            System.Windows.Controls.TextBlock ChatLogValue = new System.Windows.Controls.TextBlock
            {
                Text = message,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Background = System.Windows.Media.Brushes.AliceBlue,
                Padding = new System.Windows.Thickness(0, 5, 0, 5)
            };
            UserMetadataRow.Children.Add(ChatLogValue);


            chatLine.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = System.Windows.GridLength.Auto });
            chatLine.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });

            System.Windows.Controls.Grid.SetColumn(UserAvatar, 0);
            System.Windows.Controls.Grid.SetColumn(UserMetadataRow, 1);

            chatLine.Children.Add(UserAvatar);
            chatLine.Children.Add(UserMetadataRow);

            stackpanel.Children.Add(chatLine);
        }

        /// <summary>
        /// Appends one chat message to the order's chat column, using the same read, append and
        /// rewrite steps as CreateHistoryRecord.
        /// </summary>
        public static async Task CreateChatRecord(string OrderId, string username, string message)
        {
            // The loader splits stored values on '|', which is why the message is first passed
            // through Tools.RemoveString with "|".
            message = Tools.RemoveString(message, "|");

            var orderdata = await MySQLConnector.ReadRowFromTable(MySQLDefaults.ordersDatabaseName, MySQLDefaults.mysqlActiveOrdersTableName, "id", OrderId);
            var userData = await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", username);

            // A chat column holding JSON null starts a new, empty log.
            var chatLog = JsonModule.DeserializeIntoDictionary(orderdata["chat"]) ?? new Dictionary<string, string>();

            string parsedrecord = userData["id"] + " | " + message;

            chatLog.Add(NewTimeKey(chatLog), parsedrecord);

            string parsedChatLog = JsonModule.SerializeDictionary(chatLog);

            // Same escaped UPDATE as in CreateHistoryRecord, but it rewrites the chat column.
            string query = "UPDATE `" + MySQLDefaults.mysqlActiveOrdersTableName + "` SET `chat` = '" + MySqlHelper.EscapeString(parsedChatLog) + "' WHERE `" + MySQLDefaults.mysqlActiveOrdersTableName + "`.`id` = '" + MySqlHelper.EscapeString(OrderId) + "';";

            await MySQLConnector.CustomQuery(MySQLDefaults.ordersDatabaseName, query);

        }

        /// <summary>
        /// The key of a new history or chat record: the server time; a second record within the
        /// same second takes a counter after the time, so neither is lost.
        /// </summary>
        private static string NewTimeKey(Dictionary<string, string> records)
        {
            // The time is read once, so every candidate key built in the loop shares the same base
            // string.
            string time = ServerTime.GetNetworkTime().ToString(), key = time;
            // For example, if keys T and "T (2)" already exist, the loop tries T, then "T (2)",
            // and returns "T (3)".
            for (int i = 2; records.ContainsKey(key); i++) { key = time + " (" + i + ")"; }
            return key;
        }
    }
}
