/*
 * Tests language switching with its three events, English logging strings against current-language
 * reporting strings, the export of all strings as one table, and translation of views and of
 * ITranslateable objects. Each test inherits from LocalizationTest, so it starts on a reset
 * library whose working directory is the output folder. Tests that need loaded languages first
 * call FontConfiguration.Initialize, either on the shipped files or through
 * InitializeWithDifferingLanguages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace Evvonex.Localization.Tests
{
    public class ApplicationStringsTests : LocalizationTest
    {
        [Fact]
        public void SwitchingTheLanguageRaisesTheEventsInOrder()
        {
            // Loads the shipped configuration, whose default is English, so the switch to "de"
            // below is a real change.
            FontConfiguration.Initialize();
            var raised = new List<string>();
            // All three handlers append to one list, so the order in which the events are raised
            // can be compared; the middle handler records the culture carried by the event args.
            EventHandler before = (s, e) => raised.Add("before");
            EventHandler<LanguageChangedEventArgs> changed = (s, e) => raised.Add(e.Language.Culture);
            EventHandler after = (s, e) => raised.Add("after");
            ApplicationStrings.BeforeLanguageChanged += before;
            ApplicationStrings.LanguageChanged += changed;
            ApplicationStrings.AfterLanguageChanged += after;
            // The events are static, so the finally block must remove the handlers even when an
            // assertion fails; otherwise they would keep firing in later tests.
            try
            {
                ApplicationStrings.CurrentCulture = "de";
                Assert.Equal(new[] { "before", "de", "after" }, raised);
                Assert.Equal("de", FontConfiguration.CurrentUILanguage.Culture);

                // Neither line may throw or raise an event: "de" is already current, and "fr" is
                // not among the loaded cultures (English and German).
                ApplicationStrings.CurrentCulture = "de";
                ApplicationStrings.CurrentCulture = "fr";
                Assert.Equal(3, raised.Count);

                // A new Language object carrying only the culture is accepted, yet the current
                // language is expected to be the loaded instance for "en".
                ApplicationStrings.CurrentLanguage = new Language { Culture = "en" };
                Assert.Equal(new[] { "before", "de", "after", "before", "en", "after" }, raised);
                Assert.Same(ApplicationStrings.AvailableLanguages["en"], ApplicationStrings.CurrentLanguage);
            }
            finally
            {
                ApplicationStrings.BeforeLanguageChanged -= before;
                ApplicationStrings.LanguageChanged -= changed;
                ApplicationStrings.AfterLanguageChanged -= after;
            }
        }

        [Fact]
        public void LoggingStringsAreEnglishAndReportingStringsCurrent()
        {
            FontConfiguration.Initialize();
            ApplicationStrings.CurrentCulture = "de";

            // The logging string stays English while German is current; the reporting translation
            // follows the current language.
            Assert.Equal("Localization example", ApplicationStrings.GetLoggingString(Token.FromId("APP_TITLE")));
            Assert.Equal("Lokalisierungsbeispiel", ApplicationStrings.GetTranslationForReporting("APP_TITLE"));
        }

        [Fact]
        public void GetStringsExportsOneRowATokenAndAColumnALanguage()
        {
            InitializeWithDifferingLanguages();

            DataTable table = ApplicationStrings.GetStrings().Tables["LanguageTags"];

            // The columns are the Token column followed by one column per loaded language.
            Assert.Equal(new[] { "Token", "en", "de" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Five rows, one for each name found in either file: SEPARATOR_COLON, BOTH, ONLY_EN,
            // GREETING and ONLY_DE.
            Assert.Equal(5, table.Rows.Count);
            // Rows.Find looks rows up by token, and a string missing from a language is stored as
            // DBNull.
            Assert.Equal("Beide", table.Rows.Find("BOTH")["de"]);
            Assert.Equal(DBNull.Value, table.Rows.Find("ONLY_EN")["de"]);
            Assert.Equal(DBNull.Value, table.Rows.Find("ONLY_DE")["en"]);
        }

        [Fact]
        public void TranslateCallsTheView()
        {
            var view = new View();

            // No initialization is needed here, since the call only has to reach the view's own
            // Translate.
            ApplicationStrings.Translate(view);

            Assert.True(view.Translated);
        }

        [Fact]
        public void TranslateableExtenderSetsTheTextFromTheToken()
        {
            FontConfiguration.Initialize();
            var control = new Control { Text = "untranslated" };

            // Without a token, Translate leaves the existing text as it is.
            control.Translate();
            Assert.Equal("untranslated", control.Text);

            control.Token = Token.FromId("APP_TITLE");
            control.Translate();
            Assert.Equal("Localization example", control.Text);

            // SetText passes null through to Text unchanged.
            control.SetText(null);
            Assert.Null(control.Text);
        }

        private class View : ITranslatingControl
        {
            public bool Translated;

            public void Translate()
            {
                Translated = true;
            }
        }

        /// <summary>
        /// Minimal ITranslateable, where a null Token means no token has been assigned.
        /// </summary>
        private class Control : ITranslateable
        {
            public string Text { get; set; }
            public Token? Token { get; set; }
        }
    }
}
