#if INCLUDEJSON || INCLUDEALL
#if INCLUDEXML || INCLUDEALL

using System;

namespace QuickBooksRequests 
{
	/// <summary>
	/// Allows JSON data be fed into the data provider as if it was a
	/// tabular stream of data (like what a database might return). This
	/// allows for easy data binding where a query could be used to filter
	/// and limit results.
	/// </summary>
	internal class JsonPathMapper : IErrorFormatter 
	{

		public static string XmlMode = "xml";
		public static string JsonMode = "json";
		public static string PushEachEntryOption = "pusheachentry";
		public static string PushAsDelimitedOption = "pushasdelimited";
		public static string PushWithIndexOption = "pushwithindex";

		private int arrayPushMode;

		protected IKeyReference PathValues;
		protected IKeyReference PathKeys;
		protected KeyedCollection<string, FieldSet<string>> ArrayValues;
		protected KeyedCollection<string, string> PlainValues;
		protected KeyedCollection<string, string> ReplacedValues;
		protected KeyedCollection<string, string> RepeatedKeys;
		
		private IKeyReference overrideKeys;
		private string valueSeparator;
		private IKeyReference nestedColumnKeys;
		private string nestedFormat;

		private bool indentNested;
		private bool paused;
		public bool EmitEmptyValues;

		public bool IsPaused() 
		{
			return this.paused;
		}

		protected bool WrapArrays;
		private char pathSeparator;
		protected string RootName;
		private bool skipArrayElements;
		private bool nullOnObjectEnd;

		private bool padMissingValues;

		private bool trackArrayPaths;
		private bool writeElementOrder;
		private int nestedDepth;
		private int indexLimit;

		private bool normalizeKeys;
		private int batchSize;
		
		//Document objects to pivot
		protected ItemList<IPropertyMap> WriterRows;
		//If we're using ElementID, also keep track of documents
		protected ItemList<IPropertyMap> PendingRows;
		protected IPropertyMap CurrentWriter;
		protected IPropertyMap LastWriter;
		
		//Intermediate element fields.
		protected TextBuilder ValueBuffer;
		protected bool ValueWritten;

		//Check for ArrayElementID
		protected TextBuilder CurrentPath;
		protected TextBuilder CurrentKey;
		protected TextBuilder CurrentIndex;
		protected FieldSet<int> PathStack;
		protected FieldSet<int> KeyStack;
		protected FieldSet<int> IndexStack;
		protected string RowPathPrefix;
		protected string RepeatPathPrefix;
		protected string LastGroupKey;
		protected bool InRow;
		protected bool InRepeat;
				
		//Lookup overrides from ShortenedPath to FullPath
		private KeyedCollection<string, TextBuilder> overrideValues;
		//Lookup for ArrayElementID
		private KeyedCollection<string, TextBuilder> rowOverrides;
		private KeyedCollection<string, TextBuilder> repeatOverrides;

		private bool writingNested;
		private int nestedStartDepth;

		//For writing custom columns
		private XPathXmlBuilder xmlWriter;
		private JsonPathBuilder jsonWriter;

		private string parentToken;
		private string lastToken;

		//For obtaining nested elements
		private int lastArrayIndex;
		private int minArrayIndex;

		private KeyedCollection<string, bool> arrayPaths;

		private int rowDepth;
		private string rowToken;
		private int limitDepth;

		//Client request parameters			
		protected IDocumentModel rowWriter;
		private TokenStream tokens;
		protected IRequestPipeline resultSink;
		protected System.Exception parseError;
		private TextBuilder suffixBuffer;
		private TextBuilder nestedPath;

