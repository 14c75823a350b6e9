/*
 * Stores and reads the server's configuration in the Windows registry under a fixed section of
 * HKEY_LOCAL_MACHINE, and defines the constants and small data types that go with it.
 * GRegistryConfig is the low-level layer: each write goes to both the 32-bit and 64-bit registry
 * views, and each read prefers the 64-bit view and falls back to the 32-bit one.
 * GRegistryUserConfig builds on it, treating each subkey of the section as one user. Per-user
 * settings, rights flags and a Certificates subkey are kept there as string values, with booleans
 * stored as the text TRUE or FALSE. GCertDef carries one certificate entry, and GMessageParam and
 * GMessageObject are serializable name/value message holders.
 */
using System;
using System.Collections.Generic;
using Telvovio.Security.Service;
using Microsoft.Win32;


namespace Telvovio.WsDms.Common
{
   /// <summary>
   /// Constant tokens for metadata search: the item names to search on and the operator tokens that
   /// go with them.
   /// </summary>
   public class GMetaSearch
   {
      /// <summary>
      /// A single space.
      /// </summary>
      public const string Separator = " ";

      public const string MetaItem_name = "name";
      public const string MetaItem_category = "category";
      public const string MetaItem_title = "title";
      public const string MetaItem_dmstitle = "dmstitle";
      public const string MetaItem_sharedfor = "sharedfor";      
      public const string MetaItem_created = "created";      
      public const string MetaItem_modified = "modified";      
      public const string MetaItem_cripted = "cripted";
      public const string MetaItem_publishingticket = "publishingticket";
      public const string MetaItem_publishingto = "publishingto";      

      /// <summary>
      /// Operator tokens all start with '@'. The four comparison tokens end with '=' and the two
      /// emptiness tokens do not.
      /// </summary>
      public const string SearchType_IsEmpty = "@ISEMPTY";
      public const string SearchType_IsNotEmpty = "@ISNOTEMPTY";

      public const string SearchType_Is = "@IS=";
      public const string SearchType_IsNot = "@ISNOT=";

      public const string SearchType_IsEarlier = "@ISEARLIER=";
      public const string SearchType_IsLater = "@ISLATER=";
   }

   /// <summary>
   /// One certificate entry as kept in a user's registry list: display text, serial number and
   /// thumbprint. The thumbprint is the field that the lookup and duplicate checks in
   /// GRegistryUserConfig compare.
   /// </summary>
   public class GCertDef
   {
      private string msCertificateText = "";
      private string msCertificateID = "";
      private string msCertificateTPrint = "";

      /// <summary>
      /// Every field starts as an empty string, so ToString and the trimmed comparisons elsewhere
      /// never see null from a default-built entry.
      /// </summary>
      public GCertDef()
      {
         msCertificateText = "";
         msCertificateID = "";
         msCertificateTPrint = "";
      }

      /// <summary>
      /// Takes the three values as given, which is how LoadCertificates rebuilds an entry from
      /// stored registry strings.
      /// </summary>
      public GCertDef(string aCertificateText, string aCertificateID, string aCertificateTPrint)
      {
         msCertificateText = aCertificateText;
         msCertificateID = aCertificateID;
         msCertificateTPrint = aCertificateTPrint;
      }

      /// <summary>
      /// nahrání certifikátu
      /// </summary>
      /// <param name="cert"></param>
      public GCertDef(GCertificate cert)
      {
         // A null cert gives an entry with all three fields empty, as SetCertificate shows.
         SetCertificate(cert);
      }

      /// <summary>
      /// Nahrání certifikátu
      /// </summary>
      /// <param name="cert"></param>
      public void SetCertificate(GCertificate cert)
      {
         // Null clears the entry rather than throwing.
         if (cert == null)
         {
            msCertificateText = "";
            msCertificateID = "";
            msCertificateTPrint = "";
         }
         else
         {
            // The display text is the subject followed by the issuer in square brackets, for
            // example Subject "CN=A" and Issuer "CN=B" give "CN=A[CN=B]".
            msCertificateText = cert.Subject + "[" + cert.Issuer + "]";
            msCertificateID = cert.SerialNumber;
            msCertificateTPrint = cert.Thumbprint;
         }
      }

      /// <summary>
      /// Returns only the display text, so a list control bound to these entries shows subject and
      /// issuer.
      /// </summary>
      public override string ToString()
      {
         return CertificateText;
      }

      public string CertificateText
      {
         get
         {
            return msCertificateText;
         }
         set
         {
            msCertificateText = value;
         }
      }

      public string CertificateID
      {
         get
         {
            return msCertificateID;
         }
         set
         {
            msCertificateID = value;
         }
      }

      public string CertificateTPrint
      {
         get
         {
            return msCertificateTPrint;
         }
         set
         {
            msCertificateTPrint = value;
         }
      }
   }


   /// <summary>
   /// Static helpers over the registry section, plus the names of the values kept in it. Each
   /// method opens its keys afresh on every call, and most failures are swallowed: they become null
   /// keys, empty results or default values.
   /// </summary>
   public class GRegistryConfig
   {
      /// <summary>
      /// Base path under HKEY_LOCAL_MACHINE. Every subpath passed to the methods below is relative
      /// to it.
      /// </summary>
      private const string C_CFGSECTION = @"SOFTWARE\Telvovio\WsDmsServer";

      //path
      public const string C_RootPath = "RootPath";

