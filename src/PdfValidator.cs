/*
 * Cheaply checks the framing of a PDF without parsing it. It looks at up to the first and last
 * 1024 bytes. The header must read "%PDF-1.x" with x from 0 to 7 after any leading whitespace. The
 * tail must hold "%%EOF" after a line break, preceded by "startxref" and a number. The constructor
 * opens the file, ValidateFile uses the same reader, and Dispose or Close releases it. Each
 * failure throws with a message.
 */
using System;
using System.IO;
using System.Text;

using Common.PDF.Items;

namespace Common.PDF
{
    public class PdfValidator : IDisposable
    {
        /// <summary>
        /// Opened by OpenPdfFile and kept open until Close.
        /// </summary>
        internal BinaryReader PdfBinaryReader;

        /// <summary>
        /// Offset of '%' in the header block, after any leading whitespace.
        /// </summary>
        internal int StartPosition;

        /// <summary>
        /// File offset where the last block read for the %%EOF check begins.
        /// </summary>
        internal int EndPosition;

        public PdfValidator(string file_path)
        {
            // Throws ArgumentException for a wrong extension or a missing file, so an instance
            // always has an open reader.
            OpenPdfFile(file_path);
        }

        #region Public Method

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            // Close errors are swallowed, so Dispose never throws.
            try
            {
                if (PdfBinaryReader != null)
                {
                    PdfBinaryReader.Close();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Return true if the passed file name can be found
        /// and the name has the ".pdf" extension.
        /// </summary>
        public bool OpenPdfFile(string FileName)
        {
            if (!FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("PDF file must have .pdf extension");
            }

            if (!File.Exists(FileName))
            {
                throw new ArgumentException("PDF file does not exist");
            }

            // Open the file
            PdfBinaryReader = new BinaryReader(new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.UTF8);

            return true;
        }

        /// <summary>
        /// Validating the file structure as well as the signature of the PDF file.
        /// </summary>
        public void ValidateFile()
        {
            // 1024*1024*1024 bytes is 1 GiB.
            if (PdfBinaryReader.BaseStream.Length > 1024 * 1024 * 1024)
            {
                throw new ApplicationException("Plik jest za duży (Max 1GB)");
            }

            if (PdfBinaryReader.BaseStream.Length < 32)
            {
                throw new ApplicationException("Plik jest za mały");
            }

            // The buffer is min(length, 1024) bytes; for a 500-byte file, the same 500 bytes are
            // read again for the tail check.
            var content = new byte[((PdfBinaryReader.BaseStream.Length > 1024) ? 1024 : (int)PdfBinaryReader.BaseStream.Length)];

            PdfBinaryReader.Read(content, 0, content.Length);

            var position = 0;

            //Skip any blank character
            for (; PdfBase.IsWhiteSpace(content[position]); position++)
            {
            }

            //Start position
            StartPosition = position;

            //Compare the signature in the first 8 character
            if (content[position] != '%' ||
                 content[position + 1] != 'P' ||
                 content[position + 2] != 'D' ||
                 content[position + 3] != 'F' ||
                 content[position + 4] != '-' ||
                 content[position + 5] != '1' ||
                 content[position + 6] != '.' ||
                 (content[position + 7] < '0' || content[position + 7] > '7')
                )
            {
                throw new ApplicationException("Invalid PDF file (bad signature: must be %PDF-1.x)");
            }

            //Go to the end to check whether there's an %%EOF
            PdfBinaryReader.BaseStream.Position = PdfBinaryReader.BaseStream.Length - content.Length;
            //End position
            EndPosition = (int)PdfBinaryReader.BaseStream.Position;
            PdfBinaryReader.Read(content, 0, content.Length);
            //Check for the existance of a %%EOF at the end of the file
            for (position = content.Length - 1; ; position--)
            {
                // Scans back for an 'F' but stops at index 32, so bytes 0 to 32 are never
                // searched.
                for (; position > 32 && content[position] != 'F'; position--)
                {
                }

                if (position == 32)
                {
                    throw new ApplicationException("Invalid PDF file (Missing %%EOF at end of the file)");
                }

                // Accepts an 'F' only if "%%EO" comes right before it and a CR or LF comes before
                // that; otherwise the outer loop steps back and looks for an earlier 'F'.
                if ((content[position - 5] == 0x0A || content[position - 5] == 0x0D) &&
                     (content[position - 4] == '%' && content[position - 3] == '%' &&
                     content[position - 2] == 'E' && content[position - 1] == 'O'))
                {
                    break;
                }
            }

            //another back 6 check whether it's the startxref
            position -= 6;

            //Skip any blank character
            for (; PdfBase.IsWhiteSpace(content[position]); position--)
            {
            }

            //Skip through the number
            int multiple = 1, number = 0;

            for (; char.IsDigit((char)content[position]); position--)
            {
                number += multiple * (content[position] - 0x30);
                multiple *= 10;
            }

            //Skip any blank character
            for (; PdfBase.IsWhiteSpace(content[position]); position--)
            {
            }

            // After the whitespace skip, position is on the last letter of "startxref", so the
            // eight letters before it are checked backwards.
            if (content[position - 8] != 's' ||
                 content[position - 7] != 't' ||
                 content[position - 6] != 'a' ||
                 content[position - 5] != 'r' ||
                 content[position - 4] != 't' ||
                 content[position - 3] != 'x' ||
                 content[position - 2] != 'r' ||
                 content[position - 1] != 'e' ||
                 content[position] != 'f'
                )
            {
                throw new ApplicationException("Missing startxref at end of the file");
            }

        }

        #endregion
    }

}