		private void FlushRows() 
		{	
			bool flag = (this.resultSink != null && this.batchSize > 0);
			bool link = !this.normalizeKeys || !this.IsPaused();
			int index;
			
			if(!link) {
				link = WriterRows.I() > 0;
				if(link) {
					StringUtil.p((IKeyReference)WriterRows.W(0).PT());
				}
				
				ArrayValues = ContainerHelper.y(ArrayValues);

				overrideValues = ContainerHelper.D(overrideValues);
			}

			for(index = 0; index < WriterRows.I(); index++) 
			{
				IPropertyMap row = rowWriter.Po();
				link = flag;
				if (!link) {
					link = !this.IsPaused();
					if(!link) {
						row.Pi(true);
					}
					//Any columns not accounted for will be added.
					row.Po("*");
					row.Pu(WriterRows.W(index));
				}

				//Enumerate the key values
				KeyIterator keys = ArrayValues.W();
				while(keys.Pr()) 
				{
					string key = (string)keys.Ph();
					foreach(string value in ArrayValues.c(key)) 
					{
						link = !flag;
						if(!link) {

							WriterRows.W(index).Pu(key, value);
						} else {
							
							row.Pu(key, value);
						}
					}
				}

				//Apply the overrides
				keys = overrideValues.W();
				while(keys.Pr()) 
				{
					string key = (string)keys.Ph();
					link = !flag;
					if(!link) {

						WriterRows.W(index).Pu(key, overrideValues.c(key).ToString());
					} else {

						row.Pu(key, overrideValues.c(key).ToString());
					}
				}

				link = this.resultSink != null;
				if (!link) {
					rowWriter.Ps();
				} else {
					link = !flag;
					if(!link) {
						resultSink.u(rowWriter);
					}
				}
			}
			
			link = !flag;
			if(!link) {
				resultSink.i(WriterRows);
			}

			link = this.batchSize <= 0;
			if(!link) {
				WriterRows.Clear();
			}
		}

		private string BuildColumnName() 
		{
			string name = "/";
			bool link = !this.InRepeat;

			if(!link) {
				link = RepeatPathPrefix.Length > CurrentKey.K();
				if(!link) {
					name = TextHelper.p(CurrentKey, RowPathPrefix.Length + 1);
				}
			} else {
				
				link = !this.InRow;
				if(!link) {

					string path = this.CurrentPath.ToString();	
					int prefixSlash = this.RowPathPrefix.LastIndexOf('/');
					int lastSlash = path.LastIndexOf('/');

					link = lastSlash <= prefixSlash || lastSlash == path.Length - 1;
					if(!link) {

						name = TextHelper.t(path, prefixSlash + 1);
						name = TextHelper.t(name, name.IndexOf('/') + 1);

						link = !this.skipArrayElements;
						if(!link) {

						//Remove all intermediate array elements.
						while(name.IndexOf('[') == 0) {

							name = TextHelper.t(name, name.IndexOf(']') + 1);
							link = name.IndexOf('/') != 0;
							if (!link) {
								name = TextHelper.t(name, 1);
							}
						}
						}
					}
				}
			}

			char[] chars = new char[name.Length]; 
			int count = 0;
			for(int position = 0; position < name.Length; position++) {
				char ch = name[position];
				link = ch == '/' || ch == '[';
				if (link) {
					chars[count++] = this.pathSeparator;
				}	else if (ch!=']') {
					chars[count++] = ch;
				}
			}

			string columnName = new string(chars, 0, count);
			return columnName;
		}

		public string Unquote(string value) 
		{
			bool link = value[0] == '\u0022' && value[value.Length - 1] == '\u0022';
			string result;

			if(link) {
				result = TextHelper.K(value, 0x1, value.Length - 1);
			} else {
				result = value;
			}

			return result;
		}
	
		public void SetScalarValue(string text) 
		{
			bool link = this.parseError != null;
			if (link) {				
				return;
			}
			try 
			{
				string value = "";
				link = writingNested && ! this.nestedFormat.Equals(XmlMode);
				if (!link) {
					string rawValue = text;
					link = ! rawValue.Equals("null");
					if (!link) {
						value = null;
						this.ValueWritten = true;
					}
					else {
						value = this.Unquote(StringUtil.wZ(rawValue));
						this.ValueWritten = false;
					}
				}
				else 
				{
					link = ! this.nestedFormat.Equals(JsonMode);
					if (!link) 
					{
						value = text;
					}

				}
				if(this.ValueBuffer.K() > 0x0) {
					this.ValueBuffer.PL(valueSeparator);
				}

				if(value != null) 
				{				
					this.ValueBuffer.PL(value);
				}
			} catch(System.Exception ex) {
				this.parseError = ex;
			}
		}

