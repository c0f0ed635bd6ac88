// Stand-in for iText 7's PdfDocument, PdfPage and PdfDocumentInfo (iText.Kernel.Pdf, not served
// by NuGet here). A document on a reader reads; one on a writer copies pages in through
// iTextSharp.LGPLv2.Core's PdfCopy and writes its info when closed; one on a reader and a writer
// stamps the reader's file into the writer, encrypted as the writer's properties say.
using System;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace iText.Kernel.Pdf
{
    public class PdfDocument
    {
        private readonly PdfReader reader;
        private readonly Document document;
        private readonly PdfStamper stamper;
        private readonly PdfDocumentInfo info;

        internal readonly PdfCopy Copy;

        public PdfDocument(PdfReader reader)
        {
            this.reader = reader;
            info = new PdfDocumentInfo(reader.Reader.Info);
        }

        public PdfDocument(PdfWriter writer)
        {
            document = new Document();
            Copy = new PdfCopy(document, writer.Stream);
            document.Open();
            info = new PdfDocumentInfo(new Dictionary<string, string>());
        }

        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            this.reader = reader;
            // Info set through GetDocumentInfo on a document with a reader and a writer never
            // reaches the stamper, so Close does not write it. This differs from iText 7, which
            // writes the changed info.
            info = new PdfDocumentInfo(reader.Reader.Info);
            stamper = new PdfStamper(reader.Reader, writer.Stream);

            var properties = writer.Properties;
            if (properties.Encrypted)
            {
                stamper.SetEncryption(properties.UserPassword, properties.OwnerPassword, properties.Permissions, properties.EncryptionAlgorithm);
            }
        }

        /// <summary>
        /// This works only with a reader. On a document made with a writer alone it throws, while
        /// iText 7 counts the pages added.
        /// </summary>
        public int GetNumberOfPages()
        {
            return reader.Reader.NumberOfPages;
        }

        public PdfPage GetPage(int pageNum)
        {
            return new PdfPage(reader, pageNum);
        }

        public void AddPage(PdfPage page)
        {
            Copy.AddPage(page.Imported);
        }

        public PdfDocumentInfo GetDocumentInfo()
        {
            return info;
        }

        public void Close()
        {
            if (document != null)
            {
                foreach (var entry in info.Entries)
                {
                    document.AddHeader(entry.Key, entry.Value);
                }
                document.Close();
            }
            stamper?.Close();
            reader?.Close();
        }
    }

    public class PdfPage
    {
        private readonly PdfReader reader;
        private readonly int number;

        internal readonly PdfImportedPage Imported;

        internal PdfPage(PdfReader reader, int number)
        {
            this.reader = reader;
            this.number = number;
        }

        private PdfPage(PdfImportedPage imported)
        {
            Imported = imported;
        }

        public PdfPage CopyTo(PdfDocument toDocument)
        {
            if (!reader.IsOpenedWithFullPermission())
            {
                throw new InvalidOperationException("PdfReader is not opened with owner password");
            }
            return new PdfPage(toDocument.Copy.GetImportedPage(reader.Reader, number));
        }
    }

    public class PdfDocumentInfo
    {
        internal readonly Dictionary<string, string> Entries;

        internal PdfDocumentInfo(IDictionary<string, string> entries)
        {
            Entries = new Dictionary<string, string>(entries);
        }

        public void SetAuthor(string author)
        {
            Entries["Author"] = author;
        }

        public void SetMoreInfo(string key, string value)
        {
            Entries[key] = value;
        }

        public string GetAuthor()
        {
            return GetMoreInfo("Author");
        }

        public string GetMoreInfo(string key)
        {
            return Entries.TryGetValue(key, out var value) ? value : null;
        }
    }
}
