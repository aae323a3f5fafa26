/*
 * Splits a connection string into key/value pairs, one pair per ParseNextPair call, and each call
 * resumes at the position left by the previous one. A character-level state machine in d reads a
 * key up to '=' and then a bare, double-quoted or single-quoted value up to ';'. Text gathers in a
 * shared buffer that TrimKey and TrimValue turn into strings. Syntax errors are thrown as
 * ConnectionStringException errors that carry the current index.
 */
using System;

namespace QuickBooksRequests
{
  internal class ConnectionStringParser
  {
    private String connectionString;
    /// <summary>
    /// Index of the next unread character. It only moves forward, so the pairs come out in order
    /// from a single instance.
    /// </summary>
    private int position;
    private TextBuilder buffer;

    public ConnectionStringParser(String cs)
    {
      if (cs == null)
        throw ErrorFactory.i("ConnectionStringException", "The connection string is invalid.");

      connectionString = cs;
      position = 0;
      buffer = new TextBuilder();
    }
    
    public NameValuePair ParseNextPair()
    {
      // Null means the whole string has been consumed.
      if (position >= connectionString.Length)
        return null;   // EoS

      var ki = new NameValuePair();

      buffer.I(0);
      // States: 1 before a key, 2 in a key, 3 after '=', 4 before a value, 5 in a bare value, 6
      // and 8 inside double and single quotes, 7 and 9 just after a quote, 10 after a quoted
      // value, 11 after a null character.
      var d = 1;
      char c = '\0';
      int num = connectionString.Length;
      bool done = false;
      while (!done && position < num)
      {
        c = connectionString[position];
        switch (d)
        {
          case 1:
            if (';' != c && !char.IsWhiteSpace(c))
            {
              if ('\0' == c)
                d = 11;
              else
              {
                if ('=' != c)
                {
                  d = 2;
                  buffer.PL(c);
                }
                else
                  d = 3;
              }
            }
            break;
          case 2:
            if ('=' != c)
            {
              buffer.PL(c);
            }
            else
              d = 3;
            break;
          case 3:
            if ('=' != c)
            {
              ki.name = TrimKey(buffer);
              if (ki.name == null || ki.name.Length == 0)
                throw ErrorFactory.i("ConnectionStringException", 
                  "Invalid connection string syntax at index: {0}", position);
              if (!IsValidKey(ki.name))
                throw ErrorFactory.i("ConnectionStringException", 
                  "Invalid connection string key name [{0}]", ki.name);
              buffer.I(0);
              // The key is finished, and the same character is then handled by the state-4 block
              // below, so it is not skipped.
              d = 4;
            }
            else
            {
              // A doubled '=' is an escaped literal: for "a==b=c" the key becomes "a=b" and the
              // value "c".
              d = 2;
              buffer.PL('=');
            }
            break;
          case 4:
          case 5:
          case 10:
            break;
          case 6:
            if ('"' == c)
            {
              d = 7;
            }
            else
            {
              if ('\0' == c)
                throw ErrorFactory.i("ConnectionStringException", 
                  "Invalid connection string syntax at index: {0}", position);
              buffer.PL(c);
            }
            break;
          // A quote right after a closing quote is a doubled quote and goes back into the quoted
          // text. Anything else ends the value, kept untrimmed, and the same character falls to
          // state 10.
          case 7:
            if ('"' == c)
            {
              d = 6;
              buffer.PL(c);
            }
            else
            {
              ki.H = TrimValue(buffer, false);
              d = 10;
            }
            break;
          case 8:
            if ('\'' == c)
            {
              d = 9;
            }
            else
            {
              if ('\0' == c)
                throw ErrorFactory.i("ConnectionStringException", 
                  "Invalid connection string syntax at index: {0}", position);
              buffer.PL(c);
            }
            break;
          case 9:
            if ('\'' == c)
            {
              d = 8;
              buffer.PL(c);
            }
            else
            {
              // For 'a''b' the value comes out as a'b.
              ki.H = TrimValue(buffer, false);
              d = 10;
            }
            break;
          case 11:
            if ((int) c != 0 && !char.IsWhiteSpace(c))
              throw ErrorFactory.i("ConnectionStringException", 
                "Invalid connection string syntax at index: {0}", position);
            break;
          default:
            throw ErrorFactory.i("ConnectionStringException", 
              "Invalid connection string syntax at index: {0}", position);
        }
        // A bare value runs up to the next ';', so it cannot contain one.
        if (d == 5)
        {
          if (';' == c)
            done = true;
          else
            buffer.PL(c);
        }
        else if (d == 4)
        {
          // Whitespace before a value is skipped. A ';' or '\0' here ends the pair with ki.H never
          // assigned.
          if ('\'' == c)
          {
            d = 8;
          }
          else if ('"' == c)
          {
            d = 6;
          }
          else if (char.IsWhiteSpace(c))
          {
          }
          else if (';' != c && '\0' != c) 
          {
            d = 5;
            buffer.PL(c);
          }
          else
            done = true;
        }
        else if (d == 10)
        {
          // After a closing quote only whitespace, ';' or a null character may follow.
          if (!char.IsWhiteSpace(c))
          {
            if (';' == c) 
              done = true;
            else if ('\0' == c)
              d = 11;
            else
              throw ErrorFactory.i("ConnectionStringException", 
                "Invalid connection string syntax at index: {0}", position);
          }
        }
        // On ';' the position stays on the separator, and the step after the switch below moves
        // past it.
        if (!done)
          position++;
      }
      switch (d)
      {
        case 1:
        case 4:
        case 11:
          break;
        // The string ended inside a key or inside an unclosed quote.
        case 2:
        case 6:
        case 8:
          throw ErrorFactory.i("ConnectionStringException", 
            "Invalid connection string syntax at index: {0}", position);
        case 3:
          // The string ended right after '=', so only the key is set.
          ki.name = TrimKey(buffer);
          if (ki.name == null || ki.name.Length <= 0)
            throw ErrorFactory.i("ConnectionStringException",
              "Invalid connection string syntax at index: {0}", position);
          break;
        case 5:
          // A bare value is trimmed at both ends and may not end in a quote, so abc' with no
          // opening quote is rejected.
          ki.H = TrimValue(buffer, true);
          char a;
          if (ki.H.Length > 0 && ('\'' == (a = ki.H[ki.H.Length - 1]) || '"' == a))
            throw ErrorFactory.i("ConnectionStringException", 
              "Invalid connection string syntax at index: {0}", position);
          break;
        case 7:
        case 9:
        case 10:
          ki.H = TrimValue(buffer, false);
          break;
        default:
          throw ErrorFactory.i("ConnectionStringException", 
            "Invalid connection string syntax at index: {0}", position);
      }
      if (';' == c && position < connectionString.Length)
        ++position;
      return ki;
    }