		public void OpenToken(string token) 
		{		
			bool link = this.parseError != null;

			if (link) {
				return;
			}
			try {
				string groupKey = "";

				int depth = this.tokens.I().B() - 1;
				link = !this.IsArrayItem(depth);

				if(!link) {

					int index = this.tokens.p().W(depth - 1);

					link = !WrapArrays;
					if (!link) { 
						link = !token.Equals("[");
						if (!link) {

							this.PathStack.Add(this.CurrentPath.K());
							this.KeyStack.Add(this.CurrentKey.K());
							this.IndexStack.Add(this.CurrentIndex.K());

							link = !IsNestedArrayItem(depth);
							if (!link) {
								
								this.CurrentPath.PL("/");
								this.CurrentKey.PL("/");
								this.CurrentIndex.PL("/");
							}

							this.CurrentPath.PL("[").PL(index).PL("]");
							this.CurrentKey.PL("[i]");
							this.CurrentIndex.PL("[i]");
						} else {

							link = !IsNestedArrayItem(depth);
							if (!link) {

								this.PathStack.Add(this.CurrentPath.K());

								this.CurrentPath.PL("/").PL("[").PL(index).PL("]");

								this.KeyStack.Add(this.CurrentKey.K());
								this.CurrentKey.PL("/[i]");

								this.IndexStack.Add(this.CurrentIndex.K());
								this.CurrentIndex.PL("/[i]");
							} else {

								link = index < this.minArrayIndex || this.CurrentPath.ToString().Equals(this.RowPathPrefix);
								if (!link) {

									this.PathStack.Add(this.CurrentPath.K());

									link = this.CurrentPath.ToString().Equals(this.RepeatPathPrefix);
									if (!link) {
										this.CurrentPath.PL("[").PL(index).PL("]");
									}

									this.KeyStack.Add(this.CurrentKey.K());
									this.IndexStack.Add(this.CurrentIndex.K());
								}
							}
						}						
					}

					//Need to increment JSONDepth if we're mapping to nested table.
					link = !this.InRow || !token.Equals("[");
					if(!link) {
						this.rowDepth++;
					}

					//Process the RepeatElements's array row value.
					link = indexLimit < 0x0 || this.RowPathPrefix.Equals(this.CurrentKey.ToString());
					if(!link) {

						this.limitDepth = depth-1;
						link = this.tokens.p().W(this.limitDepth) >= this.indexLimit || !token.Equals("[");
						if(!link) {
							
							this.limitDepth = depth;
						}
					}

				} else {

					link = token.Equals("{") || token.Equals("[");
					if(!link) {

						groupKey = this.CurrentPath + "/*";
						this.PathStack.Add(this.CurrentPath.K());
						this.CurrentPath.PL("/").PL(token);

						this.KeyStack.Add(this.CurrentKey.K());
						this.CurrentKey.PL("/").PL(token);

						this.IndexStack.Add(this.CurrentIndex.K());
						this.CurrentIndex.PL("/").PL(token);
                     }
					else
					{
						link = !token.Equals("[");
						if(!link) {
							
							link = this.indexLimit < 0x0;
							if (!link) {
							link = (this.limitDepth >= 0x0 && 
								this.tokens.p().W(this.limitDepth) >= this.indexLimit) || this.RowPathPrefix.Equals(this.CurrentKey.ToString());

							if(!link) {

								this.limitDepth = depth;
							}
							}

							link = !this.trackArrayPaths;
							if(!link) {

								string columnName = BuildColumnName();
								link = this.arrayPaths.ContainsKey(columnName) || (columnName.Length == 1 && columnName[0] == this.pathSeparator);
								if(!link) {

									this.arrayPaths.e(columnName, this.InRow);
								}
							}
						}
						link = !this.InRow;
						if(!link) {
							
							link = this.CurrentKey.K() < this.RowPathPrefix.Length;
							if(!link) {
								this.rowDepth++;
							}
						}
					}

					//Check if we have a normalized repeating element
					link = this.InRow;
					if(!link) {
						link = !this.RepeatedKeys.ContainsKey(groupKey);
						if(!link) {

							this.LastGroupKey = groupKey;
							this.CurrentIndex.I(0x0);
							this.IndexStack.Clear();
							this.IndexStack.p(this.PathStack);
							this.IndexStack.Add(this.CurrentPath.K());
							this.CurrentIndex.PL(groupKey);

							this.RowPathPrefix = this.CurrentKey.ToString();
							this.InRow = true;
							this.rowToken = token;
							this.rowDepth = 0x0;
						}
						else {

							link = !this.PlainValues.ContainsKey(this.CurrentPath.ToString()) && !this.PlainValues.ContainsKey(this.CurrentKey.ToString());
							if(!link) {

								this.InRow = true;
								this.rowToken = token;
								this.rowDepth = 0x0;

						        this.RowPathPrefix = this.CurrentKey.ToString();
					        	this.CurrentPath.I(0x0);
				        		this.CurrentPath.PL(this.CurrentKey);
					        	this.PathStack.Clear();
					        	this.PathStack.p(this.KeyStack);
							}
						}
					}

					//Check if we have a normalized array element
					link = !this.ReplacedValues.Contains(this.CurrentKey.ToString());
					if(!link) {
						this.InRepeat = true;
						this.RepeatPathPrefix = this.CurrentKey.ToString();
					}
				}

				//Check if we have an array element defined
				link = this.nestedDepth < 0 || this.rowDepth != this.nestedDepth + 1 || this.writingNested;
				if(!link) {
					link = this.nestedColumnKeys.ContainsKey(this.CurrentKey.ToString());
					if(!link) {

						this.nestedColumnKeys.l((object)this.CurrentKey.ToString(), this.BuildColumnName());
					}
				}
				link = writingNested || !this.InRow || !(this.nestedColumnKeys.l() > 0x0);
				if(!link) {
					link = !this.nestedColumnKeys.ContainsKey(this.CurrentKey.ToString()) && 
						!this.nestedColumnKeys.ContainsKey(this.CurrentIndex.ToString());
					if(!link) {

						this.writingNested = true;
						this.nestedStartDepth = depth;
						link = !this.rowDepth.Equals(this.nestedDepth + 1);
						if(!link) {
							this.nestedStartDepth--;
						}
						link = !this.nestedFormat.Equals(XmlMode);
						if (!link) {

							this.xmlWriter = new XPathXmlBuilder();
							this.xmlWriter.SetDeclaration(false);
							this.xmlWriter.SetRowMode(true);
						} else {

							link = !this.nestedFormat.Equals(JsonMode);
							if (!link) {

								this.jsonWriter = new JsonPathBuilder();
								this.jsonWriter.SetRowPaths(true);
								this.jsonWriter.SetIndent(this.indentNested);
							}
						}
					}
				}

				link = this.ValueBuffer.K() <= 0x0 || !(token.Equals("{") || token.Equals("["));
				if(!link) {

					string columnName = this.BuildColumnName();
					link = ! this.WrapArrays || !(CurrentPath.Q(this.CurrentPath.K() - 0x1) == ']');
					if(!link) {
						columnName = TextHelper.K(columnName, 0x0, columnName.LastIndexOf(this.pathSeparator));
					}
					this.SetValue(columnName, this.ValueBuffer.ToString());
				}
				ValueWritten = true;
			}
			catch (System.Exception exc) {

				this.parseError = exc;
			}
		}

