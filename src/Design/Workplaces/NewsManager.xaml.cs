/*
 * Lists the items in the News table as bordered rows with a date, the message text and a delete
 * button. LoadNews clears the panel and rebuilds every row from a fresh fetch. Deleting awaits the
 * removal, shows a notification and then asks the main window to open the NewsManager workspace
 * again, which rebuilds the list instead of removing one row.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Workplaces
{
	public partial class NewsManager : UserControl
	{
		private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
		
		private string username = null;
		private Amazon.Runtime.AWSCredentials authToken = null;

		public NewsManager()
		{
			InitializeComponent();
			// The headline combines fixed text with AppInfo.company.
			textBlockHeadline.Text = "Správce novinek - " + AppInfo.company;
			LoadNews();
		}
		
		private async void LoadNews()
		{
			// Cleared before the fetch, so a failed fetch (null) leaves an empty list rather than
			// stale rows.
			stackPanelNews.Children.Clear();
            var dataDocuments = await AWSConnector.FetchTableContent("News");
            if (dataDocuments == null) return;

            foreach (var document in dataDocuments)
            {
				var border = new Border();
                var grid = new Grid();
                border.Child = grid;

                border.BorderThickness = new System.Windows.Thickness(1);
                border.BorderBrush = new SolidColorBrush(Color.FromRgb(172, 172, 172));
                border.Margin = new Thickness(0, 5, 0, 5);

                BuildNewRow(grid);
				// Holds the DynamoDB entry itself, not a string; the delete button carries the
				// same value and is the one that is read.
				grid.Tag = document["Id"];

				// DateTextBock
                var dateTextBlock = new TextBlock();
                dateTextBlock.Text = (string)document["Date"];
				dateTextBlock.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(dateTextBlock);
				
				// MessageTextBock
                var contentTextBlock = new TextBlock();
                // Message text comes from the "Obsah" attribute, which is read without a check,
                // like "Date".
                contentTextBlock.Text = (string)document["Obsah"];
				contentTextBlock.TextWrapping = TextWrapping.Wrap;
                contentTextBlock.Margin = new Thickness(0, 5, 10, 0);
                grid.Children.Add(contentTextBlock);

                // Delete button.
                var deleteButton = new Button();
                // ToString in DeleteButton_Clicked turns this entry into the key, for example 7
                // becomes "7", which is then sent as a number key.
                deleteButton.Tag = document["Id"];
                SetButtonValues(deleteButton, "close");
                deleteButton.Background = new SolidColorBrush(Color.FromRgb(216, 85, 85));
                deleteButton.HorizontalAlignment = HorizontalAlignment.Right;
                deleteButton.VerticalAlignment = VerticalAlignment.Top;
                deleteButton.Click += DeleteButton_Clicked;
                grid.Children.Add(deleteButton);


                grid.HorizontalAlignment = HorizontalAlignment.Stretch;
                // Auto, star, Auto: the date and the button take their own widths, and the message
                // gets the remaining width, where it wraps.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Children added earlier still take these column assignments, because layout
                // happens later.
                Grid.SetColumn(dateTextBlock, 0);
                Grid.SetColumn(contentTextBlock, 1);
                Grid.SetColumn(deleteButton, 2);

                stackPanelNews.Children.Add(border);
            }
		}

        /// <summary>
        /// Removes the item by Id, treating the key as a number.
        /// </summary>
        private async Task DeleteItem(string id)
        {
            await AWSConnector.DeleteTableItem("News", "Id", id, "number");
        }

        private void AddButton_Clicked(object sender, EventArgs e)
		{
            mainWindow.HandleForm("AddNewsForm");
        }
        
		private async void DeleteButton_Clicked(object sender, EventArgs e)
        {
			var button = (Button)sender;
            var id = button.Tag.ToString();
            await DeleteItem(id);

            // The await above resumes on the UI thread, so this Invoke runs inline before the
            // workspace switch.
            Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Alert", "Novinka odstraněna.");
			});
			// Reloading the workspace rebuilds the list without the deleted item.
			mainWindow.HandleWorkspace("NewsManager", "Správce novinek");
		}

        /// <summary>
        /// Only sets the spacing and stretch; unlike the Orders screen, rows here have no
        /// alternating colour.
        /// </summary>
        private void BuildNewRow(Grid grid)
        {
            grid.Margin = new Thickness(5, 0, 0, 5);
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Sets no background, so each caller chooses one; the delete button sets red after this
        /// call.
        /// </summary>
        private void SetButtonValues(Button button, string value)
        {
            string path = "/Assets/icons/" + value + ".png";

            Image image = new Image
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Relative)),
                Width = 25,
                Height = 25
            };

            button.Height = 30;
            button.Width = 30;
            button.Content = image;
            button.Foreground = Brushes.White;
            button.BorderBrush = Brushes.Transparent;
            button.BorderThickness = new Thickness(0);
            button.HorizontalContentAlignment = HorizontalAlignment.Center;
            button.VerticalContentAlignment = VerticalAlignment.Center;
        }
        
        /// <summary>
        /// Leaves the news manager and goes to the dashboard workspace.
        /// </summary>
        private void BackButton_Clicked(object sender, EventArgs e)
		{
            mainWindow.HandleWorkspace("Dashboard", "Dashboard");
		}
	}
}
