/*
 * Windows Installer custom actions that read and write installer session properties to pass their
 * results to the rest of setup. One action detects an existing ITSPlatform service, one pauses
 * setup, and one trims TOKEN and checks that it has GUID form. Token extraction looks for "_TKN"
 * followed by a GUID, in turn in the wrapper exe name, the MSI path, and then backup copies of the
 * setup log files, and stores the first valid GUID in TOKEN. Proxy loading looks for the file
 * named by ProxyFile beside the wrapper exe, then beside the MSI, deserializes it into JSONConfig
 * and sets the PROXY* properties. Both extraction actions do nothing when RMMAGENTPRESENT is
 * non-empty, and they report Success even when they find nothing or hit an error.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;
using Newtonsoft.Json;

namespace WinInstallerCustomActions
{
    /// <summary>
    /// Every entry point is static, takes the installer Session, and reports through session
    /// properties and the log. The helper methods carry no CustomAction attribute, so they are only
    /// reached through the actions below.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// Returns Failure both when the service exists and when listing services throws. Only the
        /// service-found and not-found paths set IS_ITSPLATFORM_PRESENT, so read that property to
        /// tell these outcomes apart.
        /// </summary>
        [CustomAction]
        public static ActionResult CheckITSPlatformInstallationSilent(Session session)
        {
            session.Log("WinInstallerCustomActions.CA.CheckITSPlatformInstallationSilent: Starting to check if ITSPlatform Service already exists");
            try
            {
                string serviceName = "ITSPlatform";
                var services = ServiceController.GetServices();
                foreach (var service in services)
                {
                    // Uses an ordinal, case-sensitive compare, so a service registered as
                    // "itsplatform" would not match.
                    if (service.ServiceName == serviceName)
                    {
                        session["IS_ITSPLATFORM_PRESENT"] = "true";
                        session.Log("WinInstallerCustomActions.CA.CheckITSPlatformInstallationSilent: Identified that ITSPlatform is present");                        
                        // The loop stops at the first match, and the result is Failure even though
                        // the check itself worked.
                        return ActionResult.Failure;
                    }
                }
                session["IS_ITSPLATFORM_PRESENT"] = "false";
                session.Log("WinInstallerCustomActions.CA.CheckITSPlatformInstallationSilent: Found no existing installation of ITSPlatform");
            }
            catch (Exception ex) 
            {
                session.Log($"WinInstallerCustomActions.CA.CheckITSPlatformInstallationSilent: Error Checking if ITSPlatform is present, Error:{ex.Message}");
                return ActionResult.Failure;
            }
            session.Log("WinInstallerCustomActions.CA.CheckITSPlatformInstallationSilent: Completed check for ITSPlatform");
            return ActionResult.Success;
        }

        /// <summary>
        /// Reports Success for both valid and invalid tokens, so callers must read IS_VALID_TOKEN.
        /// Only an exception in the regex step produces Failure.
        /// </summary>
        [CustomAction]
        public static ActionResult ValidateIfGUID(Session session)
        {
            // The trimmed value is written back, so later actions see it too. For example, "
            // 12345678-1234-1234-1234-123456789abc " is stored without the surrounding spaces.
            session["TOKEN"] = session["TOKEN"].Trim();
            string value = session["TOKEN"];
            session.Log("WinInstallerCustomActions.CA.ValidateIfGUID: Starting to check if token {0} is a valid GUID", value);
            try
            {
                // The pattern is anchored and needs exactly 36 characters: 8-4-4-4-12 hex digits
                // split by hyphens. Braces, extra text or missing hyphens are rejected. ParseGUUID
                // also accepts optional braces.
                Regex regex = new Regex("^([0-9A-Fa-f]{8}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{4}[-][0-9A-Fa-f]{12})$");
                if (regex.IsMatch(value))
                {
                    session.Log("WinInstallerCustomActions.CA.ValidateIfGUID: The token {0} is a valid GUID", value);
                    session["IS_VALID_TOKEN"] = "true";
                }
                else
                {
                    session.Log("WinInstallerCustomActions.CA.ValidateIfGUID: The token {0} is not a valid GUID", value);
                    session["IS_VALID_TOKEN"] = "false";
                }
            }
            catch (Exception ex)
            {
                session.Log($"WinInstallerCustomActions.CA.ValidateIfGUID: Error Checking if token is a valid GUID, Error:{ex.Message}");
                session["IS_VALID_TOKEN"] = "false";
                return ActionResult.Failure;
            }
            session.Log("WinInstallerCustomActions.CA.ValidateIfGUID: Completed validating if token {0} is a valid GUID", value);
            return ActionResult.Success;
        }

        /// <summary>
        /// An empty, non-numeric or out-of-range value is logged and leaves sleepTime at 0, so
        /// there is no delay. The action always returns Success and blocks its thread for the whole
        /// wait.
        /// </summary>
        [CustomAction]
        public static ActionResult SleepDuringInstall(Session session)
        {
            int sleepTime = 0;
            var sleepTimeStr = session["SleepTimeMinutes"];
            session.Log($"WinInstallerCustomActions.CA.SleepDuringInstall : Begin SleepDuringInstall");
            try
            {
                // Int16 limits the value to -32768 through 32767 minutes.
                sleepTime = Int16.Parse(sleepTimeStr);
            }
            catch (Exception ex)
            {
                session.Log($"WinInstallerCustomActions.CA.SleepDuringInstall : Exception while parsing time {sleepTimeStr} to integer, with error - {ex}");
            }

            session.Log($"WinInstallerCustomActions.CA.SleepDuringInstall : Sleeping for {sleepTime} minutes");
            // For example, "5" gives 5*60*1000 = 300000 ms. The largest Int16, 32767, gives
            // 1966020000 ms, which still fits in an int.
            Thread.Sleep(sleepTime * 60 * 1000);
            session.Log($"WinInstallerCustomActions.CA.SleepDuringInstall : End SleepDuringInstall");

            return ActionResult.Success;
        }

        /////////////////////////////////////////////////////////
        // Copy Proxy Details from File
        /////////////////////////////////////////////////////////

        [CustomAction]
        public static ActionResult ProxyDetailsFromFile(Session session)
        {
            // A non-empty RMMAGENTPRESENT, which is logged as REGID, skips proxy loading entirely
            // and leaves every PROXY* property untouched.
            var rmmAgentPresent = session["RMMAGENTPRESENT"];
            if (rmmAgentPresent.Length != 0)
            {
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Skipping extraction of proxy details as legacy RMM Agent Present, with REGID : {rmmAgentPresent}");
                return ActionResult.Success;
            }

            // Declared outside the try so the catch can name the file in its log line.
            var proxyFile = "";
            try
            {
                // ProxyFile is a file name that is resolved against the folder of the wrapper exe
                // or of the MSI, as CreateRequiredFilePath shows. It is not a full path.
                proxyFile = session["ProxyFile"];
                var wrapperExeFileName = session["WIXEXENAME"];
                var originalDatabase = session["OriginalDatabase"];

                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Begin ProxyDetailsFromFile");
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Wrapper Exe File Name extracted - {wrapperExeFileName}");
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Original Database (msi file) extracted - {originalDatabase}");
                

                if (proxyFile.Length == 0)
                {
                    session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Cannot extract proxy details as ProxyFile property is empty.");
                    return ActionResult.Success;
                }

                // First try with Wrapper Exe File Name
                if (wrapperExeFileName.Length != 0 && ProxyDetailsFromProxyFile(wrapperExeFileName, proxyFile, session))
                {
                    // The file beside the wrapper exe wins. The MSI folder is only tried when
                    // WIXEXENAME is empty or that attempt returns false.
                    session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Using WrapperExeFileName, successfully extracted proxy details from file - {proxyFile}");
                    return ActionResult.Success;
                }

                // Then with Original Database
                if (originalDatabase.Length != 0 && ProxyDetailsFromProxyFile(originalDatabase, proxyFile, session))
                {
                    session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Using OriginalDatabase, successfully extracted proxy details from file - {proxyFile}");
                    return ActionResult.Success;
                }

                // Reached when neither folder holds a usable file. Like every other path, it ends
                // in Success, so the PROXY* properties simply stay unset.
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Failed to extracted proxy details from file - {proxyFile}");
            }
            catch (Exception ex)
            {
                // An exception while reading or parsing the file beside the wrapper exe lands here
                // directly, so the MSI folder is not tried in that case.
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : Exception occured extracting proxy details from file - {proxyFile}, with error - {ex}");
            }
            finally
            {
                // Runs on the early returns inside the try as well, so End is logged on every path
                // except the RMM skip above.
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromFile : End ProxyDetailsFromFile");
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// `property` is the full path of a file whose folder is used, not a property name. If
        /// CreateRequiredFilePath returns "", File.Exists is false for it and the method returns
        /// false. PROXYFILEPATH is set only after the properties are parsed and set.
        /// </summary>
        public static bool ProxyDetailsFromProxyFile(string property, string proxyFileName, Session session)
        {
            var proxyFilePath = CreateRequiredFilePath(property, proxyFileName);
            if (!File.Exists(proxyFilePath))
            {
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromProxyFile : Invalid Path or File does not exist - {proxyFilePath}");
                return false;
            }

            // Exceptions from reading or deserializing are not caught here; they pass to
            // ProxyDetailsFromFile.
            if (ParseProxyJSONToProperties(proxyFilePath, session))
            {
                session.Log($"WinInstallerCustomActions.CA.ProxyDetailsFromProxyFile : Successfully extracted proxy setting from - {proxyFilePath}");
                session["PROXYFILEPATH"] = proxyFilePath;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Expects a top-level object with a proxySetting member. Json.NET matches member names
        /// without regard to case by default. An empty file deserializes to null and is handled
        /// below, while malformed JSON throws to the caller.
        /// </summary>
        public static bool ParseProxyJSONToProperties(string jsonFilePath, Session session)
        {
            JSONConfig jsonObject;

            using (StreamReader file = File.OpenText(jsonFilePath))
            {
                var jsonString = file.ReadToEnd();
                jsonObject = JsonConvert.DeserializeObject<JSONConfig>(jsonString);
            }

            ProxySetting proxyDetails = jsonObject == null ? null : jsonObject.proxySetting;
            if (proxyDetails != null)
            {
                // Port -1 is the ProxySetting default, so a file with no port is rejected. For
                // example, {"proxySetting":{"Protocol":"http","IP":"proxyhost"}} keeps Port at -1
                // and returns false. Other port values, including 0, pass this check.
                if (proxyDetails.Port == -1 || String.IsNullOrEmpty(proxyDetails.IP))
                {
                    session.Log($"WinInstallerCustomActions.CA.ParseProxyJSONToProperties : IP and/or Port is empty or invalid. Not setting proxy properties");
                    return false;
                }
                session["PROXYPROTOCOL"] = proxyDetails.Protocol;
                session["PROXYIP"] = proxyDetails.IP;
                session["PROXYPORT"] = proxyDetails.Port.ToString();
                // Credentials are always set to empty strings. The UserName and Password read from
                // the file are not copied.
                session["PROXYUSERNAME"] = "";
                session["PROXYPASSWORD"] = "";
                // This is the only place that sets PROXYREQUIRED, so it is "1" only after a valid
                // IP and port have been loaded.
                session["PROXYREQUIRED"] = "1";
                session.Log($"WinInstallerCustomActions.CA.ParseProxyJSONToProperties : Successfully set the proxy properties");
                return true;
            }
            session.Log($"WinInstallerCustomActions.CA.ParseProxyJSONToProperties : Deserialized JSON object is null. Not setting proxy properties");
            return false;
        }

        /// <summary>
        /// For example, "C:\Setup\agent.exe" with "proxy.json" gives "C:\Setup\proxy.json" on the
        /// first try. A relative input such as "agent.exe" has an empty folder, so Combine yields
        /// the unrooted "proxy.json" and the code falls through to the second form.
        /// </summary>
        public static string CreateRequiredFilePath(string filepath, string fileName)
        {
            string reqPath;
            string dirPath = Path.GetDirectoryName(filepath);
            reqPath = Path.Combine(dirPath, fileName);

            // Testing in case the above does not work
            if (reqPath.Length != 0 && Path.IsPathRooted(reqPath))
            {
                return reqPath;
            }
            reqPath = dirPath + Path.PathSeparator + fileName;

            if (reqPath.Length != 0 && Path.IsPathRooted(reqPath))
            {
                return reqPath;
            }

            // "" means no rooted path could be built. Callers pass it to File.Exists, which
            // returns false for it.
            return "";
        }

        /////////////////////////////////////////////////////////
        // Copy Token from Filename
        /////////////////////////////////////////////////////////

        [CustomAction]
        public static ActionResult TokenFromFilename(Session session)
        {
            // When the legacy agent is present, any TOKEN value, including one given on the
            // command line, is replaced with an empty string before returning.
            var rmmAgentPresent = session["RMMAGENTPRESENT"];
            if (rmmAgentPresent.Length != 0)
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Skipping extraction of token from setup file name as legacy RMM Agent Present, with REGID : {rmmAgentPresent}");
                session["TOKEN"] = "";
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Setting TOKEN property as empty because legacy RMM Agent Present. TOKEN : {session["TOKEN"]}");
                return ActionResult.Success;
            }

            // Declared outside the try so the finally block can delete the backups. They stay ""
            // unless a log folder was found.
            var wrapperExeLogFileBkp = "";
            var msiLogFileBkp = "";
            try
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Begin TokenFromFilename");
                var wrapperExeFileName = session["WIXEXENAME"];
                var wrapperExeLogFile = session["WIXEXELOGFILE"];
                var msiLogFile = session["MsiLogFileLocation"];
                var originalDatabase = session["OriginalDatabase"];
                var installerName = session["Product"];

                // The token is taken as the 36 characters that come right after the first "_TKN"
                // in each source.
                var tokenPattern = "_TKN";

                // Logging for debuggability
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe File Name extracted - {wrapperExeFileName}");
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe Log File extracted - {wrapperExeLogFile}");
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Msi Log File extracted - {msiLogFile}");
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Original Database extracted - {originalDatabase}");
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Installer Name - {installerName}");

                // First try with original file name to extract token
                if (wrapperExeFileName.Length != 0 && TokenFromSessionProperty("WrapperExeFileName", wrapperExeFileName, tokenPattern, session))
                {
                    return ActionResult.Success;
                }
                // Reached only when WIXEXENAME is empty or gave no result. The MSI path is checked
                // next, then the log backups.
                if (originalDatabase.Length != 0 && TokenFromSessionProperty("OriginalDatabase", originalDatabase, tokenPattern, session))
                {
                    return ActionResult.Success;
                }

                // Maybe due to folder redirection logs had got stored in %temp% folder, try extracting from them
                // Get the log file path using property - MsiLogFileLocation, takes priority over WrapperExeLogFile
                // Multiple log files may be created before custom action
                // gets chance to extract token, so should take bkp of the log files

                // Try to extract log file path 
                var logFileDir = "";
                // MsiLogFileLocation decides the folder when both are set, and both backups are
                // placed in that one folder.
                if (msiLogFile.Length != 0)
                {
                    logFileDir = Path.GetDirectoryName(msiLogFile);
                } else if (wrapperExeLogFile.Length != 0)
                {
                    logFileDir = Path.GetDirectoryName(wrapperExeLogFile);
                }

                // See if log files exist
                if (logFileDir.Length != 0)
                {
                    // When WIXEXELOGFILE is empty, GetFileName returns "", so this becomes
                    // "<dir>\.bkp". The path is still set, and the finally block deletes it.
                    wrapperExeLogFileBkp = Path.Combine(logFileDir, Path.GetFileName(wrapperExeLogFile) + ".bkp");
                    msiLogFileBkp = Path.Combine(logFileDir, Path.GetFileName(msiLogFile) + ".bkp");
                    session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe Log File bkp - {wrapperExeLogFileBkp}");
                    session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Msi Log File bkp - {msiLogFileBkp}");

                    if (wrapperExeLogFile.Length != 0)
                    {
                        try
                        {
                            // The token is read from this copy rather than from the live log.
                            // File.Copy does not overwrite, so an existing .bkp makes it throw;
                            // the failure is only logged, and the later read then uses whatever
                            // file is at the backup path, if any.
                            File.Copy(wrapperExeLogFile, wrapperExeLogFileBkp);
                            session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe Log File copy suceeded");
                        }
                        catch (Exception ex)
                        {
                            session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe Log File copy failed - {ex}");
                        }
                    }
                    if (msiLogFile.Length != 0)
                    {
                        try
                        {
                            File.Copy(msiLogFile, msiLogFileBkp);
                            session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Msi Log File copy suceeded", wrapperExeLogFileBkp);
                        }
                        catch (Exception ex)
                        {
                            session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Msi Log File copy failed - {ex}");
                        }
                    }

                    // Then with Wrapper Exe Log File bkp
                    if (wrapperExeLogFile.Length != 0 && TokenFromLogFile("WrapperExeLogFileBkp", wrapperExeLogFileBkp, tokenPattern, session))
                    {
                        return ActionResult.Success;
                    }
                    // With Msi Log File bkp
                    if (msiLogFile.Length != 0 && TokenFromLogFile("MsiLogFileBkp", msiLogFileBkp, tokenPattern, session))
                    {
                        return ActionResult.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Exception occured extracting token from the filename - {ex}");
            }
            finally
            {
                // A length above 4 tells an assigned path from the initial "", since any assigned
                // path is at least a folder plus "\.bkp". The deletion also runs after the
                // successful returns above, and File.Delete does not throw for a missing file.
                if (wrapperExeLogFileBkp.Length > 4)
                {
                    File.Delete(wrapperExeLogFileBkp);
                    session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Wrapper Exe Log bkp File delete suceeded");
                }
                if (msiLogFileBkp.Length > 4)
                {
                    File.Delete(msiLogFileBkp);
                    session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : Msi Log bkp File delete suceeded");
                }
                session.Log($"WinInstallerCustomActions.CA.TokenFromFilename : End TokenFromFilename");
            }
            // Always Success. TOKEN is left unchanged when no source holds a usable token.
            return ActionResult.Success;
        }
        
        /// <summary>
        /// Returns true once the pattern is present and TokenFromString does not throw, even if the
        /// 36 characters fail the GUID check and TOKEN stays unchanged. This stops the caller's
        /// search. Fewer than 36 characters after the pattern makes Substring throw, which is
        /// caught here and returns false; for example, "Setup_TKNabc.exe" returns false.
        /// </summary>
        public static bool TokenFromSessionProperty(string propertyName, string property, string tokenPattern, Session session)
        {
            try
            {
                if (!property.Contains(tokenPattern))
                {
                    session.Log($"WinInstallerCustomActions.CA.TokenFromSessionProperty : {property} does not contain pattern - {tokenPattern}");
                    return false;
                }
                else
                {
                    TokenFromString(property, tokenPattern, session);
                }

                session.Log($"WinInstallerCustomActions.CA.TokenFromSessionProperty : Token extracted from property - {propertyName}");
                return true;
            }
            catch (Exception ex)
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromSessionProperty : Failed to extract token from {propertyName} - {ex}");
            }
            return false;
        }

        /// <summary>
        /// Reads the whole file and stops at the first line whose extraction does not throw, with
        /// the same GUID caveat as TokenFromSessionProperty. Lines too short after the pattern are
        /// logged and skipped. A missing file makes ReadAllLines throw, which is caught and returns
        /// false.
        /// </summary>
        public static bool TokenFromLogFile(string logFileName, string logFile, string tokenPattern, Session session)
        {
            try
            {
                var logFileContent = File.ReadAllLines(logFile);
                var containsPattern = false;

                for (int i = 0; i < logFileContent.Length; i++)
                {
                    var currLine = logFileContent[i];
                    if (!currLine.Contains(tokenPattern))
                    {
                        continue;
                    }

                    try
                    {
                        TokenFromString(currLine, tokenPattern, session);
                        session.Log($"WinInstallerCustomActions.CA.TokenFromLogFile : Token extracted from log file - {logFileName}");
                        return true;
                    }
                    catch (Exception ex)
                    {
                        session.Log($"WinInstallerCustomActions.CA.TokenFromLogFile : Found pattern but failed to extract token from {logFileName} - {ex}");
                    }
                }

                if (!containsPattern)
                {
                    session.Log($"WinInstallerCustomActions.CA.TokenFromLogFile : {logFileName} does not contain pattern - {tokenPattern}");
                }
            }
            catch (Exception ex)
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromLogFile : Failed to extract token from {logFileName} - {ex}");
            }
            return false;
        }

        private static void TokenFromString(string str, string tokenPattern, Session session)
        {
            // Only the first occurrence of the pattern counts. For example,
            // "agent_TKN12345678-1234-1234-1234-123456789abc.msi" finds "_TKN" at index 5, so
            // indexStart is 5 + 4 = 9.
            var indexStart = str.IndexOf(tokenPattern) + tokenPattern.Length;
            // Takes exactly 36 characters, which is 32 hex digits plus 4 hyphens. Substring throws
            // if fewer than that follow the pattern.
            var token = str.Substring(indexStart, 36);
            if (ParseGUUID(token))
            {
                session["TOKEN"] = token;
                session.Log($"WinInstallerCustomActions.CA.TokenFromString : successfully extracted token from {str} - {session["TOKEN"]}");
            }
            else
            {
                session.Log($"WinInstallerCustomActions.CA.TokenFromString : token - {token} is not a GUUID");
            }
        }

        private static bool ParseGUUID(string str)
        {
            // The regex is not anchored, so the match is compared with the whole input, and any
            // extra character makes them differ. With no match, ToString gives "", which is never
            // equal. A 36-character input has no room for braces, so the result matches
            // ValidateIfGUID.
            return str.Equals(Regex.Match(str, @"[({]?[A-F0-9a-f]{8}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{12}[})]?").ToString());
        }
    }

    /////////////////////////////////////////////////////////
    // Structures
    /////////////////////////////////////////////////////////

    public class ProxySetting
    {
        public String Protocol { get; set; }
        public String IP { get; set; }
        /// <summary>
        /// -1 is the marker for a port missing from the JSON, which ParseProxyJSONToProperties
        /// rejects.
        /// </summary>
        public int Port { get; set; } = -1;
        /// <summary>
        /// UserName and Password are deserialized but never copied into the session.
        /// </summary>
        public String UserName { get; set; }
        public String Password { get; set; }
    };

    public class JSONConfig
    {
        /// <summary>
        /// Binds to the top-level proxySetting member of the proxy JSON file.
        /// </summary>
        public ProxySetting proxySetting { get; set; }
    }
}
