/*
 * Handlers for script keywords that produce output: printing text, pushing an item through the
 * current writer with temporary RSS fields, and rendering another script file in a child context.
 * Alongside them are a writer that streams query-reader text to the response, an item that
 * forwards to the current input, and a stub that rejects the deprecated pipe keyword. The Execute
 * methods of the print, push and render handlers first flush the context and set its status from
 * the element. They then write through the context's current stream, which push and render may
 * swap for a buffer to capture output. Render keeps a list of script files in the shared response
 * options and refuses to render one already listed.
 */
using System;




using System.Data;
using System.Data.SqlClient;

#pragma warning disable 0219
#pragma warning disable 0168

namespace QuickBooksRequests
{
	/// <summary>
	/// Both the constructor and Execute throw, so a script using mirorel:pipe fails as soon as the
	/// element is built, with Execute throwing as a second guard.
	/// </summary>
	internal sealed class DeprecatedPipeHandler : CallOperation, IConfigChangeNotifier, IItemWriter
	{
		public DeprecatedPipeHandler(IEntryNotifier entry)
		{
			throw new ScriptException("deprecated",
				"The mirorel:pipe keyword has been deprecated. Please change " +
				"the script to use mirorel:call.", element);
		}

		public override void Execute(RequestContext context)
		{
			throw new FileReadException("deprecated",
				"The mirorel:pipe keyword has been deprecated. Please change " +
				"the script to use mirorel:call.");
		}
	}

	/// <summary>
	/// Every override reads context.PeekInput() at call time, so each operation lands on whichever
	/// item is on top of the input when it is called, not the one present at construction.
	/// </summary>
	internal sealed class ForwardingItem : DataRow2
	{
		private RequestContext context = null;

		public ForwardingItem(RequestContext requestContext)
		{
			context = requestContext;
		}

		public override void SetValue(string name, string value)
		{
			context.PeekInput().SetValue(name, value);
		}

		public override void AddChild(DataRow2 child)
		{
			context.PeekInput().AddChild(child);
		}

		public override void SetAttribute(string name, string value)
		{
			context.PeekInput().SetAttribute(name, value);
		}

		public override void RemoveItem(string name)
		{
			context.PeekInput().RemoveItem(name);
		}

		public override void Clear()
		{
			context.PeekInput().Clear();
		}

		public override DataRow2 GetChild(string name, bool create)
		{
			return context.PeekInput().GetChild(name, create);
		}

		public override void MergeFrom(DataRow2 source, bool overwrite)
		{
			context.PeekInput().MergeFrom(source, overwrite);
		}

		public override string GetText(string name, bool recursive)
		{
			return context.PeekInput().GetText(name, recursive);
		}

		public override string GetTextAt(string name, bool recursive, int index)
		{
			return context.PeekInput().GetTextAt(name, recursive, index);
		}

		public override int GetCount(string name, bool recursive)
		{
			return context.PeekInput().GetCount(name, recursive);
		}

		public override LineItemList GetValues(string name, bool recursive)
		{
			return context.PeekInput().GetValues(name, recursive);
		}

		public override string GetFirstValue(string name, bool recursive)
		{
			return context.PeekInput().GetFirstValue(name, recursive);
		}

		public override LineItemList GetKeys()
		{
			return context.PeekInput().GetKeys();
		}

		public override string GetValue(string name)
		{
			return context.PeekInput().GetValue(name);
		}

		public override IKeyReference GetAllEntries()
		{
			return context.PeekInput().GetAllEntries();
		}

		public override LineItemList GetList(string name, bool recursive)
		{
			return context.PeekInput().GetList(name, recursive);
		}

		public override void SetPair(string name, string value)
		{
			context.PeekInput().SetPair(name, value);
		}

		public override bool ContainsValue(string name, string value)
		{
			return context.PeekInput().ContainsValue(name, value);
		}

		public override void SetIndexedValue(string name, string value)
		{
			context.PeekInput().SetIndexedValue(name, value);
		}

		public override void PutValue(string name, string value)
		{
			context.PeekInput().PutValue(name, value);
		}

		public override void PutValues(string name, LineItemList values)
		{
			context.PeekInput().PutValues(name, values);
		}

		public override void PutAllValues(LineItemList values)
		{
			context.PeekInput().PutAllValues(values);
		}
	}

	internal sealed class PrintHandler : IConfigChangeNotifier
	{
		private AttributeValue expression;
		private IEntryNotifier element;
		private TextBuilder text = new TextBuilder();
		internal bool isLiteral = false;
		internal bool printToFeed = false;

