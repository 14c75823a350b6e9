/*
 * Both facts check the three text fields of GCertDef. The first builds a GCertDef from a
 * GCertificate around test.cer, found under data in the test output folder, and expects a fixed
 * text, ID and thumbprint, with ToString equal to the text. The second starts from three given
 * strings and expects a null certificate to leave all three empty.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Telvovio.Security.Service;
using Xunit;

namespace Telvovio.WsDms.Common.Tests
{
    public class CertDefTests
    {
        [Fact]
        public void DefinitionIsTakenFromTheCertificate()
        {
            var x509 = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.cer"));

            GCertDef cd = new GCertDef(new GCertificate(x509));

            Assert.Equal("CN=WsDms Test[CN=WsDms Test]", cd.CertificateText);
            Assert.Equal("40635B6FE5BA42628F57276D3E41C6BE1EB3894A", cd.CertificateID);
            Assert.Equal("72169D8AE1D4A95D5CEC6C196BA5CA787FAC48D5", cd.CertificateTPrint);
            Assert.Equal(cd.CertificateText, cd.ToString());
        }

        [Fact]
        public void NullCertificateClearsTheDefinition()
        {
            GCertDef cd = new GCertDef("text", "id", "print");
            cd.SetCertificate(null);

            Assert.Equal(new[] { "", "", "" }, new[] { cd.CertificateText, cd.CertificateID, cd.CertificateTPrint });
        }
    }
}
