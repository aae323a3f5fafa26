/*
 * Code and message of a service result; LoginWindow treats code "-1" as failure.
 */
namespace QBDesktop.Models
{
    public class QueryResult
    {
        public string ResultCode { get; set; }
        public string ResultMessage { get; set; }
    }
}
