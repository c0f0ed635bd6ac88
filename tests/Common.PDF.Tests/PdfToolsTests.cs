/*
 * Tests PdfTools. AddPdfInfo's author and language must be read back by GetAuthor and GetLang, and
 * the getters have fallbacks for a file without the key and for a file that is not a PDF.
 * SetPassword must leave the source untouched and write an AES-128 encrypted copy in a new folder
 * under the temp folder. It must refuse a file restricted by an owner password.
 */
using System;
using System.IO;
using System.Text;

using iTextSharp.text.pdf;

using Xunit;

namespace Common.PDF.Tests
{
    public class PdfToolsTests
    {
        [Fact]
        public void AddPdfInfo_IsReadBackByGetAuthorAndGetLang()
        {
            // A file right in the temp folder, where AddPdfInfo writes its temporary copy.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.Move(Input.Pdf(Input.NewDir(), 2), file);

            PdfTools.AddPdfInfo(file, "it-IT", "99");

            Assert.Equal("99", PdfTools.GetAuthor(file));
            Assert.Equal("it-IT", PdfTools.GetLang(file));
            Assert.Equal(2, Input.PageWidths(file).Length);
        }

        [Fact]
        public void InfoCalls_OnFileWithoutKeyOrUnreadableFile()
        {
            var dir = Input.NewDir();
            var plain = Path.Combine(dir, "plain.pdf");
            // PdfConverter writes this PDF without a language entry, so GetLang gives null.
            Assert.True(PdfConverter.DoConvert(Input.Image(), plain, out _));

            Assert.Null(PdfTools.GetLang(plain));

            var broken = Path.Combine(dir, "broken.pdf");
            File.WriteAllText(broken, "not a pdf");
            // On an unreadable file AddPdfInfo throws nothing and leaves the bytes as they were.
            // The getters then give an empty author and pl-PL.
            PdfTools.AddPdfInfo(broken, "it-IT", "99");

            Assert.Equal("not a pdf", File.ReadAllText(broken));
            Assert.Equal(string.Empty, PdfTools.GetAuthor(broken));
            Assert.Equal("pl-PL", PdfTools.GetLang(broken));
        }

        [Fact]
        public void SetPassword_EncryptsACopyThatOpensOnlyWithThePassword()
        {
            var file = Input.Pdf(Input.NewDir(), 2);
            var before = File.ReadAllBytes(file);

            var copy = PdfTools.SetPassword(file, "tajne");

            Assert.NotEqual(Path.GetDirectoryName(file), Path.GetDirectoryName(copy));
            // The copy lies one folder below the temp folder. TrimEnd drops the trailing slash
            // that GetTempPath gives on Linux.
            Assert.Equal(Path.GetTempPath().TrimEnd('/'), Path.GetDirectoryName(Path.GetDirectoryName(copy)));
            Assert.Equal(before, File.ReadAllBytes(file));
            Assert.Throws<BadPasswordException>(() => new PdfReader(copy));
            var reader = new PdfReader(copy, Encoding.UTF8.GetBytes("tajne"));
            Assert.Equal(2, reader.NumberOfPages);
            Assert.True(reader.IsEncrypted());
            Assert.Equal(PdfWriter.ENCRYPTION_AES_128 | PdfWriter.DO_NOT_ENCRYPT_METADATA, reader.GetCryptoMode());
        }

        [Fact]
        public void SetPassword_RefusesRestrictedFile()
        {
            var restricted = Input.Restricted(Input.Pdf(Input.NewDir(), 1));

            var ex = Assert.Throws<Exception>(() => PdfTools.SetPassword(restricted, "tajne"));

            Assert.Equal("Nie można ustawić hasła do pliku ponieważ plik jest zabezpieczony", ex.Message);
        }
    }
}
