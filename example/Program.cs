/*
 * Main needs exactly two arguments, the config file and the user name, and otherwise prints usage
 * and returns 1. It copies each certificate of the current user's personal store into a
 * five-column string table, closes the store, and shows GetCertStoreForm modally over that table.
 * Only when the form reports a selection are its owner text, ID and thumbprint added to the named
 * user through GUserConfig. The user's stored certificates are printed afterwards either way, and
 * Main returns 0.
 */
using System;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Telvovio.WsDms.Common.Example
{
    /// <summary>
    /// Lets the user pick a certificate of the current user's personal store in GetCertStoreForm,
    /// adds it to a user of an XML config file and prints that user's stored certificates.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: Telvovio.WsDms.Common.Example.exe CONFIG.xml USER");
                return 1;
            }

            var table = new DataTable();
            foreach (string column in new[] { "ColumnCaption", "ColumnExpiration", "ColumnIssuer", "ColumnId", "ColumnFingerprint" })
            {
                table.Columns.Add(column, typeof(string));
            }

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 cert in store.Certificates)
            {
                // Values go in the column order above, and NotAfter becomes text in the current
                // culture's format.
                table.Rows.Add(cert.Subject, cert.NotAfter.ToString(), cert.Issuer, cert.SerialNumber, cert.Thumbprint);
            }
            store.Close();

            var config = new GUserConfig(args[0]);
            using (var form = new GetCertStoreForm(table))
            {
                form.ShowDialog();
                if (form.Selected)
                {
                    config.AddOneCertificate(args[1], form.CertOwner, form.CertId, form.CertFingerPrint);
                }
            }

            foreach (GCertDef cert in config.LoadCertificates(args[1]))
            {
                Console.WriteLine(cert.CertificateText + "  " + cert.CertificateID + "  " + cert.CertificateTPrint);
            }
            return 0;
        }
    }
}
