// Stand-in for iText 7's PdfWriter, WriterProperties and EncryptionConstants (iText.Kernel.Pdf,
// not served by NuGet here): the file is created when the writer is made, and PdfDocument writes
// it through iTextSharp.LGPLv2.Core.
using System.IO;

namespace iText.Kernel.Pdf
{
    public class PdfWriter
    {
        internal readonly Stream Stream;

        internal readonly WriterProperties Properties;

        public PdfWriter(string filename) : this(filename, new WriterProperties())
        {
        }

        public PdfWriter(string filename, WriterProperties properties)
        {
            Stream = new FileStream(filename, FileMode.Create);
            Properties = properties;
        }
    }

    public class WriterProperties
    {
        internal bool Encrypted;
        internal byte[] UserPassword;
        internal byte[] OwnerPassword;
        internal int Permissions;
        internal int EncryptionAlgorithm;

        public WriterProperties SetStandardEncryption(byte[] userPassword, byte[] ownerPassword, int permissions, int encryptionAlgorithm)
        {
            Encrypted = true;
            UserPassword = userPassword;
            OwnerPassword = ownerPassword;
            Permissions = permissions;
            EncryptionAlgorithm = encryptionAlgorithm;
            return this;
        }
    }

    /// <summary>
    /// The same values as iTextSharp's PdfWriter constants, so they are handed on unchanged.
    /// </summary>
    public static class EncryptionConstants
    {
        public const int ALLOW_PRINTING = 2052;
        public const int ENCRYPTION_AES_128 = 2;
        public const int DO_NOT_ENCRYPT_METADATA = 8;
    }
}
