/*
 * Renders a request's items as one jQuery Mobile HTML document and streams it to
 * context.outputStream. Call Initialize first: it writes the document head, the items page header
 * and the opening of a filterable listview. Emit then adds one list entry per item and builds that
 * item's detail page in the pages builder. HandleError collects error blocks in errors.
 * WriteFooter comes last: it closes the list, then appends the errors, all detail pages and the
 * closing tags. Initialize, Emit and WriteFooter each call FlushOutput, so list markup reaches the
 * stream as it is produced, while detail pages wait for the footer.
 */
#pragma warning disable 0219
#pragma warning disable 0414

using System;

namespace QuickBooksRequests
{
	internal sealed class PhonePageWriter : IItemManager, IItemWriter
	{
		public void Initialize(RequestContext context)
		{
			// hideRssFields is only ever switched on here. Emit then skips every detail field
			// whose descriptor's a equals "rss".
			if (NameMapper.l("ex_non_rss", context.responseOptions))
				hideRssFields = true;
			// A currentItem that is already set is kept. Otherwise it comes from the context, and
			// the _opname lookup below needs it to be non-null.
			if (currentItem == null)
				currentItem = context.CurrentItem();


			string title = "";
			// The operation comes from one of two sources. When Q.Pq() is positive it comes from
			// the compiled script, and title stays empty. Otherwise it comes from the item's
			// _opname value looked up through ahh, and that value also becomes the title.
			if ((context.responseOptions.Q.Pq() > 0)) {
				CompiledScript script = (CompiledScript)context.responseOptions.Q.Pn();
				if (script != null) {
					operation = script.I();
				}
			} else {
				title = currentItem.GetFirstValue("_opname", false);
				if (title != null)
					operation = (IEntryHandle) context.responseOptions.ahh.a(title);
			}

			// When NameMapper.p(operation.alx) is false, alx replaces whatever title was found
			// above, including the _opname text.
			if ((operation != null) && (!NameMapper.p(operation.alx)))
				title = operation.alx;

			// The same title feeds the head's <title> and the list page's <h1>; both pass it
			// through NameMapper.J.
			output.PL(BuildPageHeader(title));
			output.PL("<div data-role=\"page\" id=\"items\">\n" +
			"  <div data-role=\"header\">\n");
			output.PL("    <h1>").PL(NameMapper.J(title)).PL("</h1>\n");
			output.PL("  </div>\n" +
			"  <div data-role=\"content\">\n" +
			"    <ul data-role=\"listview\" data-filter=\"true\">\n");


			// Flushing here sends the head and the opening of the list before any item is emitted.
			FlushOutput(context);

		}

