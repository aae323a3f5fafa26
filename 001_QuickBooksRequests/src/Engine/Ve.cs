/*
 * Produces the Atom XML of one item in a single call to K, which reads the item's values into a
 * new StringBuilder and returns the text. The flag g decides whether an <entry> wrapper surrounds
 * the elements, and o decides whether the item's extra attributes are written after the standard
 * ones. Element writes each single element. K keeps no state between calls, so one Ve can be
 * called again after the item changes.
 */
using System.Text;

namespace QuickBooksRequests {
    // Writes one item as Atom XML: as an <entry> (g), or as the feed's own elements for the feed header.
    // rss:title, rss:description, rss:link, rss:guid and rss:pubdate become title, summary, link, id and
    // updated; with o the other attributes follow as prefix:name elements (undeclared prefixes as x:).
    internal sealed class Ve {
        private IKeyReference namespaces;
        private DataRow2 item;
        public bool g = true;
        public bool o = false;

        public Ve(IKeyReference namespaces, bool isFeedHeader, DataRow2 item) {
            this.namespaces = namespaces;
            this.item = item;
            // This overwrites the initializer of g, so g only follows isFeedHeader. o stays false
            // until a caller sets it, and until then the extra attributes are left out.
            g = !isFeedHeader;
        }

        public string K() {
            StringBuilder xml = new StringBuilder();
            if (g) {
                xml.Append("<entry>");
            }
            bool cdata = TextHelper.W(item.S("_cdata_description"), "true");
            Element(xml, "title", item.S("rss:title"), false);
            Element(xml, "id", item.S("rss:guid"), false);
            Element(xml, "updated", item.S("rss:pubdate"), false);
            string link = item.S("rss:link");
            if (link != null) {
                xml.Append("<link href=\"").Append(NameMapper.J(link)).Append("\"/>");
            }
            string description = item.S("rss:description");
            if (description != null) {
                // With _cdata_description set to "true", the text is wrapped in CDATA, and each
                // "]]>" inside it is split over two sections so that it cannot close the section
                // early. For example, "a]]>b" becomes <![CDATA[a]]]]><![CDATA[>b]]>.
                xml.Append("<summary type=\"html\">").Append(cdata ? "<![CDATA[" + description.Replace("]]>", "]]]]><![CDATA[>") + "]]>" : NameMapper.J(description)).Append("</summary>");
            }
            if (o) {
                LineItemList names = item.GetKeys();
                for (int i = 0; i < names.U(); i++) {
                    string name = (string)names.J(i);
                    if (name.StartsWith("_") || name.StartsWith("rss:") || name.IndexOf('@') >= 0) {
                        continue;
                    }
                    int colon = name.IndexOf(':');
                    // Examples: "dc:creator" keeps its name only when namespaces.a("dc") returns
                    // non-null, otherwise it becomes "x:creator". "color" has no colon (colon is
                    // -1), so Substring(0) gives "x:color".
                    string element = colon > 0 && namespaces.a(name.Substring(0, colon)) != null ? name : "x:" + name.Substring(colon + 1);
                    LineItemList values = item.GetValues(name, false);
                    for (int j = 0; values != null && j < values.U(); j++) {
                        Element(xml, element, (string)values.J(j), true);
                    }
                }
            }
            if (g) {
                xml.Append("</entry>");
            }
            return xml.ToString();
        }
        private static void Element(StringBuilder xml, string name, string value, bool empty) {
            if (value == null) {
                return;
            }
            // A null value writes nothing. An empty value becomes <name/> only for the extra
            // attributes (empty true). The standard elements write an empty pair such as
            // <title></title>.
            if (value.Length == 0 && empty) {
                xml.Append('<').Append(name).Append("/>");
                return;
            }
            xml.Append('<').Append(name).Append('>').Append(NameMapper.J(value)).Append("</").Append(name).Append('>');
        }
    }
}
