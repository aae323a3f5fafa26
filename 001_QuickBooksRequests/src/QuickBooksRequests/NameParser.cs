using System;
using System.Data.Common;

namespace QuickBooksRequests
{
	internal sealed class VendorCredit : VendorTransaction
	{
		internal override string ElementName()
		{
			string name = "VendorCredit";
			return name;
		}

		internal override int GetLineItemIndex()
		{
			// The indexes 16 here and 18 below must match the slots of expenseLines and itemLines
			// in ClearFields.
			int index = 16;
			return index;
		}

		internal override int GetGroupIndex()
		{
			int index = 18;
			return index;
		}

		protected internal override void ClearFields()
		{
			base.ClearFields();
			// The array size and FieldCount must agree with the 23 slots filled below. The slot
			// index, not the assignment order, sets each field's position, so expense lines (15,
			// 16) come before item lines (17, 18).
			Fields = new FieldBase[23];
			FieldCount = 23;
			amountDue = new DollarAmount(this, "", "Amount", "CreditAmount", 2, 2, 0);
			LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			isTaxIncluded.SetMinVersion("8.0");
			salesTaxCodeRef.SetMinVersion("8.0");
			ExchangeRate.SetMinVersion("8.0");
			Fields[0] = txnId;
			Fields[1] = timeCreated;
			Fields[2] = timeModified;
			Fields[3] = editSequence;
			Fields[4] = transactionNumber;
			Fields[5] = vendorRef;
			Fields[6] = apAccountRef;
			Fields[7] = transactionDate;
			Fields[8] = amountDue;
			Fields[9] = currencyRef;
			Fields[10] = refNumber;
			Fields[11] = memo;
			Fields[12] = isTaxIncluded;
			Fields[13] = salesTaxCodeRef;
			Fields[14] = ExchangeRate;
			Fields[17] = clearItemLines;
			Fields[18] = itemLines;
			Fields[15] = clearExpenseLines;
			Fields[16] = expenseLines;
			Fields[19] = LineList;
			Fields[20] = Total;
			Fields[21] = Balance;
			Fields[22] = CanadianExchangeRate;
		}

		public VendorCredit(object acct, object parent) : base(parent)
		{
			// acct is used only as the notifier, and only when it implements IEntryListBase. Any
			// other object is ignored.
			if (acct is IEntryListBase)
			{
				Notifier = (IEntryListBase)acct;
			}
			ClearFields();
		}

		protected internal override string BuildRequestBody(int how)
		{
			string @out;
			// Both lists are checked before the base body is built, and a null list counts as
			// empty. If neither list has entries, error 999 is thrown.
			if ((itemLines.GetItems() == null || itemLines.GetItems().ig() == 0) && (expenseLines.GetItems() == null || expenseLines.GetItems().ig() == 0))
			{
				throw new QuickBooksException(999, "You must include Items or Expenses in a Vendor Credit.");
			}
			@out = base.BuildRequestBody(how);
			return @out;
		}

		public ConnectionList GetApAccountListId()
		{
			ConnectionList linked = LineList.GetItems();
			return linked;
		}
		public ConnectionList GetItemLines() { return GetLineItems(); }

		protected internal override void RejectUpdate()
		{
			if (!((QbConnection)this).IsCurrentVersionNewer("8.0"))
			{
				throw new QuickBooksException(752, "QBXMLVersion must be 8.0 or higher to modify Vendor Credits.");
			}
		}
	}

	internal sealed class WordList
	{
		public string[] Values;
		// count of the number of meaningful tokens stored, always less than parts.length
		public int Count;
		internal WordList()
		{
			Values = new string[10];
			this.Count = 0;
		}

		internal void Add(string a)
		{
			// Values has ten slots but Count stops at 9. The tenth and every later word all
			// overwrite Values[9], which lies outside Count, and Assemble only reads up to Count -
			// 1, so words past the ninth are dropped.
			Values[this.Count] = a;
			if (this.Count < 9)
			{
				this.Count++;
			}
		}

		/// <summary>
		/// This joins Values[a] through Values[b] inclusive with single spaces. With {"Mary",
		/// "Ann", "Smith"}, Join(0, 1) gives "Mary Ann". When a &gt;= b, only Values[a] is
		/// returned.
		/// </summary>
		internal string Join(int a, int b)
		{
			string joined = Values[a];
			while (a < b)
			{
				a++;
				joined = joined + " " + Values[a];
			}
			return joined;
		}
	}

	internal sealed class NameParseException : System.Exception
	{
		// Signals a name that cannot be parsed
		public NameParseException()
		{
		}
	}

	internal sealed class NameParser
	{
		//  Class used to return name portion information
		private string first;
		private string middle;
		private string last;
		private string title;
		private string fullName;
		public NameParser()
		{
			first = "";
			middle = "";
			last = "";
			title = "";
			fullName = "";
		}

		public string GetFirstName()
		{
			string result = first;
			return result;
		}

		public string GetMiddleName()
		{
			string result = middle;
			return result;
		}

		public string GetLastName()
		{
			string result = last;
			return result;
		}

		public string GetSuffix()
		{
			string result = title;
			return result;
		}

		public string GetFullName()
		{
			string result = fullName;
			return result;
		}

