/*
 * Coloured notification box. The caller sets Message and Type, and on Loaded the control binds to
 * itself and picks background and border brushes by Type. Success, Error, Alert and Download each
 * have a palette, and any other Type, including null, falls back to the Alert one. Download also
 * shows a title line, and the border brush is reused as the message text colour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0.Centurion.GUI
{
    /// <summary>
    /// Interakční logika pro AlertUserControl.xaml
    /// </summary>
	
    public partial class AlertUserControl : UserControl
    {
        /// <summary>
        /// Filled by one of the Handle methods in the Loaded handler, then applied to the border
        /// and the text.
        /// </summary>
        private Brush backgroundColor;
        private Brush borderColor;

		public string Message { get; set; }
		public string Type { get; set; }
		
		public AlertUserControl()
        {
            InitializeComponent();
			Loaded += AlertUserControl_Loaded;
        }
		
        private void AlertUserControl_Loaded(object sender, RoutedEventArgs e)
        {
			// Message is set after construction, so the binding takes it only once it is loaded.
			DataContext = this;
			// A Type set after Loaded has run has no effect, because colours are chosen only here.
			switch (Type)
			{
					case "Success":
						HandleSuccess();
						break;
						
					case "Error":
						HandleError();
						break;
						
					case "Alert":
						HandleAlert();
						break;
						
					case "Download":
						HandleDownload();
						break;
						
					// An unknown or null Type is styled as an alert.
					default:
						HandleAlert();
						break;
			}
			
			border.Background = backgroundColor;
			border.BorderBrush = borderColor;
			// The text uses the darker border brush, so each palette needs only two colours.
			textblock.Foreground = borderColor;
        }
		
		#region Handle different states
		
		private void HandleSuccess()
		{
			backgroundColor	= new SolidColorBrush(Color.FromRgb(170, 251, 121));
			borderColor 	= new SolidColorBrush(Color.FromRgb( 26,  59,  15));
		}
		
		private void HandleError()
		{
			backgroundColor	= new SolidColorBrush(Color.FromRgb(251, 121, 121));
			borderColor 	= new SolidColorBrush(Color.FromRgb( 85,  10,  10));
		}
		
		/// <summary>
		/// Uses the same border colour as HandleError; only the background differs.
		/// </summary>
		private void HandleAlert()
		{
			backgroundColor	= new SolidColorBrush(Color.FromRgb(251, 225, 121));
			borderColor 	= new SolidColorBrush(Color.FromRgb( 85,  10,  10));
		}
		
		/// <summary>
		/// The only state that shows textblockTitle; the others leave it as the XAML defines it.
		/// </summary>
		private void HandleDownload()
		{
			textblockTitle.Visibility = Visibility.Visible;
			textblockTitle.Text = "Stahování...";
			textblockTitle.Foreground = new SolidColorBrush(Color.FromRgb(  0,  40, 100));
			
			backgroundColor = new SolidColorBrush(Color.FromRgb(140, 185, 255));
			borderColor 	= new SolidColorBrush(Color.FromRgb( 10,  10,  10));
		}
		#endregion
    }
}
