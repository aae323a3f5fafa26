/*
 * Moves item data between a keyed document model and a ClientProxy. MapItemRequest turns the
 * model's type string, scalar fields and line items into proxy calls, and MapCustomFields adds
 * custom field pairs; MapOutputToRows reads the proxy back into output columns and rows. The item
 * type travels as an integer set through SetRevision, which WriteItemColumns and WriteLineItems
 * read back through GetRevision to choose the type name and which line list to walk. The inherited
 * GetQbXmlMode value (0 is labelled Add and 1 Update in LogRequest) decides whether line lists are
 * rebuilt or edited in place.
 */
using System;

#pragma warning disable 219
#pragma warning disable 162
namespace QuickBooksRequests  {
    /// <exclude/>
    class ItemRequestMapper: QbRequestWriter {
    /// <summary>
    /// Builds the request side in a fixed order: the type code, then the fields needing conversion,
    /// then plain fields forwarded whenever present, and last the line-item list. The line-item
    /// step can fall back on GetRevision when no type is given, so it may depend on a revision set
    /// by an earlier call on the same client.
    /// </summary>
    protected internal void MapItemRequest(IDocumentModel model, ClientProxy client) {
    // Any exception raised by the model, StringUtil or the proxy leaves through the catch at the
    // end, wrapped in QbxmlException; calls already made on client before the failure are not
    // undone.
    try {
        string itemType;
        int idCount;
        int nameCount;
        int lineCount;
        string typeName;
        // skip holds the negation of each test, so every block below is entered through if
        // (!skip); it is reassigned before each test, and within the type chain each level
        // overwrites it.
        bool skip;

        // The type is matched only when StringUtil.wG returns false for it, and it is lowercased
        // first, so 'Inventory', 'INVENTORY' and 'inventory' all reach the same branch.
        skip = StringUtil.wG(model.Yh("type"));
        if (!skip) {
            itemType = model.Yh("type").ToLower();
            skip = itemType == null;
            if (!skip) {
                // Each level tests one lowercased name and calls SetRevision with its code:
                // unknown 0, service 1, inventory 2, noninventory 3, payment 4, discount 5,
                // salestax 6, subtotal 7, othercharge 8, inventoryassembly 9, group 10,
                // salestaxgroup 11, fixedasset 12. WriteItemColumns maps the same codes back, so
                // 'inventory' stored here as 2 comes out as 'Inventory'.
                skip = !itemType.Equals("unknown");
                if (!skip) {
                    client.SetRevision(0);
                } else {
                    skip = !itemType.Equals("service");
                    if (!skip) {
                        client.SetRevision(1);
                    } else {
                        skip = !itemType.Equals("inventory");
                        if (!skip) {
                            client.SetRevision(2);
                        } else {
                            skip = !itemType.Equals("noninventory");
                            if (!skip) {
                                client.SetRevision(3);
                            } else {
                                skip = !itemType.Equals("payment");
                                if (!skip) {
                                    client.SetRevision(4);
                                } else {
                                    skip = !itemType.Equals("discount");
                                    if (!skip) {
                                        client.SetRevision(5);
                                    } else {
                                        skip = !itemType.Equals("salestax");
                                        if (!skip) {
                                            client.SetRevision(6);
                                        } else {
                                            skip = !itemType.Equals("subtotal");
                                            if (!skip) {
                                                client.SetRevision(7);
                                            } else {
                                                skip = !itemType.Equals("othercharge");
                                                if (!skip) {
                                                    client.SetRevision(8);
                                                } else {
                                                    skip = !itemType.Equals("inventoryassembly");
                                                    if (!skip) {
                                                        client.SetRevision(9);
                                                    } else {
                                                        skip = !itemType.Equals("group");
                                                        if (!skip) {
                                                            client.SetRevision(10);
                                                        } else {
                                                            skip = !itemType.Equals("salestaxgroup");
                                                            if (!skip) {
                                                                client.SetRevision(11);
                                                            } else {
                                                                // A name outside these thirteen makes no SetRevision
                                                                // call at all, so the client keeps whatever revision
                                                                // it already held.
                                                                skip = !itemType.Equals("fixedasset");
                                                                if (!skip) {
                                                                    client.SetRevision(12);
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

        // isactive is sent lowercased as an IsActive pair, so 'True' goes out as 'IsActive=true';
        // WriteItemColumns later reads IsActive back and turns '0' and '1' into 'false' and
        // 'true'.
        skip = StringUtil.wG(model.Yh("isactive"));
        if (!skip) {
            client.Translate("IsActive=" + model.Yh("isactive").ToLower());
        }

        skip = StringUtil.wG(model.Yh("istaxincluded"));
        if (!skip) {
            // The pair is TaxIncluded=1 when StringUtil.kO returns true for the value with false
            // as its second argument, and TaxIncluded=0 otherwise; the raw text is never sent.
            client.Translate(StringUtil.kO(model.Yh("istaxincluded"), false) ? "TaxIncluded=1" : "TaxIncluded=0");
        }

        skip = StringUtil.wG(model.Yh("barcode"));
        if (!skip) {
            // A barcode sends three pairs together: the value and two settings fixed to False, so
            // AssignEvenIfUsed and AllowOverride cannot be changed through the model.
            client.Translate("BarCode.BarCodeValue=" + model.Yh("barcode"));
            client.Translate("BarCode.AssignEvenIfUsed=False");
            client.Translate("BarCode.AllowOverride=False");
        }

        // From here on most fields use a plain null test instead of StringUtil.wG, so any non-null
        // value, an empty string included, is forwarded unchanged. Each key goes to one fixed
        // setter, and every key here except totalvalue is read back by WriteItemColumns from the
        // matching getter under the same key, e.g. name through GetNotes and description through
        // GetOwner.
        skip = model.Yh("name") == null;
        if (!skip) {
            client.SetNotes(model.Yh("name"));
        }

        skip = model.Yh("description") == null;
        if (!skip) {
            client.SetOwner(model.Yh("description"));
        }

        // Name and id forms such as parentname and parentid are forwarded independently when both
        // are present; nothing here chooses one over the other.
        skip = model.Yh("parentname") == null;
        if (!skip) {
            client.SetFilter(model.Yh("parentname"));
        }

        skip = model.Yh("parentid") == null;
        if (!skip) {
            client.SetTag(model.Yh("parentid"));
        }

        skip = model.Yh("account") == null;
        if (!skip) {
            client.SetPath(model.Yh("account"));
        }

        skip = model.Yh("accountid") == null;
        if (!skip) {
            client.SetName(model.Yh("accountid"));
        }

        skip = model.Yh("datesold") == null;
        if (!skip) {
            client.SetMode(model.Yh("datesold"));
        }

        skip = model.Yh("price") == null;
        // The price text is passed as given; the form it must take is described only in
        // InputSpecification and is not checked here.
        if (!skip) {
            client.SetSource(model.Yh("price"));
        }

        skip = model.Yh("pricepercent") == null;
        if (!skip) {
            client.SetTarget(model.Yh("pricepercent"));
        }

        skip = model.Yh("taxcode") == null;
        if (!skip) {
            client.SetSignature(model.Yh("taxcode"));
        }

        skip = model.Yh("taxcodeid") == null;
        if (!skip) {
            client.SetHash(model.Yh("taxcodeid"));
        }

        skip = model.Yh("purchasetaxcode") == null;
        if (!skip) {
            // Fields without their own setter go through client.Translate as 'Name=value' strings;
            // WriteItemColumns later passes the same left-hand name alone to Translate to read the
            // value back, e.g. PurchaseTaxCodeName.
            client.Translate("PurchaseTaxCodeName=" + model.Yh("purchasetaxcode"));
        }

        skip = model.Yh("purchasetaxcodeid") == null;
        if (!skip) {
            client.Translate("PurchaseTaxCodeId=" + model.Yh("purchasetaxcodeid"));
        }

        skip = model.Yh("purchasecost") == null;
        if (!skip) {
            client.SetHint(model.Yh("purchasecost"));
        }

        skip = model.Yh("purchasedate") == null;
        if (!skip) {
            client.SetFlag(model.Yh("purchasedate"));
        }

        skip = model.Yh("purchasedescription") == null;
        if (!skip) {
            client.SetStatus(model.Yh("purchasedescription"));
        }

        skip = model.Yh("expenseaccount") == null;
        if (!skip) {
            client.SetCategory(model.Yh("expenseaccount"));
        }

        skip = model.Yh("expenseaccountid") == null;
        if (!skip) {
            client.SetKind(model.Yh("expenseaccountid"));
        }

        skip = model.Yh("preferredvendor") == null;
        if (!skip) {
            client.SetRegion(model.Yh("preferredvendor"));
        }

        skip = model.Yh("preferredvendorid") == null;
        if (!skip) {
            client.SetGroup(model.Yh("preferredvendorid"));
        }

        skip = model.Yh("COGSaccount") == null;
        if (!skip) {
            // The COGS keys and IsPrintItemsInGroup are looked up with the same mixed-case
            // spelling that WriteItemColumns uses when writing them back.
            client.SetExtra(model.Yh("COGSaccount"));
        }

        skip = model.Yh("COGSaccountid") == null;
        if (!skip) {
            client.SetComment(model.Yh("COGSaccountid"));
        }

        skip = model.Yh("assetaccount") == null;
        if (!skip) {
            client.SetRemark(model.Yh("assetaccount"));
        }

        skip = model.Yh("assetaccountid") == null;
        if (!skip) {
            client.SetDetail(model.Yh("assetaccountid"));
        }

        skip = model.Yh("quantityonhand") == null;
        if (!skip) {
            client.SetLabel(model.Yh("quantityonhand"));
        }

        skip = model.Yh("reorderpoint") == null;
        if (!skip) {
            client.SetTitle(model.Yh("reorderpoint"));
        }

        skip = model.Yh("inventorydate") == null;
        if (!skip) {
            client.Translate("InventoryDate=" + model.Yh("inventorydate"));
        }

        skip = model.Yh("partnumber") == null;
        if (!skip) {
            client.Translate("PartNumber=" + model.Yh("partnumber"));
        }

        skip = model.Yh("paymentmethodname") == null;
        if (!skip) {
            client.Translate("PaymentMethodName=" + model.Yh("paymentmethodname"));
        }

        skip = model.Yh("paymentmethodid") == null;
        if (!skip) {
            client.Translate("PaymentMethodId=" + model.Yh("paymentmethodid"));
        }

        skip = model.Yh("taxrate") == null;
        if (!skip) {
            client.Translate("TaxRate=" + model.Yh("taxrate"));
        }

        skip = model.Yh("taxvendorname") == null;
        if (!skip) {
            client.Translate("TaxVendorName=" + model.Yh("taxvendorname"));
        }

        skip = model.Yh("taxvendorid") == null;
        if (!skip) {
            client.Translate("TaxVendorId=" + model.Yh("taxvendorid"));
        }

        skip = model.Yh("specialitemtype") == null;
        if (!skip) {
            client.Translate("SpecialItemType=" + model.Yh("specialitemtype"));
        }

        skip = model.Yh("assetacquiredas") == null;
        if (!skip) {
            client.Translate("AssetAcquiredAs=" + model.Yh("assetacquiredas"));
        }

        skip = model.Yh("IsPrintItemsInGroup") == null;
        if (!skip) {
            // Unlike isactive, this value is forwarded without lowercasing; on output, '0' and '1'
            // read back are mapped to 'false' and 'true'.
            client.Translate("IsPrintItemsInGroup=" + model.Yh("IsPrintItemsInGroup"));
        }

        skip = model.Yh("vendororpayeename") == null;
        if (!skip) {
            client.Translate("VendorOrPayeeName=" + model.Yh("vendororpayeename"));
        }

        skip = model.Yh("salesexpense") == null;
        if (!skip) {
            client.Translate("SalesExpense=" + model.Yh("salesexpense"));
        }

        skip = model.Yh("assetdescription") == null;
        if (!skip) {
            client.Translate("AssetDescription=" + model.Yh("assetdescription"));
        }

        skip = model.Yh("assetlocation") == null;
        if (!skip) {
            client.Translate("AssetLocation=" + model.Yh("assetlocation"));
        }

        skip = model.Yh("assetponumber") == null;
        if (!skip) {
            client.Translate("AssetPONumber=" + model.Yh("assetponumber"));
        }

        skip = model.Yh("assetserialnumber") == null;
        if (!skip) {
            client.Translate("AssetSerialNumber=" + model.Yh("assetserialnumber"));
        }

        skip = model.Yh("assetwarrantyexpires") == null;
        if (!skip) {
            client.Translate("AssetWarrantyExpires=" + model.Yh("assetwarrantyexpires"));
        }

        skip = model.Yh("assetnotes") == null;
        if (!skip) {
            client.Translate("AssetNotes=" + model.Yh("assetnotes"));
        }

        skip = model.Yh("assetnumber") == null;
        if (!skip) {
            client.Translate("AssetNumber=" + model.Yh("assetnumber"));
        }

        skip = model.Yh("assetcostbasis") == null;
        if (!skip) {
            client.Translate("AssetCostBasis=" + model.Yh("assetcostbasis"));
        }

        skip = model.Yh("assetdepreciation") == null;
        if (!skip) {
            client.Translate("AssetDepreciation=" + model.Yh("assetdepreciation"));
        }

        skip = model.Yh("assetbookvalue") == null;
        if (!skip) {
            client.Translate("AssetBookValue=" + model.Yh("assetbookvalue"));
        }

        skip = model.Yh("unitofmeasure") == null;
        if (!skip) {
            client.Translate("UnitOfMeasureName=" + model.Yh("unitofmeasure"));
        }

        skip = model.Yh("unitofmeasureid") == null;
        if (!skip) {
            client.Translate("UnitOfMeasureId=" + model.Yh("unitofmeasureid"));
        }

        skip = model.Yh("totalvalue") == null;
        if (!skip) {
            // totalvalue is the one field in this run that WriteItemColumns does not write back.
            client.SetSummary(model.Yh("totalvalue"));
        }

        idCount = model.Yd("lineitemid");
        nameCount = model.Yd("lineitemname");
        // The pass count is the larger of the id and name list lengths, so 3 ids and 2 names give
        // 3 passes; quantities and behaviors are read by the same index but do not affect the
        // count.
        lineCount = idCount > nameCount ? idCount : nameCount;
        typeName = "";

        // The list to fill is chosen by type name: the model's own type when present, otherwise
        // 'salestaxgroup' only when the client's revision is already 11; with neither, typeName
        // stays empty and the entry list is used.
        skip = StringUtil.wG(model.Yh("type"));
        if (!skip) {
            typeName = model.Yh("type").ToLower();
        } else {
            skip = !(client.GetRevision() == 11);
            if (!skip) {
                typeName = "salestaxgroup";
            }
        }
        typeName = typeName.ToLower();

        // Every type other than salestaxgroup fills the entry list, which also carries a quantity
        // per line; a sales tax group fills the item list with id and name only. WriteLineItems
        // makes the same split by testing for revision 11.
        skip = typeName.Equals("salestaxgroup");
        if (!skip) {
            skip = !(GetQbXmlMode() == 0);
            if (!skip) {
                // In mode 0 the entry list is emptied first and rebuilt, with one AddEntry per
                // line and target left at the loop index.
                client.ClearEntries();
            }

            string lineId;
            string lineName;
            string lineQuantity;
            string behavior;
            int target;
            int k;
            int index;

            for (index = 0; index < lineCount; index++) {
                lineId = model.Ym("lineitemid", index);
                lineName = model.Ym("lineitemname", index);
                lineQuantity = model.Ym("lineitemquantity", index);
                behavior = model.Ym("item_behavior", index);
                // target starts as the line's own index; the mode 1 branches may move it, and the
                // setters at the end of the pass all write to whatever it holds then.
                target = index;

                skip = !(GetQbXmlMode() == 0);
                if (!skip) {
                    // AddEntry runs before this pass's setters, so they write after the new entry
                    // is requested.
                    client.AddEntry();
                } else {
                    // In mode 1 item_behavior picks the action for each line. Any other behavior,
                    // and any mode other than 0 or 1, adds or removes nothing and simply
                    // overwrites the entry at the loop index.
                    skip = !(GetQbXmlMode() == 1);
                    if (!skip) {
                        skip = !behavior.Equals("DELETE");
                        if (!skip) {
                            // DELETE removes the entry at the line's own index, and continue skips
                            // the setters, so a deleted line's id, name and quantity are written
                            // nowhere.
                            client.RemoveEntry(target);
                            continue;
                        }
                        skip = !behavior.Equals("ADD");
                        if (!skip) {
                            // The count is read before AddEntry, so target names the slot about to
                            // be appended; with 3 existing entries target becomes 3.
                            target = client.GetEntryCount();
                            client.AddEntry();
                        } else {
                            skip = !behavior.Equals("UPDATE");
                            if (!skip) {
                                // UPDATE scans existing keys for this line's id and stops at the
                                // first match: with keys A, B, C and lineId C, target becomes 2.
                                // With no match, target keeps the loop index.
                                for (k = 0; k < client.GetEntryCount(); k++) {
                                    skip = !client.GetEntryKey(k).Equals(lineId);
                                    if (!skip) {
                                        target = k;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Each setter runs only when StringUtil.wG returns false for its value, so a line
                // can change its name or quantity while its key stays as it was.
                skip = StringUtil.wG(lineId);
                if (!skip) {
                    // Key, value and alias carry lineitemid, lineitemname and lineitemquantity;
                    // WriteLineItems reads them back under those names through GetEntryKey,
                    // GetEntryValue and GetEntryAlias.
                    client.SetEntryKey(target, lineId);
                }
                skip = StringUtil.wG(lineName);
                if (!skip) {
                    client.SetEntryValue(target, lineName);
                }
                skip = StringUtil.wG(lineQuantity);
                if (!skip) {
                    client.SetEntryAlias(target, lineQuantity);
                }
            }
        } else {
            skip = !(GetQbXmlMode() == 0);
            if (!skip) {
                // The item-list branch follows the entry branch step for step, using the Item
                // calls and no quantity.
                client.ClearItems();
            }
            string lineId;
            string lineName;
            string behavior;
            int k;
            int target;
            int index;

            for (index = 0; index < lineCount; index++) {
                lineId = model.Ym("lineitemid", index);
                lineName = model.Ym("lineitemname", index);
                behavior = model.Ym("item_behavior", index);
                target = index;

                skip = !(GetQbXmlMode() == 0);
                if (!skip) {
                    client.AddItem();
                } else {
                    skip = !(GetQbXmlMode() == 1);
                    if (!skip) {
                        skip = !behavior.Equals("DELETE");
                        if (!skip) {
                            // As with entries, a DELETE line removes the item at its own index and
                            // writes nothing further.
                            client.RemoveItem(target);
                            continue;
                        }
                        skip = !behavior.Equals("ADD");
                        if (!skip) {
                            // target is taken from the item count before AddItem, pointing at the
                            // appended slot.
                            target = client.GetItemCount();
                            client.AddItem();
                        } else {
                            skip = !behavior.Equals("UPDATE");
                            if (!skip) {
                                for (k = 0; k < client.GetItemCount(); k++) {
                                    // The first item whose key equals lineId becomes the target;
                                    // without a match the loop index is kept.
                                    skip = !client.GetItemKey(k).Equals(lineId);
                                    if (!skip) {
                                        target = k;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                skip = StringUtil.wG(lineId);
                if (!skip) {
                    // Only id and name are written for sales tax group lines; lineitemquantity is
                    // never read in this branch.
                    client.SetItemKey(target, lineId);
                }
                skip = StringUtil.wG(lineName);
                if (!skip) {
                    client.SetItemValue(target, lineName);
                }
            }
        }
    }
    catch (Exception ex) {
        // The original exception is passed to the QbxmlException constructor.
        throw new QbxmlException(ex);
    }
    }

    /// <summary>
    /// Attaches custom field name/value pairs read by index. Apply gets the client's GetVersion
    /// value once before the loop when the name list is non-empty, and again afterwards only if at
    /// least one pair was merged; with 2 names where one fails the StringUtil.wG check, Merge runs
    /// once and Apply twice, and with no valid names Apply runs once.
    /// </summary>
    protected internal void MapCustomFields(IDocumentModel model, ClientProxy client) {
    int fieldCount = model.Yd("customfield_name");
    bool applied = false;

    // This Translate pair, listing ListID, EditSequence and DataExtRet, is sent before the field
    // count is checked, so it is passed even when there are no custom fields.
    client.Translate("IncludeRetElements=ListID,EditSequence,DataExtRet");

    if (fieldCount > 0) {
        client.Apply(client.GetVersion());
    }

    // Only the name list drives the loop; a name for which StringUtil.wG returns true is skipped
    // with its value.
    for (int i = 0; i < fieldCount; i++) {
        string fieldName = model.Ym("customfield_name", i);
        bool skip = StringUtil.wG(fieldName);
        if (!skip) {
            string fieldValue = model.Ym("customfield_value", i);
            // A null value becomes an empty string, so Merge receives a string for every accepted
            // name.
            fieldValue = fieldValue != null ? fieldValue : "";
            client.Merge(fieldName, fieldValue);
            applied = true;
        }
    }

    if (applied) {
        // This second Apply runs once, after all merges.
        client.Apply(client.GetVersion());
    }
    }

    /// <summary>
    /// Same as MapOutputToRows with an empty nextRow marker.
    /// </summary>
    protected internal void MapOutput(IDocumentModel model, ClientProxy client) {
    MapOutputToRows(model, client, "");
    }

    /// <summary>
    /// Writes the response into the model. LogResponse runs first, so the GetHost text is passed to
    /// the logger before any mapping step can throw.
    /// </summary>
    protected internal void MapOutputToRows(IDocumentModel model, ClientProxy client, string nextRow) {
    try {
        LogResponse(model, client);

        string outputItem = model.Yh("outputitem");
        // The || short-circuits, so Equals is not called when StringUtil.wG returns true for
        // outputitem. Only the exact, case-sensitive value 'lineitem' selects one row per line
        // item.
        bool skip = StringUtil.wG(outputItem) || !outputItem.Equals("lineitem");

        if (!skip) {
            // With perLine true, WriteLineItems closes one row per line item, each repeating the
            // item columns; an item with no line items therefore produces no row.
            WriteLineItems(model, client, true, nextRow);
        } else {
            // Otherwise the item columns are written once, the line values are added without
            // closing rows, and a single row is closed below with rows@next set to nextRow.
            this.WriteItemColumns(model, client);
            WriteLineItems(model, client, false, nextRow);
            model.Yw("rows@next", nextRow);
            model.Ps();
        }
    }
    catch (Exception ex) {
        throw new QbxmlException(ex);
    }
    }

    /// <summary>
    /// Copies the client's current state into output keys. Most getters pair with setters used by
    /// MapItemRequest, and values kept only under Translate names are read by passing the bare
    /// name. It runs once per row, so in per-line mode every row repeats these columns.
    /// </summary>
    private void WriteItemColumns(IDocumentModel model, ClientProxy client) {
    // id comes from GetVersion, the same value MapCustomFields passes to Apply.
    model.Yw("id", client.GetVersion());
    model.Yw("parentname", client.GetFilter());
    model.Yw("parentid", client.GetTag());
    model.Yw("name", client.GetNotes());
    model.Yw("fullname", client.Translate("FullName"));
    model.Yw("description", client.GetOwner());
    int itemCount;

    // Reverse of the code chain in MapItemRequest: 2 gives 'Inventory' and 11 'SalesTaxGroup'. A
    // revision outside 0 to 12 matches no case and leaves type unwritten.
    switch (client.GetRevision()) {

        case 5:
            model.Yw("type", "Discount");
            break;
        case 12:
            model.Yw("type", "FixedAsset");
            break;
        case 10:
            model.Yw("type", "Group");
            break;
        case 2:
            model.Yw("type", "Inventory");
            break;
        case 9:
            model.Yw("type", "InventoryAssembly");
            break;
        case 3:
            model.Yw("type", "NonInventory");
            break;
        case 8:
            model.Yw("type", "OtherCharge");
            break;
        case 4:
            model.Yw("type", "Payment");
            break;
        case 6:
            model.Yw("type", "SalesTax");
            break;
        case 11:
            model.Yw("type", "SalesTaxGroup");
            break;
        case 1:
            model.Yw("type", "Service");
            break;
        case 7:
            model.Yw("type", "SubTotal");
            break;
        case 0:
            model.Yw("type", "Unknown");
            break;

    }
    // price falls back to an empty string when GetSource returns null; most other columns are
    // written exactly as returned.
    model.Yw("price", client.GetSource() ?? "");

    // datesold is written only when StringUtil.wG returns false for GetMode, as are inventorydate,
    // timecreated and timemodified below; otherwise the key is left out rather than set blank.
    bool skip = StringUtil.wG(client.GetMode());
    if (!skip) {
        model.Yw("datesold", client.GetMode());
    }

    model.Yw("account", client.GetPath());
    model.Yw("accountid", client.GetName());
    model.Yw("taxcode", client.GetSignature());
    model.Yw("taxcodeid", client.GetHash());
    model.Yw("purchasetaxcode", client.Translate("PurchaseTaxCodeName"));
    model.Yw("purchasetaxcodeid", client.Translate("PurchaseTaxCodeId"));

    // IsActive is mapped: '0' gives 'false', '1' gives 'true', and any other text is copied as
    // read.
    skip = !client.Translate("IsActive").Equals("0");
    if (!skip) {
        model.Yw("isactive", "false");
    } else {
        skip = !client.Translate("IsActive").Equals("1");
        if (!skip) {
            model.Yw("isactive", "true");
        } else {
            model.Yw("isactive", client.Translate("IsActive") ?? "");
        }
    }

    // The barcode is read under BarCodeValue, without the 'BarCode.' prefix used when it was sent.
    model.Yw("barcode", client.Translate("BarCodeValue"));
    model.Yw("istaxincluded", client.Translate("TaxIncluded") ?? "");
    // averagecost, quantityonorder and quantityonsalesorder are output only; MapItemRequest sends
    // no value for them.
    model.Yw("averagecost", client.Translate("InventoryAverageCost") ?? "");
    model.Yw("purchasecost", client.GetHint());
    model.Yw("purchasedate", client.GetFlag());
    model.Yw("purchasedescription", client.GetStatus());
    model.Yw("assetaccount", client.GetRemark());
    model.Yw("assetaccountid", client.GetDetail());
    model.Yw("COGSaccount", client.GetExtra());
    model.Yw("COGSaccountid", client.GetComment());
    model.Yw("expenseaccount", client.GetCategory());
    model.Yw("expenseaccountid", client.GetKind());
    model.Yw("preferredvendor", client.GetRegion());
    model.Yw("preferredvendorid", client.GetGroup());
    model.Yw("quantityonhand", client.GetLabel());
    model.Yw("reorderpoint", client.GetTitle());
    model.Yw("pricepercent", client.GetTarget());
    model.Yw("quantityonorder", client.Translate("InventoryQuantityOnOrder"));
    model.Yw("quantityonsalesorder", client.Translate("InventoryQuantityOnSalesOrder"));

    skip = StringUtil.wG(client.Translate("InventoryDate"));
    if (!skip) {
        model.Yw("inventorydate", client.Translate("InventoryDate"));
    }

    model.Yw("partnumber", client.Translate("PartNumber"));
    model.Yw("paymentmethodname", client.Translate("PaymentMethodName"));
    model.Yw("paymentmethodid", client.Translate("PaymentMethodId"));
    model.Yw("taxrate", client.Translate("TaxRate"));
    model.Yw("taxvendorname", client.Translate("TaxVendorName"));
    model.Yw("taxvendorid", client.Translate("TaxVendorId"));
    model.Yw("specialitemtype", client.Translate("SpecialItemType"));
    model.Yw("assetacquiredas", client.Translate("AssetAcquiredAs"));
    model.Yw("vendororpayeename", client.Translate("VendorOrPayeeName"));
    model.Yw("salesexpense", client.Translate("SalesExpense"));

    // The same '0'/'1' to 'false'/'true' mapping as IsActive, applied to IsPrintItemsInGroup.
    skip = !client.Translate("IsPrintItemsInGroup").Equals("0");
    if (!skip) {
        model.Yw("IsPrintItemsInGroup", "false");
    } else {
        skip = !client.Translate("IsPrintItemsInGroup").Equals("1");
        if (!skip) {
            model.Yw("IsPrintItemsInGroup", "true");
        } else {
            model.Yw("IsPrintItemsInGroup", client.Translate("IsPrintItemsInGroup") ?? "");
        }
    }

    model.Yw("assetdescription", client.Translate("AssetDescription"));
    model.Yw("assetlocation", client.Translate("AssetLocation"));
    model.Yw("assetponumber", client.Translate("AssetPONumber"));
    model.Yw("assetserialnumber", client.Translate("AssetSerialNumber"));
    model.Yw("assetwarrantyexpires", client.Translate("AssetWarrantyExpires"));
    model.Yw("assetnotes", client.Translate("AssetNotes"));
    model.Yw("assetnumber", client.Translate("AssetNumber"));
    model.Yw("assetcostbasis", client.Translate("AssetCostBasis"));
    model.Yw("assetdepreciation", client.Translate("AssetDepreciation"));
    model.Yw("assetbookvalue", client.Translate("AssetBookValue"));
    model.Yw("unitofmeasure", client.Translate("UnitOfMeasureName"));
    model.Yw("unitofmeasureid", client.Translate("UnitOfMeasureId"));
    // editsequence and sublevel are output only, read back by Translate name with no matching
    // input in MapItemRequest.
    model.Yw("editsequence", client.Translate("EditSequence"));
    model.Yw("sublevel", client.Translate("Sublevel"));

    skip = StringUtil.wG(client.Translate("TimeCreated"));
    if (!skip) {
        model.Yw("timecreated", client.Translate("TimeCreated"));
    }

    skip = StringUtil.wG(client.Translate("TimeModified"));
    if (!skip) {
        model.Yw("timemodified", client.Translate("TimeModified"));
    }

    itemCount = client.GetEntryCount();
    // itemcount reports the entry-list count, turned into text by concatenation, so 3 becomes '3'.
    model.Yw("itemcount", itemCount + "");

    // Custom field output is taken from GetHost, the same text LogResponse records as the
    // response.
    AddCustomFieldsFromXml(model, client.GetHost());
    }

    /// <summary>
    /// Writes the line lists. Revision 11 walks the item list with id and name; every other
    /// revision walks the entry list and adds quantity, matching the split MapItemRequest uses when
    /// filling them. When perLine is true each line also gets the full item columns, rows@next and
    /// a closing model.Ps call; when false the values are only written and the caller closes the
    /// row.
    /// </summary>
    private void WriteLineItems(IDocumentModel model, ClientProxy client, bool perLine, string nextRow) {
    int i;

    bool skip = !(client.GetRevision() == 11);
    if (!skip) {
        for (i = 0; i < client.GetItemCount(); i++) {
            // The same '#'-suffixed names are written on every pass; in per-line mode model.Ps
            // closes each pass before the next line's values are written.
            model.Yw("lineitemid#", client.GetItemKey(i));
            model.Yw("lineitemname#", client.GetItemValue(i));
            skip = !perLine;
            if (!skip) {
                this.WriteItemColumns(model, client);
                model.Yw("rows@next", nextRow);
                model.Ps();
            }
        }
    } else {
        for (i = 0; i < client.GetEntryCount(); i++) {
            model.Yw("lineitemid#", client.GetEntryKey(i));
            model.Yw("lineitemname#", client.GetEntryValue(i));
            // Only the entry list carries a quantity, so lineitemquantity is written only in this
            // branch.
            model.Yw("lineitemquantity#", client.GetEntryAlias(i));
            skip = !perLine;
            if (!skip) {
                this.WriteItemColumns(model, client);
                model.Yw("rows@next", nextRow);
                model.Ps();
            }
        }
    }
    }

    /// <summary>
    /// When StringUtil.wG returns false for logfile, builds a request message: mode 1 gives 'Update
    /// request:' plus GetUrl, mode 0 'Add request:' plus GetUrl, and any other mode the
    /// StringUtil.mL result for this object followed by ' request sent'. Each line ends in CRLF.
    /// </summary>
    protected internal void LogRequest(IDocumentModel model, ClientProxy client) {
    string logfile = model.Yh("logfile");
    bool skip = StringUtil.wG(logfile);

    if (!skip) {
        string message = "";

        skip = !(GetQbXmlMode() == 1);
        if (!skip) {
            message = message + "Update request:" + "\r\n" + client.GetUrl() + "\r\n";
        } else {
            skip = !(GetQbXmlMode() == 0);
            if (!skip) {
                message = message + "Add request:" + "\r\n" + client.GetUrl() + "\r\n";
            } else {
                message = message + StringUtil.mL(this) + " request sent" + "\r\n";
            }
        }

        // The message goes to Logger.I(logfile).e with 3 as its first argument and one extra
        // leading CRLF.
        Logger.I(logfile).e(3, "\r\n" + message);
    }
    }

    /// <summary>
    /// Sends the GetHost text under a 'Response:' header the same way, when StringUtil.wG returns
    /// false for logfile; MapOutputToRows calls this before mapping.
    /// </summary>
    protected internal void LogResponse(IDocumentModel model, ClientProxy client) {
    string logfile = model.Yh("logfile");
    bool skip = StringUtil.wG(logfile);
    if (!skip) {
        Logger.I(logfile).e(3, "\r\nResponse:\r\n" + client.GetHost());
    }
    }

    /// <summary>
    /// Static text listing the input names, each with a description and, for some, allowed values.
    /// Per-line names carry a '#' suffix and are read by index in MapItemRequest; the item_behavior
    /// values are the exact upper-case strings it compares.
    /// </summary>
    public static string InputSpecification = "<input name=isactive                  desc='Boolean indicating whether this item is active or not.' />" +
    "<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
    "<input name=parentname                desc='The Parent name of the item if this item is a subitem.'/>" +
    "<input name=datesold                  desc='Indicates Date asset was sold.'/>" +
    "<input name=totalvalue                desc='The total value of this inventory item.'/>" +
    "<input name=pricepercent              desc='A price percent for this item.'/>" +
    "<input name=description               desc='A description of the item.'/>" +
    "<input name=price                     desc='The price for the item. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
    "<input name=taxcode                   desc='Whether this item is taxable (TAX or NON).'/>" +
    "<input name=taxcodeid                 desc='Whether this item is taxable (TAX or NON).'/>" +
    "<input name=purchasetaxcode           desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/>" +
    "<input name=purchasetaxcodeid         desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/>" +
    "<input name=purchasecost              desc='Purchase cost for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
    "<input name=purchasedescription       desc='Purchase description for this item.'/>" +
    "<input name=purchasedate              desc='Indicates Date asset was purchased.'/>" +
    "<input name=expenseaccount            desc='Expense account for this item.'/>" +
    "<input name=preferredvendor           desc='Preferred vendor for this item.'/>" +
    "<input name=quantityonhand            desc='Quantity in stock for this item (if this is an inventory item).'/>" +
    "<input name=reorderpoint              desc='Quantity that the user will get reminded to reorder this item (if this is an inventory item).'/>" +
    "<input name=partnumber                desc='The manufacturer&apos;s Part Number for the Item. This property requires QBXML Version 7.0 or higher and is only applicable to Inventory and Non-Inventory item types.'/>" +
    "<input name=inventorydate             desc='The date when the item was converted into an inventory item.'/>" +
    "<input name=paymentmethodname         desc='The method of payment, i.e., Check, Credit Card, etc.'/>" +
    "<input name=paymentmethodid           desc='The method of payment, i.e., Check, Credit Card, etc.'/>" +
    "<input name=taxrate                   desc='The percentage rate of tax.'/>" +
    "<input name=taxvendorname             desc='The VENDOR or tax agency to whom taxes are due.'/>" +
    "<input name=taxvendorid               desc='The VENDOR or tax agency to whom taxes are due.'/>" +
    "<input name=specialitemtype           desc='The type of the item when Item Type is Unknown. Calling Add on such an item will result in an error, however Get or GetByName can get any item without causing an error.'/>" +
    "<input name=assetacquiredas           desc='Indicates whether this item was new or used when the business acquired it. If AssetAcquiredAs is left blank, it will not be sent in the request.' values='New,Old'/>" +
    "<input name=barcode                   desc='The barcode value for an item.'" +
    "<input name=IsPrintItemsInGroup       desc='If true, a list of this group&apos;s individual items their amounts will appear on printed forms.'" +
    "<input name=vendororpayeename         desc='Name of the vendor from whom this asset was purchased.'/>" +
    "<input name=salesexpense              desc='Any expenses that were incurred during the sale of a fixed asset. This is only applicable if the asset has been sold. '/>" +
    "<input name=assetdescription          desc='Description of the asset.'/>" +
    "<input name=assetlocation             desc='Where the asset is located or has been placed into service.'/>" +
    "<input name=assetponumber             desc='The purchase order number associated with this asset.'/>" +
    "<input name=assetserialnumber         desc='The serial number of the asset.'/>" +
    "<input name=assetwarrantyexpires      desc='The date when the warranty for this asset expires.'/>" +
    "<input name=assetnotes                desc='Additional information about the asset.'/>" +
    "<input name=assetnumber               desc='The number used by the QuickBooks Fixed Asset Manager to identify this asset.'/>" +
    "<input name=assetcostbasis            desc='The total cost of the fixed asset. This can include the cost of improvements or repairs. This amount is used to figure depreciation.'/>" +
    "<input name=assetdepreciation          desc='The amount the fixed asset has lost in value since it was purchased, as of the end of the year.'/>" +
    "<input name=assetbookvalue            desc='A reasonable estimate of the sales value of the fixed asset, as of the end of the year.'/>" +
    "<input name=unitofmeasure             desc='Name of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/>" +
    "<input name=unitofmeasureid           desc='Id of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/>" +
    "<input name=lineitemid#               desc='Id of the Line Item.' />" +
    "<input name=lineitemname#             desc='Name of the Line Item.' />" +
    "<input name=lineitemquantity#         desc='Quantity of the Line Item indicated by ItemName or ItemId.' />" +
    "<input name=item_behavior#            desc='The behavior for the Line Item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>"
    ;

    /// <summary>
    /// Static text listing the output names written by WriteItemColumns and WriteLineItems, ending
    /// with the inherited QbRequestWriter.CustomFieldOutputSpec text appended after the line-item
    /// names.
    /// </summary>
    public static string OutputSpecification = "<output name=id                         desc='The item ID.'/>" +
    "<output name=parentname               desc='The parent name of the item if this item is a subitem.'/>" +
    "<output name=name                     desc='The name of the item.'/>" +
    "<output name=fullname                 desc='Full item name (i.e parentname:name if this item is a subitem).'/>" +
    "<output name=type                     desc='The type of item.'/>" +
    "<output name=isactive                 desc='Whether this item is active or not.'/>" +
    "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
    "<output name=datesold                 desc='Indicates Date asset was sold.'/>" +
    "<output name=pricepercent             desc='A price percent for this item.'/>" +
    "<output name=description              desc='A description of the item.'/>" +
    "<output name=price                    desc='The price for the item.'/>" +
    "<output name=account                  desc='Account name this item is associated with.'/>" +
    "<output name=barcode                  desc='The barcode value for an item.'" +
    "<output name=taxcode                  desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
    "<output name=taxcodeid                desc='This is a reference to a sales tax code predefined within QuickBooks.'/>" +
    "<output name=purchasetaxcode          desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/>" +
    "<output name=purchasetaxcodeid        desc='This is a reference to a purchase tax code predefined within QuickBooks. Only available in international versions of QuickBooks.'/>" +
    "<output name=averagecost              desc='The average purchase cost for this inventory item.'/>" +
    "<output name=purchasecost             desc='Purchase cost for this item.'/>" +
    "<output name=purchasedescription      desc='Purchase description for this item.'/>" +
    "<output name=purchasedate             desc='Indicates Date asset was purchased.'/>" +
    "<output name=assetaccount             desc='Inventory asset account for this item if it is an inventory item.'/>" +
    "<output name=COGSaccount              desc='Cost of Goods Sold account for this item.'/>" +
    "<output name=expenseaccount           desc='Expense account for this item.'/>" +
    "<output name=preferredvendor          desc='Preferred vendor for this item.'/>" +
    "<output name=quantityonhand           desc='Quantity in stock for this inventory item.'/>" +
    "<output name=reorderpoint             desc='Quantity that the user will get reminded to reorder this inventory item.'/>" +
    "<output name=partnumber               desc='The manufacturer&apos;s Part Number for the Item. This property requires QBXML Version 7.0 or higher and is only applicable to Inventory and Non-Inventory item types.'/>" +
    "<output name=quantityonorder          desc='The number of these items that have been ordered from vendors, but not received.'/>" +
    "<output name=quantityonsalesorder     desc='The number of these items that have been ordered by customers, but not delivered.'/>" +
    "<output name=inventorydate            desc='The date when the item was converted into an inventory item.'/>" +
    "<output name=paymentmethodname        desc='The method of payment, i.e., Check, Credit Card, etc.'/>" +
    "<output name=paymentmethodid          desc='The method of payment, i.e., Check, Credit Card, etc.'/>" +
    "<output name=taxrate                  desc='The percentage rate of tax.'/>" +
    "<output name=taxvendorname            desc='The VENDOR or tax agency to whom taxes are due.'/>" +
    "<output name=taxvendorid              desc='The VENDOR or tax agency to whom taxes are due.'/>" +
    "<output name=specialitemtype          desc='The type of the item when Item Type is Unknown. Calling Add on such an item will result in an error, however Get or GetByName can get any item without causing an error.'/>" +
    "<output name=assetacquiredas          desc='Indicates whether this item was new or used when the business acquired it. If AssetAcquiredAs is left blank, it will not be sent in the request.' values='New,Old'/>" +
    "<output name=IsPrintItemsInGroup      desc='If true, a list of this group&apos;s individual items their amounts will appear on printed forms.'" +
    "<output name=vendororpayeename        desc='Name of the vendor from whom this asset was purchased.'/>" +
    "<output name=salesexpense             desc='Any expenses that were incurred during the sale of a fixed asset. This is only applicable if the asset has been sold. '/>" +
    "<output name=assetdescription         desc='Description of the asset.'/>" +
    "<output name=assetlocation            desc='Where the asset is located or has been placed into service.'/>" +
    "<output name=assetponumber            desc='The purchase order number associated with this asset.'/>" +
    "<output name=assetserialnumber        desc='The serial number of the asset.'/>" +
    "<output name=assetwarrantyexpires     desc='The date when the warranty for this asset expires.'/>" +
    "<output name=assetnotes               desc='Additional information about the asset.'/>" +
    "<output name=assetnumber              desc='The number used by the QuickBooks Fixed Asset Manager to identify this asset.'/>" +
    "<output name=assetcostbasis           desc='The total cost of the fixed asset. This can include the cost of improvements or repairs. This amount is used to figure depreciation.'/>" +
    "<output name=assetdepreciation        desc='The amount the fixed asset has lost in value since it was purchased, as of the end of the year.'/>" +
    "<output name=assetbookvalue           desc='A reasonable estimate of the sales value of the fixed asset, as of the end of the year.'/>" +
    "<output name=unitofmeasure            desc='Name of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/>" +
    "<output name=unitofmeasureid          desc='Id of the units that the item is measured in. Requires QBXML Version 7.0 or higher.'/>" +
    "<output name=timecreated              desc='The time the item was created.'/>" +
    "<output name=timemodified             desc='The time the item was modified.'/>" +
    "<output name=sublevel                 desc='The number of ancestors this Item has.'/>" +
    "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
    "<output name=itemcount                desc='The number of line items associated with the item.' />" +
    "<output name=lineitemid#              desc='Id of the Line Item.' />" +
    "<output name=lineitemname#            desc='Name of the Line Item.' />" +
    "<output name=lineitemquantity#        desc='Quantity of the Line Item indicated by ItemName or ItemId.' />" +
    QbRequestWriter.CustomFieldOutputSpec;
    }
}
