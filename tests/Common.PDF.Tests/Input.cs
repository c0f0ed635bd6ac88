using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

using iTextSharp.text.pdf;

namespace Common.PDF.Tests
{
    /// <summary>
    /// Inputs the tests make at run time: folders, grey-gradient bitmaps and PDFs.
    /// </summary>
    internal static class Input
    {
        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "Common.PDF.Tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A left-to-right gradient from black to white; written to PDF, 72 pixels make one inch.
        /// </summary>
        public static Bitmap Image(int width = 72, int height = 72)
        {
            var bmp = new Bitmap(width, height);
            for (var x = 0; x < width; x++)
            {
                var v = x * 255 / (width - 1);
                for (var y = 0; y < height; y++)
                {
                    bmp.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            }
            return bmp;
        }

        /// <summary>
        /// A PDF written by ExportImages2Pdf, author 7 and language en-GB; page i is (i + 1) inches wide.
        /// </summary>
        public static string Pdf(string dir, int pages)
        {
            var export = new ExportImages2Pdf(dir);
            export.Export(Enumerable.Range(1, pages).Select(i => (Image)Image(72 * i)).ToList(), "en-GB", 7);
            return export.FileInfo.FullName;
        }

        public static float[] PageWidths(string file)
        {
            var reader = new PdfReader(file);
            return Enumerable.Range(1, reader.NumberOfPages).Select(i => reader.GetPageSize(i).Width).ToArray();
        }

        /// <summary>
        /// Sets or clears the immutable flag, which refuses writing even to root (tests run as root).
        /// </summary>
        public static void Immutable(string file, bool on)
        {
            using (var chattr = Process.Start("chattr", new[] { on ? "+i" : "-i", file }))
            {
                chattr.WaitForExit();
                if (chattr.ExitCode != 0)
                {
                    throw new InvalidOperationException("chattr failed on " + file);
                }
            }
        }

        /// <summary>
        /// A copy of file that opens without a password but is restricted by an owner password.
        /// </summary>
        public static string Restricted(string file)
        {
            var restricted = Path.Combine(Path.GetDirectoryName(file), "restricted.pdf");
            using (var fs = new FileStream(restricted, FileMode.Create))
            {
                var stamper = new PdfStamper(new PdfReader(file), fs);
                stamper.SetEncryption(null, Encoding.UTF8.GetBytes("owner"), PdfWriter.ALLOW_PRINTING, PdfWriter.ENCRYPTION_AES_128);
                stamper.Close();
            }
            return restricted;
        }
    }
}
