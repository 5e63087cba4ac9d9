/*
 * Maps a string dictionary row into one of two item models for grids, with the same field set
 * except that only NabidkaItemModel carries a validity length. Each dictionary constructor parses
 * ids and prices and maps the status text to an enum plus a display label. It copies the raw
 * additional-files text without splitting it. Files, AdditionalFiles and AuthorFullname are left
 * empty by the constructors, so whatever fills them must run after construction. The parameterless
 * constructors give neutral defaults: zero numbers, empty strings, the CekaNaSchvaleni status and
 * a white row with black text.
 */
using Centurion_v1._0.Centurion.App;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.Core
{
    public class NabidkaItemModel
    {
        /// <summary>
        /// Explicit values fix the numbers 0 to 3 that an int cast of StatusRaw produces.
        /// </summary>
        public enum NabidkaStatus
        {
            CekaNaSchvaleni = 0,
            Schvaleno = 1,
            Zamitnuto = 2,
            Zruseno = 3
        }

        public int Id { get; set; } = 0;
        public int OrderId { get; set; } = 0;
        /// <summary>
        /// StatusRaw and Status are always set together, and Status holds the display label for the
        /// StatusRaw value.
        /// </summary>
        public NabidkaStatus StatusRaw { get; set; } = NabidkaStatus.CekaNaSchvaleni;
        public string Status { get; set; } = "Čeká na schválení";
        public int AuthorId { get; set; } = 0;
        public string AuthorFullname { get; set; } = string.Empty;
        public string DatumVystaveni { get; set; } = string.Empty;
        public int DelkaPlatnosti { get; set; } = 0;

        /// <summary>
        /// Starts empty in both constructors, and neither fills it.
        /// </summary>
        public ObservableCollection<UIElement> Files { get; set; } = new();

        /// <summary>
        /// Raw additional_files text as received; AdditionalFiles is not derived from it here.
        /// </summary>
        public string AdditionalFilesData { get; set; } = string.Empty;
        public List<string> AdditionalFiles { get; set; } = new();

        public double PriceUntaxed { get; set; } = 0;
        public double Tax { get; set; } = 0;
        public double PriceTaxed { get; set; } = 0;

        public string InternalNote { get; set; } = string.Empty;
        public string NoteForCustomer { get; set; } = string.Empty;

        public Brush RowBackgroundColor { get; set; } = Brushes.White;
        public Brush RowForegroundColor { get; set; } = Brushes.Black;

        /// <summary>
        /// Produces the same state as the property initializers, since the assignments repeat those
        /// values.
        /// </summary>
        public NabidkaItemModel()
        {
            Id = 0;
            OrderId = 0;
            StatusRaw = NabidkaStatus.CekaNaSchvaleni;
            Status = "Čeká na schválení";
            AuthorId = 0;
            AuthorFullname = string.Empty;
            DatumVystaveni = string.Empty;
            DelkaPlatnosti = 0;
            Files = new();
            AdditionalFilesData = string.Empty;
            AdditionalFiles = new();
            PriceUntaxed = 0;
            Tax = 0;
            PriceTaxed = 0;
            InternalNote = string.Empty;
            NoteForCustomer = string.Empty;
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }

        /// <summary>
        /// Every key read below must be present or KeyNotFoundException is thrown. Id, order_id,
        /// author and platnost must be integer text and price_untaxed must be number text, or
        /// int.Parse and double.Parse throw FormatException.
        /// </summary>
        public NabidkaItemModel(Dictionary<string, string> item)
        {
            Id = int.Parse(item["id"]);
            OrderId = int.Parse(item["order_id"]);
            StatusRaw = NabidkaStatus.CekaNaSchvaleni;
            Status = "Čeká na schválení";
            AuthorId = int.Parse(item["author"]);
            AuthorFullname = string.Empty;

            // Status text must match an enum member name exactly. Anything else, such as
            // "schvaleno" in lower case, falls to the default and becomes CekaNaSchvaleni.
            switch (item["status"])
            {
                case "CekaNaSchvaleni":
                    StatusRaw = NabidkaStatus.CekaNaSchvaleni;
                    Status = "Čeká na schválení";
                    break;
                case "Schvaleno":
                    StatusRaw = NabidkaStatus.Schvaleno;
                    Status = "Schváleno";
                    break;
                case "Zamitnuto":
                    StatusRaw = NabidkaStatus.Zamitnuto;
                    Status = "Zamítnuto";
                    break;
                case "Zruseno":
                    StatusRaw = NabidkaStatus.Zruseno;
                    Status = "Zrušeno";
                    break;
                default:
                    StatusRaw = NabidkaStatus.CekaNaSchvaleni;
                    Status = "Čeká na schválení";
                    break;
            }

            DatumVystaveni = item["vystaveni"];
            DelkaPlatnosti = int.Parse(item["platnost"]);
            Files = new();
            AdditionalFilesData = string.Empty;
            AdditionalFiles = new();
            // Any() on a string is true when it has at least one character, so an empty value
            // keeps AdditionalFilesData at string.Empty.
            if (item["additional_files"].Any())
            {
                AdditionalFilesData = item["additional_files"];
            }
            // Unlike tax and price_taxed, this field has no empty-string guard, so an empty value
            // throws FormatException.
            PriceUntaxed = double.Parse(item["price_untaxed"]);
            // An empty tax field becomes 0 instead of causing a parse error; for example, "" gives
            // 0 and "21" gives 21.0. double.Parse follows the current culture, so the decimal
            // separator must match it.
            if (item["tax"] == string.Empty)
            {
                Tax = 0;
            }
            else
            {
                Tax = double.Parse(item["tax"]);
            }
            if (item["price_taxed"] == string.Empty)
            {
                PriceTaxed = 0;
            }
            else
            {
                PriceTaxed = double.Parse(item["price_taxed"]);
            }
            InternalNote = item["internal_note"];
            NoteForCustomer = item["customer_note"];
            // Row colours are fixed here regardless of status.
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }
    }

    /// <summary>
    /// Same parsing rules as NabidkaItemModel minus DelkaPlatnosti, so the row needs no platnost
    /// key.
    /// </summary>
    public class ObjednavkaItemModel
    {
        public enum ObjednavkaStatus
        {
            CekaNaSchvaleni = 0,
            Schvaleno = 1,
            Zamitnuto = 2,
            Zruseno = 3
        }

        public int Id { get; set; } = 0;
        public int OrderId { get; set; } = 0;
        public ObjednavkaStatus StatusRaw { get; set; } = ObjednavkaStatus.CekaNaSchvaleni;
        public string Status { get; set; } = "Čeká na schválení";
        public int AuthorId { get; set; } = 0;
        public string AuthorFullname { get; set; } = string.Empty;
        public string DatumVystaveni { get; set; } = string.Empty;

        public ObservableCollection<UIElement> Files { get; set; } = new();

        public string AdditionalFilesData { get; set; } = string.Empty;
        public List<string> AdditionalFiles { get; set; } = new();

        public double PriceUntaxed { get; set; } = 0;
        public double Tax { get; set; } = 0;
        public double PriceTaxed { get; set; } = 0;
        public string InternalNote { get; set; } = string.Empty;
        public string NoteForCustomer { get; set; } = string.Empty;

        public Brush RowBackgroundColor { get; set; } = Brushes.White;
        public Brush RowForegroundColor { get; set; } = Brushes.Black;

        public ObjednavkaItemModel()
        {
            Id = 0;
            OrderId = 0;
            StatusRaw = ObjednavkaStatus.CekaNaSchvaleni;
            Status = "Čeká na schválení";
            AuthorId = 0;
            AuthorFullname = string.Empty;
            DatumVystaveni = string.Empty;
            Files = new();
            AdditionalFilesData = string.Empty;
            AdditionalFiles = new();
            PriceUntaxed = 0;
            Tax = 0;
            PriceTaxed = 0;
            InternalNote = string.Empty;
            NoteForCustomer = string.Empty;
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }

        /// <summary>
        /// Requires the same keys as the NabidkaItemModel dictionary constructor except platnost.
        /// Missing keys throw KeyNotFoundException and bad numbers throw FormatException.
        /// </summary>
        public ObjednavkaItemModel(Dictionary<string, string> item)
        {
            Id = int.Parse(item["id"]);
            OrderId = int.Parse(item["order_id"]);
            StatusRaw = ObjednavkaStatus.CekaNaSchvaleni;
            Status = "Čeká na schválení";
            // Unrecognised status text falls back to CekaNaSchvaleni with its label, the same as
            // the initial values set just above.
            switch (item["status"])
            {
                case "CekaNaSchvaleni":
                    StatusRaw = ObjednavkaStatus.CekaNaSchvaleni;
                    Status = "Čeká na schválení";
                    break;
                case "Schvaleno":
                    StatusRaw = ObjednavkaStatus.Schvaleno;
                    Status = "Schváleno";
                    break;
                case "Zamitnuto":
                    StatusRaw = ObjednavkaStatus.Zamitnuto;
                    Status = "Zamítnuto";
                    break;
                case "Zruseno":
                    StatusRaw = ObjednavkaStatus.Zruseno;
                    Status = "Zrušeno";
                    break;
                default:
                    StatusRaw = ObjednavkaStatus.CekaNaSchvaleni;
                    Status = "Čeká na schválení";
                    break;
            }
            AuthorId = int.Parse(item["author"]);
            AuthorFullname = string.Empty;
            DatumVystaveni = item["vystaveni"];
            Files = new();
            AdditionalFilesData = string.Empty;
            AdditionalFiles = new();
            // An empty string leaves AdditionalFilesData empty, and any non-empty text is stored
            // unchanged.
            if(item["additional_files"].Any())
            {
                AdditionalFilesData = item["additional_files"];
            }
            PriceUntaxed = double.Parse(item["price_untaxed"]);
            if(item["tax"] == string.Empty)
            {
                Tax = 0;
            }
            else
            {
                Tax = double.Parse(item["tax"]);
            }
            // An empty price_taxed becomes 0, while price_untaxed above has no such guard.
            if(item["price_taxed"] == string.Empty)
            {
                PriceTaxed = 0;
            }
            else
            {
                PriceTaxed = double.Parse(item["price_taxed"]);
            }
            InternalNote = item["internal_note"];
            NoteForCustomer = item["customer_note"];
            RowBackgroundColor = Brushes.White;
            RowForegroundColor = Brushes.Black;
        }
    }
}
