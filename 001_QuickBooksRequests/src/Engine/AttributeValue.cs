/*
 * Parses a text once, at construction, into an ordered list of literal strings and Expression
 * objects, then evaluates that list against a RequestContext each time a() is called. ParseText
 * scans characters and hands each '[' to ParseExpression. ParseExpression reads a reference or
 * quoted literal, then pipe-separated formatters with optional argument lists, and parses each
 * unquoted argument by calling ParseText again. Evaluation concatenates the segments, resolving
 * references through FindItem and passing the value through the formatters from left to right.
 */
using System.Collections.Generic;
using System.Text;

namespace QuickBooksRequests {
    // A script attribute value or text, with embedded expressions evaluated per request:
    //   [attr]  [item.attr]  ['literal']  [attr | formatter(arg, 'text', [other]) | formatter2]
    // "\[" and "\]" stand for brackets. An attribute without an item is read from the current input ("_").
    // Formatters are resolved by name in the request (RequestContext.ResolveFormat) and get the value first.
    internal sealed class AttributeValue {
        /// <summary>
        /// Formatters[f] and Arguments[f] belong together, so both lists always have the same
        /// length.
        /// </summary>
        private sealed class Expression {
            internal string Reference;
            internal bool IsLiteral;
            internal List<string> Formatters = new List<string>();
            /// <summary>
            /// The nesting is: one entry per formatter, then one entry per argument, then the
            /// argument's own segment list of strings and Expressions, in the same form as the
            /// top-level segments.
            /// </summary>
            internal List<List<List<object>>> Arguments = new List<List<List<object>>>();
        }

        private string text;
        private IEntryNotifier element;
        private List<object> segments;
        /// <summary>
        /// Set by any ParseText call that finds an expression, including calls made while parsing
        /// formatter arguments.
        /// </summary>
        private bool dynamic;

        public AttributeValue(string text, IEntryNotifier element) : this(text, element, true) {
        }
        // strict: an unterminated expression is an error (otherwise the bracket is kept as text)
        public AttributeValue(string text, IEntryNotifier element, bool strict) {
            this.text = text ?? "";
            this.element = element;
            int position = 0;
            // Passing '\0' as the stop character parses to the end of the text; a ')' does not end
            // the top level.
            segments = ParseText(this.text, ref position, strict, '\0');
        }

        public override string ToString() {
            return text;
        }
        // whether the value contains expressions (and so may change from one evaluation to the next)
        public bool l() {
            return dynamic;
        }
        public string a(RequestContext context) {
            return Evaluate(segments, context);
        }

