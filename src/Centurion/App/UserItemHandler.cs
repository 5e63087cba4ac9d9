/*
 * Reads user rows from the users table into UserItemModel objects and parses each user's orders
 * JSON into a dictionary. Profile pictures are fetched over SFTP from a folder named after the
 * lower-cased username. LoadItems loads every user but fetches no pictures; LoadItem loads one
 * user by username and also sets ProfilePicture. SetUserButtonValues fills a WPF button with an
 * avatar, a name and a job title.
 */
using Centurion_v1._0.Centurion.Core;
using Centurion_v1._0.Centurion.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.App
{
    public class UserItemHandler
    {
        public static async Task<ObservableCollection<UserItemModel>> LoadItems()
        {
            var UserItems = new ObservableCollection<UserItemModel>();
            var userItemData = await MySQLConnector.ReadFullTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName);

            // An empty users table yields an empty collection, not null.
            if (!userItemData.Any()) return UserItems;

            await FeedUserItems(UserItems, userItemData);

            return UserItems;
        }

        private static async Task<ObservableCollection<UserItemModel>> FeedUserItems(ObservableCollection<UserItemModel> UserItems, Dictionary<string, Dictionary<string, string>> users)
        {
            foreach (var user in users.Values)
            {
                // Rows with no columns are skipped instead of being turned into models.
                if (user.Any())
                {
                    var userItem = new UserItemModel(user);
                    // OrdersDictionary is null when the orders column holds the JSON literal null.
                    userItem.OrdersDictionary = await ParseUsersOrders(userItem.OrdersData);

                    UserItems.Add(userItem);
                }
            }

            return UserItems;
        }

        public static async Task<Dictionary<string, string>> GetUserDataByUsername(string Username)
        {
            return await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "username", Username);
        }

        public static async Task<Dictionary<string, string>> GetUserDataById(string Id)
        {
            return await MySQLConnector.ReadRowFromTable(MySQLDefaults.appIdentitiesDatabaseName, MySQLDefaults.mysqlUsersTableName, "id", Id);
        }

        public static async Task<UserItemModel> LoadItem(string Username)
        {
            var rawUserData = await GetUserDataByUsername(Username);

            var user = new UserItemModel(rawUserData);
            // The picture is fetched before the orders are parsed; both use fields the model
            // constructor set from the row.
            user.ProfilePicture = await FetchProfilePicture(user.Username);
            user.OrdersDictionary = await ParseUsersOrders(user.OrdersData);

            return user;
        }

        public static async Task<BitmapImage> FetchProfilePicture(string Username)
        {
            // The username is lower-cased, so "Admin" reads "//docker/users/admin/profile.png".
            return await SFTPConnector.LoadImageIntoMemory("//docker/users/" + Username.ToLower() + "/profile.png");
        }

        /* Parse the user's orders data into a dictionary */

        public static async Task<Dictionary<string, string>> ParseUsersOrders(string OrdersData)
        {
            // Contains no await, so the returned task is already complete; the result is null for
            // JSON null.
            var ordersData = JsonModule.DeserializeIntoDictionary(OrdersData);

            return ordersData;
        }

   
        /// <summary>
        /// Replaces any earlier content of the button with a three-column grid. The image and the
        /// username share the free width equally (2* each), while the job title column sizes to its
        /// text.
        /// </summary>
        public static void SetUserButtonValues(Button button, BitmapImage picture, string username, string jobtitle)
        {
            // Create a grid to hold the components
            Grid grid = new Grid();

            Image image = new Image();
            image.Source = picture;
            image.Height = 18;
            image.Margin = new System.Windows.Thickness(5, 0, 5, 0);
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            TextBlock textBlock = new TextBlock();
            textBlock.Text = username;

            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = jobtitle;
            textBlock2.Foreground = Brushes.SlateGray;
            textBlock2.Margin = new System.Windows.Thickness(5, 0, 5, 0);

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(2, System.Windows.GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(2, System.Windows.GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = System.Windows.GridLength.Auto });

            System.Windows.Controls.Grid.SetColumn(image, 0);
            System.Windows.Controls.Grid.SetColumn(textBlock, 1);
            System.Windows.Controls.Grid.SetColumn(textBlock2, 2);

            grid.Children.Add(image);
            grid.Children.Add(textBlock);
            grid.Children.Add(textBlock2);

            // Set the grid as the content of the button
            button.Content = grid;
        }
    }
}
