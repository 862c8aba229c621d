// Stand-in for Excel's plain collections the add-ins walk (Areas, PivotTables, SlicerCaches...): a fixed list of items.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExcelHost
{
    /// <summary>Items by 1-based index, a count, and enumeration; a workbook here holds no pivots or slicers, so those are empty.</summary>
    public class HostCollection : HostObject
    {
        private readonly List<object> _items;

        protected HostCollection(List<object> items)
        {
            _items = items;
        }

        public static HostCollection New(System.Type collectionInterface, IEnumerable<object> items) =>
            Create<HostCollection>(new[] { collectionInterface }, items.ToList());

        public int Count => _items.Count;

        public object get_Item(object Index)
        {
            var position = Index is string ? -1 : System.Convert.ToInt32(Index, System.Globalization.CultureInfo.InvariantCulture);
            if (position < 1 || position > _items.Count)
            {
                throw HostErrors.NoItem(Index);
            }

            return _items[position - 1];
        }

        /// <summary>Late-bound Item(index).</summary>
        public object Item(object Index) => get_Item(Index);

        public IEnumerator GetEnumerator() => _items.ToList().GetEnumerator();
    }

    /// <summary>A workbook's custom XML parts, selected by the namespace of their root element.</summary>
    public class HostCustomXmlParts : HostCollection
    {
        private readonly List<object> _parts;

        protected HostCustomXmlParts(List<object> parts)
            : base(parts)
        {
            _parts = parts;
        }

        public static Microsoft.Office.Core.CustomXMLParts New(IEnumerable<object> parts) =>
            Create<HostCustomXmlParts>(new[] { typeof(Microsoft.Office.Core.CustomXMLParts) }, parts.ToList()).As<Microsoft.Office.Core.CustomXMLParts>();

        public Microsoft.Office.Core.CustomXMLParts SelectByNamespace(string NamespaceURI) =>
            New(_parts.Cast<Microsoft.Office.Core.CustomXMLPart>().Where(p => System.Xml.Linq.XElement.Parse(p.XML).Name.NamespaceName == NamespaceURI));
    }
}
