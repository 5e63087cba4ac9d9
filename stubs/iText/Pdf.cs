// Stand-in for iText 7 (not served by any registry here): the members PDFConstructor calls
// (PdfWriter over a path or a stream, PdfDocument, Document.Add, Paragraph). The real PDF is written
// by the served package iTextSharp.LGPLv2.Core.
using System;
using System.IO;
using Lgpl = iTextSharp.text;

namespace iText.Kernel.Pdf
{
    public class PdfWriter : IDisposable
    {
        internal readonly Stream Stream;

        public PdfWriter(string path) : this(new FileStream(path, FileMode.Create, FileAccess.Write)) { }

        public PdfWriter(Stream stream) { Stream = stream; }

        public void Dispose() { Stream.Dispose(); }
    }

    public class PdfDocument : IDisposable
    {
        internal readonly Lgpl.Document Document = new Lgpl.Document();

        public PdfDocument(PdfWriter writer)
        {
            Lgpl.pdf.PdfWriter.GetInstance(Document, writer.Stream).CloseStream = false;
            Document.Open();
        }

        public void Dispose() { Document.Close(); }
    }
}

namespace iText.Layout
{
    public class Document
    {
        private readonly iText.Kernel.Pdf.PdfDocument pdfDocument;

        public Document(iText.Kernel.Pdf.PdfDocument pdfDocument) { this.pdfDocument = pdfDocument; }

        public Document Add(Element.Paragraph paragraph)
        {
            pdfDocument.Document.Add(new Lgpl.Paragraph(paragraph.Text));
            return this;
        }
    }
}

namespace iText.Layout.Element
{
    public class Paragraph
    {
        internal readonly string Text;

        public Paragraph(string text) { Text = text; }
    }
}
