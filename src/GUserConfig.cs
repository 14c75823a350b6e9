/*
 * Reads and writes per-user settings of a document-management web service through one
 * GMainWsdmsConfig store, keyed by user name and parameter name, with every value kept as a
 * string. GUserConfig turns those strings into a GUserDef on load, where a flag counts as set only
 * when its value is exactly "TRUE". It writes them back through SaveUser, SaveUserRights and
 * SaveCertificates, each batch followed by SaveDocument to persist it. Certificates are stored as
 * numbered entries plus a count, and lookups by thumbprint scan every user. GUserListItem is a
 * small display pair of a name and an enabled flag.
 */
using System;
using System.Collections.Generic;

using Telvovio.Security.SslSecurity;

namespace Telvovio.WsDms.Common
{
    public class GUserConfig
    {
        #region variables

        /// <summary>
        /// Shared store for all reads and writes; nothing is persisted until one of the methods
        /// here calls SaveDocument on it.
        /// </summary>
        private GMainWsdmsConfig cfg = null;

        #endregion

        #region constructors

        public GUserConfig()
        {
            cfg = new GMainWsdmsConfig();
        }

        public GUserConfig(string XmlCfgFileName)
        {
            cfg = new GMainWsdmsConfig(XmlCfgFileName);
        }

        /// <summary>
        /// Uses the caller's store instance, so changes made here and through any other holder of
        /// acfg land in the same object.
        /// </summary>
        public GUserConfig(GMainWsdmsConfig acfg)
        {
            cfg = acfg;
        }

        #endregion

        #region methods

        public void SetupParams(string SetupPrm)
        {
        }

        /// <summary>
        /// Returns null when no stored user name matches; otherwise builds a GUserDef from the
        /// stored strings, with missing text values left empty and missing flags read as false.
        /// </summary>
        public GUserDef GetUser(string sUserName)
        {
            GUserDef ud = null;

            // UserExists and the loads below both find the user's section ignoring case and
            // surrounding spaces.
            if (UserExists(sUserName))
            {
                ud = new GUserDef();

                ud.UserName = sUserName;
                ud.UserRootPath = cfg.Load(sUserName, "RootPath", "");
                ud.SearchCatalog = cfg.Load(sUserName, "SearchCatalog", "");
                // Only the exact uppercase string "TRUE" counts as set; "true", "1" or a missing
                // value all give false, and the same holds for every flag below.
                ud.Running = cfg.Load(sUserName, "Running", "") == "TRUE";
                ud.Url = cfg.Load(sUserName, "Url", "");
                ud.PlainAuthorizationEnabled = cfg.Load(sUserName, "PlainAuthorizationEnabled", "") == "TRUE";
                // Passwords are written through GWsdmsCommon.EncodePass in SaveUser and
                // SaveUserPass, so they are read back here through its counterpart DencodePass.
                ud.UserPassword = GWsdmsCommon.DencodePass(cfg.Load(sUserName, "Password", ""));

                ud.UR_DirCreate = cfg.Load(sUserName, "_DirCreate", "") == "TRUE";
                ud.UR_DirDelete = cfg.Load(sUserName, "_DirDelete", "") == "TRUE";
                ud.UR_DirMove = cfg.Load(sUserName, "_DirMove", "") == "TRUE";
                ud.UR_FileDelete = cfg.Load(sUserName, "_FileDelete", "") == "TRUE";
                ud.UR_FileDownload = cfg.Load(sUserName, "_FileDownload", "") == "TRUE";
                ud.UR_FileMove = cfg.Load(sUserName, "_FileMove", "") == "TRUE";
                ud.UR_FileUpload = cfg.Load(sUserName, "_FileUpload", "") == "TRUE";

                // SaveUser writes either "MS_INDEXINGSERVICE" or "MS_WINDOWSSEARCH"; any value
                // other than the first, including a missing one, reads as false.
                ud.UseIndexingService = cfg.Load(sUserName, "SearchType", "") == "MS_INDEXINGSERVICE";
                ud.SearchCatalog = cfg.Load(sUserName, "SearchCatalog", "");
                ud.MSSerchUrl = cfg.Load(sUserName, "MSSerchUrl", "");
                ud.MSSerchUser = cfg.Load(sUserName, "MSSerchUser", "");
                ud.MSSerchPass = GWsdmsCommon.DencodePass(cfg.Load(sUserName, "MSSerchPass", ""));
                ud.UseSMS = cfg.Load(sUserName, "UseSMS", "") == "TRUE";
                ud.Operator = cfg.Load(sUserName, "Operator", "");
                ud.TelNumber = cfg.Load(sUserName, "TelNumber", "");
                ud.UploadOnly = cfg.Load(sUserName, "UploadOnly", "") == "TRUE";
                ud.UploadOnlyDir = cfg.Load(sUserName, "UploadOnlyDir", "");
                // A missing limit defaults to "0" here, not to the 10 a fresh GUserDef starts
                // with. Convert.ToDecimal parses with the current culture, matching the
                // decimal.ToString used by SaveUser, and throws FormatException for text that is
                // not a number, such as "10GB".
                string sData = cfg.Load(sUserName, "DataLimit", "0");
                ud.DataLimitGB = Convert.ToDecimal(sData);
                // Read the same way as DataLimit; none of the save methods in this class write
                // this key.
                string currentData = cfg.Load(sUserName, "CurrentDataLen", "0");
                ud.CurrentDataLen = Convert.ToDecimal(currentData);

                //Load certificates
                ud.Certificates = LoadCertificates(sUserName);
            }

            return ud;
        }

