/*
 * xUnit makes a new instance for each test, so each test gets its own GRegistryUserConfig. Dispose
 * runs after every test and removes the keys of both test users and of the copy target, whether or
 * not the test made them. NewUser fills a GUserDef with fixed values and sets only three of the
 * seven rights. The facts check that a saved user reads back whole and that rights survive a trip
 * through their labels. They also cover certificate lookup and deletion, refusing a thumbprint
 * that another user holds, listing users by running flag, and the static key and value helpers.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Telvovio.WsDms.Common.Tests
{
    /// <summary>
    /// Runs on Mono's registry; every test deletes the keys it made.
    /// </summary>
    public class RegistryConfigTests : IDisposable
    {
        private const string UserA = "WsdmsTestAnna";
        private const string UserB = "WsdmsTestBoris";
        private readonly GRegistryUserConfig store = new GRegistryUserConfig();

        public void Dispose()
        {
            foreach (string key in new[] { UserA, UserB, "WsdmsTestCopy" })
            {
                GRegistryConfig.DeleteRegKey(key);
            }
        }

        private static GUserDef NewUser(string name, bool running, params GCertDef[] certs)
        {
            return new GUserDef
            {
                UserName = name, UserRootPath = "/data/" + name, SearchCatalog = "cat", Running = running,
                UserPassword = "Heslo-žluťoučký", Url = "http://localhost/", UseIndexingService = true,
                MSSerchUrl = "su", MSSerchUser = "sus", MSSerchPass = "sp", PlainAuthorizationEnabled = true,
                UseSMS = true, TelNumber = "123", Operator = "op", DataLimitGB = 7,
                UR_DirCreate = true, UR_FileDownload = true, UR_FileUpload = true,
                Certificates = certs.ToList()
            };
        }

        [Fact]
        public void SavedUserDefReadsBack()
        {
            store.SaveUserDef(NewUser(UserA, true, new GCertDef("CN=A[CN=CA]", "01", "AA11"), new GCertDef("CN=B[CN=CA]", "02", "BB22")));

            GUserDef ud = store.GetUser(UserA);
            Assert.Equal(new object[] { "/data/" + UserA, "cat", true, "Heslo-žluťoučký", "http://localhost/", true, "su", "sus", "sp", true, true, "123", "op", 7m },
                         new object[] { ud.UserRootPath, ud.SearchCatalog, ud.Running, ud.UserPassword, ud.Url, ud.UseIndexingService, ud.MSSerchUrl, ud.MSSerchUser, ud.MSSerchPass, ud.PlainAuthorizationEnabled, ud.UseSMS, ud.TelNumber, ud.Operator, ud.DataLimitGB });
            // The rights are read in the order DirCreate, DirDelete, DirMove, FileDelete,
            // FileDownload, FileMove, FileUpload. NewUser sets only DirCreate, FileDownload and
            // FileUpload.
            Assert.Equal(new[] { true, false, false, false, true, false, true },
                         new[] { ud.UR_DirCreate, ud.UR_DirDelete, ud.UR_DirMove, ud.UR_FileDelete, ud.UR_FileDownload, ud.UR_FileMove, ud.UR_FileUpload });
            // The registry lists subkeys in no set order.
            Assert.Equal(new[] { "CN=A[CN=CA]|01|AA11", "CN=B[CN=CA]|02|BB22" },
                         ud.Certificates.Select(c => c.CertificateText + "|" + c.CertificateID + "|" + c.CertificateTPrint).OrderBy(c => c));
            // The raw values under both password names must differ from the plain texts that
            // GetUser returned above. How they are stored is not checked.
            Assert.NotEqual("Heslo-žluťoučký", GRegistryConfig.Load(UserA, GRegistryConfig.C_Password, ""));
            Assert.NotEqual("sp", GRegistryConfig.Load(UserA, GRegistryConfig.C_MSSerchPass, ""));
            Assert.Null(store.GetUser(UserB));
        }

        [Fact]
        public void RightLabelsSaveBackTheRights()
        {
            store.SaveUserRights(UserA, true, false, true, false, false, true, false);
            string[] labels = store.LoadRights(UserA);
            // Between these two saves, the rights are saved with a null label list. The check
            // below expects the later label save to bring back the first pattern.
            store.SaveUserRights(UserA, true, null);

            // The added label is not one that LoadRights gave, and the expected result shows it
            // changes none of the seven rights.
            store.SaveUserRights(UserA, false, labels.Concat(new[] { "neznámé právo [ povoleno ]" }).ToArray());

            bool[] r = new bool[7];
            Assert.True(store.LoadUserRights(UserA, out r[0], out r[1], out r[2], out r[3], out r[4], out r[5], out r[6]));
            Assert.Equal(new[] { true, false, true, false, false, true, false }, r);
        }

        [Fact]
        public void ThumbprintHeldByAnotherUserThrowsAfterSavingTheRest()
        {
            store.SaveUserDef(NewUser(UserA, true, new GCertDef("CN=A", "01", "AA11")));

            // The first thumbprint is the first user's AA11 in lower case with a trailing space,
            // and it still counts as the same thumbprint. The message quotes it as given. The
            // user's other fields and the BB22 certificate are expected to be saved before the
            // throw.
            GUserDef b = NewUser(UserB, false, new GCertDef("CN=A", "01", "aa11 "), new GCertDef("CN=B", "02", "BB22"));
            Exception ex = Assert.Throws<Exception>(() => store.SaveUserDef(b));
            Assert.Contains("[CN=A - aa11 ]", ex.Message);

            GUserDef saved = store.GetUser(UserB);
            Assert.Equal("/data/" + UserB, saved.UserRootPath);
            Assert.Equal(new[] { "BB22" }, saved.Certificates.Select(c => c.CertificateTPrint));
        }

        [Fact]
        public void CertificatesAreFoundAndDeletedByIdAndThumbprint()
        {
            store.SaveUserDef(NewUser(UserA, false, new GCertDef("CN=A", "01", "AA11"), new GCertDef("CN=B", "02", "BB22")));

            // A leading space and lower case still find the holder of BB22. Names are compared
            // uppercased, so the test does not depend on the case of the returned name.
            Assert.Equal(UserA.ToUpper(), store.GetUserByCertTPrint(" bb22").ToUpper());
            Assert.Null(store.GetUserByCertTPrint("CC33"));

            // ID 01 and thumbprint BB22 belong to different certificates, so nothing is deleted.
            // The next call matches ID 02 with bb22 despite the case and removes only that
            // certificate.
            store.DeleteOneCertificate(UserA, "01", "BB22");
            Assert.Equal(2, store.LoadCertificates(UserA).Count);
            store.DeleteOneCertificate(UserA, "02", "bb22");
            Assert.Equal(new[] { "AA11" }, store.LoadCertificates(UserA).Select(c => c.CertificateTPrint));
        }

        [Fact]
        public void UsersAreListedByRunningFlag()
        {
            store.SaveUserDef(NewUser(UserA, true));
            store.SaveUserDef(NewUser(UserB, false));
            // Other users may exist in the registry and the listing order is not fixed. So only
            // names with the test prefix are kept, uppercased and sorted.
            Func<string[], string[]> ours = list => list.Select(u => u.ToUpper()).Where(u => u.StartsWith("WSDMSTEST")).OrderBy(u => u).ToArray();

            Assert.Equal(new[] { UserA.ToUpper() }, ours(store.LoadUsers(true, false)));
            Assert.Equal(new[] { UserB.ToUpper() }, ours(store.LoadUsers(false, true)));
            Assert.Equal(new[] { UserA.ToUpper(), UserB.ToUpper() }, ours(store.LoadUsers(true, true)));
            // With both flags false, the whole list must be empty, not just the test users.
            Assert.Empty(store.LoadUsers(false, false));

            string[] users;
            bool[] enabled;
            // The returned count equals the length of the name array, and enabled holds each
            // user's running flag at the same index.
            int count = store.LoadAllUsers(out users, out enabled);
            Assert.Equal(count, users.Length);
            Assert.True(enabled[Array.FindIndex(users, u => u.ToUpper() == UserA.ToUpper())]);
            Assert.False(enabled[Array.FindIndex(users, u => u.ToUpper() == UserB.ToUpper())]);

            store.EnableDisableUser(UserB, true);
            Assert.True(store.GetUser(UserB).Running);
        }

        [Fact]
        public void KeysAreCopiedAndDeleted()
        {
            GRegistryConfig.Save(UserA, GRegistryConfig.C_Url, "http://localhost/");
            GRegistryConfig.Save(UserA, GRegistryConfig.C_TelNumber, "123");

            GRegistryConfig.CopyRegKey(UserA, "WsdmsTestCopy");
            Assert.Equal("http://localhost/", GRegistryConfig.Load("WsdmsTestCopy", GRegistryConfig.C_Url, ""));
            Assert.Equal("123", GRegistryConfig.Load("WsdmsTestCopy", GRegistryConfig.C_TelNumber, ""));

            GRegistryConfig.DeleteRegKey("WsdmsTestCopy");
            Assert.False(GRegistryConfig.Exists("WsdmsTestCopy"));
            Assert.Equal("none", GRegistryConfig.Load("WsdmsTestCopy", GRegistryConfig.C_Url, "none"));
        }

        [Fact]
        public void LoadIntReadsDwordAndDefaultsForText()
        {
            // A value saved as text makes LoadInt return the default 99. Only a value saved as a
            // DWord reads back as the number 4096.
            GRegistryConfig.Save(UserA, GRegistryConfig.C_SMTPPort, "25");
            Assert.Equal(99, GRegistryConfig.LoadInt(UserA, GRegistryConfig.C_SMTPPort, 99));

            GRegistryConfig.Save(UserA, GRegistryConfig.C_ChungDownloadSize, "4096", RegistryValueKind.DWord);
            Assert.Equal(4096, GRegistryConfig.LoadInt(UserA, GRegistryConfig.C_ChungDownloadSize, 99));
        }

        [Fact]
        public void CurrentDataLenSurvivesSavingTheUser()
        {
            store.SaveUserDef(NewUser(UserA, true));
            store.SetCurrentDataLen(UserA, 12.5m);
            // NewUser leaves CurrentDataLen unset, and saving the user again is expected to keep
            // the 12.5 set in between.
            store.SaveUserDef(NewUser(UserA, true));

            Assert.Equal(12.5m, store.GetCurrentDataLen(UserA));
            Assert.Equal(12.5m, store.GetUser(UserA).CurrentDataLen);
        }
    }
}