		public void CloseToken(string token) 
		{
			bool link = this.parseError != null;
			if (link) {
				return;
			}

			int depth = tokens.I().B() - 1;
			bool skipValue = false;

			link = limitDepth < 0;
			if(!link) {

				link = tokens.p().W(this.limitDepth) < indexLimit;
				if (!link) {

					skipValue = true;	
					ValueBuffer.I(0);
					ValueWritten = true;
				}

				link = !token.Equals("]") || depth != this.limitDepth;
				if(!link) {

					limitDepth = -1;
				}
			}

			link = !token.Equals("]") && !token.Equals("}") && !token.Equals("json");
			if(!link) {

				link = !this.IsArrayItem(depth);
				if(!link) {

					try {

						link = !this.nullOnObjectEnd || skipValue || !token.Equals("}") || !parentToken.Equals("[");
						if (!link) {

							string columnName = BuildColumnName();
							SetValue(columnName, null);

							link = !this.writeElementOrder;
							if (!link) {
								SetValue("json:repeatElementOrder", columnName);
							}
						}
					} catch (FileReadException) {}

					link = !this.WrapArrays || !IsNestedArrayItem(depth);
					if(!link) {

						link = !this.writingNested;
						if (!link) {

							try {
								this.WriteNested(null, false); 
							} catch (System.Exception exc) {
								parseError = exc;
							}
						}
						this.PopPath();
					} else {

						link = !token.Equals("]");
						if(!link) {
							
							link = this.arrayPushMode != PushAsDelimitedMode || 
								!StringUtil.wG(this.lastToken);
							
							if (!link) {
								try {
									this.SetValue(BuildColumnName(), this.ValueBuffer.ToString());
								} catch (System.Exception exc) {
									parseError = exc;
								}
							}

							link = !this.writingNested || !this.WrapArrays;
							if (!link) {
								try {
									this.WriteNested(null, false); 
								} catch (System.Exception exc) {
									parseError = exc;
								}
							}
						}

						link = writingNested;
						if(!link) {

							try {
								link = this.CloseRow(token);
								if(link) {
									ValueWritten = true;
								}
							} catch (System.Exception exc) {
								parseError = exc;
							}
						}

						link = !this.WrapArrays || 
							(!token.Equals("]") && 
							(this.tokens.p().W(depth - 0x1) < this.minArrayIndex || this.CurrentPath.ToString().Equals(this.RowPathPrefix)));

						if(!link) {
							
							this.PopPath();
						}
					}
				} else {

					link = 0x0 != depth;
					if(!link) {

						try {

							link = !CloseRow(token);
							if(!link) {
								ValueWritten = true;
							}

							link = this.batchSize <= 0;
							if(!link) {
								FlushRows();
							}
							this.PopPath();
						} catch (System.Exception exc) {
							parseError = exc;
						}
					}
				}

				link = !(this.arrayPushMode == PushAsDelimitedMode && token.Equals("]") && this.lastToken.Length == 0 && overrideKeys.ContainsKey(this.CurrentKey.ToString()));
				if(!link) {
				
					string overrideKey = (string)this.overrideKeys.a((object)this.CurrentKey.ToString());
					link = !this.InRepeat;
					if(!link){

						link = !this.repeatOverrides.ContainsKey(overrideKey);
						if (!link) {

							this.repeatOverrides.c(overrideKey).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
						} else {
							
							this.repeatOverrides.e(overrideKey, new TextBuilder(this.ValueBuffer.ToString()));
						}
					} else {

						link = !this.InRow;
						if(!link) {

							link = !this.rowOverrides.ContainsKey(overrideKey);
							if (!link) {

								this.rowOverrides.c(overrideKey).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
							} else {
								
								this.rowOverrides.e(overrideKey, new TextBuilder(this.ValueBuffer.ToString()));
							}

						} else {

							link = !this.overrideValues.ContainsKey(overrideKey);
							if (!link) {

								this.overrideValues.c(overrideKey).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
							} else {
								
								this.overrideValues.e(overrideKey, new TextBuilder(this.ValueBuffer.ToString()));
							}
						}
					}
				}

				link = !this.InRow;
				if(!link) {
				
					link = this.CurrentKey.K() < RowPathPrefix.Length || (token.Equals("}") && this.IsArrayItem(depth));
					if(!link) {
						rowDepth--;
					}
				} else {

					rowDepth = -1;
				}

				parentToken = depth > 0x0 ? tokens.I().W(depth-1) : "";

				lastToken = token;

				link = token == "]";
				if (!link) {
					lastArrayIndex = -1;
				} else {
					lastArrayIndex = tokens.p().W(depth);
				}
			} else {

				string tokenName = StringUtil.wG(token) ? tokens.I().W(depth) : token;
				bool inArray = StringUtil.wG(token) && tokenName.Equals("[");

				string path = this.CurrentPath.ToString();
				string key = this.CurrentKey.ToString();

			link = !skipValue;
			if(!link) {

				link = inArray;
				if(!link) {
					this.PopPath();
					this.parentToken = tokenName;
				} else {
					parentToken = depth > 0 ? tokens.I().W(depth-1) : "";
				}
				lastToken = token;
			} else {
				try {

					string column = null; 
					link = !this.PathValues.ContainsKey(path);

				if(!link) {

					column = this.AddArrayValue(path, token, inArray);
				} else {

					link = !this.PathKeys.ContainsKey(key);

					if(!link) {

						link = parentToken.Equals(token);
						if(!link) {

							column = (string)this.PathKeys.a((object)key);

							link = this.InRow;
							if(!link) {

								link = this.ArrayValues.ContainsKey(column);
								if (!link) {

									ArrayValues.e(column, new FieldSet<string>());
								} else {

									link = !inArray || this.arrayPushMode != PushAsDelimitedMode;
									if (!link) {
										ArrayValues.c(column).Clear();
									}
								}

								ArrayValues.c(column).Add(this.ValueBuffer.ToString());

								column = null;
							}
						}
					} else {

						link = !this.overrideKeys.ContainsKey(key);
						if(!link) {

							link = parentToken.Equals(token);
							if(!link) {

								column = (string)this.overrideKeys.a((object)key);

								link = !this.InRepeat;
								if(!link) {

									link = inArray && this.arrayPushMode == PushAsDelimitedMode;
									if(!link) {

										link = !this.repeatOverrides.ContainsKey(column);
										if (!link) {

											this.repeatOverrides.c(column).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
										} else {
											
											this.repeatOverrides.e(column, new TextBuilder(this.ValueBuffer.ToString()));
										}
									}
								} else {

									link = !this.InRow;
									if(!link) {

										link = inArray && this.arrayPushMode == PushAsDelimitedMode;
										if(!link) {

											link = !this.rowOverrides.ContainsKey(column);
											if (!link) {

												this.rowOverrides.c(column).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
											} else {
												
												this.rowOverrides.e(column, new TextBuilder(this.ValueBuffer.ToString()));
											}
										}
									} else {

										link = inArray && this.arrayPushMode == PushAsDelimitedMode;
										if(!link) {

											link = !this.overrideValues.ContainsKey(column);
											if (!link) {

												this.overrideValues.c(column).PL(this.valueSeparator).PL(this.ValueBuffer.ToString());
											} else {
												
												this.overrideValues.e(column, new TextBuilder(this.ValueBuffer.ToString()));
											}
										}
									}
								}

								column = null;
							}
						} else {

							link = !inArray || !this.PathValues.ContainsKey(path + "[" + this.tokens.p().W(depth) + "]");
							if(!link) {

								column = this.AddArrayValue(path + "[" + this.tokens.p().W(depth) + "]", token, inArray);
							} else {

								link = !inArray || !this.PathValues.ContainsKey(key + "[" + this.tokens.p().W(depth) + "]");
								if(!link) {

									column = this.AddArrayValue(key + "[" + this.tokens.p().W(depth) + "]", token, inArray);
								} else {

									link = !this.InRepeat || !PathValues.ContainsKey(key);
									if(!link) {

										column = (string)this.PathValues.a((object)key);
									} else {

										link = !this.EmitEmptyValues || !this.InRow || this.writingNested;
										if(!link) {

											column = this.BuildColumnName();
											link = tokenName.Equals("[");
											if(!link) {

												int parentIndex = this.tokens.p().W(depth - 1);
												link = parentIndex <= 0x0;
												if(!link) {

													this.suffixBuffer.I(0x0);
													this.suffixBuffer.PL(this.pathSeparator).PL(parentIndex);
													column = TextHelper.K(column, 0, column.Length - this.suffixBuffer.K());
												}
											}
										}
									}
								}
							}
						}
					}
				}

					link = !this.writingNested;
					
					if(!link) {
						this.WriteNested(token, inArray);
					} else {

						link = StringUtil.wG(column);
						if (!link) {

							link = !(this.arrayPushMode == PushAsDelimitedMode);
							if (!link) {

									link = StringUtil.wG(token);
									if (!link) {
										
										link = this.parentToken.Equals(token) && this.ValueWritten;
										if (!link) {

											this.SetValue(column, this.ValueWritten ? null : this.ValueBuffer.ToString());

											link = !this.writeElementOrder;
											if (!link) {
												this.SetValue("json:repeatElementOrder", column);
											}
										}
									}
							} else {

									link = !inArray || this.arrayPushMode != PushWithIndexMode;
									if(!link) {

										column = column + this.pathSeparator + this.tokens.p().W(depth);
									}

								link = this.parentToken.Equals(token) && 
									!tokenName.Equals(this.lastToken) && !inArray;

								if (!link) {
									this.SetValue(column, 
									  this.ValueWritten ? null : this.ValueBuffer.ToString())
									;

									link = !this.writeElementOrder;
									if (!link) {
										this.SetValue("json:repeatElementOrder", column);
									}
								}

							}
						}
					}

					link = !tokenName.Equals(token);
					if(!link) {

						this.CloseRow(token);
					}

					} catch (System.Exception exc) {
						parseError = exc;
					}

					link = token.Equals("") && !writingNested && this.arrayPushMode != PushEachEntryMode;
					if (!link) {

						this.ValueBuffer.I(0);
						this.ValueWritten = true;
					}

					link = inArray;
					if(!link) {
						this.PopPath();
						parentToken = tokenName;
					} else {
						parentToken = depth > 0 ? tokens.I().W(depth-1) : "";
					}
				
					lastToken = token;
				}
			}
		}