        /// <summary>
        /// Filters the names from GetAllUsers by their "Running" flag, keeping store order. Passing
        /// true for both returns every user; false for both returns an empty array. The array grows
        /// by one element per accepted name.
        /// </summary>
        public string[] LoadUsers(bool AddEnabledUsers, bool AddDisabledUsers)
        {
            string[] users = new string[0];

            foreach (string name in cfg.GetAllUsers())
            {
                bool ena = cfg.Load(name, "Running", "") == "TRUE";

                if (ena)
                {
                    if (AddEnabledUsers)
                    {
                        Array.Resize<string>(ref users, users.Length + 1);
                        users[users.Length - 1] = name;
                    }
                }
                else if (AddDisabledUsers)
                {
                    Array.Resize<string>(ref users, users.Length + 1);
                    users[users.Length - 1] = name;
                }
            }

            return users;
        }

        /// <summary>
        /// Fills two parallel arrays where enabled[i] is the Running flag of users[i]; the return
        /// value equals both lengths, so three stored users give 3 with indexes 0 to 2. Both arrays
        /// are empty, not null, when there are no users.
        /// </summary>
        public int LoadAllUsers(out string[] users, out bool[] enabled)
        {
            int cnt = 0;

            users = new string[0];
            enabled = new bool[0];

            foreach (string name in cfg.GetAllUsers())
            {
                cnt++;

                Array.Resize<string>(ref users, cnt);
                Array.Resize<bool>(ref enabled, cnt);

                users[cnt - 1] = name;
                enabled[cnt - 1] = cfg.Load(name, "Running", "") == "TRUE";
            }

            return cnt;
        }

        /// <summary>
        /// Compares trimmed, uppercased names, so " Admin " matches "ADMIN". Returns false when the
        /// store lists no users; a null username throws NullReferenceException once there is a name
        /// to compare.
        /// </summary>
        public bool UserExists(string username)
        {
            var r = false;

            foreach (string cmpname in cfg.GetAllUsers())
            {
                if (cmpname.Trim().ToUpper() == username.Trim().ToUpper())
                {
                    r = true;
                    break;
                }
            }

            return r;
        }

