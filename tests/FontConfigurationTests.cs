/*
 * Tests startup on the shipped configuration, the fallback when the default language has no file,
 * and the minimal configuration used when the configuration file is missing or unreadable. Also
 * covers font lookup by type and by name. The last test shows that at design time the library
 * starts by itself, while at run time it throws until it is initialized.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Xunit;

namespace Evvonex.Localization.Tests
{
    public class FontConfigurationTests : LocalizationTest
    {
        [Fact]
        public void InitializeLoadsEveryLanguageAndSelectsTheDefault()
        {
            FontConfiguration.Initialize();

            Assert.False(FontConfiguration.IsMinimalConfiguration);
            // Languages are keyed by culture, in the order the configuration lists them.
            Assert.Equal(new[] { "en", "de" }, ApplicationStrings.AvailableLanguages.Keys);
            Assert.Equal("en", ApplicationStrings.CurrentCulture);
            Assert.Equal("en", FontConfiguration.CurrentUILanguage.Culture);
            Assert.Equal("Western", FontConfiguration.CurrentFontFamily.Code);
        }

        [Theory]
        [InlineData("de", "de")]
        [InlineData("xx", "en")]
        public void InitializeFallsBackWhenTheDefaultCannotBeLoaded(string fallbackCulture, string expectedCulture)
        {
            // The default "fr" has no file, so it cannot load. With fallback "de" German becomes
            // current; with fallback "xx", which also has no file, English is expected.
            UseFolder("FontConfiguration.xml", Configuration("fr", fallbackCulture, "fr", "de", "en"),
                "ApplicationStrings.de.resx", Strings("BOTH", "Beide"),
                "ApplicationStrings.en.resx", Strings("BOTH", "Both"));

            FontConfiguration.Initialize();

            Assert.Equal(expectedCulture, ApplicationStrings.CurrentCulture);
            Assert.Equal(expectedCulture, FontConfiguration.CurrentUILanguage.Culture);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingOrUnreadableConfigurationGivesTheMinimalOne(bool exists)
        {
            // GetTempFileName creates a file, which is then either overwritten with unclosed XML
            // or deleted, so both the unreadable and the missing case are covered.
            string path = Path.GetTempFileName();
            if (exists)
                File.WriteAllText(path, "<FontConfiguration");
            else
                File.Delete(path);

            FontConfiguration.Initialize(path);

            // In both cases the result is the minimal configuration, with English and the Western
            // font family.
            Assert.True(FontConfiguration.IsMinimalConfiguration);
            Assert.Equal("en", ApplicationStrings.CurrentCulture);
            Assert.Equal("Western", FontConfiguration.CurrentFontFamily.Code);
        }

        [Fact]
        public void GetFontGivesTheConfiguredFont()
        {
            FontConfiguration.Initialize();

            var title = FontConfiguration.GetFont(FontType.TitleFontBold);
            Assert.Equal("DejaVu Sans", title.Name);
            Assert.Equal(12f, title.Size);
            Assert.Equal(FontStyle.Bold, title.Style);
            // Lookup by the type's name is expected to return the very same Font instance as
            // lookup by enum.
            Assert.Same(title, FontConfiguration.GetFont("TitleFontBold"));

            // A type the configuration does not list gives DefaultFont, whereas a name that is no
            // font type at all gives null.
            Assert.Equal(FontConfiguration.DefaultFont, FontConfiguration.GetFont(FontType.PrinterBaseFont));
            Assert.Null(FontConfiguration.GetFont("NoFontType"));
        }

        [Fact]
        public void DesignTimeStartsByItselfAndRunTimeThrows()
        {
            // LicenseManager.CurrentContext is process-wide, so the run-time context is saved here
            // and restored in finally.
            LicenseContext runTime = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new DesignTime();
            try
            {
                // At design time a token's text, even for a token formatted with an argument, is
                // just its id, and no initialization is needed.
                Assert.Equal("NO_LANGUAGE", Token.FromId("NO_LANGUAGE").Text);
                Assert.Equal("NO_LANGUAGE", new Token(Token.FromId("NO_LANGUAGE"), "x").Text);
                ApplicationStrings.LoadLanguage("en", "en", "English");
                Assert.Equal("en", ApplicationStrings.CurrentLanguage.Culture);

                // After a reset, reading the configuration at design time creates one and marks
                // the library initialized.
                FontConfiguration.Reset();
                Assert.NotNull(FontConfiguration.CurrentFontConfiguration);
                Assert.True(FontConfiguration.IsInitialized);
            }
            finally
            {
                LicenseManager.CurrentContext = runTime;
            }

            // Back at run time, Reset leaves the library uninitialized, so reading text and
            // reading the configuration both throw.
            FontConfiguration.Reset();
            Assert.Throws<LocalizationException>(() => Token.FromId("NO_LANGUAGE").Text);
            Assert.Throws<LocalizationNotInitializedException>(() => FontConfiguration.CurrentFontConfiguration);
        }

        /// <summary>
        /// License context that reports design-time usage, which makes CommonContext.IsDesignTime
        /// true.
        /// </summary>
        private class DesignTime : LicenseContext
        {
            public override LicenseUsageMode UsageMode
            {
                get { return LicenseUsageMode.Designtime; }
            }
        }
    }
}
