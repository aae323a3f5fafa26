/*
 * Declares empty interfaces that each extend IWarningSink and add no members, so they differ only
 * as type names. An owner that implements any of them can be assigned to QbConnection.Notifier,
 * which is typed IWarningSink, and then receives its OnWarning and OnProgress calls.
 */
namespace QuickBooksRequests {
	// The owners of the qbXML components. A component built with one of these as its owner
	// sends its events (errors, warnings, status, SSL) to it through QbConnection.Notifier.

	internal interface AdjustInventoryComponent : IWarningSink { }

	/// <summary>
	/// BaseEntryProxy and BaseEntryProxyAlt have the same shape but are distinct types, so
	/// implementing one does not make a class the other.
	/// </summary>
	internal interface BaseEntryProxy : IWarningSink { }

	internal interface BaseEntryProxyAlt : IWarningSink { }

	internal interface BillPaymentState : IWarningSink { }

	internal interface BillState : IWarningSink { }

	internal interface CheckState : IWarningSink { }

	internal interface CompanyState : IWarningSink { }

	internal interface CreditMemoState : IWarningSink { }

	internal interface DepositData : IWarningSink { }

	internal interface EmployeeData : IWarningSink { }

	internal interface EstimateContext : IWarningSink { }

	internal interface IClientBase : IWarningSink { }

	internal interface IConfigBase : IWarningSink { }

	internal interface ICounterBase : IWarningSink { }

	internal interface IEntryListBase : IWarningSink { }

	internal interface IFlagBase : IWarningSink { }

	internal interface IItemBase : IWarningSink { }

	internal interface InvoiceContext : IWarningSink { }

	internal interface IRecordBridge : IWarningSink { }

	internal interface IServerBase : IWarningSink { }

	/// <summary>
	/// IServerCallbacks declares no callbacks of its own; everything an implementer must provide
	/// comes from IWarningSink.
	/// </summary>
	internal interface IServerCallbacks : IWarningSink { }

	internal interface ISessionBridge : IWarningSink { }

	internal interface ISessionClient : IWarningSink { }

	internal interface NodeBase : IWarningSink { }

	internal interface ProfileBase : IWarningSink { }

	internal interface SettingsBase : IWarningSink { }
}
