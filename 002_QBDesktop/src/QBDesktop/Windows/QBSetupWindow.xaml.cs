/*
 * Tests the saved connection string before recording it as good. On Save it opens a connection and
 * runs a query on the company info; if that succeeds it stamps lastUpdateQB with the current time,
 * saves the setup and closes the window. Any exception shows its message in the window and leaves
 * the setup file unchanged.
 */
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
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SetupData userInfo = fileMethods.getSetupData();
            try
            {
                using (new WaitCursor())
                using (QuickBooksConnection cnn = new QuickBooksConnection(userInfo.connectionString))
                {
                    cnn.Open();
                    using (QuickBooksCommand cmd = new QuickBooksCommand("SELECT Name FROM CompanyInfo", cnn))
                    {
                        cmd.ExecuteReader();
                    }
                }
            }
            catch (Exception x)
            {
                setupResponse.Content = x.Message;
                return;
            }
            // Reached only after the connection opened and the test query ran without an
            // exception.
            userInfo.lastUpdateQB = DateTime.Now;
            fileMethods.saveSetupData(userInfo);
            this.Close();
        }
    }
}
