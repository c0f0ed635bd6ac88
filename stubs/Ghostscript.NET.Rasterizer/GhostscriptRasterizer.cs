// Stand-in for Ghostscript.NET's GhostscriptRasterizer (not served by NuGet here): renders PDF
// pages through Magick.NET, which runs Debian's Ghostscript.
using System;
using System.Drawing;
using System.IO;
using System.Linq;

using ImageMagick;

namespace Ghostscript.NET.Rasterizer
{
    public class GhostscriptRasterizer : IDisposable
    {
        private byte[] data;

        public int PageCount { get; private set; }

        public void Open(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                data = ms.ToArray();
            }
            PageCount = MagickImageInfo.ReadCollection(data).Count();
        }

        /// <summary>
        /// Renders the 1-based page at dpi; the PNG stream stays open for the bitmap's lifetime.
        /// </summary>
        public Image GetPage(int dpi, int pageNumber)
        {
            var settings = new MagickReadSettings
            {
                Density = new Density(dpi, dpi),
                FrameIndex = (uint)(pageNumber - 1),
                FrameCount = 1
            };

            using (var img = new MagickImage(data, settings))
            {
                return new Bitmap(new MemoryStream(img.ToByteArray(MagickFormat.Png)));
            }
        }

        public void Close()
        {
            data = null;
            PageCount = 0;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
