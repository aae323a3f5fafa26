/*
 * Drives the main window of a desktop tool that reads customers and accounts from the QuickBooks
 * company file open on this machine, posts them as JSON to a web service, and opens the login,
 * QuickBooks setup and batch-posting dialogs. Settings live in a SetupData object that fileIO
 * loads and saves. The constructor writes a fresh connection string into it, and handlers reload
 * it from file so they see what the child dialogs saved. The upload handler uses one QuickBooks
 * connection and asks the user to confirm the company. It then sends contacts and, only if that
 * succeeds, accounts, and finally stamps the update time. The service address comes from the
 * baseURL app setting, which the radio buttons rewrite in the executable's config file.
 */
namespace QBDesktop
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.CData.QuickBooks;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Web.Script.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using Methods;
    using Models;
    using QBDesktop.Windows;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loads and saves the SetupData settings; used by every handler here and by both upload
        /// helpers.
        /// </summary>
        fileIO fileMethods = new fileIO();

        /// <summary>
        /// Cached settings, replaced by a fresh read from file at start-up, after the login and
        /// setup dialogs close, and before an upload, so it is only as current as the last
        /// getSetupData call.
        /// </summary>
        SetupData userInfo = new SetupData();
        public MainWindow()
        {
            InitializeComponent();

            userInfo = fileMethods.getSetupData();
            bool is64 = System.Environment.Is64BitProcess;

            // Rebuilds the connection string on every start-up and saves it, replacing any stored
            // value. Provider logging at verbosity 5 goes to QBLog.txt under the local application
            // data folder, which button_Click opens.
            QuickBooksConnectionStringBuilder builder = new QuickBooksConnectionStringBuilder();
            builder.ApplicationName = "DS QBDesktop";
            builder.Logfile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QBLog.txt";
            builder.Verbosity = "5";
            builder.Timeout = "120";
            builder.AutoCache = false;
            builder.Offline = false;


            userInfo.connectionString = builder.ToString();
            fileMethods.saveSetupData(userInfo);
            // DateTime.MinValue marks a stamp that was never set, so it shows as "Not updated".
            // The login message depends only on whether a token (storedGuid) is stored.
            updateLabel.Content = userInfo.lastUpdateDS == DateTime.MinValue ? "Not updated" : "Last updated: " + userInfo.lastUpdateDS;
            ErrorResponse.Content = string.IsNullOrEmpty(userInfo.storedGuid) ? "Please login" : $"Logged in to {userInfo.DSSite}";
            qbUpdateLabel.Content = userInfo.lastUpdateQB == DateTime.MinValue ? "Not updated" : "Last QB Information Setup: " + userInfo.lastUpdateQB;

        }


        void Login_Click(object sender, RoutedEventArgs e)
        {

            LoginWindow loginWindow = new LoginWindow();
            loginWindow.ShowDialog();

            // Re-read after the modal dialog closes so that whatever the login dialog saved to
            // file is shown here.
            userInfo = fileMethods.getSetupData();

            if (userInfo != null)
            {
                updateLabel.Content = userInfo.lastUpdateDS == DateTime.MinValue ? "Not updated" : "Last updated: " + userInfo.lastUpdateDS;
                // This label is filled only after a dialog closes, not by the constructor.
                dsUpdatelabel.Content = userInfo.lastDSLogin == DateTime.MinValue ? "Not updated" : "Last Login to AlvaRix: " + userInfo.lastDSLogin;
                qbUpdateLabel.Content = userInfo.lastUpdateQB == DateTime.MinValue ? "Not updated" : "Last QB Information Setup: " + userInfo.lastUpdateQB;
            }
        }

        void UpdateDSMaster_Click(object sender, RoutedEventArgs e)
        {
            userInfo = fileMethods.getSetupData();

            // First prompt. Cancel ends the handler silently, while OK with no stored connection
            // string falls through to the login reminder at the end.
            MessageBoxResult result = MessageBox.Show(string.Format("The application is about to send the account names to AlvaRix from the company file that is currently open in QuickBooks. Please make sure the correct company is open before proceeding."), "Click OK to send your data to AlvaRix", MessageBoxButton.OKCancel);

            if (!string.IsNullOrEmpty(userInfo.connectionString) && result == MessageBoxResult.OK)
            {
                ErrorResponse.Content = "";
                // Keeps the busy cursor for the whole synchronous sequence, including both waits
                // on the uploads.
                using (new WaitCursor())
                {
                    try
                    {
                        // One connection serves all three queries. Any exception from QuickBooks
                        // or from the code below is caught at the end and shown in a message box,
                        // leaving lastUpdateDS unchanged.
                        using (QuickBooksConnection cnn = new QuickBooksConnection(userInfo.connectionString))
                        {
                            //get the company name
                            var companyName = "";

                            List<Contact> Contacts = new List<Contact>();

                            cnn.Open();
                            using (QuickBooksCommand cmd = new QuickBooksCommand("SELECT * FROM CompanyInfo", cnn))
                            {
                                QuickBooksDataReader rdr = cmd.ExecuteReader();
                                if (rdr.HasRows)
                                {
                                    // If several rows come back, the name from the last row is the
                                    // one shown. With no rows it stays empty.
                                    while (rdr.Read())
                                    {
                                        companyName = rdr["Name"].ToString();
                                    }
                                }
                            }

                            // Second confirmation, so the user can compare the open company with
                            // the site the data will go to.
                            MessageBoxResult companyCheck = System.Windows.MessageBox.Show("Current company: " + companyName + "\nCurrent AlvaRix Site: " + userInfo.DSSite, "Click OK to send your data to AlvaRix", MessageBoxButton.OKCancel);

                            if (!string.IsNullOrEmpty(userInfo.connectionString) && companyCheck == MessageBoxResult.OK)
                            {

                                using (QuickBooksCommand cmd = new QuickBooksCommand("SELECT ID,Name FROM Customers", cnn))
                                {
                                    QuickBooksDataReader rdr = cmd.ExecuteReader();
                                    if (rdr.HasRows)
                                    {
                                        while (rdr.Read())
                                        {
                                            Contact xContact = new Contact();
                                            xContact.Name = rdr["Name"].ToString();
                                            xContact.ID = rdr["ID"].ToString();

                                            Contacts.Add(xContact);
                                        }
                                    }
                                }

                                // Runs the async upload on a pool thread and waits for it through
                                // Result, so the window is held until the response arrives.
                                // UploadContact reports failure as ResultCode "-1" rather than by
                                // throwing.
                                var contactResult = System.Threading.Tasks.TaskEx.Run(() => { return UploadContact(Contacts); }).Result;

                                // Accounts are read and sent only after contacts succeed. Any
                                // result code other than "-1" counts as success.
                                if (contactResult.ResultCode != "-1")
                                {
                                    List<Account> Accounts = new List<Account>();

                                    using (QuickBooksCommand cmd = new QuickBooksCommand("SELECT ID,Name,Type,Number FROM Accounts ORDER BY Number", cnn))
                                    {
                                        QuickBooksDataReader rdr = cmd.ExecuteReader();
                                        if (rdr.HasRows)
                                        {
                                            while (rdr.Read())
                                            {
                                                Account xAccount = new Account();
                                                // The sent name is the trimmed account number, a
                                                // dash, then the name. For example, number " 4000 "
                                                // and name "Sales" give "4000-Sales", and an empty
                                                // number gives "-Sales".
                                                xAccount.Name = rdr["Number"].ToString().Trim() + "-" + rdr["Name"].ToString();
                                                xAccount.ID = rdr["ID"].ToString();
                                                xAccount.Type = rdr["Type"].ToString();

                                                // Only income, bank and other-current-asset accounts
                                                // are sent. The ORDER BY Number in the query keeps
                                                // them in account-number order.
                                                if (xAccount.Type == "INCOME" || xAccount.Type == "BANK" || xAccount.Type == "OTHERCURRENTASSET")
                                                {
                                                    Accounts.Add(xAccount);
                                                }
                                            }
                                        }
                                    }

                                    var transactionResult = System.Threading.Tasks.TaskEx.Run(() => { return UploadAccounts(Accounts); }).Result;

                                    if (transactionResult.ResultCode != "-1")
                                    {
                                        // The label and the saved timestamp are updated only when
                                        // both uploads succeed.
                                        updateLabel.Content = "Last updated: " + DateTime.Now;

                                        userInfo.lastUpdateDS = DateTime.Now;
                                        fileMethods.saveSetupData(userInfo);
                                    }
                                    else
                                    {
                                        // The failure text is shown both in a dialog and in the
                                        // window's error label.
                                        System.Windows.MessageBox.Show(transactionResult.ResultMessage);

                                        ErrorResponse.Content = transactionResult.ResultMessage;
                                    }
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show(contactResult.ResultMessage);

                                    ErrorResponse.Content = contactResult.ResultMessage;
                                }

                            }
                        }
                    }
                    catch (Exception x)
                    {
                        System.Windows.MessageBox.Show(x.Message);
                    }
                }
            }
            else if (result != MessageBoxResult.Cancel)
            {
                // Reached when OK was pressed but no connection string is stored.
                MessageBox.Show("Please log in!");
            }
        }

        /// <summary>
        /// Posts the contact list as a JSON array to baseURL plus "/UploadContact", with the stored
        /// token in a Token header. Only HTTP 200 is parsed as a QueryResult. Any other status
        /// becomes ResultCode "-1" with the status name as the message, and any exception becomes
        /// "-1" with its message, so callers check ResultCode instead of catching.
        /// </summary>
        private async System.Threading.Tasks.Task<QueryResult> UploadContact(List<Contact> newContact)
        {
            try
            {
                // Reads the token from file again rather than using the window's cached settings.
                var userInfo = fileMethods.getSetupData();

                using (var client = new HttpClient())
                {
                    string uri = ConfigurationManager.AppSettings["baseURL"] + "/UploadContact";

                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    string json = serializer.Serialize(newContact);

                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));

                    var message = new HttpRequestMessage(HttpMethod.Post, uri);
                    message.Headers.Add("Token", userInfo.storedGuid);
                    message.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    QueryResult check = null;

                    var result = await client.SendAsync(message);

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A 200 response whose body cannot be read as a QueryResult throws here
                        // and is turned into a "-1" result by the catch below.
                        check = await result.Content.ReadAsAsync<QueryResult>();
                    }
                    else
                    {
                        check = new QueryResult()
                        {
                            ResultCode = "-1",
                            ResultMessage = result.StatusCode.ToString()
                        };
                    }

                    return check;
                }
            }
            catch (Exception x)
            {
                return new QueryResult()
                {
                    ResultCode = "-1",
                    ResultMessage = x.Message
                };
            }
        }

        /// <summary>
        /// Same request and error handling as UploadContact, but sends the account list to
        /// "/UploadAccount". Changes to the request shape or the result handling need to be made in
        /// both methods.
        /// </summary>
        private async System.Threading.Tasks.Task<QueryResult> UploadAccounts(List<Account> newAccount)
        {
            try
            {
                var userInfo = fileMethods.getSetupData();

                using (var client = new HttpClient())
                {
                    string uri = ConfigurationManager.AppSettings["baseURL"] + "/UploadAccount";

                    JavaScriptSerializer serializer = new JavaScriptSerializer();

                    string json = serializer.Serialize(newAccount);

                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));

                    var message = new HttpRequestMessage(HttpMethod.Post, uri);
                    message.Headers.Add("Token", userInfo.storedGuid);
                    message.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    QueryResult check = null;

                    var result = await client.SendAsync(message);

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        check = await result.Content.ReadAsAsync<QueryResult>();
                    }
                    else
                    {
                        check = new QueryResult()
                        {
                            ResultCode = "-1",
                            ResultMessage = result.StatusCode.ToString()
                        };
                    }

                    return check;
                }
            }
            catch (Exception x)
            {
                return new QueryResult()
                {
                    ResultCode = "-1",
                    ResultMessage = x.Message
                };
            }
        }

        void PostTransactions_Click(object sender, RoutedEventArgs e)
        {
            // Uses a local copy; the window's userInfo field is left as it was.
            var userInfo = fileMethods.getSetupData();

            // As in UpdateDSMaster_Click, Cancel on either prompt ends the handler without a
            // message.
            MessageBoxResult result = System.Windows.MessageBox.Show("Important: Actions completed on the following screen cannot be undone. \n Please ensure the correct QuickBooks company file is currently open. If other QuickBooks company files are open, you must close them before proceeding.", "Alert!", MessageBoxButton.OKCancel);

            if (!string.IsNullOrEmpty(userInfo.connectionString) && result == MessageBoxResult.OK)
            {
                using (QuickBooksConnection cnn = new QuickBooksConnection(userInfo.connectionString))
                {
                    //get the company name
                    var companyName = "";

                    cnn.Open();
                    using (QuickBooksCommand cmd = new QuickBooksCommand("SELECT * FROM CompanyInfo", cnn))
                    {
                        QuickBooksDataReader rdr = cmd.ExecuteReader();
                        if (rdr.HasRows)
                        {
                            while (rdr.Read())
                            {
                                companyName = rdr["Name"].ToString();
                            }
                        }
                    }

                    MessageBoxResult companyCheck = System.Windows.MessageBox.Show("Current company: " + companyName + "\nCurrent AlvaRix Site: " + userInfo.DSSite, "Click OK to continue to post transactions", MessageBoxButton.OKCancel);

                    if (!string.IsNullOrEmpty(userInfo.connectionString) && companyCheck == MessageBoxResult.OK)
                    {
                        // The QuickBooks connection opened above stays open while the modal batch
                        // window runs, because it is disposed only after ShowDialog returns.
                        BatchView batchWindow = new BatchView();
                        ErrorResponse.Content = " ";
                        batchWindow.ShowDialog();
                    }
                    else if (companyCheck != MessageBoxResult.Cancel)
                    {
                        MessageBox.Show("Please log in!");
                    }

                }
            }
        }

        /// <summary>
        /// Clears the error label, shows the setup dialog modally, then reloads settings from file
        /// to refresh all three status labels.
        /// </summary>
        void QBSetup_Click(object sender, RoutedEventArgs e)
        {
            QBSetupWindow qbSetupWindow = new QBSetupWindow();
            ErrorResponse.Content = "";
            qbSetupWindow.ShowDialog();

            userInfo = fileMethods.getSetupData();

            if (userInfo != null)
            {
                updateLabel.Content = userInfo.lastUpdateDS == DateTime.MinValue ? "Not updated" : "Last updated: " + userInfo.lastUpdateDS;
                dsUpdatelabel.Content = userInfo.lastDSLogin == DateTime.MinValue ? "Not updated" : "Last Login to AlvaRix: " + userInfo.lastDSLogin;
                qbUpdateLabel.Content = userInfo.lastUpdateQB == DateTime.MinValue ? "Not updated" : "Last QB Information Setup: " + userInfo.lastUpdateQB;
            }
        }

        /// <summary>
        /// Opens the application's error log and the provider's QBLog.txt with their associated
        /// programs. Each is tried separately, so a missing file does not stop the other from
        /// opening.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            string myFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\ErrorLog.txt";
            string qbLog = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QBLog.txt";

            try
            {
                Process.Start(myFile);
            }
            catch (Exception) { }

            try
            {
                Process.Start(qbLog);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The production address is chosen for every radio button whose content is not the string
        /// "Beta".
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radio = sender as RadioButton;
            var content = radio.Content;
            if (content != null && (string)content == "Beta")
            {
                SetBaseUrl("https://betaapi.vendor.example/QB/api/qbdesktop");
            }
            else
            {
                SetBaseUrl("https://api.vendor.example/QB/api/qbdesktop");
            }
        }

        /// <summary>
        /// Writes the address into the executable's config file, then refreshes appSettings so the
        /// upload helpers read the new baseURL on their next call. When the value already matches,
        /// the file is not touched.
        /// </summary>
        private void SetBaseUrl(string url)
        {
            if (ConfigurationManager.AppSettings["baseURL"] == url)
            {
                return;
            }
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Remove followed by Add replaces the entry whether or not it already existed.
            config.AppSettings.Settings.Remove("baseURL");
            config.AppSettings.Settings.Add("baseURL", url);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
