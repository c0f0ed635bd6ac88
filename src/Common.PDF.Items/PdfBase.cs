namespace Common.PDF.Items
{
    public class PdfBase
    {
        /// <summary>
        /// PDF white-space characters: NUL, tab, line feed, form feed, carriage return and space.
        /// </summary>
        public static bool IsWhiteSpace(byte c)
        {
            return c == 0x00 || c == 0x09 || c == 0x0A || c == 0x0C || c == 0x0D || c == 0x20;
        }
    }
}
