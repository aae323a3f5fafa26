/*
 * Builds two static lookups on first use and reuses them afterward. One is a set of three reserved
 * words, matched by lowercasing the input word. The other is an array of command separators
 * holding only "=".
 */
using System;
using System.Collections.Generic;

namespace QuickBooksRequests {
internal sealed class SqlKeywords {
  private static string[] separators;
  private static Dictionary<string, bool> reservedWords;

  public static bool Enabled = true;

  public static bool IsReservedWord(String word) {
    if (reservedWords == null) {
      reservedWords = new Dictionary<string, bool>();
      reservedWords.Add("transactions", true);
      reservedWords.Add("assignedid", true);
      reservedWords.Add("limit", true);
    }

    // The stored keys are lowercase, so "LIMIT" and "Limit" both match.
    return reservedWords.ContainsKey(word.ToLower());
  }

  public static string[] GetCommandSeparators() {
    if (separators == null) {
      List<string> operatori = new List<string>();
      
      operatori.Add("=");

      separators = operatori.ToArray();
    }
    return separators;
  }
}
}
