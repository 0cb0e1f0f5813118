/*
 * Static helpers for slide media: resizing and re-encoding images, mapping file extensions to
 * image formats, and checking extensions and sound sizes. Extensions are compared
 * case-insensitively and without a leading dot, so JPG matches but .jpg does not.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

namespace GARMENIA.MMS.Smil
{
    public static class MMRules
    {
        /// <summary>
        /// 10 * 0x100000 = 10,485,760 bytes.
        /// </summary>
        public const int MAX_IMAGE_SIZE = 10 * 0x100000;

        public static byte[] ConvertImage(byte[] original, Size size, string extension)
        {
            return ConvertImage(original, size.Width, size.Height, GetImageFormat(extension));
        }
        public static byte[] ConvertImage(byte[] original, int width, int height, ImageFormat format)
        {
            // GIF input is returned unchanged and width and height are ignored; other formats are
            // decoded, stretched to exactly width by height and saved in the requested format.
            if (format == ImageFormat.Gif)
            {
                return original;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                using (MemoryStream originalImage = new MemoryStream(original))
                {
                    // With validateImageData set to true, FromStream rejects bytes that are not a
                    // readable image with an ArgumentException.
                    using (Image sourceImage = Bitmap.FromStream(originalImage, false, true))
                    using (Bitmap newImage = new Bitmap(sourceImage,
                        new Size(width, height)))
                    {
                        newImage.Save(stream, format);
                    }
                }

                return stream.ToArray();
            }
        }

        #region Helper Methods

        public static ImageFormat GetImageFormat(string extension)
        {
            switch (extension.ToLower(CultureInfo.InvariantCulture))
            {
                case "jpg":
                case "jpeg":
                    return ImageFormat.Jpeg;

                case "gif":
                    return ImageFormat.Gif;

                case "png":
                    return ImageFormat.Png;
            }

            // Any unlisted extension, including one with a leading dot, falls back to JPEG.
            return ImageFormat.Jpeg;
        }
        public static bool IsValidImageFormat(string extension)
        {
            switch (extension.ToLower(CultureInfo.InvariantCulture))
            {
                case "jpg":
                case "jpeg":
                case "gif":
                case "png":
                    return true;
            }

            return false;
        }
        public static bool IsValidAudioFormat(string extension)
        {
            switch (extension.ToLower(CultureInfo.InvariantCulture))
            {
                case "amr":
                case "mp3":
                case "mid":
                    return true;
            }

            return false;
        }
        public static bool CheckSoundSize(byte[] bytes, string ext)
        {
            // 0x19000 is 102,400 bytes; the ext argument plays no part in the check.
            return bytes.Length <= 0x19000;
        }
        #endregion
    }
}