      /// <summary>
      /// The string constants from here down are registry value names, read and written by
      /// GRegistryConfig and GRegistryUserConfig.
      /// </summary>
      public const string C_MetadataPath = "MetadataPath";
      public const string C_TracePath = "TracePath";

      //others
      public const string C_ChungDownloadSize = "ChungDownloadSize";

      /// <summary>
      /// Read by the user code as the enabled flag: a user counts as enabled only when this value
      /// is exactly "TRUE".
      /// </summary>
      public const string C_Running = "Running";
      public const string C_SearchCatalog = "SearchCatalog";
      public const string C_RevocationFlag = "RevocationFlag";
      public const string C_RevocationMode = "RevocationMode";
      public const string C_ActiveOperationEnabled = "ActiveOperationEnabled";
      public const string C_ServiceUrl = "ServiceUrl";

      /// <summary>
      /// Holds either MS_INDEXINGSERVICE or MS_WINDOWSSEARCH, as written by SaveUser.
      /// </summary>
      public const string C_SearchType = "SearchType";

      public const string C_LogEnabled = "LogEnabled";
      public const string C_LogDelOld = "LogDelOld";

      public const string C_TraceEnable = "TraceEnable";
      public const string C_TraceDelOld = "TraceDelOld";

      public const string C_SMTPServer = "SMTPServer";
      public const string C_SMTPPort = "SMTPPort";
      public const string C_SMTPUser = "SMTPUser";
      public const string C_SMTPPass = "SMTPPass";
      public const string C_SMTPSenderAdr = "SMTPSenderAdr";
      public const string C_PlainAuthorizationEnabled = "PlainAuthorizationEnabled";

      //soap
      public const string C_Certificate = "Certificate";
      /// <summary>
      /// The value is stored through GWsdmsCommon.EncodePass and read back through DencodePass.
      /// </summary>
      public const string C_Password = "Password";
      public const string C_Url = "Url";
      public const string C_CertificateID = "CertificateID";
      public const string C_CertificateFPrint = "CertificateFPrint";

      //ms searchservice  - user side    
      public const string C_MSSerchUrl = "MSSerchUrl";
      /// <summary>
      /// MSSerchPass goes through the same encode and decode pair as Password.
      /// </summary>
      public const string C_MSSerchUser = "MSSerchUser";
      public const string C_MSSerchPass = "MSSerchPass";      

      public const string C_UseSMS = "UseSMS";
      public const string C_TelNumber = "TelNumber";
      public const string C_Operator = "Operator";
      public const string C_DataLimit = "DataLimit";
      public const string C_CurrentDataLen = "CurrentDataLen";

      //dms server    
      public const string C_AuthorizationProvider = "AuthorizationProvider";

      /// <summary>
      /// Value-name constants. Nothing shown reads or writes these.
      /// </summary>
      public const string C_BinDir = "BinDir";

      //ms wsdms server
      public const string C_AdminName = "AdminName";
      /// <summary>
      /// Value-name constants. Nothing shown reads or writes these.
      /// </summary>
      public const string C_AdminPass = "AdminPass";      

      //wsdms server
      public const string C_UsersConfigStorage = "UserConfigStorage";
      /// <summary>
      /// Value-name constants. Nothing shown reads or writes these.
      /// </summary>
      public const string C_UsersConfigStorageRegistry = "UserConfigStorageRegistry";
      public const string C_UsersConfigStorageDatabase = "UserConfigStorageDatabase";
      public const string C_UsersConfigStorageSetup = "UsersConfigStorageSetup";
      //================================================

      #region constant
      public const string C_UR_DIRCREATE_PRM_NAME = "_DirCreate";
      /// <summary>
      /// Per-user rights flags. Each is a value under the user's key holding "TRUE" or "FALSE".
      /// </summary>
      public const string C_UR_DIRDELETE_PRM_NAME = "_DirDelete";
      public const string C_UR_DIRMOVE_PRM_NAME = "_DirMove";
      public const string C_UR_FILEDELETE_PRM_NAME = "_FileDelete";
      public const string C_UR_FILEDOWNLOAD_PRM_NAME = "_FileDownload";
      public const string C_UR_FILEMOVE_PRM_NAME = "_FileMove";
      public const string C_UR_FILEUPLOAD_PRM_NAME = "_FileUpload";

      /// <summary>
      /// Numbered display labels for the seven rights. LoadRights joins a label to C_TRUE or
      /// C_FALSE, and SaveUserRights(string[]) matches the label as a prefix to find which right an
      /// item names. A change here must keep both sides in step.
      /// </summary>
      public const string C_DIRCREATE = "1. Vytváření adresářů ";
      public const string C_DIRDELETE = "2. Mazání adresářů ";
      public const string C_DIRMOVE = "3. Přesun adresářů ";
      public const string C_FILEDELETE = "4. Mazání souborů ";
      public const string C_FILEDOWNLOAD = "5. Stahování souborů ";
      public const string C_FILEMOVE = "6. Přesun souborů ";
      public const string C_FILEUPLOAD = "7. Nahrávání souborů ";

      /// <summary>
      /// Suffixes that mark a right as on or off in those display strings. SaveUserRights tests
      /// only for C_TRUE, so any other ending reads as off.
      /// </summary>
      public const string C_TRUE = "[ povoleno ]";
      public const string C_FALSE = "[ zakázáno ]";

