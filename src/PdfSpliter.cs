/*
 * Splits PDFs into one-page files, or copies them whole, and converts single images into one-page
 * PDFs, all in a target directory. Results build up on the instance: Files collects every path
 * written, and Errors collects every failure message. Neither method throws; a failure sets IsOk
 * to false, and nothing sets it back to true. Because of this, reusing one instance mixes results
 * from several inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using iText.Kernel.Pdf;

namespace Common.PDF
{
    public class PdfSpliter
    {
        /// <summary>
        /// Raw exception messages, plus an explanation added first for password-protected PDFs.
        /// </summary>
        public List<string> Errors { get; private set; }
        /// <summary>
        /// Paths created so far, including those from a call that failed partway through.
        /// </summary>
        public List<string> Files { get; private set; }
        public bool IsOk { get; private set; } = true;

        public PdfSpliter()
        {
            Errors = new List<string>();
            Files = new List<string>();
        }

        /// <summary>
        /// Wycięcie z dokumentu pdf każdej strony
        /// </summary>
        /// <param name="pdf_file"></param>
        /// <param name="dir"></param>
        /// <param name="lang"></param>
        /// <param name="n"></param>
        public void SplitPdf(string dir, string pdf_file, string lang, int n, int? author = null)
        {
            // The extension decides the branch, and the comparison ignores case.
            var file = new FileInfo(pdf_file);
            try
            {
                var surfix = string.Empty;

                switch (file.Extension.ToLower())
                {
                    case ".pdf":
                        // The reader opens the source, which stays open until every page has been
                        // copied.
                        PdfDocument pdfDocSrc = new(new PdfReader(pdf_file));

                        var pages = pdfDocSrc.GetNumberOfPages();

                        // A one-page PDF is copied as it is, then the copy is stamped with the
                        // author and language.
                        if (pages == 1)
                        {
                            // hh is 12-hour time with no AM/PM marker. n and the page number are
                            // joined with no separator, so n=3 on page 12 ends in "_312".
                            var file_name = Path.Combine(dir, string.Format("scan_{0}_{1}_{2}{3}.pdf", DateTime.Now.ToString("ddMMyyyy"), DateTime.Now.ToString("hhmmss"), n, 1));

                            // File.Copy does not overwrite, so an existing target throws and is
                            // reported through Errors.
                            File.Copy(pdf_file, file_name);

                            var pdfDocumentInfoSrc = pdfDocSrc.GetDocumentInfo();
                            pdfDocumentInfoSrc.SetAuthor(author.ToString());
                            pdfDocumentInfoSrc.SetMoreInfo("Lang", lang);
                            pdfDocSrc.Close();
                            // The copy on disk is rewritten with the author and language; author
                            // null gives an empty author string.
                            PdfTools.AddPdfInfo(file_name, lang, author.ToString());

                            Files.Add(file_name);
                            return;
                        }

                        // Each page is written to its own file named with its 1-based page index.
                        for (int i = 1; i <= pages; i++)
                        {
                            var file_name = Path.Combine(dir, string.Format("scan_{0}_{1}_{2}{3}.pdf", DateTime.Now.ToString("ddMMyyyy"), DateTime.Now.ToString("hhmmss"), n, i));
                            PdfDocument pdfDoc = new(new PdfWriter(file_name));

                            pdfDoc.AddPage(pdfDocSrc.GetPage(i).CopyTo(pdfDoc));

                            var pdfDocumentInfo = pdfDoc.GetDocumentInfo();
                            pdfDocumentInfo.SetAuthor(author.ToString());
                            pdfDocumentInfo.SetMoreInfo("Lang", lang);
                            // Closing the writer finishes the one-page file before its path is
                            // recorded.
                            pdfDoc.Close();

                            Files.Add(file_name);
                        }
                        pdfDocSrc.Close();
                        break;
                    case ".jpg":
                    case ".jpeg":
                    case ".tif":
                    case ".tiff":
                    case ".png":
                        var img = new Bitmap(file.FullName);

                        var export = new ExportPdfOnePage(dir);

                        // Images with no author get -1, which is stamped as "-1".
                        var authorInteger = author ?? -1;

                        export.Export(img, lang, authorInteger, surfix);
                        img.Dispose();
                        Files.Add(export.FileInfo.FullName);
                        break;
                    default:
                        // The catch below turns this into an Errors entry and IsOk=false.
                        throw new System.Exception("Nieobsługiwany format pliku: " + file.FullName);
                }

            }
            catch (Exception ex)
            {
                // Files written before the failure stay on disk and in Files.
                IsOk = false;

                // iText's message for a PDF without owner-password access gets a readable notice
                // added before the raw text.
                if (ex.Message.Contains("PdfReader is not opened with owner password"))
                {
                    Errors.Add("Plik zabezpieczony hasłem.\nZabezpieczenie ogranicza możliwość pracy z plikiem.\nProszę usunąć zabezpieczenie z pliku.\n");
                }

                Errors.Add(ex.Message);
            }
        }

        /// <summary>
        /// Skopiowanie z dokumentu pdf
        /// </summary>
        /// <param name="pdf_file"></param>
        /// <param name="dir"></param>
        /// <param name="lang"></param>
        /// <param name="n"></param>
        /// <param name="author"></param>
        public void SplitPdfExt(string dir, string pdf_file, string lang, int n, int? author = null)
        {
            // Like SplitPdf, but a PDF is copied whole, with no splitting and no metadata
            // stamping.
            var file = new FileInfo(pdf_file);
            try
            {
                var surfix = string.Empty;

                switch (file.Extension.ToLower())
                {
                    case ".pdf":
                        // One file per input, so the name carries n but no page number.
                        string file_name = Path.Combine(dir, string.Format("scan_{0}_{1}_{2}.pdf", DateTime.Now.ToString("ddMMyyyy"), DateTime.Now.ToString("hhmmss"), n));
                        // FileInfo.CopyTo without overwrite throws when the target exists, which
                        // is then reported through Errors.
                        file.CopyTo(file_name);
                        Files.Add(file_name);
                        break;
                    case ".jpg":
                    case ".jpeg":
                    case ".tif":
                    case ".tiff":
                    case ".png":
                        var img = new Bitmap(file.FullName);

                        var export = new ExportPdfOnePage(dir);

                        var authorInteger = author ?? -1;

                        export.Export(img, lang, authorInteger, surfix);
                        img.Dispose();
                        Files.Add(export.FileInfo.FullName);
                        break;
                    default:
                        throw new System.Exception("Nieobsługiwany format pliku: " + file.FullName);
                }

            }
            catch (Exception ex)
            {
                IsOk = false;
                Errors.Add(ex.Message);
            }
        }
    }
}
