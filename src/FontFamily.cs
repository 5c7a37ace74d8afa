/*
 * Groups the fonts for one script or orientation under a code that UI languages refer to.
 * XmlSerializer fills the font list from a Fonts element, and the Fonts property turns that list
 * into a lookup keyed by FontType when it is first read, which FontConfiguration then uses as its
 * font table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evvonex.Localization
{
    [Serializable]
    public class FontFamily
    {
        #region private members

        private string _code;
        private string _name;

        /// <summary>
        /// The minimal configuration sets this to true; the FontConfiguration code does not read
        /// it.
        /// </summary>
        private bool _default;

        private FontOrientation _fontOrientation;

        /// <summary>
        /// The serialized form of the fonts; the keyed dictionary is derived from it.
        /// </summary>
        private List<Font> _fontList;
        [NonSerialized]
        private Dictionary<FontType, Font> _fonts;

        #endregion

        #region constructor

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create families from XML.
        /// </summary>
        public FontFamily()
        {
        }

        public FontFamily(string code, string name, bool isDefault, List<Font> fontList)
        {
            Code = code;
            Name = name;
            Default = isDefault;
            FontsList = fontList;
        }
        #endregion

        [XmlAttribute("code")]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlAttribute("default")]
        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        [XmlAttribute("fontOrientation")]
        public FontOrientation FontOrientation
        {
            get { return _fontOrientation; }
            set { _fontOrientation = value; }
        }

        /// <summary>
        /// Gets the font list, only used to serialize and deserialize xml 
        /// </summary>
        /// <value>The font list.</value>
        [XmlArray("Fonts"), XmlArrayItem("Font", typeof(Font))]	
        public List<Font> FontsList
        {
            get { return _fontList; }
            set { _fontList = value; }
        }

        [XmlIgnore]
        public Dictionary<FontType, Font> Fonts
        {
            // The dictionary is built once on the first read and is not rebuilt if FontsList
            // changes later. It returns null while FontsList is null. A FontType listed twice
            // makes Add throw ArgumentException.
            get
            {
                if (_fonts == null && FontsList != null)
                {
                    _fonts = new Dictionary<FontType, Font>(FontsList.Count);

                    foreach (Font font in FontsList)
                    {
                        _fonts.Add(font.FontType, font);
                    }
                }
                return _fonts;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