      /// <summary>
      /// These names are not used by the methods shown here.
      /// </summary>
      public const string C_SMSTICKET = "SMSTicket";
      public const string C_SMSTICKETCREATED = "SMSTicketCreated";
      #endregion

      private static string GetRegPath(string subpath)
      {
         if (subpath == null || subpath.Trim().Length == 0)
         {
            return C_CFGSECTION;
         }

         // Nested subpaths such as "user1\Certificates\C1" pass through unchanged and become
         // deeper keys.
         return C_CFGSECTION + @"\" + subpath;
      }

      /// <summary>
      /// Opens the same path in both registry views. A view where the key is missing gives null,
      /// because OpenSubKey returns null, and a view that throws also gives null. Callers must
      /// therefore check each key before use.
      /// </summary>
      private static void OpenKeys(string subpath, out RegistryKey rk32, out RegistryKey rk64, bool openforwrite)
      {
         //32bit key 
         try
         {
            // Opened explicitly in the 32-bit view so that a 64-bit process still reaches the
            // values a 32-bit process would see.
            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            rk32 = rl.OpenSubKey(GetRegPath(subpath), openforwrite);
         }
         catch
         {
            rk32 = null;
         }

         //64bit key 
         try
         {
            // The 64-bit view is opened separately. The two views can hold different data for the
            // same path.
            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            rk64 = rl.OpenSubKey(GetRegPath(subpath), openforwrite);
         }
         catch
         {
            rk64 = null;
         }
      }

      /// <summary>
      /// Removes the key and everything beneath it in both views. If the key is missing or access
      /// is denied, that view is skipped silently.
      /// </summary>
      private static void DeleteKeys(string subpath)
      {
         //32bit key 
         try
         {
            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            rl.DeleteSubKeyTree(GetRegPath(subpath));
         }
         catch
         {
         }

         //64bit key 
         try
         {
            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            rl.DeleteSubKeyTree(GetRegPath(subpath));
         }
         catch
         {
         }
      }

      /// <summary>
      /// CreateSubKey opens the key if it already exists and creates any missing parent keys. The
      /// permission check follows openforwrite. On failure the out key is null.
      /// </summary>
      private static void Create32Key(string subpath, ref RegistryKey rk32, bool openforwrite)
      {
         //32bit key 
         try
         {
            RegistryKeyPermissionCheck permission;
            if (openforwrite)
            {
               permission = RegistryKeyPermissionCheck.ReadWriteSubTree;
            }
            else
            {
               permission = RegistryKeyPermissionCheck.ReadSubTree;
            }

            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            rk32 = rl.CreateSubKey(GetRegPath(subpath), permission);
         }
         catch
         {
            rk32 = null;
         }
      }

      /// <summary>
      /// Same as Create32Key but in the 64-bit view.
      /// </summary>
      private static void Create64Key(string subpath, ref RegistryKey rk64, bool openforwrite)
      {
         //64bit key 
         try
         {
            RegistryKeyPermissionCheck permission;
            if (openforwrite)
            {
               permission = RegistryKeyPermissionCheck.ReadWriteSubTree;
            }
            else
            {
               permission = RegistryKeyPermissionCheck.ReadSubTree;
            }

            RegistryKey rl = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            rk64 = rl.CreateSubKey(GetRegPath(subpath), permission);
         }
         catch
         {
            rk64 = null;
         }
      }

      /// <summary>
      /// Opens each view first and creates only the views that are missing. As a result, a Save can
      /// bring a key into existence in one view while it already exists in the other.
      /// </summary>
      private static void OpenOrCreateKeys(string regkeypath, out RegistryKey rk32, out RegistryKey rk64, bool openforwrite)
      {
         rk32 = null;
         rk64 = null;
         OpenKeys(regkeypath, out rk32, out rk64, openforwrite);
         if (rk32 == null)
         {
            Create32Key(regkeypath, ref rk32, openforwrite);
         }
         if (rk64 == null)
         {
            Create64Key(regkeypath, ref  rk64, openforwrite);
         }
      }

      /// <summary>
      /// Lists the subkey names of one view only: the 64-bit view if the key opens there, otherwise
      /// the 32-bit view. The two are never merged. If neither opens, the result is an empty array.
      /// </summary>
      public static string[] GetSubkeys(string subpath)
      {
         //vrat subkeys
         string[] sks = new string[0];
         RegistryKey rk32 = null;
         RegistryKey rk64 = null;
         OpenKeys(subpath, out rk32, out rk64, false);
         if (rk64 != null)
         {
            sks = rk64.GetSubKeyNames();
         }
         else if (rk32 != null)
         {
            sks = rk32.GetSubKeyNames();
         }

         return sks;
      }

      /// <summary>
      /// True when the key opens in at least one view.
      /// </summary>
      public static bool Exists(string subpath)
      {
         RegistryKey rk32 = null;
         RegistryKey rk64 = null;
         OpenKeys(subpath, out rk32, out rk64, false);
         if (rk64 != null)
         {
            return true;
         }
         else if (rk32 != null)
         {
            return true;
         }

         return false;
      }

