/*
 * Row model that holds a product's graphics workflow state as plain strings: version, correction,
 * internal and customer checks with their notes, final overview and data, and a date. The
 * parameterless constructor sets every string to empty. The parameterized one copies each argument
 * as given, so null arguments stay null. RowForegroundColor starts as a new SolidColorBrush with
 * its default color until a caller assigns one.
 */
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class GrafikaItemModel
    {
        public string Produkt { get; set; }
        public string Version { get; set; }
        public string Korektura { get; set; }

        public string InternalCheck { get; set; }
        public string InternalCheckNote { get; set; }

        public string CustomerCheck { get; set; }
        public string CustomerCheckNote { get; set; }

        public string FinalOverview { get; set; }
        public string FinalData { get; set; }

        public string DateTime { get; set; }

        //graphical stuff
        public Brush RowForegroundColor { get; set; }

        public GrafikaItemModel()
        {
            this.Produkt = string.Empty;
            this.Version = string.Empty;
            this.Korektura = string.Empty;
            this.InternalCheck = string.Empty;
            this.InternalCheckNote = string.Empty;
            this.CustomerCheck = string.Empty;
            this.CustomerCheckNote = string.Empty;
            this.FinalOverview = string.Empty;
            this.FinalData = string.Empty;
            this.DateTime = string.Empty;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }

        public GrafikaItemModel(string produkt, string version, string korektura, string internalCheck, string internalCheckNote, string customerCheck, string customerCheckNote, string finalOverview, string finalData, string dateTime)
        {
            this.Produkt = produkt;
            this.Version = version;
            this.Korektura = korektura;
            this.InternalCheck = internalCheck;
            this.InternalCheckNote = internalCheckNote;
            this.CustomerCheck = customerCheck;
            this.CustomerCheckNote = customerCheckNote;
            this.FinalOverview = finalOverview;
            this.FinalData = finalData;
            this.DateTime = dateTime;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
    }
}
