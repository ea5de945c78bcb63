using System.Windows;

namespace LanguageModule
{
    public static class StringResource
    {
        /// <summary>
        /// The string resource of that key from the application's resources (Strings.xaml merged
        /// by the application), or null when there is none.
        /// </summary>
        public static string Find(string key)
        {
            return Application.Current?.TryFindResource(key) as string;
        }
    }
}
