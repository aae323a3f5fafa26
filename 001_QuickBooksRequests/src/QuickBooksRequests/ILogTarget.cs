/*
 * Logs an exception, a plain message, or a message under a category.
 */
using System;

namespace QuickBooksRequests
{
  internal interface ILogTarget
  {
    void Log(Exception ex);
    void Log(string message);
    void Log(string category, string message);
  }
}
