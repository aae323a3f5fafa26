/*
 * Shared base for deposit commands: it holds the static output specs, input specs that vary with
 * GetQbXmlMode, and the code that copies inputs into a RecordListProxy and copies the proxy's
 * fields back out. AddDepositProcessor, for one, calls MapHeaderFields (which ends by calling
 * ApplyLineItems), then LogRequest, and on the send path ApplyCustomFields followed by
 * WriteResponse. GetQbXmlMode steers every mode-dependent step. Mode 1 edits the existing line
 * list by line id and behavior, and mode 0 clears the list and appends lines in input order; the
 * log text labels them update and add. Output runs WriteResponse, WriteResponseRows,
 * WriteResponseBody, which writes either one row per line item or one transaction row.
 */
using System;
using System.Data.SqlClient;
namespace QuickBooksRequests {
	//===================================================================================================
	// Class: DepositRequestBase
	//
	// This class is the common class of all the deposit commands. 
	//
	//===================================================================================================
	internal class DepositRequestBase : QbRequestWriter{

		/// <summary>
		/// Output spec for the deposit-level fields, with the shared custom field output spec
		/// appended; each name here matches a key WriteDepositFields writes, e.g. totaldeposit from
		/// GetTag.
		/// </summary>
		public static readonly string	OutputFields =
			"<output name=id" + "           \t" + "                 desc='ID of the Deposit.'/>" +
			"<output name=cashbackaccount" + "           \t" + "   desc='Account reference to the bank or credit card company.'/>" +
			"<output name=cashbackaccountid" + "          \t" + "   desc='Account reference to the bank or credit card company.'/>" +
			"<output name=cashbackamount" + "           \t" + "     desc='Cash Back Amount.'/>" +
			"<output name=cashbackid" + "           \t" + "         desc='Id of the cash back transaction.'/>" +
			"<output name=cashbackmemo" + "           \t" + "       desc='Additional info for the cash back transaction'/>" +
			"<output name=deposittoaccount" + "           \t" + "   desc='Account to deposit funds to'/>" +
			"<output name=deposittoaccountid" + "          \t" + " desc='Account to deposit funds to'/>" +
			"<output name=memo" + "           \t" + "               desc='Memo to appear on internal reports only.'/>" +
			"<output name=totaldeposit" + "           \t" + "       desc='The total of the deposit.'/>" +
			"<output name=date" + "           \t" + "               desc='Date of transaction.'/>" +
			"<output name=txnnumber" + "                      " + "desc='The transaction number.'/>" +
			"<output name=currencyname" + "                   " + "desc='The name of the type of currency being used.'/>" +
			"<output name=currencyid" + "                     " + "desc='The unique id of the type of currency being used.'/>" +
			"<output name=exchangerate" + "                   " + "desc='Indicates the exchange rate for the transaction.' />" +
			"<output name=timecreated" + "                    " + "desc='The time the vendor was created.'/>" +
			"<output name=timemodified" + "                   " + "desc='The time the vendor was modified.'/>"
			+ QbRequestWriter.CustomFieldOutputSpec;

