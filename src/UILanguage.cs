/*
 * A language as listed in the font configuration, adding a default flag and the code of its font
 * family to Language. FontConfiguration picks the first loadable Default entry at startup and
 * matches FontFamilyCode to choose fonts.
 */
using System;
using System.Xml.Serialization;

namespace Evvonex.Localization
{
    [Serializable]
    public class UILanguage : Language
    {
        #region private members

        private bool _default;

        /// <summary>
        /// Compared case-sensitively with FontFamily.Code. With no match, the font table is not
        /// changed.
        /// </summary>
        private string _fontFamilyCode;

        #endregion

        #region construction and destruction

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to read the UILanguages list.
        /// </summary>
        public UILanguage()
        {
        }

        public UILanguage(string culture, string cultureName, string name, bool isDefault, string fontFamilyCode)
            : base(culture, cultureName, name)
        {
            Default = isDefault;
            FontFamilyCode = fontFamilyCode;
        }
        #endregion

        [XmlAttribute("default")]
        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        [XmlAttribute("fontFamilyCode")]
        public string FontFamilyCode
        {
            get { return _fontFamilyCode; }
            set { _fontFamilyCode = value; }
        }
    }
}
