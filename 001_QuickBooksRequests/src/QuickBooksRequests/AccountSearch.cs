/*
 * Runs an account search against QuickBooks and writes each matched account to the document model,
 * taking one of two paths chosen by the namematchtype input. Any value other than EXACT builds a
 * QueryRequest with date, account type, return-element and result-limit filters, executes it, and
 * writes one set of account fields per returned entry until the limit is reached. EXACT fetches a
 * single account by full name into an AccountData object and treats a not-found error as an empty
 * result. GetSessionId returns the descriptor of the inputs and response schema for this search.
 */
namespace QuickBooksRequests
{
	using System;

	internal class AccountSearch : AccountRequestBase, ISessionContext
	{
		public void Attach(IDocumentModel b)
		{
			QueryRequest queryRequest = new QueryRequest();
			// The includeretelements list is split into fieldSet here, but only the EXACT path
			// uses fieldSet; the query path passes the raw text on as a request option instead.
			string text = b.GetInput("includeretelements");
			FieldSet<string> fieldSet = new FieldSet<string>();
			QbRequestWriter.SplitIntoList(text, fieldSet);
			string text2 = b.GetInput("namematchtype");
			AccountData account = new AccountData();
			// The comparison is case-sensitive, so a lower-case "exact" takes the query path, as
			// do STARTSWITH, ENDSWITH and CONTAINS.
			bool flag = !text2.Equals("EXACT");
			if (flag)
			{
				queryRequest.SetRequestType(19);
				// The startdate and enddate inputs are formatted first as fallbacks; when
				// startmodifieddate or endmodifieddate is non-empty it replaces them below, so the
				// modified-date inputs win when both are given.
				string value = this.FormatRequestDate(b, b.GetInput("startdate"));
				string value2 = this.FormatRequestDate(b, b.GetInput("enddate"));
				bool flag2 = !StringUtil.IsNullOrEmpty(b.GetInput("startmodifieddate"));
				if (flag2)
				{
					value = this.FormatRequestDate(b, b.GetInput("startmodifieddate"));
				}
				bool flag3 = !StringUtil.IsNullOrEmpty(b.GetInput("endmodifieddate"));
				if (flag3)
				{
					value2 = this.FormatRequestDate(b, b.GetInput("endmodifieddate"));
				}
				string text3 = b.GetInput("type");
				bool flag4 = !StringUtil.IsNullOrEmpty(text3);
				if (flag4)
				{
					// Upper-casing lets any casing match; the chain sets account type codes 1
					// (ACCOUNTSPAYABLE) through 16 (NONPOSTING) in the order the names are tested,
					// and a non-empty value that matches none of them sets no account type at all.
					text3 = text3.ToUpper();
					bool flag5 = !text3.Equals("ACCOUNTSPAYABLE");
					if (flag5)
					{
						bool flag6 = !text3.Equals("ACCOUNTSRECEIVABLE");
						if (flag6)
						{
							bool flag7 = !text3.Equals("BANK");
							if (flag7)
							{
								bool flag8 = !text3.Equals("COSTOFGOODSSOLD");
								if (flag8)
								{
									bool flag9 = !text3.Equals("CREDITCARD");
									if (flag9)
									{
										bool flag10 = !text3.Equals("EQUITY");
										if (flag10)
										{
											bool flag11 = !text3.Equals("EXPENSE");
											if (flag11)
											{
												bool flag12 = !text3.Equals("FIXEDASSET");
												if (flag12)
												{
													bool flag13 = !text3.Equals("INCOME");
													if (flag13)
													{
														bool flag14 = !text3.Equals("LONGTERMLIABILITY");
														if (flag14)
														{
															bool flag15 = !text3.Equals("OTHERASSET");
															if (flag15)
															{
																bool flag16 = !text3.Equals("OTHERCURRENTASSET");
																if (flag16)
																{
																	bool flag17 = !text3.Equals("OTHERCURRENTLIABILITY");
																	if (flag17)
																	{
																		bool flag18 = !text3.Equals("OTHEREXPENSE");
																		if (flag18)
																		{
																			bool flag19 = !text3.Equals("OTHERINCOME");
																			if (flag19)
																			{
																				bool flag20 = !text3.Equals("NONPOSTING");
																				if (!flag20)
																				{
																					queryRequest.SetAccountType(16);
																				}
																			}
																			else
																			{
																				queryRequest.SetAccountType(15);
																			}
																		}
																		else
																		{
																			queryRequest.SetAccountType(14);
																		}
																	}
																	else
																	{
																		queryRequest.SetAccountType(13);
																	}
																}
																else
																{
																	queryRequest.SetAccountType(12);
																}
															}
															else
															{
																queryRequest.SetAccountType(11);
															}
														}
														else
														{
															queryRequest.SetAccountType(10);
														}
													}
													else
													{
														queryRequest.SetAccountType(9);
													}
												}
												else
												{
													queryRequest.SetAccountType(8);
												}
											}
											else
											{
												queryRequest.SetAccountType(7);
											}
										}
										else
										{
											queryRequest.SetAccountType(6);
										}
									}
									else
									{
										queryRequest.SetAccountType(5);
									}
								}
								else
								{
									queryRequest.SetAccountType(4);
								}
							}
							else
							{
								queryRequest.SetAccountType(3);
							}
						}
						else
						{
							queryRequest.SetAccountType(2);
						}
					}
					else
					{
						queryRequest.SetAccountType(1);
					}
				}
				bool flag21 = !StringUtil.IsNullOrEmpty(text);
				if (flag21)
				{
					// The text goes into the option exactly as entered, comma-separated list
					// included.
					queryRequest.AddOption("IncludeRetElements=" + text);
				}
				string value3 = b.GetInput("maxresults");
				// maxresults reaches the filters as text and is also parsed below to cap how many
				// entries this loop writes.
				this.ConfigureQueryFilters(b, queryRequest, value, value2, value3);
				this.OpenQueryConnection(b, queryRequest);
				int num = 0;
				int num2 = 0;
				bool flag22 = !StringUtil.IsNullOrEmpty(value3);
				if (flag22)
				{
					// num stays 0 when maxresults is empty; zero or a negative number means no cap
					// in the loop below.
					num = (int)BoolParser.ParseNumber(value3);
				}
				base.LogSearchRequest(b, queryRequest);
				queryRequest.Execute();
				for (int i = 0; i < queryRequest.GetResultCount(); i++)
				{
					// With maxresults=3 and 10 results, entries i=0..2 are written and the loop
					// breaks at i=3; with num=0 every result is written.
					bool flag23 = num <= 0 || num2 < num;
					if (!flag23)
					{
						break;
					}
					// A fresh AccountData per entry keeps fields of an earlier entry from carrying
					// over, and the EnforceMaxLength=False config is applied before Parse reads
					// the entry text.
					account = new AccountData();
					account.SetConfig("EnforceMaxLength=False");
					account.Parse(queryRequest.GetEntryText(i));
					// SetItem(null) is called before this entry's fields are written, and num2
					// counts the entry toward the cap.
					b.SetItem(null);
					num2++;
					base.WriteAllAccountFields(b, account);
				}
				this.CloseQueryDefault(b, queryRequest);
			}
			else
			{
				string value4 = b.GetInput("name");
				bool flag24 = StringUtil.IsNullOrEmpty(value4);
				if (flag24)
				{
					// This check sits outside the try block, so this message reaches the caller as
					// is rather than being wrapped by the catch below.
					throw new QbxmlException("Please enter the account's fullname to search for in QuickBooks.");
				}
				try
				{
					// Session setup and logging come before FetchByName, which loads the account
					// into the same object that WriteAccountFields then writes out, restricted to
					// fieldSet.
					this.ConfigureEditSession(b, account);
					this.LogRequest(b, account);
					account.FetchByName(value4);
					this.WriteAccountFields(b, account, fieldSet);
				}
				catch (Exception ex)
				{
					// A not-found error is swallowed, so an exact search for a missing name ends
					// with no output and no error; any other exception is rethrown wrapped in a
					// QbxmlException.
					bool flag25 = !this.IsNotFoundError(ex);
					if (flag25)
					{
						throw new QbxmlException(ex);
					}
				}
			}
		}

