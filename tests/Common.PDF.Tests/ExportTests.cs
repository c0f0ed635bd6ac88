/*
 * Tests ExportImages2Pdf and ExportPdfOnePage. Each writes its images as pages into the given
 * folder, stores the number given as author and the culture as language, and throws if the folder
 * is missing. The multi-page export also refuses a null image and leaves no file behind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;

using Xunit;

namespace Common.PDF.Tests
{
    public class ExportTests
    {
        [Fact]
        public void ExportImages2Pdf_WritesOnePagePerImageWithAuthorAndLang()
        {
            var dir = Input.NewDir();
            var export = new ExportImages2Pdf(dir);

            export.Export(new List<Image> { Input.Image(), Input.Image(144) }, "de-DE", 42, "_x");

            Assert.Equal(dir, export.FileInfo.DirectoryName);
            // The name is scan_, eight digits, an underscore, ten digits, then the suffix passed
            // last.
            Assert.Matches(new Regex(@"^scan_\d{8}_\d{10}_x\.pdf$"), export.FileInfo.Name);
            // 72 pixels make one inch, so the 72- and 144-pixel-wide images give pages 72 and 144
            // points wide.
            Assert.Equal(new[] { 72f, 144f }, Input.PageWidths(export.FileInfo.FullName));
            Assert.Equal("42", PdfTools.GetAuthor(export.FileInfo.FullName));
            Assert.Equal("de-DE", PdfTools.GetLang(export.FileInfo.FullName));
        }

        [Fact]
        public void ExportImages2Pdf_RefusesMissingDirAndNullImage()
        {
            var missing = Path.Combine(Input.NewDir(), "missing");
            var ex = Assert.Throws<Exception>(() => new ExportImages2Pdf(missing).Export(new List<Image> { Input.Image() }, "pl-PL", 1));
            Assert.StartsWith("Brak katalogu " + missing, ex.Message);

            var dir = Input.NewDir();
            ex = Assert.Throws<Exception>(() => new ExportImages2Pdf(dir).Export(new List<Image> { Input.Image(), null }, "pl-PL", 1));
            Assert.Equal("Export - img ma wartość null", ex.Message);
            // The folder stays empty after the null image stops the export.
            Assert.Empty(Directory.GetFiles(dir));
        }

        [Fact]
        public void ExportPdfOnePage_WritesOnePageWithAuthorAndLang()
        {
            var dir = Input.NewDir();
            var export = new ExportPdfOnePage(dir);

            export.Export(Input.Image(), "fr-FR", 5);

            Assert.Equal(dir, export.FileInfo.DirectoryName);
            Assert.Single(Input.PageWidths(export.FileInfo.FullName));
            Assert.Equal("5", PdfTools.GetAuthor(export.FileInfo.FullName));
            Assert.Equal("fr-FR", PdfTools.GetLang(export.FileInfo.FullName));

            Assert.Throws<Exception>(() => new ExportPdfOnePage(Path.Combine(dir, "missing")).Export(Input.Image(), "fr-FR", 5));
        }
    }
}