		public PrintHandler(IEntryNotifier entry)
		{
			element = entry;
			// The element's m value seeds the text buffer, and AppendText adds more later.
			text.PL(element.m);

			KeyIterator attributes = element.p.W();
			while (attributes.Pr()) {
				AttributeNode attribute = (AttributeNode) attributes.Ph();
				string name = attribute.p();
				string value = attribute.c();
				// A flag is set only when TextHelper.W accepts the name against "printtofeed" or
				// "literal" and the value lowercases to "true". Every other attribute, including
				// either name with a different value, throws.
				if (TextHelper.W(name, "printtofeed") && value.ToLower().Equals("true")) {
					printToFeed = true;
				} else if (TextHelper.W(name, "literal") && value.ToLower().Equals("true")) {
					isLiteral = true;
				} else {
					throw new ScriptException("mirorel:print",
						"Unknown attribute \"" + name + "\".", element);
				}
			}
		}

		internal void AppendText(string value)
		{
			text.PL(value);
		}

		public void Execute(RequestContext context)
		{
			context.Flush();
			context.SetStatus(element.Q);

			try {
				// Output goes to the current stream when there is one, and also to the response
				// output stream only when printtofeed was set. Any failure while encoding or
				// writing is rethrown as a ScriptException tied to this element.
				byte[] bytes = EncodeOutput(context, ProviderHost.IsDebugEnabled);
				FeedStream stream = context.GetCurrentStream();
				if (stream != null) {
					stream.Write(bytes);
				}
				if (printToFeed && (context.outputStream != null)) {
					context.outputStream.Write(bytes);
				}
			} catch (System.Exception error) {
				throw new ScriptException("mirorel:print", ExceptionFormatter.B(error), element);
			}
		}

		internal byte[] EncodeOutput(RequestContext context, bool debugEnabled)
		{
			// The debug flag only chooses between ByteConverter.M and ByteConverter.D for the
			// conversion.
			if (debugEnabled)
				return ByteConverter.M(RenderContent(context));
			return ByteConverter.D(RenderContent(context));
		}

		internal string RenderContent(RequestContext context)
		{
			if (isLiteral)
				return text.ToString();
			// The expression is parsed from the accumulated text on the first non-literal render
			// and reused afterwards, so text appended after that render does not change later
			// output.
			if (expression == null)
				expression = new AttributeValue(text.ToString(), element, false);
			return expression.a(context);
		}
	}

	/// <summary>
	/// Sends the reader's header text (Initialize, built from the current meta item), per-item text
	/// (Emit) and footer text (WriteFooter) to the response as each piece arrives. Null or empty
	/// pieces are skipped.
	/// </summary>
	internal sealed class ScriptResultWriter : IItemManager, IItemWriter
	{
		public ScriptResultWriter(IQueryReader queryReader)
		{
			reader = queryReader;
		}


		public void Emit(RequestContext context, DataRow2 item)
		{
			DataServiceAdapter adapter = new DataServiceAdapter(item);
			adapter.B(false);
			string text = reader.YX(adapter);
			if ((text != null) && (!text.Equals(""))) {
				output.PL(text);
				FlushOutput(context);
			}
		}

		public void WriteFooter(RequestContext context)
		{
			string text = reader.Yr();
			if ((text != null) && (!text.Equals(""))) {
				output.PL(text);
				FlushOutput(context);
			}
		}


		private void FlushOutput(RequestContext context)
		{
			try {
				byte[] bytes = ByteConverter.D(this.output.ToString());
				if ((context.outputStream != null)) {
					context.outputStream.Write(bytes);
					context.outputStream.Flush();
				}
				// The buffer is replaced after every write, so each piece is sent once. When the
				// context has no output stream the text is dropped, not kept for a later write.
				this.output = new TextBuilder();
			} catch (System.Exception error) {
				throw new FileReadException("mirorel:repsonse",
					"Unable to write to the response." +
					"The write failed because of the following error." +
					ExceptionFormatter.B(error));
			}
		}


		public void HandleError(RequestContext context, FileReadException error)
		{
			// Errors are not recovered here; the exception is rethrown unchanged to the caller.
			throw error;
		}


		public void Initialize(RequestContext context)
		{
			string text = reader.Z(new DataServiceAdapter(context.PeekMeta()), null);
			if ((text != null) && (!text.Equals(""))) {
				output.PL(text);
				FlushOutput(context);
			}
		}

		private IQueryReader reader = null;
		private TextBuilder output = new TextBuilder();
	}

