/*
 * Connects the document model to the query engine. It resolves a MetadataCacheConnection either
 * from a command's 'language.service' context or from a connection string, and collects query
 * parameters from the document. It runs a parsed SQL statement through CacheQueryExecutor and
 * writes the resulting columns and rows back into an IDocumentModel. WriteTableSchema emits
 * per-column metadata under 'prov:' keys before the rows and a row count after them; WriteRows
 * emits only the rows. ExecuteQueryInternal can extend the select list with key columns recorded
 * in a LineItemList, and WriteTableSchema marks as hidden any column named in the list it is
 * given.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

namespace QuickBooksRequests {
	internal class ProviderHelpers		 {


		/// <summary>
		/// Copies every key of pid into src, so src is the destination despite its name. A key with
		/// ':' after its first character is passed with that index to TextHelper.t before storing;
		/// the value is still read with the original key.
		/// </summary>
		internal static void CopyProperties(IPropertyMap pid, IPropertyMap src) {
			string[] k = pid.PA();
			string key = "";
			int cidx = -1;

			foreach (string kk in k) {

				key = kk;
				cidx = kk.IndexOf(':');
				if (cidx > 0) key = TextHelper.t(kk, cidx);
				src.Po(key, pid.PX(kk));

			}
		}
		internal static MetadataCacheConnection GetConnectionFromCommand(IDocumentModel b) {
			object context = b.Yq("language.service");

			MetadataCacheConnection me = null;
			string hc = "";
			// Throws the 'Unable to open' error unless the context is a QueryService whose
			// '_connection' map gives a hash code the registry knows; with no map, the message
			// shows an empty name.
			if (context != null && context is QueryService) {
				QueryService ct = (QueryService)context;
				IPropertyMap kx = ct.Yg("_connection");
				if (kx != null) {
					hc = kx.PX("_hashcode");
					me = ConnectionRegistry.GetInstance().GetSettings(hc);
				}

			}
			

			if (me == null) {
				throw MessageFormatter.i("providercore", "Unable to open the connection [{0}].", hc);
			}

			return me;
		}
		internal static MetadataCacheConnection ParseConnectionString(string cs) {

			MetadataCacheConnection ps = new MetadataCacheConnection();

			try {

				System.Data.Common.DbConnectionStringBuilder csb = new System.Data.Common.DbConnectionStringBuilder();

				csb.ConnectionString = cs;

				foreach (string csk in csb.Keys) {

					// Spaces are removed from each key, so 'Initiate OAuth' is stored as
					// 'InitiateOAuth'.
					string k = csk.Replace(" ", "");
					ps.StoreProperty(k, (string)csb[csk]);

				}

				// Settings sections are applied only after all keys are stored; the two normalize
				// flags are then set to true only where wG holds for them.
				ps.ApplySettingsSections();

				if (StringUtil.wG(ps.GetProperty("Normalizeschema"))) {
					ps.StoreProperty("NormalizeSchema", "true");
				}

				if (StringUtil.wG(ps.GetProperty("NormalizeQuery"))) {
					ps.StoreProperty("NormalizeQuery", "true");
				}

			} catch (Exception ex) {
				// Any failure, including a malformed connection string, surfaces as
				// FileReadException carrying only the original message.
				throw new FileReadException("getconnection", ex.Message);
			}

			return ps;

		}

		public static ItemList<NamedValue> GetParameters(IDocumentModel b) {

			ItemList<NamedValue> pTB = new ItemList<NamedValue>();

			// Parameters come from two sources: first the indexed paramname/paramvalue/paramtype
			// entries, then every 'param:' entry. Each defaults to type string; an indexed
			// parameter takes its paramtype when pt >= pcx and wG is false for the entry at that
			// index.
			int pC = b.Pg().Pk("paramname");
			int pt = b.Pg().Pk("paramtype");
			int pcx = 0;

			while (pcx < pC) {

				string pn = b.Ym("paramname", pcx);
				string pv = b.Ym("paramvalue", pcx);

				NamedValue p = new NamedValue(pn, pv);
				p.TypeName = "string";

				if (pt >= pcx && !StringUtil.wG(b.Ym("paramtype", pcx))) {
					p.TypeName = b.Ym("paramtype", pcx);
				}

				pTB.Add(p);
				pcx++;

			}

			string[] pps = b.Pg().Pg("param:*");
			if (pps != null && pps.Length > 0) {

				for (pcx = 0; pcx < pps.Length; pcx++) {

					// The prefix is cut off, so 'param:customerid' becomes a parameter named
					// 'customerid'; these parameters never take a type from the document.
					string pn = pps[pcx].Substring("param:".Length); //Format is param:{paramname}
					string pv = b.Yh(pps[pcx]);

					NamedValue p = new NamedValue(pn, pv);
					p.TypeName = "string";
					pTB.Add(p);

				}

			}

			return pTB;

		}

		internal static void WriteTableSchema(DataReaderBase pBl, IDocumentModel ew, LineItemList blh) {

			int idx = 0;
			IPropertyMap st = ew.Pu();

			string ccn = "";

			System.Data.DataTable tbl = pBl.GetTable();

			List<string> col = new List<string>();
			foreach (System.Data.DataRow row in tbl.Rows) {

				// The schema table holds one row per column. For columns Id and Name,
				// prov:columnnames becomes 'Id,Name', and each column gets @type, @iskey, @hidden,
				// @ordinal and @basetable entries.
				string cn = StringUtil.wy((string)row["ColumnName"]);

				string dt = DataHelper.TypeToSchemaName((Type)row["DataType"]);

				object bt = row["BaseTableName"];

				int co = (int)row["ColumnOrdinal"];

				// A DBNull or non-bool IsKey counts as false; a DBNull BaseTableName is written as
				// an empty string.
				bool ik = row["IsKey"] as bool? ?? false;

				bool ih = blh != null && blh.Contains(cn);

				col.Add(cn);

				if (ccn.Length > 0) ccn += ",";
				ccn += cn;

				st.Po("prov:" + cn + "@type", dt);
				st.Po("prov:" + cn + "@iskey", ik.ToString());
				st.Po("prov:" + cn + "@hidden", ih.ToString());
				st.Po("prov:" + cn + "@ordinal", co.ToString());
				st.Po("prov:" + cn + "@basetable", bt == System.DBNull.Value ? "" : bt.ToString());

			}
			st.Po("prov:columnnames", ccn);

			// Values are read by position, so the reader's column order must match the schema
			// rows. Each row is followed by ew.Ps() and counted toward prov:count.
			while (pBl.HasRows()) {

				for (int i = 0; i < col.Count; i++) {

					object ob = pBl.GetValue(i);
					ew.Yw(col[i], ob == null ? null : StringUtil.wJ(ob));

				}

				idx++;

				ew.Ps();

			}

			st.Po("prov:count", "" + idx);

		}

		/// <summary>
		/// Same row loop as WriteTableSchema but with no metadata; column names come from GetRows,
		/// and values use ToString instead of StringUtil.wJ.
		/// </summary>
		internal static void WriteRows(DataReaderBase pBl, IDocumentModel ew) {

			List<string> col = new List<string>();
			foreach (IPropertyMap coli in pBl.GetRows()) {
				col.Add(coli.PX("ColumnName"));
			}

			while (pBl.HasRows()) {

				for (int i = 0; i < col.Count; i++) {

					object ob = pBl.GetValue(i);
					ew.Yw(col[i], ob == null ? null : ob.ToString());

				}

				ew.Ps();

			}

		}

		/// <summary>
		/// Passes null for the hidden-column list, so no key columns are added to the query.
		/// </summary>
		internal static DataReaderBase ExecuteQuery(MetadataCacheConnection pcn, string q, ItemList<NamedValue> pgs, int resultsFormat) {
			return ExecuteQueryInternal(pcn, q, pgs, resultsFormat, null);

		}


		internal static DataReaderBase ExecuteQueryInternal(MetadataCacheConnection co, string com, ItemList<NamedValue> rqm, int resultsFormat, LineItemList ih) {

			try {

				CacheQueryExecutor aQ = new CacheQueryExecutor();
				aQ.cacheManager = new CommandExecutor();
				aQ.context = co;

				aQ.cacheManager.SetConnection(co);
				aQ.ConvertDateParameters(rqm);

				aQ.bulkOperationCount = resultsFormat;
				aQ.executionFlags = 0;

				//Validate we can Parse Query.
				SqlStatement pq = null;


				// resultsFormat is always stored as bulkOperationCount; the value 4 is also passed
				// to SetCommandType.
				if (resultsFormat == 4) aQ.cacheManager.SetCommandType(4);


				pq = SqlStatement.E(com);

				// With a list, and when ValidateStarColumn is false for the statement's columns,
				// each key column of the target table missing from pq.A.adv is added to ih; names
				// are compared with TextHelper.W. Every entry of ih, including any present on
				// entry, is then appended to pq.A.adv.
				if (ih != null  && !SchemaInfo.ValidateStarColumn(pq.e()) ) {

					ItemList<IPropertyMap> ci = co.GetSchemaForTable(pq.A.adx);

					foreach (IPropertyMap cci in ci) {

						bool pk = BoolParser.I(cci.PX("IsKey"));
						string cn = cci.PX("ColumnName");
						
						if (pk) {

							bool tm = false;
							foreach (ColumnRef cm in pq.A.adv) {
								string cCm = cm.x;
								if (TextHelper.W(cCm, cn)) {
									tm = true;
									break;
								}
							}
							if (!tm) {
								ih.Add(cn);
							}
						}

					}

					for (int i = 0; i < ih.U(); i++) {
						string ccn = (string)ih.t(i);
						pq.A.adv.Add(new ColumnRef(ccn, ccn));
					}
				}

				return aQ.Execute(pq);

			} catch (Exception ex) {
				// Parse and execution failures all surface as FileReadException with
				// 'executequery' and only the original message.
				throw new FileReadException("executequery", ex.Message);
			}


		}


	}

}
