/*
 * Models a credit card transaction as 19 text children split into an input group and a result
 * group, and converts between them and XML. The constructor fixes the order of the children; the
 * first seven belong to CreditCardTxnInputInfo and the remaining twelve to
 * CreditCardTxnResultInfo. BuildXml walks that order, checks required fields and writes the two
 * groups. SetValue and ParseResponse read the same layout back, looking up each child by its
 * element name inside its group. inputFieldCount is the shared boundary index that both directions
 * depend on.
 */
namespace QuickBooksRequests {
    using System;
    internal sealed class CreditCardTxn : CompositeField {
        private TextField creditCardNumber;
        private TextField expirationMonth;
        private TextField expirationYear;
        private TextField nameOnCard;
        private TextField creditCardAddress;
        private TextField creditCardPostalCode;
        private TextField commercialCardCode;
        private TextField resultCode;
        private TextField resultMessage;
        private TextField creditCardTransId;
        private TextField merchantAccountNumber;
        private TextField authorizationCode;
        private TextField avsStreet;
        private TextField avsZip;
        private TextField reconBatchId;
        private TextField paymentGroupingCode;
        private TextField paymentStatus;
        private TextField txnAuthorizationTime;
        private TextField txnAuthorizationStamp;
        /// <summary>
        /// Index of the first result-group child; both BuildXml and ParseResponse split Children at
        /// this position.
        /// </summary>
        private int inputFieldCount = 0;
        internal CreditCardTxn(object parent, string name, string elementName, int requiredLevel, int categoryLevel, int flags) : base(parent, name, elementName, requiredLevel, categoryLevel, flags) {
            creditCardNumber = new TextField(parent, "", "CreditCardNumber", "CreditCardNumber", 0, 2, 2, 0);
            expirationMonth = new TextField(parent, "", "ExpirationMonth", "ExpirationMonth", 0, 2, 2, 0);
            expirationYear = new TextField(parent, "", "ExpirationYear", "ExpirationYear", 0, 2, 2, 0);
            nameOnCard = new TextField(parent, "", "NameOnCard", "NameOnCard", 0, 2, 2, 0);
            // CreditCardAddress and CommercialCardCode are built with required level 1 and every
            // other child with 0; the XML element name of each child is its fourth argument.
            creditCardAddress = new TextField(parent, "", "CreditCardAddress", "CreditCardAddress", 1, 2, 2, 0);
            creditCardPostalCode = new TextField(parent, "", "CreditCardPostalCode", "CreditCardPostalCode", 0, 2, 2, 0);
            commercialCardCode = new TextField(parent, "", "CommercialCardCode", "CommercialCardCode", 1, 2, 2, 0);
            resultCode = new TextField(parent, "", "ResultCode", "ResultCode", 0, 2, 2, 0);
            resultMessage = new TextField(parent, "", "ResultMessage", "ResultMessage", 0, 2, 2, 0);
            creditCardTransId = new TextField(parent, "", "CreditCardTransID", "CreditCardTransID", 0, 2, 2, 0);
            merchantAccountNumber = new TextField(parent, "", "MerchantAccountNumber", "MerchantAccountNumber", 0, 2, 2, 0);
            authorizationCode = new TextField(parent, "", "AuthorizationCode", "AuthorizationCode", 0, 2, 2, 0);
            avsStreet = new TextField(parent, "", "AVSStreet", "AVSStreet", 0, 2, 2, 0);
            avsZip = new TextField(parent, "", "AVSZip", "AVSZip", 0, 2, 2, 0);
            reconBatchId = new TextField(parent, "", "ReconBatchID", "ReconBatchID", 0, 2, 2, 0);
            paymentGroupingCode = new TextField(parent, "", "PaymentGroupingCode", "PaymentGroupingCode", 0, 2, 2, 0);
            paymentStatus = new TextField(parent, "", "PaymentStatus", "PaymentStatus", 0, 2, 2, 0);
            txnAuthorizationTime = new TextField(parent, "", "TxnAuthorizationTime", "TxnAuthorizationTime", 0, 2, 2, 0);
            txnAuthorizationStamp = new TextField(parent, "", "TxnAuthorizationStamp", "TxnAuthorizationStamp", 0, 2, 2, 0);
            Children = new FieldBase[19];
            Children[0] = creditCardNumber;
            Children[1] = expirationMonth;
            Children[2] = expirationYear;
            Children[3] = nameOnCard;
            Children[4] = creditCardAddress;
            Children[5] = creditCardPostalCode;
            Children[6] = commercialCardCode;
            // Set to 7 because positions 0 to 6 hold the input fields. Inserting or removing an
            // input child without moving this boundary would put fields in the wrong group on both
            // output and parse.
            inputFieldCount = 7;
            Children[7] = resultCode;
            Children[8] = resultMessage;
            Children[9] = creditCardTransId;
            Children[10] = merchantAccountNumber;
            Children[11] = authorizationCode;
            Children[12] = avsStreet;
            Children[13] = avsZip;
            Children[14] = reconBatchId;
            Children[15] = paymentGroupingCode;
            Children[16] = paymentStatus;
            Children[17] = txnAuthorizationTime;
            Children[18] = txnAuthorizationStamp;
            ChildCount = 19;
            // The composite is stamped with minimum version "4.1" and then locked once all
            // children are in place.
            SetMinVersion("4.1");
            Lock();
        }
        /// <summary>
        /// Output runs open element, &lt;CreditCardTxnInputInfo&gt;, input children, a switch to
        /// &lt;CreditCardTxnResultInfo&gt; at index 7, result children, then both closes. Children
        /// without a value are left out entirely.
        /// </summary>
        internal override string BuildXml() {
            XmlBuilder builder = new XmlBuilder();
            builder.sq("<" + ResolveElementName() + ">");
            builder.sq("<CreditCardTxnInputInfo>");
            for (int index = 0; index < ChildCount; index++) {
                // The group switch is written only inside the loop when index reaches
                // inputFieldCount. The closing </CreditCardTxnResultInfo> after the loop pairs
                // with it, so the tags stay balanced only while ChildCount exceeds
                // inputFieldCount, as it does with 19 children and a boundary of 7.
                if (index == inputFieldCount) {
                    builder.sq("</CreditCardTxnInputInfo>");
                    builder.sq("<CreditCardTxnResultInfo>");
                }
                // A child with no value whose ResolveRequirement for the current mode is 0 stops
                // the build with QuickBooksException 201, naming the field, so nothing partial is
                // returned.
                if (!Children[index].HasValue() && Children[index].ResolveRequirement(currentMode) == 0) {
                    throw new QuickBooksException(201, "Required property '" + Children[index].GetFieldName() + "' missing.");
                }
                if (Children[index].HasValue()) {
                    builder.sq(Children[index].BuildXml());
                }
            }
            builder.sq("</CreditCardTxnResultInfo>");
            builder.sq("</" + ResolveElementName() + ">");
            return builder.y();
        }
        internal override void SetValue(string value) {
            // The incoming fragment has no root of its own, so it is wrapped in
            // <CreditCardTxnInfo> to make the absolute paths used in ParseResponse match. The
            // composite is then marked not skipped.
            ParseResponse("<CreditCardTxnInfo>" + value + "</CreditCardTxnInfo>");
            SetSkipped(false);
        }
        public void ParseResponse(string xml) {
            // Null or empty input clears all 19 children, which acts as a reset.
            if (xml == null || xml.Length == 0) {
                for (int index = 0; index < 19; index++) {
                    Children[index].SetValue("");
                }
            } else {
                XmlTextCodec codec = new XmlTextCodec();
                codec.uA();
                // Any exception from loading the text is replaced by QuickBooksException 901. The
                // original exception is not kept.
                try {
                    codec.sV(true);
                    codec.sd(xml);
                } catch (Exception) {
                    throw new QuickBooksException(901, "Unable to parse CreditCardTxnInfo. (Invalid XML)");
                }
                // If the whole input group is absent, inputInfo is null and each input child is
                // set to "". The same happens for an individual child whose element is missing, so
                // stale values never survive a parse.
                XmlNode inputInfo = codec.si("/CreditCardTxnInfo/CreditCardTxnInputInfo");
                for (int index = 0; index < inputFieldCount; index++) {
                    XmlNode node = null;
                    if (inputInfo != null) {
                        node = inputInfo.l(Children[index].ResolveElementName());
                    }
                    if (node != null) {
                        Children[index].SetValue(node.K());
                    } else {
                        Children[index].SetValue("");
                    }
                }
                XmlNode resultInfo = codec.si("/CreditCardTxnInfo/CreditCardTxnResultInfo");
                // Result children are read from their own group starting at the boundary, so a
                // result element that appears under the input group is ignored, and the reverse
                // holds as well.
                for (int index = inputFieldCount; index < ChildCount; index++) {
                    XmlNode node = null;
                    if (resultInfo != null) {
                        node = resultInfo.l(Children[index].ResolveElementName());
                    }
                    if (node != null) {
                        Children[index].SetValue(node.K());
                    } else {
                        Children[index].SetValue("");
                    }
                }
            }
        }
    }
}