      /// <summary>
      /// Copies only the named values, not the subkeys, view by view. Each value is cast to string,
      /// so the copy is aimed at the string values this class writes. A destination key is created
      /// when missing.
      /// </summary>
      public static void CopyRegKey(string sourcepath, string destpath)
      {
         RegistryKey sourcerk32 = null;
         RegistryKey sourcerk64 = null;
         //load source key
         OpenKeys(sourcepath, out sourcerk32, out sourcerk64, true);

         RegistryKey destrk32 = null;
         RegistryKey destrk64 = null;
         //create or load destination key
         OpenOrCreateKeys(destpath, out destrk32, out destrk64, true);

         //copy
         if (sourcerk32 != null && destrk32 != null)
         {
            // Runs only when both the source and the destination opened in this view. A source
            // present in just one view copies just that view.
            string[] names = sourcerk32.GetValueNames();
            foreach (string name in names)
            {
               string value = (string)sourcerk32.GetValue(name, "");
               destrk32.SetValue(name, value);
            }
         }
         if (sourcerk64 != null && destrk64 != null)
         {
            string[] names = sourcerk64.GetValueNames();
            foreach (string name in names)
            {
               string value = (string)sourcerk64.GetValue(name, "");
               destrk64.SetValue(name, value);
            }
         }
      }

      /// <summary>
      /// Deletes the key tree in both views.
      /// </summary>
      public static void DeleteRegKey(string subpath)
      {
         DeleteKeys(subpath);
      }

      /// <summary>
      /// Writes a string value of registry kind String.
      /// </summary>
      public static void Save(string subpath, string name, string value)
      {
         Save(subpath, name, value, RegistryValueKind.String);
      }

      /// <summary>
      /// Writes the value into every view whose key opened or could be created. A view that failed
      /// is skipped without error.
      /// </summary>
      public static void Save(string subpath, string name, string value, RegistryValueKind rvk)
      {
         RegistryKey rk32;
         RegistryKey rk64;
         OpenOrCreateKeys(subpath, out rk32, out rk64, true);
         if (rk32 != null)
         {
            rk32.SetValue(name, value, rvk);
         }
         if (rk64 != null)
         {
            rk64.SetValue(name, value, rvk);
         }
      }

      /// <summary>
      /// Looks in the 64-bit view first and uses the 32-bit view only when the key is absent from
      /// the 64-bit view. The default is returned when neither key opens or when the value name is
      /// missing.
      /// </summary>
      public static string Load(string subpath, string name, string defaultvalue)
      {
         RegistryKey rk32;
         RegistryKey rk64;
         OpenKeys(subpath, out rk32, out rk64, false);
         string sValue = defaultvalue;
         if (rk64 != null)
         {
            sValue = (string)rk64.GetValue(name, defaultvalue);
         }
         else if (rk32 != null)
         {
            sValue = (string)rk32.GetValue(name, defaultvalue);
         }
         else
         {
            sValue = defaultvalue;
         }
         return sValue;
      }

      /// <summary>
      /// Reads a value as an int. Any failure returns the default, including a value of the wrong
      /// kind: a number written through the string Save overload, such as "5", fails the int cast
      /// and comes back as the default.
      /// </summary>
      public static int LoadInt(string subpath, string name, int defaultvalue)
      {
         try
         {
            RegistryKey rk32;
            RegistryKey rk64;
            OpenKeys(subpath, out rk32, out rk64, false);
            int nValue = defaultvalue;
            if (rk64 != null)
            {
               nValue = (int)rk64.GetValue(name, defaultvalue);
            }
            else if (rk32 != null)
            {
               nValue = (int)rk32.GetValue(name, defaultvalue);
            }
            else
            {
               nValue = defaultvalue;
            }
            return nValue;
         }
         catch
         {
            return defaultvalue;
         }
      }

   }


