/*
 * Tests the converters between PDFs and images on files made by Input. They cover page images
 * rendered at a given dpi, one bitmap written as a one-page PDF, a PDF rescanned into a new
 * timestamped file, and a list of bitmaps written as pages. Each failure case checks that the call
 * returns false and gives a non-empty or exact error text; for the rescan it also checks for an
 * empty file name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using iTextSharp.text.pdf;

using Xunit;

namespace Common.PDF.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void Pdf2ImageConverter_GivesOneBilevelImagePerPageSizedByDpi()
        {
            var pdf = Input.Pdf(Input.NewDir(), 2);

            var images = Pdf2ImageConverter.DoConvert(100, pdf);

            // Input.Pdf makes page i (counting from 0) i+1 inches wide and one inch tall. At 100
            // dpi one inch is 100 pixels, so the pages are 100×100 and 200×100.
            Assert.Equal(new[] { new Size(100, 100), new Size(200, 100) }, images.Select(i => i.Size));
            var bmp = (Bitmap)images[0];
            // The source row is a black-to-white gradient. A pixel between 64 and 192 would mean
            // grey survived, so requiring near black or near white checks that the output is
            // bilevel.
            for (var x = 0; x < bmp.Width; x++)
            {
                var v = bmp.GetPixel(x, bmp.Height / 2).R;
                Assert.True(v < 64 || v > 192, "mid grey " + v + " at x " + x);
            }
        }

        [Fact]
        public void DoConvertImage_WritesFileOrReportsError()
        {
            var file = Path.Combine(Input.NewDir(), "one.pdf");

            Assert.True(PdfConverter.DoConvert(Input.Image(), file, out var err));
            Assert.Equal(string.Empty, err);
            Assert.Single(Input.PageWidths(file));

            Assert.False(PdfConverter.DoConvert(Input.Image(), Path.Combine(Input.NewDir(), "missing", "one.pdf"), out err));
            Assert.NotEmpty(err);
        }

        [Fact]
        public void DoConvertPdf_RescansEveryPageAt500Dpi()
        {
            var pdf = Input.Pdf(Input.NewDir(), 2);
            var dest = Input.NewDir();

            // The source can't be opened for writing, as with a read-only file.
            Input.Immutable(pdf, true);
            bool converted;
            string err, file_name;
            // The flag is cleared in finally so that a failing conversion still leaves the temp
            // file deletable.
            try
            {
                converted = PdfConverter.DoConvert(pdf, dest, out err, out file_name);
            }
            finally
            {
                Input.Immutable(pdf, false);
            }

            Assert.True(converted, err);
            Assert.Equal(string.Empty, err);
            Assert.Equal(dest, Path.GetDirectoryName(file_name));
            Assert.Matches(@"^scan_\d{8}_\d{6}\.pdf$", Path.GetFileName(file_name));
            var reader = new PdfReader(file_name);
            Assert.Equal(2, reader.NumberOfPages);
            // Takes the first image XObject of page one. That page is one inch wide, so a 500-dpi
            // rescan gives an image 500 pixels wide.
            var xobjects = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            var image = (PdfDictionary)PdfReader.GetPdfObject(xobjects.Get(xobjects.Keys.First()));
            Assert.Equal(500, image.GetAsNumber(PdfName.Width).IntValue);
        }

        [Fact]
        public void DoConvertPdf_FailsOnMissingSourceOrFailedWrite()
        {
            var dir = Input.NewDir();

            Assert.False(PdfConverter.DoConvert(Path.Combine(dir, "missing.pdf"), dir, out var err, out var file_name));
            Assert.NotEmpty(err);
            Assert.Equal(string.Empty, file_name);

            Assert.False(PdfConverter.DoConvert(Input.Pdf(dir, 1), Path.Combine(dir, "missing"), out err, out file_name));
            Assert.NotEmpty(err);
            Assert.Equal(string.Empty, file_name);
        }

        [Fact]
        public void DoConvertBitmaps_WritesOnePagePerBitmapOrRefusesNull()
        {
            var dest = Input.NewDir();

            Assert.True(PdfConverter.DoConvert(new List<Bitmap> { Input.Image(), Input.Image(), Input.Image() }, dest, out var err, out var file_name));
            Assert.Equal(3, Input.PageWidths(file_name).Length);

            Assert.False(PdfConverter.DoConvert(new List<Bitmap> { Input.Image(), null }, Input.NewDir(), out err, out file_name));
            // The exact message for a null bitmap, the same one ExportImages2Pdf throws.
            Assert.Equal("Export - img ma wartość null", err);
        }
    }
}
