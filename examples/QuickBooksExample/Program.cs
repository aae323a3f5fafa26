// Lists the customers and accounts of a copy of the QuickBooks stand-in's sample company and posts a journal entry
// as 002_QBDesktop's BatchView does. Run: mono examples/QuickBooksExample/bin/Debug/net48/QuickBooksExample.exe
using System;
using System.Data.CData.QuickBooks;
using System.IO;

namespace QuickBooksExample
{
    internal static class Program
    {
        private static void Main()
        {
            // Each run works on a fresh temp copy with a unique name, so the sample company file
            // beside the program is never changed and runs do not collide.
            string company = Path.Combine(Path.GetTempPath(), "QuickBooksExample-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleCompany.xml"), company);
            QuickBooksConnectionStringBuilder builder = new QuickBooksConnectionStringBuilder();
            builder.ApplicationName = "QuickBooks Example";
            builder.CompanyFile = company;
            builder.Timeout = "120";
            builder.AutoCache = false;
            builder.Offline = false;
            // These stay null until a matching row is read; the insert below passes whatever they
            // hold.
            string customerId = null, bankId = null, incomeId = null;
            using (QuickBooksConnection cnn = new QuickBooksConnection(builder.ToString()))
            {
                cnn.Open();
                Console.WriteLine("Customers:");
                using (QuickBooksDataReader rdr = new QuickBooksCommand("SELECT ID,Name FROM Customers", cnn).ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Console.WriteLine("  {0}  {1}", rdr["ID"], rdr["Name"]);
                        // The ?? keeps the first ID seen, so the first customer listed becomes the
                        // entity on both journal lines.
                        customerId = customerId ?? rdr["ID"].ToString();
                    }
                }
                Console.WriteLine("Accounts:");
                using (QuickBooksDataReader rdr = new QuickBooksCommand("SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number", cnn).ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Console.WriteLine("  {0}  {1}-{2} ({3})", rdr["ID"], rdr["Number"], rdr["Name"], rdr["Type"]);
                        // The first account of type BANK becomes the debit account and the first
                        // INCOME account the credit account; ordering by Number makes that the
                        // lowest-numbered one of each type.
                        bankId = bankId ?? (rdr["Type"].ToString() == "BANK" ? rdr["ID"].ToString() : null);
                        incomeId = incomeId ?? (rdr["Type"].ToString() == "INCOME" ? rdr["ID"].ToString() : null);
                    }
                }
                using (QuickBooksCommand cmd = new QuickBooksCommand("Insert Into JournalEntryLines (Date,ReferenceNumber,LineType#1, LineAccountID#1, LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2, LineAccountID#2, LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2) Values (@Date,@ReferenceNumber,'Debit',@DebitAccountID,@DebitAmount,@DebitEntityID,@DebitClass,@DebitMemo,'Credit',@CreditAccountID,@CreditAmount,@CreditEntityID,@CreditClass,@CreditMemo)", cnn))
                {
                    // Formats with two decimals in the current culture, so 125m becomes "125.00",
                    // or "125,00" where the decimal separator is a comma.
                    string amount = string.Format("{0:0.00}", 125m);
                    // The date goes in as month/day/year text built from today's date.
                    cmd.Parameters.Add(new QuickBooksParameter("@Date", DateTime.Today.ToString("MM/dd/yyyy")));
                    cmd.Parameters.Add(new QuickBooksParameter("@ReferenceNumber", "Batch:1"));
                    // Adds five parameters per side, so @DebitAccountID gets bankId and
                    // @CreditAccountID gets incomeId, while amount, customer, empty class and memo
                    // match on both sides.
                    foreach (string side in new[] { "Debit", "Credit" })
                    {
                        cmd.Parameters.Add(new QuickBooksParameter("@" + side + "AccountID", side == "Debit" ? bankId : incomeId));
                        cmd.Parameters.Add(new QuickBooksParameter("@" + side + "Amount", amount));
                        cmd.Parameters.Add(new QuickBooksParameter("@" + side + "EntityID", customerId));
                        cmd.Parameters.Add(new QuickBooksParameter("@" + side + "Class", ""));
                        cmd.Parameters.Add(new QuickBooksParameter("@" + side + "Memo", "Donation"));
                    }
                    // Prints the affected-row count that ExecuteNonQuery returns, as the provider
                    // reports it.
                    Console.WriteLine("Journal entry inserted: {0} row(s)", cmd.ExecuteNonQuery());
                }
                // Reading every journal entry line back lists the new lines together with any
                // already in the company file.
                using (QuickBooksDataReader rdr = new QuickBooksCommand("SELECT * FROM JournalEntryLines", cnn).ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        Console.WriteLine("  {0}  {1}  {2,-6} {3,-10} {4}", rdr["ID"], rdr["ReferenceNumber"], rdr["LineType"], rdr["LineAccount"], rdr["LineAmount"]);
                    }
                }
            }
            // The temp copy is left in place so it can be inspected after the run.
            Console.WriteLine("Company file: " + company);
        }
    }
}