        /// <summary>
        /// Writes the whole definition in order: settings and password, then the seven rights, then
        /// the certificate set. Each step persists itself, so if the certificate step throws, the
        /// settings and rights are already saved.
        /// </summary>
        public void SaveUserDef(GUserDef ud)
        {
            SaveUser(ud.UserName, ud.UserRootPath, ud.SearchCatalog, ud.Running, ud.UserPassword, ud.Url,
                     ud.UseIndexingService, ud.MSSerchUrl, ud.MSSerchUser, ud.MSSerchPass, ud.PlainAuthorizationEnabled,
                     ud.UseSMS, ud.TelNumber, ud.Operator, ud.DataLimitGB, ud.UploadOnly, ud.UploadOnlyDir);

            SaveUserRights(ud.UserName, ud.UR_DirCreate, ud.UR_DirDelete, ud.UR_DirMove, ud.UR_FileDelete, ud.UR_FileDownload, ud.UR_FileMove, ud.UR_FileUpload);

            //save certificates
            DeleteAllCertificates(ud.UserName);

            // The user's own certificates were cleared just above, so the CertificateExists check
            // below finds only thumbprints held by other users or ones already re-added earlier in
            // this list.
            var certExists = false;
            var certInfo = "";

            // Conflicts are collected rather than stopping the loop. With certificate A held by
            // another user and certificate B free, B is stored and the exception names only A.
            // ud.Certificates must not be null; GUserDef starts with an empty list.
            foreach (GCertDef cert in ud.Certificates)
            {
                if (CertificateExists(cert.CertificateTPrint))
                {
                    certExists = true;

                    certInfo += " [" + cert.CertificateText + " - " + cert.CertificateTPrint + "] ";
                }
                else
                {
                    AddOneCertificate(ud.UserName, cert.CertificateText, cert.CertificateID, cert.CertificateTPrint);
                }
            }

            if (certExists)
            {
                // Thrown after the loop, so every non-conflicting certificate is already saved and
                // the user is left without the conflicting ones.
                throw new Exception("Certificate(s) already exists " + certInfo);
            }
        }

        /// <summary>
        /// Performs the same writes as SaveUser except that the "Password" key keeps its stored
        /// value; rights and certificates are not touched.
        /// </summary>
        public void SaveUserNoPass(string sUserName,
                                   string RootPath,
                                   string SearchCatalog,
                                   bool Running,
                                   string Url,
                                   bool UseIndexingService,
                                   string MSSerchUrl,
                                   string MSSerchUser,
                                   string MSSerchPass,
                                   bool PlainAuthorizationEnabled,
                                   bool UseSMS,
                                   string TelNumber,
                                   string Operator,
                                   decimal DataLimitGB,
                                   bool UploadOnly,
                                   string UploadOnlyDir
            )
        {
            cfg.Save(sUserName, "RootPath", RootPath);
            cfg.Save(sUserName, "SearchCatalog", SearchCatalog);
            cfg.Save(sUserName, "Running", Running ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "Url", Url);
            // GetUser checks only for "MS_INDEXINGSERVICE", so the other value reads back as
            // UseIndexingService false.
            if (UseIndexingService)
                cfg.Save(sUserName, "SearchType", "MS_INDEXINGSERVICE");
            else
                cfg.Save(sUserName, "SearchType", "MS_WINDOWSSEARCH");

            cfg.Save(sUserName, "MSSerchUrl", MSSerchUrl);
            cfg.Save(sUserName, "MSSerchUser", MSSerchUser);
            // The search password is stored through EncodePass and read back through DencodePass
            // in GetUser.
            cfg.Save(sUserName, "MSSerchPass", GWsdmsCommon.EncodePass(MSSerchPass));
            cfg.Save(sUserName, "PlainAuthorizationEnabled", PlainAuthorizationEnabled ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "UseSMS", UseSMS ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "TelNumber", TelNumber);
            cfg.Save(sUserName, "Operator", Operator);
            // decimal.ToString uses the current culture, so the decimal separator written here is
            // the one Convert.ToDecimal expects when GetUser reads it under the same culture.
            cfg.Save(sUserName, "DataLimit", DataLimitGB.ToString());
            cfg.Save(sUserName, "UploadOnly", UploadOnly ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "UploadOnlyDir", UploadOnlyDir);

            // One SaveDocument after all writes persists the whole batch at once.
            cfg.SaveDocument();
        }

