/*
 * Styles WPF Buttons as icon buttons: the two Set*ButtonValues methods replace a button's content
 * with a PNG from the icons folder, 25 or 16 pixels square, with white foreground, transparent
 * border and centred content. SetRemoveButton builds on the 25-pixel version with the "close"
 * icon, then sets zero margin, the red brush from AppDefaults and a click handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Centurion_v1._0
{
    public class WPFConstructors
    {
        public static void SetRemoveButton(Button button, RoutedEventHandler function)
        {
            SetButtonValues(button, "close");

            button.Margin = new Thickness(0);
            button.Background = AppDefaults.RedButton;

            // Subscribes with +=, so calling this twice on one button runs the handler twice per
            // click.
            button.Click += function;
        }

        public static void SetButtonValues(Button button, string value)
        {
            // value is the icon's file name without the .png extension, as "close" for close.png.
            string imagePath = $"/Centurion.GUI/Assets/icons/{value}.png";

            Image image = new Image
            {
                Source = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                Width = 25,
                Height = 25
            };

            button.Content = image;

            button.Foreground = Brushes.White;
            button.BorderBrush = Brushes.Transparent;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            button.VerticalContentAlignment = VerticalAlignment.Center;
        }

        public static void SetSmallButtonValues(Button button, string value)
        {
            string imagePath = $"/Centurion.GUI/Assets/icons/{value}.png";

            Image image = new Image
            {
                Source = new BitmapImage(new Uri(imagePath, UriKind.Relative)),
                Width = 16,
                Height = 16
            };

            button.Content = image;

            button.Foreground = Brushes.White;
            button.BorderBrush = Brushes.Transparent;
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            button.VerticalContentAlignment = VerticalAlignment.Center;
        }

    }
}
