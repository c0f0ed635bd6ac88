/*
 * Appends every page of each input PDF, in list order, to one new output file.
 */
using System.Collections.Generic;

using iText.Kernel.Pdf;

namespace Common.PDF
{
    public class PdfMerger
    {
        public static void Merge(List<string> files, string output_file)
        {
            // Creating the writer creates the output file; it is complete only after the final
            // Close.
            PdfDocument pdfDoc = new(new PdfWriter(output_file));

            foreach (var file in files)
            {
                PdfDocument srcDoc = new(new PdfReader(file));

                // iText pages are 1-based, so the loop runs through the page count inclusive.
                for (int i = 1; i <= srcDoc.GetNumberOfPages(); i++)
                {
                    pdfDoc.AddPage(srcDoc.GetPage(i).CopyTo(pdfDoc));
                }

                srcDoc.Close();
            }
            pdfDoc.Close();
        }
    }
}
