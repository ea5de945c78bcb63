using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace UtilityModule
{
    public static class Extensions
    {
        /// <summary> Converts the value's name to the member of T with that name </summary>
        public static T ToEnum<T>(this object value)
        {
            return (T)Enum.Parse(typeof(T), value.ToString());
        }

        /// <summary> Every descendant of type T in the visual tree </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary> The nearest ancestor of type T, or null </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> list)
        {
            return list == null || !list.Any();
        }

        public static XmlNode FirstOrDefault(this XmlNodeList list)
        {
            return list.Count > 0 ? list[0] : null;
        }
    }

    public static class ExtensionUtility
    {
        public static void Add(ref Point point, Point value)
        {
            point.X += value.X;
            point.Y += value.Y;
        }

        public static void Subtract(ref Point point, Point value)
        {
            point.X -= value.X;
            point.Y -= value.Y;
        }

        public static Point AddPoint(this Point point, Point value)
        {
            return new Point(point.X + value.X, point.Y + value.Y);
        }
    }
}
