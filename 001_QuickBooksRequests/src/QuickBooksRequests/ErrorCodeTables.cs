/*
 * Static string-to-code lookup tables shared across the process; all four are null until something
 * assigns them.
 */
using System.Collections.Generic;

namespace QuickBooksRequests
{
  internal sealed class ErrorCodeTables
  {
    internal static Dictionary<string, int> ProtocolCodes;
    internal static Dictionary<string, int> StatusCodes;
    internal static Dictionary<string, int> ErrorCodes;
    internal static Dictionary<string, int> HandshakeCodes;
  }
}
