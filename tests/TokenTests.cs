/*
 * Tests that token text follows the current language and falls back to the fallback language and
 * then to the id. Also covers the lock that silences missing-translation warnings,
 * case-insensitive lookup, reloading a changed file, and composite tokens built by merging or
 * formatting. Composite tokens give new text after a language switch, so their text is produced on
 * each read rather than fixed at construction. The last tests cover the type converters that
 * designers use for Token and Language.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace Evvonex.Localization.Tests
{
    public class TokenTests : LocalizationTest
    {
        [Fact]
        public void TextIsInTheCurrentLanguage()
        {
            FontConfiguration.Initialize();
            Token title = Token.FromId("APP_TITLE");

            // The same token instance gives German text after the switch, so the text is looked up
            // on every read.
            Assert.Equal("Localization example", title.Text);
            ApplicationStrings.CurrentCulture = "de";
            Assert.Equal("Lokalisierungsbeispiel", title.Text);
        }

        [Fact]
        public void MissingTextsComeFromTheFallbackElseTheId()
        {
            InitializeWithDifferingLanguages();
            ApplicationStrings.CurrentCulture = "de";

            // German lacks ONLY_EN, so the English fallback text is used; NOWHERE exists in
            // neither file, so the id itself is returned.
            Assert.Equal("Only English", Token.FromId("ONLY_EN").Text);
            Assert.Equal("NOWHERE", Token.FromId("NOWHERE").Text);
        }

        [Fact]
        public void IgnoreMissingTranslationsLockSilencesTheWarning()
        {
            FontConfiguration.Initialize();
            // The listener captures what Log writes through Trace, which lets the test check for
            // the warning text.
            var written = new StringWriter();
            var listener = new TextWriterTraceListener(written);
            Trace.Listeners.Add(listener);
            try
            {
                // The warning is suppressed only while the lock is open; disposing it lowers the
                // per-thread count again, so the read at 762 warns.
                using (Language.IgnoreMissingTranslationsLock)
                    Assert.Equal("NOWHERE", Token.FromId("NOWHERE").Text);
                Assert.DoesNotContain("Missing language translation", written.ToString());

                Assert.Equal("NOWHERE", Token.FromId("NOWHERE").Text);
                Assert.Contains("Missing language translation", written.ToString());
            }
            finally
            {
                // Trace.Listeners is global, so the listener is removed even when an assertion
                // fails.
                Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void CaseInsensitiveLanguageFindsOtherCasing()
        {
            FontConfiguration.Initialize();

            // The flag is set before Reload, and the lower-case id is only checked after the
            // reload.
            ApplicationStrings.CurrentLanguage.CaseInsensitive = true;
            ApplicationStrings.CurrentLanguage.Reload();

            Assert.Equal("Localization example", Token.FromId("app_title").Text);
        }

        [Fact]
        public void ReloadReadsAChangedFile()
        {
            InitializeWithDifferingLanguages();
            Assert.Equal("Both", Token.FromId("BOTH").Text);

            // The relative path targets the temporary folder's English file, which belongs to the
            // current language.
            File.WriteAllText("ApplicationStrings.en.resx", Strings("BOTH", "Changed"));
            ApplicationStrings.CurrentLanguage.Reload();

            Assert.Equal("Changed", Token.FromId("BOTH").Text);
        }

        [Fact]
        public void CompositeTokensFormatAndFollowTheLanguage()
        {
            InitializeWithDifferingLanguages();
            // The merged text is "Both", the colon separator, a space and "Hello {0}" with its
            // placeholder left unformatted; the merged Id joins "BOTH", "SEPARATOR_COLON", a space
            // and "GREETING".
            Token merged = Token.MergeWithColon(Token.FromId("BOTH"), Token.FromId("GREETING"));
            // The first token's text serves as the format and the second token's text fills it:
            // "Hello {0}" becomes "Hello Both".
            Token greeting = new Token(Token.FromId("GREETING"), Token.FromId("BOTH"));
            // A plain format string mixes a token and an int: "{0}-{1}" becomes "Both-7".
            Token formatted = new Token("{0}-{1}", Token.FromId("BOTH"), 7);

            Assert.Equal("Both: Hello {0}", merged.Text);
            Assert.Equal("BOTHSEPARATOR_COLON GREETING", merged.Id);
            Assert.Equal("Hello Both", greeting.Text);
            Assert.Equal("Both-7", formatted.Text);
            // Plain Merge joins the texts with no separator.
            Assert.Equal("BothBoth", Token.Merge(Token.FromId("BOTH"), Token.FromId("BOTH")).Text);

            ApplicationStrings.CurrentCulture = "de";
            Assert.Equal("Hallo Beide", greeting.Text);
            Assert.Equal("Beide-7", formatted.Text);

            // Merging no tokens at all throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Token.Merge());
        }

        [Fact]
        public void TokenConverterConvertsStringsAndDescribesInstances()
        {
            var converter = TypeDescriptor.GetConverter(typeof(Token));
            // TokensType is static, so it is cleared in finally; it names the class whose static
            // token properties the converter describes.
            TokenConverter.TokensType = typeof(Tokens);
            try
            {
                // A string of only whitespace converts to null, not to a token.
                Assert.Null(converter.ConvertFrom("  "));
                Assert.Equal("APP_TITLE", ((Token)converter.ConvertFrom("APP_TITLE")).Id);
                Assert.Equal("APP_TITLE", converter.ConvertTo(Tokens.APP_TITLE, typeof(string)));

                var described = (InstanceDescriptor)converter.ConvertTo(Tokens.APP_TITLE, typeof(InstanceDescriptor));
                Assert.Same(typeof(Tokens).GetProperty("APP_TITLE"), described.MemberInfo);

                described = (InstanceDescriptor)converter.ConvertTo(Token.FromId("OTHER"), typeof(InstanceDescriptor));
                Assert.Equal("FromId", described.MemberInfo.Name);
                Assert.Equal(new object[] { "OTHER" }, described.Arguments);

                // The standard values are the tokens of the properties of Tokens.
                Assert.Equal(new object[] { Tokens.APP_TITLE }, converter.GetStandardValues());
            }
            finally
            {
                TokenConverter.TokensType = null;
            }
        }

        [Fact]
        public void LanguageTypeConverterOffersTheLoadedLanguages()
        {
            FontConfiguration.Initialize();

            var values = new LanguageTypeConverter().GetStandardValues();

            // The standard values are the loaded Language instances, in configuration order.
            Assert.Equal(new object[] { ApplicationStrings.AvailableLanguages["en"], ApplicationStrings.AvailableLanguages["de"] }, values);
        }

        /// <summary>
        /// Holds one static token property for the converter test to find.
        /// </summary>
        public static class Tokens
        {
            public static Token APP_TITLE { get { return Token.FromId("APP_TITLE"); } }
        }
    }
}
