/*
 * Rasterizes every page of a PDF at the requested resolution into a list of separate
 * System.Drawing images. Pages are read through ImageMagick, encoded as JPEG, and rebuilt as Image
 * objects.
 */
using System.Collections.Generic;
using System.Drawing;

using Common.Functions;

using ImageMagick;

namespace Common.PDF
{
    public class Pdf2ImageConverter
    {
        public static List<Image> DoConvert(int dpi, string file)
        {
            var result = new List<Image>();

            // Density is the rendering DPI in both directions; UseMonochrome asks for monochrome
            // pages.
            var readSettings = new MagickReadSettings()
            {
                Density = new Density(dpi, dpi),
                UseMonochrome = true,
                Compression = CompressionMethod.JPEG
            };

            var images = new MagickImageCollection();
            images.Read(file, readSettings);

            foreach (var page in images)
            {
                // Each page goes through a base64 JPEG string, so the Image it yields is built
                // from that string, not from the collection.
                var img = page.ToBase64(MagickFormat.Jpg).Base64ToImage();

                result.Add(img);
            }
            // The collection is disposed after the loop; the caller owns the returned images and
            // must dispose them.
            images.Dispose();

            return result;
        }
    }
}
