/*
 * Parses JSON text into a tree of named nodes and keeps a cursor on one node, which SetXPath moves
 * and the getters read. Load parses recursively from one position index passed by reference, so
 * each nested call advances the same index. After the root value, only whitespace may remain.
 * SetXPath resolves the whole path before moving the cursor, so a failing path leaves the previous
 * node and path in place.
 */
using System.Collections.Generic;

namespace QuickBooksRequests {
    // A JSON document walked by path: "/" or "/json" is the root value, "[n]" the n-th child (from 1), a name
    // the member of that name. A node's name is its member name ("json" for the root, "" in an array), its
    // value the JSON text of a string, number, true, false or null ("" for an object or array).
    internal sealed class JsonElementNode {
        /// <summary>
        /// One JSON value: objects and arrays keep their items in Children in source order, and
        /// scalars keep their text in Value.
        /// </summary>
        private sealed class Node {
            internal string Name;
            internal string Value = "";
            internal List<Node> Children = new List<Node>();
        }

        /// <summary>
        /// Before any Load, the tree is an empty root named "json", so only root paths resolve.
        /// </summary>
        private Node root = new Node { Name = "json" };
        private Node current;
        private string path = "/";

        public JsonElementNode() {
            current = root;
        }

        public void Load(string text) {
            int i = 0;
            root = ParseValue(text ?? "", ref i, "json");
            Skip(text, ref i);
            // Text after the root value, such as the x in "{} x", is rejected; trailing whitespace
            // alone is allowed.
            if (i < text.Length) {
                throw new QbxmlException("Invalid JSON: unexpected text at position " + i + ".");
            }
            current = root;
            path = "/";
        }
        public void mf(string text) {
            Load(text);
        }
        public void SetXPath(string xpath) {
            Node node = root;
            foreach (string segment in xpath.Split('/')) {
                // Empty segments from leading, doubled or trailing slashes are skipped. "json" is
                // skipped only as a step from the root, so "/" and "/json" both select the root.
                if (segment.Length == 0 || (node == root && segment.Equals("json"))) {
                    continue;
                }
                Node next = null;
                if (segment.StartsWith("[") && segment.EndsWith("]")) {
                    int index;
                    // Example: "/items/[2]" selects the second child of the member "items"; "[0]"
                    // or an index beyond the child count is not found.
                    if (int.TryParse(segment.Substring(1, segment.Length - 2), out index) && index >= 1 && index <= node.Children.Count) {
                        next = node.Children[index - 1];
                    }
                } else {
                    // Names are compared case-sensitively, and when names repeat, the first member
                    // with that name wins.
                    next = node.Children.Find(child => child.Name.Equals(segment));
                }
                if (next == null) {
                    throw new QbxmlException("The path " + xpath + " does not exist in the JSON document.");
                }
                node = next;
            }
            current = node;
            path = xpath;
        }
        public void mw(string xpath) {
            SetXPath(xpath);
        }
        public string GetXPath() {
            return path;
        }
        public string GetElementName() {
            return current.Name;
        }
        public string B() {
            return GetElementName();
        }
        public string GetValue() {
            return current.Value;
        }
        public string N() {
            return GetValue();
        }
        public int GetChildCount() {
            return current.Children.Count;
        }
        public int v() {
            return GetChildCount();
        }

        private static void Skip(string text, ref int i) {
            while (i < text.Length && char.IsWhiteSpace(text[i])) {
                i++;
            }
        }
        private static Node ParseValue(string text, ref int i, string name) {
            Skip(text, ref i);
            Node node = new Node { Name = name };
            if (i >= text.Length) {
                throw new QbxmlException("Invalid JSON: a value is missing.");
            }
            char first = text[i];
            if (first == '{' || first == '[') {
                char close = first == '{' ? '}' : ']';
                i++;
                Skip(text, ref i);
                // An empty "{}" or "[]" returns a node without children.
                if (i < text.Length && text[i] == close) {
                    i++;
                    return node;
                }
                while (true) {
                    string member = "";
                    if (first == '{') {
                        Skip(text, ref i);
                        member = ParseString(text, ref i);
                        // Member names are stored without their surrounding quotes, but with
                        // escape sequences left as written.
                        member = member.Substring(1, member.Length - 2);
                        Skip(text, ref i);
                        if (i >= text.Length || text[i++] != ':') {
                            throw new QbxmlException("Invalid JSON: ':' expected after \"" + member + "\".");
                        }
                    }
                    // Array items keep member as "", so their names are empty.
                    node.Children.Add(ParseValue(text, ref i, member));
                    Skip(text, ref i);
                    if (i < text.Length && text[i] == ',') {
                        i++;
                        continue;
                    }
                    if (i < text.Length && text[i] == close) {
                        i++;
                        return node;
                    }
                    // Anything after an item other than ',' or the closing bracket, including the
                    // end of the text, is an error.
                    throw new QbxmlException("Invalid JSON: '" + close + "' expected at position " + i + ".");
                }
            }
            if (first == '"') {
                node.Value = ParseString(text, ref i);
                return node;
            }
            int start = i;
            // Unquoted values are read as a run of letters, digits, '-', '+' and '.', so true,
            // false, null and numbers such as -1.5e+3 are kept as their text.
            while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '-' || text[i] == '+' || text[i] == '.')) {
                i++;
            }
            if (i == start) {
                throw new QbxmlException("Invalid JSON: unexpected '" + first + "' at position " + i + ".");
            }
            node.Value = text.Substring(start, i - start);
            return node;
        }
        // the quoted string at i, quotes and escapes kept as written
        private static string ParseString(string text, ref int i) {
            if (i >= text.Length || text[i] != '"') {
                throw new QbxmlException("Invalid JSON: '\"' expected at position " + i + ".");
            }
            int start = i++;
            while (i < text.Length && text[i] != '"') {
                // A backslash skips the character after it, so an escaped quote does not end the
                // string.
                i += text[i] == '\\' ? 2 : 1;
            }
            if (i >= text.Length) {
                throw new QbxmlException("Invalid JSON: a string is not terminated.");
            }
            i++;
            // Example: for the input "a\"b" the result is the whole run, including both outer
            // quotes and the backslash.
            return text.Substring(start, i - start);
        }
    }
}