        /// <summary>
        /// Changes only the password key and persists it immediately, leaving all other settings as
        /// stored.
        /// </summary>
        public void SaveUserPass(string sUserName, string Password)
        {
            cfg.Save(sUserName, "Password", GWsdmsCommon.EncodePass(Password));
            cfg.SaveDocument();
        }

        /// <summary>
        /// Writes every plain setting, including the encoded password, for the named user; rights
        /// and certificates are saved separately by SaveUserRights and SaveCertificates.
        /// </summary>
        public void SaveUser(string sUserName,
                             string RootPath,
                             string SearchCatalog,
                             bool Running,
                             string Password,
                             string Url,
                             bool UseIndexingService,
                             string MSSerchUrl,
                             string MSSerchUser,
                             string MSSerchPass,
                             bool PlainAuthorizationEnabled,
                             bool UseSMS,
                             string TelNumber,
                             string Operator,
                             decimal DataLimitGB,
                             bool UploadOnly,
                             string UploadOnlyDir
            )
        {
            cfg.Save(sUserName, "RootPath", RootPath);
            cfg.Save(sUserName, "SearchCatalog", SearchCatalog);
            cfg.Save(sUserName, "Running", Running ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "Password", GWsdmsCommon.EncodePass(Password));
            cfg.Save(sUserName, "Url", Url);
            if (UseIndexingService)
                cfg.Save(sUserName, "SearchType", "MS_INDEXINGSERVICE");
            else
                cfg.Save(sUserName, "SearchType", "MS_WINDOWSSEARCH");

            cfg.Save(sUserName, "MSSerchUrl", MSSerchUrl);
            cfg.Save(sUserName, "MSSerchUser", MSSerchUser);
            cfg.Save(sUserName, "MSSerchPass", GWsdmsCommon.EncodePass(MSSerchPass));
            cfg.Save(sUserName, "PlainAuthorizationEnabled", PlainAuthorizationEnabled ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "UseSMS", UseSMS ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "TelNumber", TelNumber);
            cfg.Save(sUserName, "Operator", Operator);
            cfg.Save(sUserName, "DataLimit", DataLimitGB.ToString());
            cfg.Save(sUserName, "UploadOnly", UploadOnly ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "UploadOnlyDir", UploadOnlyDir);

            cfg.SaveDocument();
        }

        /// <summary>
        /// Writes any key verbatim, including keys GetUser reads such as "Running", so a flag must
        /// be passed as "TRUE" to read back as set.
        /// </summary>
        public void SetParamForUser(string sUserName, string ParamName, string ParamValue)
        {
            cfg.Save(sUserName, ParamName, ParamValue);
            cfg.SaveDocument();
        }

        /// <summary>
        /// DefaultValue is passed straight to the store's Load, so the caller chooses what a
        /// missing key yields.
        /// </summary>
        public string ReadParamOfUser(string sUserName, string ParamName, string DefaultValue)
        {
            return (cfg.Load(sUserName, ParamName, DefaultValue));
        }

