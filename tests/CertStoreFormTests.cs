/*
 * CertTable builds the same five string columns that the example program fills and adds each given
 * row as it stands. One fact selects the second of two rows and expects the form's result to come
 * from that row. The other clicks OK over an empty table and expects no selection and an empty
 * owner.
 */
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace Telvovio.WsDms.Common.Tests
{
    /// <summary>
    /// The dialog under Xvfb: shown modeless, a row selected in its grid, then its OK button clicked.
    /// </summary>
    public class CertStoreFormTests
    {
        private static DataTable CertTable(params string[][] rows)
        {
            var table = new DataTable();
            foreach (string column in new[] { "ColumnCaption", "ColumnExpiration", "ColumnIssuer", "ColumnId", "ColumnFingerprint" })
            {
                table.Columns.Add(column, typeof(string));
            }
            foreach (string[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        [Fact]
        public void OkGivesTheSelectedCertificate()
        {
            DataTable table = CertTable(new[] { "CN=Anna", "1.1.2030", "CN=CA", "01", "AA11" },
                                        new[] { "CN=Boris", "2.2.2031", "CN=CA2", "02", "BB22" });
            using (var form = new GetCertStoreForm(table))
            {
                form.Show();
                var grid = (DataGridView)form.Controls.Find("dataGridCert", true)[0];
                // Setting CurrentCell moves the grid's current row, which setting Selected alone
                // does not change, so the second row ends up both current and selected.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                grid.Rows[1].Selected = true;

                form.AcceptButton.PerformClick();

                Assert.True(form.Selected);
                // The owner joins caption, issuer and expiration, each in brackets, in that order.
                // The row's CN=Boris, 2.2.2031 and CN=CA2 give the string below, so expiration
                // moves from the second column to last.
                Assert.Equal("[CN=Boris] [CN=CA2] [2.2.2031]", form.CertOwner);
                Assert.Equal("02", form.CertId);
                Assert.Equal("BB22", form.CertFingerPrint);
            }
        }

        [Fact]
        public void OkOverAnEmptyTableSelectsNothing()
        {
            using (var form = new GetCertStoreForm(CertTable()))
            {
                form.Show();
                form.AcceptButton.PerformClick();

                Assert.False(form.Selected);
                Assert.Equal("", form.CertOwner);
            }
        }
    }
}
