/*
 * Form that shows the item rows belonging to one list row and lets the user edit, delete or scan
 * them. On Load it fetches the scanner and the rows from VTbBalListypolView whose vRefAg matches
 * the list's vID, and loadDataToGridView binds them with a fixed column style. Enter or the edit
 * button opens ItemEdit for the current grid row and then queries the rows again. F8 scans a code
 * and opens the matching row through barcodeReaded. The two delete buttons remove rows in the
 * database and in the local table _balListPol, which all the handlers share.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using BarcodeScanner;

namespace BaliciListy
{
    public class ItemSelect : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Label titleLabel;
        private DataGrid listPolDataGrid;
        private Button backBtn;
        private Button editBtn;
        private Button rmvBtn;
        private Button rmvAllBtn;
        private UserObject _user;
        /// <summary>
        /// List row given to the constructor; its vID filters the item query and the deletes, and
        /// its vCislo labels the title and the confirmation text.
        /// </summary>
        private DataRow _balList;
        /// <summary>
        /// Item rows currently bound to the grid; each new query replaces it, and the delete
        /// handlers change it in place.
        /// </summary>
        private DataTable _balListPol;
        /// <summary>
        /// Set in ItemSelect_Load, so F8 scanning relies on the form having loaded first.
        /// </summary>
        private Scanner _scanner;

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
            this.listPolDataGrid = new DataGrid();
            this.backBtn = new Button();
            this.editBtn = new Button();
            this.rmvBtn = new Button();
            this.rmvAllBtn = new Button();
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
            this.titleLabel.Text = "Položky listu";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // listPolDataGrid
            //
            this.listPolDataGrid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.listPolDataGrid.GridLineColor = System.Drawing.Color.Transparent;
            this.listPolDataGrid.Location = new System.Drawing.Point(3, 28);
            this.listPolDataGrid.Name = "listPolDataGrid";
            this.listPolDataGrid.Size = new System.Drawing.Size(232, 192);
            this.listPolDataGrid.TabIndex = 5;
            //
            // backBtn
            //
            this.backBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.backBtn.Location = new System.Drawing.Point(3, 259);
            this.backBtn.Name = "backBtn";
            this.backBtn.Size = new System.Drawing.Size(77, 32);
            this.backBtn.TabIndex = 6;
            this.backBtn.Text = "<Zpět";
            this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
            //
            // editBtn
            //
            this.editBtn.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.editBtn.Location = new System.Drawing.Point(3, 226);
            this.editBtn.Name = "editBtn";
            this.editBtn.Size = new System.Drawing.Size(62, 25);
            this.editBtn.TabIndex = 7;
            this.editBtn.Text = "Upravit";
            this.editBtn.Click += new System.EventHandler(this.editBtn_Click);
            //
            // rmvBtn
            //
            this.rmvBtn.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.rmvBtn.Location = new System.Drawing.Point(71, 226);
            this.rmvBtn.Name = "rmvBtn";
            this.rmvBtn.Size = new System.Drawing.Size(62, 25);
            this.rmvBtn.TabIndex = 8;
            this.rmvBtn.Text = "Odebrat";
            this.rmvBtn.Click += new System.EventHandler(this.rmvBtn_Click);
            //
            // rmvAllBtn
            //
            this.rmvAllBtn.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.rmvAllBtn.Location = new System.Drawing.Point(139, 226);
            this.rmvAllBtn.Name = "rmvAllBtn";
            this.rmvAllBtn.Size = new System.Drawing.Size(96, 25);
            this.rmvAllBtn.TabIndex = 9;
            this.rmvAllBtn.Text = "Odebrat vše";
            this.rmvAllBtn.Click += new System.EventHandler(this.rmvAllBtn_Click);
            //
            // ItemSelect
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.rmvAllBtn);
            this.Controls.Add(this.rmvBtn);
            this.Controls.Add(this.editBtn);
            this.Controls.Add(this.backBtn);
            this.Controls.Add(this.listPolDataGrid);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ItemSelect";
            this.Text = "ItemSelect";
            this.Load += new System.EventHandler(this.ItemSelect_Load);
            this.KeyDown += new KeyEventHandler(this.ItemSelect_KeyDown);
            this.ResumeLayout(false);
        }
        #endregion
        #region Kód formuláře
        /// <summary>
        /// Only stores the user and the list row; no data is read until the Load event.
        /// </summary>
        public ItemSelect(UserObject user, DataRow balList)
        {
            this.InitializeComponent();
            _user = user;
            _balList = balList;
        }

        private void backBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ItemSelect_Load(object sender, EventArgs e)
        {
            _scanner = Scanner.getScanner();
            titleLabel.Text = "Položky listu " + _balList["vCislo"].ToString();
            SqlParameter[] par = new SqlParameter[1];
            par[0] = new SqlParameter();
            par[0].ParameterName = "@RefAg";
            par[0].Value = _balList["vID"];
            // Parameterized query returning every view row whose vRefAg equals the list's vID.
            _balListPol = SqlHelper.Query("SELECT * FROM VTbBalListypolView WHERE vRefAg = @RefAg", par);
            loadDataToGridView();
        }

        private void loadDataToGridView()
        {
            // A null result or zero rows unbinds the grid, so it shows nothing rather than stale
            // rows.
            if (_balListPol == null || _balListPol.Rows.Count < 1)
            {
                listPolDataGrid.DataSource = null;
            }
            else
            {
                listPolDataGrid.DataSource = _balListPol;
                DataGridTableStyle ts = new DataGridTableStyle();
                // The style applies only when MappingName matches the bound table's name, so it
                // takes the name of the table just returned.
                ts.MappingName = _balListPol.TableName;
                DataGridTextBoxColumn idCol = new DataGridTextBoxColumn();
                idCol.Width = -1;    //hidden column
                idCol.MappingName = "vID";
                idCol.HeaderText = "ID";
                ts.GridColumnStyles.Add(idCol);
                DataGridTextBoxColumn kodCol = new DataGridTextBoxColumn();
                kodCol.MappingName = "vVPrIDS";
                kodCol.HeaderText = "Kod";
                ts.GridColumnStyles.Add(kodCol);
                DataGridTextBoxColumn typCol = new DataGridTextBoxColumn();
                typCol.MappingName = "vRefVPrTypPol";
                typCol.HeaderText = "Typ";
                ts.GridColumnStyles.Add(typCol);
                DataGridTextBoxColumn boxOdCol = new DataGridTextBoxColumn();
                boxOdCol.MappingName = "vVPrBoxOd";
                boxOdCol.HeaderText = "Box od";
                ts.GridColumnStyles.Add(boxOdCol);
                DataGridTextBoxColumn boxDoCol = new DataGridTextBoxColumn();
                boxDoCol.MappingName = "vVPrBoxDo";
                boxDoCol.HeaderText = "Box do";
                ts.GridColumnStyles.Add(boxDoCol);
                DataGridTextBoxColumn nameCol = new DataGridTextBoxColumn();
                nameCol.MappingName = "vVPrNazev";
                nameCol.HeaderText = "Název";
                ts.GridColumnStyles.Add(nameCol);
                DataGridTextBoxColumn kusKartonCol = new DataGridTextBoxColumn();
                kusKartonCol.MappingName = "vVPrKusKarton";
                kusKartonCol.HeaderText = "Ks/Karton";
                ts.GridColumnStyles.Add(kusKartonCol);
                DataGridTextBoxColumn kartonCol = new DataGridTextBoxColumn();
                kartonCol.MappingName = "vVPrMnozKartonu";
                kartonCol.HeaderText = "Kartonů";
                ts.GridColumnStyles.Add(kartonCol);
                DataGridTextBoxColumn celkemCol = new DataGridTextBoxColumn();
                celkemCol.MappingName = "vVPrMnozCelkem";
                celkemCol.HeaderText = "Celkem";
                ts.GridColumnStyles.Add(celkemCol);
                DataGridTextBoxColumn mjCol = new DataGridTextBoxColumn();
                mjCol.MappingName = "vVPrMJ";
                mjCol.HeaderText = "MJ";
                ts.GridColumnStyles.Add(mjCol);
                DataGridTextBoxColumn mjKoefCol = new DataGridTextBoxColumn();
                mjKoefCol.MappingName = "vVPrMJkoef";
                mjKoefCol.HeaderText = "MJ Koef.";
                ts.GridColumnStyles.Add(mjKoefCol);

                // Clearing first stops repeated reloads from piling up several styles for the same
                // table.
                listPolDataGrid.TableStyles.Clear();
                listPolDataGrid.TableStyles.Add(ts);
            }
        }

        /// <summary>
        /// KeyPreview is set in the designer, so these keys reach the form even while the grid has
        /// focus.
        /// </summary>
        private void ItemSelect_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                selectBalListpol();
            }
            else if (e.KeyCode == Keys.F8)
            {
                string code;
                // StartScan reports success through its return value; only then is the code passed
                // on.
                if (_scanner.StartScan(out code))
                {
                    barcodeReaded(code);
                }
            }
        }

        /// <summary>
        /// Opens the first item whose vVPrEAN exactly equals the scanned code. An empty code or no
        /// match does nothing, and the grid is not reloaded afterwards.
        /// </summary>
        private void barcodeReaded(string code)
        {
            if (!String.IsNullOrEmpty(code))
            {
                foreach (DataRow row in _balListPol.Rows)
                {
                    if (row["vVPrEAN"].ToString().Equals(code))
                    {
                        ItemEdit itemEdit = new ItemEdit(_user, row);
                        itemEdit.ShowDialog();
                        itemEdit.Dispose();
                        break;
                    }
                }
            }
        }

        private void selectBalListpol()
        {
            // CurrentRowIndex is -1 when there is no current row; the upper bound keeps the index
            // inside the table's rows.
            if (listPolDataGrid.CurrentRowIndex >= 0 && listPolDataGrid.CurrentRowIndex < _balListPol.Rows.Count)
            {
                ItemEdit itemEdit = new ItemEdit(_user, _balListPol.Rows[listPolDataGrid.CurrentRowIndex]);
                itemEdit.ShowDialog();
                itemEdit.Dispose();
                //Reload balList item
                SqlParameter[] par = new SqlParameter[1];
                par[0] = new SqlParameter();
                par[0].ParameterName = "@RefAg";
                par[0].Value = _balList["vID"];
                _balListPol = SqlHelper.Query("SELECT * FROM VTbBalListypolView WHERE vRefAg = @RefAg", par);
                loadDataToGridView();
            }
        }

        private void editBtn_Click(object sender, EventArgs e)
        {
            selectBalListpol();
        }

        private void rmvBtn_Click(object sender, EventArgs e)
        {
            if (listPolDataGrid.CurrentRowIndex >= 0 && listPolDataGrid.CurrentRowIndex < _balListPol.Rows.Count)
            {
                // Yes is the default button, so Enter confirms the deletion.
                DialogResult result = MessageBox.Show("Položka s čárovým kódem " + _balListPol.Rows[listPolDataGrid.CurrentRowIndex]["vVPrEAN"].ToString() + " bude odstraněna! Chcete pokračovat?", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    // The row is deleted from the table VTbBalListypol by its ID before the local
                    // row is removed, while the current index still points at it.
                    SqlHelper.updateQuery("DELETE FROM VTbBalListypol WHERE ID = " + _balListPol.Rows[listPolDataGrid.CurrentRowIndex]["vID"].ToString());
                    // Removing the row from the bound table updates the grid without another
                    // query.
                    _balListPol.Rows.Remove(_balListPol.Rows[listPolDataGrid.CurrentRowIndex]);
                }
            }
        }

        private void rmvAllBtn_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Budou odstraněny všechny položky balícího listu č. " + _balList["vCislo"].ToString() + "! Chcete pokračovat?", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                // Deletes every item whose RefAg is the list's vID, then empties the local table
                // so the grid clears too.
                SqlHelper.updateQuery("DELETE FROM VTbBalListypol WHERE RefAg = " + _balList["vID"].ToString());
                _balListPol.Clear();
            }
        }
        #endregion
    }
}
