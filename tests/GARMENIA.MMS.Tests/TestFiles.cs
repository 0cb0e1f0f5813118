/*
 * Builds the inputs the tests need at run time: an encoded image drawn in memory, files in a fresh
 * temporary folder, and a reader that pulls one part body out of generated MIME text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GARMENIA.MMS.Tests
{
    /// <summary>
    /// Input the tests make for themselves: a small drawn image, files in a temporary folder.
    /// </summary>
    public static class TestFiles
    {
        public static byte[] Image(int width, int height, ImageFormat format)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.SteelBlue);
                    graphics.FillEllipse(Brushes.Orange, 0, 0, width / 2, height / 2);
                }
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        public static string Write(string name, byte[] data)
        {
            // A new GUID-named folder for each call lets tests write the same file name, such as
            // clip.mp4, more than once without clashing.
            var folder = Path.Combine(Path.GetTempPath(), "garmenia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// The body of the MIME part with the given Content-ID, cut by its Content-Length header.
        /// </summary>
        public static string PartBody(string mime, string contentId)
        {
            // If the Content-ID is absent, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException; the length used is the first Content-Length after that
            // header.
            var part = mime.Substring(mime.IndexOf("Content-ID: <" + contentId + ">", StringComparison.Ordinal));
            var lengthAt = part.IndexOf("Content-Length: ", StringComparison.Ordinal) + "Content-Length: ".Length;
            var lineEnd = part.IndexOf(Environment.NewLine, lengthAt, StringComparison.Ordinal);
            var length = int.Parse(part.Substring(lengthAt, lineEnd - lengthAt));
            // Skips the header's line end plus one blank line: with "\r\n", "Content-Length:
            // 16\r\n\r\n" moves 4 characters past lineEnd, then takes the next 16.
            return part.Substring(lineEnd + 2 * Environment.NewLine.Length, length);
        }
    }
}
