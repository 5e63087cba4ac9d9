/*
 * Writes small PDFs with iText, each holding one or two fixed paragraphs: a test file, a file at a
 * given path, or bytes kept in memory. Each method writes inside nested using blocks, so the PDF
 * is finished before the success notice. Any exception is caught, printed to the console and
 * reported through MainWindow.HandleNotification on the window's dispatcher. An inner exception
 * gets its own second notice. None of the methods rethrow, so callers learn of failure only
 * through these notices.
 */
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Centurion_v1._0.Centurion.App
{
    class PDFConstructor
    {
        public static void CreateTestPDF(string outputPath, string filename)
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            // The parts are joined with no separator, so outputPath must end in one; for example
            // "out\" and "test" give "out\test.pdf".
            var outputPathFull = outputPath + filename + ".pdf";

            /* Print something when a file is selected. */

            try
            {
                // Leaving the using blocks disposes the PdfDocument, which finishes the file; an
                // exception anywhere inside skips the success notice.
                using (var writer = new PdfWriter(outputPathFull))
                using (var pdfDoc = new PdfDocument(writer))
                {
                    var document = new Document(pdfDoc);
                    document.Add(new Paragraph("Hello, this is a live test from Centurion app!"));
                }

                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Success", "Test PDF " + filename + ".pdf created.");
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);

                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.Message);
                });

                // The inner exception's message is reported as a separate error notice after the
                // outer one.
                if (ex.InnerException != null)
                {
                    Console.WriteLine("Inner Exception: " + ex.InnerException.Message);

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.InnerException.Message);
                    });
                }
            }
        }

        /// <summary>
        /// filepath is used exactly as given, both as the output location and as the second
        /// paragraph of the document.
        /// </summary>
        public static void CreateNewPDF(string filepath)
        {

            var mainWindow = Application.Current.MainWindow as MainWindow;

            try
            {
                using (var writer = new PdfWriter(filepath))
                using (var pdfDoc = new PdfDocument(writer))
                {
                    var document = new Document(pdfDoc);
                    document.Add(new Paragraph("Hello, this document has been created in:"));
                    document.Add(new Paragraph(filepath));
                }

                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Success", "New PDF created.");
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                
                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.Message);
                });

                if (ex.InnerException!=null)
                {
                    Console.WriteLine("Inner Exception: " + ex.InnerException.Message);

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.InnerException.Message);
                    });
                }
            }
        }

        /// <summary>
        /// Returns the PDF as bytes instead of writing a file. Because failures are only reported,
        /// a failed build still returns whatever bytes reached the stream, possibly none.
        /// </summary>
        public static byte[] CreateNewPDFByteFile(string text)
        {

            // Create a new PDF file in memory
            var memoryStream = new System.IO.MemoryStream();
            var mainWindow = Application.Current.MainWindow as MainWindow;

            try
            {
                using (var writer = new PdfWriter(memoryStream))
                using (var pdfDoc = new PdfDocument(writer))
                {
                    var document = new Document(pdfDoc);
                    document.Add(new Paragraph("Hello, this document has been created for:"));
                    document.Add(new Paragraph(text));
                }

                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Success", "New PDF created.");
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);

                mainWindow.Dispatcher.Invoke(() =>
                {
                    (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.Message);
                });

                if (ex.InnerException != null)
                {
                    Console.WriteLine("Inner Exception: " + ex.InnerException.Message);

                    mainWindow.Dispatcher.Invoke(() =>
                    {
                        (Application.Current.MainWindow as MainWindow).HandleNotification("Error", "PDF Constructor error: " + ex.InnerException.Message);
                    });
                }
            }

            // Read the PDF file as a byte array
            byte[] result = memoryStream.ToArray();
            // MemoryStream.ToArray is valid even after the writer has closed the stream, so the
            // copy is taken first and the stream disposed afterwards.
            memoryStream.Dispose();

            return result;
        }
    }
}
