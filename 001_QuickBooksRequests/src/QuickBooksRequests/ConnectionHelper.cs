/*
 * Turns the "_connection" row of a request context into the parameters a QuickBooks request needs.
 * The main output is a Name="value" connection string passed to Po under "conn", alongside page
 * size, verbosity, logging, line-item options and the qbXML version. When a remote connector is
 * requested, it locates the connector executable and reads the .ini beside it through
 * IniFileReader. It then adds or updates the options and user sections, rewrites the file when
 * anything differed, and starts or restarts the connector before pointing the connection at
 * localhost. IniSection and IniEntry hold the parsed file, one section per bracketed header.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using QuickBooksRequests;

namespace QuickBooksRequests
{
    /// <summary>
    /// All members are static and the _connection row is fetched again through the document's
    /// ProviderBridge on each call, so no state is held between calls apart from the two public
    /// static strings.
    /// </summary>
    class ConnectionHelper
    {
        /// <summary>
        /// Expects document to be a ProviderBridge, since the cast throws otherwise. Settings are
        /// checked and appended in a fixed order, and QbCloseConnectionCommand runs this before
        /// sending its request.
        /// </summary>
        public static void ApplyConnectionSettings(IDocumentModel document, IPropertyMap parameters) {
            RequestContext context = ((ProviderBridge)(document)).B();
            DataRow2 connection = context.FindItem("_connection");
            // A URL and a company file exclude each other, so the request fails here, before
            // anything reaches parameters, when both pass the check.
            if(!StringUtil.wG(connection.S("url")) && !StringUtil.wG(connection.S("companyfile"))) {
                throw new QbxmlException("You may specify only a URL or a company file. If you are using the RemoteConnector, the Company File parameter will be ignored. Set the company file in the Remote Connector.");
            }

            string conn = "";
            // The remote connector branch is taken only when url is flagged by wG and
            // autostartremoteconnector reads "true" in any letter case. It replaces the URL, User,
            // Password, ApplicationName, CompanyFile and UseRDS entries, while the timeout,
            // firewall and proxy entries below are appended in both branches.
            if (StringUtil.wG(connection.S("url")) && !StringUtil.wG(connection.S("autostartremoteconnector")) && connection.S("autostartremoteconnector").ToLower().Equals("true")) {
                conn += BuildRemoteConnectorSettings(connection);
            } else {
                // Each entry is written as Name="value" followed by one space, so the entries
                // simply run on one after another in the order they are checked.
                if (!StringUtil.wG(connection.S("url"))) conn = conn + "URL=\"" + connection.S("url") + "\" ";
                if (!StringUtil.wG(connection.S("user"))) conn = conn + "User=\"" + connection.S("user") + "\" ";
                if (!StringUtil.wG(connection.S("password"))) conn = conn + "Password=\"" + connection.S("password") + "\" ";
                if (!StringUtil.wG(connection.S("applicationname"))) conn = conn + "ApplicationName=\"" + connection.S("applicationname") + "\" ";
                if (!StringUtil.wG(connection.S("companyfile"))) conn = conn + "CompanyFile=\"" + connection.S("companyfile") + "\" ";
                if (!StringUtil.wG(connection.S("UseRDS"))) conn = conn + "UseRDS=\"" + connection.S("UseRDS") + "\" ";
            }
            if (!StringUtil.wG(connection.S("timeout"))) conn = conn + "Timeout=\"" + connection.S("timeout") + "\" ";
            if (!StringUtil.wG(connection.S("delayafterclose"))) conn = conn + "DelayAfterClose=\"" + connection.S("delayafterclose") + "\" ";
            if (!StringUtil.wG(connection.S("firewallserver"))) conn = conn + "FirewallHost=\"" + connection.S("firewallserver") + "\" ";
            if (!StringUtil.wG(connection.S("firewallpassword"))) conn = conn + "FirewallPassword=\"" + connection.S("firewallpassword") + "\" ";
            if (!StringUtil.wG(connection.S("firewallport"))) conn = conn + "FirewallPort=\"" + connection.S("firewallport") + "\" ";
            // Firewall type names are compared after upper-casing and turned into numeric codes:
            // TUNNEL 1, SOCKS4 2, SOCKS5 3. Any other name adds no FirewallType entry at all.
            if (!StringUtil.wG(connection.S("firewalltype"))) {
                String value = connection.S("firewalltype").ToUpper();
                if (value.Equals("TUNNEL")) conn += "FirewallType=\"1\" ";
                else if (value.Equals("SOCKS4")) conn += "FirewallType=\"2\" ";
                else if (value.Equals("SOCKS5")) conn += "FirewallType=\"3\" ";
            }
            if (!StringUtil.wG(connection.S("firewalluser"))) conn = conn + "FirewallUser=\"" + connection.S("firewalluser") + "\" ";
            // Proxy authorization schemes map to BASIC 0, DIGEST 1, NONE 3 and NTLM 4, and an
            // unrecognised scheme is left out without an error.
            if (!StringUtil.wG(connection.S("proxyauthscheme"))) {
                String value = connection.S("proxyauthscheme").ToUpper();
                if (value.Equals("BASIC")) conn += "ProxyAuthorization=\"0\" ";
                else if (value.Equals("DIGEST")) conn += "ProxyAuthorization=\"1\" ";
                else if (value.Equals("NONE")) conn += "ProxyAuthorization=\"3\" ";
                else if (value.Equals("NTLM")) conn += "ProxyAuthorization=\"4\" ";
            }
            if (!StringUtil.wG(connection.S("proxypassword"))) conn = conn + "ProxyPassword=\"" + connection.S("proxypassword") + "\" ";
            if (!StringUtil.wG(connection.S("proxyport"))) conn = conn + "ProxyPort=\"" + connection.S("proxyport") + "\" ";
            // Proxy SSL modes map to AUTO 0, ALWAYS 1, NEVER 2 and TUNNEL 3, again ignoring letter
            // case and skipping unknown names.
            if (!StringUtil.wG(connection.S("proxyssltype"))) {
                String value = connection.S("proxyssltype").ToUpper();
                if (value.Equals("AUTO")) conn += "ProxySSL=\"0\" ";
                else if (value.Equals("ALWAYS")) conn += "ProxySSL=\"1\" ";
                else if (value.Equals("NEVER")) conn += "ProxySSL=\"2\" ";
                else if (value.Equals("TUNNEL")) conn += "ProxySSL=\"3\" ";
            }
            if (!StringUtil.wG(connection.S("proxyserver"))) conn = conn + "ProxyServer=\"" + connection.S("proxyserver") + "\" ";
            if (!StringUtil.wG(connection.S("proxyuser"))) conn = conn + "ProxyUser=\"" + connection.S("proxyuser") + "\" ";
            // The finished string is passed to Po under "conn" even when no entry was appended.
            parameters.Po("conn", conn);

            // sslacceptservercert travels as its own SSLServerCert parameter rather than inside
            // the connection string.
            if(!StringUtil.wG(connection.S("sslacceptservercert"))) {
                parameters.Po("SSLServerCert", connection.S("sslacceptservercert"));
            }

            // Page size defaults to the string "500", and a supplied value is passed on as text
            // without parsing.
            String pageSize = "500";
            if (!StringUtil.wG(connection.S("pagesize"))) pageSize = connection.S("pagesize");
            parameters.Po("pagesize", pageSize);
            
            // Verbosity defaults to 1 and is converted with StringUtil.wI. Logfile is forwarded
            // only when verbosity is above 1, so a logfile with verbosity 1 is ignored, while
            // verbosity 2 with a logfile forwards both.
            int verbosity = 1;
            if (!StringUtil.wG(connection.S("verbosity"))) verbosity = StringUtil.wI(connection.S("verbosity"));
            parameters.Po("Verbosity", (verbosity + ""));
            if (!StringUtil.wG(connection.S("logfile")) && verbosity > 1) parameters.Po("Logfile", connection.S("logfile"));

            // Timeout is looked up again with a capital T and forwarded on its own as timeout,
            // apart from the Timeout entry the lowercase lookup may already have put into the
            // connection string.
            if (!StringUtil.wG(connection.S("Timeout"))) parameters.Po("timeout", connection.S("Timeout"));
            // The connection-level IncludeLineItems is lowercased and applied only when the wG
            // checks on the request's own includelineitems and id both hold.
            if (!StringUtil.wG(connection.S("IncludeLineItems"))) {
                if(StringUtil.wG(parameters.PX("includelineitems")) && StringUtil.wG(parameters.PX("id"))) {
                       parameters.Po("includelineitems", connection.S("IncludeLineItems").ToLower());
                }
            }
            // Same pattern for IncludeLinkedTxns, written lowercased under includelinkedtxns.
            if (!StringUtil.wG(connection.S("IncludeLinkedTxns"))) {
                if(StringUtil.wG(parameters.PX("")) && StringUtil.wG(parameters.PX("id"))) {
                    parameters.Po("includelinkedtxns", connection.S("IncludeLinkedTxns").ToLower());
                }
            }
            // The remaining flags are copied across unchanged; all are renamed to lowercase keys
            // except UseDefaultAddress and SimplifyAggregates.
            if (!StringUtil.wG(connection.S("WriteToFile"))) parameters.Po("writetofile", connection.S("WriteToFile"));
            if (!StringUtil.wG(connection.S("RecordToFile"))) parameters.Po("recordtofile", connection.S("RecordToFile"));
            if (!StringUtil.wG(connection.S("DelayAfterOpen"))) parameters.Po("delayafteropen", connection.S("DelayAfterOpen"));
            if (!StringUtil.wG(connection.S("UseDefaultAddress"))) parameters.Po("UseDefaultAddress", connection.S("UseDefaultAddress"));
            if (!StringUtil.wG(connection.S("SimplifyAggregates"))) parameters.Po("SimplifyAggregates", connection.S("SimplifyAggregates"));
        }
        /// <summary>
        /// Publishes the version through Po as qbxmlversion and records it on the connection row
        /// with YZ under _temp_qbxmlversion. When the version is flagged by wG or equals QBDEFAULT,
        /// the host is asked through HostQueryVersionProvider only if the inner check holds.
        /// Otherwise the given version is copied as it stands.
        /// </summary>
        public static void ApplyQbXmlVersion(IDocumentModel document, IPropertyMap parameters) {
            RequestContext context = ((ProviderBridge)(document)).B();
            DataRow2 connection = context.FindItem("_connection");
            string version = connection.S("");
            if (StringUtil.wG(version) || version.ToUpper().Equals("QBDEFAULT")) {
                if (StringUtil.wG(connection.S(""))) {
                    connection.YZ("_temp_qbxmlversion", new HostQueryVersionProvider().GetQbxmlVersion(document, parameters));
                }
                parameters.Po("qbxmlversion", connection.S(""));
            } else {
                connection.YZ("_temp_qbxmlversion", connection.S(""));
                parameters.Po("qbxmlversion", connection.S(""));
            }
        }
        
        
        /// <summary>
        /// Returns the connectionobject setting unchanged; QbSearchCommand forwards it on its
        /// nested column request.
        /// </summary>
        public static String GetConnectionObject(IDocumentModel document) {
            RequestContext context = ((ProviderBridge)(document)).B();
            DataRow2 connection = context.FindItem("_connection");
            string connectionObject = connection.S("connectionobject");
            return connectionObject;
        }


        /// <summary>
        /// Used as a key name, not a value: QbSearchCommand looks up the custom-field mode on the
        /// _connection map under this name.
        /// </summary>
        public static String CustomFieldMode = "CustomFieldMode";
        public static String ContactInfoFormat = "XML";

        /// <summary>
        /// For each of QbRequestBuilder.ReservedKeys whose value from col passes the check, the
        /// value is copied into b under the same key. QbSearchCommand calls this when pseudocolumns
        /// contains '*'.
        /// </summary>
        public static void CopyPassthroughInputs(IPropertyMap b, IDocumentModel col) {
            for (int i = 0; i < QbRequestBuilder.ReservedKeys.Length; i++) {
                String key = QbRequestBuilder.ReservedKeys[i];
                if (!StringUtil.wG(col.Yh(key))) b.Po(key, col.Yh(key));
            }
        }

        /// <summary>
        /// Returns the remote-connector entries of the connection string, or an empty string when
        /// no executable is located or the IChannelToken a() check on it fails. User, password,
        /// company file, application name and port come from the connection row.
        /// </summary>
        private static String BuildRemoteConnectorSettings(DataRow2 p) {
            String str = "";
            String connectorPath = p.S("remoteconnectorlocation");
            connectorPath = LocateRemoteConnector(connectorPath);
            if(connectorPath != null && new IChannelToken(connectorPath).a()) {
                // The settings file is expected beside the executable, with .exe replaced by .ini.
                // When that file fails the check, an empty reader is used, which leads to fresh
                // options and user sections being created and written.
                string data = connectorPath.Replace(".exe", ".ini");
                IniFileReader ini = null;
                if(data != null && data.Length > 0 && new IChannelToken(data).a()) {
                    ini = new IniFileReader(data);
                } else {
                    ini = new IniFileReader();
                }
                string port = p.S("port");
                string user = p.S("user");
                string password = p.S("password");
                string companyFile = p.S("companyfile");
                string appName = p.S("applicationname");
                IniSection options = null;
                IniSection userSection = null;
                // options ends up as the last section named options. With a user given,
                // userSection is the section whose name matches it ignoring case; with a null user
                // it is the first non-options section. Example: sections options, guest, admin
                // give admin for user "admin" and guest for a null user.
                for(int i = 0; i < ini.Sections.I(); i++) {
                    IniSection section = ini.Sections.W(i);
                    if(section.Name.ToLower().Equals("options")) {
                        options = section;
                    } else if((user != null && user.Length > 0) || userSection != null) {
                        if(user != null && section.Name.ToLower().Equals(user.ToLower())) {
                            userSection = section;
                        }
                    } else {
                        userSection = section;
                    }
                }

                // changed decides between rewriting the file and running the connector with
                // -restart, or leaving the file alone and running it with -start.
                Boolean changed = false;
                if(options == null) {
                    changed = true;
                    options = new IniSection();
                    options.Name = "options";
                    ini.Sections.Add(options);
                }
                // A supplied port that differs from the stored one replaces it and forces a
                // rewrite.
                if(port != null && !port.Equals(options.Values.a("port"))) {
                    changed = true;
                    options.Values.l("port", port);
                }
                // When the stored port is flagged by wG, 2080 is put in its place after the change
                // checks. This alone does not mark the file as changed, so 2080 appears in the
                // returned URL without the file being rewritten.
                if(StringUtil.wG((string)options.Values.a("port"))) options.Values.l("port", "2080");
                
                // With no matching section, a new one is built from the inputs, filling in a
                // default user name, a generated password and a default application name where
                // those are missing. companyfile is added only when one was given.
                if(userSection == null) {
                    changed = true;
                    if(user == null || user.Length == 0)
                        user = "melmetro";
                    if(password == null || password.Length == 0)
                        password = NameMapper.wf(RandomBytes.e(10));
                    if(appName == null || appName.Length == 0)
                        appName = "MelmeTro QuickBooks Connector";
                    userSection = new IniSection();
                    userSection.Name = user;
                    userSection.Values.l("password", password);
                    userSection.Values.l("appname", appName);
                    if(companyFile != null && companyFile.Length > 0) {
                        userSection.Values.l("companyfile", companyFile);
                    }
                    ini.Sections.Add(userSection);
                } else {
                    // For an existing section, password and application name are replaced only
                    // when NameMapper.p does not flag the supplied value and it differs from the
                    // stored one.
                    if(!NameMapper.p(password) && !password.Equals(userSection.Values.a("password"))) {
                        changed = true;
                        userSection.Values.l("password", password);
                    }
                    if(!NameMapper.p(appName) && !appName.Equals(userSection.Values.a("appname"))) {
                        changed = true;
                        userSection.Values.l("appname", appName);
                    }
                    string currentCompanyFile = (string)userSection.Values.a("companyfile");
                    // The company file is overwritten when the input is flagged by NameMapper.p
                    // while the stored one is not, or when a non-null input differs from the
                    // stored value.
                    if((NameMapper.p(companyFile) && !NameMapper.p(currentCompanyFile)) || (companyFile != null && !companyFile.Equals(currentCompanyFile))) {
                        changed = true;
                        userSection.Values.l("companyfile", companyFile);
                    }
                }
                // On a change the file is written out again from the start: options first, then
                // every other section in list order. Only Values are written, so comments held in
                // Entries are not carried over. Write failures, including an IOException from
                // writer.PX in finally, surface as QbxmlException.
                if(changed) {
                    IniFileWriter writer = null;
                    try {
                        writer = new IniFileWriter(data);
                        WriteSection(writer, options);
                        for(int i = 0; i < ini.Sections.I(); i++) {
                            IniSection section = ini.Sections.W(i);
                            if(!section.Name.ToLower().Equals("options")) {
                                WriteSection(writer, section);
                            }
                        }
                    } catch(Exception ex) {
                        throw new QbxmlException(ex);
                    } finally {
                        if(writer != null) {
                            try {
                                writer.PX();
                            } catch(IOException ex) {
                                throw new QbxmlException(ex);
                            }
                        }
                    }
                    RunRemoteConnector(connectorPath, "-restart");
                } else {
                    RunRemoteConnector(connectorPath, "-start");
                }
                str += "URL='http://localhost:" + options.Values.a("port") + "' ";
                str += "User='" + userSection.Name + "' ";
                str += "Password='" + userSection.Values.a("password") + "' ";
                str += "ApplicationName='" + userSection.Values.a("appname") + "' ";
                if(userSection.Values.a("companyfile") != null && ((string)userSection.Values.a("companyfile")).Length > 0) {
                    str += "CompanyFile='" + userSection.Values.a("companyfile") + "' ";
                }
            }
            return str;
        }

        /// <summary>
        /// Starts the connector hidden and without a window, in the executable's own folder,
        /// capturing standard error. That stream is read to its end before the 2-second wait, so
        /// the call blocks until the process closes it. A non-zero exit code raises
        /// FileReadException with the error text, or with a fixed message when there was none.
        /// </summary>
        private static void RunRemoteConnector(string path, string arguments) {
            Process process = new Process();
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            FileInfo file = new FileInfo(path);
            process.StartInfo.WorkingDirectory = file.Directory.FullName;
            if (arguments != null && !arguments.Equals(""))
                process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = path;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardError = true;
            process.Start();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit(2000);
            if (process.ExitCode != 0)
                throw new FileReadException("RemoteConnector", error.Length > 0 ? error : "Unable to start remote connector.");
        }

        /// <summary>
        /// Writes a blank line, the [name] header and one key=value line per Values key, each ended
        /// with \r\n so IniFileReader splits them the same way.
        /// </summary>
        private static void WriteSection(IniFileWriter writer, IniSection section) {
            try {
                writer.YC(ByteConverter.M("\r\n[" + section.Name + "]\r\n"));
                KeyIterator keys = section.Values.G();
                while (keys.Pr()) {
                    String key = (string)keys.Ph();
                    writer.YC(ByteConverter.M(key + "=" + section.Values.a(key) + "\r\n"));
                }
            } catch (Exception ex) {
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Looks for fileName directly in directory first, then in its QuickBooksRemoteConnector
        /// subfolder, and returns null when neither holds it.
        /// </summary>
        private static String FindConnectorFile(String fileName, String directory)
        {
            String result = FindFileInDirectory(fileName, directory);
            if (result != null && result.Length > 0) return result;
            result = FindFileInDirectory(fileName, directory + "\\QuickBooksRemoteConnector");
            if (result != null && result.Length > 0) return result;
            return null;
        }

        /// <summary>
        /// Scans only the top level of directory and returns the first file in GetFiles order whose
        /// trimmed, lowercased full path ends with fileName, so fileName must be lowercase. Returns
        /// null for a null, empty or missing directory.
        /// </summary>
        private static String FindFileInDirectory(String fileName, String directory) {
            if (directory != null && directory.Length > 0)
            {
                DirectoryInfo dir = new DirectoryInfo(directory);
                if (dir.Exists)
                {
                    FileInfo[] files = dir.GetFiles();
                    for (int i = 0; i < files.Length; i++)
                    {
                        if (files[i].FullName.Trim().ToLower().EndsWith(fileName))
                        {
                            return files[i].FullName;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null location is treated as empty. The search order is the location itself when it
        /// passes both IChannelToken checks, then remoteconnectorservice.exe under that location,
        /// under the current directory and under the executing assembly's folder. The assembly's
        /// CodeBase is turned into a local path first, and null is returned when nothing matches.
        /// </summary>
        private static String LocateRemoteConnector(string location) {
            string fileName = "remoteconnectorservice.exe";
            location = location == null ? "" : location;
            IChannelToken file = new IChannelToken(location);
            if(file.a() && file.S()) {
                return location;
            }
            string found = FindConnectorFile(fileName, location);
            if(found != null && found.Length > 0) return found;
            found = FindConnectorFile(fileName, System.IO.Directory.GetCurrentDirectory());
            if(found != null && found.Length > 0) return found;
            string path = System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            found = FindConnectorFile(fileName, path);
            if(found != null && found.Length > 0) return found;
            return null;
        }
    }
}
namespace QuickBooksRequests {
    /// <summary>
    /// Parses a simple INI file into sections in file order; the parameterless constructor gives an
    /// empty model, used when no settings file exists yet.
    /// </summary>
    internal sealed class IniFileReader {
        string path = "";
        public ItemList<IniSection> Sections = new ItemList<IniSection>();
        
        public IniFileReader() {
        }
        
        public IniFileReader(string fileName) {
            path = fileName;
            // The whole file is read in 4096-byte chunks before parsing, and read or close
            // failures surface as QbxmlException.
            ByteAccumulator buffer = new ByteAccumulator();
            FileByteReader reader = null;
            try {
                reader = new FileByteReader(fileName);
                byte[] chunk = new byte[4096];
                int count = 0;
                while((count = reader.s(chunk, 0, chunk.Length)) > 0) {
                    buffer.E(chunk, 0, count);
                }
            } catch(IOException ex) {
                throw new QbxmlException(ex);
            } finally {
                if(reader != null) {
                    try {
                        reader.PX();
                    } catch(IOException ex) {
                        throw new QbxmlException(ex);
                    }
                }
            }

            String lines = buffer.Q();
            // Lines are split on \r\n, the same ending WriteSection emits.
            String[] allLines = TextHelper.B(lines, "\r\n");
            string sectionName = "";
            int index = -1;
            string value = "", key = "";
            // Lines before the first header go into this placeholder section, which is never added
            // to Sections, so they are discarded.
            IniSection section = new IniSection();
            for(int i = 0; i < allLines.Length; i++) {
                string line = allLines[i];
                // A header is a trimmed line starting with [ and ending with ]. Its name is
                // lowercased, which makes the user-name match in BuildRemoteConnectorSettings
                // case-insensitive.
                if(line.Trim().StartsWith("[") && line.Trim().EndsWith("]")) {
                    line = line.Trim();
                    sectionName = TextHelper.K(line, 1, line.Length - 1).Trim().ToLower();
                    section = new IniSection();
                    section.Name = sectionName;
                    this.Sections.Add(section);
                } else {
                    // Every non-header line gets an IniEntry, including lines without '=', so
                    // Entries follows the line layout while Values holds only key/value pairs.
                    IniEntry entry = new IniEntry();
                    section.Entries.Add(entry);
                    // Text from the first ';' onward counts as the entry's comment and is cut off
                    // before the '=' split.
                    index = line.IndexOf(';');
                    if(index >= 0) {
                        entry.Comment = TextHelper.t(line, index);
                        line = TextHelper.K(line, 0, index).Trim();
                    }
                    index = line.IndexOf('=');
                    if(index < 0) {
                        continue;
                    }
                    // Keys are trimmed and lowercased, values only trimmed, and a line with an
                    // empty key is skipped. Example: "Port = 2080" gives key port and value 2080.
                    key = TextHelper.K(line, 0, index).Trim().ToLower();
                    value = TextHelper.t(line, index + 1).Trim();
                    if(key.Length <= 0) {
                        continue;
                    }
                    entry.Key = key;
                    section.Values.l((object)key, (object)value);
                }
            }
        }
    }
    
    /// <summary>
    /// Values is keyed by lowercased keys, which is why lookups use port, password, appname and
    /// companyfile.
    /// </summary>
    internal sealed class IniSection {
        public String Name = "";
        public ItemList<IniEntry> Entries = new ItemList<IniEntry>();
        public LookupTable Values = new LookupTable();
        
        public IniSection() {
        }
    }
    
    /// <summary>
    /// One per parsed non-header line; Key keeps its initial value for lines without '=' or with an
    /// empty key.
    /// </summary>
    internal sealed class IniEntry {
        public String Key = "";
        public String Comment = "";
        
        public IniEntry() {
        }
    }
}