		private string AddArrayValue(string path, string token, bool inArray) {

			string result = "";
			bool link = parentToken.Equals(token);

			if(!link) {

				result = (string)this.PathValues.a((object)path);
				link = this.InRow;
				if(!link) {

					link = ArrayValues.ContainsKey(result);
					if(!link) {

						ArrayValues.e(result, new FieldSet<string>());
					 } else {
						link = !inArray || this.arrayPushMode != PushAsDelimitedMode;
						if (!link) {
						ArrayValues.c(result).Clear();
						}
					}

					ArrayValues.c(result).Add(this.ValueBuffer.ToString());
					result = null;
				}
			}
			return result; 
		}

		private bool IsArrayItem(int depth) 
		{
			bool link = depth >= 0x1;
			
			bool result;
			if(!link) {

				result = false;
			} else {
				
				link = !tokens.I().W(depth - 0x1).Equals("[");
				if(!link) {

					result = true;
				} else {

					result = false;
				}
			}
			
			return result;
		}

		private bool IsNestedArrayItem(int depth) 
		{
			bool link = depth >= 0x2;
			
			bool result;
			if(!link) {

				result = false;
			} else {
				
				link = !tokens.I().W(depth - 0x2).Equals("[");
				if(!link) {

					result = true;
				} else {

					result = false;
				}
			}
			
			return result;
		}

