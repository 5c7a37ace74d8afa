using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Evvonex.Common
{
    /// <summary>
    /// The strings of one language file, name to value, read from a .resx document: each
    /// <c>data</c> element of the root gives its name and value; other elements are skipped.
    /// </summary>
    public abstract class StringTableResx : Dictionary<string, string>, IXmlSerializable
    {
        private string _name;

        protected StringTableResx(IEqualityComparer<string> comparer)
            : base(comparer)
        {
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XElement root = (XElement)XNode.ReadFrom(reader);

            foreach (XElement data in root.Elements("data"))
            {
                this[(string)data.Attribute("name")] = (string)data.Element("value");
            }
        }

        /// <summary>
        /// Language files are only read.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        #region comparers

        /// <summary>
        /// Names must match exactly.
        /// </summary>
        public class CaseSensitive : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Equals(x, y);
            }

            public int GetHashCode(string value)
            {
                return value.GetHashCode();
            }
        }

        /// <summary>
        /// Names match in any casing.
        /// </summary>
        public class CaseInsensitive : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x, y);
            }

            public int GetHashCode(string value)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(value);
            }
        }
        #endregion
    }

    /// <summary>
    /// String table whose names are compared by T.
    /// </summary>
    [XmlRoot("root")]
    public class StringTableResx<T> : StringTableResx where T : IEqualityComparer<string>, new()
    {
        public StringTableResx()
            : base(new T())
        {
        }
    }
}
