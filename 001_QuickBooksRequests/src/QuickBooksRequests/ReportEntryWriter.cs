/*
 * Turns raw XML entries returned from QuickBooks into document-model outputs and offers helpers
 * used when building queries. WriteEntryWithNext logs the response, stores the raw XML, parses it
 * into a DOM, flattens its fields through the base class's recursive collector, records a
 * next-page marker and pushes an item; WriteEntry is the same call with an empty marker.
 * ApplyNameFilter turns the name and namematch inputs into one of five QueryRequest calls.
 * FormatIsoDate maps a fixed set of object names to integer codes, and LogResponse is the private
 * logging step used by WriteEntryWithNext.
 */
namespace QuickBooksRequests
{
	using System;

	internal class ReportEntryWriter : QbRequestWriter
	{
		public void WriteEntry(IDocumentModel b, string d)
		{
			// An empty string is passed as the next marker, so rows@next is still written, just
			// empty.
			this.WriteEntryWithNext(b, d, "");
		}

		public void WriteEntryWithNext(IDocumentModel b, string d, string f)
		{
			// Logging comes first, so the raw response reaches the log even when parsing below
			// throws.
			this.LogResponse(b, d);
			// The unparsed entry is kept under xmlentry alongside the flattened fields written by
			// the recursive walk.
			b.SetOutput("xmlentry", d);
			XmlElementNode node = new XmlElementNode();
			// DOM building is enabled before Parse, and the XPath is set to the root after it, so
			// the recursive walk starts from the document element.
			node.SetBuildDom(true);
			node.Parse(d);
			node.SetXPath("/");
			// The path prefix is "/" plus the root element name, so for an entry whose root is
			// <ReportRet> every collected field is keyed under "/ReportRet".
			base.CollectXmlFieldsRecursive(b, node, "/" + node.GetElementName());
			// Written for every entry, including the empty value that WriteEntry passes.
			b.SetOutput("rows@next", f);
			// PushItem is the final step, after every output for this entry has been set.
			b.PushItem();
		}

		public void ApplyNameFilter(IDocumentModel b, QueryRequest d)
		{
			string text = b.GetInput("name");
			string text2 = b.GetInput("namematch");
			// With an empty name nothing is added to the request, whatever namematch holds.
			bool flag = StringUtil.IsNullOrEmpty(text);
			if (!flag)
			{
				// Each test also passes when namematch is empty, so an empty value falls through
				// all four checks; the mapping is ENDSWITH to AddEntryTag, RANGEEND to
				// AddEntryTitle, STARTSWITH to AddEntryIcon and RANGESTART to AddEntryValue, all
				// compared case-sensitively.
				bool flag2 = StringUtil.IsNullOrEmpty(text2) || !text2.Equals("ENDSWITH");
				if (flag2)
				{
					bool flag3 = StringUtil.IsNullOrEmpty(text2) || !text2.Equals("RANGEEND");
					if (flag3)
					{
						bool flag4 = StringUtil.IsNullOrEmpty(text2) || !text2.Equals("STARTSWITH");
						if (flag4)
						{
							bool flag5 = StringUtil.IsNullOrEmpty(text2) || !text2.Equals("RANGESTART");
							if (flag5)
							{
								// Reached when namematch is empty or is any value other than the
								// four tested ones, such as CONTAINS or a lower-case "endswith".
								d.AddEntryCaption(text);
							}
							else
							{
								d.AddEntryValue(text);
							}
						}
						else
						{
							d.AddEntryIcon(text);
						}
					}
					else
					{
						d.AddEntryTitle(text);
					}
				}
				else
				{
					d.AddEntryTag(text);
				}
			}
		}

