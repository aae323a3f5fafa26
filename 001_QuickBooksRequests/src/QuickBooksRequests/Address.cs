/*
 * Holds one postal address and converts it to and from XML element text: separate street lines,
 * city, state, postal code, country, note, a name and a default-ship-to flag. LoadFromXml and the
 * SetValue overrides first clear the fields, then ParseXml fills them from child elements, mapping
 * State, Province and County into one state field. BuildXml2 writes the elements back out and
 * picks which ones appear from the parent connection's version and the isEmployee, isShortForm and
 * isFlagged switches. BuildXml wraps that output in the field's element name. HasValue,
 * IsValidAddress and IsValidPostalCode check the stored values without changing them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal sealed class Address : FieldBase
    {
        /// <summary>
        /// When true, BuildXml2 omits Addr3 to Addr5 unless isShortForm is also set, never writes
        /// Country or Note, throws if Addr3 is filled, and in the pre-7.0 regional branch rejects a
        /// non-empty state.
        /// </summary>
        internal bool isEmployee = false;

        /// <summary>
        /// Returned by ParentHasUpdate; it makes IsValidAddress true without checking any field and
        /// lets an employee address write Addr3 to Addr5.
        /// </summary>
        internal bool isShortForm = false;

        /// <summary>
        /// Read through IsFlagged3; with a 6.0 or newer parent it cuts BuildXml2 down to Addr1
        /// through Addr5 only.
        /// </summary>
        internal bool isFlagged = false;

        /// <summary>
        /// Set from owner by the two-argument constructor and to null by the other constructor.
        /// </summary>
        internal object ownerContext = null;

        private string addr1;

        private string addr2;

        private string addr3;

        private string addr4;

        private string addr5;

        private string city;

        private string state;

        private string postalCode;

        private string country;

        private string note;

        private string initialValue;

        private string nameValue;

        /// <summary>
        /// Presence flag set by SetName, so a Name element is written even when the name is empty;
        /// ClearFields resets it.
        /// </summary>
        private bool hasName;

        private bool defaultShipTo;

        /// <summary>
        /// Presence flag for defaultShipTo: once SetDefaultShipTo has run, even with false,
        /// DefaultShipTo is written and HasValue is true.
        /// </summary>
        private bool hasDefaultShipTo;

        public Address(object parent, object owner)
        {
            ownerContext = owner;
            initialValue = "";
            // ClearFields sets every text field to an empty string rather than null, which
            // HasValue and BuildXml2 need because they call Equals and Length on each field.
            ClearFields();
            isEmployee = false;
            isFlagged = false;
            isShortForm = false;
        }

        /// <summary>
        /// Resets the address values and both presence flags. It leaves isEmployee, isShortForm,
        /// isFlagged, ownerContext and initialValue alone, so a reload keeps the output mode.
        /// </summary>
        private void ClearFields()
        {
            addr1 = "";
            addr2 = "";
            addr3 = "";
            addr4 = "";
            addr5 = "";
            city = "";
            state = "";
            postalCode = "";
            country = "";
            note = "";
            nameValue = "";
            hasName = false;
            defaultShipTo = false;
            hasDefaultShipTo = false;
        }

        /// <summary>
        /// Fills every address text field, note included, with the same value; the name is cleared
        /// and both presence flags start false.
        /// </summary>
        internal Address(object parent, string value, string label, string elementName, int kind, int requiredLevel, int mode) : base(parent, label, elementName, kind, requiredLevel, mode)
        {
            addr1 = value;
            addr2 = value;
            addr3 = value;
            addr4 = value;
            addr5 = value;
            note = value;
            city = value;
            state = value;
            postalCode = value;
            country = value;
            initialValue = value;
            ownerContext = null;
            nameValue = "";
            hasName = false;
            defaultShipTo = false;
            hasDefaultShipTo = false;
        }

        /// <summary>
        /// Each setter stores the value before XmlTextCodec.ValidateXmlText runs, so if validation
        /// throws, the field already holds the new text.
        /// </summary>
        public void SetAddr1(string value)
        {
            addr1 = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        /// <summary>
        /// Returns the first address line as stored.
        /// </summary>
        public string IsFlagged()
        {
            string result;
            result = addr1;
            return result;
        }

        /// <summary>
        /// Writes the second address line, which ParentHasEntry reads back; SetAddr3/GetAddr3 and
        /// SetElementName/GetRequirement pair the same way for lines three and four.
        /// </summary>
        public void SetOverrideName(string value)
        {
            addr2 = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public string ParentHasEntry()
        {
            string result;
            result = addr2;
            return result;
        }

        public void SetAddr3(string value)
        {
            addr3 = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public string GetAddr3()
        {
            string result;
            result = addr3;
            return result;
        }

        public void SetElementName(string value)
        {
            addr4 = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public string GetRequirement()
        {
            string result;
            result = addr4;
            return result;
        }

        public void SetAddr5(string value)
        {
            addr5 = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetCity(string value)
        {
            city = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetState(string value)
        {
            state = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetPostalCode(string value)
        {
            postalCode = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetCountry(string value)
        {
            country = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetNote(string value)
        {
            note = value;
            XmlTextCodec.ValidateXmlText(value);
        }

        public void SetIsEmployee(bool value)
        {
            isEmployee = value;
        }

        public void SetIsShortForm(bool value)
        {
            isShortForm = value;
        }

        public void SetIsFlagged(bool value)
        {
            isFlagged = value;
        }

        /// <summary>
        /// Reports isShortForm, the value IsValidAddress checks after the base class's own
        /// ParentHasUpdate.
        /// </summary>
        public bool ParentHasUpdate()
        {
            bool result;
            result = isShortForm;
            return result;
        }

        public bool IsFlagged3()
        {
            bool result;
            result = isFlagged;
            return result;
        }

        /// <summary>
        /// Marks hasName even for an empty string, which makes HasValue true and adds a Name
        /// element to the output.
        /// </summary>
        public void SetName(string value)
        {
            nameValue = value;
            XmlTextCodec.ValidateXmlText(value);
            hasName = true;
        }

        public string GetName()
        {
            string result;
            result = nameValue;
            return result;
        }

        /// <summary>
        /// Sets both the value and its presence flag; only ClearFields, run through ResetAndLoad,
        /// turns the flag off again.
        /// </summary>
        public void SetDefaultShipTo(bool value)
        {
            defaultShipTo = value;
            hasDefaultShipTo = true;
        }

        public bool GetFlags()
        {
            bool result;
            result = defaultShipTo;
            return result;
        }

        /// <summary>
        /// Treats value as a fragment of sibling elements, hence the wrapped parse.
        /// </summary>
        public void LoadFromXml(string value)
        {
            ResetAndLoad(value, true);
        }

        /// <summary>
        /// Clearing first means any element missing from value ends up empty instead of keeping an
        /// earlier value; wrapped false parses value as a complete document.
        /// </summary>
        public void ResetAndLoad(string value, bool wrapped)
        {
            ClearFields();
            ParseXml(value, wrapped);
        }

        /// <summary>
        /// Returns the built inner XML, or an empty string when BuildXml2 throws, for example the
        /// error 211 raised for a state in a restricted employee address.
        /// </summary>
        public string IsReady()
        {
            try
            {
                return BuildXml2();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// SetValue, SetXmlValue and SetXmlFragment all route to LoadFromXml, and GetValueSafe and
        /// GetXmlString route to IsReady, so every entry point uses the wrapped parse and the
        /// exception-swallowing build.
        /// </summary>
        internal override void SetValue(string value)
        {
            LoadFromXml(value);
        }

        internal override string GetValueSafe()
        {
            string result;
            result = IsReady();
            return result;
        }

        internal void SetXmlValue(string value)
        {
            LoadFromXml(value);
        }

        internal string GetXmlString()
        {
            string result;
            result = IsReady();
            return result;
        }

        internal void SetXmlFragment(string value)
        {
            LoadFromXml(value);
        }

        private void ParseXml(string value, bool wrapped)
        {
            XmlTextCodec reader = new XmlTextCodec();
            try
            {
                reader.uA();
                reader.sV(true);
                if (wrapped)
                {
                    // Surrounding value with a Dummy element gives the text a single root, which
                    // XML requires when value holds several sibling elements such as Addr1 and
                    // City.
                    reader.sd("<Dummy>" + value + "</Dummy>");
                    reader.sy("/Dummy");
                }
                else
                {
                    reader.sd(value);
                    reader.sy("/[1]");
                }
                // Each node's a() string is compared against element names with exact,
                // case-sensitive Equals. Unmatched names are ignored, and when a name repeats, the
                // last one read wins.
                ConnectionList nodes = reader.um();
                int count = nodes.ig();
                for (int index = 0; index < count; index++)
                {
                    XmlNode node = (XmlNode)nodes.F(index);
                    string name = node.a();
                    if (name.Equals("Addr1"))
                    {
                        addr1 = node.K();
                    }
                    else if (name.Equals("Addr2"))
                    {
                        addr2 = node.K();
                    }
                    else if (name.Equals("Addr3"))
                    {
                        addr3 = node.K();
                    }
                    else if (name.Equals("Addr4"))
                    {
                        addr4 = node.K();
                    }
                    else if (name.Equals("Addr5"))
                    {
                        addr5 = node.K();
                    }
                    else if (name.Equals("Note"))
                    {
                        note = node.K();
                    }
                    else if (name.Equals("City"))
                    {
                        city = node.K();
                    }
                    else if (name.Equals("State") || name.Equals("Province") || name.Equals("County"))
                    {
                        state = node.K();
                    }
                    else if (name.Equals("PostalCode"))
                    {
                        postalCode = node.K();
                    }
                    else if (name.Equals("Country"))
                    {
                        country = node.K();
                    }
                    else if (name.Equals("Name"))
                    {
                        // Goes through SetName so that hasName is set, even for an empty element.
                        SetName(node.K());
                    }
                    else if (name.Equals("DefaultShipTo"))
                    {
                        // Lower-casing first means True or TRUE count as true; any other text,
                        // empty included, stores false but still sets hasDefaultShipTo.
                        SetDefaultShipTo(node.K().ToLower().Equals("true"));
                    }
                }
            }
            catch (SdkException ex)
            {
                // Only SdkException is converted: the new QuickBooksException carries code 901 and
                // the raw input value, and other exception types pass through.
                throw new QuickBooksException(901, "Error parsing XML in Address: " + ex.ErrorMessage(), value);
            }
        }

        /// <summary>
        /// True as soon as any text field is non-empty or either presence flag is set. isEmployee,
        /// isShortForm and isFlagged do not count, so a freshly cleared Address returns false.
        /// </summary>
        internal override bool HasValue()
        {
            bool result;
            if (!addr1.Equals(""))
            {
                result = true;
                return result;
            }
            if (!addr2.Equals(""))
            {
                result = true;
                return result;
            }
            if (!addr3.Equals(""))
            {
                result = true;
                return result;
            }
            if (!addr4.Equals(""))
            {
                result = true;
                return result;
            }
            if (!addr5.Equals(""))
            {
                result = true;
                return result;
            }
            if (!note.Equals(""))
            {
                result = true;
                return result;
            }
            if (!city.Equals(""))
            {
                result = true;
                return result;
            }
            if (!state.Equals(""))
            {
                result = true;
                return result;
            }
            if (!postalCode.Equals(""))
            {
                result = true;
                return result;
            }
            if (!country.Equals(""))
            {
                result = true;
                return result;
            }
            if (hasName)
            {
                result = true;
                return result;
            }
            if (hasDefaultShipTo)
            {
                result = true;
                return result;
            }
            result = false;
            return result;
        }

        /// <summary>
        /// After trimming, accepts exactly five or nine ASCII digits, or ten characters with a
        /// hyphen at index 5 and digits elsewhere. For example, 12345, 123456789 and 12345-6789
        /// pass, while 1234-56789, 1234 and an empty code fail.
        /// </summary>
        internal bool IsValidPostalCode()
        {
            int i = 0;
            string text = postalCode.Trim();
            int length = text.Length;
            bool result = default(bool);
            if (length == 5 || length == 9)
            {
                for (i = 0; i < length; i++)
                {
                    if (text[i] < '0' || text[i] > '9')
                    {
                        result = false;
                        return result;
                    }
                }
            }
            else if (length == 10)
            {
                for (i = 0; i < length; i++)
                {
                    if (i == 5)
                    {
                        if (text[i] != '-')
                        {
                            result = false;
                            return result;
                        }
                        continue;
                    }
                    if (text[i] < '0' || text[i] > '9')
                    {
                        result = false;
                        return result;
                    }
                }
            }
            else
            {
                result = false;
                return result;
            }
            result = true;
            return result;
        }

        internal bool HasState()
        {
            bool result;
            // There is no trimming, so a state made only of spaces still counts as present.
            result = ((state.Length > 0) ? true : false);
            return result;
        }

        /// <summary>
        /// Returns true at once when the base class's ParentHasUpdate is true or isShortForm is
        /// set. Otherwise it needs a street line in Addr1, Addr2 or Addr3 (Addr4 and Addr5 do not
        /// count), a city, a state, and a postal code that passes IsValidPostalCode.
        /// </summary>
        internal bool IsValidAddress()
        {
            bool result;
            if (base.ParentHasUpdate())
            {
                result = true;
            }
            else if (ParentHasUpdate())
            {
                result = true;
            }
            else
            {
                result = ((!addr1.Equals("") || !addr2.Equals("") || !addr3.Equals("")) && (!city.Equals("") && HasState()) && IsValidPostalCode()) ? true : false;
            }
            return result;
        }

        /// <summary>
        /// Returns null, not an empty string.
        /// </summary>
        public string GetEmptyValue()
        {
            string result = null;
            return result;
        }

        /// <summary>
        /// Always writes the element, so an empty value becomes an empty start and end tag pair.
        /// </summary>
        internal string FormatElement(string tag, string value)
        {
            string result;
            result = FormatOptionalElement(tag, value, true);
            return result;
        }

        /// <summary>
        /// Only the value goes through EscapeXml; the tag is inserted as given, so callers must
        /// pass a valid element name.
        /// </summary>
        internal string FormatOptionalElement(string tag, string value, bool always)
        {
            string result;
            if (value.Length == 0 && !always)
            {
                result = "";
            }
            else
            {
                string[] obj = new string[7] { "<", tag, ">", null, null, null, null };
                obj[3] = XmlTextCodec.EscapeXml(value);
                obj[4] = "</";
                obj[5] = tag;
                obj[6] = ">";
                result = string.Concat(obj);
            }
            return result;
        }

        /// <summary>
        /// With no parent, every version check passes, so a detached address writes all versioned
        /// elements. Otherwise the parent must be a QbConnection or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal bool IsVersionAtLeast(string version)
        {
            bool result;
            if (GetParent() == null)
            {
                result = true;
                return result;
            }
            result = ((QbConnection)GetParent()).IsCurrentVersionNewer(version);
            return result;
        }

        internal string BuildXml2()
        {
            string xml = "";
            string text = "State";
            // This branch is reached only when IsVersionAtLeast returned false, which needs a
            // non-null parent for the cast below. A QbxmlVersion starting with CA picks Province,
            // other non-employee addresses pick County, and employee addresses keep State but must
            // leave it empty.
            if (!IsVersionAtLeast("7.0") && base.ParentHasUpdate())
            {
                if (((QbConnection)GetParent()).QbxmlVersion.StartsWith("CA"))
                {
                    text = "Province";
                }
                else if (isEmployee)
                {
                    if (state.Length > 0)
                    {
                        throw new QuickBooksException(211, "Address state/county is not allowed in UK, AU, or OZ Employee addresses.");
                    }
                }
                else
                {
                    text = "County";
                }
            }
            // Flagged addresses on 6.0 or newer return just the five street lines, each written
            // even when empty, and skip Name, city, state, postal code, country, note and
            // DefaultShipTo.
            if (IsVersionAtLeast("6.0") && IsFlagged3())
            {
                xml += FormatElement("Addr1", addr1);
                xml += FormatElement("Addr2", addr2);
                xml += FormatElement("Addr3", addr3);
                xml += FormatElement("Addr4", addr4);
                xml += FormatElement("Addr5", addr5);
                return xml;
            }
            if (addr3.Length > 0 && isEmployee && !isShortForm)
            {
                throw new QuickBooksException(211, "Address line 3 is not allowed for this operation.");
            }
            if (hasName)
            {
                xml += FormatElement("Name", nameValue);
            }
            xml += FormatElement("Addr1", addr1);
            xml += FormatElement("Addr2", addr2);
            // Addr3 and Addr4 are written even when empty, and Addr5 only when it has text. For
            // example, with no parent and only Addr1 set on a non-employee address, the output has
            // Addr1 through Addr4, City, State, PostalCode and Country, and leaves out Addr5 and
            // Note.
            if (!isEmployee || isShortForm)
            {
                xml += FormatElement("Addr3", addr3);
                if (IsVersionAtLeast("2.0"))
                {
                    xml += FormatElement("Addr4", addr4);
                }
                if (IsVersionAtLeast("6.0"))
                {
                    xml += FormatOptionalElement("Addr5", addr5, false);
                }
            }
            // City, the chosen state tag and PostalCode are always written, empty or not.
            xml += FormatElement("City", city);
            xml += FormatElement(text, state);
            xml += FormatElement("PostalCode", postalCode);
            if (!isEmployee)
            {
                xml += FormatElement("Country", country);
            }
            if (IsVersionAtLeast("6.0") && !isEmployee)
            {
                xml += FormatOptionalElement("Note", note, false);
            }
            if (hasDefaultShipTo)
            {
                // Written as lower-case true or false, and only when SetDefaultShipTo ran or the
                // parsed XML held the element.
                xml += FormatElement("DefaultShipTo", defaultShipTo ? "true" : "false");
            }
            return xml;
        }

        internal override string BuildXml()
        {
            string result;
            // Unlike IsReady, this lets exceptions from BuildXml2 propagate.
            result = "<" + ResolveElementName() + ">" + BuildXml2() + "</" + ResolveElementName() + ">";
            return result;
        }

        /// <summary>
        /// Handles two property names, Name and DefaultShipTo. When D() is true it returns the
        /// current value, with the boolean as True or False via Conversions.ToString; otherwise it
        /// stores W() or K() and returns an empty string. Any other name throws SdkException 202.
        /// </summary>
        public string GetConfigValue(string value)
        {
            QueryRequest2 config = new QueryRequest2(value);
            string result;
            if (config.v("Name"))
            {
                if (config.D())
                {
                    result = GetName();
                }
                else
                {
                    SetName(config.W());
                    result = "";
                }
            }
            else if (config.v("DefaultShipTo"))
            {
                if (config.D())
                {
                    result = Conversions.ToString(GetFlags());
                }
                else
                {
                    SetDefaultShipTo(config.K());
                    result = "";
                }
            }
            else
            {
                throw new SdkException(202, "Unknown config property name.");
            }
            return result;
        }

        public void Commit()
        {
            CommitChanges(true);
        }

        public void CommitChanges(bool value)
        {
        }
    }
}
