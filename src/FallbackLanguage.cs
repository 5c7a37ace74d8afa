/*
 * Holds the culture code of the language to use when no default UI language loads. The getter
 * returns null for an empty value and lower-cases anything else.
 */
using System;
using System.Xml.Serialization;

namespace Evvonex.Localization
{
    [Serializable]
    public class FallbackLanguage
    {
        #region private members

        /// <summary>
        /// Stays "en" when the XML has no culture attribute.
        /// </summary>
        private string _culture = "en";

        #endregion

        [XmlAttribute("culture")]
        public string Culture
        {
            get
            {
                if (string.IsNullOrEmpty(_culture))
                    return null;

                return _culture.ToLower();
            }
            set { _culture = value; }
        }
    }
}