		private void SetValue(string name, string value) 
		{
			IPropertyMap writer = CurrentWriter;
			bool link = !InRepeat;

			if(!link) {
				writer = LastWriter;
			}

			link = IsPaused();
			if (!link) {
				name = StringUtil.wy(name);
			}

			link = StringUtil.wG(this.RootName) || name.Contains(":");
			if(!link) {

				link = !padMissingValues;
				if(!link) {

					PadValues(writer, RootName + ":" + name);
				}		

				writer.Pu(RootName + ":" + name, value);
			} else {

				link = !padMissingValues;
				if(!link) {

					PadValues(writer, name);
				}
			
				writer.Pu(name, value);
			}

			ValueBuffer.I(0x0);
			this.ValueWritten = true;
		}

		private void PadValues(IPropertyMap writer, string name) 
		{
			bool link = !InRepeat;

			if(!link) {

				link = !CurrentPath.ToString().Equals(RepeatPathPrefix + "/" + 
					TextHelper.t(name, name.IndexOf(pathSeparator)+1));

				if (!link) {
					return;
				}
			} else {

				link = !CurrentPath.ToString().Equals(RowPathPrefix + "/" + name);
				if (!link) {
					return;
				}
			}

			int depth = tokens.I().B() - 2;

			link = !tokens.I().W(depth).Equals("{") || !this.IsArrayItem(depth);
			if(!link) {

				int count = tokens.p().W(depth - 1);
				int position;
				
				link = !this.IsPaused();
				if(!link) {
					position = writer.Pk(writer.Pm(name));
				} else {
					position = writer.Pk(name);
				}

				for(; position < count; position++) {

					link = !this.IsPaused();
					if(!link) {

						writer.Pu(name, (string)null);
					} else {
						
						writer.Pu(name, "");
					}
				}
			}
		}

