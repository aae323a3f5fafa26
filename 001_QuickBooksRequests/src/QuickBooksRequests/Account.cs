/*
 * Holds one account record as strings and small integer codes, with a setter and a getter per
 * value. Some setters normalize input before storing it: timestamps and dates go through
 * DateField, and bank, routing and phone numbers go through DollarAmount. Both conversions use
 * private helpers that build a throwaway field, assign the text and read it back. Integer codes
 * are range-checked and rejected with error code 104. Balance amount and balance reference clear
 * each other, as do debit and credit.
 */
using System;

namespace QuickBooksRequests {
internal sealed class Account : System.ICloneable {
	private string createTime;
	private string modifyTime;
	private int activeStatus;
	private string fullName;
	private string description;
	private string accountNumber;
	private string parentRef;
	private string parentFullName;
	private string bankNumber;
	private string routingNumber;
	private string phoneNumber;
	private string balanceDate;
	private string originDate;
	private string streetAddress;
	private string cityName;
	private string stateName;
	private string postalCode;
	private string countryName;
	private string balanceAmount;
	private string balanceRef;
	private string debitAmount;
	private string creditAmount;
	private string currencyName;
	private string lastSyncTime;
	private string externalId;
	private string taxLineId;
	private string taxLineName;
	private int paidStatus;
	private int accountType = 0;
	private int itemType = 0;

	/// <summary>
	/// Reset runs from the constructor, so every string field starts as "" rather than null and
	/// every code starts at 0.
	/// </summary>
	public Account() {
		Reset();
	}

	/// <summary>
	/// A memberwise copy is enough here because every field is a string or an int. Strings are
	/// immutable and ints are copied by value, so the setters on a clone never change the original.
	/// </summary>
	public object Clone() {
		object copy = MemberwiseClone();
		return copy;
	}

	public void Reset() {
		createTime = "";
		modifyTime = "";
		activeStatus = 0;
		fullName = "";
		description = "";
		accountNumber = "";
		parentRef = "";
		parentFullName = "";
		bankNumber = "";
		routingNumber = "";
		phoneNumber = "";
		balanceDate = "";
		originDate = "";
		streetAddress = "";
		cityName = "";
		stateName = "";
		postalCode = "";
		countryName = "";
		balanceAmount = "";
		balanceRef = "";
		debitAmount = "";
		creditAmount = "";
		paidStatus = 0;
		currencyName = "";
		itemType = 0;
		lastSyncTime = "";
		externalId = "";
		accountType = 0;
		taxLineId = "";
		taxLineName = "";
	}

	public void SetExternalId(string value) {
		externalId = value;
	}

