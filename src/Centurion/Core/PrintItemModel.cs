/*
 * Row model for a print job: product, quantity, raw material array and date string. Material
 * starts empty in both constructors, and the parameterized one keeps only the raw array. The
 * parameterless constructor sets MaterialRaw to null. RowForegroundColor starts as a new
 * SolidColorBrush with its default color until a caller assigns one.
 */
using System;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class PrintItemModel
    {
        public string Produkt { get; set; }
        public string Mnozstvi { get; set; }
        public object[] MaterialRaw { get; set; }
        public string Material { get; set; }
        public string DateTime { get; set; }

        //graphical stuff
        public Brush RowForegroundColor { get; set; }

        public PrintItemModel()
        {
            this.Produkt = string.Empty;
            this.Mnozstvi = string.Empty;
            this.MaterialRaw = null;
            this.Material = string.Empty;
            this.DateTime = string.Empty;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
        public PrintItemModel(string produkt, string mnozstvi, object[] materialRaw, string dateTime)
        {
            this.Produkt = produkt;
            this.Mnozstvi = mnozstvi;
            this.MaterialRaw = materialRaw;
            this.Material = string.Empty;
            this.DateTime = dateTime;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
    }
}
