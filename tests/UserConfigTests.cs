/*
 * The file path gets a new GUID per instance, and xUnit makes a new instance for each test, so
 * every test has its own file, which Dispose deletes. SaveUser and StoredThumbprints each go
 * through a new GUserConfig, so whatever one call stores must already be in the file when the next
 * call reads it. The facts cover full and password-less saves and listing by running flag. They
 * also cover names matched despite case and spaces, certificate order, deletion and lookup, and
 * refusing a thumbprint that another user holds.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Telvovio.WsDms.Common.Tests
{
    /// <summary>
    /// GUserConfig on a temporary file; a new GUserConfig on the same file reads back what was stored.
    /// </summary>
    public class UserConfigTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "WsDmsConfig" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so this also works for a test that
            // never wrote one.
            File.Delete(file);
        }

        private void SaveUser(string name, bool running, string password)
        {
            // Only the name, running flag and password vary. The other values come back in this
            // order in the first fact, with 2.5m as the data limit and upload only on with its
            // folder.
            new GUserConfig(file).SaveUser(name, "/data/" + name, "cat", running, password, "http://localhost/", false,
                                           "su", "sus", "sp", true, false, "123", "op", 2.5m, true, "/upload");
        }

        [Fact]
        public void SavedUserReadsBackFromTheFile()
        {
            SaveUser("Anna", true, "Heslo-žluťoučký");

            GUserDef ud = new GUserConfig(file).GetUser("Anna");
            Assert.Equal(new object[] { "/data/Anna", "cat", true, "Heslo-žluťoučký", "http://localhost/", false, "su", "sus", "sp", true, false, "123", "op", 2.5m, true, "/upload" },
                         new object[] { ud.UserRootPath, ud.SearchCatalog, ud.Running, ud.UserPassword, ud.Url, ud.UseIndexingService, ud.MSSerchUrl, ud.MSSerchUser, ud.MSSerchPass, ud.PlainAuthorizationEnabled, ud.UseSMS, ud.TelNumber, ud.Operator, ud.DataLimitGB, ud.UploadOnly, ud.UploadOnlyDir });
            // Neither password may appear in the file as given. The quotes limit the second check
            // to a quoted sp, as an XML attribute value would be written, rather than those two
            // letters anywhere in the text.
            Assert.DoesNotContain("Heslo", File.ReadAllText(file));
            Assert.DoesNotContain("\"sp\"", File.ReadAllText(file));
            Assert.Null(new GUserConfig(file).GetUser("Boris"));
        }

        [Fact]
        public void SaveUserNoPassKeepsThePassword()
        {
            SaveUser("Anna", true, "tajné");

            // Every field except the password is saved again with new values; the password stays
            // as first saved while the others change.
            new GUserConfig(file).SaveUserNoPass("Anna", "/other", "cat", false, "http://localhost/", true,
                                                 "su", "sus", "sp", false, true, "456", "op", 3m, false, "");

            GUserDef ud = new GUserConfig(file).GetUser("Anna");
            Assert.Equal("tajné", ud.UserPassword);
            Assert.Equal("/other", ud.UserRootPath);
            Assert.True(ud.UseIndexingService);
            Assert.False(ud.Running);
        }

        [Fact]
        public void UsersAreListedByRunningFlag()
        {
            SaveUser("Anna", true, "a");
            SaveUser("Boris", false, "b");
            SaveUser("Cyril", true, "c");
            GUserConfig cfg = new GUserConfig(file);

            // Names are expected in the order the users were saved.
            Assert.Equal(new[] { "Anna", "Cyril" }, cfg.LoadUsers(true, false));
            Assert.Equal(new[] { "Boris" }, cfg.LoadUsers(false, true));
            Assert.Equal(new[] { "Anna", "Boris", "Cyril" }, cfg.LoadUsers(true, true));
            Assert.Empty(cfg.LoadUsers(false, false));

            string[] users;
            bool[] enabled;
            Assert.Equal(3, cfg.LoadAllUsers(out users, out enabled));
            Assert.Equal(new[] { "Anna", "Boris", "Cyril" }, users);
            Assert.Equal(new[] { true, false, true }, enabled);
        }

        [Fact]
        public void NameDifferingInCaseFindsTheSameUser()
        {
            SaveUser("Anna", true, "a");
            // This name differs in case and has spaces around it. The rights are still expected on
            // the existing user, and the listing below shows one user under the spelling first
            // saved.
            new GUserConfig(file).SaveUserRights(" ANNA ", true, false, false, false, true, false, false);

            GUserConfig cfg = new GUserConfig(file);
            GUserDef ud = cfg.GetUser(" aNNa");
            Assert.Equal("/data/Anna", ud.UserRootPath);
            Assert.True(ud.Running);
            // Rights are passed in the order DirCreate, DirDelete, DirMove, FileDelete,
            // FileDownload, FileMove, FileUpload, so the fifth true above is FileDownload.
            Assert.True(ud.UR_DirCreate && ud.UR_FileDownload && !ud.UR_FileUpload);
            Assert.Equal(new[] { "Anna" }, cfg.LoadUsers(true, true));
        }

        private string[] StoredThumbprints(string name)
        {
            return new GUserConfig(file).LoadCertificates(name).Select(c => c.CertificateTPrint).ToArray();
        }

        [Fact]
        public void AddedCertificatesComeBackInOrder()
        {
            SaveUser("Anna", true, "a");
            new GUserConfig(file).AddOneCertificate("Anna", "CN=B[CN=CA]", "02", "BB22");
            // The certificate added second comes back last, so certificates keep the order they
            // were added in rather than being sorted.
            new GUserConfig(file).AddOneCertificate("Anna", "CN=A[CN=CA]", "01", "AA11");

            Assert.Equal(new[] { "CN=B[CN=CA]|02|BB22", "CN=A[CN=CA]|01|AA11" },
                         new GUserConfig(file).GetUser("Anna").Certificates.Select(c => c.CertificateText + "|" + c.CertificateID + "|" + c.CertificateTPrint));
        }

        [Fact]
        public void CertificatesAreDeletedOneOrAll()
        {
            SaveUser("Anna", true, "a");
            foreach (string n in new[] { "1", "2", "3" })
            {
                new GUserConfig(file).AddOneCertificate("Anna", "CN=" + n, "0" + n, "TP" + n);
            }

            // ID 01 and TP2 belong to different certificates, so nothing is removed. The next call
            // finds the second certificate despite the spaces and lower case.
            new GUserConfig(file).DeleteOneCertificate("Anna", "01", "TP2");
            Assert.Equal(new[] { "TP1", "TP2", "TP3" }, StoredThumbprints("Anna"));
            new GUserConfig(file).DeleteOneCertificate("Anna", " 02", "tp2 ");
            Assert.Equal(new[] { "TP1", "TP3" }, StoredThumbprints("Anna"));

            new GUserConfig(file).DeleteAllCertificates("Anna");
            Assert.Empty(StoredThumbprints("Anna"));
        }

        [Fact]
        public void CertificateHolderIsFoundIgnoringCase()
        {
            SaveUser("Anna", true, "a");
            SaveUser("Boris", false, "b");
            new GUserConfig(file).AddOneCertificate("Boris", "CN=B", "02", "BB22");

            GUserConfig cfg = new GUserConfig(file);
            // A lookup with a leading space and lower case returns the holder's name as it was
            // saved.
            Assert.Equal("Boris", cfg.GetUserByCertTPrint(" bb22"));
            Assert.Null(cfg.GetUserByCertTPrint("CC33"));
        }

        [Fact]
        public void ThumbprintHeldByAnotherUserThrowsAfterSavingTheRest()
        {
            SaveUser("Anna", true, "a");
            new GUserConfig(file).AddOneCertificate("Anna", "CN=A", "01", "AA11");
            GUserDef boris = new GUserDef { UserName = "Boris", UserPassword = "b", UserRootPath = "/data/Boris" };
            boris.Certificates.Add(new GCertDef("CN=A", "01", "aa11"));
            boris.Certificates.Add(new GCertDef("CN=B", "02", "BB22"));

            Exception ex = Assert.Throws<Exception>(() => new GUserConfig(file).SaveUserDef(boris));
            // The message quotes the clashing text and thumbprint as given. This user is still
            // saved with the root path and the BB22 certificate, and the first user keeps AA11.
            Assert.Contains("[CN=A - aa11]", ex.Message);

            Assert.Equal("/data/Boris", new GUserConfig(file).GetUser("Boris").UserRootPath);
            Assert.Equal(new[] { "BB22" }, StoredThumbprints("Boris"));
            Assert.Equal(new[] { "AA11" }, StoredThumbprints("Anna"));
        }
    }
}