		// Return number of tokens recognized as title, or 0 if none.
		private int TitleLength(string str, int pos)
		{
			int rc = 0;
			string lower = (str.ToLower()) + "     ";// get a bit more space to avoid going past
			// end of the string
			if ((TextCodec.B(lower, pos, pos + 3)).Equals("mrs"))
			{
				rc = 3;
			}
			else
			{
				if ((TextCodec.B(lower, pos, pos + 2)).Equals("ms"))
				{
					rc = 2;
				}
				else
				{
					if ((TextCodec.B(lower, pos, pos + 2)).Equals("dr"))
					{
						rc = 2;
					}
					else
					{
						if ((TextCodec.B(lower, pos, pos + 2)).Equals("mr"))
						{
							rc = 2;
						}
						else
						{
							if ((TextCodec.B(lower, pos, pos + 4)).Equals("miss"))
							{
								rc = 4;
							}
						}
					}
				}
			}
			// A match counts only when a period or space follows it, so "Drew" is not read as
			// "Dr". The count then includes that period or space.
			if (rc > 0)
			{
				if (lower[pos + rc] == '.' || lower[pos + rc] == ' ')
				{
					// advance past the period
					rc++;
				}
				else
				{
					// move back if we do not advance past period.
					rc = 0;
				}
			}
			// This clamps a bare title: "Dr" gets rc 3 from the padding space and is cut back to
			// the string length 2.
			if (rc > 0 && rc > str.Length)
			{
				rc = str.Length;
			}
			int result = rc;
			return result;
		}

		// Is this a valid name character?

		private bool IsNameChar(char c)
		{
			// Only ASCII letters, hyphen, period and comma qualify. Digits, apostrophes and
			// accented letters make WordLength throw, and Parse then falls back to the whole
			// string as the first name.
			bool result = c == '-' || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '.' || c == ',';
			return result;
		}

		// Find the amount of textual data in the string beginning at pos.
		private int WordLength(string str, int pos)
		{
			int rc = 0;
			while (pos < str.Length)
			{
				// Only the space character separates words; a tab is rejected as a non-name
				// character.
				if (str[pos] == ' ')
				{
					return rc;
				}
				if (IsNameChar(str[pos]))
				{
					rc++;
					pos++;
				}
				else
				{
					throw new NameParseException();
				}
			}
			return rc;
		}

		// Find amount of whitespace in the string starting at pos.
		private int SpaceLength(string str, int pos)
		{
			int rc = 0;
			while (pos < str.Length)
			{
				if (str[pos] != ' ')
				{
					break;
				}
				rc++;
				pos++;
			}
			return rc;
		}

		// Split the text starting at pos into words and store them in parts.
		private void ParseWords(string str, int pos, WordList parts)
		{
			int len = WordLength(str, pos);
			// At least one word is required, so an empty remainder, such as text ending in a
			// comma, throws.
			if (len == 0)
			{
				throw new NameParseException();
			}
			parts.Add(TextCodec.B(str, pos, pos + len));
			pos += len;
			// The loop ends when WordLength returns 0. Spaces were skipped just before, so that
			// happens only at the end of the string.
			do
			{
				pos += SpaceLength(str, pos);
				len = WordLength(str, pos);
				if (len > 0)
				{
					parts.Add(TextCodec.B(str, pos, pos + len));
					pos += len;
				}
			}
			while (len > 0);
		}

		// Parse "(TITLE) FirstName...."; a leading title is stored separately.
		private void ParseTitledName(string str, int pos, WordList parts)
		{
			// The length includes the following period or space. For "Mr. John" it is 3, and
			// SpaceLength then skips ahead to "John".
			int len = TitleLength(str, pos);
			if (len > 0)
			{
				// found title
				title = TextCodec.B(str, pos, pos + len);
				pos += len;
				pos += SpaceLength(str, pos);
			}
			ParseWords(str, pos, parts);
		}

		// Parse out a name of the form LastName, First Middle OR (Title) First Middle Last
		private void SplitName(string nameStr, WordList firstParts, WordList lastParts)
		{
			nameStr = nameStr.Trim();
			// splits at the first comma
			int com = nameStr.IndexOf(',');
			if (com == -1)
			{
				// no comma
				ParseTitledName(nameStr, 0, firstParts);
			}
			else
			{
				// Words before the comma form the last name. A title may only follow the comma, as
				// in "Smith, Dr. John".
				ParseWords(TextCodec.B(nameStr, 0, com), 0, lastParts);
				ParseTitledName(TextCodec.sy(nameStr, com + 1), SpaceLength(nameStr, com + 1), firstParts);
			}
		}

		// Does the string look like this: "J."

		private bool IsInitial(string s)
		{
			bool result;
			if (s.Length > 2)
			{
				result = false;
			}
			else
			{
				if (s.Length == 0)
				{
					result = false;
				}
				else
				{
					if (s.Length == 1)
					{
						result = IsNameChar(s[0]);
					}
					else
					{
						result = IsNameChar(s[0]) && s[1] == '.';
					}
				}
			}
			return result;
		}

