using System;
using System.Windows.Controls;

namespace Centurion_v1._0
{
    /// <summary>
    /// Wraps the save dialog. It reports the outcome through events rather than a return value, and
    /// exactly one of the two events fires per prompt.
    /// </summary>
    public class SaveFileConstructor
    {
        public event EventHandler<string> SavingConfirmed;
        public event EventHandler SavingCancelled;

        public string Filter { get; set; }

        public string FileName { get; set; }

        public void PromptSavingFile()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Title = "Uložit dokument";
            // Filter is put in front as-is, so it must end with "|" (e.g. "PDF (*.pdf)|*.pdf|") to
            // keep the pairs intact. A null Filter leaves only the all-files entry.
            dlg.Filter = Filter + "Všechny soubory (*.*)|*.*"; // Filter files by extension
            dlg.FileName = FileName;

            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Reached only when ShowDialog returned true. False and null both go to the cancel
                // branch.
                string filePath = dlg.FileName;

                // Trigger the SavingConfirmed event with the selected file path
                SavingConfirmed?.Invoke(this, filePath);
            }
            else
            {
                // Trigger the SavingCancelled event if dialog is cancelled
                SavingCancelled?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Same pattern for picking an existing file. The same rule applies to Filter, which must end
    /// with "|".
    /// </summary>
    public class OpenFileConstructor
    {
        public event EventHandler<string> LocationConfirmed;
        public event EventHandler PromptCancelled;

        public string Filter { get; set; }

        public void PromptOpeningFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Title = "Vyberte soubor";
            dlg.Filter = Filter + "Všechny soubory (*.*)|*.*"; // Filter files by extension

            // Show open file dialog box
            var result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                string filePath = dlg.FileName;

                // Trigger the LocationConfirmed event with the selected file path
                LocationConfirmed?.Invoke(this, filePath);
            }
            else
            {
                // Trigger the PromptCancelled event if dialog is cancelled
                PromptCancelled?.Invoke(this, EventArgs.Empty);
            }
        }

    }



}
