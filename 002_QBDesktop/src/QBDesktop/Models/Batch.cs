/*
 * Data shapes for batches: one batch's key, name, date, transaction count and total, and a result
 * carrying a list of batches with query result information, both created non-null.
 */
using System;
using System.Collections.Generic;

namespace QBDesktop.Models
{
    public class Batch
    {
        public int BatchKey { get; set; }
        public string BatchName { get; set; }
        public DateTime BatchDate { get; set; }
        public int TransactionCount { get; set; }
        public decimal BatchTotal { get; set; }
    }

    public class BatchGetResult
    {
        public QueryResult ResultInformation { get; set; } = new QueryResult();
        public List<Batch> Batches { get; set; } = new List<Batch>();
    }
}
