/*
 * Three formatters that read a single attribute value. The value holds items separated by "+", and
 * each item holds two parts separated by "*". ItemNameFormatter returns the second part of the
 * item at a 1-based index. ItemQuantityFormatter returns the first part of that item when it
 * parses as a number. ItemCountFormatter counts the items. Each formatter throws FileReadException
 * for more than one value, a missing value or the wrong parameter count. GetText returns the
 * title, description and parameters that each one declares.
 */
using System;

namespace QuickBooksRequests
{
	internal class ItemNameFormatter : ITextBuilder	{
		public string Invoke(string[] values, string[] parameters) {
			int index;
			string[] items;
			string item;
			string[] parts;
			string result;
			// Zero or one value passes this check; the next check then rejects zero.
			bool valid = values.Length <= 1;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "This formatter accepts only single valued attributes.");
			}
			valid = values.Length >= 1 && values[0] != null;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "The attribute does not exist. This formatter cannot be called with non-existant attributes.");
			}
			valid = parameters.Length == 1;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Formatter accepts only one parameter");
			}
			// int.Parse throws FormatException for non-numeric text, which is not converted to a
			// FileReadException here.
			index = int.Parse(parameters[0]);
			items = StringUtil.Split(values[0], false, "+");
			// The index is 1-based: with 3 items, only 1 to 3 pass, and 0 or 4 is rejected.
			valid = items != null && items.Length >= index && !(index < 1);
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Index was outside the bounds of the items attribute.");
			}
			// Given "2*Widget+5*Bolt" and index 2, this selects "5*Bolt".
			item = items[index - 1];
			parts = StringUtil.Split(item, false, "*");
			// An item with no "*" or with more than one produces a part count other than 2 and is
			// rejected.
			valid = parts.Length == 2;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Format of item indexed is not valid.");
			}
			// Continuing the example, parts are "5" and "Bolt", so the name "Bolt" is returned.
			result = parts[1];
			return result;
		}


		public string GetText() {
			string info = "<mirorel:info title='[rss:attr | getitemname(index)]' desc='Returns the name for the specified item index.'><input name='index' desc='The index of the item whose name to retrieve.' required='true' /><output desc='The name of the item in the attribute.'/></mirorel:info>";
			return info;
		}

		public ItemNameFormatter()
		{
		}
	}

	internal class ItemCountFormatter : ITextBuilder	{
		public string Invoke(string[] values, string[] parameters) {
			string[] items;
			string result;
			bool valid = values.Length <= 1;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "This formatter accepts only single valued attributes.");
			}
			valid = values.Length >= 1 && values[0] != null;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "The attribute does not exist. This formatter cannot be called with non-existant attributes.");
			}
			// Any parameter at all is rejected; the formatter takes none.
			valid = parameters.Length <= 0;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Formatter accepts no parameters.");
			}
			items = StringUtil.Split(values[0], false, "+");
			// If Split returns null, the count is reported as "0" rather than failing.
			valid = !(items == null);
			if (!valid)
			{
				result = "0";
			}
			else
			{
				// For "2*Widget+5*Bolt" this yields "2".
				result = StringUtil.FromInt(items.Length);
			}
			return result;
		}


		public string GetText() {
			string info = "<mirorel:info title='[rss:attr | getitemcount()]' desc='Returns the count of line items in a table entry for the parent object (such as Invoice line items).'><output desc='The count of line items.'/></mirorel:info>";
			return info;
		}

		public ItemCountFormatter()
		{
		}
	}

	internal class ItemQuantityFormatter : ITextBuilder	{
		public string Invoke(string[] values, string[] parameters) {
			int index;
			string[] items;
			string item;
			string[] parts;
			string result;
			bool valid = values.Length <= 1;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "This formatter accepts only single valued attributes.");
			}
			valid = values.Length >= 1 && values[0] != null;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "The attribute does not exist. This formatter cannot be called with non-existant attributes.");
			}
			valid = parameters.Length == 1;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Formatter accepts only one parameter");
			}
			// Same 1-based index rules as the name formatter; a non-numeric parameter makes
			// int.Parse throw.
			index = int.Parse(parameters[0]);
			items = StringUtil.Split(values[0], false, "+");
			valid = items != null && items.Length >= index && !(index < 1);
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Index was outside the bounds of the items attribute.");
			}
			item = items[index - 1];
			parts = StringUtil.Split(item, false, "*");
			valid = parts.Length == 2;
			if (!valid)
			{
				throw new FileReadException(StringUtil.GetClassName(this), "Format of item indexed is not valid.");
			}
			// valid is false when the part parses as an int or a double, and that false branch
			// returns the part. For "5*Bolt" the result is "5"; for "x*Bolt" it is "".
			valid = !this.IsInteger(parts[0]) && !IsNumber(parts[0]);
			if (!valid)
			{
				result = parts[0];
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The result comes from whether int.Parse throws, so null or out-of-range text returns
		/// false.
		/// </summary>
		public bool IsInteger(string text) {
			try
			{
				int.Parse(text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// double.Parse accepts decimals and exponents that int.Parse rejects, so "2.5" passes here
		/// but not in IsInteger.
		/// </summary>
		public bool IsNumber(string text) {
			try
			{
				double.Parse(text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		public string GetText() {
			string info = "<mirorel:info title='[rss:attr | getitemquantity(index)]' desc='Returns the quantity for the specified item index.'><input name='index' desc='The index of the item whose quantity to retrieve.' required='true' /><output desc='The quantity of the item in the attribute.'/></mirorel:info>";
			return info;
		}

		public ItemQuantityFormatter()
		{
		}
	}
}