		/// <summary>
		/// Returns a fixed integer code for an exact, case-sensitive name: 1 to 8 for Vendor
		/// through PurchaseOrder, 10 to 43 for CCCredit through VehicleMileage, 100 for
		/// OtherTransaction, 101 for OtherList and -1 for anything else. For example "Customer"
		/// gives 12 while "customer" gives -1. A null argument throws at the first Equals call,
		/// since it is invoked on the argument itself.
		/// </summary>
		public int FormatIsoDate(string b)
		{
			string a = b;
			int result;
			bool flag = a.Equals("Vendor");
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = a.Equals("Employee");
				if (flag2)
				{
					result = 2;
				}
				else
				{
					bool flag3 = a.Equals("Bill");
					if (flag3)
					{
						result = 3;
					}
					else
					{
						bool flag4 = a.Equals("Invoice");
						if (flag4)
						{
							result = 4;
						}
						else
						{
							bool flag5 = a.Equals("CreditMemo");
							if (flag5)
							{
								result = 5;
							}
							else
							{
								bool flag6 = a.Equals("VendorCredit");
								if (flag6)
								{
									result = 6;
								}
								else
								{
									bool flag7 = a.Equals("SalesReceipt");
									if (flag7)
									{
										result = 7;
									}
									else
									{
										bool flag8 = a.Equals("PurchaseOrder");
										if (flag8)
										{
											result = 8;
										}
										else
										{
											// No name maps to 9: after PurchaseOrder at 8 the
											// codes resume at 10 with CCCredit.
											bool flag9 = a.Equals("CCCredit");
											if (flag9)
											{
												result = 10;
											}
											else
											{
												bool flag10 = a.Equals("CCCharge");
												if (flag10)
												{
													result = 11;
												}
												else
												{
													bool flag11 = a.Equals("Customer");
													if (flag11)
													{
														result = 12;
													}
													else
													{
														bool flag12 = a.Equals("Estimate");
														if (flag12)
														{
															result = 13;
														}
														else
														{
															bool flag13 = a.Equals("SalesOrder");
															if (flag13)
															{
																result = 14;
															}
															else
															{
																bool flag14 = a.Equals("TimeTracking");
																if (flag14)
																{
																	result = 15;
																}
																else
																{
																	bool flag15 = a.Equals("ReceivePayment");
																	if (flag15)
																	{
																		result = 16;
																	}
																	else
																	{
																		bool flag16 = a.Equals("JournalEntry");
																		if (flag16)
																		{
																			result = 17;
																		}
																		else
																		{
																			bool flag17 = a.Equals("Item");
																			if (flag17)
																			{
																				result = 18;
																			}
																			else
																			{
																				bool flag18 = a.Equals("Account");
																				if (flag18)
																				{
																					result = 19;
																				}
																				else
																				{
																					bool flag19 = a.Equals("Deposit");
																					if (flag19)
																					{
																						result = 20;
																					}
																					else
																					{
																						bool flag20 = a.Equals("InventoryAdjustment");
																						if (flag20)
																						{
																							result = 21;
																						}
																						else
																						{
																							bool flag21 = a.Equals("PriceLevel");
																							if (flag21)
																							{
																								result = 22;
																							}
																							else
																							{
																								bool flag22 = a.Equals("Class");
																								if (flag22)
																								{
																									result = 23;
																								}
																								else
																								{
																									bool flag23 = a.Equals("CustomerType");
																									if (flag23)
																									{
																										result = 24;
																									}
																									else
																									{
																										bool flag24 = a.Equals("JobType");
																										if (flag24)
																										{
																											result = 25;
																										}
																										else
																										{
																											bool flag25 = a.Equals("PaymentMethod");
																											if (flag25)
																											{
																												result = 26;
																											}
																											else
																											{
																												bool flag26 = a.Equals("PayrollItemWage");
																												if (flag26)
																												{
																													result = 27;
																												}
																												else
																												{
																													bool flag27 = a.Equals("SalesTaxCode");
																													if (flag27)
																													{
																														result = 28;
																													}
																													else
																													{
																														bool flag28 = a.Equals("ShipMethod");
																														if (flag28)
																														{
																															result = 29;
																														}
																														else
																														{
																															bool flag29 = a.Equals("SalesRep");
																															if (flag29)
																															{
																																result = 30;
																															}
																															else
																															{
																																bool flag30 = a.Equals("VendorType");
																																if (flag30)
																																{
																																	result = 31;
																																}
																																else
																																{
																																	bool flag31 = a.Equals("BillToPay");
																																	if (flag31)
																																	{
																																		result = 32;
																																	}
																																	else
																																	{
																																		bool flag32 = a.Equals("ItemAssembliesCanBuild");
																																		if (flag32)
																																		{
																																			result = 33;
																																		}
																																		else
																																		{
																																			bool flag33 = a.Equals("ListDeleted");
																																			if (flag33)
																																			{
																																				result = 34;
																																			}
																																			else
																																			{
																																				bool flag34 = a.Equals("Preferences");
																																				if (flag34)
																																				{
																																					result = 35;
																																				}
																																				else
																																				{
																																					bool flag35 = a.Equals("ReceivePaymentToDeposit");
																																					if (flag35)
																																					{
																																						result = 36;
																																					}
																																					else
																																					{
																																						bool flag36 = a.Equals("SalesTaxPaymentCheck");
																																						if (flag36)
																																						{
																																							result = 37;
																																						}
																																						else
																																						{
																																							bool flag37 = a.Equals("TxnDeleted");
																																							if (flag37)
																																							{
																																								result = 38;
																																							}
																																							else
																																							{
																																								bool flag38 = a.Equals("ItemReceipt");
																																								if (flag38)
																																								{
																																									result = 39;
																																								}
																																								else
																																								{
																																									bool flag39 = a.Equals("BillPaymentCheck");
																																									if (flag39)
																																									{
																																										result = 40;
																																									}
																																									else
																																									{
																																										bool flag40 = a.Equals("BillPaymentCharge");
																																										if (flag40)
																																										{
																																											result = 41;
																																										}
																																										else
																																										{
																																											bool flag41 = a.Equals("StatementCharge");
																																											if (flag41)
																																											{
																																												result = 42;
																																											}
																																											else
																																											{
																																												bool flag42 = a.Equals("VehicleMileage");
																																												if (flag42)
																																												{
																																													result = 43;
																																												}
																																												else
																																												{
																																													bool flag43 = a.Equals("OtherTransaction");
																																													if (flag43)
																																													{
																																														// The last two names break from the consecutive run
																																														// and take 100 and 101.
																																														result = 100;
																																													}
																																													else
																																													{
																																														bool flag44 = a.Equals("OtherList");
																																														if (flag44)
																																														{
																																															result = 101;
																																														}
																																														else
																																														{
																																															// Any unmatched name, including an empty string,
																																															// yields -1, so callers need to treat -1 as no
																																															// match.
																																															result = -1;
																																														}
																																													}
																																												}
																																											}
																																										}
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		private void LogResponse(IDocumentModel b, string d)
		{
			string text = b.GetInput("logfile");
			bool flag = StringUtil.IsNullOrEmpty(text);
			if (!flag)
			{
				// Written at level 3 under a CRLF-framed "Response:" header; when the logfile
				// input is empty nothing is logged and no logger is looked up.
				Logger.GetLogger(text).Write(3, "\r\nResponse:\r\n" + d);
			}
		}
	}
}