		/// <summary>
		/// Output spec for per-line fields; each #-suffixed name matches a key WriteLineItems
		/// writes for every line, and itemcount matches the count WriteDepositFields writes.
		/// </summary>
		public static readonly string	LineItemOutputFields =
			"<output name=itemcount" + "                     " + "desc='The count of line items.'/>" +
			"<output name=itemaccount#" + "                  " + "desc='A reference to the account funds are being deposited to.'/>" +
			"<output name=itemaccountid#" + "                " + "desc='A reference to the account funds are being deposited to.'/>" +
			"<output name=itemamount#" + "                   " + "desc='The total amount of this deposit line item. This should be a positive number.'/>" +
			"<output name=itemchecknumber#" + "              " + "desc='The check number for this deposit line item.'/>" +
			"<output name=itemclass#" + "                    " + "desc='Specifies the class of the deposit line item.'/>" +
			"<output name=itemclassid#" + "                  " + "desc='Specifies the class of the deposit line item.'/>" +
			"<output name=itementityname#" + "               " + "desc='An entity name for this deposit line item.'/>" +
			"<output name=itementityid#" + "                 " + "desc='An entity name for this deposit line item.'/>" +
			"<output name=itemmemo#" + "                     " + "desc='A memo for this deposit line.'/>" +
			"<output name=itempaymentid#" + "                " + "desc='The PaymentTxnId for this deposit line item.'/>" +
			"<output name=itempaymentlineid#" + "            " + "desc='The PaymentTxnLineId for this deposit line item.'/>" +
			"<output name=itempaymentmethod#" + "            " + "desc='The payment method (funding source) for this deposit line item. For example: \"cash\", \"check\", or \"Master Card\".'/>" +
			"<output name=itempaymentmethodid#" + "          " + "desc='The payment method (funding source) for this deposit line item.'/>" +
			"<output name=itemlineid#" + "                   " + "desc='The line id of the item. This lineId can be used to update this item.'/>" +
			"<output name=itemrefid#" + "                    " + "desc='Identification number of the transaction associated with this deposit line.'/>" +
			"<output name=itemtxntype#" + "                  " + "desc='Type of a linked transaction.'/>";

		//---------------------------------------------------------------------------
		// Method: CashBackInputs
		//---------------------------------------------------------------------------
		protected internal virtual string CashBackInputs()
		{
			// Input spec for header fields; each name is a key MapHeaderFields reads, so a new
			// input here needs matching handling there.
			string strRet = 
				"<input name=cashbackaccount" + "           \t" + "  desc='Account reference to the bank or credit card company.'/>" +
				"<input name=cashbackaccountid" + "           \t" + "   desc='Account reference to the bank or credit card company.'/>" +
				"<input name=cashbackamount" + "           \t" + "     desc='Cash Back Amount.'/>" +
				"<input name=cashbackmemo" + "           \t" + "       desc='Additional info for the cash back transaction'/>" +
				"<input name=deposittoaccount" + "           \t" + "   desc='Account to deposit funds to'/>" +
				"<input name=deposittoaccountid" + "          \t" + "   desc='Account to deposit funds to'/>" +
				"<input name=memo" + "           \t" + "               desc='Memo to appear on internal reports only.'/>" +
				"<input name=date" + "                  \t" + "         desc='Date of transaction.'/>" +
				"<input name=currencyname" + "                    " + "desc='The name of the type of currency being used.'/>" +
				"<input name=currencyid" + "                      " + "desc='The unique id of the type of currency being used.'/>" +
				"<input name=exchangerate" + "                    " + "desc='Indicates the exchange rate for the transaction.' />";


			return strRet;
		}

