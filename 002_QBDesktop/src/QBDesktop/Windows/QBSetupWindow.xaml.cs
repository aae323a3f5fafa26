using System;
using System.Data.CData.QuickBooks;
using System.Windows;
using QBDesktop.Methods;
using QBDesktop.Models;

namespace QBDesktop.Windows
{
    /// <summary>
    /// Interaction logic for QBSetupWindow.xaml
    /// </summary>
    public partial class QBSetupWindow : Window
    {
        fileIO fileMethods = new fileIO();

        public QBSetupWindow()
        {
            InitializeComponent();
            SetupData userInfo = fileMethods.getSetupData();
            if (!string.IsNullOrEmpty(userInfo.connectionString))
            {
                companyFile.Text = new QuickBooksConnectionStringBuilder(userInfo.connectionString).CompanyFile;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SetupData userInfo = fileMethods.getSetupData();
            QuickBooksConnectionStringBuilder builder = new QuickBooksConnectionStringBuilder(userInfo.connectionString ?? "");
            builder.ApplicationName = "DS QBDesktop";
            builder.CompanyFile = companyFile.Text;
            try
            {
                using (new WaitCursor())
                using (QuickBooksConnection cnn = new QuickBooksConnection(builder.ToString()))
                {
                    cnn.Open();
                }
            }
            catch (Exception x)
            {
                setupResponse.Content = x.Message;
                return;
            }
            userInfo.connectionString = builder.ToString();
            userInfo.lastUpdateQB = DateTime.Now;
            fileMethods.saveSetupData(userInfo);
            this.Close();
        }
    }
}