		// reconstitute name.
		private void Assemble(WordList firstParts, WordList lastParts)
		{
			// clear out old ones, just in case
			first = "";
			middle = "";
			last = "";
			if (lastParts.Count > 0)
			{
				last = lastParts.Join(0, lastParts.Count - 1);
				// This needs at least two first words, so "Smith, J." keeps "J." as the first
				// name. "Smith, John Q." gives first "John", middle "Q.", last "Smith".
				if (firstParts.Count > 1 && (IsInitial(firstParts.Values[firstParts.Count - 1])))
				{
					// it has a middle initial!
					middle = firstParts.Values[firstParts.Count - 1];
					first = firstParts.Join(0, firstParts.Count - 2);
				}
				else
				{
					first = firstParts.Join(0, firstParts.Count - 1);
				}
			}
			else
			{
				if (firstParts.Count > 2)
				{
					// The scan starts at the second-to-last word and stops before index 0, so
					// neither the first nor the final word is ever taken as the middle initial.
					int f = firstParts.Count - 2;
					bool pos = false;
					// Now count backwards until you find the middle initial.
					while (!pos && f > 0)
					{
						if (IsInitial(firstParts.Values[f]))
						{
							pos = true;
						}
						else
						{
							f--;
						}
					}
					// Words before the initial form the first name and all words after it form the
					// last name: "John Q. Public Jr" gives first "John", middle "Q.", last "Public
					// Jr".
					if (pos)
					{
						middle = firstParts.Values[f];
						first = firstParts.Join(0, f - 1);
						last = firstParts.Join(f + 1, firstParts.Count - 1);
					}
					else
					{
						// Without an initial, the final word alone is the last name: "Mary Ann
						// Smith" gives first "Mary Ann", last "Smith".
						last = firstParts.Values[firstParts.Count - 1];
						first = firstParts.Join(0, firstParts.Count - 2);
					}
				}
				else
				{
					if (firstParts.Count == 2)
					{
						last = firstParts.Values[1];
						first = firstParts.Values[0];
					}
					else
					{
						if (firstParts.Count == 1)
						{
							// A single word is a last name only when a title came before it, as in
							// "Dr. Smith".
							if (title.Equals(""))
							{
								first = firstParts.Values[0];
							}
							else
							{
								last = firstParts.Values[0];
							}
						}
					}
				}
			}
		}

		// Attempt to Parse most of the common name formats; result stored in
		// members of this object.
		public bool Parse(string nameStr)
		{
			bool result;
			try
			{
				fullName = nameStr;
				// title is cleared first because TitleLength only assigns it when a title is
				// found, and Assemble reads it.
				title = "";
				WordList tempFirst = new WordList();
				WordList tempLast = new WordList();
				SplitName(nameStr, tempFirst, tempLast);
				Assemble(tempFirst, tempLast);
			}
			catch (NameParseException)
			{
				// On unparseable input, the whole string becomes the first name and false is
				// returned. fullName still holds the input.
				first = nameStr;
				middle = "";
				last = "";
				title = "";
				return false;
			}
			result = true;
			return result;
		}
	}

	/// <summary>
	/// HasValue is true only while Value differs from DefaultValue, so setting the initial text
	/// back reads as unset.
	/// </summary>
	internal class TextField : FieldBase
	{
		// use protected so write() can still access it
		protected internal string Value;
		protected internal string DefaultValue;

		// maximum length, 0 for none
		protected internal int MaxLength;
		// when set, the element is written even if its value is empty
		internal bool ForceOutput;

		internal TextField()
		{
		}

		internal TextField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			Value = init;
			DefaultValue = init;
			MaxLength = 0;
			ForceOutput = true;
		}

