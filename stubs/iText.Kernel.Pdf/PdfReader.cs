// Stand-in for iText 7's PdfReader (iText.Kernel.Pdf, not served by NuGet here): a small
// replacement handing the reading on to iTextSharp.LGPLv2.Core.
namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        internal readonly iTextSharp.text.pdf.PdfReader Reader;

        public PdfReader(string filename)
        {
            Reader = new iTextSharp.text.pdf.PdfReader(filename);
        }

        public bool IsOpenedWithFullPermission()
        {
            return Reader.IsOpenedWithFullPermissions;
        }

        public void Close()
        {
            Reader.Close();
        }
    }
}
