/*
 * Dialog that lists rows from OBJView filtered by vRelTpObj = 1, vVyrizeno = 0 and vVPrVykryto = 0
 * and lets the user pick one. Choosing a row writes its vCislo into the public field cisloObj and
 * closes the form, so the value can be read after the dialog returns. Closing with Storno or
 * Escape leaves cisloObj at the value given to the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace BaliciListy
{
    public class ObjSelect : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private int _id;
        private UserObject _user;
        private Label titleLabel;
        private DataGrid objDataGrid;
        private Button backBtn;
        private Button selectBtn;
        private DataTable _obj;
        /// <summary>
        /// Holds the constructor's value until a selection overwrites it; it is public so it can be
        /// read after the form closes.
        /// </summary>
        public string cisloObj;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.titleLabel = new Label();
            this.objDataGrid = new DataGrid();
            this.backBtn = new Button();
            this.selectBtn = new Button();
            this.SuspendLayout();
            //
            // titleLabel
            //
            this.titleLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.titleLabel.BackColor = Color.Black;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 15F, System.Drawing.FontStyle.Regular);
            this.titleLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.titleLabel.Location = new System.Drawing.Point(0, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(238, 25);
            this.titleLabel.Text = "Výběr objednávky";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // objDataGrid
            //
            this.objDataGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.objDataGrid.GridLineColor = System.Drawing.Color.Transparent;
            this.objDataGrid.Location = new System.Drawing.Point(3, 28);
            this.objDataGrid.Name = "objDataGrid";
            this.objDataGrid.Size = new System.Drawing.Size(232, 225);
            this.objDataGrid.TabIndex = 1;
            //
            // backBtn
            //
            this.backBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.backBtn.Location = new System.Drawing.Point(3, 259);
            this.backBtn.Name = "backBtn";
            this.backBtn.Size = new System.Drawing.Size(77, 32);
            this.backBtn.TabIndex = 2;
            this.backBtn.Text = "Storno";
            this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
            //
            // selectBtn
            //
            this.selectBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.selectBtn.Location = new System.Drawing.Point(158, 259);
            this.selectBtn.Name = "selectBtn";
            this.selectBtn.Size = new System.Drawing.Size(77, 32);
            this.selectBtn.TabIndex = 3;
            this.selectBtn.Text = "Vybrat";
            this.selectBtn.Click += new System.EventHandler(this.selectBtn_Click);
            //
            // ObjSelect
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.selectBtn);
            this.Controls.Add(this.backBtn);
            this.Controls.Add(this.objDataGrid);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ObjSelect";
            this.Text = "ObjSelect";
            this.Load += new System.EventHandler(this.ObjSelect_Load);
            this.KeyDown += new KeyEventHandler(this.ObjSelect_KeyDown);
            this.ResumeLayout(false);
        }
        #endregion
        #region Kód formuláře
        /// <summary>
        /// cislo seeds cisloObj, and that value remains if no row is chosen.
        /// </summary>
        public ObjSelect(UserObject user, int id, string cislo)
        {
            _user = user;
            _id = id;
            cisloObj = cislo;
            this.InitializeComponent();
        }

        private void backBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ObjSelect_Load(object sender, EventArgs e)
        {
            // The filter values are written into the SQL text, so an empty parameter array is
            // passed.
            _obj = SqlHelper.Query("SELECT * FROM OBJView WHERE vRelTpObj = 1 AND vVyrizeno = 0 AND vVPrVykryto = 0", new SqlParameter[0]);
            if (_obj == null || _obj.Rows.Count < 1)
            {
                // With no rows the select button is disabled and the grid is never bound.
                selectBtn.Enabled = false;
            }
            else
            {
                loadDataToGridView();
            }
        }

        private void loadDataToGridView()
        {
            if (_obj == null || _obj.Rows.Count < 1)
            {
                objDataGrid.DataSource = null;
            }
            else
            {
                objDataGrid.DataSource = _obj;
                DataGridTableStyle ts = new DataGridTableStyle();
                ts.MappingName = _obj.TableName;
                DataGridTextBoxColumn idCol = new DataGridTextBoxColumn();
                idCol.Width = -1;    //hidden column
                idCol.MappingName = "vID";
                idCol.HeaderText = "ID";
                ts.GridColumnStyles.Add(idCol);
                DataGridTextBoxColumn cisloCol = new DataGridTextBoxColumn();
                // Widths divide the grid width minus 25 pixels into tenths with integer division
                // and give the three visible columns a 3:3:4 split. For example, (232 - 25) / 10 =
                // 20, so the columns are 60, 60 and 80 pixels.
                cisloCol.Width = 3 * ((objDataGrid.Width - 25) / 10);
                cisloCol.MappingName = "vCislo";
                cisloCol.HeaderText = "Cislo";
                ts.GridColumnStyles.Add(cisloCol);
                DataGridTextBoxColumn firmaCol = new DataGridTextBoxColumn();
                firmaCol.Width = 3 * ((objDataGrid.Width - 25) / 10);
                firmaCol.MappingName = "vFirma";
                firmaCol.HeaderText = "Firma";
                ts.GridColumnStyles.Add(firmaCol);
                DataGridTextBoxColumn nameCol = new DataGridTextBoxColumn();
                nameCol.Width = 4 * ((objDataGrid.Width - 25) / 10);
                nameCol.MappingName = "vJmeno";
                nameCol.HeaderText = "Jméno";
                ts.GridColumnStyles.Add(nameCol);
                objDataGrid.TableStyles.Clear();
                objDataGrid.TableStyles.Add(ts);
            }
        }

        private void selectBtn_Click(object sender, EventArgs e)
        {
            selectObj();
        }

        private void selectObj()
        {
            // A valid current row is required; otherwise an error box appears and the form stays
            // open.
            if (objDataGrid.CurrentRowIndex >= 0 && objDataGrid.CurrentRowIndex < _obj.Rows.Count)
            {
                // Only the row's vCislo value is kept, as a string.
                cisloObj = _obj.Rows[objDataGrid.CurrentRowIndex]["vCislo"].ToString();
                Close();
            }
            else
            {
                MessageBox.Show("Není vybrána žádná objednávka!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Escape cancels like Storno and Enter selects like Vybrat; KeyPreview lets the form see
        /// these keys while the grid has focus.
        /// </summary>
        private void ObjSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                selectObj();
            }
        }
        #endregion
    }
}
