/*
 * Settings fileIO stores as JSON: the data connection string, the login token and site, and the
 * times of the last login and last updates.
 */
using System;

namespace QBDesktop.Models
{
    public class SetupData
    {
        public string connectionString { get; set; }
        public string storedGuid { get; set; }
        public string DSSite { get; set; }
        public DateTime lastUpdateDS { get; set; }
        public DateTime lastUpdateQB { get; set; }
        public DateTime lastDSLogin { get; set; }
    }
}
