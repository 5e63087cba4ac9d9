/*
 * Row model for one installation job: product, address, planned and expected times, real time,
 * transport, plus employee and material data in raw array form. Employees and Material stay empty
 * in both constructors, and the raw arrays are stored without building any text from them. The
 * parameterless constructor leaves both arrays null. RowForegroundColor starts as a new
 * SolidColorBrush with its default color.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class InstalaceItemModel
    {
        public string Produkt { get; set; }
        public string Address { get; set; }
        public string PlannedDateTime { get; set; }
        public string ExpectedTime {get;set;}
        public object[] EmployeesRaw { get; set; }
        public string Employees { get; set; }
        public string RealTime { get; set; }
        public object[] MaterialRaw { get; set; }
        public string Material { get; set; }
        public string Doprava { get; set; }
        //graphical stuff
        public Brush RowForegroundColor { get; set; }

        public InstalaceItemModel()
        {
            this.Produkt = string.Empty;
            this.Address = string.Empty;
            this.PlannedDateTime = string.Empty;
            this.ExpectedTime = string.Empty;
            this.EmployeesRaw = null;
            this.Employees = string.Empty;
            this.RealTime = string.Empty;
            this.MaterialRaw = null;
            this.Material = string.Empty;
            this.Doprava = string.Empty;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();

        }
        public InstalaceItemModel(string produkt, string address, string plannedDateTime, string expectedTime, object[] employeesRaw, string realTime, object[] materialRaw, string doprava)
        {
            this.Produkt = produkt;
            this.Address = address;
            this.PlannedDateTime = plannedDateTime;
            this.ExpectedTime = expectedTime;
            this.EmployeesRaw = employeesRaw;
            this.Employees = string.Empty;
            this.RealTime = realTime;
            this.MaterialRaw = materialRaw;
            this.Material = string.Empty;
            this.Doprava = doprava;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
    }
}
