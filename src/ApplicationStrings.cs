using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Serialization;

using Evvonex.Common;

namespace Evvonex.Localization
{
    /// <summary>
    /// Contains all application strings in multiple cultures.
    /// </summary>
    public static class ApplicationStrings
    {
        /// <summary>
        /// Informs subscribers, that the current language has changed.
        /// </summary>
        public static event EventHandler<LanguageChangedEventArgs> LanguageChanged = delegate { };

        /// <summary>
        /// Informs subscribers, that the current language is about to change.
        /// </summary>
        public static event EventHandler BeforeLanguageChanged = delegate { };

        /// <summary>
        /// Informs subscribers, that the current language has changed.
        /// </summary>
        public static event EventHandler AfterLanguageChanged = delegate { };

        private static Language _currentLanguage = null;
        private static Language _loggingLanguage = null;
        private static Language _fallbackLanguage = null;
        private static readonly Dictionary<string, Language> _availableLanguages = new Dictionary<string, Language>();

        /// <summary>
        /// Gets a collection of <see cref="Language"/>s.
        /// </summary>
        public static Dictionary<string, Language> AvailableLanguages
        {
            get { return _availableLanguages; }
        }

        /// <summary>
        /// Gets or sets the current language.
        /// If the current language isn't set at design time, a default culture of "en" will be set.
        /// If the given language exists, but differs from the current one, <see cref="AfterLanguageChanged"/> will get triggered.
        /// </summary>
        public static Language CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null && CommonContext.IsDesignTime)
                {
                    // At design time this asks the CurrentCulture setter for "en", which only
                    // takes effect if "en" was loaded before. Otherwise the language stays null
                    // and the getter returns null.
                    CurrentCulture = Constants.DesignTimeCulture;
                }
                return _currentLanguage;
            }
            set
            {
                // Languages are matched by culture only. The passed instance just carries the
                // culture and is never stored; the registered instance is used instead. A null
                // value throws here. An unregistered culture is ignored without any notice.
                if (AvailableLanguages.ContainsKey(value.Culture))
                {
                    var newLanguage = AvailableLanguages[value.Culture];
                    // Assigning the instance that is already current raises no events.
                    if (newLanguage != null && _currentLanguage != newLanguage)
                    {
                        // The field is set before the events fire, so every handler already sees
                        // the new language.
                        _currentLanguage = newLanguage;
                        using (Log.GetIndenter(Log.TraceLevel.Debug, "Current Language: '{0} ({1})'.", _currentLanguage.EnglishName, _currentLanguage.Culture))
                        {
                            // Handlers are called in a fixed order: BeforeLanguageChanged, then
                            // LanguageChanged, then AfterLanguageChanged. All three run inside the
                            // log indenter's scope.
                            BeforeLanguageChanged(null, EventArgs.Empty);
                            LanguageChanged(null, new LanguageChangedEventArgs(_currentLanguage));
                            AfterLanguageChanged(null, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the fallback <see cref="Language"/> for the <see cref="CurrentLanguage"/>.
        /// </summary>
        public static Language FallbackLanguage
        {
            get
            {
                // The fallback is cached once it has been resolved. Until the font configuration
                // names a culture that is registered, every get re-checks the condition and
                // returns null.
                if (_fallbackLanguage == null && FontConfiguration.CurrentFontConfiguration != null && FontConfiguration.CurrentFontConfiguration.FallbackLanguage != null && !String.IsNullOrEmpty(FontConfiguration.CurrentFontConfiguration.FallbackLanguage.Culture) && AvailableLanguages.ContainsKey(FontConfiguration.CurrentFontConfiguration.FallbackLanguage.Culture))
                {
                    _fallbackLanguage = AvailableLanguages[FontConfiguration.CurrentFontConfiguration.FallbackLanguage.Culture];
                }
                return _fallbackLanguage;
            }
        }

        /// <summary>
        /// Loads a <see cref="Language"/> and appends it to the collection of languages.
        /// </summary>
        /// <param name="culture">The culture string (e.g. "en"). Give "empty" if the default culture should be used.</param>
        /// <param name="cultureName">The culture name (e.g. "en-US").</param>
        /// <param name="name">Name.</param>
        /// <returns>A loaded <see cref="Language"/>.</returns>
        public static Language LoadLanguage(string culture, string cultureName, string name)
        {
            // A culture that is already registered returns the existing instance. The cultureName
            // and name passed in are ignored in that case.
            if (AvailableLanguages.ContainsKey(culture))
            {
                return AvailableLanguages[culture];
            }

            var newLanguage = new Language(culture, cultureName, name);
            // The "en" language becomes the logging language. Reset does not clear this field, so
            // the logging language outlives a Reset.
            if (Constants.LoggingCulture.Equals(newLanguage.Culture))
            {
                _loggingLanguage = newLanguage;
            }
            _availableLanguages.Add(newLanguage.Culture, newLanguage);
            return newLanguage;
        }

        /// <summary>
        /// Gets or sets the culture of the current culture.
        /// </summary>
        public static string CurrentCulture
        {
            get { return _currentLanguage == null ? String.Empty : _currentLanguage.Culture; }
            set
            {
                // Setting the culture that is already current does nothing and raises no events.
                if (_currentLanguage == null || !String.Equals(_currentLanguage.Culture, value))
                {
                    // This instance only carries the culture for the lookup in the CurrentLanguage
                    // setter.
                    CurrentLanguage = new Language { Culture = value }; // dummy
                }
            }
        }

        /// <summary>
        /// Returns the value of the given <paramref name="token" /> in the English language.
        /// If the given <paramref name="token" /> doesn't exist, a debug string will be returned.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>The value in the English language of the given <paramref name="token" />.</returns>
        /// <exception cref="LocalizationException">Is thrown if the <see cref="LoggingLanguage"/> is undefined.</exception> 
        public static string GetLoggingString(Token token)
        {
            // GetLoggingString throws until a language with culture "en" has been loaded.
            if (_loggingLanguage == null)
            {
                throw new LocalizationException("Logging language not set!");
            }

            return _loggingLanguage.GetString(token);
        }

        /// <summary>
        /// Gets a specific application string for the current culture.
        /// If the given string doesn't exist, a debug string will be returned.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>A string.</returns>
        [Obsolete("ApplicationStrings.GetString( string token ) is obsolete. Use: ApplicationStrings.GetString( Token token ) instead.")]
        public static string GetString(string token)
        {
            Log.Warning("ApplicationStrings.GetString( string token = '{0}' ) is obsolete. Use: ApplicationStrings.GetString( Token token ) instead.", token);
            // The warning is logged on every call.
            return CurrentLanguage.GetString(Token.FromId(token));
        }

        /// <summary>
        /// Gets the translation for the given tokenID.
        /// </summary>
        /// <param name="tokenID">Id of the token</param>
        /// <returns>A string in the localized language</returns>
        public static string GetTranslationForReporting(string tokenID)
        {
            // This goes through the CurrentLanguage getter, so the design-time default applies.
            // Outside design time a current language must already be set.
            return CurrentLanguage.GetString(new Token(tokenID));
        }

        /// <summary>
        /// Gets all application strings of the available languages as DataSet.
        /// </summary>
        /// <returns>A DataSet containing all strings.</returns>
        public static DataSet GetStrings()
        {
            // These cultures get the first columns, in this order, whenever their strings are
            // available.
            var languagesInOrderOfPriority = new[] { "en", "de", "fr", "it" };

            DataSet dataset = null;

            try
            {
                // The sorted dictionary makes the remaining languages follow in alphabetical order
                // of their culture.
                var dataTables = new SortedDictionary<string, DataTable>();


                //*-----------------------------------------------------------------
                // Read DataTable for each Language available
                //*-----------------------------------------------------------------
                var serializer = new XmlSerializer(typeof(root));

                foreach (Language language in AvailableLanguages.Values)
                {
                    // Languages without a culture, or without resources, are skipped and get no
                    // column.
                    if (!string.IsNullOrEmpty(language.Culture) && CommonContext.ResourceService.LanguageExists(language.Culture))
                    {
                        try
                        {
                            using (var stringReader = new StringReader(CommonContext.ResourceService.GetApplicationStringsByLanguage(language.Culture)))
                            {
                                var deserialisedData = (root)serializer.Deserialize(stringReader);
                                var deserialisedDataSet = deserialisedData.data.DataSet;

                                // The deserialised table must be named "data" and have "name" and
                                // "value" columns, which AddLanguageColumn reads.
                                dataTables.Add(language.Culture, deserialisedDataSet.Tables["data"]);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure for any single language aborts the whole build. The outer
                            // catch then logs it and returns null.
                            throw new LocalizationException(string.Format("Reading the language: '{0}' failed", language), e );
                        }
                    }
                }

                //*-----------------------------------------------------------------
                // Fill data set with tables
                //*-----------------------------------------------------------------
                dataset = new DataSet();
                var table = dataset.Tables.Add(DataTableName);
                var column = table.Columns.Add(TokenName, typeof(string));
                // The token column is the primary key. Rows.Find in AddLanguageColumn depends on
                // this constraint.
                table.Constraints.Add("PK_Name", column, true );

                //*-----------------------------------------------------------------
                // Add languages in correct order
                //*-----------------------------------------------------------------
                foreach (var language in languagesInOrderOfPriority)
                {
                    if (dataTables.ContainsKey(language))
                    {
                        AddLanguageColumn(language, table, dataTables[language] );
                    }
                }

                //*-----------------------------------------------------------------
                // Add all other columns which were not mentioned in the list of
                // languagesInOrderOfPriority ( e.g. "fi" or "sk" )
                //*-----------------------------------------------------------------
                foreach (var language in dataTables.Keys)
                {
                    AddLanguageColumn(language, table, dataTables[language] );
                }

                //*-----------------------------------------------------------------
                // List table columns for debugging
                //*-----------------------------------------------------------------
                var allCols = String.Empty;
                foreach (DataColumn tableCol in table.Columns)
                {
                    allCols += String.Format("{0}{1}", String.IsNullOrEmpty(allCols) ? "" : ", ", tableCol.ColumnName);
                }

                Log.DebugFlow("ApplicationStrings: DataTable contains following columns: {0}", allCols);
            }
            catch (Exception e)
            {
                // On any failure callers receive null, never a partial DataSet.
                Log.Error(e, "ApplicationStrings.GetStrings() failed.");
                dataset = null;
            }

            return dataset;
        }


        /// <summary>
        /// Translates the given <paramref name="view"/> accordingly to the <see cref="CurrentLanguage"/>.
        /// </summary>
        /// <param name="view">The view which controls and forms should be translated.</param>
        public static void Translate(ITranslatingControl view)
        {
            if (view == null)
            {
                return;
            }

            view.Translate();
        }

        /// <summary>
        /// Gets the <see cref="Language"/> used for logging purposes.
        /// </summary>
        public static Language LoggingLanguage
        {
            get { return _loggingLanguage; }
        }

        /// <summary>
        /// Resets the current state so that it is as if the application was restarted.
        /// </summary>
        public static void Reset()
        {
            // Event subscribers and the logging language are kept. Languages must be loaded again
            // before a current language can be set.
            _currentLanguage = null;
            _fallbackLanguage = null;
            _availableLanguages.Clear();
        }

        /// <summary>
        /// Name of the column for tokens.
        /// </summary>
        public const string TokenName = "Token";

        /// <summary>
        /// Name of the data table.
        /// </summary>
        public const string DataTableName = "LanguageTags";
            
        /// <summary>
        /// Adds a column to the given localized data table and copys all contents of the
        /// original table for the given language.
        /// </summary>
        /// <param name="language">Language to add (e.g. "en")</param>
        /// <param name="table">Localized DataTable</param>
        /// <param name="sourceTable">Original DataTable</param>
        private static void AddLanguageColumn(string language, DataTable table, DataTable sourceTable)
        {
            if (table == null || sourceTable == null || String.IsNullOrEmpty(language))
            {
                return;
            }

            // A language column is filled only once, so repeated calls cannot overwrite it.
            if (table.Columns.Contains(language))
            {
                return;
            }

            table.Columns.Add(language, typeof(string));

            foreach (DataRow row in sourceTable.Rows)
            {
                string tagValue = row["value"].ToString();
                string tag = row["name"].ToString();

                // Empty values are skipped. The cell then stays DBNull, just like a token that
                // this language lacks.
                if (!string.IsNullOrEmpty(tagValue))
                {
                    // Each token gets exactly one row, whichever language introduced it. For
                    // example, with "en" holding A and B and "de" holding B and C, the table has
                    // rows A, B and C. "de" is DBNull in A and "en" is DBNull in C.
                    DataRow localizedRow = table.Rows.Find( tag ) ?? table.Rows.Add(tag);
                    localizedRow[language] = tagValue;
                }
            }
        }
    }
}
