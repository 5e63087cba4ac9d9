/*
 * Shows a colored alert box whose look is chosen from the Type string once the control has loaded.
 * The constructor binds the control to itself and hooks the Loaded handler. That handler picks one
 * of three color pairs and stores them in the two brush fields. It then applies the light brush as
 * the background and the dark brush to both the border and the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Centurion_v1._0
{
    public partial class AlertUserControl : UserControl
    {
        public string Message { get; set; }
        public string Type { get; set; }
        private Brush backgroundColor;
        private Brush borderColor;

        public AlertUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
            this.Loaded += AlertUserControl_Loaded;
        }

        // GRAPHICAL METHODS
        private void AlertUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Type is read at load rather than in the constructor, so a value assigned after
            // construction still takes effect; any value other than Success or Error, null
            // included, gets the Alert colors.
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
                default:
                    HandleAlert();
                    break;
            }
            border.Background = backgroundColor;
            border.BorderBrush = borderColor;
            textblock.Foreground = borderColor;
        }
        private void HandleSuccess()
        {
            backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(170, 251, 121));
            borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(26, 59, 15));
        }
        private void HandleError()
        {
            backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(251, 121, 121));
            borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 10, 10));
        }
        private void HandleAlert()
        {
            backgroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(251, 225, 121));
            borderColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 10, 10));
        }
    }
}
