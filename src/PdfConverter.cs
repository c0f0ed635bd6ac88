/*
 * Three DoConvert overloads report failure through a false return and an error message instead of
 * throwing. One writes a single image to a file. One rasterizes a PDF with Ghostscript into
 * bitmaps and hands them to the third. The third packs bitmaps into a timestamped PDF and returns
 * its path. On success err is empty; on failure file_name is empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Ghostscript.NET.Rasterizer;

using ImageMagick;

namespace Common.PDF
{
    public class PdfConverter
    {
        public static bool DoConvert(Image image, string file, out string err)
        {
            try
            {
                // JPEG defines match the in-memory bytes saved just below; the output format
                // follows the target file's extension.
                var readSettings = new MagickReadSettings(new ImageMagick.Formats.JpegReadDefines());

                using (var ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                    using (var imgMagick = new MagickImage(ms.ToArray(), readSettings))
                    {
                        imgMagick.Write(file);
                    }
                }

                err = string.Empty;
                return true;
            }
            catch (System.IO.FileLoadException ex)
            {
                err = ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Re-renders a PDF as images, then rebuilds it as a PDF of those images.
        /// </summary>
        public static bool DoConvert(string old_file, string dest_dir, out string err, out string file_name)
        {
            try
            {
                var imgs = new List<System.Drawing.Bitmap>();

                using (var rasterizer = new GhostscriptRasterizer())
                {
                    using (var stream = new FileStream(old_file, FileMode.Open, FileAccess.Read))
                    {
                        rasterizer.Open(stream);

                        // Ghostscript pages are numbered from 1, so the loop runs through
                        // PageCount inclusive.
                        for (var pageNumber = 1; pageNumber <= rasterizer.PageCount; pageNumber++)
                        {
                            // Each page is rendered at 500 DPI.
                            Image img = rasterizer.GetPage(500, pageNumber);

                            imgs.Add((System.Drawing.Bitmap)img);
                        }
                        stream.Close();
                    }
                    rasterizer.Close();
                }
                err = string.Empty;
                // The inner call overwrites err and file_name, and its result becomes this
                // method's result.
                var result = DoConvert(imgs, dest_dir, out err, out file_name);
                // The inner overload catches its own exceptions, so this line is reached and the
                // bitmaps are freed after the PDF is written.
                imgs.ForEach(i => i.Dispose());
                return result;
            }
            catch (System.IO.FileLoadException ex)
            {
                err = ex.Message;
                file_name = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                file_name = string.Empty;
                return false;
            }
        }

        public static bool DoConvert(List<Bitmap> imgs, string dest_dir, out string err, out string file_name)
        {
            var now = DateTime.Now;
            // The name only goes down to seconds, so two calls within the same second produce the
            // same path.
            var fn = string.Format("scan_{0}.pdf", now.ToString("ddMMyyyy_HHmmss"));

            try
            {
                fn = Path.Combine(dest_dir, fn);

                using (var collection = new MagickImageCollection())
                {
                    foreach (var img in imgs)
                    {
                        if (img == null)
                        {
                            // Caught by the general handler below, so a null bitmap turns into a
                            // false return with this message.
                            throw new System.Exception("Export - img ma wartość null");
                        }
                        using (var ms = new MemoryStream())
                        {
                            // Bitmaps are re-encoded as JPEG, so pages are lossy.
                            img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                            collection.Add(new MagickImage(ms.ToArray()));
                        }
                    }
                    collection.Write(fn);
                }
                err = string.Empty;
                file_name = fn;
                return true;
            }
            catch (System.IO.FileLoadException ex)
            {
                err = ex.Message;
                file_name = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                file_name = string.Empty;
                return false;
            }
        }
    }
}