	public void SetLastSyncTime(string value) {
		// A value already shaped like yyyy-MM-ddTHH:mm:ss (19 characters, 'T' at index 10) is
		// stored unchanged. So is that shape plus a +hh:mm offset (25 characters, ':' at index
		// 22). Anything else is reformatted through DateField. The value must not be null, because
		// Length is read before any other test.
		if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':')) {
			lastSyncTime = value;
		} else {
			lastSyncTime = FormatDate(value);
		}
	}

	public void SetCreateTime(string value) {
		// Uses the same shape test as SetLastSyncTime before falling back to DateField.
		if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':')) {
			createTime = value;
		} else {
			createTime = FormatDate(value);
		}
	}

	public void SetModifyTime(string value) {
		// Uses the same shape test as SetLastSyncTime before falling back to DateField.
		if ((value.Length == 19 && value[10] == 'T') || (value.Length == 25 && value[10] == 'T' && value[22] == ':')) {
			modifyTime = value;
		} else {
			modifyTime = FormatDate(value);
		}
	}

	public void SetOriginDate(string value) {
		// Always reformats through DateField, unlike SetOriginDateText, which stores the given
		// text as it is.
		originDate = FormatDate(value);
	}

	public void SetBalanceDate(string value) {
		balanceDate = FormatDate(value);
	}

	public void SetOriginDateText(string value) {
		originDate = value;
	}

	public void SetBalanceDateText(string value) {
		balanceDate = value;
	}

	public void SetActiveStatus(int value) {
		// Accepts 0 through 3. Any other value throws before the assignment, so the stored status
		// keeps its old value.
		if (value < 0 || value > 3) {
			throw new QuickBooksException(104, "Illegal value for ActiveStatus");
		}
		activeStatus = value;
	}

	public void SetFullName(string value) {
		fullName = value;
	}

	public void SetDescription(string value) {
		description = value;
	}

	public void SetAccountNumber(string value) {
		accountNumber = value;
	}

	public void SetParentRef(string value) {
		parentRef = value;
	}

	public void SetParentFullName(string value) {
		parentFullName = value;
	}

	public void SetBankNumber(string value) {
		// What is stored is whatever DollarAmount.GetValue returns for this text, not the raw
		// input. The routing and phone number setters below work the same way.
		bankNumber = FormatAmount(value);
	}

	public void SetRoutingNumber(string value) {
		routingNumber = FormatAmount(value);
	}

	public void SetPhoneNumber(string value) {
		phoneNumber = FormatAmount(value);
	}

	public void SetStreetAddress(string value) {
		streetAddress = value;
	}

	public void SetCityName(string value) {
		cityName = value;
	}

	public void SetStateName(string value) {
		stateName = value;
	}

	public void SetPostalCode(string value) {
		postalCode = value;
	}

	public void SetCountryName(string value) {
		countryName = value;
	}

	public void SetBalanceAmount(string value) {
		// Clearing the reference here, and the amount in SetBalanceRef, means these setters never
		// leave both filled.
		balanceRef = "";
		balanceAmount = value;
	}

	public void SetBalanceRef(string value) {
		balanceAmount = "";
		balanceRef = value;
	}

	public void SetDebitAmount(string value) {
		// Debit and credit clear each other the same way: SetDebitAmount("5") empties creditAmount
		// even if it held a value.
		debitAmount = value;
		creditAmount = "";
	}

	public void SetCreditAmount(string value) {
		debitAmount = "";
		creditAmount = value;
	}

	public void SetPaidStatus(int value) {
		if (value < 0 || value > 3) {
			throw new QuickBooksException(104, "Illegal value for PaidStatus");
		}
		paidStatus = value;
	}

	public void SetCurrencyName(string value) {
		currencyName = value;
	}

	public void SetItemType(int value) {
		// Accepts 0 through 11, since the test is >= 12. Unlike the other range checks in this
		// class, it throws SdkException rather than QuickBooksException.
		if (value < 0 || value >= 12) {
			throw new SdkException(104, "Illegal value for ItemType.");
		}
		itemType = value;
	}

	public void SetTaxLineId(string value) {
		taxLineId = value;
	}

	public void SetTaxLineName(string value) {
		taxLineName = value;
	}

	public void SetAccountType(int value) {
		// Accepts 0 through 16, exactly the codes GetAccountTypeName distinguishes.
		if (value < 0 || value >= 17) {
			throw new QuickBooksException(104, "Illegal value for this AccountType");
		}
		accountType = value;
	}

	public string GetCreateTime() {
		return createTime;
	}

	public string GetModifyTime() {
		return modifyTime;
	}

	public int GetActiveStatus() {
		return activeStatus;
	}

	public string GetFullName() {
		return fullName;
	}

	public string GetDescription() {
		return description;
	}

	public string GetAccountNumber() {
		return accountNumber;
	}

	public string GetParentRef() {
		return parentRef;
	}

	public string GetParentFullName() {
		return parentFullName;
	}

	public string GetBankNumber() {
		return bankNumber;
	}

	public string GetRoutingNumber() {
		return routingNumber;
	}

	public string GetPhoneNumber() {
		return phoneNumber;
	}

	public string GetBalanceDate() {
		return balanceDate;
	}

	public string GetOriginDate() {
		return originDate;
	}

	public string GetStreetAddress() {
		return streetAddress;
	}

	public string GetCityName() {
		return cityName;
	}

	public string GetStateName() {
		return stateName;
	}

	public string GetPostalCode() {
		return postalCode;
	}

	public string GetCountryName() {
		return countryName;
	}

	public string GetBalanceAmount() {
		return balanceAmount;
	}

	public string GetBalanceRef() {
		return balanceRef;
	}

	public string GetDebitAmount() {
		return debitAmount;
	}

	public string GetCreditAmount() {
		return creditAmount;
	}

	public int GetPaidStatus() {
		return paidStatus;
	}

	public string GetCurrencyName() {
		return currencyName;
	}

	public int GetItemType() {
		return itemType;
	}

	public string GetExternalId() {
		return externalId;
	}

	public string GetLastSyncTime() {
		return lastSyncTime;
	}

	public int GetAccountType() {
		return accountType;
	}

	public string GetTaxLineId() {
		return taxLineId;
	}

	public string GetTaxLineName() {
		return taxLineName;
	}

	private string FormatDate(string value) {
		// A new DateField per call keeps no formatting state between setters.
		DateField date = new DateField();
		date.SetValue(value);
		return date.GetValue();
	}

	private string FormatAmount(string value) {
		DollarAmount amount = new DollarAmount();
		amount.SetAmount(value);
		return amount.GetValue();
	}

	public string GetAccountTypeName() {
		// The cases are not in numeric order: 16 sits between 10 and 11. So 16 returns
		// "NonPosting" and 11 returns "OtherAsset". Code 0, the value after Reset, reaches the
		// default branch and yields an empty string.
		switch (GetAccountType()) {
		case 1:
			return "AccountsPayable";
		case 2:
			return "AccountsReceivable";
		case 3:
			return "Bank";
		case 4:
			return "CostOfGoodsSold";
		case 5:
			return "CreditCard";
		case 6:
			return "Equity";
		case 7:
			return "Expense";
		case 8:
			return "FixedAsset";
		case 9:
			return "Income";
		case 10:
			return "LongTermLiability";
		case 16:
			return "NonPosting";
		case 11:
			return "OtherAsset";
		case 12:
			return "OtherCurrentAsset";
		case 13:
			return "OtherCurrentLiability";
		case 14:
			return "OtherExpense";
		case 15:
			return "OtherIncome";
		default:
			return "";
		}
	}
}
}
