/*
 * Tests PdfValidator on a file made by ExportImages2Pdf and on hand-written files, each broken in
 * one part. Each case checks the exact message of the exception thrown.
 */
using System;
using System.IO;

using Xunit;

namespace Common.PDF.Tests
{
    public class PdfValidatorTests
    {
        /// <summary>
        /// Makes the hand-written files large enough to pass the size check, so each case below
        /// fails only on the part it changes.
        /// </summary>
        private const string Body = "\n1 0 obj\n<< /Type /Catalog >>\nendobj\n";

        [Fact]
        public void ValidateFile_PassesAGoodPdf()
        {
            using (var validator = new PdfValidator(Input.Pdf(Input.NewDir(), 1)))
            {
                validator.ValidateFile();
            }
        }

        [Theory]
        [InlineData("a.txt", "%PDF-1.4" + Body + "startxref\n9\n%%EOF\n", "PDF file must have .pdf extension")]
        [InlineData("a.pdf", null, "PDF file does not exist")]
        [InlineData("a.pdf", "%PDF-1.4\n%%EOF\n", "Plik jest za mały")]
        [InlineData("a.pdf", "%PDF-2.0" + Body + "startxref\n9\n%%EOF\n", "Invalid PDF file (bad signature: must be %PDF-1.x)")]
        [InlineData("a.pdf", "%PDF-1.4" + Body + "startxref\n9\n", "Invalid PDF file (Missing %%EOF at end of the file)")]
        [InlineData("a.pdf", "%PDF-1.4" + Body + "xref\n9\n%%EOF\n", "Missing startxref at end of the file")]
        public void ValidateFile_RejectsEachBrokenPart(string name, string content, string message)
        {
            var path = Path.Combine(Input.NewDir(), name);
            if (content != null)
            {
                File.WriteAllText(path, content);
            }

            // ThrowsAny, since the validator may throw a subclass of Exception.
            var ex = Assert.ThrowsAny<Exception>(() =>
            {
                using (var validator = new PdfValidator(path))
                {
                    validator.ValidateFile();
                }
            });

            Assert.Equal(message, ex.Message);
        }
    }
}