	internal sealed class PushHandler : IConfigChangeNotifier
	{
		public PushHandler(IEntryNotifier entry)
		{
			element = entry;


			KeyIterator attributes = element.p.W();
			while (attributes.Pr()) {
				AttributeNode attribute = (AttributeNode) attributes.Ph();
				string name = attribute.p();
				string value = attribute.c();

				// The item and title attributes go through TextHelper.W, while description, meta
				// and encoding are recognised by lowercase prefix, so "desc", "Description" or
				// "Meta-Item" are all accepted. Any other name throws.
				if (TextHelper.W(name, "item")) {
					this.itemExpression = new AttributeValue(value, element);
				} else if (TextHelper.W(name, "title")) {
					this.titleExpression = new AttributeValue(value, element);
				} else if (name.ToLower().StartsWith("desc")) {
					descriptionExpression = new AttributeValue(value, element);
				} else if (name.ToLower().StartsWith("meta")) {
					metaExpression = new AttributeValue(value, element);
				} else if (name.ToLower().StartsWith("encod")) {
					encodingExpression = new AttributeValue(value, element);
				} else {
					throw new ScriptException("mirorel:push", "Unknown attribute " + name + ".", element);
				}
			}
		}


		public void Execute(RequestContext context)
		{
			context.Flush();
			context.SetStatus(element.Q);


			bool useCData = false;
			// Only an encoding value of "cdata", in any letter case, sets the flag.
			if ((encodingExpression != null) && (encodingExpression.a(context).ToLower().Equals("cdata")))
				useCData = true;

			string description = null;
			string title = null;
			LineItemList oldDescription = null;
			LineItemList oldTitle = null;
			// With an item attribute the named item must exist or Execute throws; without one, the
			// context's current output item is the target. The target is kept in a field between
			// runs.
			if (this.itemExpression != null) {
				this.target = context.TryFindItem(this.itemExpression.a(context));
				if (this.target == null)
					throw new ScriptException("mirorel:push",
						"No such item " + this.itemExpression.a(context), element);
			} else {
				this.target = context.PeekOutput();
			}

			FeedStream previous = null;
			if (this.titleExpression != null)
				title = this.titleExpression.a(context);
			// Without a description attribute, the children run with a BufferStream installed as
			// the current stream, so their output becomes the description. The captured bytes are
			// also copied to the previous stream so they still appear there.
			if (descriptionExpression == null) {
				try {
					BufferStream buffer = new BufferStream();
					previous = context.ReadStream();
					context.SetStream(buffer);
					LineItemList children = element.K();
					KeyIterator iterator = children.W();
					while (iterator.Pr()) {
						IEntryNotifier child = (IEntryNotifier) iterator.Ph();
						IConfigChangeNotifier handler = (IConfigChangeNotifier) child.bew;
						if (handler != null) {
							handler.Execute(context);
						}
					}
					byte[] bytes = buffer.R();
					if (bytes.Length > 0) {
						if ((previous != null)) {
							previous.Write(bytes);
						}
						description = ByteConverter.H(bytes);
					}
				} catch (System.IO.IOException) {
					throw new ScriptException("mirorel:push",
						"Unable to write to the template stream.", element);
				} finally {
					// Restoring the previous stream in finally keeps later output, including the
					// dispatch below, on the original stream even if a child throws. An empty
					// capture is treated as no description.
					context.SetStream(previous);
					if ((description != null) && (description.Equals("")))
						description = null;
				}
			} else {
				description = this.descriptionExpression.a(context);
			}
			if (description != null) {
				// The existing values are saved so the finally block can put them back. For
				// example, a target holding rss:title "Old" with title "New" is dispatched showing
				// "New" and afterwards holds "Old" again.
				oldDescription = this.target.GetValues("rss:description", false);
				this.target.PutValue("rss:description", description);
			}
			if (title != null) {
				oldTitle = this.target.GetValues("rss:title", false);
				this.target.PutValue("rss:title", title);
			}

			if (useCData) {
				// This marker is set on the target and is not removed after dispatch.
				this.target.PutValue("_cdata_description", "true");
			}

			DataRow2 meta = null;
			if (this.metaExpression != null)
				meta = context.TryFindItem(this.metaExpression.a(context));
			if (meta != null)
				context.PushMeta(meta);

			// The finally block undoes the temporary description, title and meta push whether or
			// not dispatch throws.
			try {
				context.DispatchToCurrent(this.target);
			} finally {
				if (description != null) {
					this.target.PutValues("rss:description", oldDescription);
				}
				if (title != null) {
					this.target.PutValues("rss:title", oldTitle);
				}
				if (meta != null) {
					context.PopMeta();
				}
			}
		}
		private AttributeValue encodingExpression = null;
		private AttributeValue descriptionExpression = null;
		private AttributeValue itemExpression = null;
		private DataRow2 target = null;
		private AttributeValue metaExpression = null;
		private IEntryNotifier element;
		private AttributeValue titleExpression = null;
	}

