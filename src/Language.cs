/*
 * Represents one language's string table, identified by culture codes, with the .resx data loaded
 * lazily through the common resource service. GetString resolves a token in its own dictionary,
 * then in ApplicationStrings.FallbackLanguage, and finally falls back to the token's own text. A
 * failed dictionary load or CultureInfo creation is remembered, so it is not retried on every
 * access.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Evvonex.Common;
using System.Globalization;
using System.IO;

namespace Evvonex.Localization
{
	/// <summary>
	/// Summary description for Language.
	/// </summary>
	[Serializable]
	public class Language
    {
        #region constants
        public const string FileExtension = ".resx";
        public const string FilePrefix = "ApplicationStrings";
        /// <summary>
        /// A format pattern with a {0} slot for use with string.Format.
        /// </summary>
        public const string FileNameFilter = "ApplicationStrings{0}.resx";
        #endregion

        #region private members

        string _cultureName;
        string _name;
        string _culture;

        /// <summary>
        /// Created lazily; CultureName is tried before Culture.
        /// </summary>
        CultureInfo _cultureInfo;

        /// <summary>
        /// These two flags mark failed loads, so later accesses return null at once instead of
        /// failing and logging again.
        /// </summary>
        bool _failedToCreateCultureInfo;
        bool _failedToLoadDictionary;

        Evvonex.Common.StringTableResx _dictionary;
        #endregion

        #region construction and destruction

        public Language()
        {
        }

        public Language(string culture, string cultureName, string name)
        {
            Culture = culture;
            CultureName = cultureName;
            Name = name;
        }
        #endregion

        [XmlIgnore]
        public bool CaseInsensitive { private get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", NativeName, EnglishName);
        }

        /// <summary>
        /// Gets the ignore missing translations lock.
        /// </summary>
        /// <value>The ignore missing translations lock.</value>
        public static IDisposable IgnoreMissingTranslationsLock
        {
            // GetString skips its missing-token logging while ScopedLock<Language>.IsLocked is
            // true. Each read returns a new lock of that type as an IDisposable, so it fits a
            // using block.
            get { return new IgnoreMissingTranslationsLockHelper(); }
        }

        #region private helper class

        private class IgnoreMissingTranslationsLockHelper : ScopedLock<Language>
        {
        }
        #endregion

        [XmlAttribute("culture")]
        public string Culture
        {
            get { return _culture; }
            set
            {
                // Write-once: a second assignment after a non-empty value throws. Assigning null
                // or an empty string first still leaves the property settable.
                if (!string.IsNullOrEmpty(_culture))
                    throw new ApplicationException("The culture string can be set at initialization time, only. You're not allowed to redefine the culture string.");
                
                _culture = value;
            }
        }

        [XmlAttribute("cultureName")]
        public string CultureName
        {
            get { return _cultureName; }
            set
            {
                if (!string.IsNullOrEmpty(_cultureName))
                    throw new ApplicationException("The CultureName can be set at initialization time, only. You're not allowed to redefine the culture name.");

                _cultureName = value;
            }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlIgnore]
        public string EnglishName
        {
            get
            {
                // The chain is: CultureInfo name, then Name, then Culture, then "Default". For
                // example, with an unknown culture and Name "English", the result is "English".
                if (CultureInfo != null)
                    return CultureInfo.EnglishName;
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Culture))
                    return Culture;
                else
                    return "Default";
            }
        }

        [XmlIgnore]
        public string NativeName
        {
            get
            {
                if (CultureInfo != null)
                    return CultureInfo.NativeName;
                else if (!string.IsNullOrEmpty(Name))
                    return Name;
                else if (!string.IsNullOrEmpty(Culture))
                    return Culture;
                else
                    return "Default";
            }
        }

        public void Reload()
        {
            // Clearing the failure flag as well lets the next Dictionary access read the strings
            // again, even after a failed load.
            _dictionary = null;
            _failedToLoadDictionary = false;
        }

        /// <summary>
        /// Never returns null or empty. Example: if the token is missing here and in the fallback
        /// language, the result is token.ToString(). Lookup exceptions are logged and treated like
        /// a missing entry.
        /// </summary>
        public string GetString(Token token)
        {
            string s = null;
            try
            {
                s = GetString(token.Id);
            }
            catch (Exception e)
            {
                Log.Error(e, "Language.GetString() failed.");
            }

            if (string.IsNullOrEmpty(s))
            {
                if (!Evvonex.Common.ScopedLock<Language>.IsLocked)
                    Log.Warning("Missing language translation for language token: '{0}' and language: '{1}'.", token, EnglishName);

                // Skipping the call when this language is the fallback stops it from calling
                // itself again.
                if (ApplicationStrings.FallbackLanguage != null && ApplicationStrings.FallbackLanguage != this)
                    s = ApplicationStrings.FallbackLanguage.GetString(token);
            }

            if (string.IsNullOrEmpty(s))
                s = token.ToString();

            return s;
        }

        /// <summary>
        /// Returns null when no dictionary could be loaded, and also for a missing token, because
        /// TryGetValue leaves the entry null.
        /// </summary>
        protected internal string GetString(string tokenId)
        {
            // Without a dictionary there is no text, so GetString(Token) goes on to the fallback.
            if (Dictionary == null)
            {
                return null;
            }

            string entry;
            if (!Dictionary.TryGetValue(tokenId, out entry) && !Evvonex.Common.ScopedLock<Language>.IsLocked)
                Log.Error("Token: '{0}' not found in language: '{1}'.", tokenId, EnglishName);

            return entry;
        }

        [XmlIgnore]
        public bool IsValidLanguage
        {
            // Reading this property triggers the lazy load, so it can cost a full deserialization
            // on first use.
            get { return Dictionary != null; }
        }

        /// <summary>
        /// Virtual so that a subclass can test and supply strings from somewhere other than the
        /// resource service.
        /// </summary>
        protected virtual bool LanguageExists
        {
            get { return CommonContext.ResourceService.LanguageExists(Culture); }
        }

        protected virtual string GetApplicationStrings()
        {
            return CommonContext.ResourceService.GetApplicationStringsByLanguage(Culture);
        }

        private Evvonex.Common.StringTableResx Dictionary
        {
            get
            {
                // When LanguageExists is false, nothing is cached and no failure flag is set, so
                // the check runs again on the next access. Only an error while deserializing sets
                // the flag.
                if (_dictionary == null && !_failedToLoadDictionary)
                {
                    if (LanguageExists)
                    {
                        using (Performance.Log("Loaded (deserialized) the language with a string reader (Culture = '{0}').", Culture))
                        {
                            try
                            {
                                var xmlSerializer = new XmlSerializer(CaseInsensitive ? typeof(StringTableResx<StringTableResx.CaseInsensitive>) : typeof(StringTableResx<StringTableResx.CaseSensitive>));
                                using (var reader = new StringReader(GetApplicationStrings()))
                                {
                                    _dictionary = (StringTableResx)xmlSerializer.Deserialize(reader);
                                    // Copies this language's Name onto the loaded table.
                                    _dictionary.Name = Name;
                                }
                                Log.DetailedFlow("Loaded language: '{0} ({1})', {2} rows.", EnglishName, Culture, _dictionary.Count);
                            }
                            catch (Exception exception)
                            {
                                _failedToLoadDictionary = true;

                                Log.Error(exception, "Failed to load language for culture: '{0}' cultureName: '{1}' and name: '{2}'.", Culture, CultureName, Name);
                            }
                        }
                    }
                }

                return _dictionary;
            }
        }

        private CultureInfo CultureInfo
        {
            get
            {
                if (_cultureInfo == null && !_failedToCreateCultureInfo)
                {
                    try
                    {
                        // If both names are empty, _cultureInfo stays null without setting the
                        // failure flag, so the name properties fall back to Name and Culture.
                        if (!string.IsNullOrEmpty(CultureName))
                            _cultureInfo = new CultureInfo(CultureName);
                        else if (!string.IsNullOrEmpty(Culture))
                            _cultureInfo = new CultureInfo(Culture);
                    }
                    catch (Exception exception)
                    {
                        _failedToCreateCultureInfo = true;

                        Log.Error(exception, "Could not create CultureInfo instance from cultureName: '{0}' and string: '{1}'.", CultureName, Culture);
                    }
                }
                return _cultureInfo;
            }
        }
	}
}
