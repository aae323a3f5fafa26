/*
 * Groups five text fields of a street address: the whole street line plus prefix, name, suffix and
 * unit parts. The fields are passed in and shared with the owner, so every change here writes
 * through to them. Parse splits text with NameParser into the fields and then adjusts the
 * requirement levels of the four parts. GetFormattedAddress rebuilds a single string, preferring
 * the whole street line.
 */
namespace QuickBooksRequests {
    using System;
    internal sealed class StreetAddress : FieldKinds {
        internal TextField Street;
        internal TextField Name;
        internal TextField Suffix;
        internal TextField Unit;
        internal TextField Prefix;
        internal StreetAddress(TextField street, TextField prefix, TextField name, TextField suffix, TextField unit) {
            Street = street;
            Name = name;
            Suffix = suffix;
            Unit = unit;
            Prefix = prefix;
        }
        internal string GetFormattedAddress() {
            // A non-empty Street wins outright. Otherwise the non-empty parts are joined, each
            // followed by a space, and then Unit is appended; Prefix "N", Name "Main", Suffix "St"
            // and an empty Unit give "N Main St " with a trailing space.
            if (!Street.GetValue().Equals("")) {
                return Street.GetValue();
            }
            string address = "";
            if (!Prefix.GetValue().Equals("")) {
                address = address + Prefix.GetValue() + " ";
            }
            if (!Name.GetValue().Equals("")) {
                address = address + Name.GetValue() + " ";
            }
            if (!Suffix.GetValue().Equals("")) {
                address = address + Suffix.GetValue() + " ";
            }
            address += Unit.GetValue();
            return address;
        }
        internal void Parse(string value) {
            NameParser parser = new NameParser();
            if (value == null || value.Length == 0) {
                Street.SetValue3("");
                Prefix.SetValue3("");
                Name.SetValue3("");
                Suffix.SetValue3("");
                Unit.SetValue3("");
            } else {
                // Parser output is mapped across the fields: Street from GetFullName, Prefix from
                // GetSuffix, Name from GetFirstName, Suffix from GetMiddleName and Unit from
                // GetLastName.
                parser.Parse(value);
                Street.SetValue3(parser.GetFullName());
                Prefix.SetValue3(parser.GetSuffix());
                Name.SetValue3(parser.GetFirstName());
                Suffix.SetValue3(parser.GetMiddleName());
                Unit.SetValue3(parser.GetLastName());
            }
            // With Street set and Name's requirement non-zero, the four parts move to state 2.
            // With Street empty they move to state 1. With Street set and Name's requirement
            // already 0, nothing changes.
            if (Street.HasValue() && Name.GetRequirement() != 0) {
                SetState(2);
            } else if (!Street.HasValue()) {
                SetState(1);
            }
        }
        internal void ParseRaw(string value) {
            // All five fields are marked skipped before parsing, which is the only difference from
            // calling Parse directly.
            Street.SetSkipped(true);
            Name.SetSkipped(true);
            Suffix.SetSkipped(true);
            Unit.SetSkipped(true);
            Prefix.SetSkipped(true);
            Parse(value);
        }
        /// <summary>
        /// Street's requirement is left untouched here; SetAll applies the same state to Street as
        /// well.
        /// </summary>
        public void SetState(int state) {
            Name.SetRequirement(state);
            Suffix.SetRequirement(state);
            Unit.SetRequirement(state);
            Prefix.SetRequirement(state);
        }
        public void SetAll(int state) {
            SetState(state);
            Street.SetRequirement(state);
        }
    }
}
