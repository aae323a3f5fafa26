/*
 * Reads and writes the setup settings as indented JSON in the user's local application data folder
 * and appends failed transaction batches to an error log there. getSetupData returns a new empty
 * SetupData when the file is missing or holds JSON null, so callers can change and save it either
 * way.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using QBDesktop.Models;

namespace QBDesktop.Methods
{
    public class fileIO
    {
        string setupFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\QBDesktopSetup.json";
        string errorFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\ErrorLog.txt";

        public SetupData getSetupData()
        {
            if (!File.Exists(setupFile))
            {
                return new SetupData();
            }
            return JsonConvert.DeserializeObject<SetupData>(File.ReadAllText(setupFile)) ?? new SetupData();
        }

        public void saveSetupData(SetupData data)
        {
            File.WriteAllText(setupFile, JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public void archiveErrorData(TransactionDownv2 transactions, QueryResult result)
        {
            // Each entry is one line with the local time, result code and message, followed by the
            // whole batch serialized as indented JSON.
            File.AppendAllText(errorFile, DateTime.Now + " " + result.ResultCode + " " + result.ResultMessage + Environment.NewLine
                + JsonConvert.SerializeObject(transactions, Formatting.Indented) + Environment.NewLine);
        }
    }
}
