using System;

#pragma warning disable 109

namespace QuickBooksRequests
{
	/// <summary>	FunctionCall provides functions to create functions for the specified call
	/// </summary>
	/// <seealso cref="FunctionRegistry">
	/// </seealso>
	/// <seealso cref="FunctionCall2">
	/// </seealso>
	/// <seealso cref="FunctionDefinition">
	/// </seealso>
    /// <exclude/>
	internal class FunctionCall
	{
		private FunctionCall()
		{
		}
	
		/// <summary>	Returns a new FunctionCall represented by the passed function call for the passed FunctionRegistry.
		/// 
		/// </summary>
		/// <param name="f">Represents the function call.
		/// </param>
		/// <param name="registry">The registry that holds the function definitions
		/// </param>
		/// <param name="functionName">The name stored with this function call
		/// </param>
		/// <param name="columnMetadata">metadata for the columns in the table. This metadata may be necessary to evaluate the function.
		/// Pass null if evaluation is not necessary.
		/// </param>
		/// <returns> FunctionCall represented by the passed function call
		/// 
		/// </returns>
		public static FunctionCall Create(FunctionCall2 f, FunctionRegistry registry, string functionName, ItemList<IPropertyMap> columnMetadata)
		{
			FunctionCall fb = new FunctionCall();
			fb.Registry = registry;
			fb.Call = f;
			fb.Definition = registry.FindFunction(f);
			fb.FunctionName = functionName;
			fb.ValidateArguments();
			fb.Columns = columnMetadata;
	
			return fb;
		}
	
		/// <summary>	Validate that the number of args passed for the given function is as per the specification.
		/// 
		/// </summary>
		/// <exception cref="FileReadException">is thrown if the number of arguments does not match.
		/// 
		/// </exception>
        private void ValidateArguments()
        {
            FunctionDefinition fDef = this.Definition;
            if (fDef == null)
            {
                throw MessageFormatter.i("sql:function", "Unknown function: {0}", new object[] { Call.x });
            }
            else if (this.Call.Arguments.U() > fDef.MaxArguments)
            {
                throw new FileReadException("sql:function", "Function '" + Call.x + "' accepts at most " + fDef.MaxArguments + " arguments.");
            }
            else if (this.Call.Arguments.U() < fDef.MinArguments)
            {
                throw new FileReadException("sql:function", "Function '" + Call.x + "' accepts at least " + fDef.MinArguments + " arguments.");
            }
        }
	
		/// <summary>	Returns the function definition that this FunctionCall built.
		/// 
		/// </summary>
		/// <returns> Function definition that this call represents.
		/// 
		/// </returns>
		public FunctionDefinition GetDefinition()
		{
			return Definition;
		}
		
		/// <summary>	For the given row, returns the value represented by the function. Evaluates expressions
		/// recursively to get value parameters for the function. For example, given query such as
		/// select Count(*) from Table
		/// the expression Count(*) is recursively evaluated to get the value for the function
		/// "Count".
		/// 
		/// </summary>
		/// <param name="tuple">Specifies the row for which the function is recursively evaluated.
		/// 
		/// </param>
		/// <returns> Value as a String represented by this function.
		/// 
		/// </returns>
		public System.String Evaluate(IPropertyMap tuple)
		{
			return Evaluate(this, tuple, Columns);
		}
	