   /// <summary>
   /// User configuration kept in the registry, one subkey per user under the section. User-name
   /// lookups ignore case and surrounding spaces, while each stored flag must match "TRUE" exactly
   /// to count as set.
   /// </summary>
   public class GRegistryUserConfig
   {
      /// <summary>
      /// Returns null when no subkey matches the name. Otherwise it fills a GUserDef from the
      /// user's values, and a missing text value comes back as an empty string or, for the data
      /// sizes, as 0.
      /// </summary>
      public GUserDef GetUser(string sUserName)
      {
         GUserDef userdef = null;

         if (UserExists(sUserName))
         {
            userdef = new GUserDef();
            userdef.UserName = sUserName;
            // The loads below read the key that UserExists matched.
            foreach (string key in GRegistryConfig.GetSubkeys(null))
            {
               // The last subkey that matches, ignoring case and spaces, replaces the caller's
               // spelling. For example, "  User1 " resolves to a stored key "user1".
               if (key.Trim().ToUpper() == sUserName.Trim().ToUpper())
               {
                  sUserName = key;
               }
            }
            userdef.UserRootPath = GRegistryConfig.Load(sUserName, GRegistryConfig.C_RootPath, "");
            userdef.SearchCatalog = GRegistryConfig.Load(sUserName, GRegistryConfig.C_SearchCatalog, "");
            // Only the exact text "TRUE" counts as set. "true" or a missing value give false.
            userdef.Running = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_Running, "") == "TRUE");
            userdef.Url = GRegistryConfig.Load(sUserName, GRegistryConfig.C_Url, "");
            userdef.PlainAuthorizationEnabled = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_PlainAuthorizationEnabled, "") == "TRUE");

            //pass
            userdef.UserPassword = GWsdmsCommon.DencodePass(GRegistryConfig.Load(sUserName, GRegistryConfig.C_Password, ""));

            // The seven rights flags use the same exact "TRUE" rule.
            userdef.UR_DirCreate = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRCREATE_PRM_NAME, "") == "TRUE");
            userdef.UR_DirDelete = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRDELETE_PRM_NAME, "") == "TRUE");
            userdef.UR_DirMove = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRMOVE_PRM_NAME, "") == "TRUE");
            userdef.UR_FileDelete = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEDELETE_PRM_NAME, "") == "TRUE");
            userdef.UR_FileDownload = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME, "") == "TRUE");
            userdef.UR_FileMove = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEMOVE_PRM_NAME, "") == "TRUE");
            userdef.UR_FileUpload = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME, "") == "TRUE");

            // Any stored search type other than MS_INDEXINGSERVICE, including a missing one, gives
            // false.
            userdef.UseIndexingService = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_SearchType, "") == "MS_INDEXINGSERVICE");
            userdef.SearchCatalog = GRegistryConfig.Load(sUserName, GRegistryConfig.C_SearchCatalog, "");

            userdef.MSSerchUrl = GRegistryConfig.Load(sUserName, GRegistryConfig.C_MSSerchUrl, "");
            userdef.MSSerchUser = GRegistryConfig.Load(sUserName, GRegistryConfig.C_MSSerchUser, "");
            userdef.MSSerchPass = GWsdmsCommon.DencodePass(GRegistryConfig.Load(sUserName, GRegistryConfig.C_MSSerchPass, ""));

            userdef.UseSMS = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UseSMS, "") == "TRUE");
            userdef.Operator = GRegistryConfig.Load(sUserName, GRegistryConfig.C_Operator, "");
            userdef.TelNumber = GRegistryConfig.Load(sUserName, GRegistryConfig.C_TelNumber, "");

            // Defaults to "0" so that a missing value converts to 0. Convert.ToDecimal parses with
            // the current culture, matching the decimal ToString used in SaveUser and
            // SetCurrentDataLen.
            string sDataLimitGB = GRegistryConfig.Load(sUserName, GRegistryConfig.C_DataLimit, "0");
            userdef.DataLimitGB = Convert.ToDecimal(sDataLimitGB);

            string sCurrentDataLen = GRegistryConfig.Load(sUserName, GRegistryConfig.C_CurrentDataLen, "0");
            userdef.CurrentDataLen = Convert.ToDecimal(sCurrentDataLen);


            //certificates
            userdef.Certificates = LoadCertificates(sUserName);
         }

         return userdef;
      }

      /// <summary>
      /// Returns the subkey names split by the Running flag. Passing true for both returns every
      /// user, and passing false for both returns an empty array.
      /// </summary>
      public string[] LoadUsers(bool AddEnabledUsers, bool AddDisabledUsers)
      {
         string[] users = new string[0];
         string[] sks = GRegistryConfig.GetSubkeys(null);
         foreach (string sk in sks)
         {
            // Any value other than exactly "TRUE" puts the user in the disabled group.
            bool Enabled = (GRegistryConfig.Load(sk, GRegistryConfig.C_Running, "") == "TRUE");
            if (Enabled)
            {
               if (AddEnabledUsers)
               {
                  // The array grows by one for each user added.
                  Array.Resize(ref users, users.Length + 1);
                  users[users.Length - 1] = sk;
               }
            }
            else
            {
               if (AddDisabledUsers)
               {
                  Array.Resize(ref users, users.Length + 1);
                  users[users.Length - 1] = sk;
               }
            }
         }

         return users;
      }

      /// <summary>
      /// Fills two parallel arrays, users[i] and enabled[i], and returns how many entries they
      /// hold. That count equals the number of subkeys.
      /// </summary>
      public int LoadAllUsers(out string[] users, out bool[] enabled)
      {
         int count = 0;
         users = new string[0];
         enabled = new bool[0];
         string[] sks = GRegistryConfig.GetSubkeys(null);
         foreach (string sk in sks)
         {
            count++;
            Array.Resize(ref users, count);
            Array.Resize(ref enabled, count);
            users[count - 1] = sk;
            enabled[count - 1] = (GRegistryConfig.Load(sk, GRegistryConfig.C_Running, "") == "TRUE");
         }

         return count;
      }

      /// <summary>
      /// Compares trimmed, upper-cased names, so "User1" and " USER1 " both match a stored key
      /// "user1".
      /// </summary>
      public bool UserExists(string username)
      {
         //načti registry uživatele - vrať True pokud existuje
         string[] keys = GRegistryConfig.GetSubkeys(null);

         bool dExists = false;
         foreach (string key in keys)
         {
            if (key.Trim().ToUpper() == username.Trim().ToUpper())
            {
               dExists = true;
               break;
            }
         }

         return dExists;
      }

      /// <summary>
      /// Saves the basic settings and the rights, then rebuilds the certificate list from scratch.
      /// Because the user's old certificates are cleared first, a thumbprint counts as taken only
      /// if another user holds it, or if it appeared earlier in this same list.
      /// </summary>
      public void SaveUserDef(GUserDef ud)
      {
         //basic params
         SaveUser(ud.UserName, ud.UserRootPath, ud.SearchCatalog, ud.Running, ud.UserPassword, ud.Url,
                            ud.UseIndexingService, ud.MSSerchUrl, ud.MSSerchUser, ud.MSSerchPass,
                            ud.PlainAuthorizationEnabled, ud.UseSMS,
                            ud.TelNumber, ud.Operator, ud.DataLimitGB);
         //user rights            
         SaveUserRights(ud.UserName, ud.UR_DirCreate, ud.UR_DirDelete, ud.UR_DirMove, ud.UR_FileDelete, ud.UR_FileDownload, ud.UR_FileMove, ud.UR_FileUpload);

         //cert list
         DeleteAllCertificates(ud.UserName);
         // Conflicting certificates are collected instead of stopping at the first one. The others
         // are still saved before the exception is thrown.
         bool AlreadyExists = false;
         string sAlreadyExists = "";
         foreach (GCertDef cd in ud.Certificates)
         {
            // Each certificate that is added makes later identical thumbprints in the same list
            // count as existing.
            if (CertificateExists(cd.CertificateTPrint))
            {
               AlreadyExists = true;
               sAlreadyExists = sAlreadyExists + " [" + cd.CertificateText + " - " + cd.CertificateTPrint + "] ";
            }
            else
            {
               AddOneCertificate(ud.UserName, cd.CertificateText, cd.CertificateID, cd.CertificateTPrint);
            }
         }
         // The exception comes after all writes, so the settings, rights and certificates without
         // a conflict stay saved.
         if (AlreadyExists)
         {
            throw new Exception("Certificate(s) already exists " + sAlreadyExists);
         }
      }

      /// <summary>
      /// Writes each setting as a string value under the user's key and creates the key if needed.
      /// The password fields go through GWsdmsCommon.EncodePass before storage.
      /// </summary>
      public void SaveUser(string sUserName, string RootPath, string SearchCatalog, bool Running, string Password, string Url,
                            bool UseIndexingService, string MSSerchUrl, string MSSerchUser, string MSSerchPass,
                            bool PlainAuthorizationEnabled,
                            bool UseSMS,
                            string TelNumber, string Operator, decimal DataLimitGB)
      {
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_RootPath, RootPath);
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_SearchCatalog, SearchCatalog);
         // A boolean is stored as TRUE or FALSE text, the form every reader compares against.
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_Running, (Running ? "TRUE" : "FALSE"));
         // GetUser reverses this with GWsdmsCommon.DencodePass.
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_Password, GWsdmsCommon.EncodePass(Password));
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_Url, Url);
         // The boolean is stored as one of two search-type names. GetUser maps only
         // MS_INDEXINGSERVICE back to true.
         if (UseIndexingService)
         {
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_SearchType, @"MS_INDEXINGSERVICE");
         }
         else
         {
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_SearchType, @"MS_WINDOWSSEARCH");
         }
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_MSSerchUrl, MSSerchUrl);
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_MSSerchUser, MSSerchUser);
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_MSSerchPass, GWsdmsCommon.EncodePass(MSSerchPass));
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_PlainAuthorizationEnabled, (PlainAuthorizationEnabled ? "TRUE" : "FALSE"));
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UseSMS, UseSMS ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_TelNumber, TelNumber);
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_Operator, Operator);
         // The limit is written with the current culture's decimal format, which GetUser parses
         // with Convert.ToDecimal.
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_DataLimit, DataLimitGB.ToString());
      }

      /// <summary>
      /// Writes any named value under the user's key as a string. No check is made on the name.
      /// </summary>
      public void SetParamForUser(string sUserName, string ParamName, string ParamValue)
      {
         GRegistryConfig.Save(sUserName, ParamName, ParamValue);
      }

      public string ReadParamOfUser(string sUserName, string ParamName, string DefaultValue)
      {
         return GRegistryConfig.Load(sUserName, ParamName, DefaultValue);
      }

      /// <summary>
      /// Returns seven display lines in fixed order, each a numbered label followed by C_TRUE or
      /// C_FALSE. This is the format that SaveUserRights(string[]) reads back.
      /// </summary>
      public string[] LoadRights(string UserName)
      {
         return new string[] {
            GRegistryConfig.C_DIRCREATE + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_DIRCREATE_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_DIRDELETE + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_DIRDELETE_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_DIRMOVE + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_DIRMOVE_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_FILEDELETE + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_FILEDELETE_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_FILEDOWNLOAD + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_FILEMOVE + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_FILEMOVE_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            GRegistryConfig.C_FILEUPLOAD + (GRegistryConfig.Load(UserName, GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME, "")== "TRUE" ? GRegistryConfig.C_TRUE : GRegistryConfig.C_FALSE),
            };
      }

      /// <summary>
      /// Reads the seven rights flags by the exact "TRUE" rule. The return value is true in every
      /// case.
      /// </summary>
      public bool LoadUserRights(string sUserName, out bool ur_dircreate, out bool ur_dirdelete, out bool ur_dirmove, out bool ur_filedelete, out bool ur_filedownload, out bool ur_filemove, out bool ur_fileupload)
      {
         ur_dircreate = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRCREATE_PRM_NAME, "") == "TRUE");
         ur_dirdelete = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRDELETE_PRM_NAME, "") == "TRUE");
         ur_dirmove = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_DIRMOVE_PRM_NAME, "") == "TRUE");
         ur_filedelete = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEDELETE_PRM_NAME, "") == "TRUE");
         ur_filedownload = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME, "") == "TRUE");
         ur_filemove = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEMOVE_PRM_NAME, "") == "TRUE");
         ur_fileupload = (GRegistryConfig.Load(sUserName, GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME, "") == "TRUE");

         return true;
      }

      /// <summary>
      /// Either sets all seven rights to TRUE, or parses display lines in the LoadRights format. A
      /// right absent from the list keeps its stored value, and a line that starts with no known
      /// label is ignored.
      /// </summary>
      public void SaveUserRights(string sUserName, bool UserRightsAllTRUE, string[] UserRightsItems)
      {
         // The all-rights shortcut returns before the list is read, so the list may be null in
         // this case.
         if (UserRightsAllTRUE)
         {
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRCREATE_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRDELETE_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRMOVE_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEDELETE_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEMOVE_PRM_NAME, "TRUE");
            GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME, "TRUE");
            return;
         }

         // sParam is reset on each pass, so an unmatched line can never reuse the previous line's
         // right.
         string sParam = string.Empty;
         string sParamValue = string.Empty;
         //prochazej pole param - param2 - param3
         foreach (string param in UserRightsItems)
         {
            //param
            if (param.StartsWith(GRegistryConfig.C_DIRCREATE))
            {
               sParam = GRegistryConfig.C_UR_DIRCREATE_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_DIRDELETE))
            {
               sParam = GRegistryConfig.C_UR_DIRDELETE_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_DIRMOVE))
            {
               sParam = GRegistryConfig.C_UR_DIRMOVE_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_FILEDELETE))
            {
               sParam = GRegistryConfig.C_UR_FILEDELETE_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_FILEDOWNLOAD))
            {
               sParam = GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_FILEMOVE))
            {
               sParam = GRegistryConfig.C_UR_FILEMOVE_PRM_NAME;
            }
            else if (param.StartsWith(GRegistryConfig.C_FILEUPLOAD))
            {
               sParam = GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME;
            }
            else
            {
               sParam = string.Empty;
            }

            //value
            if (sParam.Length > 0)
            {
               // For example, "2. " label + "[ povoleno ]" saves _DirDelete as TRUE, and the same
               // label with "[ zakázáno ]" saves FALSE.
               if (param.EndsWith(GRegistryConfig.C_TRUE))
               {
                  sParamValue = "TRUE";
               }
               else
               {
                  sParamValue = "FALSE";
               }

               //save to registry
               GRegistryConfig.Save(sUserName, sParam, sParamValue);
            }
         }
      }

      /// <summary>
      /// Writes all seven rights flags as TRUE or FALSE text.
      /// </summary>
      public void SaveUserRights(string sUserName, bool ur_dircreate, bool ur_dirdelete, bool ur_dirmove, bool ur_filedelete, bool ur_filedownload, bool ur_filemove, bool ur_fileupload)
      {
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRCREATE_PRM_NAME, ur_dircreate ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRDELETE_PRM_NAME, ur_dirdelete ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_DIRMOVE_PRM_NAME, ur_dirmove ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEDELETE_PRM_NAME, ur_filedelete ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEDOWNLOAD_PRM_NAME, ur_filedownload ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEMOVE_PRM_NAME, ur_filemove ? "TRUE" : "FALSE");
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_UR_FILEUPLOAD_PRM_NAME, ur_fileupload ? "TRUE" : "FALSE");
      }


      /// <summary>
      /// Sets the Running flag that LoadUsers and LoadAllUsers split on.
      /// </summary>
      public void EnableDisableUser(string UserName, bool EnableDisable)
      {
         GRegistryConfig.Save(UserName, GRegistryConfig.C_Running, EnableDisable ? "TRUE" : "FALSE");
      }

      /// <summary>
      /// Reads one GCertDef per subkey of user\Certificates, in the order GetSubkeys returns them.
      /// A user with no Certificates key gives an empty list.
      /// </summary>
      public List<GCertDef> LoadCertificates(string user)
      {
         List<GCertDef> CertSet = new List<GCertDef>();
         // Missing values inside a certificate key come back as empty strings.
         string[] sks = GRegistryConfig.GetSubkeys(user + @"\Certificates");
         foreach (string sk in sks)
         {
            string CertText = GRegistryConfig.Load(user + @"\Certificates\" + sk, GRegistryConfig.C_Certificate, "");
            string CertID = GRegistryConfig.Load(user + @"\Certificates\" + sk, GRegistryConfig.C_CertificateID, "");
            string CertTPrint = GRegistryConfig.Load(user + @"\Certificates\" + sk, GRegistryConfig.C_CertificateFPrint, "");

            GCertDef CertDef = new GCertDef(CertText, CertID, CertTPrint);
            CertSet.Add(CertDef);
         }

         return CertSet;
      }

      /// <summary>
      /// Searches the certificates of every user, enabled or not, for the thumbprint.
      /// </summary>
      public bool CertificateExists(string CertTPrint)
      {
         bool exists = false;
         foreach (string user in LoadUsers(true, true))
         {
            if (CertificateExistsForUser(user, CertTPrint))
            {
               exists = true;
               break;
            }
         }

         return exists;
      }

      /// <summary>
      /// Compares thumbprints trimmed and upper-cased, so stored and supplied values may differ in
      /// case and surrounding spaces.
      /// </summary>
      public bool CertificateExistsForUser(string user, string CertTPrint)
      {
         bool exists = false;
         List<GCertDef> CertSet = LoadCertificates(user);
         if (CertSet != null)
         {
            foreach (GCertDef cd in CertSet)
            {
               // An entry with an empty stored thumbprint matches a blank search value.
               if (cd.CertificateTPrint.Trim().ToUpper() == CertTPrint.Trim().ToUpper())
               {
                  exists = true;
                  break;
               }
            }
         }

         return exists;
      }

      /// <summary>
      /// Returns the first user, in subkey order, whose list holds the thumbprint, or null if none
      /// does. Disabled users are included.
      /// </summary>
      public string GetUserByCertTPrint(string CertTPrint)
      {
         string user = null;
         foreach (string u in LoadUsers(true, true))
         {
            if (CertificateExistsForUser(u, CertTPrint))
            {
               user = u;
               break;
            }
         }

         return user;
      }


      /// <summary>
      /// Appends one entry and rewrites the whole list. No duplicate check is made here.
      /// </summary>
      public void AddOneCertificate(string user, string CertText, string CertID, string CertTPrint)
      {
         List<GCertDef> CertDefSet = LoadCertificates(user);
         if (CertDefSet == null)
         {
            CertDefSet = new List<GCertDef>();
         }

         //create cert def
         GCertDef CertDef = new GCertDef(CertText, CertID, CertTPrint);

         // SaveCertificates deletes and renumbers every entry, so the new one lands last.
         CertDefSet.Add(CertDef);
         SaveCertificates(user, CertDefSet);
      }


      /// <summary>
      /// Removes the first entry whose serial number and thumbprint both match, ignoring case and
      /// spaces, then rewrites the list. If nothing matches, nothing is written.
      /// </summary>
      public void DeleteOneCertificate(string user, string CertID, string CertTPrint)
      {
         GCertDef DeleteCertDef = null;
         List<GCertDef> CertDefSet = LoadCertificates(user);
         if (CertDefSet != null)
         {
            foreach (GCertDef cd in CertDefSet)
            {
               // Both fields must match, so an entry matching on thumbprint alone is kept.
               if (cd.CertificateID.Trim().ToUpper() == CertID.Trim().ToUpper() && cd.CertificateTPrint.Trim().ToUpper() == CertTPrint.Trim().ToUpper())
               {
                  DeleteCertDef = cd;
                  break;
               }
            }

            if (DeleteCertDef != null)
            {
               CertDefSet.Remove(DeleteCertDef);
               SaveCertificates(user, CertDefSet);
            }
         }
      }

      /// <summary>
      /// Passing null to SaveCertificates deletes the certificate keys and writes nothing back.
      /// </summary>
      public void DeleteAllCertificates(string user)
      {
         SaveCertificates(user, null);
      }

      /// <summary>
      /// Replaces a user's certificate list: it deletes every existing subkey under
      /// user\Certificates, then writes the given entries as C1, C2, and so on.
      /// </summary>
      private void SaveCertificates(string sUser, List<GCertDef> CertDefSet)
      {
         //mazani veskerych certifikatu
         string[] sks = GRegistryConfig.GetSubkeys(sUser + @"\Certificates");
         // The old keys go first so that a shorter list leaves no stale entries. For example,
         // three stored keys saved back as two leave only C1 and C2.
         foreach (string sk in sks)
         {
            GRegistryConfig.DeleteRegKey(sUser + @"\Certificates\" + sk);
         }

         // Null means clear only.
         if (CertDefSet != null)
         {
            //uloz do registru
            int keyindex = 1;
            foreach (GCertDef CertDef in CertDefSet)
            {
               // Key names come from position, so after a delete the remaining entries are
               // renumbered from C1.
               string sCertKey = "C" + keyindex;
               GRegistryConfig.Save(sUser + @"\Certificates\" + sCertKey, GRegistryConfig.C_Certificate, CertDef.CertificateText);
               GRegistryConfig.Save(sUser + @"\Certificates\" + sCertKey, GRegistryConfig.C_CertificateID, CertDef.CertificateID);
               GRegistryConfig.Save(sUser + @"\Certificates\" + sCertKey, GRegistryConfig.C_CertificateFPrint, CertDef.CertificateTPrint);
               keyindex++;
            }
         }
      }

      /// <summary>
      /// A missing value reads as 0. The text is parsed with the current culture.
      /// </summary>
      public decimal GetCurrentDataLen(string sUserName)
      {
         return Convert.ToDecimal(GRegistryConfig.Load(sUserName, GRegistryConfig.C_CurrentDataLen, "0"));
      }

      /// <summary>
      /// Stored with the current culture's decimal format, matching GetCurrentDataLen and GetUser.
      /// </summary>
      public void SetCurrentDataLen(string sUserName, decimal datalen)
      {
         GRegistryConfig.Save(sUserName, GRegistryConfig.C_CurrentDataLen, datalen.ToString());
      }

      public void Release()
      {
      }
   }


   /// <summary>
   /// A name/value pair marked [Serializable] so that it can travel inside a GMessageObject.
   /// </summary>
   [Serializable]
   public class GMessageParam
   {
      /// <summary>
      /// Both properties start as empty strings rather than null.
      /// </summary>
      public GMessageParam()
      {
         Name = "";
         Value = "";
      }

      public GMessageParam(string sName, string sValue)
      {
         Name = sName;
         Value = sValue;
      }

      public string Name { get; set; }

      public string Value { get; set; }
   }


   /// <summary>
   /// A serializable message made of an event name and its list of name/value parameters.
   /// </summary>
   [Serializable]
   public class GMessageObject
   {
      public GMessageObject()
      {
         MessageEvent = "";
         // The list starts empty, so callers can add parameters straight after construction.
         MessageParams = new List<GMessageParam>();
      }

      public string MessageEvent { get; set; }

      public List<GMessageParam> MessageParams { get; set; }
   }

}
