/*
 * Keeps one shared current culture and raises PropertyChanged with an empty property name when it
 * changes, which tells bindings that every property may have changed. SetLanguage builds that
 * culture from a locale string.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Windows;

namespace LanguageModule
{
    public class TranslationSource : INotifyPropertyChanged
    {
        private static readonly TranslationSource instance = new TranslationSource();
        private CultureInfo currentCulture = null;

        public static TranslationSource Instance
        {
            get { return instance; }
        }

        public CultureInfo CurrentCulture
        {
            get { return this.currentCulture; }
            set
            {
                // CultureInfo does not overload !=, so this compares references, and a new
                // CultureInfo for the same locale still raises the event.
                if (this.currentCulture != value)
                {
                    this.currentCulture = value;
                    var handler = this.PropertyChanged;
                    if (handler != null)
                    {
                        handler.Invoke(this, new PropertyChangedEventArgs(String.Empty));
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static void SetLanguage(string locale) {
            if (String.IsNullOrEmpty(locale))
            {
                locale = "en-US";
            }
            // An unrecognized locale name makes the CultureInfo constructor throw, leaving the
            // current culture unchanged.
            Instance.CurrentCulture = new CultureInfo(locale);
        }
    }
}
