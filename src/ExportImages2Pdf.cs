/*
 * Converts a list of in-memory images into one multi-page PDF in a fixed destination directory,
 * then stamps the file with author and language metadata. Each image is encoded to JPEG in memory
 * and added to an ImageMagick collection, which writes every image as a page. After a successful
 * Export, FileInfo points at the new file.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using ImageMagick;

namespace Common.PDF
{
    public class ExportImages2Pdf
    {

        public FileInfo FileInfo { get; private set; }

        /// <summary>
        /// Set only by the constructor; Export checks that it exists each time it runs.
        /// </summary>
        private readonly string dest_dir = string.Empty;

        public ExportImages2Pdf(string dest_dir)
        {
            this.dest_dir = dest_dir;
            // ResourceLimits is static, so this limit applies to all later ImageMagick work in the
            // process, not just to this exporter.
            ResourceLimits.LimitMemory(new Percentage(80));
        }

        public void Export(List<Image> images, string lang, int author, string surfix = "")
        {
            // The name holds the day, month and year, then 24-hour time down to ten-thousandths of
            // a second, then the optional suffix.
            var fn = string.Format("scan_{0}{1}.pdf", System.DateTime.Now.ToString("ddMMyyyy_HHmmssffff"), surfix);

            if (!Directory.Exists(dest_dir))
            {
                throw new System.Exception("Brak katalogu " + dest_dir + ". Skanowanie nie możliwe");
            }

            fn = Path.Combine(dest_dir, fn);

            using (var collection = new MagickImageCollection())
            {
                // A null entry throws before Write runs, so no PDF is produced for a partly bad
                // list.
                foreach (var img in images)
                {
                    if (img == null)
                    {
                        throw new System.Exception("Export - img ma wartość null");
                    }
                    using (var ms = new MemoryStream())
                    {
                        // Every image is re-encoded as JPEG whatever its source format, so the
                        // pages are lossy.
                        img.Save(ms, ImageFormat.Jpeg);
                        collection.Add(new MagickImage(ms.ToArray()));
                    }
                }
                collection.Write(fn);
            }
            // AddPdfInfo swallows its own errors, so a failed metadata stamp still leaves the PDF
            // in place.
            PdfTools.AddPdfInfo(fn, lang, author.ToString());
            // Set only after the file is written; if Export throws, it keeps its earlier value.
            FileInfo = new FileInfo(fn);
        }
    }
}
