/*
 * Checks the file named by the first argument if it ends in .pdf, then splits it into the folder
 * named by the second. It merges the pieces back into merged.pdf and prints each written file with
 * its author and language. Exit code 2 means wrong usage, and 1 means the split reported errors.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Common.PDF;

namespace Example
{
    /// <summary>
    /// Validates a PDF, splits the file into one-page PDFs, merges them back and prints what it
    /// wrote.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <file> <out_dir>");
                return 2;
            }

            var file = args[0];
            var out_dir = args[1];
            // Made first, so the split pieces and merged.pdf have a folder to go to.
            Directory.CreateDirectory(out_dir);

            if (file.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                using (var validator = new PdfValidator(file))
                {
                    validator.ValidateFile();
                }
                Console.WriteLine("valid: " + file);
            }

            var spliter = new PdfSpliter();
            // The tests read the last argument back as each piece's author.
            spliter.SplitPdf(out_dir, file, "pl-PL", 1, 1);

            if (!spliter.IsOk)
            {
                spliter.Errors.ForEach(Console.WriteLine);
                return 1;
            }

            var merged = Path.Combine(out_dir, "merged.pdf");
            PdfMerger.Merge(spliter.Files, merged);

            // The copy lists merged.pdf last without adding it to spliter.Files.
            foreach (var written in new List<string>(spliter.Files) { merged })
            {
                Console.WriteLine("{0}  author: {1}  lang: {2}", written, PdfTools.GetAuthor(written), PdfTools.GetLang(written));
            }
            return 0;
        }
    }
}