	internal sealed class RenderHandler : IConfigChangeNotifier, IErrorNotifier, IItemWriter
	{
		private IEntryNotifier element;
		private AttributeValue inputExpression = null;
		private AttributeValue templateExpression = null;
		private AttributeValue outputExpression = null;
		private AttributeValue toExpression = null;
		internal FinallyAction finallyElement = null;
		/// <summary>
		/// Filled by Attach in attachment order, which is also the order in which HandleCatch tries
		/// them.
		/// </summary>
		private LineItemList catchHandlers = new LineItemList();
		private string nestingError = null;
		/// <summary>
		/// Holds the error to rethrow once the finally action has run; it is cleared before the
		/// throw so the next Execute starts without it.
		/// </summary>
		private FileReadException pendingException = null;


		private DataRow2 inputItem = new DataRow2("mirorel:render input item");
		private string onError = null;
		/// <summary>
		/// Filled by NameMapper.f from the template expression; element 0 is used to build the
		/// script path.
		/// </summary>
		private string[] templateParts = new string[2];

		/// <summary>
		/// Recognised attributes are any name starting with "template", in or input, out or output,
		/// to, and onerror. The template attribute is required, and unknown names throw.
		/// </summary>
		public RenderHandler(IEntryNotifier entry)
		{
			element = entry;


			catchHandlers = new LineItemList();

			KeyIterator attributes = entry.p.W();
			while (attributes.Pr()) {
				AttributeNode attribute = (AttributeNode) attributes.Ph();
				string name = attribute.p();
				string value = attribute.c();


				if (name.ToLower().StartsWith("template")) {
					this.templateExpression = new AttributeValue(value, element);
				} else if (TextHelper.W(name, "in") || TextHelper.W(name, "input")) {
					this.inputExpression = new AttributeValue(value, element);
				} else if (TextHelper.W(name, "out") || TextHelper.W(name, "output")) {
					this.outputExpression = new AttributeValue(value, element);
				} else if (TextHelper.W(name, "to")) {
					this.toExpression = new AttributeValue(value, element);
				} else if (TextHelper.W(name, "onerror")) {
					this.onError = value;
				} else {
					throw new ScriptException("mirorel:render",
					"Unknown keyword parameter " + name + ".", element);
				}
			}

			if (this.templateExpression == null) {
				throw new ScriptException("mirorel:render", "The parameter template " +
				"must be specified.", element);
			}

			if (this.nestingError != null)
				throw new ScriptException("mirorel:render", nestingError, element);
		}


