/*
 * Lets a user pick a batch from a web service and post its transactions as journal entries through
 * the CData QuickBooks provider, then report each outcome back. On load, LoadBatches fills the
 * bound BatchBinding collection from GetBatches. The button handler passes the selected batch to
 * ProcessBatch, which fetches its transactions with getSelectedBatch and inserts one two-line
 * journal entry per transaction. It then uploads the successes and failures through
 * updateDSForGoodTransactions and updateDSForBadTransactions. All four web calls build their URL
 * from the "baseURL" app setting and send the stored token from fileIO's setup data in a Token
 * header, and they return a result object with code "-1" instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using QBDesktop.Models;
using QBDesktop.Methods;
using Newtonsoft.Json;
using System.Configuration;
using System.Net.Http.Formatting;
using Microsoft.Threading;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Data.CData.QuickBooks;
using System.Data.SqlClient;
namespace QBDesktop.Windows
{
    /// <summary>
    /// Interaction logic for BatchView.xaml
    /// </summary>
    public partial class BatchView : Window
    {
        /// <summary>
        /// Backing field for BatchBinding, the list of batches shown in the window.
        /// </summary>
        private ObservableCollection<Batch> _batchBinding;
        private Batch _selectedItem;
        public BatchView()
        {
            InitializeComponent();
            // The collection is created once here; LoadBatches only clears and refills this same
            // instance.
            BatchBinding = new ObservableCollection<Batch>();
            // The window is its own binding source, so bindings resolve against BatchBinding and
            // selectedItem.
            this.DataContext = this;
        }
        /// <summary>
        /// Supplies the setup data (connection string and token) and archives data when an upload
        /// fails.
        /// </summary>
        fileIO fileMethods = new fileIO();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadBatches();
        }
        private void LoadBatches()
        {
            using (new WaitCursor())
            {
                // Clearing before the reload keeps a refresh after processing from listing batches
                // twice.
                if (BatchBinding.Count > 0)
                {
                    BatchBinding.Clear();
                }
                // GetBatches runs on the thread pool, so its awaits do not resume on the UI
                // thread, while .Result blocks this thread until the call returns.
                var batches = TaskEx.Run(() => GetBatches()).Result;
                // The check short-circuits, so Batches is never read when the call failed with
                // code "-1".
                if (batches.ResultInformation.ResultCode != "-1" && batches.Batches.Count != 0)
                {
                    batches.Batches.ForEach(BatchBinding.Add);
                }
                else
                {
                    // A failed call and an empty batch list get different messages, chosen by the
                    // result code.
                    MessageBox.Show(batches.ResultInformation.ResultCode == "-1" ? "Unable to reach AlvaRix Server" : "No Batches to Post");
                }
            }
        }

        public ObservableCollection<Batch> BatchBinding
        {
            get
            {
                return this._batchBinding;
            }
            set
            {
                this._batchBinding = value;
            }
        }

        /// <summary>
        /// The batch chosen in the list; it stays null until one is picked, and the click handler
        /// ignores the click in that case.
        /// </summary>
        public Batch selectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; }
        }

        /// <summary>
        /// Fetches the pending batches. A non-200 status becomes code "-1" with the status name as
        /// its message, for example "Unauthorized". An exception becomes code "-1" with the
        /// exception's message.
        /// </summary>
        private async Task<BatchGetResult> GetBatches()
        {
            try
            {
                SetupData userInfo = fileMethods.getSetupData();
                using (var httpClient = new HttpClient())
                {
                    string url = ConfigurationManager.AppSettings["baseURL"] + "/GetBatches";
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                    requestMessage.Headers.Add("Token", userInfo.storedGuid);
                    using (HttpResponseMessage response = await httpClient.SendAsync(requestMessage))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var batches = await response.Content.ReadAsAsync<BatchGetResult>();
                            return batches;
                        }
                        else
                        {
                            BatchGetResult result = new BatchGetResult();
                            result.ResultInformation.ResultCode = "-1";
                            result.ResultInformation.ResultMessage = response.StatusCode.ToString();
                            return result;
                        }

                        }
                    }
                }
            catch (Exception err)
            {
                var errResult = new BatchGetResult();
                errResult.ResultInformation.ResultCode = "-1";
                errResult.ResultInformation.ResultMessage = err.Message;
                return errResult;
            }
        }

        /// <summary>
        /// Runs ProcessBatch on the selected batch and shows its summary or error text in the
        /// label. The user then chooses between reloading the list (Yes) and closing the window
        /// (No).
        /// </summary>
        private void SelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectedItem != null)
            {
                using (new WaitCursor())
                {
                    batchlistLabel.Content = ProcessBatch(selectedItem);
                }
                // A YesNo box returns only Yes or No, so exactly one of the branches below runs.
                MessageBoxResult result = MessageBox.Show("Yes to refresh.\nNo to exit to main menu.", "Refresh Transactions", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    LoadBatches();
                }
                else if (result == MessageBoxResult.No)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Posts every transaction of the batch as a journal entry and returns a summary text for
        /// the label. A failed insert marks only that transaction and the loop continues, so one
        /// bad row does not stop the rest. Both upload results are checked for "-1" before the
        /// counts are reported.
        /// </summary>
        public string ProcessBatch(Batch selectedBatch)
        {
            var userInfo = fileMethods.getSetupData();
            var refreshedTransactions = TaskEx.Run(() => getSelectedBatch(selectedBatch.BatchKey)).Result;
            // Any message from the server is shown, even when the fetch succeeded.
            if (!String.IsNullOrEmpty(refreshedTransactions.ResultInformation.ResultMessage))
            {
                MessageBox.Show(refreshedTransactions.ResultInformation.ResultMessage);
            }

            // When the fetch failed there is nothing to post, so the message is returned for the
            // label.
            if (refreshedTransactions.ResultInformation.ResultCode == "-1")
            {
                return refreshedTransactions.ResultInformation.ResultMessage;
            }
            int goodCount = 0;
            int badCount = 0;
            string entityType = "Journal Entry";
            // Used as the journal's reference number and stored on each transaction, for example
            // BatchKey 42 gives "Batch:42".
            string entityID = "Batch:" + selectedBatch.BatchKey.ToString();
            // Read once, so every transaction in the batch gets the same integration date.
            DateTime integrationDate = DateTime.Now;
            // One connection is opened for the whole batch and reused by every insert command.
            using (QuickBooksConnection journalEntriesConnection = new QuickBooksConnection(userInfo.connectionString))
            {
                journalEntriesConnection.Open();
                foreach (var trans in refreshedTransactions.Transactions)
                {
                    string transactionDate = trans.qbGLDate.ToString("MM/dd/yyyy");
                    // Declared outside the try so the catch can append the SQL text to the error
                    // message.
                    string commandString = "";
                    try
                    {
                        using (QuickBooksCommand journalEntriesCommand = new QuickBooksCommand())
                        {
                            // A blank or whitespace-only customer key is sent as an empty string
                            // for both entity columns.
                            if (String.IsNullOrWhiteSpace(trans.qbCustomerKey)) { trans.qbCustomerKey = ""; }
                            // The amount is formatted to two decimals, for example 12.5 becomes
                            // "12.50" and 3.456 becomes "3.46".
                            string amount = String.Format("{0:0.00}", trans.donationAmount);
                            // Each insert writes one entry with two lines: a debit to the payment
                            // method account and a credit to the income account. Both lines carry
                            // the same amount, class, memo and customer, so the entry balances.
                            commandString = "Insert Into JournalEntryLines (Date,ReferenceNumber,LineType#1, LineAccountID#1, LineAmount#1,LineEntityID#1,LineClass#1,LineMemo#1,LineType#2, LineAccountID#2, LineAmount#2,LineEntityID#2,LineClass#2,LineMemo#2) Values (@Date,@ReferenceNumber,'Debit',@DebitAccountID,@DebitAmount,@DebitEntityID,@DebitClass,@DebitMemo,'Credit',@CreditAccountID,@CreditAmount,@CreditEntityID,@CreditClass,@CreditMemo)";
                            journalEntriesCommand.CommandText = commandString;
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@Date", transactionDate));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@ReferenceNumber", entityID));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@DebitAccountID", trans.qbPaymentMethodKey));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@DebitAmount", amount));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@DebitEntityID", trans.qbCustomerKey));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@DebitClass", trans.qbclassName));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@DebitMemo", trans.memo));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@CreditAccountID", trans.qbIncomeKey));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@CreditAmount", amount));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@CreditEntityID", trans.qbCustomerKey));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@CreditClass", trans.qbclassName));
                            journalEntriesCommand.Parameters.Add(new QuickBooksParameter("@CreditMemo", trans.memo));
                            journalEntriesCommand.Connection = journalEntriesConnection;
                            journalEntriesCommand.ExecuteNonQuery();

                        }
                        // Success is recorded on the transaction itself, so the good upload
                        // carries the integration date, entity type and reference.
                        goodCount++;
                        trans.successCode = 0;
                        trans.integrationDate = integrationDate.ToString("MM/dd/yyyy");
                        trans.entityType = entityType;
                        trans.entityID = entityID;
                    }
                    catch (Exception err)
                    {
                        // A failure stores code -1 and the exception message plus the command
                        // text, which the bad-transaction upload sends.
                        badCount++;
                        trans.successCode = -1;
                        trans.errorMessage = err.Message + " \n" + commandString;
                    }
                }
            }
            // When nothing succeeded, this fresh result is what the first "-1" check below sees.
            var result = new QueryResult();
            // The full list is captured here because the next blocks replace the Transactions
            // property before filtering.
            var allTransactions = refreshedTransactions.Transactions;
            if (goodCount > 0)
            {
                // This is the same object as refreshedTransactions, not a copy, so afterwards
                // refreshedTransactions.Transactions holds only the successful rows.
                var goodTransactions = refreshedTransactions;
                goodTransactions.Transactions = allTransactions.Where(g => g.successCode == 0).ToList();
                 result = TaskEx.Run(() => updateDSForGoodTransactions(goodTransactions, userInfo)).Result;
            }
            // A failed good upload stops processing before the failed transactions are sent.
            if (result.ResultCode == "-1")
            {
                fileMethods.archiveErrorData(refreshedTransactions, result);
                return "Error with Processing. Contact AlvaRix Support";
            }
            if (badCount > 0)
            {
                var badTransactions = refreshedTransactions;
                // Filtering uses the captured full list, so the failures are still found after the
                // good list replaced the property.
                badTransactions.Transactions = allTransactions.Where(g => g.successCode == -1).ToList();
                result = TaskEx.Run(() => updateDSForBadTransactions(badTransactions, userInfo)).Result;
            }
            if (result.ResultCode == "-1")
            {
                fileMethods.archiveErrorData(refreshedTransactions, result);
                return "Error with Processing. Contact AlvaRix Support";
            }
            // For example, three posted and one failed gives "Transactions Integrated:3
            // Transactions with Errors:1".
            return "Transactions Integrated:" + goodCount.ToString() + " Transactions with Errors:" + badCount.ToString();

        }

        /// <summary>
        /// Posts the successful transactions as JSON and returns the server's QueryResult. A
        /// non-200 status or an exception becomes code "-1" with the status name or exception
        /// message.
        /// </summary>
        public async Task<QueryResult>updateDSForGoodTransactions(TransactionDownv2 selectedTransactions, SetupData userInfo)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    string url = ConfigurationManager.AppSettings["baseURL"] + "/UploadGoodTransactions";
                    // The whole object is serialized, including its result information along with
                    // the filtered transactions.
                    var jsonTransArray = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(selectedTransactions);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                    requestMessage.Headers.Add("Token", userInfo.storedGuid);
                    requestMessage.Content = new StringContent(jsonTransArray, System.Text.Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await httpClient.SendAsync(requestMessage))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var qResult = await response.Content.ReadAsAsync<QueryResult>();
                            return qResult;
                        }
                        else
                        {
                            var qResult = new QueryResult();
                            qResult.ResultCode = "-1";
                            qResult.ResultMessage = response.StatusCode.ToString();
                            return qResult;
                        }

                    }
                }

            }
            catch (Exception err)
            {
                var errResult = new QueryResult();
                errResult.ResultCode = "-1";
                errResult.ResultMessage = err.Message;
                return errResult;
            }
        }

        /// <summary>
        /// Posts the failed transactions as JSON, like updateDSForGoodTransactions. Here a non-200
        /// status or an exception also archives the transactions together with the error result
        /// before returning code "-1".
        /// </summary>
        public async Task<QueryResult>updateDSForBadTransactions(TransactionDownv2 selectedTransactions, SetupData userInfo)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    string url = ConfigurationManager.AppSettings["baseURL"] + "/UploadBadTransactions";
                    var jsonTransArray = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(selectedTransactions);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                    requestMessage.Headers.Add("Token", userInfo.storedGuid);
                    requestMessage.Content = new StringContent(jsonTransArray, System.Text.Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await httpClient.SendAsync(requestMessage))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var qResult = await response.Content.ReadAsAsync<QueryResult>();
                            return qResult;
                        }
                        else
                        {
                            var qResult = new QueryResult();
                            qResult.ResultCode = "-1";
                            qResult.ResultMessage = response.StatusCode.ToString();
                            // The data is archived here, before ProcessBatch sees the "-1" code.
                            fileMethods.archiveErrorData(selectedTransactions, qResult);
                            return qResult;
                        }

                    }
                }
                }
            catch (Exception err)
            {
                var errResult = new QueryResult();
                errResult.ResultCode = "-1";
                errResult.ResultMessage = err.Message;
                fileMethods.archiveErrorData(selectedTransactions, errResult);
                return errResult;
            }
        }

        /// <summary>
        /// Fetches one batch's transactions for posting. Failures come back as code "-1" with the
        /// status name or exception message in ResultInformation.
        /// </summary>
        private async Task<TransactionDownv2> getSelectedBatch(int batchKey)
        {
            try
            {
                SetupData userInfo = fileMethods.getSetupData();
                using (var httpClient = new HttpClient())
                {
                    string url = ConfigurationManager.AppSettings["baseURL"] + "/GetTransactionsv2";
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                    requestMessage.Headers.Add("Token", userInfo.storedGuid);
                    // The batch key travels as a request header, not in the URL.
                    requestMessage.Headers.Add("BatchKey", batchKey.ToString());
                    using (HttpResponseMessage response = await httpClient.SendAsync(requestMessage))
                    {
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var upload = await response.Content.ReadAsAsync<TransactionDownv2>();
                            return upload;
                        }
                        else
                        {
                            var errResult = new TransactionDownv2();
                            errResult.ResultInformation.ResultCode = "-1";
                            errResult.ResultInformation.ResultMessage = response.StatusCode.ToString();
                            return errResult;
                        }

                    }
                }
            }
            catch (Exception err)
            {
                var errResult = new TransactionDownv2();
                errResult.ResultInformation.ResultCode = "-1";
                errResult.ResultInformation.ResultMessage = err.Message;
                return errResult;
            }
        }
    }
}
