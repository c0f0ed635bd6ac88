using System;
using System.Drawing;
using System.IO;

namespace Common.Functions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Decodes a Base64 string that holds an encoded picture; the stream stays open for the
        /// image's lifetime, as GDI+ needs.
        /// </summary>
        public static Image Base64ToImage(this string base64)
        {
            var ms = new MemoryStream(Convert.FromBase64String(base64));
            return Image.FromStream(ms);
        }
    }
}
