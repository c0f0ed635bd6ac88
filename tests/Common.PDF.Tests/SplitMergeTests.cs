/*
 * Tests PdfMerger and PdfSpliter with PDFs from Input, whose page i (counting from 0) is i+1
 * inches wide. Merge must keep pages in list order. SplitPdf must write one PDF per page, copy a
 * one-page PDF, convert an image, and report unsupported or owner-restricted files. SplitPdfExt
 * must copy a PDF whole. One PdfSpliter gathers Files and Errors across calls, and IsOk turns
 * false once an error is reported.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

using Xunit;

namespace Common.PDF.Tests
{
    public class SplitMergeTests
    {
        [Fact]
        public void Merge_KeepsAllPagesInListOrder()
        {
            var dir = Input.NewDir();
            var two = Input.Pdf(dir, 2);
            var one = Input.Pdf(dir, 1);
            var output = Path.Combine(dir, "merged.pdf");

            PdfMerger.Merge(new List<string> { two, one }, output);

            // The two-page file gives pages of 72 and 144 points, and the one-page file gives 72,
            // in that order.
            Assert.Equal(new[] { 72f, 144f, 72f }, Input.PageWidths(output));
        }

        [Fact]
        public void SplitPdf_WritesOneStampedFilePerPage()
        {
            var dir = Input.NewDir();
            var spliter = new PdfSpliter();

            // The author comes back as 1, the last argument, not 11.
            spliter.SplitPdf(dir, Input.Pdf(Input.NewDir(), 3), "pl-PL", 11, 1);

            Assert.True(spliter.IsOk);
            Assert.Equal(3, spliter.Files.Count);
            for (var i = 0; i < 3; i++)
            {
                // Source page i is i+1 inches of 72 points, so file i holds one page of that
                // width.
                Assert.Equal(new[] { 72f * (i + 1) }, Input.PageWidths(spliter.Files[i]));
                Assert.Equal("1", PdfTools.GetAuthor(spliter.Files[i]));
                Assert.Equal("pl-PL", PdfTools.GetLang(spliter.Files[i]));
            }
        }

        [Fact]
        public void SplitPdf_CopiesOnePagePdfAndConvertsImages()
        {
            var dir = Input.NewDir();
            var source = Input.NewDir();
            // An upper-case extension is still taken as an image.
            var png = Path.Combine(source, "page.PNG");
            Input.Image().Save(png, ImageFormat.Png);
            var spliter = new PdfSpliter();

            spliter.SplitPdf(dir, Input.Pdf(source, 1), "cs-CZ", 12, 3);
            spliter.SplitPdf(dir, png, "cs-CZ", 13, 3);

            Assert.True(spliter.IsOk);
            Assert.Equal(2, spliter.Files.Count);
            foreach (var file in spliter.Files)
            {
                Assert.Equal(dir, Path.GetDirectoryName(file));
                Assert.Single(Input.PageWidths(file));
                Assert.Equal("3", PdfTools.GetAuthor(file));
                Assert.Equal("cs-CZ", PdfTools.GetLang(file));
            }
        }

        [Fact]
        public void SplitPdf_ReportsUnsupportedAndRestrictedFiles()
        {
            var dir = Input.NewDir();
            var txt = Path.Combine(dir, "notes.txt");
            File.WriteAllText(txt, "text");
            var spliter = new PdfSpliter();

            spliter.SplitPdf(dir, txt, "pl-PL", 14, 1);

            Assert.False(spliter.IsOk);
            Assert.Equal(new[] { "Nieobsługiwany format pliku: " + txt }, spliter.Errors);

            spliter = new PdfSpliter();
            // An owner-restricted source gives no file and two errors: first PdfSpliter's own
            // message, then the text that PdfPage.CopyTo throws.
            spliter.SplitPdf(Input.NewDir(), Input.Restricted(Input.Pdf(dir, 2)), "pl-PL", 15, 1);

            Assert.False(spliter.IsOk);
            Assert.Empty(spliter.Files);
            Assert.Equal(2, spliter.Errors.Count);
            Assert.StartsWith("Plik zabezpieczony hasłem.", spliter.Errors[0]);
            Assert.Contains("PdfReader is not opened with owner password", spliter.Errors[1]);
        }

        [Fact]
        public void SplitPdfExt_CopiesPdfWholeAndConvertsImages()
        {
            var dir = Input.NewDir();
            var source = Input.NewDir();
            var jpg = Path.Combine(source, "page.jpeg");
            Input.Image().Save(jpg, ImageFormat.Jpeg);
            var spliter = new PdfSpliter();

            spliter.SplitPdfExt(dir, Input.Pdf(source, 2), "pl-PL", 16, 1);
            spliter.SplitPdfExt(dir, jpg, "pl-PL", 17, 1);

            Assert.True(spliter.IsOk);
            // A whole PDF is named scan_, eight digits, an underscore, six digits, then the first
            // number passed.
            Assert.Matches(@"^scan_\d{8}_\d{6}_16\.pdf$", Path.GetFileName(spliter.Files[0]));
            Assert.Equal(2, Input.PageWidths(spliter.Files[0]).Length);
            Assert.Single(Input.PageWidths(spliter.Files[1]));
            // The image file's author is again the last argument, 1.
            Assert.Equal("1", PdfTools.GetAuthor(spliter.Files[1]));

            // This .bmp file was never written, so Errors gets exactly one entry, since the
            // earlier calls added none.
            spliter.SplitPdfExt(dir, Path.Combine(source, "page.bmp"), "pl-PL", 18, 1);
            Assert.False(spliter.IsOk);
            Assert.Single(spliter.Errors);
        }
    }
}