		public string GetSessionId()
		{
			// Builds the info block from fixed lines plus the shared namespace declaration,
			// connection input specs and account response schema; Attach reads most of the listed
			// inputs itself, but activestatus and isactive are not read in Attach directly.
			TextBuilder builder = new TextBuilder();
			builder.AppendLine("<mirorel:info                        desc='Searches Accounts in QuickBooks by name.'>");
			builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
			builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
			builder.AppendLine("<input name='name'               desc='Full or partial customer name.' />");
			builder.AppendLine("<input name='activestatus'       desc='Whether or not the account is active in the company file.' values='ALL, ACTIVE, INACTIVE, NA' default='ACTIVE' />");
			builder.AppendLine("<input name='isactive'      \t\t  desc='Alternative method of specifying the active status. Insert true, t, 1, false, f, or 0.'/>");
			builder.AppendLine("<input name='type'               desc='The type of Account.'  values='ACCOUNTSPAYABLE,ACCOUNTSRECEIVABLE,BANK,COSTOFGOODSSOLD,CREDITCARD,EQUITY,EXPENSE,FIXEDASSET,INCOME,LONGTERMLIABILITY,OTHERASSET,OTHERCURRENTASSET,OTHERCURRENTLIABILITY,OTHEREXPENSE,OTHERINCOME,NONPOSTING'/>");
			builder.AppendLine("<input name='startdate'          desc='An alias for startmodifieddate. This input is deprecated and will be removed in the next version.'/>");
			builder.AppendLine("<input name='enddate'            desc='An alias for endmodifieddate. This input is deprecated and will be removed in the next version.'/>");
			builder.AppendLine("<input name='startmodifieddate'  desc='Earliest modified datetime to search for.'/>");
			builder.AppendLine("<input name='endmodifieddate'    desc='Latest modified datetime to search for.'/>");
			builder.AppendLine("<input name='namematchtype'      desc='Type of match to perform on name.' values='EXACT, STARTSWITH, ENDSWITH, CONTAINS' default='CONTAINS' />");
			builder.AppendLine("<input name='includeretelements' desc='Elements to include in the response.' />");
			builder.AppendLine("<input name='maxresults'         desc='Maximum number of results to be returned from this search.'/>");
			builder.AppendLine(AccountRequestBase.ResponseSchema);
			builder.AppendLine("</mirorel:info>");
			string result = builder.ToString();
			return result;
		}
	}
}