		/// <summary>
		/// Static and independent of instance state; returns the document from the doctype through
		/// &lt;body&gt;. The mobileinit handler is bound before the jQuery Mobile script loads,
		/// which is what lets it switch off ajax form handling.
		/// </summary>
		public static string BuildPageHeader(string title)
		{
			TextBuilder builder = new TextBuilder();


			builder.PL("<!DOCTYPE html>\n" +
			"<html>\n  <head>\n");
			builder.PL("    <title>").PL(NameMapper.J(title)).PL("</title>\n");
			builder.PL("    <meta http-equiv=\"Content-Type\" content=\"text/html; " +
			"charset=utf8\" />\n" +
			"    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n" +
			"    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
			builder.PL("    <script language=javascript>\n" +
			"      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n" +
			"    </script>\n");
			builder.PL("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n" +
			"  </head>\n<body>\n");

			return builder.ToString();
		}

		public void Emit(RequestContext context, DataRow2 item)
		{
			string prefix = "item";
			// itemCounter starts at 1, so the first item gets id "item1" and the second "item2".
			// The list link "#item1" targets the detail page that carries the same id.
			string pageId = prefix + (itemCounter++);
			// When rss:title is absent, the title falls back to "Untitled item1" for the first
			// item.
			string title = JoinValues(item.GetValues("rss:title", true), "Untitled " + pageId, true);

			output.PL("      <li>\n");
			// When mirorel:infourl yields text, an external-link heading is written ahead of the
			// in-page link heading.
			string infoUrl = FormatEscaped(item.GetValues("mirorel:infourl", true));
			if (!NameMapper.p(infoUrl)) {
				output.PL("" +
				"        <h3 class=\"ui-li-heading\"><a href=\"" + infoUrl + "\" rel=\"external\">" +
					title + "");
			}

			output.PL("        <h3 class=\"ui-li-heading\"><a href=\"#" + pageId + "\">" + title +
				"");

			string shortDescription = FormatEscaped(item.GetValues("phone:shortdesc", true));
			if (!NameMapper.p(shortDescription)) {
				output.PL("        <p class=\"ui-li-desc\">" + shortDescription + "</p>\n");
			}
			output.PL("      </li>\n");


			// The flush here sends this item's list entry to the stream now, while its detail page
			// stays in pages.
			FlushOutput(context);


			pages.PL("<div data-role=\"page\" id=\"" + pageId + "\">\n");
			pages.PL("  <div data-role=\"header\">\n");
			pages.PL("    <h1>" + title + "</h1>\n");
			pages.PL("  </div>\n" +
			"  <div data-role=\"content\">\n");

			// Keys are sorted only when U() is positive, so the detail fields appear in sorted key
			// order.
			LineItemList keys = item.GetList(null, false);
			if (keys.U() > 0)
				keys.Sort();

			TextBuilder extra = new TextBuilder();

			for (int index = 0; index < keys.U(); index++) {
				string key = (string) keys.J(index);

				KeyDescriptor name = NameMapper.wp(key);
				// A key is skipped when it has no descriptor, or when RSS fields are hidden and
				// its descriptor's a is "rss".
				if ((name == null) || ((name.a != null) && ((name.a.Equals("rss")) && (hideRssFields)))) {
					continue;
				}

				// rss:title and rss:description go straight into pages, and every other field goes
				// into extra, which is appended after the loop. Those two therefore always come
				// first on the detail page, whatever the sort order.
				TextBuilder target = extra;
				if ((name.s.Equals("rss:title")) || (name.s.Equals("rss:description"))) {
					target = pages;
				}

				target.PL("<h4>" + name.s + "</h4>\n");

				// rss:description is the only field joined without NameMapper.J; every other value
				// passes through it.
				string value = FormatValues(item.GetValues(key, true), !name.s.Equals(
					"rss:description"));
				if ((value.ToLower().StartsWith("http://")) ||
					(value.ToLower().StartsWith("https://"))) {
					target.PL("" +
					"<a href=\"" + value + "\" rel=\"external\">" + value + "</a>");
				} else {
					target.PL("" + value + "\n");
				}
			}

			pages.PL(extra);

			pages.PL("  </div>\n</div>\n");
		}

		public void WriteFooter(RequestContext context)
		{
			output.PL("" +
			"    </ul>\n  </div>\n");

			// Error blocks appear only when errors.K() is above zero. They sit inside the list
			// page, after the list.
			if (this.errors.K() > 0)
				output.PL(this.errors);

			output.PL("</div>\n");
			// Detail pages follow the list page's closing div as sibling pages in the same
			// document. The footer closes body and html last.
			output.PL(this.pages);
			output.PL(BuildPageFooter());

			this.FlushOutput(context);
		}

		public static string BuildPageFooter()
		{
			string footer = "";
			footer += "</body>\n";
			footer += "</html>";
			return footer;
		}


		public void HandleError(RequestContext context, FileReadException error)
		{
			// Nothing is flushed here. The block waits in errors until WriteFooter, and a null
			// description is written as empty.
			this.errors.PL("" +
			"<div data-role=\"content\" data-theme=\"e\">\n");
			this.errors.PL("<h3>Error Code</h3>\n");
			this.errors.PL("<p>").PL(NameMapper.J(error.v())).PL("</p>\n");

			this.errors.PL("<h3>Error Description</h3>\n");
			string description = error.B();
			if (description == null)
				description = "";
			this.errors.PL("<p>").PL(NameMapper.J(description)).PL("</p>\n");
			this.errors.PL("</div>\n");
		}


		private void FlushOutput(RequestContext context)
		{
			try {
				byte[] bytes = ByteConverter.D(this.output.ToString());
				if ((context.outputStream != null)) {
					context.outputStream.Write(bytes);
					context.outputStream.Flush();
				}
				// A fresh builder replaces output after each write, so each flush sends only what
				// was added since the last one. When outputStream is null, the buffered text is
				// dropped without being written.
				this.output = new TextBuilder();
			} catch (System.Exception error) {
				// Any failure while converting or writing is rethrown as FileReadException, with
				// the formatted cause appended to the message.
				throw new FileReadException("mirorel:iphone_repsonse",
					"Unable to write Phone HTML " +
					"to the response." + "The write failed because " +
					"of the following error." +
					ExceptionFormatter.B(error));
			}
		}


		private static string FormatEscaped(LineItemList values)
		{
			string text = PhonePageWriter.JoinValues(values, "", true);

			return text;
		}

		/// <summary>
		/// If values is null the result is fallback. With exactly one value the result is that
		/// value. Otherwise text starts as fallback and each value is added after it, with
		/// "&lt;br/&gt;" before every value after the first. With fallback "" and values a, b, the
		/// result is "a&lt;br/&gt;b".
		/// </summary>
		private static string JoinValues(LineItemList values, string fallback, bool escape)
		{
			string text = fallback;
			if (values != null) {
				if (values.U() == 1) {
					text = escape ? NameMapper.J((string) values.J(0)) : (string)values.J(0);
				} else {
					for (int index = 0; index < values.U(); index++) {
						if (index != 0)
							text += "<br/>";
						text += escape ? NameMapper.J((string) values.J(index)) : (string)values.J(index);
					}
				}
			}

			return text;
		}

		private static string FormatValues(LineItemList values, bool escape)
		{
			string text = PhonePageWriter.JoinValues(values, "", escape);
			return text;
		}


		/// <summary>
		/// Builds one fieldcontain block: a label, then a select or a text control, then the
		/// description paragraph. Null type, value and description are treated as empty.
		/// </summary>
		public static string BuildFormField(string name, string id, string type, string value, string description,
			LineItemList options)
		{
			if (type == null)
				type = "";
			if (value == null)
				value = "";
			if (description == null)
				description = "";

			TextBuilder builder = new TextBuilder();
			builder.PL("    <div data-role=\"fieldcontain\">\n");
			builder.PL("      <label for=\"").PL(id).PL("\">" + NameMapper.J(name) + ":</label>\n");
			// When options has entries, a select is built. The option whose text equals value is
			// marked selected, which also restores the current choice.
			if ((options != null) && (options.U() > 0)) {
				builder.PL("    <select name=\"" + name + "\" id=\"" + id + "\">\n");
				for (int index = 0; index < options.U(); index++) {
					builder.PL("      <option value=\"" + options.t(index) + "\"");
					if (value.Equals(options.t(index)))
						builder.PL(" selected=\"true\"");
					builder.PL(">" + NameMapper.J((string) options.t(index)) + "</option>\n");
				}
				builder.PL("    </select>\n");
			} else {
				// Outside the select branch, name must be non-null because ToLower is called on
				// it. A name containing "password" in any case forces type "password", overriding
				// the type argument.
				if((name.ToLower().IndexOf("password") >= 0))
				{
					type="password";
				}
				// "multiline" and "multi-line", in any case, give an 8-row, 40-column textarea.
				// Any other type becomes the type of an input.
				if (type.ToLower().Equals("multiline") ||
					type.ToLower().Equals("multi-line")) {
					builder.PL("      <textarea cols=\"40\" rows=\"8\" name=\"" + name);
					builder.PL("\" id=\"" + id + "\">");
					builder.PL(NameMapper.J(value));
					builder.PL("</textarea>\n");
				} else {
					builder.PL("<input type=\"" + type);
					builder.PL("\" name=\"" + name);
					builder.PL("\" id=\"" + id);
					builder.PL("\" value=\"" + NameMapper.J(value) + "\" />\n");
				}
			}
			builder.PL("<p>" + NameMapper.J(description) + "</p>\n");
			builder.PL("    </div>\n");

			string result = builder.ToString();

			return result;
		}

		/// <summary>
		/// output holds only the markup not yet flushed. FlushOutput replaces it after each
		/// successful write.
		/// </summary>
		private TextBuilder output = new TextBuilder();
		/// <summary>
		/// pages holds every detail page in emit order until WriteFooter writes them out.
		/// </summary>
		private TextBuilder pages = new TextBuilder();
		private TextBuilder errors = new TextBuilder();
		/// <summary>
		/// currentItem is set once in Initialize and read there for _opname.
		/// </summary>
		private DataRow2 currentItem = null;
		private IEntryHandle operation = null;
		private int itemCounter = 1;
		private bool hideRssFields = false;
	}
}
