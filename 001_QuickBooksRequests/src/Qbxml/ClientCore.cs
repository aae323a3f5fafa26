/*
 * Holds one QuickBooks item of any type and converts it to and from qbXML. Reads use the element
 * "Item" while querying is set; Add and Mod requests use the element of itemType, and
 * BuildRequestBody picks which fields to write and under what element names by that type. A field
 * is written only when it has a value, and As renames a shared field, such as Description written
 * as SalesDesc or ItemDesc. On a response, OnDocumentParsed takes the type from the Ret element
 * and passes each name and value to ReadElement, which opens aggregates and maps renamed elements
 * back. BarCode settings are kept as three strings outside the field list.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// The Item qbXML component: one item of any type (ItemService, ItemInventory, ItemGroup, ...),
	/// read with ItemQuery and added, modified or deleted as its own type. The names are the ones
	/// its wrapper (ClientProxy) uses.
	/// </summary>
	internal sealed class ClientCore : ListQueryBase
	{
		/// <summary>
		/// The qbXML element of each item type (0 = not known yet).
		/// </summary>
		private static readonly string[] TypeNames = { "Item", "ItemService", "ItemInventory", "ItemNonInventory", "ItemPayment", "ItemDiscount", "ItemSalesTax", "ItemSubtotal", "ItemOtherCharge", "ItemInventoryAssembly", "ItemGroup", "ItemSalesTaxGroup", "ItemFixedAsset" };

		/// <summary>
		/// Index into TypeNames. It is set through B or from a response's Ret element, and index 0
		/// ("Item") has no case in BuildRequestBody.
		/// </summary>
		private int itemType;
		/// <summary>
		/// True only while a read runs in the base class, so that ElementName yields "Item" for
		/// ItemQuery instead of the type's own element.
		/// </summary>
		private bool querying;
		/// <summary>
		/// Set and read through GetContextValue under the names "BarCode.*". An empty barCodeValue
		/// keeps the whole BarCode aggregate out of requests.
		/// </summary>
		private string barCodeValue = "", barCodeAssignEvenIfUsed = "", barCodeAllowOverride = "";

		internal TextField Id, TimeCreated, TimeModified, EditSequence, Name, FullName, Description, PartNumber, SpecialItemType;
		internal TextField AcquiredAs, VendorOrPayeeName, AssetDescription, AssetLocation, AssetPONumber, AssetSerialNumber, AssetNotes, AssetNumber, BarCode;
		internal DateField InventoryDate, DateSold, AssetWarrantyExpires;
		internal BoolField IsActive, TaxIncluded, IsPrintItemsInGroup;
		internal IntegerField Sublevel;
		internal ListReferenceField Parent, UnitOfMeasure, SalesTaxCode, PurchaseTaxCode, Account, PaymentMethod, TaxVendor;
		internal DollarAmount Price, TotalValue, AverageCost, SalesExpense, CostBasis, Depreciation, BookValue;
		internal FloatField PricePercent, TaxRate, QuantityOnHand, ReorderPoint, QuantityOnOrder, QuantityOnSalesOrder;
		internal PurchaseInfo Purchase;
		internal ItemLineList GroupLines;
		internal TextLineList SalesTaxItems;

		public ClientCore(object notifier, object owner)
			: base(owner)
		{
			// Any other kind of notifier is ignored, and Notifier keeps its earlier value.
			if (notifier is IClientBase)
			{
				this.Notifier = (IClientBase)notifier;
			}
			this.ClearFields();
		}

		internal override string ElementName()
		{
			// For example, with itemType 2 an Add request is built on "ItemInventory", while
			// GetRequest on the same object queries "Item".
			return this.querying ? "Item" : TypeNames[this.itemType];
		}

		protected internal override void ClearFields()
		{
			// Every call replaces all fields with new instances, so the values of an earlier item
			// are dropped. Purchase, GroupLines and SalesTaxItems are rebuilt here too, but they
			// are left out of Fields, so ReadElement and OnDocumentParsed must fill them
			// separately.
			this.Id = new TextField(this, "", "Id", "ListID", 2, 0, 0);
			this.TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			this.Name = new TextField(this, "", "Name", "Name", 0, 1, 2, 31);
			this.FullName = new TextField(this, "", "FullName", "FullName", 2, 2, 0);
			this.BarCode = new TextField(this, "", "BarCodeValue", "BarCodeValue", 2, 2, 0);
			this.IsActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.Parent = new ListReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			this.Sublevel = new IntegerField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			this.PartNumber = new TextField(this, "", "PartNumber", "ManufacturerPartNumber", 1, 1, 2, 31);
			this.UnitOfMeasure = new ListReferenceField(this, "", "UnitOfMeasure", "UnitOfMeasureSetRef", 1, 1, 2);
			this.TaxIncluded = new BoolField(this, false, "TaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.SalesTaxCode = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			this.PurchaseTaxCode = new ListReferenceField(this, "", "PurchaseTaxCode", "PurchaseTaxCodeRef", 1, 1, 2);
			this.Description = new TextField(this, "", "Description", "Desc", 1, 1, 2, 4095);
			this.Price = new DollarAmount(this, "", "Price", "Price", 1, 1, 2);
			this.PricePercent = new FloatField(this, "", "PricePercent", "PricePercent", 1, 1, 2);
			this.Account = new ListReferenceField(this, "", "Account", "AccountRef", 1, 1, 2);
			this.SpecialItemType = new TextField(this, "", "SpecialItemType", "SpecialItemType", 1, 1, 2);
			this.IsPrintItemsInGroup = new BoolField(this, false, "IsPrintItemsInGroup", "IsPrintItemsInGroup", 1, 1, 2);
			this.PaymentMethod = new ListReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			this.TaxRate = new FloatField(this, "", "TaxRate", "TaxRate", 1, 1, 2);
			this.TaxVendor = new ListReferenceField(this, "", "TaxVendor", "TaxVendorRef", 1, 1, 2);
			this.ReorderPoint = new FloatField(this, "0", "ReorderPoint", "ReorderPoint", 1, 1, 2);
			this.QuantityOnHand = new FloatField(this, "0", "QuantityOnHand", "QuantityOnHand", 1, 1, 2);
			this.TotalValue = new DollarAmount(this, "0.00", "TotalValue", "TotalValue", 1, 1, 2);
			this.InventoryDate = new DateField(this, "", "InventoryDate", "InventoryDate", 1, 1, 2);
			this.AverageCost = new DollarAmount(this, "", "InventoryAverageCost", "AverageCost", 2, 2, 0);
			this.QuantityOnOrder = new FloatField(this, "", "InventoryQuantityOnOrder", "QuantityOnOrder", 2, 2, 0);
			this.QuantityOnSalesOrder = new FloatField(this, "", "InventoryQuantityOnSalesOrder", "QuantityOnSalesOrder", 2, 2, 0);
			this.AcquiredAs = new TextField(this, "", "AssetAcquiredAs", "AcquiredAs", 1, 1, 2);
			this.VendorOrPayeeName = new TextField(this, "", "VendorOrPayeeName", "VendorOrPayeeName", 1, 1, 2, 50);
			this.DateSold = new DateField(this, "", "DateSold", "SalesDate", 1, 1, 2);
			this.SalesExpense = new DollarAmount(this, "", "SalesExpense", "SalesExpense", 1, 1, 2);
			this.AssetDescription = new TextField(this, "", "AssetDescription", "AssetDesc", 1, 1, 2, 50);
			this.AssetLocation = new TextField(this, "", "AssetLocation", "Location", 1, 1, 2, 50);
			this.AssetPONumber = new TextField(this, "", "AssetPONumber", "PONumber", 1, 1, 2, 30);
			this.AssetSerialNumber = new TextField(this, "", "AssetSerialNumber", "SerialNumber", 1, 1, 2, 30);
			this.AssetWarrantyExpires = new DateField(this, "", "AssetWarrantyExpires", "WarrantyExpDate", 1, 1, 2);
			this.AssetNotes = new TextField(this, "", "AssetNotes", "Notes", 1, 1, 2, 4095);
			this.AssetNumber = new TextField(this, "", "AssetNumber", "AssetNumber", 1, 1, 2, 10);
			this.CostBasis = new DollarAmount(this, "", "AssetCostBasis", "CostBasis", 1, 1, 2);
			this.Depreciation = new DollarAmount(this, "", "AssetDepreciation", "YearEndAccumulatedDepreciation", 1, 1, 2);
			this.BookValue = new DollarAmount(this, "", "AssetBookValue", "YearEndBookValue", 1, 1, 2);
			this.Purchase = new PurchaseInfo();
			this.GroupLines = new ItemLineList(this, "ItemGroupLine", "", "ItemGroupLine", "", 1, 1, 2);
			this.SalesTaxItems = new TextLineList(this, "ItemSalesTaxRef", "", "ItemSalesTaxRef", "", 1, 1, 2);
			this.UnitOfMeasure.SetMinVersion("7.0");
			this.TaxIncluded.SetMinVersion("6.0");
			this.PurchaseTaxCode.SetMinVersion("6.0");
			// 12.0 is the same version that BuildRequestBody checks before it writes the BarCode
			// aggregate.
			this.BarCode.SetMinVersion("12.0");
			this.Fields = new FieldBase[]
			{
				this.Id, this.TimeCreated, this.TimeModified, this.EditSequence, this.Name, this.FullName, this.BarCode, this.IsActive,
				this.Parent, this.Sublevel, this.PartNumber, this.UnitOfMeasure, this.TaxIncluded, this.SalesTaxCode, this.PurchaseTaxCode,
				this.Description, this.Price, this.PricePercent, this.Account, this.SpecialItemType, this.IsPrintItemsInGroup, this.PaymentMethod,
				this.TaxRate, this.TaxVendor, this.ReorderPoint, this.QuantityOnHand, this.TotalValue, this.InventoryDate, this.AverageCost,
				this.QuantityOnOrder, this.QuantityOnSalesOrder, this.AcquiredAs, this.VendorOrPayeeName, this.DateSold, this.SalesExpense,
				this.AssetDescription, this.AssetLocation, this.AssetPONumber, this.AssetSerialNumber, this.AssetWarrantyExpires,
				this.AssetNotes, this.AssetNumber, this.CostBasis, this.Depreciation, this.BookValue
			};
			// Bounds the search by element name in ReadElement.
			this.FieldCount = this.Fields.Length;
		}

		#region Requests

		/// <summary>
		/// Reads an item by ListID (ItemQuery: the item may be of any type).
		/// </summary>
		public override void GetRequest(string id)
		{
			// The flag is reset in finally, so a failed read cannot leave ElementName returning
			// "Item" for later Add or Mod requests.
			this.querying = true;
			try
			{
				base.GetRequest(id);
			}
			finally
			{
				this.querying = false;
			}
		}

		/// <summary>
		/// Reads an item by full name (ItemQuery).
		/// </summary>
		public override void IsCurrentVersionNewer(string fullName)
		{
			this.querying = true;
			try
			{
				base.IsCurrentVersionNewer(fullName);
			}
			finally
			{
				this.querying = false;
			}
		}

		/// <summary>
		/// The body of an Add (mode 0) or Mod (mode 1) request, in the element order of the item type.
		/// </summary>
		protected internal override string BuildRequestBody(int mode)
		{
			// Only Add (0) and Mod (1) depend on the item type; other modes use the base body.
			if (mode != 0 && mode != 1)
			{
				return base.BuildRequestBody(mode);
			}
			this.OnBeforeFieldPass(mode);
			bool mod = mode == 1;
			// A Mod must name the record by ListID and EditSequence, so it starts with them; an
			// Add starts at Name.
			string xml = mod ? Write(this.Id) + Write(this.EditSequence) : "";
			xml += Write(this.Name);
			// The cast picks QbConnection's bool version check. This class's method of the same
			// name, which returns void, would run a read instead.
			if (this.barCodeValue.Length > 0 && ((QbConnection)this).IsCurrentVersionNewer("12.0"))
			{
				// For example, value "123" with the other two settings empty gives
				// <BarCode><BarCodeValue>123</BarCodeValue></BarCode>, because Element writes
				// nothing for an empty value.
				xml += "<BarCode>" + Element("BarCodeValue", this.barCodeValue) + Element("AssignEvenIfUsed", this.barCodeAssignEvenIfUsed) + Element("AllowOverride", this.barCodeAllowOverride) + "</BarCode>";
			}
			xml += Write(this.IsActive);
			switch (this.itemType)
			{
			// Types 1, 3 and 8 share one layout. PartNumber is written only for type 3,
			// UnitOfMeasure for every type except 8, and SpecialItemType only for type 8, after
			// the sales part.
			case 1:
			case 3:
			case 8:
				xml += Write(this.Parent);
				if (this.itemType == 3)
				{
					xml += Write(this.PartNumber);
				}
				if (this.itemType != 8)
				{
					xml += Write(this.UnitOfMeasure);
				}
				xml += Write(this.TaxIncluded) + Write(this.SalesTaxCode) + this.BuildSalesPart(mod);
				if (this.itemType == 8)
				{
					xml += Write(this.SpecialItemType);
				}
				break;
			// Types 2 and 9 write their sales and purchase elements flat rather than in an
			// aggregate. For type 9, ReorderPoint is written as BuildPoint.
			case 2:
			case 9:
				xml += Write(this.Parent) + Write(this.PartNumber) + Write(this.UnitOfMeasure) + Write(this.TaxIncluded) + Write(this.SalesTaxCode)
					+ As(this.Description, "SalesDesc") + As(this.Price, "SalesPrice") + As(this.Account, "IncomeAccountRef")
					+ As(this.Purchase.PurchaseDescription, "PurchaseDesc") + As(this.Purchase.PurchaseCost, "PurchaseCost") + Write(this.PurchaseTaxCode)
					+ As(this.Purchase.CogsAccount, "COGSAccountRef") + As(this.Purchase.PreferredVendor, "PrefVendorRef")
					+ As(this.Purchase.AssetAccount, "AssetAccountRef") + As(this.ReorderPoint, this.itemType == 9 ? "BuildPoint" : "ReorderPoint");
				// The opening quantity, value and date go only into an Add; a Mod never carries
				// them.
				if (!mod)
				{
					xml += Write(this.QuantityOnHand) + Write(this.TotalValue) + Write(this.InventoryDate);
				}
				if (this.itemType == 9)
				{
					xml += this.GroupLines.BuildXml();
				}
				break;
			case 4:
				xml += As(this.Description, "ItemDesc") + As(this.Account, "DepositToAccountRef") + Write(this.PaymentMethod);
				break;
			// Price as DiscountRate takes precedence. PricePercent is written as
			// DiscountRatePercent only when Price has no value.
			case 5:
				xml += Write(this.Parent) + As(this.Description, "ItemDesc") + Write(this.SalesTaxCode)
					+ (this.Price.HasValue() ? As(this.Price, "DiscountRate") : As(this.PricePercent, "DiscountRatePercent")) + Write(this.Account);
				break;
			case 6:
				xml += As(this.Description, "ItemDesc") + Write(this.TaxRate) + Write(this.TaxVendor);
				break;
			case 7:
				xml += As(this.Description, "ItemDesc") + Write(this.SpecialItemType);
				break;
			case 10:
				xml += As(this.Description, "ItemDesc") + Write(this.UnitOfMeasure) + Write(this.IsPrintItemsInGroup) + Write(this.SpecialItemType) + this.GroupLines.BuildXml();
				break;
			case 11:
				xml += As(this.Description, "ItemDesc") + this.SalesTaxItems.BuildXml();
				break;
			// The fixed asset layout. Its sale fields are collected first, so that the aggregate
			// is written only when at least one of them is set.
			case 12:
				xml += Write(this.AcquiredAs) + As(this.Purchase.PurchaseDescription, "PurchaseDesc") + As(this.Purchase.PurchaseDate, "PurchaseDate")
					+ As(this.Purchase.PurchaseCost, "PurchaseCost") + Write(this.VendorOrPayeeName) + As(this.Purchase.AssetAccount, "AssetAccountRef");
				string sale = As(this.Description, "SalesDesc") + Write(this.DateSold) + As(this.Price, "SalesPrice") + Write(this.SalesExpense);
				if (sale.Length > 0)
				{
					// For a Mod the element becomes FixedAssetSalesInfoMod, on both the opening
					// and the closing tag.
					xml += "<FixedAssetSalesInfo" + (mod ? "Mod>" : ">") + sale + "</FixedAssetSalesInfo" + (mod ? "Mod>" : ">");
				}
				xml += Write(this.AssetDescription) + Write(this.AssetLocation) + Write(this.AssetPONumber) + Write(this.AssetSerialNumber)
					+ Write(this.AssetWarrantyExpires) + Write(this.AssetNotes) + Write(this.AssetNumber) + Write(this.CostBasis)
					+ Write(this.Depreciation) + Write(this.BookValue);
				break;
			}
			// For itemType 0 no case matches, so the body holds only the common part: Id and
			// EditSequence on a Mod, then Name, BarCode and IsActive.
			return xml;
		}

		/// <summary>
		/// SalesAndPurchase when a purchase field is set, else SalesOrPurchase (service, non-inventory and
		/// other charge items).
		/// </summary>
		private string BuildSalesPart(bool mod)
		{
			// Any one purchase field with a value is enough to switch the aggregate to
			// SalesAndPurchase.
			string purchase = As(this.Purchase.PurchaseDescription, "PurchaseDesc") + As(this.Purchase.PurchaseCost, "PurchaseCost") + Write(this.PurchaseTaxCode)
				+ As(this.Purchase.ExpenseAccount, "ExpenseAccountRef") + As(this.Purchase.PreferredVendor, "PrefVendorRef");
			string tag;
			string content;
			// In SalesAndPurchase the sales fields are renamed to SalesDesc, SalesPrice and
			// IncomeAccountRef. In SalesOrPurchase they keep their own elements (Desc, Price or
			// else PricePercent, AccountRef).
			if (purchase.Length > 0)
			{
				tag = "SalesAndPurchase";
				content = As(this.Description, "SalesDesc") + As(this.Price, "SalesPrice") + As(this.Account, "IncomeAccountRef") + purchase;
			}
			else
			{
				tag = "SalesOrPurchase";
				content = Write(this.Description) + (this.Price.HasValue() ? Write(this.Price) : Write(this.PricePercent)) + Write(this.Account);
			}
			// When no field is set, no empty aggregate is written.
			if (content.Length == 0)
			{
				return "";
			}
			// A Mod uses SalesOrPurchaseMod or SalesAndPurchaseMod.
			tag += mod ? "Mod" : "";
			return "<" + tag + ">" + content + "</" + tag + ">";
		}

		private static string Write(FieldBase field)
		{
			return field.HasValue() ? field.BuildXml() : "";
		}

		/// <summary>
		/// The field written as the element tag instead of its own element.
		/// </summary>
		private static string As(FieldBase field, string tag)
		{
			if (!field.HasValue())
			{
				return "";
			}
			string xml = field.BuildXml();
			// Keeps whatever lies between the first '>' and the last "</", so child elements
			// survive. For example, "<Desc>Bolt</Desc>" with tag SalesDesc gives
			// "<SalesDesc>Bolt</SalesDesc>". This relies on BuildXml returning a single element.
			int start = xml.IndexOf('>') + 1;
			return "<" + tag + ">" + xml.Substring(start, xml.LastIndexOf("</") - start) + "</" + tag + ">";
		}

		private static string Element(string tag, string value)
		{
			// The value is escaped here because it is not a field and does not pass through
			// BuildXml.
			return value.Length == 0 ? "" : "<" + tag + ">" + XmlTextCodec.EscapeXml(value) + "</" + tag + ">";
		}

		#endregion

		#region Responses

		/// <summary>
		/// Takes the item type from the Ret element and reads the elements that are not fields of their
		/// own name (the sales and purchase aggregates, the lines).
		/// </summary>
		protected internal override void OnDocumentParsed(XmlTextCodec document)
		{
			// The first element under the root. For example, "ItemInventoryRet" loses "Ret" and
			// becomes "ItemInventory", which is index 2.
			document.SetXPath("/[1]");
			string name = document.GetElementName();
			int type = Array.IndexOf(TypeNames, name.EndsWith("Ret") ? name.Substring(0, name.Length - 3) : name);
			// Unknown names and plain "Item" give -1 or 0, which leaves the current itemType as it
			// was.
			if (type > 0)
			{
				this.itemType = type;
			}
			// ResponseNames and ResponseValues are parallel lists that hold the same entry at each
			// index i.
			for (int i = 0; i < this.ResponseNames.Count; i++)
			{
				this.ReadElement((string)this.ResponseNames[i], (string)this.ResponseValues[i]);
			}
			// Runs after the loop, so itemType already holds the type read from this response.
			this.GroupLines.SetAssemblyAndSource(document, this.itemType == 9);
			this.SalesTaxItems.ReadItems(document);
		}

		private void ReadElement(string name, string value)
		{
			switch (name)
			{
			case "SalesOrPurchase":
			case "SalesAndPurchase":
			case "FixedAssetSalesInfo":
			case "BarCode":
				// The Dummy root lets a value that holds several sibling elements parse as one
				// document. Each child is then read again by name, so a nested aggregate opens in
				// the same way.
				XmlTextCodec reader = new XmlTextCodec();
				reader.SetBuildDom(true);
				reader.Parse("<Dummy>" + value + "</Dummy>");
				reader.SetXPath("/Dummy");
				ConnectionList nodes = reader.GetChildren();
				for (int i = 0; i < nodes.Count; i++)
				{
					XmlNode node = (XmlNode)nodes[i];
					// Leaf children pass their text, and children that have elements of their own
					// are resolved through the reader. For example, BarCode's child BarCodeValue
					// reaches the field loop below and sets the BarCode field.
					this.ReadElement(node.GetName(), node.GetChildCount() == 0 ? node.GetText() : reader.ResolveSecondValue(node));
				}
				return;
			// These cases reverse the renaming done by As in BuildRequestBody, so that different
			// element names land in one shared field.
			case "SalesDesc":
			case "ItemDesc":
				this.Description.SetValue(value);
				return;
			case "SalesPrice":
			case "DiscountRate":
				this.Price.SetValue(value);
				return;
			case "DiscountRatePercent":
				this.PricePercent.SetValue(value);
				return;
			case "IncomeAccountRef":
			case "DepositToAccountRef":
				this.Account.SetValue(value);
				return;
			case "BuildPoint":
				this.ReorderPoint.SetValue(value);
				return;
			case "PurchaseDesc":
				this.Purchase.SetPurchaseDescription(value);
				return;
			case "PurchaseCost":
				this.Purchase.SetPurchaseCost(value);
				return;
			case "PurchaseDate":
				this.Purchase.SetPurchaseDate(value);
				return;
			case "PrefVendorRef":
				this.Purchase.PreferredVendor.SetValue(value);
				return;
			case "ExpenseAccountRef":
				this.Purchase.ExpenseAccount.SetValue(value);
				return;
			case "COGSAccountRef":
				this.Purchase.CogsAccount.SetValue(value);
				return;
			case "AssetAccountRef":
				this.Purchase.AssetAccount.SetValue(value);
				return;
			}
			// Any other name is matched against the element names of Fields; the first match wins,
			// and names without a match are dropped.
			for (int i = 0; i < this.FieldCount; i++)
			{
				if (this.Fields[i].ResolveElementName().Equals(name))
				{
					this.Fields[i].SetValue(value);
					return;
				}
			}
		}

		/// <summary>
		/// The BarCode settings (BarCode.BarCodeValue, BarCode.AssignEvenIfUsed, BarCode.AllowOverride).
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 context)
		{
			// "BarCode." is 8 characters long, so "BarCode.AllowOverride" yields "AllowOverride".
			// An unknown setting reads as "" and a write to it is ignored.
			if (context.GetName().StartsWith("BarCode."))
			{
				string setting = context.GetName().Substring(8);
				if (context.IsRead())
				{
					return setting == "BarCodeValue" ? this.barCodeValue : setting == "AssignEvenIfUsed" ? this.barCodeAssignEvenIfUsed : setting == "AllowOverride" ? this.barCodeAllowOverride : "";
				}
				if (setting == "BarCodeValue")
				{
					this.barCodeValue = context.GetValue();
				}
				else if (setting == "AssignEvenIfUsed")
				{
					this.barCodeAssignEvenIfUsed = context.GetValue();
				}
				else if (setting == "AllowOverride")
				{
					this.barCodeAllowOverride = context.GetValue();
				}
				return "";
			}
			return base.GetContextValue(context);
		}

		#endregion

		#region Fields under the names of the wrapper

		/// <summary>ListID.</summary>
		public string R() { return this.Id.GetValue(); }

		/// <summary>Name.</summary>
		public string t() { return this.Name.GetValue(); }
		/// <summary>
		/// Sets the value that BuildRequestBody writes first in an Add.
		/// </summary>
		public void N(string value) { this.Name.AssignValue(value); }

		/// <summary>The item type (see TypeNames).</summary>
		public int v() { return this.itemType; }
		public void B(int value)
		{
			// Allows 0 through 12, which is one index per entry of TypeNames. Any other value
			// raises error 104.
			if (value < 0 || value >= TypeNames.Length)
			{
				throw new QuickBooksException(104, "Illegal value for ItemType.");
			}
			this.itemType = value;
			// Type 9 is the inventory assembly, the only type for which the lines are marked this
			// way.
			this.GroupLines.SetSkipped(value == 9);
		}

		/// <summary>ParentRef ListID / FullName.</summary>
		public string H() { return this.Parent.GetListId(); }
		public void p(string value) { this.Parent.SetListId(value); }
		public string p() { return this.Parent.GetFullName(); }
		public void I(string value) { this.Parent.SetFullName(value); }

		/// <summary>Desc / SalesDesc / ItemDesc.</summary>
		public string vE() { return this.Description.GetValue(); }
		public void y(string value) { this.Description.AssignValue(value); }

		/// <summary>Price / SalesPrice / DiscountRate, PricePercent / DiscountRatePercent.</summary>
		public string vv() { return this.Price.GetValue(); }
		public void z(string value) { this.Price.SetAmount(value); }
		public string vk() { return this.PricePercent.IsLocked(); }
		public void AB(string value) { this.PricePercent.SetMaxVersion(value); }

		/// <summary>AccountRef / IncomeAccountRef / DepositToAccountRef ListID and FullName.</summary>
		public string vA() { return this.Account.GetListId(); }
		public void AJ(string value) { this.Account.SetListId(value); }
		public string vB() { return this.Account.GetFullName(); }
		public void AA(string value) { this.Account.SetFullName(value); }

		/// <summary>SalesTaxCodeRef ListID and FullName.</summary>
		public string z() { return this.SalesTaxCode.GetListId(); }
		public void W(string value) { this.SalesTaxCode.SetListId(value); }
		public string O() { return this.SalesTaxCode.GetFullName(); }
		public void O(string value) { this.SalesTaxCode.SetFullName(value); }

		/// <summary>The date a fixed asset was sold.</summary>
		public string I() { return this.DateSold.GetValue(); }
		public void l(string value) { this.DateSold.AssignValue(value); }

		/// <summary>QuantityOnHand, ReorderPoint (BuildPoint), TotalValue of inventory items.</summary>
		public string J() { return this.QuantityOnHand.IsLocked(); }
		public void M(string value) { this.QuantityOnHand.SetMaxVersion(value); }
		public string S() { return this.ReorderPoint.IsLocked(); }
		public void H(string value) { this.ReorderPoint.SetMaxVersion(value); }
		/// <summary>
		/// TotalValue goes into a request only on an Add of type 2 or 9.
		/// </summary>
		public void v(string value) { this.TotalValue.SetAmount(value); }

		/// <summary>The purchase fields.</summary>
		public PurchaseInfo vX() { return this.Purchase; }

		/// <summary>The lines of a group or assembly item, and the sales tax items of a sales tax group.</summary>
		public ConnectionList l() { return this.GroupLines.GetItems(); }
		/// <summary>
		/// These items, like the lines from l(), reach a request only through the BuildXml calls
		/// for types 9, 10 and 11.
		/// </summary>
		public ConnectionList F() { return this.SalesTaxItems.GetItems(); }

		#endregion
	}
}