		public void Execute(RequestContext context)
		{
			context.Flush();
			context.SetStatus(element.Q);


			RequestContext original = context;
			RequestContext child = null;
			BufferStream buffer = null;

			NameMapper.f(this.templateExpression.a(context), inputItem, this.templateParts);
			string currentName = (string) context.activeNames.Pn();
			// The script path is resolved by NameMapper.R from templateParts[0] and the name on
			// top of context.activeNames.
			ScriptFileEntry script = new ScriptFileEntry(NameMapper.R(context, currentName, this.templateParts[0]), currentName);
			script.e();

			// Both this path and each recorded one pass through the same NameMapper.y and
			// NameMapper.wI calls, so like forms are compared.
			string scriptPath = NameMapper.wI(NameMapper.y(script.p.B()));

			// Every CompiledScript already recorded in responseOptions.Q is compared with the new
			// one. A match throws before the template runs.
			for (int index = 0; index < context.responseOptions.Q.Pq(); index++) {
				CompiledScript active = (CompiledScript)context.responseOptions.Q.PC(index);
				string activePath = NameMapper.wI(NameMapper.y(active.B()));

				if (activePath.Equals(scriptPath)) {
					throw new ScriptException("mirorel:render",
					"Unable to render template because " +
					"scripts circular references.",
					this.element);
				}
			}

			context.responseOptions.Q.PL(script.p);

			// Output is buffered when a to target is given or onerror is "clear". With
			// onerror="clear" and no to, the buffer reaches the original stream only after the
			// script finishes without an exception, so a failing template leaves no partial
			// output.
			if ((toExpression != null) || ((this.onError != null) && TextHelper.W(this.onError, "clear"))) {
				buffer = new BufferStream();
				child = context.CreateChild(this, null, buffer);
			} else {
				child = context.CreateChild(this, null, original.ReadStream());
			}

			// The child shares the parent's response options, including the recorded script list,
			// and its temp values.
			child.responseOptions = original.responseOptions;
			child.tempValues = original.tempValues;

			// The child's _input variable holds this handler's inputItem first, then each item
			// named by the in expression, and each of those must exist in the calling context.
			DataRow2 input = child.GetOrCreateVariable("_input");
			input.AddChild(this.inputItem);
			if (this.inputExpression != null) {
				LineItemList names = NameMapper.U(this.inputExpression.a(context).ToLower(), null);
				for (int index = 0; index < names.U(); index++) {
					DataRow2 item = context.TryFindItem((string)names.J(index));
					if (item == null) {
						throw new ScriptException("mirorel:render",
							"Item " + (string)names.J(index) +
							" used as an input item does not exist.",
							this.element);
					}
					input.AddChild(item);
				}
			}
			if (this.outputExpression != null) {
				LineItemList names = NameMapper.U(this.outputExpression.a(context).ToLower(), null);
				for (int index = 0; index < names.U(); index++) {
					// Output items are found or created in the calling context and registered in
					// the child's variables under their akp key, so values the template writes to
					// them stay visible to the caller.
					DataRow2 item = original.GetOrCreateItem((string)names.J(index));
					child.variables.l(item.akp, item);
				}
			}

			try {

				try {
					script.e(child);
					if ((buffer != null)) {
						byte[] bytes = buffer.R();

						try {
							if ((bytes != null) && bytes.Length > 0) {
								// Without to, the bytes go to the original stream; with to, they
								// are stored as a value. For to="page.body", the value "body" is
								// set on variable "page" in the calling context; without a dot,
								// the whole name is used on the current output item.
								if (this.toExpression == null) {
									original.ReadStream().Write(bytes);
								} else {
									string targetName = this.toExpression.a(context);
									int dot = targetName.IndexOf('.');
									DataRow2 targetItem = null;
									if (dot > 0) {
										targetItem = context.GetOrCreateVariable(TextHelper.K(targetName, 0, dot));
										targetName = TextHelper.t(targetName, dot + 1);
									} else {
										targetItem = context.PeekOutput();
									}
									targetItem.PutValue(targetName, ByteConverter.F(bytes));
								}
							}
						} catch (System.Exception error) {
							throw new ScriptException("mirorel:render",
								ExceptionFormatter.B(error), this.element);
						}
					}
				}
				catch (BreakSignal) {

				}
				catch (FileReadException error) {
					// A BreakSignal ends the render quietly. A FileReadException goes through the
					// catch handlers and, if none handles it, is rethrown after the finally
					// action.
					HandleCatch(context, error);
				}
			} finally {
				// Runs after a normal finish, a break or a handled error, and also when writing
				// the buffered output throws.
				context.responseOptions.Q.Pj();
				try {
					if (this.finallyElement != null) {
						this.finallyElement.Execute(context);
					}
				} finally {
					// The pending error is rethrown only after the finally action, so
					// mirorel:finally runs before an unhandled error propagates.
					if (pendingException != null) {
						FileReadException pending = pendingException;
						pendingException = null;
						throw pending;
					}
				}
			}
		}

		private void HandleCatch(RequestContext context, FileReadException error)
		{
			// Each catch handler receives the error and runs in attachment order until one reports
			// it handled. When none does, the original error is stored to be rethrown after the
			// finally action.
			bool handled = false;
			try {
				for (int index = 0; index < catchHandlers.U(); index++) {
					CatchHandler handler = (CatchHandler) catchHandlers.J(index);
					handler.SetException(error);
					handler.Execute(context);
					if ((handled = handler.IsHandled()))
						break;
				}
			} catch (FileReadException thrown) {
				pendingException = thrown;
			}
			if (!handled)
				pendingException = error;
		}


		public void Attach(IEntryNotifier entry)
		{
			// Catch handlers are collected in order, and only one finally action is allowed, with
			// a second throwing at once. Any other child sets nestingError.
			if (entry.bew is CatchHandler) {
				element.J(entry);
				catchHandlers.v(entry.bew);
			} else if (entry.bew is FinallyAction) {
				if (this.finallyElement == null)
					this.finallyElement = (FinallyAction) entry.bew;
				else
					throw new ScriptException("mirorel:script",
						"mirorel:finally can not be repeated within a " +
						"mirorel:script section.", element);
				element.J(entry);
			} else {
				nestingError = "Only mirorel:catch or mirorel:finally may be used " +
				"within mirorel:render.";
			}
		}


		/// <summary>
		/// Items dispatched to this handler are ignored.
		/// </summary>
		public void Emit(RequestContext context, DataRow2 item)
		{
		}
	}
}
