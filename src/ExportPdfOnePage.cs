/*
 * Turns a single image into a one-page PDF in a fixed destination directory. The author number
 * goes into an EXIF profile on the image and then into the PDF's own metadata through PdfTools.
 * Export must succeed before FileInfo refers to the new file.
 */
using System.Drawing;
using System.IO;

using Common.Functions;

using ImageMagick;

namespace Common.PDF
{
    public class ExportPdfOnePage
    {

        public FileInfo FileInfo { get; private set; }

        private readonly string dest_dir = string.Empty;

        public ExportPdfOnePage(string dest_dir)
        {
            this.dest_dir = dest_dir;
            // Static ImageMagick limit; it affects the whole process.
            ResourceLimits.LimitMemory(new Percentage(80));
        }

        public void Export(Image image, string lang, int author, string surfix = "")
        {
            var fn = string.Format("scan_{0}{1}.pdf", System.DateTime.Now.ToString("ddMMyyyy_HHmmssffff"), surfix);

            if (!Directory.Exists(dest_dir))
            {
                throw new System.Exception("Brak katalogu " + dest_dir + ". Skanowanie jest nie możliwe");
            }

            fn = Path.Combine(dest_dir, fn);

            // Tells ImageMagick to decode the in-memory bytes as JPEG, which matches the format
            // written just below.
            var readSettings = new MagickReadSettings(new ImageMagick.Formats.JpegReadDefines());

            using (var ms = new MemoryStream())
            {
                var exifProfile = new ExifProfile();
                // The author number is written as text into the EXIF OwnerName tag.
                exifProfile.SetValue(ExifTag.OwnerName, author.ToString());

                // A null image fails here with a NullReferenceException before any file is
                // written.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                using (var imgMagick = new MagickImage(ms.ToArray(), readSettings))
                {
                    // The profile has to be attached before Write, or it cannot be part of the
                    // output.
                    imgMagick.SetProfile(exifProfile);
                    imgMagick.Write(fn);
                }
            }

            // Writes the same author, plus the language, into the PDF document info.
            PdfTools.AddPdfInfo(fn, lang, author.ToString());
            FileInfo = new FileInfo(fn);
        }
    }
}
