using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvonex.Localization.Tests
{
    /// <summary>
    /// The library keeps its state in static classes: each test starts from a reset library in the
    /// output folder, which holds the shipped configuration and language files.
    /// </summary>
    public abstract class LocalizationTest
    {
        protected LocalizationTest()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            FontConfiguration.Reset();
        }

        /// <summary>
        /// Makes a new temporary folder with the given files (name, content, ...) the working directory.
        /// </summary>
        protected static void UseFolder(params string[] namesAndContents)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int i = 0; i < namesAndContents.Length; i += 2)
                File.WriteAllText(Path.Combine(folder, namesAndContents[i]), namesAndContents[i + 1]);
            Environment.CurrentDirectory = folder;
        }

        protected static string Configuration(string defaultCulture, string fallbackCulture, params string[] cultures)
        {
            string languages = string.Concat(cultures.Select(c => $"<UILanguage culture='{c}' default='{(c == defaultCulture ? "true" : "false")}' fontFamilyCode='Western' />"));
            return $"<FontConfiguration xmlns='http://www.belverio.example'><FallbackLanguage xmlns='' culture='{fallbackCulture}' /><UILanguages>{languages}</UILanguages>"
                + "<FontFamilies><FontFamily code='Western'><Fonts><Font fontType='NormalFont' name='DejaVu Sans' size='10' /></Fonts></FontFamily></FontFamilies></FontConfiguration>";
        }

        /// <summary>
        /// A language file with the given strings (name, value, ...).
        /// </summary>
        protected static string Strings(params string[] namesAndValues)
        {
            string data = "";
            for (int i = 0; i < namesAndValues.Length; i += 2)
                data += $"<data name='{namesAndValues[i]}'><value>{namesAndValues[i + 1]}</value></data>";
            return "<root>" + data + "</root>";
        }

        /// <summary>
        /// Initializes with English (default and fallback) and German, each lacking a string of the other.
        /// </summary>
        protected static void InitializeWithDifferingLanguages()
        {
            UseFolder("FontConfiguration.xml", Configuration("en", "en", "en", "de"),
                "ApplicationStrings.en.resx", Strings("SEPARATOR_COLON", ":", "BOTH", "Both", "ONLY_EN", "Only English", "GREETING", "Hello {0}"),
                "ApplicationStrings.de.resx", Strings("SEPARATOR_COLON", ":", "BOTH", "Beide", "ONLY_DE", "Nur Deutsch", "GREETING", "Hallo {0}"));
            FontConfiguration.Initialize();
        }
    }
}
