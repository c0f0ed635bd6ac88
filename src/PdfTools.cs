/*
 * Reads and writes PDF document metadata (author and a custom "Lang" entry) and makes a
 * password-protected copy of a PDF. AddPdfInfo rewrites a file in place through a temporary copy
 * and hides any failure. The getters return fallback values instead of throwing. SetPassword
 * leaves the original untouched and returns the path of the encrypted copy.
 */
using System;
using System.IO;
using System.Text;

using iText.Kernel.Pdf;

namespace Common.PDF
{
    public static class PdfTools
    {
        public static void AddPdfInfo(string file, string lang, string author)
        {
            try
            {
                var fileInfo = new FileInfo(file);
                // The GUID prefix keeps concurrent calls on same-named files from sharing a temp
                // path.
                var outFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + fileInfo.Name);

                PdfDocument pdfDocSrc = new(new PdfReader(file));
                PdfDocument pdfDocumentTmp = new(new PdfWriter(outFile));

                // Pages are copied one by one because the metadata can only be written through a
                // document opened for writing.
                for (int i = 1; i <= pdfDocSrc.GetNumberOfPages(); i++)
                {
                    pdfDocumentTmp.AddPage(pdfDocSrc.GetPage(i).CopyTo(pdfDocumentTmp));
                }

                var pdfDocumentInfo = pdfDocumentTmp.GetDocumentInfo();

                pdfDocumentInfo.SetAuthor(author);
                pdfDocumentInfo.SetMoreInfo("Lang", lang);

                // Both documents must be closed before the copy, since the reader still holds the
                // source file open.
                pdfDocumentTmp.Close();
                pdfDocSrc.Close();

                // Overwrites the original with the stamped version, then removes the temp file.
                File.Copy(outFile, file, true);
                File.Delete(outFile);
            }
            catch
            {

            }
        }
        public static string GetAuthor(string file)
        {
            try
            {
                var reader = new PdfReader(file);

                var pdfDoc = new PdfDocument(reader);
                var author = pdfDoc.GetDocumentInfo().GetAuthor();

                reader.Close();
                pdfDoc.Close();
                return author;
            }
            catch
            {
                // Unreadable or locked files give an empty author.
                return string.Empty;
            }
        }
        public static string GetLang(string file)
        {
            try
            {
                var reader = new PdfReader(file);

                var pdfDoc = new PdfDocument(reader);
                var lang = pdfDoc.GetDocumentInfo().GetMoreInfo("Lang");

                reader.Close();
                pdfDoc.Close();
                return lang;
            }
            catch
            {
                // Any read failure falls back to Polish as the language.
                return "pl-PL";
            }
        }
        public static string SetPassword(string file, string pass)
        {
            var orginalFile = new FileInfo(file);
            // A fresh GUID folder lets the copy keep the original file name without clashing.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Directory.CreateDirectory(dir);

            var tempFile = Path.Combine(dir, orginalFile.Name);
            orginalFile.CopyTo(tempFile);

            var bytePass = Encoding.UTF8.GetBytes(pass);

            var reader = new PdfReader(file);

            var pdfSrc = new PdfDocument(reader);

            // Without full permissions the existing protection could not be replaced, so the call
            // stops here.
            if (!reader.IsOpenedWithFullPermission())
            {
                pdfSrc.Close();
                throw new Exception("Nie można ustawić hasła do pliku ponieważ plik jest zabezpieczony");
            }

            // The same password is used for user and owner; printing is allowed and metadata
            // stays unencrypted.
            var writeProperties = new WriterProperties().SetStandardEncryption(bytePass, bytePass, EncryptionConstants.ALLOW_PRINTING, EncryptionConstants.ENCRYPTION_AES_128 | EncryptionConstants.DO_NOT_ENCRYPT_METADATA);

            // The writer targets the temp copy, so the encrypted output replaces the copy made
            // above.
            var writer = new PdfWriter(tempFile, writeProperties);
            pdfSrc.Close();

            // Reopens the source with the encrypting writer; closing it writes the protected PDF.
            var pdfDoc = new PdfDocument(new PdfReader(file), writer);

            pdfDoc.Close();
            // The caller receives the encrypted copy's path and is responsible for the temp
            // folder.
            return tempFile;
        }
    }
}
