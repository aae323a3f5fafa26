/*
 * Wraps a StringBuilder behind chainable appends, a length that can be read or set, and indexed
 * character reads, with several short-named members forwarding to the same operations. XmlBuilder2
 * adds nothing to TextBuilder.
 */
namespace QuickBooksRequests
{
	using System;
	using System.Text;

	// The project's string builder (port of a Java StringBuffer): chainable appends, length get/set, char access.
	internal class TextBuilder
	{
		private readonly StringBuilder buffer;

		public TextBuilder() { this.buffer = new StringBuilder(); }

		public TextBuilder(string text) { this.buffer = new StringBuilder(text); }

		public TextBuilder(int capacity) { this.buffer = new StringBuilder(capacity); }

		public TextBuilder Append(object value)
		{
			this.buffer.Append(value);
			// Returning this lets calls chain, so Append("a").Append(1) leaves "a1".
			return this;
		}

		public TextBuilder PL(object value) { return this.Append(value); }

		public TextBuilder append(object value) { return this.Append(value); }

		public TextBuilder AppendLine(object value)
		{
			this.buffer.Append(value).Append(Environment.NewLine);
			return this;
		}

		public int Length() { return this.buffer.Length; }

		public int K() { return this.Length(); }

		public int GetLength() { return this.Length(); }

		/// <summary>
		/// A shorter length truncates the text; a longer one pads with '\0' characters, as
		/// StringBuilder.Length does.
		/// </summary>
		public void SetLength(int length) { this.buffer.Length = length; }

		public void I(int length) { this.SetLength(length); }

		public void R(int length) { this.SetLength(length); }

		public char Q(int index) { return this.buffer[index]; }

		public override string ToString() { return this.buffer.ToString(); }
	}

	internal sealed class XmlBuilder2 : TextBuilder
	{
	}
}
