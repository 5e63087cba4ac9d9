using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Orientation = System.Windows.Controls.Orientation;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design
{
	/// <summary>
	/// Logika interakce pro Employees.xaml
	/// </summary>
	public partial class Employees : UserControl
    {
		// Získání instance MainWindow a inicializace potřebných proměnných
		private MainWindow mainWindow = Application.Current.MainWindow as MainWindow; // Získání instance MainWindow
		private string username = null; // Uživatelské jméno aktuálního uživatele
		private AWSCredentials authToken = null; // Autentizační token pro přístup k AWS službám

		/// <summary>
		/// Rows are numbered across the whole list, including the header row, and the parity of
		/// this counter decides the row colour.
		/// </summary>
		private int stackNumber = 0; // Číslo řádku do stackpanelu v barvách baText pro uživatele

		private string tableName = "Users";

		public Employees()
        {
			InitializeComponent();
			username = mainWindow.GetCurrentUsername(); // Získání aktuálního uživatelského jména
			authToken = mainWindow.authToken; // Získání přístupového tokenu

			// Načtení tabulky uživatelů - zaměstnanců
			GetEmployeesData();
		}
		/// <summary>
		/// This is async void and started from the constructor without awaiting, so rows appear
		/// after construction and exceptions are not observed here.
		/// </summary>
		private async void GetEmployeesData()
		{
			// Načtení dat uživatelů z tabulky
			List<Document> dataDocuments = await AWSConnector.FetchTableContent(tableName);
			// When the fetch returns null, even the header row is skipped and the list stays fully
			// empty.
			if (dataDocuments == null) return;

			// Vytvoření informačního řádku s názvy sloupců
			BuildInfoRow();

			// Načtení dat uživatelů a zobrazení je v tabulce
			foreach (Document document in dataDocuments)
			{
				// Tvorba řádku pro uživatele
				var stackPanel = new StackPanel();
				BuildNewRow(stackPanel);

				// Uživatelské jméno
				var tbUsername = new TextBlock();
				BuildTextBlock(tbUsername, (string)document["Username"], false);

				// Celé jméno
				var tbFullname = new TextBlock();
				BuildTextBlock(tbFullname, (string)document["Fullname"], false);
                            
				// Status (aktivní / neaktivní)
				var tbStatus = new TextBlock();
				// Status must be stored as a DynamoDB boolean; any other type makes this cast
				// throw and stops building the remaining rows.
				var dynamoDBBoolValue = (DynamoDBBool)document["Status"];
				bool actualBoolValue = dynamoDBBoolValue.Value;

				if (actualBoolValue == true)
				{
					tbStatus.Text = "Aktivní";
				} else
				{
					tbStatus.Text = "Neaktivní";
					// Set after BuildNewRow, this colour overrides the alternating stripe, so
					// inactive users are always shown in RosyBrown.
					stackPanel.Background = Brushes.RosyBrown;
				}

				tbStatus.Padding = new Thickness(0, 5, 0, 5);

				// Grid
				var grid = new Grid();
				grid.HorizontalAlignment = HorizontalAlignment.Stretch;
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				Grid.SetColumn(tbUsername, 0);
				Grid.SetColumn(tbFullname, 1);
				Grid.SetColumn(tbStatus, 2);
				grid.Children.Add(tbUsername);
				grid.Children.Add(tbFullname);
				grid.Children.Add(tbStatus);

				// Tlačítko celého řádku pro modální okno s informacemi
				var button = new Button();
				// The whole three-column grid sits inside one button, so clicking anywhere on the
				// row opens that user.
				button.Content = grid;

				button.Padding = new Thickness(0);
				button.Background = Brushes.Transparent;
				button.HorizontalContentAlignment = HorizontalAlignment.Stretch;
				button.BorderBrush = Brushes.Transparent;

				// The Tag carries the username, which HandleUserLoad passes on to open the user
				// overview.
				button.Tag = document["Username"].ToString();
				button.Click += HandleUserLoad;

				// Přidání dataElementu do stackPanelu (řádku)
				stackPanel.Children.Add(button);
			}
		}
		private void BuildNewRow(StackPanel stackPanel)
		{
			// Obsluha pudu pro změnu barvy řádku
			stackNumber += 1;

			// Nastavení formátu stackPanelu pro řádek o uživateli
			stackPanel.Orientation = Orientation.Vertical;
			stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
			stackPanel.VerticalAlignment = VerticalAlignment.Center;
			// A fixed height of 30 holds a single line of text with 5 px padding above and below;
			// longer text is clipped rather than wrapped.
			stackPanel.Height = 30;
			stackPanel.Background = Brushes.WhiteSmoke;

			// Odd-numbered rows are White and even ones WhiteSmoke, so the header (1) is White,
			// the first employee (2) WhiteSmoke, and so on.
			if (Tools.IsOdd(stackNumber))
			{
				stackPanel.Background = Brushes.White;
			}

			// Rows are appended in creation order, which fixes the display order to header first,
			// then the table order.
			stackPanelEmployees.Children.Add(stackPanel); // Přidání řádku do stackpanelu
		}
		private void HandleUserLoad(object sender, RoutedEventArgs e)
		{
			var button = (Button)sender;
			var tag = button.Tag;

			mainWindow.LoadUserOverview(tag.ToString()); // Vyvolání načtení komponenty s informacemi o uživateli v tabu
		}
		private void BuildInfoRow()
		{
			// Definice prvku a nadefinování dat pro nový řádek
			var stackPanel = new StackPanel();
			BuildNewRow(stackPanel);

			// Definice textblocků o jednotlivé datě řádku
			var tbUsername = new TextBlock();
			BuildTextBlock(tbUsername, "Zaměstnanec", true);
			var tbFullname = new TextBlock();
			BuildTextBlock(tbFullname, "Jméno a příjmení", true);
			var tbStatus = new TextBlock();
			BuildTextBlock(tbStatus, "Status", true);
			var grid = new Grid();
			// These three equal columns match the columns used in the data rows, so the headings
			// line up over the values below them.
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			Grid.SetColumn(tbUsername, 0);
			Grid.SetColumn(tbFullname, 1);
			Grid.SetColumn(tbStatus, 2);
			grid.Children.Add(tbUsername);
			grid.Children.Add(tbFullname);
			grid.Children.Add(tbStatus);

			stackPanel.Children.Add(grid); // Přidání stackpanelu s daty do stackpanelu řádku
		}
		private void BuildTextBlock(TextBlock textBlock, string textValue, bool textBold)
		{
			// Nastavení formátu textu do jednotlivých tabulek
			textBlock.Text = textValue;
			textBlock.Padding = new Thickness(0, 5, 0, 5);
			if (textBold)
			{
				// Nastavení tučného textu pro řádky textů-záhlaví tabulky
				textBlock.FontWeight = FontWeights.Bold;
			}
		}
    }
}
