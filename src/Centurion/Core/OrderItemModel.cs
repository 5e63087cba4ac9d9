/*
 * Holds one order row for display, keeping the raw numeric status and priority beside display
 * slots that start empty. The dictionary constructor only parses and copies columns. Status,
 * CustomerName, Priority, EmployeesDictionary and Employees stay empty, so anything shown from
 * them must be filled in after construction from the raw values.
 */
using Centurion_v1._0.Centurion.App;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class OrderItemModel
    {
        public int Id { get; set; } = 0;
        public int CustomerId { get; set; } = 0;
        public string CustomerName { get; set; } = string.Empty;
        public int StatusRaw { get; set; } = 0;
        public string Status { get; set; } = string.Empty;
        public int PriorityRaw { get; set; } = 0;
        /// <summary>
        /// Starts empty, and no constructor adds to it.
        /// </summary>
        public ObservableCollection<TextBlock> Priority { get; set; } = new();
        public Brush PriorityBackground { get; set; } = Brushes.White;
        public string Subject { get; set; } = string.Empty;
        public string DeadlineWithTime { get; set; } = string.Empty;
        public string EmployeesData { get; set; } = string.Empty;
        public Dictionary<string, string> EmployeesDictionary { get; set; } = new();
        public ObservableCollection<Button> Employees { get; set; } = new();

        public Brush RowBackgroundColor { get; set; } = Brushes.White;
        public Brush RowForegroundColor { get; set; } = Brushes.Black;

        /// <summary>
        /// DeadlineWithTime is not assigned here and keeps its string.Empty initializer.
        /// </summary>
        public OrderItemModel()
        {
            Id = 0;
            CustomerId = 0;
            CustomerName = string.Empty;
            StatusRaw = 0;
            Status = string.Empty;
            PriorityRaw = 0;
            Priority = new();
            PriorityBackground = Brushes.White;
            Subject = string.Empty;
            EmployeesData = string.Empty;
            EmployeesDictionary = new();
            Employees = new();
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }

        /// <summary>
        /// Reads id, customer, status, priority, subject, deadline and employees. A missing key
        /// throws KeyNotFoundException, and non-integer text in the four numeric fields throws
        /// FormatException.
        /// </summary>
        public OrderItemModel(Dictionary<string, string> values)
        {
            Id = int.Parse(values["id"]);
            CustomerId = int.Parse(values["customer"]);
            CustomerName = string.Empty;
            StatusRaw = int.Parse(values["status"]);
            Status = string.Empty;
            PriorityRaw = int.Parse(values["priority"]);
            Priority = new();
            PriorityBackground = Brushes.White;
            Subject = values["subject"];
            DeadlineWithTime = values["deadline"];
            // Employees text is kept raw, and EmployeesDictionary is not built from it here.
            EmployeesData = values["employees"];
            EmployeesDictionary = new();
            Employees = new();
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }
    }
}
