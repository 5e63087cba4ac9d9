/*
 * Turns one customer row, given as a string dictionary, into a grid-ready item with parsed
 * numbers, a status label and row colours. The dictionary constructor parses the numeric and
 * boolean fields and derives both the status text and the background from the same flag. It hands
 * the orders field to JsonModule for a key/value map, and the button collection starts empty.
 */
using Centurion_v1._0.Centurion.App;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class CustomerItemModel
    {
        public int Id { get; set; } = 0;
        public string Name { get; set; } = string.Empty;
        public string Owner { get; set; } = string.Empty;
        public string MainContact { get; set; } = string.Empty;
        public int Matur { get; set; } = 0;
        public int Discount { get; set; } = 0;
        public string Address { get; set; } = string.Empty;
        public bool StatusRaw { get; set; } = false;
        public string Status { get; set; } = "Neaktivní";


        public Dictionary<string, string> OrdersDictionary { get; set; } = new();
        public ObservableCollection<Button> Orders { get; set; } = new();


        public Brush RowForegroundColor { get; set; } = Brushes.Black;
        public Brush RowBackgroundColor { get; set; } = Brushes.White;

        public CustomerItemModel()
        {
            Id = 0;
            Name = string.Empty;
            Owner = string.Empty;
            MainContact = string.Empty;
            Matur = 0;
            Discount = 0;
            Address = string.Empty;
            StatusRaw = false;
            Status = "Neaktivní";
            OrdersDictionary = new();
            Orders = new();
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }

        /// <summary>
        /// Keys are the lowercase column names. A missing key throws KeyNotFoundException, and
        /// non-numeric id, matur or discount text throws FormatException.
        /// </summary>
        public CustomerItemModel(Dictionary<string, string> customerData)
        {
            Id = int.Parse(customerData["id"]);
            Name = customerData["name"];
            Owner = customerData["owner"];
            MainContact = customerData["main_contact"];
            Matur = int.Parse(customerData["matur"]);
            Discount = int.Parse(customerData["discount"]);
            Address = customerData["address"];
            // Convert.ToBoolean accepts only "True" or "False" in any case, so a "1" or "0" value
            // throws FormatException.
            StatusRaw = Convert.ToBoolean(customerData["status"]);
            Status = "Neaktivní";
            if (StatusRaw)
            {
                Status = "Aktivní";
            }
            OrdersDictionary = JsonModule.DeserializeIntoDictionary(
                customerData["orders"]);
            Orders = new();
            RowForegroundColor = Brushes.Black;
            // Example: status "False" gives StatusRaw false, the label "Neaktivní" and a
            // WhiteSmoke row, while "true" gives "Aktivní" and a White row.
            if (!StatusRaw)
            {
                RowBackgroundColor = Brushes.WhiteSmoke;
            }
            else
            {
                RowBackgroundColor = Brushes.White;
            }
        }

        public Dictionary<string, object> ToObjectDictionary(CustomerItemModel customerData)
        {
            return new Dictionary<string, object>();
        }
    }
}
