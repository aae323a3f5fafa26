/*
 * Holds the line items of a transaction request and turns them into XML. BuildXml concatenates
 * each item's cachedValue when it has one; otherwise it stamps the group's four names and
 * currentMode onto the item and builds it. ReadItems refills the list from parsed nodes through
 * SetValue and AddEntry, which subclasses override to create items.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal class LineGroup : FieldBase
    {
        protected internal ConnectionList Items;

        internal string SourceName;

        internal string OwnerName;

        internal string TargetName;

        internal string FilterName;

        /// <summary>
        /// sourceName is passed to the base as both the label and the element name.
        /// </summary>
        public LineGroup(object parent, string sourceName, string ownerName, string targetName, string filterName, int kind, int requiredLevel, int mode) : base(parent, sourceName, sourceName, kind, requiredLevel, mode)
        {
            SourceName = sourceName;
            OwnerName = ownerName;
            TargetName = targetName;
            FilterName = filterName;
            Items = new ConnectionList();
        }

        internal override string BuildXml()
        {
            if (Items == null)
            {
                return "";
            }
            string xml = "";
            for (int index = 0; index < Items.ig(); index++)
            {
                AddModField item = (AddModField)Items.I(index);
                // A non-empty cachedValue is used as-is and skips HasValue and the name stamping;
                // items with neither a cache nor a value add nothing.
                if (item.cachedValue.Length > 0)
                {
                    xml += item.cachedValue;
                }
                else if (item.HasValue())
                {
                    // The names and mode are copied onto the item just before it is built, so
                    // changing them with SetAltVersion or SetSourceName affects the next build.
                    item.SetPrefix(SourceName);
                    item.SetRefPrefix(OwnerName);
                    item.SetOverrideName(TargetName);
                    item.SetElementName(FilterName);
                    item.currentMode = currentMode;
                    xml += item.BuildValueWithSource(GetParent());
                }
            }
            return xml;
        }

        /// <summary>
        /// True whenever the list has any entry, even if every item would build to empty text.
        /// </summary>
        internal override bool HasValue()
        {
            if (Items == null)
            {
                return false;
            }
            if (Items.ig() == 0)
            {
                return false;
            }
            return true;
        }

        internal override string GetValueSafe()
        {
            string result;
            result = BuildXml();
            return result;
        }

        internal override void SetValue(string value)
        {
            AddEntry(value);
        }

        /// <summary>
        /// The body is empty here, so a plain LineGroup ignores SetValue and ReadItems adds
        /// nothing; EntryLineGroup overrides it.
        /// </summary>
        public virtual void AddEntry(string value)
        {
        }

        public ConnectionList GetItems()
        {
            ConnectionList result;
            result = Items;
            return result;
        }

        internal void ReadItems(XmlTextCodec reader)
        {
            // A new list replaces the old one, so reading discards earlier items. Only nodes whose
            // a() string equals TargetName or FilterName are passed to SetValue.
            Items = new ConnectionList();
            reader.sy("/[1]");
            ConnectionList nodes = reader.um();
            for (int index = 0; index < nodes.ig(); index++)
            {
                XmlNode node = (XmlNode)nodes.F(index);
                if (node.a().Equals(TargetName) || node.a().Equals(FilterName))
                {
                    SetValue(reader.ResolveFirstValue(node));
                }
            }
        }

        public void SetAltVersion(string value)
        {
            TargetName = value;
        }

        public void SetSourceName(string value)
        {
            SourceName = value;
        }
    }
}
