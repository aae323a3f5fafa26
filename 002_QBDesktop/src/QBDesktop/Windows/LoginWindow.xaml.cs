/*
 * Logs the user in against the web service and stores the result. A click posts the user name and
 * password as JSON to "/Login" under the baseURL app setting and waits for the reply with the wait
 * cursor shown. On success it writes the token, site and login time into the setup data and
 * closes; on failure it shows the message and stays open. Login itself never throws: any exception
 * or non-200 status becomes a LoginResult with code "-1".
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using QBDesktop.Methods;
using QBDesktop.Models;

namespace QBDesktop.Windows
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        fileIO fileMethods = new fileIO();

        public LoginWindow()
        {
            InitializeComponent();
        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            string user = userName.Text;
            string pass = password.Password;
            LoginResult login;
            using (new WaitCursor())
            {
                // Login runs as a thread-pool task and .Result blocks the click handler until it
                // finishes, so the window does not respond meanwhile; the wait cursor covers that
                // time.
                login = TaskEx.Run(() => Login(user, pass)).Result;
            }
            // A "-1" code and a missing token both count as failure, so a 200 reply without a
            // token also keeps the window open.
            if (login.ResultInformation.ResultCode == "-1" || string.IsNullOrEmpty(login.Token))
            {
                loginResponse.Content = login.ResultInformation.ResultMessage;
                return;
            }
            // Loading the saved setup first keeps the connection string and other fields; only the
            // login fields are replaced before saving.
            SetupData userInfo = fileMethods.getSetupData();
            userInfo.storedGuid = login.Token;
            userInfo.DSSite = login.Site;
            userInfo.lastDSLogin = DateTime.Now;
            fileMethods.saveSetupData(userInfo);
            this.Close();
        }

        private async Task<LoginResult> Login(string user, string pass)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    string url = ConfigurationManager.AppSettings["baseURL"] + "/Login";
                    string json = new JavaScriptSerializer().Serialize(new { UserName = user, Password = pass });
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
                    requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    using (HttpResponseMessage response = await httpClient.SendAsync(requestMessage))
                    {
                        // Only status 200 is read as a LoginResult; any other status gives code
                        // "-1" with the status name, such as "Unauthorized", as the message.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            return await response.Content.ReadAsAsync<LoginResult>();
                        }
                        LoginResult result = new LoginResult();
                        result.ResultInformation.ResultCode = "-1";
                        result.ResultInformation.ResultMessage = response.StatusCode.ToString();
                        return result;
                    }
                }
            }
            catch (Exception err)
            {
                LoginResult errResult = new LoginResult();
                errResult.ResultInformation.ResultCode = "-1";
                errResult.ResultInformation.ResultMessage = err.Message;
                return errResult;
            }
        }
    }
}