        /// <summary>
        /// Builds seven display lines in fixed order 1 to 7, each ending in "[ povoleno ]" when the
        /// right's flag is "TRUE" and "[ zakázáno ]" otherwise. SaveUserRights(string, bool,
        /// string[]) parses these exact prefixes and endings back, so any change to the text must
        /// be made in both places.
        /// </summary>
        public string[] LoadRights(string UserName)
        {
            string[] Rights = new string[7]
                { "1. Vytváření adresářů " + (cfg.Load(UserName, "_DirCreate", "") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "2. Mazání adresářů " + (cfg.Load(UserName, "_DirDelete", "") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "3. Přesun adresářů " + (cfg.Load(UserName, "_DirMove", "")   == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "4. Mazání souborů "  + (cfg.Load(UserName, "_FileDelete","") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "5. Stahování souborů " + (cfg.Load(UserName, "_FileDownload", "") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "6. Přesun souborů "  + (cfg.Load(UserName, "_FileMove","") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]"),
                  "7. Nahrávání souborů " + (cfg.Load(UserName, "_FileUpload","") == "TRUE" ? "[ povoleno ]" : "[ zakázáno ]")
               };

            return Rights;
        }

        /// <summary>
        /// Fills the seven flags with the same exact "TRUE" rule as GetUser; the return value is
        /// always true.
        /// </summary>
        public bool LoadUserRights(string sUserName, out bool ur_dircreate, out bool ur_dirdelete, out bool ur_dirmove, out bool ur_filedelete, out bool ur_filedownload, out bool ur_filemove, out bool ur_fileupload)
        {
            ur_dircreate = cfg.Load(sUserName, "_DirCreate", "") == "TRUE";
            ur_dirdelete = cfg.Load(sUserName, "_DirDelete", "") == "TRUE";
            ur_dirmove = cfg.Load(sUserName, "_DirMove", "") == "TRUE";
            ur_filedelete = cfg.Load(sUserName, "_FileDelete", "") == "TRUE";
            ur_filedownload = cfg.Load(sUserName, "_FileDownload", "") == "TRUE";
            ur_filemove = cfg.Load(sUserName, "_FileMove", "") == "TRUE";
            ur_fileupload = cfg.Load(sUserName, "_FileUpload", "") == "TRUE";

            return true;
        }

        /// <summary>
        /// Either sets all seven rights to "TRUE" and ignores UserRightsItems, or parses each item
        /// in the format built by LoadRights and updates only the rights it names.
        /// </summary>
        public void SaveUserRights(string sUserName, bool UserRightsAllTRUE, string[] UserRightsItems)
        {
            if (UserRightsAllTRUE)
            {
                cfg.Save(sUserName, "_DirCreate", "TRUE");
                cfg.Save(sUserName, "_DirDelete", "TRUE");
                cfg.Save(sUserName, "_DirMove", "TRUE");
                cfg.Save(sUserName, "_FileDelete", "TRUE");
                cfg.Save(sUserName, "_FileDownload", "TRUE");
                cfg.Save(sUserName, "_FileMove", "TRUE");
                cfg.Save(sUserName, "_FileUpload", "TRUE");

                cfg.SaveDocument();
            }
            else
            {
                string paramname = string.Empty;
                string paramvalue = string.Empty;

                // Items are matched by their numbered prefix; unknown items are skipped and rights
                // not listed keep their stored values. For example "4. Mazání souborů [ zakázáno
                // ]" sets _FileDelete to "FALSE".
                foreach (string item in UserRightsItems)
                {
                    if (item.StartsWith("1. Vytváření adresářů ")) { paramname = "_DirCreate"; }
                    else if (item.StartsWith("2. Mazání adresářů ")) { paramname = "_DirDelete"; }
                    else if (item.StartsWith("3. Přesun adresářů ")) { paramname = "_DirMove"; }
                    else if (item.StartsWith("4. Mazání souborů ")) { paramname = "_FileDelete"; }
                    else if (item.StartsWith("5. Stahování souborů ")) { paramname = "_FileDownload"; }
                    else if (item.StartsWith("6. Přesun souborů ")) { paramname = "_FileMove"; }
                    else if (item.StartsWith("7. Nahrávání souborů ")) { paramname = "_FileUpload"; }
                    else { paramname = string.Empty; }

                    if (paramname.Length > 0)
                    {
                        // Any ending other than "[ povoleno ]" is stored as "FALSE".
                        if (item.EndsWith("[ povoleno ]")) { paramvalue = "TRUE"; }
                        else { paramvalue = "FALSE"; }

                        cfg.Save(sUserName, paramname, paramvalue);
                        // The document is persisted after each recognised item, not once at the
                        // end.
                        cfg.SaveDocument();
                    }
                }
            }
        }

        /// <summary>
        /// Writes all seven rights as "TRUE" or "FALSE" and persists them with one SaveDocument.
        /// </summary>
        public void SaveUserRights(string sUserName, bool ur_dircreate, bool ur_dirdelete, bool ur_dirmove, bool ur_filedelete, bool ur_filedownload, bool ur_filemove, bool ur_fileupload)
        {
            cfg.Save(sUserName, "_DirCreate"    , ur_dircreate ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_DirDelete"    , ur_dirdelete ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_DirMove"      , ur_dirmove ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_FileDelete"   , ur_filedelete ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_FileDownload" , ur_filedownload ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_FileMove"     , ur_filemove ? "TRUE" : "FALSE");
            cfg.Save(sUserName, "_FileUpload"   , ur_fileupload ? "TRUE" : "FALSE");
            cfg.SaveDocument();
        }


        /// <summary>
        /// Sets the "Running" flag that GetUser, LoadUsers and LoadAllUsers read, and persists it
        /// at once.
        /// </summary>
        public void EnableDisableUser(string UserName, bool EnableDisable)
        {
            cfg.Save(UserName, "Running", EnableDisable ? "TRUE" : "FALSE");
            cfg.SaveDocument();
        }

        /// <summary>
        /// Reads entries 1 to CertificateCount, so a missing count gives an empty list and entries
        /// above the count are ignored. Convert.ToInt32 throws FormatException if the stored count
        /// is not a whole number. The returned list is never null.
        /// </summary>
        public List<GCertDef> LoadCertificates(string user)
        {
            var certs = new List<GCertDef>();

            // Stored by SaveCertificates, numbered from 1 in list order.
            var count = Convert.ToInt32(cfg.Load(user, "CertificateCount", "0"));
            // With a count of 2 this reads the keys formed by appending 1 and then 2 to each
            // GRegistryConfig name, passing "" as the default for any missing entry.
            for (var i = 1; i <= count; i++)
            {
                certs.Add(new GCertDef(cfg.Load(user, GRegistryConfig.C_Certificate + i, ""),
                                       cfg.Load(user, GRegistryConfig.C_CertificateID + i, ""),
                                       cfg.Load(user, GRegistryConfig.C_CertificateFPrint + i, "")));
            }

            return certs;
        }

        /// <summary>
        /// Checks every stored user, enabled or disabled, loading each one's certificates in turn,
        /// and returns true at the first thumbprint match.
        /// </summary>
        public bool CertificateExists(string CertTPrint)
        {
            var r = false;

            foreach(string user in LoadUsers(true, true))
            {
                if(CertificateExistsForUser(user, CertTPrint))
                {
                    r = true;
                    break;
                }
            }

            return r;
        }

        public bool CertificateExistsForUser(string user, string CertTPrint)
        {
            var r = false;
            var certs = LoadCertificates(user);

            if(certs != null)
            {
                foreach(GCertDef cert in certs)
                {
                    // Thumbprints are compared trimmed and uppercased, so the same print in lower
                    // case or with surrounding spaces still matches.
                    if(cert.CertificateTPrint.Trim().ToUpper() == CertTPrint.Trim().ToUpper())
                    {
                        r = true;
                        break;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Returns the first user in store order who holds the thumbprint, or null when none does;
        /// if several users hold it, only the first is returned.
        /// </summary>
        public string GetUserByCertTPrint(string CertTPrint)
        {
            string user = null;

            foreach (string uname in LoadUsers(true, true))
            {
                if (CertificateExistsForUser(uname, CertTPrint))
                {
                    user = uname;
                    break;
                }
            }

            return user;
        }

        /// <summary>
        /// Appends the certificate after the existing ones and rewrites the whole numbered set.
        /// This method does not look for the thumbprint elsewhere; SaveUserDef makes that check
        /// before calling it.
        /// </summary>
        public void AddOneCertificate(string user, string CertText, string CertID, string CertTPrint)
        {
            var certs = LoadCertificates(user);

            if (certs == null) certs = new List<GCertDef>();

            var cert = new GCertDef(CertText, CertID, CertTPrint);
            certs.Add(cert);

            SaveCertificates(user, certs);
        }

        /// <summary>
        /// Removes only the first certificate whose ID and thumbprint both match, trimmed and
        /// case-insensitive; when nothing matches, nothing is written.
        /// </summary>
        public void DeleteOneCertificate(string user, string CertID, string CertTPrint)
        {
            GCertDef r = null;

            var certs = LoadCertificates(user);

            if (certs != null)
            {
                foreach (GCertDef cert in certs)
                {
                    if (cert.CertificateID.Trim().ToUpper() == CertID.Trim().ToUpper() &&
                        cert.CertificateTPrint.Trim().ToUpper() == CertTPrint.Trim().ToUpper())
                    {
                        r = cert;
                        break;
                    }
                }

                if(r != null)
                {
                    certs.Remove(r);
                    SaveCertificates(user, certs);
                }
            }
        }

        /// <summary>
        /// Passing null makes SaveCertificates write a count of 0, so LoadCertificates then returns
        /// an empty list.
        /// </summary>
        public void DeleteAllCertificates(string user)
        {
            SaveCertificates(user, null);
        }

        /// <summary>
        /// Replaces the user's whole stored set: the certificates numbered from 1 in list order and
        /// their count, which is all that LoadCertificates reads.
        /// </summary>
        private void SaveCertificates(string sUser, List<GCertDef> CertDefSet)
        {
            // For example, a user with three stored certificates saved with one now gets entry 1
            // and a count of 1; entries 2 and 3 remain in the store but lie past the count.
            var count = 0;

            if (CertDefSet != null)
            {
                foreach (GCertDef cert in CertDefSet)
                {
                    count++;
                    cfg.Save(sUser, GRegistryConfig.C_Certificate + count, cert.CertificateText);
                    cfg.Save(sUser, GRegistryConfig.C_CertificateID + count, cert.CertificateID);
                    cfg.Save(sUser, GRegistryConfig.C_CertificateFPrint + count, cert.CertificateTPrint);
                }
            }

            cfg.Save(sUser, "CertificateCount", count.ToString());
            cfg.SaveDocument();
        }

        public void Release()
        {
        }

        #endregion

    }





    #region user definition & user names type

    /// <summary>
    /// Carries one user's settings, rights and certificates between GetUser and SaveUserDef.
    /// </summary>
    [Serializable]
    public class GUserDef
    {
        private int mnUserID = -1;
        private string msUserName = "";

        private string msWsdmsRootPath = "";
        private string msUserRootPath = "";
        private string msSearchCatalog = "";
        private bool mbRunning = false;
        private string msPassword = "";
        private string msUrl = "";
        private bool mbUseIndexingService = false;
        private string msMSSerchUrl = "";
        private string msMSSerchUser = "";
        private string msMSSerchPass = "";
        private bool mbPlainAuthorizationEnabled = false;
        private bool mbUseSMS = false;
        private string msTelNumber = "";
        private string msOperator = "";
        /// <summary>
        /// A fresh object starts at 10, while GetUser sets 0 when the store has no DataLimit.
        /// </summary>
        private decimal mnDataLimitGB = 10;
        private decimal mnCurrentDataLen = 0;
        private bool mbUploadOnly = false;
        private string msUploadOnlyDir = "";

        private bool mbUR_DirCreate = false;
        private bool mbUR_DirDelete = false;
        private bool mbUR_DirMove = false;
        private bool mbUR_FileDelete = false;
        private bool mbUR_FileDownload = false;
        private bool mbUR_FileMove = false;
        private bool mbUR_FileUpload = false;

        /// <summary>
        /// Starts as an empty list so SaveUserDef can iterate it on a new definition.
        /// </summary>
        private List<GCertDef> moCertificates = new List<GCertDef>();

        public int UserID { get { return (mnUserID); } set { mnUserID = value; } }
        public string UserName { get { return (msUserName); } set { msUserName = value; } }
        public string WsdmsRootPath { get { return (msWsdmsRootPath); } set { msWsdmsRootPath = value; } }
        public string UserRootPath { get { return (msUserRootPath); } set { msUserRootPath = value; } }
        public string SearchCatalog { get { return (msSearchCatalog); } set { msSearchCatalog = value; } }
        public bool Running { get { return (mbRunning); } set { mbRunning = value; } }
        public string UserPassword { get { return (msPassword); } set { msPassword = value; } }
        public string Url { get { return (msUrl); } set { msUrl = value; } }
        public bool UseIndexingService { get { return (mbUseIndexingService); } set { mbUseIndexingService = value; } }
        public string MSSerchUrl { get { return (msMSSerchUrl); } set { msMSSerchUrl = value; } }
        public string MSSerchUser { get { return (msMSSerchUser); } set { msMSSerchUser = value; } }
        public string MSSerchPass { get { return (msMSSerchPass); } set { msMSSerchPass = value; } }
        public bool PlainAuthorizationEnabled { get { return (mbPlainAuthorizationEnabled); } set { mbPlainAuthorizationEnabled = value; } }
        public bool UseSMS { get { return (mbUseSMS); } set { mbUseSMS = value; } }
        public string TelNumber { get { return (msTelNumber); } set { msTelNumber = value; } }
        public string Operator { get { return (msOperator); } set { msOperator = value; } }
        public decimal DataLimitGB { get { return (mnDataLimitGB); } set { mnDataLimitGB = value; } }
        public decimal CurrentDataLen { get { return (mnCurrentDataLen); } set { mnCurrentDataLen = value; } }
        public bool UploadOnly { get { return (mbUploadOnly); } set { mbUploadOnly = value; } }
        public string UploadOnlyDir { get { return (msUploadOnlyDir); } set { msUploadOnlyDir = value; } }

        public bool UR_DirCreate { get { return (mbUR_DirCreate); } set { mbUR_DirCreate = value; } }
        public bool UR_DirDelete { get { return (mbUR_DirDelete); } set { mbUR_DirDelete = value; } }
        public bool UR_DirMove { get { return (mbUR_DirMove); } set { mbUR_DirMove = value; } }
        public bool UR_FileDelete { get { return (mbUR_FileDelete); } set { mbUR_FileDelete = value; } }
        public bool UR_FileDownload { get { return (mbUR_FileDownload); } set { mbUR_FileDownload = value; } }
        public bool UR_FileMove { get { return (mbUR_FileMove); } set { mbUR_FileMove = value; } }
        public bool UR_FileUpload { get { return (mbUR_FileUpload); } set { mbUR_FileUpload = value; } }

        public List<GCertDef> Certificates { get { return moCertificates; } set { moCertificates = value; } }
    }

    /// <summary>
    /// Display pair of a user name and its enabled flag, both fixed at construction.
    /// </summary>
    public class GUserListItem
    {
        private bool mbEnabled = false;
        private string msName = "";

        public GUserListItem(string aName, bool aEnabled)
        {
            msName = aName;
            mbEnabled = aEnabled;
        }

        public string Name
        {
            get { return msName;}
        }

        public bool Enabled
        {
            get { return mbEnabled;}
        }

        /// <summary>
        /// Shows the name followed by "Povolen" or "Zakázán" in brackets, according to Enabled.
        /// </summary>
        public override string ToString()
        {
            return (msName + "  [" + (mbEnabled ? "Povolen" : "Zakázán") + "]");
        }

    }

    #endregion

}
