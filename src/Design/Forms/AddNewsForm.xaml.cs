/*
 * Lets the user write a news entry and publish it as a new item in the "News" table. Any edit
 * clears the error border and re-enables Save. Publishing rejects empty text, disables Save, reads
 * the whole table to work out the next Id, and writes an item with that Id, today's date and the
 * text. It then clears the form loader, shows a success notification and switches the workspace to
 * the news manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Centurion_v1._0.Centurion.Infrastructure;

namespace Centurion_v1._0.Design.Forms
{
    public partial class AddNewsForm : UserControl
    {
        /// <summary>
        /// Looked up once from the running application; the `as` cast yields null if the main
        /// window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

        private string username = null;
        private Amazon.Runtime.AWSCredentials authToken = null;

        /// <summary>
        /// Red marks a rejected input; gray puts back the normal border once the user edits it.
        /// </summary>
        private System.Windows.Media.Brush redBorder = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 10, 10));
        private System.Windows.Media.Brush grayBorder = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(172, 172, 172));

        public AddNewsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is the TextBox that raised TextChanged, so the cast finds the box whose
        /// border should be reset.
        /// </summary>
        private void ResetError(object inputObject)
        {
            TextBox textBox = inputObject as TextBox;
            textBox.BorderBrush = grayBorder;
        }

        private void HandleIncorrectInput(TextBox inputObject)
        {
            inputObject.BorderBrush = redBorder;
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Every edit lifts an earlier rejection, so the user can retry without reopening the form.
        /// </summary>
        private void TextBoxChanged(object sender, TextChangedEventArgs e)
        {
            ResetError(sender);
            btnSave.IsEnabled = true;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            mainWindow.ClearFormLoader();
        }

        private async void Publish_Clicked(object sender, EventArgs e)
        {
            // Null or empty content stops here with Save disabled, until the next edit enables it
            // again.
            if (String.IsNullOrEmpty(textboxObsah.Text))
            {
                HandleIncorrectInput(textboxObsah);
                return;
            }
            // A second click while this one is still writing would publish the news twice.
            btnSave.IsEnabled = false;

            // The new Id is one above the value ProcessInt returns for the "Id" column of every
            // fetched row. For example, 41 gives 42.
            var newsList = await AWSConnector.FetchTableContent("News");
            int latestId = AWSConnector.ProcessInt(newsList, "Id", "Highest");
            int finalId = latestId + 1;

            // The Id goes in as a DynamoDB number attribute (N, written as a string), while Date
            // and Obsah are string attributes.
            var itemData = new Dictionary<string, Amazon.DynamoDBv2.Model.AttributeValue>
            {
                { "Id", new Amazon.DynamoDBv2.Model.AttributeValue { N = finalId.ToString() } },
                { "Date", new Amazon.DynamoDBv2.Model.AttributeValue { S = Tools.TodaysDate()} },
                { "Obsah", new Amazon.DynamoDBv2.Model.AttributeValue { S = textboxObsah.Text } }
            };
            // The key name and value passed here match the "Id" attribute above, with "number" as
            // its type.
            await AWSConnector.AddTableItem("News", itemData, "Id", finalId.ToString(), "number");

            mainWindow.ClearFormLoader();
            this.Dispatcher.Invoke(() =>
            {
                mainWindow.HandleNotification("Success", "Novinka publikována.");
            });
            // Opens the news manager once the item is written, so the new entry can be seen there.
            mainWindow.HandleWorkspace("NewsManager", "Správce novinek");
        }
    }
}
