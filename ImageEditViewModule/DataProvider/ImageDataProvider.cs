using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DataModule;

namespace ImageEditViewModule.DataProvider
{
    /// <summary>
    /// The editor's picture work: each call reads a picture file and writes its result to another
    /// file in the same format.
    /// </summary>
    public static class ImageDataProvider
    {
        public static void Rotate(string sourcePath, string targetPath, RotationType rotation)
        {
            Transform(sourcePath, targetPath, image =>
            {
                image.RotateFlip(ToRotateFlipType(rotation));
                return image;
            });
        }

        /// <summary> Keeps the part of the picture inside area, in pixels </summary>
        public static void Crop(string sourcePath, string targetPath, Rectangle area)
        {
            Transform(sourcePath, targetPath, image => image.Clone(Rectangle.Intersect(area, new Rectangle(Point.Empty, image.Size)), image.PixelFormat));
        }

        private static void Transform(string sourcePath, string targetPath, Func<Bitmap, Bitmap> edit)
        {
            // Read through memory so the source file is not held open.
            using (var stream = new MemoryStream(File.ReadAllBytes(sourcePath)))
            using (var image = new Bitmap(stream))
            {
                ImageFormat format = new ImageFormat(image.RawFormat.Guid);
                Bitmap result = edit(image);
                try
                {
                    result.Save(targetPath, format);
                }
                finally
                {
                    if (result != image)
                    {
                        result.Dispose();
                    }
                }
            }
        }

        private static RotateFlipType ToRotateFlipType(RotationType rotation)
        {
            switch (rotation)
            {
                case RotationType.RotateLeft:
                    return RotateFlipType.Rotate270FlipNone;
                case RotationType.RotateRight:
                    return RotateFlipType.Rotate90FlipNone;
                case RotationType.FlipHorizontal:
                    return RotateFlipType.RotateNoneFlipX;
                case RotationType.FlipVertical:
                    return RotateFlipType.RotateNoneFlipY;
                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }
    }
}