		// field with max length
		internal TextField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version, int maxLength) : base(acct, displayName, fieldName, when, ordered, version)
		{
			Value = init;
			DefaultValue = init;
			MaxLength = maxLength;
			ForceOutput = true;
		}

		internal virtual void SetValue3(string value)
		{
			// null is stored as "" and skips the length check.
			if (value == null)
			{
				Value = "";
				return;
			}

			// MaxLength is enforced only when ParentOrDefault() returns true. Otherwise any length
			// is stored.
			if (!ParentOrDefault())
			{
				Value = value;
			}
			else if (value.Length > MaxLength && MaxLength != 0)
			{
				// Value is replaced before the throw, so a caller that catches error 101 no longer
				// has the previous value.
				Value = TextCodec.B(value, 0, MaxLength);
				throw new QuickBooksException(101, "String " + value + " too long. Maximum length: " + MaxLength);
			}
			else
			{
				Value = value;
			}
		}

		// Sets the value, and sets the value set flag
		internal void AssignValue(string value)
		{
			// Unlike SetValue, this path also calls SetSkipped(true).
			SetSkipped(true);
			SetValue3(value);
		}

		internal override void SetValue(string value)
		{
			SetValue3(value);
		}

		internal string GetValue()
		{
			string result = Value;
			return result;
		}

		internal override string GetValueSafe()
		{
			string result = Value;
			return result;
		}

		internal string GetCategoryLevel()
		{
			string result = DefaultValue;
			return result;
		}

		internal override bool HasValue()
		{
			string current = Value;
			bool result = !current.Equals(DefaultValue);
			return result;
		}

		// return the field value as an XML element
		internal override string BuildXml()
		{
			string @out;
			// An empty value is left out only when ForceOutput is false. Both constructors set it
			// to true, so empty elements are written by default.
			if (!GetForceOutput() && Value.Length == 0)
			{
				@out = "";
			}
			else
			{
				@out = "<" + ResolveElementName() + ">" + XmlTextCodec.EscapeXml(Value) + "</" + ResolveElementName() + ">";
			}
			return @out;
		}

		public bool GetForceOutput()
		{
			bool result = ForceOutput;
			return result;
		}
		public void SetForceOutput(bool value)
		{
			ForceOutput = value;
		}
	}

	internal sealed class DateTimeField : TextField
	{
		internal DateTimeField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, init, displayName, fieldName, when, ordered, version)
		{
			MaxLength = 0;
		}

		// no length checking
		internal override void SetValue(string value)
		{
			// No null or format check happens here; SetValue3 holds those rules.
			Value = value;
		}

		internal override void SetValue3(string value)
		{
			if (value == null)
			{
				throw new QuickBooksException(102);
			}
			else
			{
				// set to the value assigned; be lenient sometimes about length of field
				if (ParentHasUpdate())
				{
					Value = (value).Trim();
				}
				else
				{
					if (((QbConnection)GetParent()).IsCurrentVersionNewer("6.0"))
					{
						Value = (value).Trim();
					}
					else
					{
						// A value equal to DefaultValue skips the check entirely.
						if (!(value).Equals(DefaultValue))
						{
							bool b = true;
							string t = (value).Trim();
							// Only two shapes pass: exactly 10 characters as "12-3456789", or
							// exactly 11 as "123-45-6789". Anything else throws 102.
							if (t.Length < 10)
							{
								throw new QuickBooksException(102);
							}
							else
							{
								if (t.Length == 10)
								{
									// check if t looks like ##-#######
									for (int i = 0; i < 10; i++)
									{
										if (i == 2)
										{
											b = b && t[2] == '-';
										}
										else
										{
											b = b && t[i] >= '0' && t[i] <= '9';
										}
									}
								}
								else
								{
									b = false;
								}
								if (!b)
								{
									if (((t.Length == 11)))
									{
										// Check to see if it looks like ###-##-####
										b = true;
										for (int i = 0; i < 11; i++)
										{
											if (i == 3 || i == 6)
											{
												b = b && t[i] == '-';
											}
											else
											{
												b = b && t[i] >= '0' && t[i] <= '9';
											}
										}
									}
								}
								if (!b)
								{
									throw new QuickBooksException(102);
								}
							}
						}
						// The check ran on the trimmed copy t, but the argument is stored as
						// given.
						Value = value;
					}
				}
			}
		}
	}
	internal sealed class DateField : TextField
	{
		internal DateField()
		{
			DefaultValue = "";
		}

		internal DateField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, init, displayName, fieldName, when, ordered, version)
		{
			MaxLength = 0;
		}

		// reorders a month/day/year date into year-month-day
		private string NormalizeDate(string date, char divider)
		{
			string outDate = "";
			string year = "";
			string month = "";
			string day = "";
			// Example: "3/7/24" has dividers at 1 and 3. Month and day get a leading zero and the
			// two-character year gets "20", giving "2024-03-07". With fewer than two dividers the
			// input is returned unchanged.
			int divPos = date.IndexOf(divider);
			int divPos2 = date.IndexOf(divider, divPos + 1);
			if (divPos2 == -1)
			{
				return date;
			}
			else
			{
				if (divPos == 1)
				{
					month = "0";
				}
				month = month + (TextCodec.B(date, 0, divPos));
				if (divPos2 - divPos == 2)
				{
					day = "0";
				}
				day = day + (TextCodec.B(date, divPos + 1, divPos2));
				// Only exactly two characters after the second divider get the prefix, so
				// "3/7/2024" keeps its year and also gives "2024-03-07".
				if (date.Length - divPos2 == 3)
				{
					// two digit years are taken as 20##
					year = "20";
				}
				year = year + (TextCodec.sy(date, divPos2 + 1));
				outDate = year + "-" + month + "-" + day;
				return outDate;
			}
		}

		private string NormalizeDate(string date)
		{
			if (date.IndexOf('/') != -1)
			{
				return NormalizeDate(date, '/');
			}
			else
			{
				// A first dash at index 1 or 2 means month-day-year, such as "3-7-24". A date like
				// "2024-03-07" has its first dash at 4 and passes through unchanged.
				if ((date.IndexOf('-') < 3) && (date.IndexOf('-') > -1))
				{
					return NormalizeDate(date, '-');
				}
				else
				{
					// looks okay already.
					return date;
				}
			}
		}

		// accepts YYYY-MM-DD as well as month/day/year forms
		internal override void SetValue3(string value)
		{
			if (value == null)
			{
				throw new QuickBooksException(103, "Bad date format. Dates may be YYYY-MM-DD.");
			}
			else
			{
				// A value equal to DefaultValue is stored as is, without trimming, normalizing or
				// checking.
				if (!(value).Equals(DefaultValue))
				{
					// preprocess the string to ensure that it is kosher
					value = (value).Trim();
					value = NormalizeDate(value);
					bool b = true;
					// Only the digit and dash positions are checked; month and day numbers are not
					// compared with calendar ranges.
					if (value.Length == 10)
					{
						// check if value looks like ####-##-##
						for (int i = 0; i < 4; i++)
						{
							// if any charcters are not digits, return false.
							if ((value[i]) < '0' || (value[i]) > '9')
							{
								b = false;
							}
						}
						for (int i = 5; i < 7; i++)
						{
							if ((value[i]) < '0' || (value[i]) > '9')
							{
								b = false;
							}
						}
						for (int i = 8; i < 10; i++)
						{
							if ((value[i]) < '0' || (value[i]) > '9')
							{
								b = false;
							}
						}
						if ((value[4]) != '-')
						{
							b = false;
						}
						if ((value[7]) != '-')
						{
							b = false;
						}
					}
					else
					{
						b = false;
					}
					if (!b)
					{
						throw new QuickBooksException(103, "Bad date format " + value + ". Dates may be YYYY-MM-DD.");
					}
				}
				Value = value;
			}
		}
	}
	internal class IntegerField : FieldBase
	{
		protected internal int Value;
		protected internal int DefaultValue;
		internal IntegerField()
		{
		}

		internal IntegerField(object acct, int init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			Value = init;
			DefaultValue = init;
		}

		// for transferring from backing
		internal void SetRawValue(int i)
		{
			Value = i;
		}

		// Sets the value, and sets the value set flag
		internal virtual void SetIntValue(int i)
		{
			// SetIntValue marks the field through SetSkipped; SetRawValue does not.
			SetSkipped(true);
			SetRawValue(i);
		}

		internal override void SetValue(string str)
		{
			// An empty string leaves the current value unchanged rather than resetting it.
			if ((str).Equals(""))
			{
				return;
			}

			int r;
			try
			{
				// On a FormatException, Value keeps its previous content and error 105 is raised.
				r = int.Parse((str).Trim());
			}
			catch (System.FormatException)
			{
				r = 0;
				throw new QuickBooksException(105, "Failure to parse integer " + str);
			}
			Value = r;
		}

		internal override string GetValueSafe()
		{
			string result = Value + "";
			return result;
		}

		internal int GetIntValue()
		{
			int result = Value;
			return result;
		}

		internal override bool HasValue()
		{
			bool result = !(Value == DefaultValue);
			return result;
		}

		/// <summary>
		/// The element is always written, even when Value equals DefaultValue.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			result = "<" + ResolveElementName() + ">" + Value + "</" + ResolveElementName() + ">";
			return result;
		}
	}
	internal sealed class EnumField : IntegerField
	{
		// field with set of possible values
		internal string[] Options; // strings corresponding to the enumerated values
		internal int MaxIndex; // max value
		internal bool ForceOutput; // when set, the element is written even if its value is empty
		internal EnumField(object acct, int init, string displayName, string fieldName, int when, int ordered, int version, int max) : base(acct, init, displayName, fieldName, when, ordered, version)
		{
			// Slots 1..max stay null until SetOption fills them. SetValue calls Equals on each
			// slot, so every slot up to MaxIndex must be set before SetValue meets a name that
			// matches no earlier slot.
			Options = new string[max + 1];
			Options[0] = "";
			MaxIndex = max;
			ForceOutput = true;
		}

		// Sets the names
		// names[0] must be "" , acceptable values
		// are deemed to be names[i], 0<=i<=names.length
		internal void SetOption(string name, int index)
		{
			Options[index] = name;
		}

		// Gets the name of the enumerated value
		internal override string GetValueSafe()
		{
			string result;
			// An out-of-range Value yields a fixed message instead of throwing.
			if (Value < 0 || Value > MaxIndex)
			{
				result = "Internal error! Malformed enumerated field!";
			}
			else
			{
				result = Options[Value];
			}
			return result;
		}

		// Sets the value, and sets the value set flag
		internal override void SetIntValue(int value)
		{
			// The range is checked before SetSkipped, so a rejected value leaves both the flag and
			// Value unchanged.
			if (value < 0 || value > MaxIndex)
			{
				throw new QuickBooksException(104, "Illegal value " + value + " for enumerated field " + ResolveElementName());
			}
			SetSkipped(true);
			SetRawValue(value);
		}

		internal override void SetValue(string dat)
		{
			if ((dat).Equals(""))
			{
				return;
			}
			// do a string comparison to see if it corresponds to what we are expecting
			bool found = false;
			int i;
			for (i = 0; i < MaxIndex + 1; i++)
			{
				// Matching is exact and case-sensitive. A number such as "2" that matches no name
				// is then tried as an index.
				if ((Options[i]).Equals(dat))
				{
					found = true;
					Value = i;
					break;
				}
			}

			// if there was no match, try it as a number
			if (!found)
			{
				try
				{
					// try to turn it into an integer
					Value = int.Parse((dat).Trim());
				}
				catch (System.FormatException)
				{
					Value = 0;
					throw new QuickBooksException(104, "Unrecognized value " + dat + " in enumerated field " + ResolveElementName());
				}
			}

			// and we had better make sure that it makes sense
			if (Value < 0 || Value > MaxIndex)
			{
				throw new QuickBooksException(104, "Illegal value " + dat + " for enumerated field " + ResolveElementName());
			}
		}

		// return the field value as an XML element
		internal override string BuildXml()
		{
			string @out;
			// The element is left out only when ForceOutput is false and the name is empty. The
			// option name is written, not the index.
			if (!GetCategoryLevel() && GetValueSafe().Length == 0)
			{
				@out = "";
			}
			else
			{
				@out = "<" + ResolveElementName() + ">" + GetValueSafe() + "</" + ResolveElementName() + ">";
			}
			return @out;
		}

		public bool GetCategoryLevel()
		{
			bool result = ForceOutput;
			return result;
		}
		public void SetForceOutput(bool value)
		{
			ForceOutput = value;
		}
		internal int uY() { return GetIntValue(); }
	}
	/// <summary>
	/// Value is in minutes. HasValue uses IsSet rather than a comparison with the initial value, so
	/// an explicit zero still counts.
	/// </summary>
	internal sealed class DurationField : IntegerField
	{
		internal bool IsSet = false; // The default value is invalid
		internal DurationField()
		{
		}

		internal DurationField(object acct, int init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, init, displayName, fieldName, when, ordered, version)
		{
			IsSet = false;
		}

		/// <summary> Either another integer value, or a duration of the form PT(##H)(##M)
		/// Hours and Minutes are not required; missing values are 0.
		/// Examples: PT10H, PT15H10M, PT12M, PT
		/// </summary>
		internal override void SetValue(string str)
		{
			if ((str).Equals(""))
			{
				IsSet = false;
				Value = 0;
			}
			else
			{
				bool success = true;
				// is it a valid integer?
				success = int.TryParse(str, out Value);
				IsSet = success;
				if (!success)
				{
					// no, try the format thing.
					try
					{
						// format is [-]PT(nH)(nM)
						// it is optional to have, for example, PT1H, PT15M, PT1H15M
						str = (str).Trim();
						int hrs = 0;
						int mins = 0;
						// Example: "PT1H15M" has T at 1, H at 3 and M at 6, giving 1 hour and 15
						// minutes, or 75. "-PT2H" gives -120.
						int sign = (str[0] == '-') ? -1 : 1;
						int hIndex = (str).IndexOf("H");
						int mIndex = (str).IndexOf("M");
						int tIndex = (str).IndexOf("T");
						// Without a T, the number is read from index 2 onward.
						if (tIndex == -1)
						{
							tIndex = 1;
						}
						if (hIndex != -1)
						{
							// an H was found; first parse the hours, then the minutes
							hrs = System.Int32.Parse(TextCodec.B(str, tIndex + 1, hIndex));
							if (mIndex != -1)
							{
								mins = System.Int32.Parse(TextCodec.B(str, hIndex + 1, mIndex));
							}
						}
						else
						{
							// an H was not found.  Parse minutes.
							mins = System.Int32.Parse(TextCodec.B(str, tIndex + 1, mIndex));
						}
						Value = ((60 * hrs) + mins) * sign;
					}
					catch (System.Exception)
					{
						// Any failure becomes error 110, with Value 0 and IsSet left false.
						Value = 0;
						throw new QuickBooksException(110, "Invalid time interval representation " + str + ".");
					}
					// we get here if packet was in proper form
					IsSet = true;
				}
			}
		}

		// Returns a string rep
		internal override string GetValueSafe()
		{
			// Both parts are always written: 75 gives "PT1H15M", 0 gives "PT0H0M", and -90 gives
			// "-PT1H30M". BuildXml writes this even when IsSet is false.
			int hrs = (Value < 0 ? -Value : Value) / 60;
			int mins = (Value < 0 ? -Value : Value) - 60 * hrs;
			string durString;
			durString = (Value < 0 ? "-" : "") + "PT" + hrs + "H" + mins + "M";
			return durString;
		}

		internal override string BuildXml()
		{
			string result;
			result = "<" + ResolveElementName() + ">" + GetValueSafe() + "</" + ResolveElementName() + ">";
			return result;
		}

		// return the field value as hours:minutes
		internal string GetParent()
		{
			int hrs, mins;
			string durStr;
			// 5 minutes gives "0:05" and -90 gives "-1:30"; an unset field gives "".
			if (!IsSet)
			{
				durStr = "";
			}
			else
			{
				hrs = (Value < 0 ? -Value : Value) / 60;
				mins = (Value < 0 ? -Value : Value) - 60 * hrs;
				durStr = ((Value < 0 ? "-" : "")) + hrs + ":" + ((mins < 10 ? "0" : "")) + mins;
			}
			return durStr;
		}

		// accepts hours:minutes or decimal hours
		internal void SetAltVersion(string hrs)
		{
			hrs = (hrs).Trim();
			if ((hrs.Length) == 0)
			{
				Value = 0;
				IsSet = false;
			}
			else
			{
				// "0" is kept apart from "": an explicit zero sets IsSet, while an empty string
				// clears it.
				if (hrs.Equals("0"))
				{
					Value = 0;
					IsSet = true;
				}
				else
				{
					if ((hrs).IndexOf('.') != -1)
					{
						SetDecimalHours(hrs);
					}
					else
					{
						int h = 0, m = 0;
						int sign = 1;
						// The sign is removed first so it applies to hours and minutes together:
						// "-1:30" gives -90.
						if ((hrs[0]) == '-')
						{
							sign = -1;
							hrs = TextCodec.sy(hrs, 1);
						}
						int colonloc = hrs.IndexOf(':');
						if (colonloc == -1)
						{
							// oops they didn't use a colon, throw an exception
							throw new QuickBooksException(110, "This property must be in the format hours:minutes. The colon is required.");
						}
						h = System.Int32.Parse(TextCodec.B(hrs, 0, colonloc));

						// Minutes after the colon are optional, so "2:" gives 120. They are not
						// capped at 59, so "1:75" gives 135.
						if ((colonloc + 1) < hrs.Length)
						{
							m = System.Int32.Parse(TextCodec.sy(hrs, colonloc + 1));
						}
						Value = ((60 * h + m) * sign);
						IsSet = true;
					}
				}
			}
		}

		internal void SetDecimalHours(string hrs)
		{
			hrs = (hrs).Trim();
			int h = 0;
			double m = 0;
			int sign = 1;
			if ((hrs[0]) == '-')
			{
				sign = -1;
				hrs = TextCodec.sy(hrs, 1);
			}
			// parse hours and fractional hours; don't worry if number of hours is >24.
			int dotLoc = hrs.IndexOf('.');
			if (dotLoc == -1)
			{
				h = System.Int32.Parse(hrs);
			}
			else
			{
				h = System.Int32.Parse(TextCodec.B(hrs, 0, dotLoc));
				string fraction = TextCodec.sy(hrs, dotLoc + 1);
				// The digits after the point are scaled by their count: "1.25" gives 25 / 100 =
				// 0.25 hours, or 15 minutes, for a total of 75.
				m = System.Int32.Parse(fraction) / System.Math.Pow(10, fraction.Length);
			}
			// spin m down so that it is less than 1
			while (m >= 1)
			{
				m /= 10;
			}
			// round to the nearest minute
			m = m * 60;
			double temp = m - (int) m;
			// This rounds to the nearest minute: "0.01" is 0.6 minutes and becomes 1.
			if (temp >= .5)
			{
				m += 1;
			}
			Value = (h * 60 + (int) m) * sign;
			IsSet = true;
		}

		internal override bool HasValue()
		{
			bool result = IsSet;
			return result;
		}
	}
	/// <summary>
	/// 0 means unset, 1 means true and 2 means false. HasValue is true for 1 or 2.
	/// </summary>
	internal sealed class TriStateField : FieldBase
	{
		private int value = 0;
		private int defaultValue = 0;
		internal TriStateField()
		{
		}

		internal TriStateField(object acct, int init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			value = init;
			defaultValue = init;
		}

		internal void SetState(int bl)
		{
			SetSkipped(true);
			if ((bl < 0) || (bl > 2))
			{
				throw new QuickBooksException(104, "Illegal value " + bl + " for enumerated field " + ResolveElementName());
			}
			value = bl;
		}

		// Gets a value which translates the string into an integer
		internal override void SetValue(string str)
		{
			if (str == null || (str).Length == 0)
			{
				value = 0;
				return;
			}
			// Only the first character decides: "Tomato" reads as true and "0.5" as false. null or
			// "" resets the field to unset.
			switch ((str)[0])
			{
				case '1':
				case 'T':
				case 't':
					value = 1;
					break;
				case '0':
				case 'F':
				case 'f':
					value = 2;
					break;
				default:
					throw new QuickBooksException(107, "Failure to parse " + str + " as boolean (must be 'true' or 'false')");
			} // end switch
		}

		internal override string GetValueSafe()
		{
			string result;
			switch (value)
			{
				// An unset field still gets an empty element from BuildXml.
				case 0:
					result = "";
					break;
				case 1:
					result = "true";
					break;
				case 2:
					result = "false";
					break;
				default:
					result = "";
					break;
			}
			return result;
		}

		internal int GetCategoryLevel()
		{
			int result = value;
			return result;
		}

		internal override bool HasValue()
		{
			bool result = value > 0;
			return result;
		}

		// return the field value as an XML element
		internal override string BuildXml()
		{
			string result;
			result = "<" + ResolveElementName() + ">" + GetValueSafe() + "</" + ResolveElementName() + ">";
			return result;
		}
	}
	/// <summary>
	/// The value is kept as the given string, and float.Parse only validates it, so "1.50" is
	/// written back as "1.50".
	/// </summary>
	internal sealed class FloatField : FieldBase
	{
		protected internal string Value;
		protected internal string DefaultValue;
		internal FloatField()
		{
		}

		internal FloatField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			Value = init;
			DefaultValue = init;
		}

		// Sets the value, and sets the value set flag
		internal void SetMaxVersion(string value)
		{
			// SetSkipped is called before the value is set; SetValue alone does not call it.
			SetSkipped(true);
			SetValue4(value);
		}

		// Gets a value which translates the string into an Float
		internal override void SetValue(string str)
		{
			if (str == null || (str).Equals(""))
			{
				Value = "";
				return;
			}

			float s;
			try
			{
				// float.Parse uses the current culture's number format, so which strings pass
				// depends on that culture.
				s = float.Parse(str);
			}
			catch (System.FormatException)
			{
				throw new QuickBooksException(108, "Internal Error: Failure to parse float " + str);
			}
			Value = str;
		}

		// Sets the value
		internal void SetValue4(string str)
		{
			this.SetValue(str);
		}

		internal string IsLocked()
		{
			string result = Value;
			return result;
		}

		internal string GetDefaultValue()
		{
			string result = DefaultValue;
			return result;
		}

		internal override string GetValueSafe()
		{
			string result = Value;
			return result;
		}

		internal override bool HasValue()
		{
			string current = Value;
			bool result = !current.Equals(DefaultValue);
			return result;
		}

		internal override string BuildXml()
		{
			string result;
			result = "<" + ResolveElementName() + ">" + Value + "</" + ResolveElementName() + ">";
			return result;
		}
	}
	/// <summary>
	/// HasValue reports whether any set happened, not whether the value differs from the initial
	/// one. ClearModified resets it.
	/// </summary>
	internal sealed class BoolField : FieldBase
	{
		// variable which does the storing
		private bool value;
		private bool defaultValue;
		private bool modified;
		internal BoolField(object acct, bool init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			value = init;
			defaultValue = init;
		}

		// set by subclass...
		internal void SetValueRaw(bool b)
		{
			value = b;
			modified = true;
		}

		// Sets the value,and sets the value set flag
		internal void SetValue(bool b)
		{
			SetSkipped(true);
			SetValueRaw(b);
		}

		// Gets a value which translates the string into a bool
		internal override void SetValue(string str)
		{
			// An empty string changes nothing and does not mark the field modified.
			if ((str).Equals(""))
			{
				return;
			}
			// Accepted spellings are case-sensitive: true, True, false, False, 1 and 0. "TRUE"
			// throws 107.
			if ((str).Equals("true"))
			{
				value = true;
			}
			else
			{
				if ((str).Equals("True"))
				{
					value = true;
				}
				else
				{
					if ((str).Equals("false"))
					{
						value = false;
					}
					else
					{
						if ((str).Equals("False"))
						{
							value = false;
						}
						else
						{
							if ((str).Equals("1"))
							{
								value = true;
							}
							else
							{
								if ((str).Equals("0"))
								{
									value = false;
								}
								else
								{
									throw new QuickBooksException(107, "Failure to parse " + str + " as boolean (must be 'true' or 'false')");
								}
							}
						}
					}
				}
			}
			modified = true;
		}

		// Gets a value which turns the value into an equivalent string (Object)
		internal override string GetValueSafe()
		{
			string result;
			// The value is written as "1" or "0", not as "true" or "false".
			if (value == true)
			{
				result = "1";
			}
			else
			{
				result = "0";
			}
			return result;
		}

		internal bool GetValue()
		{
			bool result = value;
			return result;
		}

		// Overrides the changed method
		internal override bool HasValue()
		{
			bool result = modified;
			return result;
		}

		// return the field value as an XML element
		internal override string BuildXml()
		{
			string result;
			result = "<" + ResolveElementName() + ">" + GetValueSafe() + "</" + ResolveElementName() + ">";
			return result;
		}

		internal void ClearModified()
		{
			modified = false;
		}
	}
	internal sealed class ListReferenceField : FieldBase
	{
		// store content, fullname
		private string listId;
		private string fullName;
		private string defaultValue;
		internal ListReferenceField(object acct, string init, string displayName, string fieldName, int when, int ordered, int version) : base(acct, displayName, fieldName, when, ordered, version)
		{
			listId = init;
			fullName = init;
			defaultValue = init;
		}

		// Sets the value,and sets the value set flag
		internal void SetListId(string id)
		{
			// Setting the ID resets the full name to the default, and SetFullName does the
			// reverse, so each setter leaves only one part held.
			if (id == null)
			{
				id = "";
			}
			listId = id;
			fullName = defaultValue;
			SetSkipped(true);
		}

		// Sets the value,and sets the value set flag
		internal void SetFullName(string linkName)
		{
			if (linkName == null)
			{
				linkName = "";
			}
			listId = defaultValue;
			fullName = linkName;
			SetSkipped(true);
		}

		// Gets the ID
		internal string GetListId()
		{
			string result = listId;
			return result;
		}

		// Gets the LinkName
		internal string GetFullName()
		{
			string result = fullName;
			return result;
		}

		// Decodes the string into name and content fields.
		internal override void SetValue(string str)
		{
			// Both parts are reset first, so a tag missing from the input leaves that part at the
			// default. When both tags are present, both parts are filled.
			listId = defaultValue;
			fullName = defaultValue;
			if (!(str).Equals(""))
			{
				str = (str).Trim();
				int idStart = str.IndexOf("<ListID>");
				if (idStart != -1)
				{
					int idEnd = str.IndexOf("</ListID>");
					if (idEnd != -1)
					{
						// 8 is the length of "<ListID>" and 10 below is the length of
						// "<FullName>", so the text starts just after each opening tag. ListID is
						// taken raw, while FullName is unescaped.
						listId = TextCodec.B(str, idStart + 8, idEnd);
					}
				}
				int fullStart = str.IndexOf("<FullName>");
				if (fullStart != -1)
				{
					int fullEnd = str.IndexOf("</FullName>");
					if (fullEnd != -1)
					{
						fullName = XmlTextCodec.UnescapeXml(TextCodec.B(str, fullStart + 10, fullEnd));
					}
				}
			}
		}

		internal override string GetValueSafe()
		{
			try
			{
				return BuildXml();
			}
			catch (SdkException)
			{
				// An SdkException from BuildXml yields "" instead of propagating.
				return "";
			}
		}

		internal override bool HasValue()
		{
			bool result = !listId.Equals(defaultValue) || !fullName.Equals(defaultValue);
			return result;
		}

		// Encodes the name or ID as an XML element.
		internal override string BuildXml()
		{
			string temp = "<" + ResolveElementName() + ">";
			// When ParentHasEntry() is true, a set full name is preferred; otherwise a set ID is
			// preferred. The ListID is written without escaping.
			if (ParentHasEntry())
			{
				// prefer the full name when one was given
				if (!fullName.Equals(defaultValue))
				{
					temp = temp + "<FullName>" + XmlTextCodec.EscapeXml(fullName) + "</FullName>";
				}
				else
				{
					temp = temp + "<ListID>" + listId + "</ListID>";
				}
			}
			else
			{
				// prefer the ID, but use the full name if we don't have an ID.
				if (!listId.Equals(defaultValue))
				{
					temp = temp + "<ListID>" + listId + "</ListID>";
				}
				else
				{
					temp = temp + "<FullName>" + XmlTextCodec.EscapeXml(fullName) + "</FullName>";
				}
			}
			temp = temp + "</" + ResolveElementName() + ">";
			string result = temp;
			return result;
		}
	}
}
