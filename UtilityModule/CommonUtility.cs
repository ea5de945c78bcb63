using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;

namespace UtilityModule
{
    public static class CommonUtility
    {
        /// <summary>
        /// dir/name_suffix.ext, or the first dir/name_suffix_N.ext that does not exist yet.
        /// </summary>
        public static string GetNextFileName(string path, string suffix)
        {
            string dir = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path) + "_" + suffix;
            string ext = Path.GetExtension(path);
            string next = Path.Combine(dir, name + ext);
            for (int i = 1; File.Exists(next); i++)
            {
                next = Path.Combine(dir, string.Format("{0}_{1}{2}", name, i, ext));
            }
            return next;
        }

        public static void PropertyBinding(object source, DependencyObject target, DependencyProperty dp, string path, BindingMode mode)
        {
            BindingOperations.SetBinding(target, dp, new Binding(path) { Source = source, Mode = mode });
        }

        /// <summary> A group element whose first attribute is its name </summary>
        public static XElement CreateElement(string name)
        {
            return new XElement("group", new XAttribute("name", name));
        }

        /// <summary> An item element: the key first, then the value </summary>
        public static XElement CreateElement(string key, object value)
        {
            return new XElement("item", new XAttribute("key", key), new XAttribute("value", value));
        }

        public static void CreateCopyFile(string source, string destination, bool overwrite)
        {
            if (File.Exists(source))
            {
                File.Copy(source, destination, overwrite);
            }
        }

        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static void DisposeList<T>(IList<T> list) where T : IDisposable
        {
            if (list == null)
            {
                return;
            }
            foreach (T item in list)
            {
                item?.Dispose();
            }
            list.Clear();
        }

        public static List<T> GetAllEnums<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// ratio scales the sub box to fit inside width x height. Returns true when the width is
        /// the limiting side.
        /// </summary>
        public static bool IsFitToHorizontal(double width, double height, double subWidth, double subHeight, out double ratio)
        {
            double widthRatio = width / subWidth;
            double heightRatio = height / subHeight;
            ratio = Math.Min(widthRatio, heightRatio);
            return widthRatio <= heightRatio;
        }

        /// <summary>
        /// Clamps both corners into bounds. With keepSize the box is shifted back inside instead of
        /// being shrunk.
        /// </summary>
        public static void CheckOverflow(Rect bounds, ref Point topLeft, ref Point bottomRight, bool keepSize)
        {
            if (keepSize)
            {
                double dx = Math.Max(0, bounds.Left - topLeft.X) - Math.Max(0, bottomRight.X - bounds.Right);
                double dy = Math.Max(0, bounds.Top - topLeft.Y) - Math.Max(0, bottomRight.Y - bounds.Bottom);
                topLeft.Offset(dx, dy);
                bottomRight.Offset(dx, dy);
                return;
            }
            topLeft = Clamp(bounds, topLeft);
            bottomRight = Clamp(bounds, bottomRight);
        }

        private static Point Clamp(Rect bounds, Point point)
        {
            return new Point(Math.Min(Math.Max(point.X, bounds.Left), bounds.Right),
                             Math.Min(Math.Max(point.Y, bounds.Top), bounds.Bottom));
        }
    }
}