		private bool CloseRow(string token) 
		{
			string key = this.CurrentKey.ToString();
			bool link = !key.Equals(this.RowPathPrefix);

			if(!link) {
				
				link = !this.IsPaused();
				if(!link) {		
					rowOverrides = ContainerHelper.D(rowOverrides);
				}

				KeyIterator keys = rowOverrides.W();
				while(keys.Pr()) {
					string name = (string)keys.Ph();
					SetValue(name, rowOverrides.c(name).ToString());
				}
				rowOverrides.Clear();

				link = !this.CurrentPath.ToString().EndsWith(token) || StringUtil.wG(token);
				if(!link) {

					this.InRow = false;
				}	

				link = this.PendingRows.I() <= 0x0;
				if(!link) {

					using (ItemEnumerator<IPropertyMap> rows = PendingRows.D()) 
					{
						while(rows.MoveNext()) 
						{
							IPropertyMap row = rows.Current;
							StringUtil.fw(CurrentWriter, row, false);
							WriterRows.Add(row);
						}
					}

					this.PendingRows = new ItemList<IPropertyMap>();
				} else {

					link = !this.InRow && 
						!ContainerHelper.J(CurrentWriter, this.IsPaused()) ||
						(!StringUtil.wG(this.LastGroupKey) && (this.RowPathPrefix + "/*").Equals(this.LastGroupKey));
					if(!link) {
				
						this.WriterRows.Add(CurrentWriter);
					}
				}
				
				link = this.batchSize <= 0 || !(WriterRows.I() == this.batchSize);
				if(!link) {
					FlushRows();
				}

				CurrentWriter = ContainerHelper.J(rowWriter, CurrentWriter, this.IsPaused());
				return true;
			} else {

				link = !key.Equals(RepeatPathPrefix);
				if(!link) {

					link = !this.IsPaused();
					if(!link) {
						repeatOverrides = ContainerHelper.D(repeatOverrides);
					}

					KeyIterator keys = repeatOverrides.W();
					while(keys.Pr()) {
						string name = (string)keys.Ph();
						SetValue(name, repeatOverrides.c(name).ToString());
					}
					repeatOverrides.Clear();

					link = !key.EndsWith(token);
					if(!link) {
						this.InRepeat = false;
						this.RepeatPathPrefix = "";
					}	

					link = !InRepeat && !ContainerHelper.J(LastWriter, this.IsPaused());
					if(!link) {

						this.PendingRows.Add(LastWriter);
						LastWriter = ContainerHelper.J(rowWriter, LastWriter, this.IsPaused());
					}

					return true; 
				} else {
					
					return false; 
				}
			}
		}

