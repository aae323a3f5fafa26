using System.Collections.Generic;

namespace QuickBooksRequests {
    /// <summary>LIFO stack of operands and operators for the WHERE-clause precedence parser.</summary>
    internal class OperandStack<T> : Stack<T> {
    }
}
