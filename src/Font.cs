/*
 * Describes one configured font: its face name, point size, style flags and the FontType it
 * serves. Instances are read from XML attributes inside a font family, and
 * FontConfiguration.GetFont turns them into System.Drawing fonts. The size read back is scaled by
 * the current DPI factor.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

namespace Evvonex.Localization
{
	/// <summary>
	/// Summary description for Font.
	/// </summary>
    [Serializable]
    public class Font
	{
        #region private members

        private string _name;
        /// <summary>
        /// Holds the size exactly as set or deserialized; the Size getter applies the DPI scaling.
        /// </summary>
        private float _size;

        private bool _bold;
        private bool _italic;
        private bool _vertical;
        private bool _underline;
        private bool _strikeout;

        private FontType _fontType;

        #endregion

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to build instances from the
		/// configuration file.
		/// </summary>
		public Font()
		{
		}

        /// <summary>
        /// Italic, Underline, Strikeout and Vertical keep their default of false here; the longer
        /// overload sets three of them.
        /// </summary>
        public Font(string name, float size, bool bold, FontType fontType)
        {
            Name = name;
            Size = size;
            Bold = bold;
            FontType = fontType;
        }

        /// <summary>
        /// Chains to the four-argument overload, so name, size, bold and type are assigned before
        /// the extra style flags.
        /// </summary>
        public Font(string name, float size, bool bold, bool italic, bool underline, bool strikeout, FontType fontType)
            : this(name, size, bold, fontType)
        {
            Italic = italic;
            Underline = underline;
            Strikeout = strikeout;
        }

        [XmlAttribute("fontType")]
        public FontType FontType
        {
            get { return _fontType; }
            set { _fontType = value; }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        /// <value>The font size.</value>
        [XmlAttribute("size")]	
        public float Size
        {
            // Multiplies the stored size by FontConfiguration.FontSizeFactor. For example, a
            // stored 8 on a 120 DPI screen gives a factor of 96/120 = 0.8 and returns 6.4.
            get { return (_size * FontConfiguration.FontSizeFactor); }
            // Stores the raw value; no scaling is applied on the way in.
            set { _size = value; }
        }

        [XmlAttribute("bold")]	
        public bool Bold
        {
            get { return _bold; }
            set { _bold = value; }
        }

        [XmlAttribute("italic")]	
        public bool Italic
        {
            get { return _italic; }
            set { _italic = value; }
        }

        [XmlAttribute("vertical")]	
        public bool Vertical
        {
            get { return _vertical; }
            set { _vertical = value; }
        }

        [XmlAttribute("underline")]	
        public bool Underline
        {
            get { return _underline; }
            set { _underline = value; }
        }

        [XmlAttribute("strikeout")]	
        public bool Strikeout
        {
            get { return _strikeout; }
            set { _strikeout = value; }
        }

        public override string ToString()
        {
            // May return null when no name was set or deserialized.
            return Name;
        }
	}
}
