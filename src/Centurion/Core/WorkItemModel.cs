/*
 * Row model for one work item. It can be built empty, from explicit strings, or from a dynamic
 * object whose members are read by name at runtime. The material and processing data arrive as raw
 * strings. MaterialArray, ZpracovaniDictionary and the display collections start empty or null,
 * since no constructor parses the raw strings. Any() reports whether the item has a product.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Centurion_v1._0.Centurion.Core
{
    public class WorkItemModel
    {
        public int Tag { get; set; }
        public string Produkt { get; set; }
        public string Popis { get; set; }
        public string Rozmer { get; set; }
        public string Mnozstvi { get; set; }
        public string MaterialRaw { get; set; }
        public object[] MaterialArray { get; set; }
        public string Material { get; set; }
        public string ZpracovaniRaw { get; set; }
        public Dictionary<string, string> ZpracovaniDictionary { get; set; }
        public ObservableCollection<TextBlock> Zpracovani { get; set; }
        public ObservableCollection<ProgressBar> ProgressBar { get; set; }

        public WorkItemModel()
        {
            this.Tag = 0;
            this.Produkt = string.Empty;
            this.Popis = string.Empty;
            this.Rozmer = string.Empty;
            this.Mnozstvi = string.Empty;
            this.MaterialRaw = null;
            this.MaterialArray = new object[] { };
            this.Material = string.Empty;
            this.ZpracovaniRaw = string.Empty;
            this.ZpracovaniDictionary = new Dictionary<string, string>();
            this.Zpracovani = null;
            this.ProgressBar = null;
        }

        public WorkItemModel(int tag, string produkt, string popis, string rozmer, string mnozstvi, string materialRaw, string zpracovaniRaw)
        {
            this.Tag = tag;
            this.Produkt = produkt;
            this.Popis = popis;
            this.Rozmer = rozmer;
            this.Mnozstvi = mnozstvi;
            this.MaterialRaw = materialRaw;
            this.MaterialArray = new object[] { };
            this.Material = string.Empty;
            this.ZpracovaniRaw = zpracovaniRaw;
            this.ZpracovaniDictionary = new Dictionary<string, string>();
            this.Zpracovani = null;
            this.ProgressBar = null;
        }

        /// <summary>
        /// Produkt, Popis, Rozmer, Mnozstvi, Material and Zpracovani are bound at runtime, so a
        /// missing member throws when this runs rather than at compile time. Material and
        /// Zpracovani are kept as their ToString() text in the Raw properties, while the other four
        /// are assigned as they are. Tag is always 0 here.
        /// </summary>
        public WorkItemModel(dynamic values)
        {
            this.Tag = 0;
            this.Produkt = values.Produkt;
            this.Popis = values.Popis;
            this.Rozmer = values.Rozmer;
            this.Mnozstvi = values.Mnozstvi;
            this.MaterialRaw = values.Material.ToString();
            this.MaterialArray = new object[] { };
            this.Material = string.Empty;
            this.ZpracovaniRaw = values.Zpracovani.ToString();
            this.ZpracovaniDictionary = new Dictionary<string, string>();
            this.Zpracovani = null;
            this.ProgressBar = null;
        }
        /// <summary>
        /// Returns true only when Produkt is neither null nor empty; a whitespace-only product
        /// still counts. No other property is checked.
        /// </summary>
        public bool Any()
        {
            if (this.Produkt != string.Empty && this.Produkt != null)
            {
                return true;
            }
            return false;
        }
    }
}
