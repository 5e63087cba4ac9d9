// Stand-in for Xceed Extended.Wpf.Toolkit's ColorPicker (not served by any registry here):
// only the members ApplicationManager uses. A button showing the colour; a click opens a popup with
// a palette and a hex box; Closed is raised when the popup closes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum ColorMode { ColorPalette, ColorCanvas }

    public class ColorPicker : ContentControl
    {
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent(
            "Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        /// <summary>
        /// Both values are stored but change nothing, and the popup always shows the palette; in
        /// the toolkit, ColorMode switches between the palette and the colour canvas.
        /// </summary>
        public ColorMode ColorMode { get; set; }
        public bool ShowTabHeaders { get; set; }

        private static readonly Color[] palette =
        {
            Colors.White, Colors.Black, Colors.Gray, Colors.Red, Colors.Orange, Colors.Yellow,
            Colors.Green, Colors.LimeGreen, Colors.Blue, Colors.DeepSkyBlue, Colors.Purple, Colors.Brown
        };

        private readonly Button button = new Button { MinWidth = 40, MinHeight = 20 };
        private readonly Popup popup = new Popup { StaysOpen = false };
        private readonly TextBox hexBox = new TextBox { Width = 90, Margin = new Thickness(2) };
        private Color? selectedColor;

        /// <summary>
        /// A plain property, not a dependency property as in the toolkit, so it cannot be bound and
        /// raises no change event.
        /// </summary>
        public Color? SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                button.Background = new SolidColorBrush(value ?? Colors.Transparent);
                hexBox.Text = value?.ToString() ?? "";
            }
        }

        public ColorPicker()
        {
            WrapPanel swatches = new WrapPanel { Width = 150 };
            foreach (Color color in palette)
            {
                Button swatch = new Button { Width = 20, Height = 20, Margin = new Thickness(2), Background = new SolidColorBrush(color) };
                swatch.Click += (s, e) => { SelectedColor = color; popup.IsOpen = false; };
                swatches.Children.Add(swatch);
            }
            hexBox.LostFocus += (s, e) =>
            {
                try { SelectedColor = (Color)ColorConverter.ConvertFromString(hexBox.Text); }
                catch (FormatException) { SelectedColor = selectedColor; }
            };
            StackPanel panel = new StackPanel { Background = Brushes.White };
            panel.Children.Add(swatches);
            panel.Children.Add(hexBox);
            popup.Child = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
            popup.PlacementTarget = button;
            popup.Closed += (s, e) => RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
            button.Click += (s, e) => popup.IsOpen = true;
            Grid root = new Grid();
            root.Children.Add(button);
            root.Children.Add(popup);
            Content = root;
        }
    }
}
