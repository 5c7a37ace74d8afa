/*
 * Loads the font and language configuration from an XML resource into one process-wide static
 * instance. It then ties the current UI language to a font family, whose fonts become
 * System.Drawing fonts on request. Initialize must run first: it reads the screen DPI,
 * deserializes the configuration (falling back to a built-in minimal one on any load failure),
 * subscribes to ApplicationStrings.LanguageChanged, loads each listed language and picks a current
 * one. The LanguageChanged handler chooses the current UILanguage, font family and font table and
 * clears the cached drawing fonts. GetFont builds fonts from that table and caches one per
 * FontType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using Evvonex.Common;

namespace Evvonex.Localization
{
    [Serializable]
    [XmlRoot("FontConfiguration", Namespace = "http://www.belverio.example", IsNullable = false)]
    public class FontConfiguration
    {
        #region private members

        /// <summary>
        /// Baseline screen resolution; the font scaling factor is this value divided by the
        /// measured DPI.
        /// </summary>
        private const float _defaultDPI = 96.0f; /* DPI = 96 is the "standard" number we're using */

        /// <summary>
        /// Backing store for FallbackLanguage. Initialize consults it only when no UILanguage
        /// marked default could be loaded.
        /// </summary>
        public FallbackLanguage _fallbackLanguage;

        /// <summary>
        /// The loaded or minimal configuration. It is null before Initialize and after Reset.
        /// </summary>
        [NonSerialized] private static FontConfiguration _currentFontConfiguration = null;
        /// <summary>
        /// These three are set only by the Language setter, which runs on LanguageChanged, so they
        /// stay null until a language change reaches the handler.
        /// </summary>
        [NonSerialized] private static UILanguage _currentUILanguage = null;
        [NonSerialized] private static FontFamily _currentFontFamily = null;
        [NonSerialized] private static Dictionary<FontType, Evvonex.Localization.Font> _fonts = null;
        /// <summary>
        /// Cache of created drawing fonts per FontType. It is cleared whenever the handler picks a
        /// font family, so fonts are rebuilt from the new family.
        /// </summary>
        [NonSerialized] private static readonly Dictionary<FontType, System.Drawing.Font> _internalFonts = new Dictionary<FontType, System.Drawing.Font>();

        /// <summary>
        /// Set in Initialize's finally block even when initialization fails, so Initialize does its
        /// work only once until Reset.
        /// </summary>
        [NonSerialized] private static bool _isInitialized = false;
        /// <summary>
        /// True only while Initialize is running. It stops a nested or concurrent Initialize call
        /// from starting a second run.
        /// </summary>
        [NonSerialized] private static bool _isInitializing = false;
        /// <summary>
        /// True after CreateMinimalFontConfiguration has replaced a configuration that could not be
        /// loaded.
        /// </summary>
        [NonSerialized] private static bool _isMinimalConfiguration = false;

        /// <summary>
        /// Filled by XmlSerializer from the resource, or by CreateMinimalFontConfiguration.
        /// </summary>
        private List<UILanguage> _uiLanguages;
        private List<FontFamily> _fontFamilies;

        /// <summary>
        /// Stays at 96 and the factor at 1.0 when the DPI cannot be read.
        /// </summary>
        private static float _currentDPI = _defaultDPI;
        private static float _dpiFactor = 1.0f;

        /// <summary>
        /// Serializes Initialize across threads.
        /// </summary>
        private static readonly object _lockObject = new object();

        #endregion

        #region constructor

        /// <summary>
        /// Outside code cannot create instances; they come from deserialization in Initialize or
        /// from CreateMinimalFontConfiguration.
        /// </summary>
        private FontConfiguration()
        {
        }

        #endregion

        #region initialize and properties

        /// <summary>
        /// Gets a value indicating whether this instance is minimal configuration.
        /// </summary>
        /// <value><c>true</c> if this instance is minimal configuration; otherwise, <c>false</c>.</value>
        public static bool IsMinimalConfiguration { get { return _isMinimalConfiguration; } }

        /// <summary>
        /// Gets the is initialized.
        /// </summary>
        /// <value>The is initialized.</value>
        public static bool IsInitialized
        {
            get { return _isInitialized; }
            set { _isInitialized = value; }
        }

        /// <summary>
        /// Initializes the localization.
        /// </summary>
        public static void Initialize()
        {
            // A null path makes the overload below use
            // Constants.DefaultFontConfigurationRepositoryPath.
            Initialize(null);
        }

        /// <summary>
        /// Initializes the localization.
        /// </summary>
        public static void Initialize(string fontConfigurationRepositoryPath)
        {
            // Quick exit without the lock. A caller that arrives while another run is in progress
            // returns at once without waiting for it to finish.
            if (IsInitializing || IsInitialized) 
                return;

            lock (_lockObject)
            {
                // Checked again, as a thread that waited for the lock finds the work done.
                if (IsInitialized)
                    return;

                // Any exception in the steps below is logged by the outer catch, and the finally
                // block still marks the class initialized.
                try
                {
                    IsInitializing = true;
                    // The DPI is read first so that FontSizeFactor is final before any Font.Size
                    // is read.
                    SetCurrentDPI();

                    if (fontConfigurationRepositoryPath == null)
                    {
                        fontConfigurationRepositoryPath = Constants.DefaultFontConfigurationRepositoryPath;
                    }

                    using (Performance.Log("Loaded (deserialized) the font configuration with a text reader (Path = '{0}').", fontConfigurationRepositoryPath))
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(FontConfiguration));

                            try
                            {
                                // The "as" cast yields null rather than throwing if the
                                // deserialized object is not a FontConfiguration.
                                using (TextReader reader = CommonContext.ResourceService.GetTextReaderResourceByName(fontConfigurationRepositoryPath))
                                    _currentFontConfiguration = serializer.Deserialize(reader) as FontConfiguration;
                            }
                            finally
                            {
                                // Replaced with the path the resource service last used, so the
                                // error messages below name the resource that was actually tried,
                                // even when the read threw.
                                fontConfigurationRepositoryPath = CommonContext.ResourceService.LastResourcePath;
                            }

                            // A null result is turned into an exception so the catch below treats
                            // it the same as a read failure.
                            if (_currentFontConfiguration == null)
                                throw new ApplicationException(string.Format("Failed to initialize the font configuration from '{0}'", fontConfigurationRepositoryPath));
                        }
                        catch (Exception exception)
                        {
                            Log.Error(exception, "Failed to initialize the font configuration from '" + fontConfigurationRepositoryPath + "'. Now creating a minimal font configuration...");
                            // Any failure to load ends here. The result is a configuration with
                            // one English default language and a single Western family of 8 pt
                            // Tahoma fonts.
                            CreateMinimalFontConfiguration();
                        }
                    }

                    // Subscribed before CurrentLanguage is assigned below, so if that assignment
                    // raises LanguageChanged, the handler sets the current UI language and fonts.
                    ApplicationStrings.LanguageChanged += ApplicationStrings_LanguageChanged;

                    bool isLanguageDefined = false;

                    // Every listed language is loaded, even after a current one has been chosen.
                    // The first one marked Default whose load returned a language with a
                    // dictionary becomes current. For example, with fr (default, no data) and de
                    // (default), de is chosen.
                    foreach (UILanguage uiLanguage in _currentFontConfiguration.UILanguages)
                    {
                        Language language = ApplicationStrings.LoadLanguage(uiLanguage.Culture, uiLanguage.CultureName, uiLanguage.Name);

                        if (!isLanguageDefined && uiLanguage.Default && language != null && language.IsValidLanguage)
                        {
                            ApplicationStrings.CurrentLanguage = language;
                            isLanguageDefined = true;
                        }
                    }

                    // Second choice: the fallback culture, looked up among the loaded languages by
                    // its lower-cased code, since the FallbackLanguage getter lower-cases it.
                    if (!isLanguageDefined && _currentFontConfiguration.FallbackLanguage != null && !string.IsNullOrEmpty(_currentFontConfiguration.FallbackLanguage.Culture))
                    {
                        if (ApplicationStrings.AvailableLanguages != null && ApplicationStrings.AvailableLanguages.ContainsKey(_currentFontConfiguration.FallbackLanguage.Culture))
                        {
                            ApplicationStrings.CurrentLanguage = ApplicationStrings.AvailableLanguages[_currentFontConfiguration.FallbackLanguage.Culture];
                            isLanguageDefined = true;
                        }
                    }

                    // Third choice: English loaded by its fixed culture code. It is accepted when
                    // the load returns non-null, without the IsValidLanguage check used above.
                    if (!isLanguageDefined)
                    {
                        string fallbackCulture = null;

                        if (_currentFontConfiguration.FallbackLanguage != null)
                            fallbackCulture = _currentFontConfiguration.FallbackLanguage.Culture;

                        Log.Warning("The default language defined in the font configuration (Culture = '{0}') could not be found.", fallbackCulture);

                        Language language = ApplicationStrings.LoadLanguage("en", "en", "English");

                        if (language != null)
                        {
                            ApplicationStrings.CurrentLanguage = language;
                            isLanguageDefined = true;
                        }
                        else
                        {
                            Log.Error("Failed to load default language (Culture = 'en')");
                        }
                    }

                    // Last resort: the first language found when iterating AvailableLanguages. The
                    // loop exists only to take one value and breaks at once.
                    if (!isLanguageDefined /* Fallback: take the first language that could be loaded */)
                    {
                        Log.Warning("The English language could not be found.");

                        if (ApplicationStrings.AvailableLanguages.Count > 0)
                        {
                            foreach (Language language in ApplicationStrings.AvailableLanguages.Values)
                            {
                                ApplicationStrings.CurrentLanguage = language;
                                isLanguageDefined = true;
                                break;
                            }
                        }
                    }

                    // Collects the English names of all loaded languages for a single flow log
                    // line.
                    List<string> availableLanguages = new List<string>();

                    foreach (Language language in ApplicationStrings.AvailableLanguages.Values)
                    {
                        availableLanguages.Add(language.EnglishName);
                    }

                    Log.DetailedFlow("Available Languages: " + string.Join(", ", availableLanguages.ToArray()));

                    if (ApplicationStrings.LoggingLanguage != null)
                        Log.DetailedFlow("Logging Language: '{0} ({1})'.", ApplicationStrings.LoggingLanguage.EnglishName, ApplicationStrings.LoggingLanguage.Culture);
                    else
                        Log.Warning("No Logging Language set!");

                    // Reached only when no language at all could be set. The exception is caught
                    // just below, so callers of Initialize see no exception, only a log entry.
                    if (!isLanguageDefined)
                        throw new LocalizationNotInitializedException("No language files found!");
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Failed to initialize the font configuration from '" + fontConfigurationRepositoryPath + "'.");
                }
                finally
                {
                    // Runs whether or not the steps succeeded, so a failed run still counts as
                    // initialized.
                    IsInitialized = true;
                    IsInitializing = false;
                }
            }
        }

        /// <summary>
        /// Goes through EnsureIsInitialized only while null. That call throws at runtime before
        /// Initialize and may build the minimal configuration afterwards.
        /// </summary>
        public static FontConfiguration CurrentFontConfiguration
        {
            get
            {
                if (_currentFontConfiguration == null)
                    EnsureIsInitialized();

                return _currentFontConfiguration;
            }
        }

        /// <summary>
        /// EnsureIsInitialized never sets the UI language itself, so this can still return null
        /// when no LanguageChanged reached the handler.
        /// </summary>
        public static UILanguage CurrentUILanguage
        {
            get
            {
                if (_currentUILanguage == null)
                    EnsureIsInitialized();

                return _currentUILanguage;
            }
        }

        /// <summary>
        /// Like CurrentUILanguage, this stays null until the handler finds a family whose Code
        /// matches the language's FontFamilyCode.
        /// </summary>
        public static FontFamily CurrentFontFamily
        {
            get
            {
                if (_currentFontFamily == null)
                    EnsureIsInitialized();

                return _currentFontFamily;
            }
        }

        /// <summary>
        /// The font table of the current font family, keyed by FontType, that GetFont reads from.
        /// The handler replaces it when the language changes.
        /// </summary>
        public static Dictionary<FontType, Evvonex.Localization.Font> Fonts
        {
            get { return _fonts; }
            set { _fonts = value; }
        }

        /// <summary>
        /// Returned by GetFont whenever a configured font cannot be produced.
        /// </summary>
        public static System.Drawing.Font DefaultFont
        {
            get { return SystemFonts.DefaultFont; }
        }

        /// <summary>
        /// Only exact FontType member names pass, since Enum.IsDefined compares strings
        /// case-sensitively. A null, empty or unknown name returns null, not DefaultFont.
        /// </summary>
        public static System.Drawing.Font GetFont(string fontType)
        {
            if (!string.IsNullOrEmpty(fontType) && Enum.IsDefined(typeof(FontType), fontType))
            {
                return GetFont((FontType)Enum.Parse(typeof(FontType), fontType, true));
            }
            return null;
        }

        /// <summary>
        /// Order of lookup: initialization check, then the cache, then the current font table. It
        /// throws no exception: any failure is logged and DefaultFont is returned. If no font table
        /// is set yet, it returns DefaultFont without logging.
        /// </summary>
        public static System.Drawing.Font GetFont(FontType fontType)
        {
            try
            {
                EnsureIsInitialized();

                // A cache hit returns the same Font instance that earlier callers received.
                if (_internalFonts.ContainsKey(fontType))
                    return _internalFonts[fontType];

                if (_fonts != null)
                {
                    if (_fonts.ContainsKey(fontType))
                    {
                        Evvonex.Localization.Font frameworkFont = _fonts[fontType];

                        if (frameworkFont != null)
                        {
                            // The size comes from Font.Size and is already DPI-scaled, and the
                            // styles are OR-ed together. For example, Bold and Underline give
                            // FontStyle.Bold | FontStyle.Underline, and no flags give
                            // FontStyle.Regular (0).
                            System.Drawing.Font font = new System.Drawing.Font(frameworkFont.Name,
                                frameworkFont.Size,
                                (frameworkFont.Bold ? FontStyle.Bold : 0) |
                                (frameworkFont.Italic ? FontStyle.Italic : 0) |
                                (frameworkFont.Underline ? FontStyle.Underline : 0) |
                                (frameworkFont.Strikeout ? FontStyle.Strikeout : 0));

                            // Cached until the next font family switch clears the cache.
                            _internalFonts.Add(fontType, font);
                            return font;
                        }
                    }

                    // Also reached when the entry exists but is null; the catch turns this into
                    // DefaultFont.
                    throw new ApplicationException(string.Format("Fonts list does not contain font type: '{0}'.", fontType));
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get a Font object with type: '{0}'.", fontType);
            }

            return DefaultFont;
        }

        /// <summary>
        /// Gets or sets the fallback language.
        /// </summary>
        /// <value>The default language.</value>
        [XmlElement("", Namespace = "")]
        public FallbackLanguage FallbackLanguage
        {
            // May be null, both in a minimal configuration and when the XML has no such element.
            // Initialize checks for that before use.
            get { return _fallbackLanguage; }
            set { _fallbackLanguage = value; }
        }

        /// <summary>
        /// Gets or sets the languages list.
        /// </summary>
        /// <value>The languages list.</value>
        public List<UILanguage> UILanguages
        {
            // Order matters: the first Default entry wins, both in Initialize and in the handler
            // when the new language has an empty culture.
            get { return _uiLanguages; }
            set { _uiLanguages = value; }
        }

        /// <summary>
        /// Gets or sets the font families.
        /// </summary>
        /// <value>The font families.</value>
        public List<FontFamily> FontFamilies
        {
            // Matched by Code against UILanguage.FontFamilyCode; the first match wins.
            get { return _fontFamilies; }
            set { _fontFamilies = value; }
        }
        
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public static void Reset()
        {
            // Clears the flags, the loaded configuration and the current selections, and resets
            // ApplicationStrings, so the next Initialize call runs its whole body again.
            _isInitialized = false;
            _isInitializing = false;
            _isMinimalConfiguration = false;

            _currentFontConfiguration = null;
            _currentUILanguage = null;
            _currentFontFamily = null;

            ApplicationStrings.Reset();
        }
        #endregion

        #region private methods

        #region create minimal configuration

        /// <summary>
        /// Creates the minimal font configuration.
        /// </summary>
        private static void CreateMinimalFontConfiguration()
        {
            // The FallbackLanguage is left null here, so Initialize skips the fallback-culture
            // step and goes straight to loading English.
            _currentFontConfiguration = new FontConfiguration();
            _currentFontConfiguration.UILanguages = new List<UILanguage>();
            _currentFontConfiguration.FontFamilies = new List<FontFamily>();

            CreateMinimalUILanguages(_currentFontConfiguration.UILanguages);
            CreateMinimalFontFamilies(_currentFontConfiguration.FontFamilies);

            _isMinimalConfiguration = true;
        }

        /// <summary>
        /// Creates the minimal languages.
        /// </summary>
        /// <param name="languageList">The language list.</param>
        private static void CreateMinimalUILanguages(ICollection<UILanguage> languageList)
        {
            // The code "Western" has to equal the family code created below, or the handler would
            // find no font family for this language.
            languageList.Add(new UILanguage("en", "en", "English", true, "Western"));
        }

        /// <summary>
        /// Creates the minimal font families.
        /// </summary>
        /// <param name="fontFamilyList">The font family list.</param>
        private static void CreateMinimalFontFamilies(ICollection<FontFamily> fontFamilyList)
        {
            List<Font> fontList = new List<Font>();

            CreateMinimalFonts(fontList);

            // Marked as the default family and given the same code as the minimal English
            // language.
            FontFamily fontFamily = new FontFamily("Western", "Western Font Family", true, fontList);
            fontFamily.FontOrientation = FontOrientation.Western;

            fontFamilyList.Add(fontFamily);
        }

        /// <summary>
        /// Creates the minimal fonts.
        /// </summary>
        /// <param name="fontList">The font list.</param>
        private static void CreateMinimalFonts(ICollection<Font> fontList)
        {
            // One font per listed FontType; only the bold variants differ from the rest.
            fontList.Add(CreateMinimalFont(FontType.NormalFont));
            fontList.Add(CreateMinimalFont(FontType.NormalFontBold, true));
            fontList.Add(CreateMinimalFont(FontType.SmallFont));
            fontList.Add(CreateMinimalFont(FontType.SmallFontBold, true));
            fontList.Add(CreateMinimalFont(FontType.TitleFont));
            fontList.Add(CreateMinimalFont(FontType.TitleFontBold, true));
            fontList.Add(CreateMinimalFont(FontType.GraphTitleFont));
            fontList.Add(CreateMinimalFont(FontType.MenuFont));
            fontList.Add(CreateMinimalFont(FontType.ScaleMarkLabelFont));
            fontList.Add(CreateMinimalFont(FontType.ScaleMarkLabelFontReporting));
            fontList.Add(CreateMinimalFont(FontType.StatusBarFont));
            fontList.Add(CreateMinimalFont(FontType.ToolBarFont));
            fontList.Add(CreateMinimalFont(FontType.ToolTipFont));
            fontList.Add(CreateMinimalFont(FontType.TuningDataGridCellFont));
            fontList.Add(CreateMinimalFont(FontType.TuningDataGridCompressionRatioFont));
            fontList.Add(CreateMinimalFont(FontType.TuningDataGridHeaderFont));
            fontList.Add(CreateMinimalFont(FontType.VerticalFont));
        }

        /// <summary>
        /// Creates the minimal font.
        /// </summary>
        /// <param name="fontType">Type of the font.</param>
        /// <returns></returns>
        private static Font CreateMinimalFont(FontType fontType)
        {
            return CreateMinimalFont(fontType, false);
        }

        /// <summary>
        /// Creates the minimal font.
        /// </summary>
        /// <param name="fontType">Type of the font.</param>
        /// <param name="bold">if set to <c>true</c> [bold].</param>
        /// <returns></returns>
        private static Font CreateMinimalFont(FontType fontType, bool bold)
        {
            // Every minimal font is Tahoma at 8 pt before DPI scaling, with no italic, underline
            // or strikeout.
            return new Font("Tahoma", 8.0f, bold, false, false, false, fontType);
        }
        #endregion

        /// <summary>
        /// Handles the LanguageChanged event of the ApplicationStrings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="LanguageChangedEventArgs"/> instance containing the event data.</param>
        private static void ApplicationStrings_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // Event args that are null are ignored, so the current selection stays unchanged.
            if (e != null)
            {
                Language = e.Language;
            }
        }

        /// <summary>
        /// Chooses the UILanguage for the new language: an empty culture selects the first Default
        /// entry, otherwise the first entry with the same culture string, compared
        /// case-sensitively. If nothing matches, the previous UI language is kept, and the family
        /// lookup runs against it. If no family matches, the font table and cache are left as they
        /// were. Exceptions are logged, not thrown.
        /// </summary>
        private static Language Language
        {
            set
            {
                try
                {
                    if (value != null && _currentFontConfiguration != null)
                    {
                        if (string.IsNullOrEmpty(value.Culture))
                        {
                            foreach (UILanguage uiLanguage in _currentFontConfiguration.UILanguages)
                            {
                                if (uiLanguage.Default)
                                {
                                    _currentUILanguage = uiLanguage;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (UILanguage uiLanguage in _currentFontConfiguration.UILanguages)
                            {
                                if (uiLanguage.Culture == value.Culture)
                                {
                                    _currentUILanguage = uiLanguage;
                                    break;
                                }
                            }
                        }

                        if (_currentUILanguage != null)
                        {
                            foreach (FontFamily fontFamily in _currentFontConfiguration.FontFamilies)
                            {
                                if (_currentUILanguage.FontFamilyCode == fontFamily.Code)
                                {
                                    _currentFontFamily = fontFamily;
                                    _fonts = fontFamily.Fonts;

                                    // The cache is cleared so that GetFont builds fonts from the
                                    // newly chosen family and does not return the old family's
                                    // fonts.
                                    _internalFonts.Clear();
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Set Language failed.");
                }

            }
        }

        private static bool IsInitializing
        {
            get { return _isInitializing; }
            set { _isInitializing = value; }
        }

        /// <summary>
        /// Outside design time, using the class before Initialize throws
        /// LocalizationNotInitializedException. At design time it initializes on demand instead.
        /// Once initialized, a missing configuration is replaced by the minimal one.
        /// </summary>
        private static void EnsureIsInitialized()
        {
            if (!IsInitialized)
            {
                if (CommonContext.IsDesignTime)
                {
                    Initialize();
                    // This return skips the minimal-configuration check below, even if Initialize
                    // left the configuration null.
                    return;
                }
                else
                {
                    throw new LocalizationNotInitializedException("The language translation is not initialized, yet!");
                }
            }

            if (_currentFontConfiguration == null)
                CreateMinimalFontConfiguration();
        }
        #endregion

        #region DPI

        /// <summary>
        /// when using a DPI setting different to 96, the size of font should be scaled accordingly
        /// </summary>
        public static float FontSizeFactor
        {
            // Equals 96 divided by the screen DPI. For example, at 144 DPI it is 0.667, so a font
            // configured at 12 pt comes out at 8 pt.
            get { return _dpiFactor; }
        }

        private static void SetCurrentDPI()
        {
            try
            {
                // A zero window handle asks for the device context of the whole screen, as the
                // Win32 GetDC call does.
                IntPtr dc = Api.GetDC(IntPtr.Zero);

                using (Graphics g = Graphics.FromHdc(dc))
                {
                    _currentDPI = g.DpiX;

                    // The factor is only changed for a positive DPI that differs from 96, which
                    // avoids dividing by zero. Otherwise it keeps its current value.
                    if (_currentDPI != _defaultDPI && _currentDPI > 0)
                    {
                        _dpiFactor = _defaultDPI / _currentDPI;
                    }
                }

                // Releases the screen device context obtained above, after the Graphics object
                // built on it has been disposed.
                Api.ReleaseDC(IntPtr.Zero, dc);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to read the DPI settings from the default device (screen).");
            }
        }
        #endregion
	}
}