    /// <summary>
    /// Removes trailing whitespace only, walking c1 down from a.K(). Leading whitespace never
    /// enters the buffer because state 1 skips it.
    /// </summary>
    private static string TrimKey(TextBuilder a)
    {
      int c1;
      for (c1 = a.K();
        c1 > 0 && char.IsWhiteSpace(a.Q(c1 - 1));
        --c1)
      ;

      return StringUtil.wT(
        TextHelper.e(a, 0, c1));
    }

    /// <summary>
    /// With b true both ends are trimmed. Quoted values pass false, so spaces inside the quotes are
    /// kept.
    /// </summary>
    private static string TrimValue(TextBuilder a, bool b)
    {
      int c1 = a.K();
      int c2 = 0;
      if (b)
      {
        for (; c2 < c1 && char.IsWhiteSpace(a.Q(c2)); ++c2)
        ;

        for (;
          c1 > 0 && char.IsWhiteSpace(a.Q(c1 - 1));
          --c1)
        ;
      }

      return TextHelper.e(a, c2, c1);
    }

    /// <summary>
    /// A key may not start with ';' or whitespace and may not contain a null character.
    /// </summary>
    private static bool IsValidKey(string a)
    {
      return a != null && 0 < a.Length &&
        ';' != a[0] && !char.IsWhiteSpace(a[0]) &&
        -1 == a.IndexOf('\0');
    }
  }
}
