/*
 * Row model for one product with its raw material array, display text and date string. The
 * parameterized constructor only stores the raw array and leaves Material empty, so the text is
 * not derived from MaterialRaw here. RowForegroundColor starts as a new SolidColorBrush with its
 * default color until a caller assigns one.
 */
using System;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class DilnaItemModel
    {
        public string Produkt { get; set; }
        public object[] MaterialRaw { get; set; }
        public string Material { get; set; }
        public string DateTime { get; set; }

        //graphical stuff
        public Brush RowForegroundColor { get; set; }

        public DilnaItemModel()
        {
            this.Produkt = string.Empty;
            this.MaterialRaw = null;
            this.Material = string.Empty;
            this.DateTime = string.Empty;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
        public DilnaItemModel(string produkt, object[] materialRaw, string dateTime)
        {
            this.Produkt = produkt;
            this.MaterialRaw = materialRaw;
            this.Material = string.Empty;
            this.DateTime = dateTime;
            //graphical stuff
            this.RowForegroundColor = new SolidColorBrush();
        }
    }
}
