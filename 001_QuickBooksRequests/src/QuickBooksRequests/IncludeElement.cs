using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Tests either an attribute through the base ScriptElement logic or, when 'value' is given,
	/// the truth of an evaluated expression. Attribute names are matched with TextHelper.W, and if
	/// a name repeats, the later one overwrites the earlier.
	/// </summary>
	internal sealed class CheckElement : ScriptElement
	{
		private AttributeValue valueExpression=null;

		public CheckElement(IEntryNotifier element)
		{
			this.g=element; this.u=null;
			for(KeyIterator attributes=this.g.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"attr"))
				{
					this.W = new AttributeValue(text,this.g);
				}
				else
				{
					if (TextHelper.W(name,"item"))
					{
						this.P = new AttributeValue(text,this.g);
					}
					else
					{
						if (TextHelper.W(name,"action"))
						{
							this.B = text;
						}
						else
						{
							if (TextHelper.W(name,"value"))
							{
								this.valueExpression = new AttributeValue(text,this.g);
							}
							else
							{
								throw new ScriptException("mirorel:check","Unknown attribute "+name+".",this.g);
							}
						}
					}
				}
			}

			this.J="hasvalue";
			// At least one of 'attr' or 'value' is required, and they are mutually exclusive;
			// 'item' alone is not enough here.
			if (this.W == null && this.valueExpression == null)
			{
				throw new ScriptException("mirorel:check","Attribute 'attr' or 'value' must be specified for mirorel:check.",this.g);
			}

			if (this.valueExpression != null && (this.W != null || this.c != null))
			{
				throw new ScriptException("mirorel:check","If 'value' is specified 'attr' may not be specfied in mirorel:check.",this.g);
			}
		}

		/// <summary>
		/// Without a 'value' expression, evaluation falls through to ScriptElement's own test.
		/// </summary>
		public override void Evaluate(RequestContext context)
		{
			if (this.valueExpression == null)
			{
				base.Evaluate(context); return;
			}

			string value=this.valueExpression.a(context);
			// Only "" and a value matching "false" count as false, so "0" or "no" run the
			// children.
			if (!value.Equals("") && !TextHelper.W(value,"false"))
			{
				// Runs each child node's attached handler in document order; a child with no
				// handler in bew is skipped.
				for(KeyIterator children=this.g.K().W(); children.Pr(); )
				{
					IEntryNotifier child=(IEntryNotifier)children.Ph();
					IConfigChangeNotifier handler=(IConfigChangeNotifier)child.bew;
					if (handler != null)
					{
						handler.Execute(context);
					}
				}

			}
			else
			{
				// u is set to null in the constructor, so this else branch does something only if
				// u is assigned after construction.
				if (this.u != null)
				{
					this.u.Evaluate(context);
				}
			}

		}
	}

	/// <summary>
	/// Compares the 'attr' target with the 'value' expression, with an optional 'case' switch.
	/// </summary>
	internal sealed class EqualsElement : ScriptElement
	{
		private string caseOption=null;

		public EqualsElement(IEntryNotifier element)
		{
			this.g=element; this.u=null;
			for(KeyIterator attributes=this.g.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"attr"))
				{
					this.W = new AttributeValue(text,this.g);
				}
				else
				{
					if (TextHelper.W(name,"action"))
					{
						this.B = text;
					}
					else
					{
						if (TextHelper.W(name,"item"))
						{
							this.P = new AttributeValue(text,this.g);
						}
						else
						{
							if (TextHelper.W(name,"value"))
							{
								this.H = new AttributeValue(text,this.g);
							}
							else
							{
								if (TextHelper.W(name,"case"))
								{
									this.caseOption = text;
								}
								else
								{
									throw new ScriptException("mirorel:equals","Unknown attribute "+name+".",this.g);
								}
							}
						}
					}
				}
			}

			this.J="equals";
			// The 'case' text is lower-cased first, so "IGNORE" or "Insensitive" select the
			// case-ignoring test; any other value, such as "sensitive", keeps "equals".
			if (this.caseOption != null && (this.caseOption.ToLower().Equals("ignore") || this.caseOption.ToLower().Equals("insensitive")))
			{
				this.J="equalsignorecase";
			}

			// Both 'attr' and 'value' are required, unlike check, where one of them is enough.
			if (this.W == null || this.H == null)
			{
				throw new ScriptException("mirorel:equals","Attribute 'attr' and 'value' must be specified for mirorel:equal.",this.g);
			}
		}
	}

	internal sealed class NotNullElement : ScriptElement
	{
		public NotNullElement(IEntryNotifier element)
		{
			this.g=element; this.u=null;
			for(KeyIterator attributes=this.g.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"attr"))
				{
					this.W = new AttributeValue(text,this.g);
				}
				else
				{
					if (TextHelper.W(name,"action"))
					{
						this.B = text;
					}
					else
					{
						if (TextHelper.W(name,"item"))
						{
							this.P = new AttributeValue(text,this.g);
						}
						else
						{
							throw new ScriptException("mirorel:notnull","Unknown attribute "+name+".",this.g);
						}
					}
				}
			}

			this.J="notnull";
			// Either 'attr' or 'item' satisfies this check, even though the message names only
			// 'attr'.
			if (this.W == null && this.P == null)
			{
				throw new ScriptException("mirorel:notnull","Attribute 'attr' must be specified for mirorel:notnull.",this.g);
			}
		}
	}

	internal sealed class NotEqualsElement : ScriptElement
	{
		public NotEqualsElement(IEntryNotifier element)
		{
			this.g=element; this.u=null;
			for(KeyIterator attributes=this.g.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"attr"))
				{
					this.W = new AttributeValue(text,this.g);
				}
				else
				{
					if (TextHelper.W(name,"value"))
					{
						this.H = new AttributeValue(text,this.g);
					}
					else
					{
						if (TextHelper.W(name,"item"))
						{
							this.P = new AttributeValue(text,this.g);
						}
						else
						{
							if (TextHelper.W(name,"action"))
							{
								this.B = text;
							}
							else
							{
								throw new ScriptException("mirorel:notequals","Unknown attribute "+name+".",this.g);
							}
						}
					}
				}
			}

			this.J="notequals";
			// Both operands are required for a not-equals test.
			if (this.W == null || this.H == null)
			{
				throw new ScriptException("mirorel:notequals","Attribute 'attr' and 'value' must be specified for mirorel:notequal.",this.g);
			}
		}
	}

	internal sealed class NullElement : ScriptElement
	{
		public NullElement(IEntryNotifier element)
		{
			this.g=element; this.u=null;
			for(KeyIterator attributes=this.g.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"attr"))
				{
					this.W = new AttributeValue(text,this.g);
				}
				else
				{
					if (TextHelper.W(name,"action"))
					{
						this.B = text;
					}
					else
					{
						if (TextHelper.W(name,"item"))
						{
							this.P = new AttributeValue(text,this.g);
						}
						else
						{
							throw new ScriptException("mirorel:notexist","Unknown attribute "+name+".",this.g);
						}
					}
				}
			}

			this.J="null";
			// As with notnull, 'item' alone is accepted in place of 'attr'.
			if (this.W == null && this.P == null)
			{
				throw new ScriptException("mirorel:null","Attribute 'attr' must be specified for mirorel:null.",this.g);
			}
		}
	}

	/// <summary>
	/// Declares a library import, evaluating 'lib', 'ns' and 'prefix' again on each request.
	/// </summary>
	internal sealed class ImportElement : IConfigChangeNotifier
	{
		private AttributeValue library=null;
		protected internal IEntryNotifier Context;
		private AttributeValue prefix=null;
		private AttributeValue namespaceUri=null;

		public ImportElement(IEntryNotifier element)
		{
			this.Context=element; OperationFactory.Create(element.W());
			for(KeyIterator attributes=this.Context.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (TextHelper.W(name,"lib"))
				{
					this.library = new AttributeValue(text,this.Context);
				}
				else
				{
					if (TextHelper.W(name,"prefix"))
					{
						this.prefix = new AttributeValue(text,this.Context);
					}
					else
					{
						if (TextHelper.W(name,"ns"))
						{
							this.namespaceUri = new AttributeValue(text,this.Context);
						}
						else
						{
							throw new ScriptException("mirorel:import","Unknown attribute "+name+".",this.Context);
						}
					}
				}
			}

			if (this.library == null)
			{
				throw new ScriptException("mirorel:import","Attribute 'lib' must be specified for mirorel:import.",this.Context);
			}

			// A prefix needs a namespace, but 'ns' alone without 'prefix' is allowed.
			if (this.prefix != null && this.namespaceUri == null)
			{
				throw new ScriptException("mirorel:import","Attribute 'ns' must be specified with the 'prefix' attribute in mirorel:import.",this.Context);
			}
		}

		public void Execute(RequestContext context)
		{
			// Missing 'ns' or 'prefix' are passed as null rather than as empty strings.
			IDirectoryEntry imports=context.GetResponseChain();
			imports.AddImport(this.library.a(context),(this.namespaceUri != null?this.namespaceUri.a(context):null),(this.prefix != null?this.prefix.a(context):null));
		}
	}

	/// <summary>
	/// Copies a file's contents as text into the current output stream; the file is not parsed as
	/// script.
	/// </summary>
	internal sealed class IncludeCompiledElement : IConfigChangeNotifier
	{
		private IEntryNotifier element=null;
		private AttributeValue fileName=null;

		public IncludeCompiledElement(IEntryNotifier element)
		{
			this.element=element;
			for(KeyIterator attributes=this.element.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				// Any attribute whose lower-cased name starts with "file" or "document" sets the
				// file expression, so "filename" or "documentPath" also match.
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					this.fileName = new AttributeValue(text,this.element);
				}
				else
				{
					throw new ScriptException("mirorel:includec","Unknown attribute "+name+".",this.element);
				}
			}

		}

		public void Execute(RequestContext context)
		{
			// Pending output is flushed before the included text is written so the two stay in
			// order.
			context.Flush();
			context.SetStatus(this.element.Q);
			FeedStream output=context.GetCurrentStream();
			// With no current stream, nothing is written and the file is not opened.
			if (output == null)
			{
				return ;
			}

			string path=this.fileName.a(context);
			try
			{
				// An empty or null evaluated path quietly includes nothing.
				if (path != null && !path.Equals(""))
				{
					string directory=this.element.bex.T;
					// A path containing '~' goes to NameMapper.q; otherwise it is resolved against
					// the element's directory when one is known.
					if (path.IndexOf('~') != -1)
					{
						path = NameMapper.q(context,path);
					}
					else
					{
						if (directory != null)
						{
							path = NameMapper.R(context,directory,path);
						}
					}

					FeedStream input=null;
					try
					{
						IStorageProvider loader=new FileResourceLoader(context);
						input = (FeedStream)loader.OpenRead(path,"r",false);
						byte[] buffer=new byte[10240];
						int count;
						// Reads in 10240-byte blocks; each block is converted by ByteConverter.a
						// and written before the next read.
						for(;
						(count = input.Read(buffer,0,10240)) > 0;)
						{
							output.WriteText(ByteConverter.a(buffer,0,count));
						}

					}
					finally
					{
						// Close failures are swallowed so they cannot replace an exception from
						// the read loop.
						try
						{
							if (input != null)
							{
								input.Close();
							}
						}
						catch(System.Exception)
						{
						}
					}

				}

			}
			catch(System.Exception ex)
			{
				// Every failure, including path resolution, is rethrown as a ScriptException that
				// names the path.
				throw new ScriptException("mirorel:includec","Could not include file "+path+". "+ExceptionFormatter.B(ex),this.element);
			}
		}
	}

	/// <summary>
	/// Includes another script file, either by compiling and running it or, when 'language' is set,
	/// by exposing its raw text through ReadText and GetLanguage.
	/// </summary>
	internal sealed class IncludeElement : IConfigChangeNotifier
	{
		private IEntryNotifier element;
		private AttributeValue fileName=null;
		private IKeyReference cache=new IKeyReference();
		private bool resolveLocal=false;
		private string language=null;

		public IncludeElement(IEntryNotifier element)
		{
			this.element=element;
			for(KeyIterator attributes=this.element.p.W(); attributes.Pr(); )
			{
				AttributeNode attribute=(AttributeNode)attributes.Ph();
				string name = attribute.p();
				string text = attribute.c();
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					this.fileName = new AttributeValue(text,this.element);
				}
				else
				{
					// Unlike the file attribute, "resolvelocal" and "language" are matched
					// case-sensitively, and resolvelocal turns on only for text equal to "true" in
					// any case.
					if (name.StartsWith("resolvelocal"))
					{
						if (text.ToLower().Equals("true"))
						{
							this.resolveLocal = true;
						}
					}
					else
					{
						if (name.StartsWith("language"))
						{
							this.language = text;
						}
						else
						{
							throw new ScriptException("mirorel:include","Unknown attribute "+name+".",this.element);
						}
					}
				}
			}

			// A language include has nothing to read without a file, so it is rejected at
			// construction.
			if (this.language != null && (this.fileName == null || this.fileName.ToString().Equals("")))
			{
				throw new ScriptException("mirorel:include","The file to be included must be specified when language is set.",this.element);
			}

			// With resolvelocal, a script include is compiled at construction from the raw
			// attribute text with no request context and attached to the element's bew.
			if (this.resolveLocal && this.language == null && this.fileName != null)
			{
				CompiledScript script=this.LoadScript(null,this.fileName.ToString());
				((this.element).W()).bew = script;
			}

		}

		public void Execute(RequestContext context)
		{
			// Language includes produce no output here; their text is fetched through ReadText
			// instead.
			if (this.language != null)
			{
				return ;
			}

			context.Flush();
			context.SetStatus(this.element.Q);
			CompiledScript script=this.LoadScript(context,this.fileName.a(context));
			if (script != null)
			{
				// Refuses to go deeper once the script stack holds more than 200 entries, so a
				// file that includes itself fails after about 200 levels instead of recursing
				// without end.
				if (context.responseOptions.Q.Pq() > 200)
				{
					throw new ScriptException("mirorel:include","Unable to include file because scripts circular references.",this.element);
				}

				// Pushes the script before running it and pops in finally, so the stack stays
				// balanced even when the included script throws.
				context.responseOptions.Q.PL(script);
				try
				{
					script.Yw(context);
				}
				finally
				{
					context.responseOptions.Q.Pj();
				}
			}

		}

		public string GetLanguage()
		{
			string lang=this.language;
			return lang;
		}

		/// <summary>
		/// Resolves the raw file attribute against the element's directory and caches the text
		/// under that resolved path, so the file is read once per element.
		/// </summary>
		public string ReadText()
		{
			string path=NameMapper.R(null,this.element.bex.T,this.fileName.ToString());
			if (this.cache.ContainsKey(path))
			{
				return (string)this.cache.a(path);
			}

			string text=null;
			try
			{
				text = NameMapper.x(null,path);
			}
			catch(FileReadException ex)
			{
				throw new ScriptException("mirorel:include","Unable to read the file specified in include."+ExceptionFormatter.B(ex),this.element);
			}

			this.cache.l(path,text);
			return text;
		}

		private CompiledScript LoadScript(RequestContext context, string path)
		{
			try
			{
				// The cache key is the path as given before resolution, so a repeated raw path
				// reuses the same compiled entry without resolving it again.
				string key=path;
				if (this.cache.ContainsKey(key))
				{
					return ((ScriptFileEntry)this.cache.a(key)).p;
				}

				if (path != null && !path.Equals(""))
				{
					string directory;
					directory = this.element.bex.T;
					ScriptFileEntry entry=null;
					if (path.IndexOf('~') != -1)
					{
						path = NameMapper.q(context,path);
					}
					else
					{
						if (directory != null)
						{
							path = NameMapper.R(context,directory,path);
						}
					}

					string resolvedPath=path;
					// By default the included script's base directory is the directory of its own
					// resolved path; with resolvelocal it is the including element's directory
					// instead.
					string baseDirectory=NameMapper.a(path);
					if (this.resolveLocal)
					{
						baseDirectory = directory;
					}

					entry = new ScriptFileEntry(resolvedPath,baseDirectory);
					// e() is called before alg is used, and alg and the element are then linked
					// both ways through N and l.
					entry.e();
					this.element.N(entry.alg);
					entry.alg.l(this.element);
					if (entry != null)
					{
						this.cache.l(key,entry);
						return entry.p;
					}

				}

			}
			catch(System.Exception ex)
			{
				throw new ScriptException("mirorel:include","Could not include file "+path+". "+ExceptionFormatter.B(ex),this.element);
			}

			// A null or empty path yields null, and Execute then runs nothing.
			return null;
		}
	}
}
