/*
 * Splits delimited text into rows of fields in one left-to-right scan. y walks the text with a
 * quoted flag and the current field and row, closing fields at field separators and rows at row
 * separators. The separators and the header flag come from the constructor.
 */
using System;
using System.Text;

namespace QuickBooksRequests
{
	// Delimited text split into rows of fields; a field may be quoted with '"' ("" stands for one quote).
	internal sealed class CsvTable
	{
		private string text;
		private string fieldSeparator;
		private string rowSeparator;
		private bool hasHeader;

		public CsvTable(string text, string fieldSeparator, string rowSeparator, bool hasHeader)
		{
			this.text = text;
			this.fieldSeparator = fieldSeparator;
			this.rowSeparator = rowSeparator;
			this.hasHeader = hasHeader;
		}

		// The rows (each a LineItemList of field strings), without the header row if there is one.
		public LineItemList y()
		{
			LineItemList rows = new LineItemList();
			LineItemList row = new LineItemList();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			// When set, the first row completed is dropped as the header; it is cleared after the
			// first row separator.
			bool skip = this.hasHeader;
			int i = 0;
			while (i < this.text.Length)
			{
				char ch = this.text[i];
				if (quoted)
				{
					// Inside quotes, separators are ordinary text and "" gives one quote, so
					// "a""b" yields a"b.
					if (ch == '"' && i + 1 < this.text.Length && this.text[i + 1] == '"')
					{
						field.Append('"');
						i += 2;
						continue;
					}
					if (ch == '"')
					{
						quoted = false;
					}
					else
					{
						field.Append(ch);
					}
					i++;
				}
				else if (ch == '"' && field.Length == 0)
				{
					// A quote opens quoting only at the start of a field; elsewhere it is kept as
					// a character.
					quoted = true;
					i++;
				}
				else if (string.CompareOrdinal(this.text, i, this.fieldSeparator, 0, this.fieldSeparator.Length) == 0)
				{
					row.Add(field.ToString());
					field.Length = 0;
					i += this.fieldSeparator.Length;
				}
				else if (string.CompareOrdinal(this.text, i, this.rowSeparator, 0, this.rowSeparator.Length) == 0)
				{
					row.Add(field.ToString());
					field.Length = 0;
					if (!skip)
					{
						rows.Add(row);
					}
					skip = false;
					row = new LineItemList();
					i += this.rowSeparator.Length;
				}
				else
				{
					field.Append(ch);
					i++;
				}
			}
			// The text ends the pending row here. It is skipped when the text ended just after a
			// row separator with an empty field, so "a,b\n" gives one row. Empty text still gives
			// one row with one empty field.
			row.Add(field.ToString());
			if (!skip && (field.Length > 0 || !this.text.EndsWith(this.rowSeparator, StringComparison.Ordinal)))
			{
				rows.Add(row);
			}
			return rows;
		}
	}
}
