/*
 * Shared base for transaction requests. It supplies the prefix and suffix text for deleting a
 * transaction and for querying one by TxnID, and reads line groups and the line list after a
 * response is parsed. It also maps the transaction ID and exchange rate properties. Subclasses
 * report through GetLineItemIndex and GetGroupIndex which entries of Fields are line groups, or -1
 * for none.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal abstract class TransactionBase : QbRequestBase
    {
        /// <summary>
        /// Read by GetSuffix: IncludeLinkedTxns adds its element when true, and IncludeLineItems,
        /// true by default, adds its element unless HasQboeCredentials returns true.
        /// </summary>
        public bool IncludeLinkedTxns = false;

        public bool IncludeLineItems = true;

        protected internal RefItemList LineList;

        public DollarAmount Total;

        public DollarAmount Balance;

        public TextField CanadianExchangeRate;

        public FloatField ExchangeRate;

        internal abstract int GetLineItemIndex();

        internal abstract int GetGroupIndex();

        public TransactionBase(object owner) : base(owner)
        {
        }

        public void SetIncludeLinkedTxns(bool value)
        {
            IncludeLinkedTxns = value;
        }

        public bool GetIncludeLinkedTxns()
        {
            bool result;
            result = IncludeLinkedTxns;
            return result;
        }

        public void SetIncludeLineItems(bool value)
        {
            IncludeLineItems = value;
        }

        public bool GetIncludeLineItems()
        {
            bool result;
            result = IncludeLineItems;
            return result;
        }

        /// <summary>
        /// QueryPrefix and QuerySuffix wrap the delete request: for an element name E, a TxnDelRq
        /// with TxnDelType E is opened here and closed by QuerySuffix.
        /// </summary>
        internal override string QueryPrefix()
        {
            string result;
            result = "<TxnDelRq><TxnDelType>" + ElementName() + "</TxnDelType>";
            return result;
        }

        internal override string QuerySuffix()
        {
            string result;
            result = "</TxnDelRq>";
            return result;
        }

        internal override string GetPrefix()
        {
            string result;
            // Opens EQueryRq and TxnID for an element name E; GetSuffix must follow the ID to
            // close both.
            result = "<" + ElementName() + "QueryRq><TxnID>";
            return result;
        }

        protected internal override void OnDocumentParsed(XmlTextCodec reader)
        {
            // An index of -1 skips that group. Each ReadItems call starts a new item list, so a
            // parsed response replaces the lines in a group rather than adding to them.
            int index = GetLineItemIndex();
            if ((index != -1))
            {
                LineGroup group = ((LineGroup)Fields[index]);
                group.ReadItems(reader);
            }
            index = GetGroupIndex();
            if ((index != -1))
            {
                LineGroup group = ((LineGroup)Fields[index]);
                group.ReadItems(reader);
            }
            if (LineList != null)
            {
                LineList.ReadItems(reader);
            }
        }

        internal override string GetSuffix()
        {
            // Appends in a fixed order after closing TxnID: IncludeLineItems, IncludeLinkedTxns,
            // the include-return elements, OwnerID 0, then the closing query tag.
            string text = "</TxnID>";
            if (!HasQboeCredentials() && GetIncludeLineItems())
            {
                text += "<IncludeLineItems>true</IncludeLineItems>";
            }
            if (GetIncludeLinkedTxns())
            {
                text += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
            }
            text += BuildIncludeRetElements();
            if (((QbConnection)this).IsCurrentVersionNewer("2.0") && !HasQboeCredentials())
            {
                text += "<OwnerID>0</OwnerID>";
            }
            text = text + "</" + ElementName() + "QueryRq>";
            return text;
        }

        protected internal override string GetContextValue(QueryRequest2 config)
        {
            // TransactionId and ro-TransactionId are rebuilt as Id and ro-Id and handed to the
            // base: when D() is true only the name is passed, otherwise name=W(), so reads and
            // writes both reach the base property.
            if (config.v("TransactionId"))
            {
                if (config.D())
                {
                    config = new QueryRequest2("Id");
                    return base.GetContextValue(config);
                }
                config = new QueryRequest2("Id=" + config.W());
                return base.GetContextValue(config);
            }
            if (config.v("ro-TransactionId"))
            {
                if (config.D())
                {
                    config = new QueryRequest2("ro-Id");
                    return base.GetContextValue(config);
                }
                config = new QueryRequest2("ro-Id=" + config.W());
                return base.GetContextValue(config);
            }
            // Writing ExchangeRate also copies the same text into CanadianExchangeRate when that
            // field exists; reading returns ExchangeRate only.
            if (config.v("ExchangeRate"))
            {
                if (config.D())
                {
                    return ExchangeRate.IsLocked();
                }
                ExchangeRate.SetMaxVersion(config.W());
                if (CanadianExchangeRate != null)
                {
                    CanadianExchangeRate.AssignValue(config.W());
                }
                return "";
            }
            return base.GetContextValue(config);
        }
    }
}
