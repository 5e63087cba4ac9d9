/*
 * Row model for one user account, built either empty or from a string dictionary of column values.
 * The dictionary constructor parses the id and status, sets the display status text and row colors
 * from the status, and keeps the orders column as the raw string OrdersData. OrdersDictionary and
 * Orders start empty in both constructors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0.Centurion.Core
{
    public class UserItemModel
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Fullname { get; set; }
        public string JobTitle { get; set; }
        public string Company { get; set; }
        public bool StatusData { get; set; }
        public string Status { get; set; }
        public BitmapImage ProfilePicture { get; set; }
        public string OrdersData { get; set; }
        public Dictionary<string, string> OrdersDictionary { get; set; }
        public ObservableCollection<Button> Orders { get; set; }

        //graphical stuff
        public Brush RowBackgroundColor { get; set; }
        public Brush RowForegroundColor { get; set; }

        /// <summary>
        /// This constructor never assigns RowBackgroundColor or RowForegroundColor, so both stay
        /// null.
        /// </summary>
        public UserItemModel()
        {
            this.Id = 0;
            this.Username = string.Empty;
            this.Fullname = string.Empty;
            this.JobTitle = string.Empty;
            this.Company = string.Empty;
            this.StatusData = false;
            this.Status = "Neaktivní";
            this.ProfilePicture = null;
            this.OrdersData = string.Empty;
            this.OrdersDictionary = new Dictionary<string, string>();
            this.Orders = new ObservableCollection<Button>();
        }
        /// <summary>
        /// The keys id, username, fullname, job_title, company, status and orders must all be
        /// present, or the indexer throws KeyNotFoundException. Int32.Parse throws on a non-numeric
        /// id.
        /// </summary>
        public UserItemModel(Dictionary<string, string> UserData)
        {
            this.Id = Int32.Parse(UserData["id"]);
            this.Username = UserData["username"];
            this.Fullname = UserData["fullname"];
            this.JobTitle = UserData["job_title"];
            this.Company = UserData["company"];
            // Convert.ToBoolean on a string accepts only "True"/"False" in any case, so a value
            // like "1" throws FormatException.
            this.StatusData = Convert.ToBoolean(UserData["status"]);
            if (this.StatusData == true)
            {
                this.Status = "Aktivní";
            }
            else
            {
                this.Status = "Neaktivní";
            }
            this.ProfilePicture = null;
            this.OrdersData = UserData["orders"];
            this.OrdersDictionary = new Dictionary<string, string>();
            this.Orders = new ObservableCollection<Button>();

            //colors
            if (this.StatusData == false)
            {
                this.RowBackgroundColor = Brushes.WhiteSmoke;
            }
            else
            {
                this.RowBackgroundColor = Brushes.White;
            }
            this.RowForegroundColor = Brushes.Black;
        }
    }
}
