/*
 * Splits a SQL statement string into typed tokens and turns tokens back into SQL text.
 * SqlTokenizer keeps a single character cursor over the statement. ReadToken classifies each token
 * by its first character and records it as the current token, and PeekToken and the Expect methods
 * build on ReadToken. SqlToken carries text, kind and a quoted flag, and compares by value, so
 * shared static instances such as Empty and Placeholder can be tested with Equals. UpdateStatement
 * and UpsertStatement build themselves by pulling tokens from a tokenizer, ExpressionList and
 * RawSqlFragment hold token lists and raw text, and ParserOptions is a set of settings whose mask
 * records which of two flags were set explicitly.
 */
using System;
using System.Data.Common;
using System.Transactions;

namespace QuickBooksRequests
{
  /// <summary>
  /// One lexed token with its text, kind and quoted flag. IsQuoted is set only for delimited
  /// identifiers and quoted literals, and equality and hashing ignore it.
  /// </summary>
  internal class SqlToken
  {
    /// <summary>
    /// Shared instances set up by the static constructor. ReadToken returns Empty both at end of
    /// input and for ';', so callers test IsEmpty to detect the end of a statement.
    /// </summary>
    public static SqlToken Empty;
    public static SqlToken Null;
    public static SqlToken Placeholder;
    public static SqlToken OpenBrace;
    public static SqlToken CloseBrace;

    /// <summary>
    /// Because Equals compares text and kind, any token with empty text and Identifier kind counts
    /// as Empty, and any Identifier token with text "?" counts as Placeholder.
    /// </summary>
    static SqlToken()
    {
      SqlToken.Empty = new SqlToken("", ArgumentKind.Identifier);
      SqlToken.Null = new SqlToken("NULL", ArgumentKind.Null);
      SqlToken.Placeholder = new SqlToken("?", ArgumentKind.Identifier);
      SqlToken.OpenBrace = new SqlToken("{", ArgumentKind.Identifier);
      SqlToken.CloseBrace = new SqlToken("}", ArgumentKind.Identifier);
    }

    public SqlToken(string a, ArgumentKind b)
      : this(a, false, b)
    {
    }

    /// <summary>
    /// The two-argument constructor passes false here, so only the delimited and quoted paths in
    /// SqlTokenizer produce tokens with IsQuoted set.
    /// </summary>
    public SqlToken(string a, bool b, ArgumentKind d)
    {
      this.Kind = d;
      this.Text = a;
      this.IsQuoted = b;
    }

    public ArgumentKind Kind;
    public string Text;
    public bool IsQuoted;

    /// <summary>
    /// p and aew are plain property views over the Text and Kind fields.
    /// </summary>
    public string p
    {
      get { return this.Text; }
      set { this.Text = value; }
    }

    public ArgumentKind aew
    {
      get { return this.Kind; }
      set { this.Kind = value; }
    }

    public bool E()
    {
      return this.IsPlaceholder();
    }

    /// <summary>
    /// Uses value equality, not reference equality, so an ExpressionList (empty text but Collection
    /// kind) is not empty.
    /// </summary>
    public bool IsEmpty()
    {
      bool a = this.Equals((object)SqlToken.Empty);
      return a;
    }

    public override string ToString()
    {
      string a = this.Text;
      return a;
    }

