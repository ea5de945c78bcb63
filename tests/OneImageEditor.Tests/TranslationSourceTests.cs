/*
 * Checks that TranslationSource falls back to en-US for an empty locale and raises PropertyChanged
 * once for that switch.
 */
using System.ComponentModel;
using LanguageModule;
using Xunit;

namespace OneImageEditor.Tests
{
    public class TranslationSourceTests
    {
        [Fact]
        public void SetLanguage_EmptyLocaleFallsBackToEnglishAndTheChangeIsRaised()
        {
            int raised = 0;
            PropertyChangedEventHandler handler = (s, e) => raised++;
            // Set to fr-FR before subscribing, so the empty locale is a real change and only it is
            // counted.
            TranslationSource.SetLanguage("fr-FR");
            TranslationSource.Instance.PropertyChanged += handler;
            TranslationSource.SetLanguage("");
            TranslationSource.Instance.PropertyChanged -= handler;

            Assert.Equal("en-US", TranslationSource.Instance.CurrentCulture.Name);
            Assert.Equal(1, raised);
        }
    }
}
