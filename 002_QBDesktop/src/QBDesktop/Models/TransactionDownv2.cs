/*
 * A batch of downloaded transactions with its result information, its list starting empty rather
 * than null; fileIO.archiveErrorData writes whole batches to the error log. Each TransactionDown
 * holds one posting's GL date, customer, amount, payment method, class, memo and income key, plus
 * a success code, integration date, entity type and ID, and error message.
 */
using System;
using System.Collections.Generic;

namespace QBDesktop.Models
{
    public class TransactionDownv2
    {
        public QueryResult ResultInformation { get; set; } = new QueryResult();
        public List<TransactionDown> Transactions { get; set; } = new List<TransactionDown>();
    }

    public class TransactionDown
    {
        public DateTime qbGLDate { get; set; }
        public string qbCustomerKey { get; set; }
        public decimal donationAmount { get; set; }
        public string qbPaymentMethodKey { get; set; }
        public string qbclassName { get; set; }
        public string memo { get; set; }
        public string qbIncomeKey { get; set; }
        public int successCode { get; set; }
        public string integrationDate { get; set; }
        public string entityType { get; set; }
        public string entityID { get; set; }
        public string errorMessage { get; set; }
    }
}