		/// <summary>	Evaluates the given FunctionCall by creating parameters recursively, building inner
		/// functions by calling itself recursively and finally rendering the function.
		/// 
		/// </summary>
		/// <param name="fb">Specifies the FunctionCall to be evaluated.
		/// </param>
		/// <param name="c">Determines the row for which the value is to be built.
		/// </param>
		/// <param name="columnMetadata">meta data associated columns that is used for evaluation</param>
		/// <returns> Returns a String representing the passed function.
		/// 
		/// </returns>
		private static System.String Evaluate(FunctionCall fb, IPropertyMap c, ItemList<IPropertyMap> columnMetadata)
		{
			if (fb == null || fb.Registry == null)
			{
				return null;
			}
		
			FunctionCall2 f = fb.Call;
			FunctionDefinition fDef = fb.Definition;
		
		    if (fDef == null)
			{
				return null;
			}
		
		    ItemList<string> params2 = new ItemList<string>();
			for (int i = 0; i < f.Arguments.U(); i++)
			{
				object exp = f.Arguments.t(i);
				if (exp is FunctionCall2)
				{
					params2.Add(FunctionCall.Evaluate(Create((FunctionCall2) exp, fb.Registry, fb.FunctionName, fb.Columns), c, columnMetadata));
				}
				else if (exp is ColumnRef)
				{
					if (c == null)
					{
                        throw new FileReadException("Formula", "This function is result dependent and cannot be evaluated statically.");
					}
					ColumnRef ec = (ColumnRef) exp;
					System.String columnName = ec.x;
				    System.String[] tokens = columnName.Split('.');
				    
					if (tokens.Length > 0)
					{
						columnName = RemoveSchemaAndTable(tokens[tokens.Length - 1], columnMetadata);
						if (ec.K != null && !ec.K.Equals(""))
						{
							if (c.PL())
							{
								columnName = ec.K + '.' + columnName;
							}
							else
							{
								columnName = ec.K + '_' + columnName;
							}
						}
						if (c.PL())
						{
							columnName = columnName.ToLower();
						}
					}
					
					params2.Add(c == null ? null : c.PX(columnName));
				}
				else if (exp is SqlToken)
				{
					params2.Add(((SqlToken) exp).Text);
				}
			}
		
			if (params2.I() == 0)
			{
				System.String[] args1 = null;
				return fDef.Render(c, f, args1, new System.String[]{});
			}
			else if (fDef.Name.Equals("EXPR"))
			{
				return fDef.Render(c, f, null, params2.e(typeof(System.String)));
			}
			else if (params2.I() == 1)
			{
				return fDef.Render(c, f, params2.e(typeof(System.String)), new System.String[]{});
			}
			else
			{
				System.String[] args1 = new System.String[]{params2.W(0)};
				System.String[] params1 = new System.String[params2.I() - 1];
				Clock.y(params2.e(typeof(System.String)), 1, params1, 0, params1.Length);
				return fDef.Render(c, f, args1, params1);
			}
		}
	
		private static System.String RemoveSchemaAndTable(System.String columnName, ItemList<IPropertyMap> columnMetadata)
		{
			System.String cName = columnName;
		    if (OperationRegistry.ConnectionSettings.k("UseInternalName") && columnMetadata != null)
		    {
		        try
		        {
		            using (ItemEnumerator<IPropertyMap> it = columnMetadata.D())
		            {
		                IPropertyMap m;
		                while (it.MoveNext())
		                {
		                    m = it.Current;
		                    if (ByteConverter.Q(columnName, SchemaInfo.GetColumnName(m)))
		                    {
		                        cName = m.PX("InternalColumnName");
		                        if (cName == null || cName.Length <= 0)
		                        {
		                            cName = columnName;
		                        }
		                        break;
		                    }
		                }
		            }
		        }
		        catch (System.Exception)
		        {
		        }
		    }
			return cName;
		}

		/// <summary>	Represents the function call being built
		/// 
		/// </summary>
        protected internal FunctionCall2 Call;
	
		/// <summary>	The registry that this function pertains to
		/// 
		/// </summary>
		protected internal FunctionRegistry Registry;

        /// <summary>	Represents the function definition for the function being built
		/// 
		/// </summary>
		protected internal FunctionDefinition Definition;
	
		/// <summary>	The name stored with this function call
		/// 
		/// </summary>
		protected internal System.String FunctionName;

        /// <summary>	Metadata for the columns used during evaluation
		/// 
		/// </summary>
		protected internal ItemList<IPropertyMap> Columns = null;
	}
}
