using System;
using System.IO;
using Evvonex.Localization;

namespace Evvonex.Common
{
    /// <summary>
    /// Reads the library's resources as files resolved against the process working directory.
    /// </summary>
    public class ResourceService
    {
        private string _lastResourcePath;

        /// <summary>
        /// Full path of the resource opened last by <see cref="GetTextReaderResourceByName"/>.
        /// </summary>
        public string LastResourcePath
        {
            get { return _lastResourcePath; }
        }

        /// <summary>
        /// Opens the named resource file; throws when it does not exist.
        /// </summary>
        public TextReader GetTextReaderResourceByName(string name)
        {
            _lastResourcePath = Path.GetFullPath(name);

            return new StreamReader(_lastResourcePath);
        }

        /// <summary>
        /// Tells whether the language file of the culture exists.
        /// </summary>
        public bool LanguageExists(string culture)
        {
            return File.Exists(GetLanguageFilePath(culture));
        }

        /// <summary>
        /// Reads the whole language file of the culture.
        /// </summary>
        public string GetApplicationStringsByLanguage(string culture)
        {
            return File.ReadAllText(GetLanguageFilePath(culture));
        }

        /// <summary>
        /// Culture "de" gives ApplicationStrings.de.resx, an empty culture ApplicationStrings.resx.
        /// </summary>
        private static string GetLanguageFilePath(string culture)
        {
            return Path.GetFullPath(string.Format(Language.FileNameFilter, string.IsNullOrEmpty(culture) ? String.Empty : "." + culture));
        }
    }
}
