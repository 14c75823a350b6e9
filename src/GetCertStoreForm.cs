/*
 * Dialog that lists certificate rows from a DataTable in a single-select grid and returns the
 * chosen row's values. The grid columns bind to table columns named ColumnCaption,
 * ColumnExpiration, ColumnIssuer, ColumnId and ColumnFingerprint, but the values are read by
 * position 0 to 4. OK or a double-click copies them into CertOwner, CertId and CertFingerPrint and
 * sets Selected.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Telvovio.WsDms.Common
{
	public class GetCertStoreForm : Form
	{		
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelMain;
		private string msCertOwner=string.Empty;
        private string msCertId=string.Empty;
        private string msCertFingerPrint = string.Empty;
        private bool mbSelected=false;
		private System.Windows.Forms.DataGridView dataGridCert;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCaption;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnExpiration;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnIssuer;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnId;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFingerprint;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Leaves the grid unbound, so OK finds no row and Selected stays false.
		/// </summary>
		public GetCertStoreForm()
		{
			InitializeComponent();
		}
		public GetCertStoreForm(DataTable table)
		{
			InitializeComponent();
			this.dataGridCert.DataSource=table;												
		}
		private void buttonOK_Click(object sender, System.EventArgs e)
		{				
			DataRow r=null;
			mbSelected=false;			
			// When shown modally, OK's DialogResult closes the form even without a row, and a
			// double-click closes it through Close. Selected, not the dialog result, tells whether
			// values were taken.
			if (this.dataGridCert.SelectedRows.Count>0)
			{
				try
				{
					r=((DataRowView) this.dataGridCert.SelectedRows[0].DataBoundItem).Row;
				}
				catch
				{
					r=null;
				}
			}
			if (r!=null)
			{
				try
				{					
					// Owner joins columns 0, 2 and 1, each in brackets. A DBNull or non-string
					// cell throws, leaving Selected false.
					msCertOwner="["+(string) r[0]+"] ["+(string) r[2]+"] ["+(string) r[1]+"]";
					msCertId=(string) r[3];
					msCertFingerPrint=(string) r[4];
					mbSelected=true;
					this.Close();
				}
				catch
				{
					mbSelected=false;
				}
			}
		}
		/// <summary>
		/// Owner of the selected certificate
		/// </summary>
		public string CertOwner
		{
			get
			{
				return msCertOwner;
			}
		}
		public string CertId
		{
			get
			{
				return msCertId;
			}
		}
        public string CertFingerPrint
        {
            get
            {
                return msCertFingerPrint;
            }
        }
        public bool Selected
		{
			get
			{
				return mbSelected;
			}
		}

		private void dataGridCert_DoubleClick(object sender, System.EventArgs e)
		{
			buttonOK_Click(null,null);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetCertStoreForm));
			this.panelBottom = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.panelMain = new System.Windows.Forms.Panel();
			this.dataGridCert = new System.Windows.Forms.DataGridView();
			this.ColumnCaption = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnExpiration = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnIssuer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnId = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnFingerprint = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.panelBottom.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridCert)).BeginInit();
			this.SuspendLayout();
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.panel1);
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.Name = "panelBottom";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonCancel);
			this.panel1.Controls.Add(this.buttonOK);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.dataGridCert);
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.Name = "panelMain";
			// 
			// dataGridCert
			// 
			this.dataGridCert.AllowUserToAddRows = false;
			this.dataGridCert.AllowUserToDeleteRows = false;
			this.dataGridCert.AllowUserToOrderColumns = true;
			this.dataGridCert.AllowUserToResizeRows = false;
			this.dataGridCert.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridCert.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCaption,
            this.ColumnExpiration,
            this.ColumnIssuer,
            this.ColumnId,
            this.ColumnFingerprint});
			resources.ApplyResources(this.dataGridCert, "dataGridCert");
			this.dataGridCert.MultiSelect = false;
			this.dataGridCert.Name = "dataGridCert";
			this.dataGridCert.RowHeadersVisible = false;
			this.dataGridCert.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridCert.ShowCellToolTips = false;
			this.dataGridCert.ShowEditingIcon = false;
			this.dataGridCert.DoubleClick += new System.EventHandler(this.dataGridCert_DoubleClick);
			// 
			// ColumnCaption
			// 
			this.ColumnCaption.DataPropertyName = "ColumnCaption";
			resources.ApplyResources(this.ColumnCaption, "ColumnCaption");
			this.ColumnCaption.Name = "ColumnCaption";
			// 
			// ColumnExpiration
			// 
			this.ColumnExpiration.DataPropertyName = "ColumnExpiration";
			resources.ApplyResources(this.ColumnExpiration, "ColumnExpiration");
			this.ColumnExpiration.Name = "ColumnExpiration";
			// 
			// ColumnIssuer
			// 
			this.ColumnIssuer.DataPropertyName = "ColumnIssuer";
			resources.ApplyResources(this.ColumnIssuer, "ColumnIssuer");
			this.ColumnIssuer.Name = "ColumnIssuer";
			// 
			// ColumnId
			// 
			this.ColumnId.DataPropertyName = "ColumnId";
			resources.ApplyResources(this.ColumnId, "ColumnId");
			this.ColumnId.Name = "ColumnId";
			// 
			// ColumnFingerprint
			// 
			this.ColumnFingerprint.DataPropertyName = "ColumnFingerprint";
			resources.ApplyResources(this.ColumnFingerprint, "ColumnFingerprint");
			this.ColumnFingerprint.Name = "ColumnFingerprint";
			// 
			// GetCertStoreForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ControlBox = false;
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.panelBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetCertStoreForm";
			this.panelBottom.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panelMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridCert)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