		private void WriteNested(string token, bool inArray) 
		{
			int depth = tokens.I().B() - 0x1;
			int level;

			bool link = token == null || (this.parentToken.Equals(token) && this.lastArrayIndex >= 0x0);
			if(!link) {

				nestedPath.I(0x0);

				for(level = this.nestedStartDepth; level <= depth; level++) {
					link = !tokens.I().W(level).Equals("{");
					if(!link) {
						continue;
					}

					link = !tokens.I().W(level).Equals("[");
					if(!link) {

						link = level == depth && !tokens.I().W(level-1).Equals("[");
						if(!link) {
							
							nestedPath.PL("/Row");
						}
					} else {
					
						nestedPath.PL("/");
					
						link = !StringUtil.wG(tokens.I().W(level));
						if (!link) {
							nestedPath.PL("~empty~");
						} else {
							nestedPath.PL(tokens.I().W(level));
						}
					}

					link = tokens.p().W(level) <= 0x0;
					if(!link) {
						nestedPath.PL("[").PL(tokens.p().W(level)).PL("]");
					}
				}

				link = !this.nestedFormat.Equals(XmlMode);
				if(!link) {

					this.xmlWriter.AddPath(nestedPath.ToString(), this.ValueBuffer.ToString());
				} else {

					link = !this.nestedFormat.Equals(JsonMode);
					if(!link) {

						link = !inArray;
						if (!link) {

							link = nestedPath.ToString().EndsWith("]");
							if(!link) {
								nestedPath.PL("[0]");
							}

							this.jsonWriter.AddXPath(nestedPath.ToString(), ValueBuffer.ToString());
						} else {
							
							link = !this.lastToken.Equals("]") || !this.parentToken.Equals(token);
							if(!link) {

							this.jsonWriter.AddXPath(
								nestedPath.ToString() + "[0]",
								this.ValueWritten ? null : this.ValueBuffer.ToString());
							} else {
								link = !this.lastToken.Equals("}") || !this.parentToken.Equals(token);
								if (!link) {

									this.jsonWriter.AddXPath(nestedPath.ToString(),
									 this.ValueWritten ? null : this.ValueBuffer.ToString());
								} else {

									this.jsonWriter.AddXPath(nestedPath.ToString(),
										this.ValueBuffer.ToString());
								}
							}
						}
					}
				}
			}

			string key = this.CurrentKey.ToString();
			string indexKey = this.CurrentIndex.ToString();

			link = !this.InRow || inArray || 
				(!this.nestedColumnKeys.ContainsKey(key) && !this.nestedColumnKeys.ContainsKey(indexKey));

			if(!link) {

				link = !this.nestedFormat.Equals(XmlMode);
				if(!link) {

					link = !this.nestedColumnKeys.ContainsKey(key);
					if(!link) {

						SetValue((string)this.nestedColumnKeys.a(key), this.xmlWriter.ToString());
					} else {

						SetValue((string)this.nestedColumnKeys.a(indexKey), this.xmlWriter.ToString());
					}
				} else {

					link = !this.nestedFormat.Equals(JsonMode);
					if(!link) {

						link = !this.nestedColumnKeys.ContainsKey(key);
						if(!link) {

							SetValue((string)this.nestedColumnKeys.a(key), this.jsonWriter.ToString());
						} else {

							SetValue((string)this.nestedColumnKeys.a(indexKey), this.jsonWriter.ToString());
						}
					 }
				}

				this.writingNested = false;
			}
		}

		private void PopPath() 
		{
			int last = PathStack.B() - 0x1;
			CurrentPath.I(PathStack.W(last));
			PathStack.e(last);

			last = KeyStack.B() - 0x1;
			CurrentKey.I(KeyStack.W(last));
			KeyStack.e(last);

			last = IndexStack.B() - 0x1;
			CurrentIndex.I(IndexStack.W(last));
			IndexStack.e(last);
		}

		public void OnValueSet(int index, string value) { }

		public void OnNameRead(string name) {}

		private static int PushEachEntryMode = 0;
		private static int PushAsDelimitedMode = 1;
		private static int PushWithIndexMode = 2;
	}
}
#endif  // End INCLUDEXML || INCLUDEALL
#endif  // End INCLUDEJSON || INCLUDEALL
