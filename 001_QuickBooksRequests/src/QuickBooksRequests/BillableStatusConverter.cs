/*
 * Maps billable-status names to the integer codes 0 to 3 and back, throwing QbxmlException for
 * anything outside those four. ParseBillableStatus and FormatBillableStatus are inverses, so a
 * name parsed and then formatted comes back upper-cased.
 */
namespace QuickBooksRequests {
using System;

    internal sealed class BillableStatusConverter {

        internal static int Uu = 0;

        // Converts the friendly name for a Billable Status into the value expected by QuickBooks
        public static int ParseBillableStatus(string name) {
            // -1 marks "no match", and the check below turns it into an exception.
            int i = -1;
            // Each comparison lower-cases the input, so "Billable", "BILLABLE" and "billable" all
            // give 1; a null name throws NullReferenceException before any match.
            if (name.ToLower().Equals("empty")) {
                i = 0;
            }
            else if (name.ToLower().Equals("billable")) {
                i = 1;
            }
            else if (name.ToLower().Equals("notbillable")) {
                i = 2;
            }
            else if (name.ToLower().Equals("hasbeenbilled")) {
                i = 3;
            }
            if (i == -1) {
                throw new QbxmlException("Invalid BillableStatus value [" + name + "]");
            }
            return i;
        }

        // Converts the raw value returned from QuickBooks to a more friendly name
        public static string FormatBillableStatus(int value) {
            // An empty string marks "no match", so a value such as 4 or -1 reaches the throw
            // below.
            string s = "";
            if (value == 0) {
                s = "EMPTY";
            }
            else if (value == 1) {
                s = "BILLABLE";
            }
            else if (value == 2) {
                s = "NOTBILLABLE";
            }
            else if (value == 3) {
                s = "HASBEENBILLED";
            }
            if ("" == s) {
                throw new QbxmlException("Invalid Billable Status value[" + value + "].");
            }
            return s;
        }

        public BillableStatusConverter() {
        }
    }
}
