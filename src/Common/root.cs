using System.Data;
using System.Xml;

namespace Evvonex.Common
{
    /// <summary>
    /// A .resx document read as a DataSet; its name is the document's root element.
    /// </summary>
    public class root : DataSet
    {
        /// <summary>
        /// The table of the <c>data</c> elements, with the columns "name" and "value".
        /// </summary>
        public DataTable data
        {
            get { return Tables["data"]; }
        }

        protected override void ReadXmlSerializable(XmlReader reader)
        {
            ReadXml(reader);
        }
    }
}
