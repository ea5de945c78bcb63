/*
 * Tests image rotation and cropping in ImageDataProvider, the capped edit history built from
 * LimitedStack and UndoRedo, and the saved ImageEditConfigModel preferences. Each test instance
 * gets its own temporary folder, created in the constructor and deleted in Dispose. Test pictures
 * are white bitmaps with one pixel in the Marked colour, so a test can trace where an operation
 * moved that pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DataModule;
using ImageEditViewModule.Config;
using ImageEditViewModule.DataProvider;
using ImageEditViewModule.ViewModel;
using Xunit;

namespace OneImageEditor.Tests
{
    public class ImageEditTests : IDisposable
    {
        /// <summary>
        /// Opaque and unlike white; tests compare colours through ToArgb, so alpha must match too.
        /// </summary>
        private static readonly Color Marked = Color.FromArgb(255, 200, 30, 60);
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test writes into a separate
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ImageEditTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary> A white picture with one marked pixel </summary>
        private string MakePicture(string name, int width, int height, int markX, int markY, ImageFormat format)
        {
            string path = Path.Combine(_folder, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
                bitmap.SetPixel(markX, markY, Marked);
                bitmap.Save(path, format);
            }
            return path;
        }

        private static Bitmap Open(string path)
        {
            // Reading the bytes first keeps the file itself unlocked, so Dispose can delete the
            // folder while a Bitmap is still in use.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// The source is always 3x2 with the mark at (0,0); the width and height parameters are the
        /// expected output size. For example, RotateRight gives a 2x3 picture and moves (0,0) to
        /// (1,0); FlipVertical keeps 3x2 and moves it to (0,1).
        /// </summary>
        [Theory]
        [InlineData(RotationType.RotateRight, 2, 3, 1, 0)]
        [InlineData(RotationType.RotateLeft, 2, 3, 0, 2)]
        [InlineData(RotationType.FlipHorizontal, 3, 2, 2, 0)]
        [InlineData(RotationType.FlipVertical, 3, 2, 0, 1)]
        public void Rotate_MovesEveryPixel(RotationType rotation, int width, int height, int markX, int markY)
        {
            string source = MakePicture("in.png", 3, 2, 0, 0, ImageFormat.Png);
            string target = Path.Combine(_folder, "out.png");

            ImageDataProvider.Rotate(source, target, rotation);

            using (Bitmap result = Open(target))
            {
                Assert.Equal(new Size(width, height), result.Size);
                Assert.Equal(Marked.ToArgb(), result.GetPixel(markX, markY).ToArgb());
                // The point opposite the mark must stay white, so a picture that is wholly marked,
                // or a wrong transform that happens to hit the expected point, does not pass.
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(width - 1 - markX, height - 1 - markY).ToArgb());
            }
        }

        [Fact]
        public void Crop_KeepsTheAreaInsideThePictureAndItsFormat()
        {
            string source = MakePicture("in.bmp", 4, 4, 2, 1, ImageFormat.Bmp);
            string target = Path.Combine(_folder, "out.bmp");
            string outside = Path.Combine(_folder, "outside.bmp");

            // Inside the picture: 1,1 to 2,2 of a 4x4 picture with the mark at (2,1) gives a 2x2
            // result with the mark at (1,0).
            ImageDataProvider.Crop(source, target, new Rectangle(1, 1, 2, 2));
            // Reaches past the edge: only the overlap with the 4x4 picture is kept, x 2..3 and y
            // 1..3, so the result is 2x3 with the mark at (0,0).
            ImageDataProvider.Crop(source, outside, new Rectangle(2, 1, 5, 5));

            using (Bitmap result = Open(target))
            using (Bitmap clipped = Open(outside))
            {
                // The target is compared by format GUID, so the crop must keep BMP and not
                // re-encode as another format.
                Assert.Equal(ImageFormat.Bmp.Guid, result.RawFormat.Guid);
                Assert.Equal(new Size(2, 2), result.Size);
                Assert.Equal(Marked.ToArgb(), result.GetPixel(1, 0).ToArgb());
                Assert.Equal(new Size(2, 3), clipped.Size);
                Assert.Equal(Marked.ToArgb(), clipped.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void EditHistory_PastCapacityDropsTheOldestEntryAndItsFileButNeverTheEditCopy()
        {
            // Capacity 2 with four pushes: the third and fourth pushes drop entries 0 and 1. Entry
            // 0 was pushed with true as its third argument and its file survives, while entry 1's
            // file is deleted.
            var history = new LimitedStack<UndoRedo>(2);
            string[] files = new string[4];
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.Combine(_folder, i + ".png");
                // Empty files are enough, because only their existence is checked.
                File.WriteAllText(files[i], "");
                history.Push(new UndoRedo(UndoRedoType.FileChanged, files[i], i == 0));
            }

            Assert.Equal(2, history.Count);
            Assert.Equal(files[3], history.Peek().EditImgPath);
            Assert.True(File.Exists(files[0]));
            Assert.False(File.Exists(files[1]));
            Assert.True(File.Exists(files[2]));
        }

        [Fact]
        public void ImageEditConfig_SavesAndLoadsBothPreferences()
        {
            var config = new ImageEditConfigModel();
            // The result is ignored; Load here only brings in whatever was saved before the two
            // preferences are set.
            config.Load();
            config.DontAskAutoSave = true;
            config.IsAutoSave = true;
            try
            {
                Assert.True(config.Save());

                // A fresh instance, so both values can only come from what Load reads back.
                var loaded = new ImageEditConfigModel();
                Assert.True(loaded.Load());
                Assert.True(loaded.DontAskAutoSave);
                Assert.True(loaded.IsAutoSave);
            }
            finally
            {
                // Removes the Config folder under the application base directory, so later runs do
                // not start from these saved preferences.
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), true);
            }
        }
    }
}
