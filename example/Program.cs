using System;
using Evvonex.Localization;

namespace Evvonex.Localization.Example
{
    /// <summary>
    /// Starts the localization as a Windows Forms program would, then shows the texts of the
    /// current language and, after switching to the culture given as argument, of that one.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            FontConfiguration.Initialize();

            Console.WriteLine("Available languages: " + string.Join(", ", ApplicationStrings.AvailableLanguages.Keys));
            Show();

            if (args.Length > 0)
            {
                ApplicationStrings.CurrentCulture = args[0];
                Show();
            }

            Console.WriteLine("Normal font: " + FontConfiguration.GetFont(FontType.NormalFont));
        }

        private static void Show()
        {
            Console.WriteLine("Current language: " + ApplicationStrings.CurrentLanguage);
            Console.WriteLine(Token.FromId("APP_TITLE").Text);
            Console.WriteLine(Token.MergeWithColon(Token.FromId("LABEL_LANGUAGE"), Token.FromId("LANGUAGE_NAME")).Text);
        }
    }
}
