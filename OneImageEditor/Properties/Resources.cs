using System.Drawing;

namespace OneImageEditor.Properties
{
    /// <summary>
    /// The program's icons, one per program mode, embedded from Resources.
    /// </summary>
    internal static class Resources
    {
        internal static Icon One2Icon { get { return LoadIcon("One2Icon.ico"); } }
        internal static Icon One2_2_Icon { get { return LoadIcon("One2_2_Icon.ico"); } }
        internal static Icon OneClickIcon { get { return LoadIcon("OneClickIcon.ico"); } }

        private static Icon LoadIcon(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("OneImageEditor.Resources." + name))
            {
                return new Icon(stream);
            }
        }
    }
}