        private List<object> ParseText(string source, ref int i, bool strict, char stop) {
            List<object> result = new List<object>();
            StringBuilder literal = new StringBuilder();
            // With a stop character given (argument parsing), either that character or ')' ends
            // the segment list, leaving i on it for the caller.
            while (i < source.Length && !(stop != '\0' && (source[i] == stop || source[i] == ')'))) {
                char ch = source[i];
                // A backslash escapes only a bracket, so "\[x\]" yields the text "[x]", while "\n"
                // keeps both characters.
                if (ch == '\\' && i + 1 < source.Length && (source[i + 1] == '[' || source[i + 1] == ']')) {
                    literal.Append(source[i + 1]);
                    i += 2;
                } else if (ch == '[') {
                    int start = i;
                    Expression expression = ParseExpression(source, ref i);
                    // ParseExpression has already moved i forward, so non-strict mode keeps the
                    // '[' as text and resumes right after it; "a[b" stays "a[b".
                    if (expression == null) {
                        if (strict) {
                            throw new ScriptException("mirorel:expression", "The expression in '" + source + "' is not terminated.", element);
                        }
                        literal.Append(ch);
                        i = start + 1;
                        continue;
                    }
                    // Pending text is flushed first so that literals and expressions keep their
                    // order.
                    if (literal.Length > 0) {
                        result.Add(literal.ToString());
                        literal.Length = 0;
                    }
                    result.Add(expression);
                    dynamic = true;
                } else {
                    literal.Append(ch);
                    i++;
                }
            }
            if (literal.Length > 0) {
                result.Add(literal.ToString());
            }
            return result;
        }
        private static void SkipSpace(string source, ref int i) {
            while (i < source.Length && char.IsWhiteSpace(source[i])) {
                i++;
            }
        }
        /// <summary>
        /// Expects i on the opening quote. A backslash takes the next character as is, so 'it\'s'
        /// gives it's. Returns null when no closing quote follows; otherwise leaves i just past the
        /// closing quote.
        /// </summary>
        private static string ReadQuoted(string source, ref int i) {
            char quote = source[i++];
            StringBuilder value = new StringBuilder();
            while (i < source.Length && source[i] != quote) {
                if (source[i] == '\\' && i + 1 < source.Length) {
                    i++;
                }
                value.Append(source[i++]);
            }
            if (i >= source.Length) {
                return null;
            }
            i++;
            return value.ToString();
        }
        /// <summary>
        /// Expects i on the '['. Returns null for any malformed or unterminated form and lets the
        /// caller choose between an error and literal text. On success, i ends just past the
        /// closing ']'.
        /// </summary>
        private Expression ParseExpression(string source, ref int i) {
            i++;
            Expression expression = new Expression();
            SkipSpace(source, ref i);
            if (i < source.Length && (source[i] == '\'' || source[i] == '"')) {
                expression.Reference = ReadQuoted(source, ref i);
                expression.IsLiteral = true;
                if (expression.Reference == null) {
                    return null;
                }
            } else {
                int start = i;
                // A reference stops at '|', ']' or '['. A nested '[' then fails the check below,
                // so "[a[b]]" is not an expression.
                while (i < source.Length && source[i] != '|' && source[i] != ']' && source[i] != '[') {
                    i++;
                }
                // Trimmed, so "[ cust.Name ]" gives "cust.Name".
                expression.Reference = source.Substring(start, i - start).Trim();
            }
            while (true) {
                SkipSpace(source, ref i);
                if (i >= source.Length) {
                    return null;
                }
                if (source[i] == ']') {
                    i++;
                    return expression;
                }
                if (source[i] != '|') {
                    return null;
                }
                i++;
                SkipSpace(source, ref i);
                int start = i;
                while (i < source.Length && (char.IsLetterOrDigit(source[i]) || source[i] == '_' || source[i] == '.' || source[i] == ':')) {
                    i++;
                }
                expression.Formatters.Add(source.Substring(start, i - start));
                List<List<object>> arguments = new List<List<object>>();
                SkipSpace(source, ref i);
                // The parentheses are optional. An empty argument list is still added at the end
                // of the loop so Arguments stays aligned with Formatters.
                if (i < source.Length && source[i] == '(') {
                    i++;
                    while (true) {
                        SkipSpace(source, ref i);
                        if (i >= source.Length) {
                            return null;
                        }
                        if (source[i] == ')') {
                            i++;
                            break;
                        }
                        List<object> argument;
                        // A quoted argument becomes a single literal segment. An unquoted one is
                        // parsed strictly up to ',' or ')', so it may contain expressions such as
                        // [other].
                        if (source[i] == '\'' || source[i] == '"') {
                            string value = ReadQuoted(source, ref i);
                            if (value == null) {
                                return null;
                            }
                            argument = new List<object> { value };
                        } else {
                            argument = ParseText(source, ref i, true, ',');
                            // Leading spaces were skipped before parsing, and trailing ones are
                            // trimmed here, so "( abc ,x)" gives "abc".
                            if (argument.Count > 0 && argument[argument.Count - 1] is string) {
                                argument[argument.Count - 1] = ((string)argument[argument.Count - 1]).TrimEnd();
                            }
                        }
                        arguments.Add(argument);
                        SkipSpace(source, ref i);
                        if (i < source.Length && source[i] == ',') {
                            i++;
                        }
                    }
                }
                expression.Arguments.Add(arguments);
            }
        }

        private string Evaluate(List<object> parts, RequestContext context) {
            // A text with no expressions is a single string segment and is returned directly
            // without building a new string.
            if (parts.Count == 1 && parts[0] is string) {
                return (string)parts[0];
            }
            StringBuilder result = new StringBuilder();
            foreach (object part in parts) {
                result.Append(part is string ? (string)part : Evaluate((Expression)part, context));
            }
            return result.ToString();
        }
        /// <summary>
        /// For [name | f1 | f2('x')], the value of name goes to f1 with no arguments, and f1's
        /// result goes to f2 with the argument "x". A null value is passed as "" and returned as
        /// "".
        /// </summary>
        private string Evaluate(Expression expression, RequestContext context) {
            string value = expression.IsLiteral ? expression.Reference : Resolve(expression.Reference, context);
            for (int f = 0; f < expression.Formatters.Count; f++) {
                List<List<object>> arguments = expression.Arguments[f];
                string[] values = new string[arguments.Count];
                for (int i = 0; i < values.Length; i++) {
                    values[i] = Evaluate(arguments[i], context);
                }
                ITextBuilder formatter = context.ResolveFormat(expression.Formatters[f]);
                value = formatter.Invoke(new string[] { value ?? "" }, values);
            }
            return value ?? "";
        }
        /// <summary>
        /// "cust.Name" reads Name from the item cust, and "Name" reads it from "_". A leading dot
        /// is not a separator, so ".x" is read whole from "_". A missing item yields null, which
        /// evaluates to "".
        /// </summary>
        private string Resolve(string reference, RequestContext context) {
            if (reference.Length == 0) {
                return "";
            }
            int dot = reference.IndexOf('.');
            DataRow2 item = context.FindItem(dot > 0 ? reference.Substring(0, dot) : "_");
            return item == null ? null : item.GetValue(dot > 0 ? reference.Substring(dot + 1) : reference);
        }
    }
}