    /// <summary>
    /// True only for an unquoted Identifier whose text matches under TextHelper.W, so a delimited
    /// name such as [SET] never counts as the keyword SET.
    /// </summary>
    public bool MatchesWord(string a)
    {
      bool result;
      bool b = this.Kind != ArgumentKind.Identifier;
      if (!b)
      {
        bool d = !this.IsQuoted;
        if (!d)
        {
          result = false;
        }
        else
        {
          result = TextHelper.W(this.Text, a);
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Same test as MatchesWord, applied to Operator tokens.
    /// </summary>
    public bool MatchesOperator(string a)
    {
      bool result;
      bool b = this.Kind != ArgumentKind.Operator;
      if (!b)
      {
        bool d = !this.IsQuoted;
        if (!d)
        {
          result = false;
        }
        else
        {
          result = TextHelper.W(this.Text, a);
        }
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Seeds 7 and multiplies by 97 before adding each part. Text is lowercased before hashing and
    /// IsQuoted is left out, matching the fields Equals looks at.
    /// </summary>
    public override int GetHashCode()
    {
      int a = 7;
      a = 97 * a + this.Kind.GetHashCode();
      a = 97 * a + this.Text.ToLower().GetHashCode();
      int b = a;
      return b;
    }

    /// <summary>
    /// Accepts either a SqlToken, which must match in both text and kind, or a plain string, which
    /// is compared on text alone whatever the kind. The string form lets callers write
    /// token.Equals("WHERE") or Equals(")") without building a token.
    /// </summary>
    public override bool Equals(object a)
    {
      bool result;
      bool notToken = !(a is SqlToken);
      if (!notToken)
      {
        SqlToken token = (SqlToken)a;
        bool d = TextHelper.W(this.Text, token.Text) && token.Kind == this.Kind;
        result = d;
      }
      else
      {
        bool notString = !(a is string);
        if (!notString)
        {
          string str = (string)a;
          bool f = TextHelper.W(this.Text, str);
          result = f;
        }
        else
        {
          result = false;
        }
      }
      return result;
    }

    public bool IsPlaceholder()
    {
      bool isPlaceholder;
      if (!this.Equals((object)SqlToken.Placeholder))
      {
        isPlaceholder = (this.Kind == ArgumentKind.Identifier && this.Text.StartsWith("@"));
      }
      else
      {
        isPlaceholder = true;
      }
      bool b = isPlaceholder;
      return b;
    }

    public string Render(ReplicationMode a)
    {
      bool flag = this.IsPlaceholder();
      string result;
      if (flag)
      {
        result = a.H() + ((!string.IsNullOrEmpty(this.Text)) ? this.Text.Substring(1) : this.Text);
      }
      else
      {
        result = this.Text;
      }
      return result;
    }
  }

  /// <summary>
  /// Forward-only lexer over one statement string. The position advances one character per
  /// ReadChar, and Rewind steps back exactly one. PeekToken and RestorePosition are the only ways
  /// to jump further back.
  /// </summary>
  internal class SqlTokenizer
  {
    private static string[] Operators;
    private string text;
    private int position;
    private SqlToken current;
    private bool inQuotes;
    private int markedPosition;
    /// <summary>
    /// When true, ReadUntil treats a backslash inside quotes as an ordinary character instead of an
    /// escape.
    /// </summary>
    private bool noEscapes;
    internal int readCount;

    static SqlTokenizer()
    {
      SqlTokenizer.Operators = new string[]
			{
				"+",
				"-",
				"*",
				"/",
				">",
				"<",
				"==",
				">=",
				"<=",
				"!="
			};
    }

    /// <summary>
    /// Backslash escapes stay enabled with this constructor.
    /// </summary>
    public SqlTokenizer(string b)
      : this(b, false)
    {
      this.readCount = 0;
    }

    public SqlTokenizer(string b, bool f)
    {
      this.readCount = 0;
      this.text = b;
      this.position = 0;
      this.markedPosition = 0;
      this.current = SqlToken.Empty;
      this.noEscapes = f;
    }

    public string ReadTokenText()
    {
      string b = this.ReadToken().Text;
      return b;
    }

    public SqlToken Current()
    {
      SqlToken b = this.current;
      return b;
    }

    public string Source()
    {
      string b = this.text;
      return b;
    }

    /// <summary>
    /// Skips whitespace first, so the mark lands on the start of the next token rather than on
    /// blanks before it.
    /// </summary>
    public void MarkPosition()
    {
      this.SkipWhitespace();
      this.markedPosition = this.position;
    }

    public int Position()
    {
      int b = this.position;
      return b;
    }

    /// <summary>
    /// An empty token (end of input or ';') is returned rather than rejected, so callers must check
    /// IsEmpty themselves. Any other non-identifier kind fails.
    /// </summary>
    public SqlToken ExpectIdentifier()
    {
      SqlToken token = this.ReadToken();
      SqlToken result;
      bool unexpected = !token.IsEmpty() && token.Kind != ArgumentKind.Identifier;
      if (!unexpected)
      {
        result = token;
      }
      else
      {
        string message = "Expected identifier but found {0} with value {1} instead.";
        object[] args = new object[2];
        args[0] = token.Kind;
        args[1] = token.Text;
        throw this.Fail(MessageFormatter.n(message, args));
      }
      return result;
    }

    /// <summary>
    /// Consumes a token and fails if the statement has ended, or if the token is not an unquoted
    /// identifier matching the word.
    /// </summary>
    public void ExpectWord(string b)
    {
      SqlToken token = this.ReadToken();
      bool notEmpty = !token.IsEmpty();
      if (!notEmpty)
      {
        string message = "Expected {0} but statement ended prematurely.";
        object[] args = new object[1];
        args[0] = b;
        throw this.Fail(MessageFormatter.n(message, args));
      }
      bool matches = token.MatchesWord(b);
      if (!matches)
      {
        string message = "Expected identifier but found {0} with value {1} instead.";
        object[] args = new object[2];
        args[0] = token.Kind;
        args[1] = token.Text;
        throw this.Fail(MessageFormatter.n(message, args));
      }
    }

    /// <summary>
    /// Compares through Equals(string), which checks text only, so ")" matches the Operator token
    /// that ReadOperator produces.
    /// </summary>
    public void ExpectToken(string b)
    {
      SqlToken token = this.ReadToken();
      bool notEmpty = !token.IsEmpty();
      if (!notEmpty)
      {
        string message = "Expected {0} but statement ended prematurely.";
        object[] args = new object[1];
        args[0] = b;
        throw this.Fail(MessageFormatter.n(message, args));
      }
      bool matches = token.Equals(b);
      if (!matches)
      {
        string message = "Expected token {0} but found {1} with value {2} instead.";
        object[] args = new object[3];
        args[0] = b;
        args[1] = token.Kind;
        args[2] = token.Text;
        throw this.Fail(MessageFormatter.n(message, args));
      }
    }

    public SqlToken ReadToken()
    {
      this.SkipWhitespace();
      SqlToken result;
      bool u = this.AtEnd();
      if (u)
      {
        this.current = SqlToken.Empty;
        this.inQuotes = false;
        result = SqlToken.Empty;
      }
      else
      {
        char b = this.PeekChar();
        // Clears the current token and quote state before dispatch so a failed read does not leave
        // the previous token visible through Current.
        this.current = SqlToken.Empty;
        this.inQuotes = false;
        // An N directly before a single quote is consumed and the quote is handled as a literal
        // start, so N'abc' yields the Literal "abc" with the N dropped. Otherwise the N is put
        // back and read as part of an identifier.
        u = (b == 'N');
        if (u)
        {
          this.ReadChar();
          u = (!this.AtEnd() && this.PeekChar() == '\'');
          if (u)
          {
            b = '\'';
          }
          else
          {
            this.Rewind();
          }
        }
        u = (b == '?');
        if (u)
        {
          this.ReadChar();
          this.current = SqlToken.Placeholder;
        }
        else
        {
          u = this.IsIdentifierStart(b);
          if (u)
          {
            this.current = this.ReadIdentifier();
          }
          else
          {
            u = this.IsLiteralStart(b);
            if (u)
            {
              this.current = this.ReadLiteral();
            }
            else
            {
              u = (Char.IsDigit(b) || b == '-');
              if (u)
              {
                this.current = this.ReadNumber();
              }
              else
              {
                u = this.IsOperatorChar(b);
                if (u)
                {
                  this.current = this.ReadOperator();
                }
                else
                {
                  // A semicolon is consumed and yields Empty, so a statement terminator looks the
                  // same to callers as the end of input.
                  u = (b == ';');
                  if (u)
                  {
                    this.ReadChar();
                    this.current = SqlToken.Empty;
                  }
                  else
                  {
                    u = (b == '/' && this.PeekNextChar() == '*');
                    if (u)
                    {
                      this.ReadChar();
                      this.ReadChar();
                      this.current = this.ReadComment();
                    }
                    else
                    {
                      u = (b == '{');
                      if (u)
                      {
                        this.ReadChar();
                        this.current = SqlToken.OpenBrace;
                      }
                      else
                      {
                        u = (b == '}');
                        if (u)
                        {
                          this.ReadChar();
                          this.current = SqlToken.CloseBrace;
                        }
                        else
                        {
                          string message = "Unknown token {0} encountered during parsing at position {1}";
                          object[] args = new object[2];
                          args[0] = b;
                          args[1] = this.position;
                          throw this.Fail(MessageFormatter.n(message, args));
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        result = this.current;
      }
      return result;
    }

    /// <summary>
    /// Reads one token ahead, then restores the position and current token. Only those two fields
    /// are restored.
    /// </summary>
    public SqlToken PeekToken()
    {
      int b = this.position;
      SqlToken saved = this.current;
      SqlToken token = this.ReadToken();
      this.position = b;
      this.current = saved;
      SqlToken result = token;
      return result;
    }

    /// <summary>
    /// Formats with ReplicationMode.i as the mode.
    /// </summary>
    internal static string ToSqlText(SqlToken b)
    {
      string result = SqlTokenizer.FormatToken(b, ReplicationMode.i);
      return result;
    }

    /// <summary>
    /// Identifiers go through FormatName, while Collection, Number, Boolean and Null text is
    /// written as is. Every other kind is wrapped in single quotes, with each backslash and single
    /// quote doubled. For example, it's becomes 'it''s' and a\b becomes 'a\\b'.
    /// </summary>
    internal static string FormatToken(SqlToken b, ReplicationMode f)
    {
      ArgumentKind kind = b.Kind;
      string result;
      if (kind == ArgumentKind.Identifier)
      {
        result = SqlTokenizer.FormatName(b.Text, f);
      }
      else if (kind == ArgumentKind.Collection || kind == ArgumentKind.Number || kind == ArgumentKind.Boolean || kind == ArgumentKind.Null)
      {
        result = b.Text;
      }
      else
      {
        string text = b.Text;
        TextBuilder builder = new TextBuilder("'");
        int i = 0;
        while (i < text.Length)
        {
          char c = text[i];
          bool u = c == '\\';
          if (u)
          {
            builder.PL('\\');
          }
          else
          {
            u = (c == '\'');
            if (u)
            {
              builder.PL('\'');
            }
          }
          builder.PL(c);
          i++;
        }
        builder.PL("'");
        result = builder.ToString();
      }
      return result;
    }

    /// <summary>
    /// Trims the name and passes it through f.E, except for a bare "*", which is returned unchanged
    /// so a star column stays a star.
    /// </summary>
    internal static string FormatName(string b, ReplicationMode f)
    {
      string text = b.Trim();
      bool u = text != "*";
      string result;
      if (u)
      {
        result = f.E(text);
      }
      else
      {
        result = text;
      }
      return result;
    }

    /// <summary>
    /// Reads one character at a time and puts back the first non-whitespace one, leaving the
    /// position on it.
    /// </summary>
    private void SkipWhitespace()
    {
      while (!this.AtEnd())
      {
        char value = this.ReadChar();
        bool flag = Char.IsWhiteSpace(value);
        if (!flag)
        {
          this.Rewind();
          break;
        }
      }
    }

    /// <summary>
    /// Handles [..], "..", `..` and a lone '*' as delimited forms. A bare name runs until
    /// whitespace or a terminator character. A '.' inside a bare name reads the following part
    /// recursively and ends the loop, so "dbo.Customers" comes back as one identifier.
    /// </summary>
    private SqlToken ReadIdentifier()
    {
      char value = this.PeekChar();
      bool delimited = false;
      SqlToken result = null;
      bool u = value == '[';
      if (u)
      {
        result = new SqlToken(this.ReadQuoted(), true, ArgumentKind.Identifier);
        delimited = true;
      }
      else
      {
        u = (value == '"');
        if (u)
        {
          result = new SqlToken(this.ReadDoubleQuoted(), true, ArgumentKind.Identifier);
          delimited = true;
        }
        else
        {
          u = (value == '`');
          if (u)
          {
            result = new SqlToken(this.ReadBackQuoted(), true, ArgumentKind.Identifier);
            delimited = true;
          }
          else
          {
            u = (value == '*');
            if (u)
            {
              result = new SqlToken(string.Concat(this.ReadChar()), ArgumentKind.Identifier);
              delimited = true;
            }
            else
            {
              TextBuilder builder = new TextBuilder();
              string text = "";
              while (!this.AtEnd())
              {
                value = this.ReadChar();
                u = Char.IsWhiteSpace(value);
                if (u)
                {
                  this.Rewind();
                  break;
                }
                u = (value == '.');
                // The recursive part gives back its text without delimiters, so "a.[b c]" becomes
                // "a.b c".
                if (u)
                {
                  SqlToken part = this.ReadIdentifier();
                  text = part.Text;
                  builder.PL(value);
                  u = (text.Length > 0);
                  if (u)
                  {
                    builder.PL(text);
                  }
                  break;
                }
                u = this.IsIdentifierTerminator(value);
                if (u)
                {
                  this.Rewind();
                  break;
                }
                builder.PL(value);
              }
              string text2 = builder.ToString();
              // The bare words null, true and false become the shared Null token or a lowercased
              // Boolean token instead of identifiers.
              u = TextHelper.W(text2, "null");
              if (u)
              {
                result = SqlToken.Null;
              }
              else
              {
                u = (TextHelper.W(text2, "true") || TextHelper.W(text2, "false"));
                if (u)
                {
                  result = new SqlToken(text2.ToLower(), ArgumentKind.Boolean);
                }
                else
                {
                  result = new SqlToken(text2, ArgumentKind.Identifier);
                }
              }
            }
          }
        }
      }
      // After a delimited part, any identifier-start character that follows with no space is
      // joined on. For "[dbo].[T]", the first part gives "dbo", then ".[T]" gives ".T", and the
      // result is "dbo.T". The joined token is built with the two-argument constructor, so it is
      // no longer marked quoted.
      u = (delimited && !this.AtEnd() && this.IsIdentifierStart(this.PeekChar()) && result.Kind.Equals(ArgumentKind.Identifier));
      while (u)
      {
        SqlToken next = this.ReadIdentifier();
        result = new SqlToken(result.Text + next.Text, ArgumentKind.Identifier);
        u = (delimited && !this.AtEnd() && this.IsIdentifierStart(this.PeekChar()) && result.Kind.Equals(ArgumentKind.Identifier));
      }
      return result;
    }

    /// <summary>
    /// Quoted literals lose their quotes and are marked quoted. A bare literal stops at whitespace,
    /// which is consumed, or at a terminator, which is put back. Empty is returned if nothing was
    /// collected.
    /// </summary>
    private SqlToken ReadLiteral()
    {
      char value = this.PeekChar();
      bool u = value == '\'';
      SqlToken result;
      if (u)
      {
        result = new SqlToken(this.ReadQuoted(), true, ArgumentKind.Literal);
      }
      else
      {
        u = (value == '"');
        if (u)
        {
          result = new SqlToken(this.ReadQuoted(), true, ArgumentKind.Literal);
        }
        else
        {
          TextBuilder builder = new TextBuilder();
          while (!this.AtEnd())
          {
            value = this.ReadChar();
            u = Char.IsWhiteSpace(value);
            if (u)
            {
              break;
            }
            u = this.IsLiteralTerminator(value);
            if (u)
            {
              this.Rewind();
              break;
            }
            builder.PL(value);
          }
          result = ((builder.K() > 0) ? new SqlToken(builder.ToString(), ArgumentKind.Literal) : SqlToken.Empty);
        }
      }
      return result;
    }

    /// <summary>
    /// Collects characters until ',', ')', '=' or ';' (put back) or whitespace (consumed). The text
    /// is then checked with StringUtil.mb (for a "0x" prefix, after TextHelper.t(text, 2)) or
    /// StringUtil.R, and if that check throws, the same text is kept as a Literal instead of a
    /// Number.
    /// </summary>
    private SqlToken ReadNumber()
    {
      SqlToken token = SqlToken.Empty;
      TextBuilder builder = new TextBuilder();
      while (!this.AtEnd())
      {
        char value = this.ReadChar();
        bool u = (value == ',' || value == ')' || value == '=' || value == ';');
        if (u)
        {
          this.Rewind();
          break;
        }
        u = Char.IsWhiteSpace(value);
        if (u)
        {
          break;
        }
        builder.PL(value);
      }
      bool u2 = builder.K() > 0;
      if (u2)
      {
        string text = builder.ToString();
        try
        {
          if (text.StartsWith("0x"))
          {
            StringUtil.mb(TextHelper.t(text, 2));
          }
          else
          {
            // The parsed value is discarded. Only whether the call throws matters, and it uses the
            // current culture.
            StringUtil.R(text, 0.0, System.Globalization.CultureInfo.CurrentCulture);
          }
          token = new SqlToken(text, ArgumentKind.Number);
        }
        catch (Exception)
        {
          token = new SqlToken(builder.ToString(), ArgumentKind.Literal);
        }
      }
      return token;
    }

    private SqlToken ReadComment()
    {
      SqlToken token = SqlToken.Empty;
      TextBuilder builder = new TextBuilder();
      while (!this.AtEnd())
      {
        char value = this.ReadChar();
        bool u = value == '*' && this.PeekChar() == '/';
        if (u)
        {
          this.ReadChar();
          break;
        }
        builder.PL(value);
      }
      bool hasText = builder.K() > 0;
      SqlToken result;
      if (hasText)
      {
        result = new SqlToken(builder.ToString(), ArgumentKind.Comment);
      }
      else
      {
        result = token;
      }
      return result;
    }

    /// <summary>
    /// Tries the two-character operators !=, &lt;&gt;, &lt;=, &gt;= and ==, otherwise returns one
    /// character. For "&lt;5", it reads '&lt;' and '5', finds no pair, puts '5' back and returns
    /// "&lt;".
    /// </summary>
    private SqlToken ReadOperator()
    {
      bool u = this.AtEnd();
      SqlToken result;
      if (u)
      {
        result = SqlToken.Empty;
      }
      else
      {
        char value = this.ReadChar();
        bool comparison = value == '!' || value == '<' || value == '>' || value == '=';
        if (comparison && !this.AtEnd())
        {
          char value2 = this.ReadChar();
          u = (value == '!' && value2 == '=')
            || (value == '<' && value2 == '>')
            || (value == '<' && value2 == '=')
            || (value == '>' && value2 == '=')
            || (value == '=' && value2 == '=');
          if (u)
          {
            return new SqlToken(string.Concat(value, value2), ArgumentKind.Operator);
          }
          this.Rewind();
        }
        result = new SqlToken(string.Concat(value), ArgumentKind.Operator);
      }
      return result;
    }

    /// <summary>
    /// Skips the opening double quote and returns the text up to the closing one.
    /// </summary>
    private string ReadDoubleQuoted()
    {
      this.ReadChar();
      this.inQuotes = true;
      string result = this.ReadUntil('"');
      return result;
    }

    /// <summary>
    /// Skips the opening backtick and returns the text up to the closing one.
    /// </summary>
    private string ReadBackQuoted()
    {
      this.ReadChar();
      this.inQuotes = true;
      string result = this.ReadUntil('`');
      return result;
    }

    /// <summary>
    /// The opening character picks the closer: a double or single quote closes with itself, and
    /// anything else (the '[' path) closes with ']'.
    /// </summary>
    private string ReadQuoted()
    {
      char value = this.ReadChar();
      char f = ']';
      bool u = value == '"' || value == '\'';
      if (u)
      {
        f = value;
      }
      this.inQuotes = true;
      string result = this.ReadUntil(f);
      return result;
    }

    /// <summary>
    /// Builds the quoted body, leaving out the closing character. A backslash takes the next
    /// character literally unless noEscapes is set. For single quotes, a doubled quote yields one
    /// quote: after the opening quote, "it''s'" reads i, t, then the first ' (followed by ') is
    /// kept and sets pendingQuote, the second ' is dropped and clears it, then s, and the last '
    /// closes the literal, giving "it's".
    /// </summary>
    private string ReadUntil(char b)
    {
      TextBuilder builder = new TextBuilder();
      // Points back at the opening quote so the error message can report where the unclosed quote
      // began.
      int start = this.position - 1;
      bool found = false;
      bool escaped = false;
      bool pendingQuote = false;
      while (!this.AtEnd())
      {
        char value = this.ReadChar();
        bool u3 = escaped;
        if (u3)
        {
          builder.PL(value);
          escaped = false;
        }
        else
        {
          u3 = (value == b);
          if (u3)
          {
            u3 = (b == '\'' && !this.AtEnd() && (this.PeekChar() == '\'' || pendingQuote));
            if (u3)
            {
              u3 = pendingQuote;
              if (!u3)
              {
                builder.PL(value);
              }
              pendingQuote = !pendingQuote;
            }
            else
            {
              found = true;
              break;
            }
          }
          else
          {
            u3 = (value == '\\' && !this.noEscapes);
            if (u3)
            {
              escaped = true;
            }
            else
            {
              builder.PL(value);
            }
          }
        }
      }
      string result;
      if (found)
      {
        result = builder.ToString();
      }
      else
      {
        // Reaching the end of the text without the closer raises a malformed-statement error.
        string message = "Could not find expected closing quote character {0} matching the one found at position {1}";
        object[] args = new object[2];
        args[0] = b;
        args[1] = start;
        throw this.Fail(MessageFormatter.n(message, args));
      }
      return result;
    }

    /// <summary>
    /// Indexes the text at the current position with no bounds check.
    /// </summary>
    private char PeekChar()
    {
      char result = this.text[this.position];
      return result;
    }

    /// <summary>
    /// Any character other than a letter, digit, '#' or a quote ends a bare literal.
    /// </summary>
    private bool IsLiteralTerminator(char b)
    {
      bool result;
      bool u = Char.IsLetterOrDigit(b);
      if (u)
      {
        result = false;
      }
      else
      {
        u = this.IsLiteralStart(b);
        if (u)
        {
          result = false;
        }
        else
        {
          result = true;
        }
      }
      return result;
    }

    /// <summary>
    /// Letters, digits and $@:_-#.* continue a bare name, so "my-col#1" reads as one identifier.
    /// '.' is handled in ReadIdentifier before this test is reached.
    /// </summary>
    private bool IsIdentifierTerminator(char b)
    {
      bool result;
      bool u = Char.IsLetterOrDigit(b);
      if (u)
      {
        result = false;
      }
      else
      {
        result = ("$@:_-#.*".IndexOf(b) < 0);
      }
      return result;
    }

    /// <summary>
    /// Letters, '"' and $@:_[*`. can begin an identifier. '-' and digits cannot, so they go to
    /// ReadNumber.
    /// </summary>
    private bool IsIdentifierStart(char b)
    {
      bool result;
      bool u = Char.IsLetter(b);
      if (u)
      {
        result = true;
      }
      else
      {
        u = (b == '"');
        if (u)
        {
          result = true;
        }
        else
        {
          result = ("$@:_[*`.".IndexOf(b) >= 0);
        }
      }
      return result;
    }

    private bool IsLiteralStart(char b)
    {
      bool result;
      bool u = Char.IsLetter(b);
      if (u)
      {
        result = true;
      }
      else
      {
        u = (b == '#');
        if (u)
        {
          result = true;
        }
        else
        {
          result = (b == '\'' || b == '"');
        }
      }
      return result;
    }

    /// <summary>
    /// Of these characters, '*' and '.' are caught earlier as identifier starts, so in practice
    /// only ! &lt; = &gt; ( ) , reach ReadOperator.
    /// </summary>
    private bool IsOperatorChar(char b)
    {
      bool result = "!<=>()*,.".IndexOf(b) >= 0;
      return result;
    }

    public bool AtEnd()
    {
      bool result = this.position >= this.text.Length;
      return result;
    }

    /// <summary>
    /// Reads one character, peeks at the next and steps back once, leaving the position where it
    /// started.
    /// </summary>
    private char PeekNextChar()
    {
      char c = this.ReadChar();
      c = this.PeekChar();
      this.Rewind();
      char result = c;
      return result;
    }

    /// <summary>
    /// Reading past the end raises a malformed-statement error instead of an index exception.
    /// </summary>
    private char ReadChar()
    {
      bool u = this.AtEnd();
      if (u)
      {
        throw this.Fail(MessageFormatter.n("End of input text was reached.", new object[0]));
      }
      string source = this.text;
      int index = this.position;
      this.position = index + 1;
      char result = source[index];
      return result;
    }

    /// <summary>
    /// Steps back one character with no lower bound. It is used right after a ReadChar.
    /// </summary>
    internal void Rewind()
    {
      this.position--;
    }

    /// <summary>
    /// Pairs with Position() to return to a saved point after reading ahead.
    /// </summary>
    internal void RestorePosition(int b)
    {
      this.position = b;
    }

    /// <summary>
    /// Throws the exception from MessageFormatter.i itself, with the detail and the whole statement
    /// text, so it never returns normally.
    /// </summary>
    public Exception Fail(string b)
    {
      string category = "SqlException";
      string message = "Malformed SQL Statement: {0}\r\nStatement:{1}";
      object[] args = new object[2];
      args[0] = b;
      args[1] = this.text;
      throw MessageFormatter.i(category, message, args);
    }
  }

  /// <summary>
  /// A token of Collection kind with empty text that holds other tokens. ToString writes them in
  /// parentheses separated by commas, with quoted items wrapped in single quotes. For example, 1
  /// and a quoted x give "(1,'x')".
  /// </summary>
  internal class ExpressionList : SqlToken
  {
    private ItemList<SqlToken> items = new ItemList<SqlToken>();

    public ExpressionList()
      : base("", ArgumentKind.Collection)
    {
    }

    public void Add(SqlToken a)
    {
      this.items.Add(a);
    }

    public int Count()
    {
      int a = this.items.I();
      return a;
    }

    public SqlToken Get(int a)
    {
      SqlToken b = this.items.W(a);
      return b;
    }

    public override string ToString()
    {
      TextBuilder builder = new TextBuilder();
      builder.PL("(");
      int i = 0;
      while (i < this.items.I())
      {
        SqlToken token = this.items.W(i);
        bool g = i > 0;
        if (g)
        {
          builder.PL(",");
        }
        bool quoted = token.IsQuoted;
        if (quoted)
        {
          builder.PL("'").PL(token.Text).PL("'");
        }
        else
        {
          builder.PL(token.Text);
        }
        i++;
      }
      builder.PL(")");
      string result = builder.ToString();
      return result;
    }
  }

  /// <summary>
  /// Parses the part of an UPDATE statement that follows the keyword, either as "t SET c = v, ...
  /// [WHERE ...]" or as "t (c1, c2) SELECT ...". The first token read is taken as the table name.
  /// </summary>
  internal class UpdateStatement : SelectQuery
  {
    private QueryDescriptor selectQuery;

    public UpdateStatement()
    {
    }

    /// <summary>
    /// Peeks for "(" to choose the form. In the SELECT form, the target columns are read up to ")",
    /// SELECT is required, and the select column list must have the same count.
    /// </summary>
    public UpdateStatement(SqlTokenizer f)
    {
      this.ParseTableName(f);
      SqlToken next = f.PeekToken();
      bool noColumnList = !next.Equals("(");
      if (noColumnList)
      {
        this.ParseAssignments(f);
        this.ParseWhere(f, true);
        this.ParseSelectNames(f);
      }
      else
      {
        f.ReadToken();
        this.ParseColumns(f, ")");
        f.ExpectWord("SELECT");
        this.selectQuery = new QueryDescriptor(f);
        bool u = this.selectQuery.Columns.I() != this.Columns.I();
        if (u)
        {
          throw f.Fail(MessageFormatter.n("SQL column count does not match.", new object[0]));
        }
        int i = 0;
        while (i < this.Columns.I())
        {
          // A star on either side is rejected, because columns are paired by position.
          bool star = this.Columns.W(i).x.Equals("*") || this.selectQuery.Columns.W(i).x.Equals("*");
          if (star)
          {
            throw MessageFormatter.i("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
          }
          // Pairs the i-th target column with the i-th select column by copying its name across.
          this.selectQuery.Columns.W(i).f = this.Columns.W(i).x;
          i++;
        }
      }
    }

    protected internal override SelectQuery CreateEmpty()
    {
      UpdateStatement statement = new UpdateStatement();
      return statement;
    }

    public override string RenderSql(ReplicationMode f)
    {
      TextBuilder builder = new TextBuilder();
      builder.PL("UPDATE ").PL(f.E(this.Prefix)).PL(" ");
      bool t = this.selectQuery != null;
      if (t)
      {
        builder.PL("(");
        int i = 0;
        while (i < this.Columns.I())
        {
          bool notFirst = i > 0;
          if (notFirst)
          {
            builder.PL(",");
          }
          builder.PL(f.E(this.Columns.W(i).x));
          i++;
        }
        builder.PL(") ").PL(this.selectQuery.RenderSql(f));
      }
      else
      {
        builder.PL(" SET ");
        int j = 0;
        while (j < this.Columns.I())
        {
          bool notFirst = j > 0;
          if (notFirst)
          {
            builder.PL(", ");
          }
          builder.PL(f.E(this.Columns.W(j).x)).PL(" = ");
          bool placeholder = this.Columns.W(j).w.IsPlaceholder();
          if (placeholder)
          {
            builder.PL(this.Columns.W(j).w.Render(f));
          }
          else
          {
            builder.PL(SqlTokenizer.FormatToken(this.Columns.W(j).w, f));
          }
          j++;
        }
        bool hasWhere = this.WhereCondition != null;
        if (hasWhere)
        {
          builder.PL(" WHERE ");
          this.WriteWhere(builder, f);
        }
      }
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Fails if the statement ends before a table name. The token is stored whole in Keyword and
    /// its text in Prefix, which RenderSql writes after UPDATE.
    /// </summary>
    public void ParseTableName(SqlTokenizer f)
    {
      SqlToken token = f.ReadToken();
      bool empty = token.IsEmpty();
      if (empty)
      {
        throw f.Fail(MessageFormatter.n("Expected table name but statement ended prematurely.", new object[0]));
      }
      this.Keyword = token;
      this.Prefix = token.Text;
    }

    /// <summary>
    /// Reads column, operator and value as a triple; the operator token is not checked. Each "?"
    /// value is replaced by "@" plus NextParameterIndex, which is then incremented, so placeholders
    /// are numbered in order of appearance. A value written as "( x )" is unwrapped to x. The loop
    /// ends at end of input or at a peeked WHERE, which is left unconsumed for ParseWhere, and any
    /// other following token must be a comma.
    /// </summary>
    public void ParseAssignments(SqlTokenizer f)
    {
      f.ExpectWord("SET");
      while (true)
      {
        SqlToken column = f.ReadToken();
        SqlToken op = f.ReadToken();
        SqlToken value = f.ReadToken();
        bool incomplete = column.IsEmpty() || op.IsEmpty() || value.IsEmpty();
        if (incomplete)
        {
          throw f.Fail(MessageFormatter.n("Expected column=value expression but statement ended prematurely.", new object[0]));
        }
        if (value.Equals(SqlToken.Placeholder))
        {
          string text = "@";
          int index = this.NextParameterIndex;
          this.NextParameterIndex = index + 1;
          value = new SqlToken(text + index, ArgumentKind.Identifier);
        }
        else if (value.Kind == ArgumentKind.Operator && value.Equals("("))
        {
          value = f.ReadToken();
          f.ExpectToken(")");
        }
        this.Columns.Add(new ColumnRef(column.Text, "", value));
        SqlToken next = f.PeekToken();
        bool done = next.IsEmpty() || next.Equals("WHERE");
        if (done)
        {
          return;
        }
        bool comma = next.Equals(",");
        if (!comma)
        {
          string message = "Expected ',', found '{0}'";
          object[] args = new object[1];
          args[0] = next;
          throw f.Fail(MessageFormatter.n(message, args));
        }
        f.ReadToken();
      }
    }

    /// <summary>
    /// Null unless the statement was parsed in the UPDATE-SELECT form.
    /// </summary>
    public QueryDescriptor GetSelectPart()
    {
      QueryDescriptor q = this.selectQuery;
      return q;
    }
  }

  /// <summary>
  /// Parses exactly as InsertStatement does, and only sets Keyword2 to "UPSERT" after the base
  /// constructor has run.
  /// </summary>
  internal class UpsertStatement : InsertStatement
  {
    public UpsertStatement()
    {
      this.Keyword2 = "UPSERT";
    }

    public UpsertStatement(SqlTokenizer f)
      : base(f)
    {
      this.Keyword2 = "UPSERT";
    }

    /// <summary>
    /// Returns an UpsertStatement so that callers of CreateEmpty get this type rather than the base
    /// one.
    /// </summary>
    protected internal override SelectQuery CreateEmpty()
    {
      UpsertStatement statement = new UpsertStatement();
      return statement;
    }
  }

  /// <summary>
  /// Holds SQL text as given. RenderSql returns it unchanged whatever the mode.
  /// </summary>
  internal class RawSqlFragment : SelectQuery
  {
    internal string Text;

    public RawSqlFragment(string f)
    {
      this.Text = f;
    }

    public string GetText()
    {
      string q = this.Text;
      return q;
    }

    public override string RenderSql(ReplicationMode f)
    {
      string q = this.Text;
      return q;
    }
  }

  /// <summary>
  /// Defaults: quoting on, batchedBracket on, maxDepth -1, pageSize 300, and everything else false
  /// or zero.
  /// </summary>
  internal class ParserOptions
  {
    private bool flagOne;
    private bool flagTwo;
    private bool quoting;
    private bool allowSubqueries;
    private bool trimNames;
    private bool upperCase;
    private bool verbose;
    private bool strict;
    private bool bracketed;
    private bool batchedBracket;
    private int maxDepth;
    private bool commented;
    private bool batched;
    private int offset;
    private int pageSize;
    /// <summary>
    /// Bit 1 is set by SetFlagOne and bit 2 by SetFlagTwo, whatever value is passed, so it records
    /// which setters were called rather than their values.
    /// </summary>
    private int flags;

    public ParserOptions()
    {
      this.flagOne = false;
      this.flagTwo = false;
      this.quoting = true;
      this.allowSubqueries = false;
      this.trimNames = false;
      this.upperCase = false;
      this.verbose = false;
      this.strict = false;
      this.bracketed = false;
      this.batchedBracket = true;
      this.maxDepth = -1;
      this.commented = false;
      this.batched = false;
      this.offset = 0;
      this.pageSize = 300;
      this.flags = 0;
    }

    /// <summary>
    /// MaxPrecision, AutoIncrementClause and Z only forward to GetMaxDepth, GetBatchedBracket and
    /// GetUpperCase.
    /// </summary>
    public int MaxPrecision()
    {
      return this.GetMaxDepth();
    }

    public bool AutoIncrementClause()
    {
      return this.GetBatchedBracket();
    }

    public bool Z()
    {
      return this.GetUpperCase();
    }

    /// <summary>
    /// True if any bit of the mask is set. For example, after SetFlagTwo(false), HasFlags(2) and
    /// HasFlags(3) are both true while GetFlagTwo is false.
    /// </summary>
    public bool HasFlags(int a)
    {
      bool result = (this.flags & a) != 0;
      return result;
    }

    public bool GetFlagOne()
    {
      bool b = this.flagOne;
      return b;
    }

    public void SetFlagOne(bool a)
    {
      this.flagOne = a;
      this.flags |= 1;
    }

    public bool GetFlagTwo()
    {
      bool b = this.flagTwo;
      return b;
    }

    public void SetFlagTwo(bool a)
    {
      this.flagTwo = a;
      this.flags |= 2;
    }

    public bool GetVerbose()
    {
      bool b = this.verbose;
      return b;
    }

    public void SetVerbose(bool a)
    {
      this.verbose = a;
    }

    public bool GetTrimNames()
    {
      bool b = this.trimNames;
      return b;
    }

    public void SetTrimNames(bool a)
    {
      this.trimNames = a;
    }

    public bool GetUpperCase()
    {
      bool b = this.upperCase;
      return b;
    }

    public void SetUpperCase(bool a)
    {
      this.upperCase = a;
    }

    public bool GetStrict()
    {
      bool b = this.strict;
      return b;
    }

    public void SetStrict(bool a)
    {
      this.strict = a;
    }

    public void SetIndented(bool a)
    {
      this.bracketed = a;
    }

    public bool GetBracketed()
    {
      bool b = this.bracketed;
      return b;
    }

    public void SetBracketed(bool a)
    {
      this.batchedBracket = a;
    }

    public bool GetBatchedBracket()
    {
      bool b = this.batchedBracket;
      return b;
    }

    public void SetMaxDepth(int a)
    {
      this.maxDepth = a;
    }

    public int GetMaxDepth()
    {
      int b = this.maxDepth;
      return b;
    }

    public bool GetAllowSubqueries()
    {
      bool b = this.allowSubqueries;
      return b;
    }

    public void SetAllowSubqueries(bool a)
    {
      this.allowSubqueries = a;
    }

    public bool GetQuoting()
    {
      bool b = this.quoting;
      return b;
    }

    public void SetQuoting(bool a)
    {
      this.quoting = a;
    }

    public void SetCommented(bool a)
    {
      this.commented = a;
    }

    public bool GetCommented()
    {
      bool b = this.commented;
      return b;
    }

    public void SetBatched(bool a)
    {
      this.batched = a;
    }

    public int GetOffset()
    {
      int b = this.offset;
      return b;
    }

    public void SetOffset(int a)
    {
      this.offset = a;
    }

    public int GetPageSize()
    {
      int b = this.pageSize;
      return b;
    }

    public void SetPageSize(int a)
    {
      this.pageSize = a;
    }
  }
}