		//---------------------------------------------------------------------------
		// Method: DepositLineInputs
		//---------------------------------------------------------------------------
		protected internal virtual string DepositLineInputs()
		{
			// Line input spec; item_behavior and itemlineid are listed only when GetQbXmlMode
			// returns 1, because only the mode 1 branch of ApplyLineItems uses them, and in any
			// other mode both conditional parts add empty strings.
			string strRet =
				"<input name=itemaccount#" + "     \t\t\t" + " desc='A reference to the account funds are being deposited to.' />" +
				"<input name=itemaccountid#" + "     \t\t\t\t " + " desc='A reference to the account funds are being deposited to.' />" +
				"<input name=itemamount#" + "     \t\t\t\t " + "     desc='The total amount of this deposit line item. This should be a positive number.' />" +
				"<input name=itemchecknumber#" + "     \t\t\t\t" + "desc='The check number for this deposit line item.' />" +
				"<input name=itemclass#" + "     \t\t\t\t " + "     desc='Specifies the class of the deposit line item.' />" +
				"<input name=itemclassid#" + "     \t\t\t\t " + "   desc='Specifies the class of the deposit line item.' />" +
				"<input name=itementityname#" + "     \t\t\t  \t" + "desc='An entity name for this deposit line item.' />" +
				"<input name=itementityid#" + "     \t\t\t\t " + "   desc='An entity name for this deposit line item.' />" +
				"<input name=itemmemo#" + "     \t\t\t\t " + "       desc='A memo for this deposit line.' />" +
				"<input name=itempaymentid#" + "     \t\t\t\t " + " desc='The PaymentTxnId for this deposit line item.' />" +
				"<input name=itempaymentlineid#" + "     \t\t\t" + "desc='The PaymentTxnLineId for this deposit line item.' />" +
				"<input name=itempaymentmethod#" + "         \t" + "desc='The payment method (funding source) for this deposit line item. For example: \"cash\", \"check\", or \"Master Card\".' />" +
				"<input name=itempaymentmethodid#" + "     \t\t" + "desc='The payment method (funding source) for this deposit line item.' />" +
				( ( GetQbXmlMode( ) == 1 ) ? "<input name=item_behavior#" + "    " + "desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "" ) +
				( ( GetQbXmlMode( ) == 1 ) ? "<input name=itemlineid#" + "      " + "desc='The line id of the item. This lineId used to update this item.' />" : "" );
			return strRet;
		}

		//---------------------------------------------------------------------------
		// Method: MapHeaderFields
		//---------------------------------------------------------------------------
		protected internal void MapHeaderFields( IDocumentModel				context,
								   RecordListProxy          request )
		{
			// Each header input is copied onto the request only when HasRequestValue accepts it,
			// so an absent input leaves whatever the request already holds for that field.
			string strCashBackAccount = context.Yh("cashbackaccount");
			if( this.HasRequestValue( strCashBackAccount ) )
			{
				request.SetSubtitle( strCashBackAccount );
			}
			
			string strCashBackAccountId = context.Yh("cashbackaccountid");
			if( this.HasRequestValue( strCashBackAccountId ) )
			{
				request.SetTitle( strCashBackAccountId );
			}

			string strCashBackAmount = context.Yh("cashbackamount");
			if( this.HasRequestValue( strCashBackAmount ) )
			{
				request.SetDescription( strCashBackAmount );
			}

			string strCashBackMemo = context.Yh("cashbackmemo");
			if( this.HasRequestValue( strCashBackMemo ) )
			{
				request.SetNote( strCashBackMemo );
			}

			string strDepositToAccount = context.Yh("deposittoaccount");
			if( this.HasRequestValue( strDepositToAccount ) )
			{
				request.SetVersion( strDepositToAccount );
			}

			string strDepositToAccountId = context.Yh("deposittoaccountid");
			if( this.HasRequestValue( strDepositToAccountId ) )
			{
				request.SetOwner( strDepositToAccountId );
			}

			string strMemo = context.Yh("memo");
			if( this.HasRequestValue( strMemo ) )
			{
				request.SetChecksum( strMemo );
			}

			string strDate = context.Yh("date");
			if( this.HasRequestValue( strDate ) )
			{
				// The date passes through FormatIsoDate before it is stored; WriteDepositFields
				// later reads it back from GetKind.
				request.SetKind( FormatIsoDate( strDate ) );
			}

			String strCurrencyName = context.Yh("currencyname");
			if( this.HasRequestValue( strCurrencyName ) )
			{
				// Currency and exchange rate have no dedicated setter and go through Query as
				// Name=value strings; WriteDepositFields reads them back through Query by the same
				// names.
				request.Query( "CurrencyName=" + strCurrencyName );
			}

			String strCurrencyId = context.Yh("currencyid");
			if( this.HasRequestValue( strCurrencyId ) )
			{
				request.Query( "CurrencyId=" + strCurrencyId );
			}

			String strExchangeRate = context.Yh("exchangerate");
			if( this.HasRequestValue( strExchangeRate ) )
			{
				request.Query( "ExchangeRate=" + strExchangeRate );
			}

			// Lines are applied only after every header field has been set.
			this.ApplyLineItems( context, request );
		}

		//---------------------------------------------------------------------------
		// Method: ApplyLineItems
		//---------------------------------------------------------------------------
		private void ApplyLineItems( IDocumentModel			context,
						RecordListProxy			request )
		{
			// get a list of the line lineids
			String[] strLineIds = null;
			// iCount is how many input line indexes the loop below processes; for a mode other
			// than 0 or 1 it stays 0, the loop does nothing and strLineIds stays null.
			int iCount = 0;

			if( this.GetQbXmlMode() == 1 )
			{
				// Snapshot of the line ids present before any edits, kept for the
				// deleteabsentlines pass, because the loop below adds and removes lines.
				strLineIds = new string[request.GetItemCount()];

				for( int i = 0; i < request.GetItemCount(); i++ )
				{
					strLineIds[i] = request.GetItemColor( i );
				}

				// In mode 1 the loop runs once per index that Yd counts for item_behavior, so
				// every line to change needs a behavior entry.
				iCount = context.Yd("item_behavior");
			}
			else if( this.GetQbXmlMode() == 0 )
			{
				IPropertyMap lines = context.Pg( );

				// Mode 0 takes the line count as the largest Pk result over all keys matching
				// item*, and then clears the existing lines so that line i is rebuilt at position
				// i.
				string[] keys = lines.Pg( "item*" );

				iCount = 0;
				for( int i = 0; i < keys.Length; i++ )
				{
					// Example: if Pk gives 3 for itemamount and 2 for itemmemo, iCount ends as 3.
					if( lines.Pk( keys[i] ) > iCount )
					{
						iCount = lines.Pk( keys[i] );
					}
				}
				
				// remove all the lines;
				request.ClearItems();
			}

			// line values
			string strUpdatedLineIds = "";
			// Each pass reads every line input for index i with Ym, then decides where it goes;
			// iNewPosition is the index in the request's list that the setters below write to.
			for( int i = 0; i < iCount; i++ )
			{
				string strItemAccount = context.Ym("itemaccount", i );
				string strItemAccountId = context.Ym("itemaccountid", i );
				string strItemAmount = context.Ym("itemamount", i );
				string strItemCheckNumber = context.Ym("itemchecknumber", i );
				string strItemClass = context.Ym("itemclass", i );
				string strItemClassId = context.Ym("itemclassid", i );
				string strItemEntityName = context.Ym("itementityname", i );
				string strItemEntityId = context.Ym("itementityid", i );
				string strItemMemo = context.Ym("itemmemo", i );
				string strItemPaymentId = context.Ym("itempaymentid", i );
				string strItemPaymentLine = context.Ym("itempaymentlineid", i );
				string strItemPaymentMethod = context.Ym("itempaymentmethod", i );
				string strItemPaymentMethodId = context.Ym("itempaymentmethodid", i );

				string strUpdatedLineId = context.Ym("itemlineid", i);
				string behavior = context.Ym("item_behavior", i);

				// Defaults to i, which fits mode 0 because each pass appends exactly one line
				// after ClearItems.
				int iNewPosition = i;
				if( this.GetQbXmlMode() ==1 )
				{
					// Mode 1 requires a behavior for every processed index; a missing one aborts
					// the whole command with a QbxmlException.
					if( StringUtil.wG( behavior ) )
					{
						throw new QbxmlException("The item_behavior must be specified for Update items.");
					}

					// Behavior is compared after ToUpper, so case does not matter; ADD appends a
					// blank line, records -1 as its id and targets the new last index, e.g. with 4
					// existing lines the new one lands at position 4.
					if( behavior.ToUpper().Equals( "ADD") )
					{
						// add a new line;
						strUpdatedLineId = "-1";
						iNewPosition = request.GetItemCount();
						request.AddItem( );
					}
					else
					{
						// Any behavior other than ADD, meaning UPDATE, DELETE or any other word,
						// needs an itemlineid to locate an existing line.
						if( !StringUtil.wG( strUpdatedLineId ) )
						{
							// The id is appended with a trailing comma to the list used later to
							// tell which original lines were sent; e.g. ids 12 and 15 give
							// "12,15,".
							strUpdatedLineIds = strUpdatedLineIds + strUpdatedLineId + ",";

							int iOldIndex = 0;
							// Linear search of the current lines by GetItemColor; lines removed by
							// earlier DELETEs are no longer in this list, so indexes are those
							// after prior edits.
							for( ; iOldIndex < request.GetItemCount(); iOldIndex++ )
							{
								if( strUpdatedLineId.Equals( request.GetItemColor( iOldIndex ) ) )
								{
									iNewPosition = iOldIndex;
									break;
								}
							}
						
							// Ending the loop without a break means no current line carries that
							// id.
							if( iOldIndex == request.GetItemCount() )
							{
								// specified line cannot be found;
								throw new QbxmlException("The line item of lineid " + strUpdatedLineId + " can not be found.");
							}
						}
						else
						{
							throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
						}
					}

					// DELETE removes the located line and skips all value setters, so any other
					// inputs given for that index are ignored.
					if( behavior.ToUpper().Equals( "DELETE" ) )
					{
						request.RemoveItemAt( iNewPosition );
						// don't update values just delete
						continue;
					}
					else
					{
						// For every non-ADD, non-DELETE behavior the found id is written back at
						// its position; for ADD this writes -1 onto the new line.
						request.SetItemColor( iNewPosition, strUpdatedLineId );
					}
				}
				else if( GetQbXmlMode() == 0 )
				{
					// we are inserting new items in order;
					request.AddItem( );
				}

				// setting the values
				if( !StringUtil.wG( strItemAccount ) )
				{
					// The same setters run in both modes at iNewPosition, and each value is set
					// only when present, so an update changes just the fields supplied; the first
					// five are guarded by StringUtil.wG and the rest by HasRequestValue.
					request.SetItemTitle( iNewPosition, strItemAccount );
				}

				if( !StringUtil.wG( strItemAccountId ) )
				{
					request.SetItemName( iNewPosition, strItemAccountId );
				}

				if( !StringUtil.wG( strItemAmount ) )
				{
					request.SetItemNote( iNewPosition, strItemAmount );
				}

				if( !StringUtil.wG( strItemEntityName ) )
				{
					request.SetItemLabel( iNewPosition, strItemEntityName );
				}

				if( !StringUtil.wG( strItemEntityId ) )
				{
					request.SetItemDetail( iNewPosition, strItemEntityId );
				}

				if( this.HasRequestValue( strItemCheckNumber ) )
				{
					request.SetItemValue( iNewPosition, strItemCheckNumber );
				}

				if( this.HasRequestValue( strItemClass ) )
				{
					request.SetItemCode( iNewPosition, strItemClass );
				}

				if( this.HasRequestValue( strItemClassId ) )
				{
					request.SetItemCategory( iNewPosition, strItemClassId );
				}

				if( this.HasRequestValue( strItemMemo ) )
				{
					request.SetItemSize( iNewPosition, strItemMemo );
				}

				if( this.HasRequestValue( strItemPaymentId ) )
				{
					request.SetItemWeight( iNewPosition, strItemPaymentId );
				}

				if( this.HasRequestValue( strItemPaymentLine ) )
				{
					request.SetItemRank( iNewPosition, strItemPaymentLine );
				}

				if( this.HasRequestValue( strItemPaymentMethod ) )
				{
					request.SetItemGroup( iNewPosition, strItemPaymentMethod );
				}

				if( this.HasRequestValue( strItemPaymentMethodId ) )
				{
					request.SetItemScore( iNewPosition, strItemPaymentMethodId );
				}
			}

			// Delete the items which have lineids that had not sent in UPDATE
			if( GetQbXmlMode() == 1 && !StringUtil.wG( context.Yh("deleteabsentlines") ) )
			{
				// Reached only in mode 1 with deleteabsentlines supplied; the value is lowercased
				// before the depositlineitems check, so its case does not matter.
				string strDelAbsentLines = context.Yh("deleteabsentlines").ToLower();
				if( strDelAbsentLines.Contains("depositlineitems") )
				{
					for( int i = 0; i < strLineIds.Length; i++ )
					{
						string sLineId = strLineIds[i];
						// An original id counts as sent if it occurs anywhere in the comma-joined
						// list of ids given for non-ADD behaviors.
						if( strUpdatedLineIds.IndexOf( sLineId ) == -1 )
						{
							// The line is looked up again by id in the current list, since
							// positions shifted during the main loop, and the first match is
							// removed.
							for( int j = 0; j < request.GetItemCount( ); j++ )
							{
								if( sLineId.Equals( request.GetItemColor( j ) ) )
								{
									request.RemoveItemAt( j );
									break;
								}
							}
						}
					}
				}
			}

			// you may not delete the last line item from a transaction in QB,
			// delete the whole transaction using its id instead;
			if( GetQbXmlMode() == 1 && request.GetItemCount( ) == 0 )
			{
				// Checked after both the main loop and the absent-line pass, so an update that
				// leaves no lines by any route fails here.
				throw new QbxmlException( "You may not delete the last Line Item in a Transaction. " +
							  "If you need to delete the transaction, perform a delete using the Transaction Id." );
			}
		}

		//---------------------------------------------------------------------------
		// Method: WriteResponse
		//---------------------------------------------------------------------------
		protected internal void WriteResponse(	IDocumentModel			context,
									RecordListProxy			request )
		{
			// A new FieldSet is passed as the selection; WriteDepositFields writes every block
			// whenever selectedRows.B() returns 0.
			this.WriteResponseRows( context, request, new FieldSet<string>() );
		}
		
		//---------------------------------------------------------------------------
		// Method: WriteResponseRows
		//---------------------------------------------------------------------------
		protected internal void WriteResponseRows(	IDocumentModel			context,
									RecordListProxy			request,
									FieldSet<string>	selectedRows )
		{
			// Passes an empty rowNext, which WriteResponseBody stores under rows@next before each
			// Ps call.
			this.WriteResponseBody( context, request, "", selectedRows );
		}

		//---------------------------------------------------------------------------
		// Method: WriteResponseBody
		//---------------------------------------------------------------------------
		protected internal void	WriteResponseBody( IDocumentModel				context,
								   RecordListProxy				request,
								   string			rowNext,
								   FieldSet<string>		selectedRows )
		{
			// write the response to the log file;
			LogResponse( context, request );

			// With outputitem exactly lineitem (case-sensitive Equals), each line becomes its own
			// row carrying the deposit fields; any other or missing value gives one transaction
			// row.
			string strOutputItem = context.Yh("outputitem");
			if( !StringUtil.wG( strOutputItem ) && strOutputItem.Equals( "lineitem" ) )
			{
                this.WriteLineItems( context, request, true, rowNext, selectedRows );
			}
			else
			{
				// write the transactions first, so it will have lineidpointer for the lineitems;
				this.WriteDepositFields( context, request, selectedRows );
                // WriteLineItems runs with bOutputLineItem false here, so it writes line values
                // without calling Ps; the single Ps below closes the transaction row.
                this.WriteLineItems( context, request, false, rowNext, selectedRows );

				// move to those rows that need to be output;
				context.Yw( "rows@next", rowNext );
				context.Ps( );
			}
		}

		//---------------------------------------------------------------------------
		// Method: WriteDepositFields
		//---------------------------------------------------------------------------
		private void WriteDepositFields( IDocumentModel				context,
						RecordListProxy				request,
						FieldSet<string>		selectedRows )
		{
			// Each block is written when B() returns 0 or when selectedRows contains its element
			// name; e.g. a selection of only TxnID and Memo writes id and memo and skips every
			// other block.
			int iSelectedRows = selectedRows.B( );

			// deposit row;
			if( iSelectedRows == 0 || selectedRows.Contains( "CashBackInfoRet" ) )
			{
				context.Yw( "cashbackaccount", request.GetSubtitle() );
				context.Yw( "cashbackaccountid", request.GetTitle() );
				context.Yw( "cashbackamount", request.GetDescription() );
				context.Yw( "cashbackid", request.GetNote() );
				context.Yw( "cashbackmemo", request.GetAuthor() );
			}

			if( iSelectedRows == 0 || selectedRows.Contains( "DepositToAccountRef" ) )
			{
				context.Yw( "deposittoaccountid", request.GetOwner() );
				context.Yw( "deposittoaccount", request.GetVersion() );
			}

			// currency
			if( iSelectedRows == 0 || selectedRows.Contains( "CurrencyRef" ) )
			{
				context.Yw( "currencyid", request.Query( "CurrencyId" ) );
				context.Yw( "currencyname", request.Query( "CurrencyName" ) );
			}

			if (iSelectedRows == 0 || selectedRows.Contains("TxnID"))
			{
				// The id comes from GetUrl, the same value ApplyCustomFields passes to Assign.
				context.Yw("id", request.GetUrl());
			}

			if (iSelectedRows == 0 || selectedRows.Contains("Memo"))
			{
				context.Yw("memo", request.GetChecksum());
			}

			if (iSelectedRows == 0 || selectedRows.Contains("DepositTotal"))
			{
				context.Yw("totaldeposit", request.GetTag());
			}

			if (iSelectedRows == 0 || selectedRows.Contains("TxnNumber"))
			{
				context.Yw("txnnumber", request.Query( "TransactionNumber" ));
			}

			if (iSelectedRows == 0 || selectedRows.Contains("ExchangeRate"))
			{
				// A null ExchangeRate is written as an empty string, so the key is set whenever
				// the block is selected.
				context.Yw("exchangerate", request.Query( "ExchangeRate" ) ?? "");
			}

			if( iSelectedRows == 0 || selectedRows.Contains( "DepositLineRet") )
			{
				// The count is turned into text by concatenating an empty string, e.g. 3 becomes
				// "3".
				context.Yw( "itemcount", request.GetItemCount() + "" );
			}

			// when the date is null or not requested, don't change the default return
			if ((iSelectedRows == 0 || selectedRows.Contains("TxnDate")) && !StringUtil.wG( request.GetKind()))
			{
				context.Yw("date", request.GetKind());
			}

			// Time stamps follow the same rule as the date: skipped when the request returns
			// nothing for them.
			if ((iSelectedRows == 0 || selectedRows.Contains("TimeCreated")) && !StringUtil.wG(request.Query("TimeCreated")))
			{
				context.Yw("timecreated", request.Query("TimeCreated"));
			}

			if ((iSelectedRows == 0 || selectedRows.Contains("TimeModified")) && !StringUtil.wG(request.Query("TimeModified")))
			{
				context.Yw("timemodified", request.Query("TimeModified"));
			}
		  
			// get the Data Extensions;
			this.AddCustomFieldsFromXml( context, request.GetPath() );
		}

		//---------------------------------------------------------------------------
		// Method: WriteLineItems
		//---------------------------------------------------------------------------
		private void WriteLineItems(			IDocumentModel			context,
								RecordListProxy			request,
								bool		bOutputLineItem,
								string      rowsNext,
								FieldSet<string>	selectedRows )
		{
			// Writes every line's values under the #-suffixed keys of LineItemOutputFields in the
			// request's current order; itemtxntype comes from an indexed Query name, e.g.
			// TxnType[0] for the first line.
			for( int i = 0; i < request.GetItemCount(); i++ )
			{
				context.Yw( "itemaccount#", request.GetItemTitle( i ) );
				context.Yw( "itemaccountid#", request.GetItemName( i ) );
				context.Yw( "itemlineid#", request.GetItemColor( i ) );
				context.Yw( "itemamount#", request.GetItemNote( i ) );
				context.Yw( "itemchecknumber#", request.GetItemValue( i ) );
				context.Yw( "itemclass#", request.GetItemCode( i ) );
				context.Yw( "itemclassid#", request.GetItemCategory( i ) );
				context.Yw( "itementityname#", request.GetItemLabel( i ) );
				context.Yw( "itementityid#", request.GetItemDetail( i ) );
				context.Yw( "itemmemo#", request.GetItemSize( i ) );
				context.Yw( "itempaymentid#", request.GetItemWeight( i ) );
				context.Yw( "itempaymentlineid#", request.GetItemRank( i ) );
				context.Yw( "itempaymentmethod#", request.GetItemGroup( i ) );
				context.Yw( "itempaymentmethodid#", request.GetItemScore( i ) );
				context.Yw( "itemrefid#", request.GetItemStamp( i ) );
				context.Yw( "itemtxntype#", request.Query( "TxnType[" + i + "]" ) );

				// In line item mode each line is a full row: the deposit fields are written again
				// per line so each row carries them, then rows@next is set and Ps ends the row.
				if( bOutputLineItem )
				{
					// as we may also in the transaction ret, we need these values to set the 
					// line items;
					this.WriteDepositFields( context, request, selectedRows );

					context.Yw( "rows@next", rowsNext );
					context.Ps( );
				}
			}
		}

		//---------------------------------------------------------------------------
		// Method: ApplyCustomFields
		//---------------------------------------------------------------------------
		protected internal void ApplyCustomFields( IDocumentModel				context,
								   RecordListProxy				request	)
		{
			// Custom fields are processed only for the indexes counted by Yd for customfield_name;
			// a count of 0 skips both Assign calls and every Merge.
			int iCount = context.Yd( "customfield_name" );
			bool bUpdateCustomFields = false;
			// This Query setting is made first, before either Assign call.
			request.Query("IncludeRetElements=TxnID,EditSequence,DataExtRet");

			// With at least one custom field index, Assign runs once before the merges and, if any
			// name was non-empty, once more after them.
			if( iCount > 0 )
			{
				request.Assign( request.GetUrl() );
			}

			for( int i = 0; i < iCount; i++ )
			{
				// Blank names are skipped; e.g. names A and blank with values 1 and 2 give one
				// Merge(A, 1) and set the flag.
				string strName = context.Ym( "customfield_name", i );
				if( !StringUtil.wG( strName ) )
				{
					string strValue = context.Ym( "customfield_value", i );
					// A null value is merged as an empty string rather than skipped, so a named
					// field without a value is still sent.
					strValue = strValue == null ? "" : strValue;

					request.Merge( strName, strValue );
					bUpdateCustomFields = true;
				}
			}

			if( bUpdateCustomFields )
			{
				request.Assign( request.GetUrl() );
			}
		}
		
		//---------------------------------------------------------------------------
		// Method: LogRequest
		//---------------------------------------------------------------------------
		protected internal void LogRequest( IDocumentModel		context,
								   RecordListProxy		request )
		{
			// An entry is logged only when logfile is given; GetQbXmlMode picks the heading, with
			// mode 1 labelled Update and mode 0 Add, each followed by GetSource.
			string strLogFile = context.Yh("logfile");

			// write the request to the logfile specified in the input if exists;
			if( !StringUtil.wG( strLogFile ) )
			{
				string strLogContent = "";

				if( this.GetQbXmlMode() == 1 )
				{
					// Update request;
					strLogContent = strLogContent + "Update request:\r\n" + request.GetSource() + "\r\n";
				}
				else if( this.GetQbXmlMode() == 0 )
				{
					// Add request;
					strLogContent = strLogContent + "Add request:\r\n" + request.GetSource() + "\r\n";
				}
				else
				{
					// For any other mode only StringUtil.mL of this processor and a fixed phrase
					// are logged, without the request body.
					strLogContent = strLogContent + StringUtil.mL( this ) + " request sent\r\n";
				}
				// The entry is prefixed with CRLF and written through Logger.I for that file with
				// the value 3.
				Logger.I( strLogFile ).e( 3, "\r\n" + strLogContent );
			}
		}

		//---------------------------------------------------------------------------
		// Method: LogResponse
		//---------------------------------------------------------------------------
		protected internal void LogResponse( IDocumentModel		context,
								   RecordListProxy		request )
		{
			// Logs GetPath as the response text under the same logfile rule as LogRequest;
			// WriteDepositFields reads custom fields from that same GetPath value.
			string strLogFile = context.Yh("logfile");

			// write the response to the logfile specified in the input if exists;
			if( !StringUtil.wG( strLogFile ) )
			{
				Logger.I( strLogFile ).e( 3, "\r\nResponse:\r\n" + request.GetPath() );
			}
		}
	}

}
