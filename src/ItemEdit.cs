/*
 * Edits one packing-list item held in a DataRow. On load it fills the type list and the fields
 * from the row, and it asks the database how many pieces of the item's order line are still free
 * once the other packing-list items are counted. Every key released in the three number boxes
 * reruns recalc, which keeps the carton and piece labels current. saveItem later reads those
 * labels back rather than computing again. Saving checks the inputs in a fixed order, updates the
 * item row, stamps the parent packing list with the editing user and the time, and closes the
 * form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace BaliciListy
{
    /// <summary>
    /// Form for editing one item of a packing list: its type, boxes and pieces per carton. The row
    /// is the item's VTbBalListypolView row.
    /// </summary>
    public class ItemEdit : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label eanLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox typComboBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox boxOdTextBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox boxDoTextBox;
        /// <summary>
        /// Its text is replaced on load with the item's unit followed by "/Kar".
        /// </summary>
        private System.Windows.Forms.Label ksKarLabel;
        private System.Windows.Forms.TextBox ksKartTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label kartonuCelkemLabel;
        private System.Windows.Forms.Label ksLabel;
        private System.Windows.Forms.Label ksCelkemLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label ksZbyvLabel;
        private System.Windows.Forms.Button backBtn;
        private System.Windows.Forms.Button saveBtn;

        /// <summary>
        /// Supplies the Id that saveItem writes as the packing list's last editor.
        /// </summary>
        private UserObject _user;
        /// <summary>
        /// Read on load; its vID keys the item update and its vRefAg keys the packing-list update.
        /// </summary>
        private DataRow _item;
        /// <summary>
        /// Bound as the combo box's data source, so the box shows vSText and returns vConstID as
        /// its selected value.
        /// </summary>
        private DataTable _typy;
        /// <summary>
        /// Pieces still free on the item's order line, this item left out.
        /// </summary>
        private int _mnozstvi;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only stores the user and the row; nothing is read from the row until Load, when the
        /// controls exist.
        /// </summary>
        public ItemEdit(UserObject user, DataRow row)
        {
            _user = user;
            _item = row;
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.eanLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.infoLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.typComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.boxOdTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.boxDoTextBox = new System.Windows.Forms.TextBox();
            this.ksKarLabel = new System.Windows.Forms.Label();
            this.ksKartTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.kartonuCelkemLabel = new System.Windows.Forms.Label();
            this.ksLabel = new System.Windows.Forms.Label();
            this.ksCelkemLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ksZbyvLabel = new System.Windows.Forms.Label();
            this.backBtn = new System.Windows.Forms.Button();
            this.saveBtn = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.titleLabel.BackColor = System.Drawing.Color.Black;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 15F, System.Drawing.FontStyle.Regular);
            this.titleLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.titleLabel.Location = new System.Drawing.Point(0, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(238, 25);
            this.titleLabel.Text = "Úprava položky";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.eanLabel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.infoLabel);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.typComboBox);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.boxOdTextBox);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.boxDoTextBox);
            this.panel1.Controls.Add(this.ksKarLabel);
            this.panel1.Controls.Add(this.ksKartTextBox);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.kartonuCelkemLabel);
            this.panel1.Controls.Add(this.ksLabel);
            this.panel1.Controls.Add(this.ksCelkemLabel);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.ksZbyvLabel);
            this.panel1.Location = new System.Drawing.Point(3, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 227);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 20);
            this.label1.Text = "EAN";
            // 
            // eanLabel
            // 
            this.eanLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.eanLabel.Location = new System.Drawing.Point(57, 8);
            this.eanLabel.Name = "eanLabel";
            this.eanLabel.Size = new System.Drawing.Size(166, 20);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(3, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 20);
            this.label2.Text = "Info";
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.infoLabel.Location = new System.Drawing.Point(57, 32);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(166, 74);
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(3, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 20);
            this.label4.Text = "Typ";
            // 
            // typComboBox
            // 
            this.typComboBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.typComboBox.Location = new System.Drawing.Point(73, 109);
            this.typComboBox.Name = "typComboBox";
            this.typComboBox.Size = new System.Drawing.Size(152, 24);
            this.typComboBox.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(3, 144);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 20);
            this.label5.Text = "Box od";
            // 
            // boxOdTextBox
            // 
            this.boxOdTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.boxOdTextBox.Location = new System.Drawing.Point(73, 140);
            this.boxOdTextBox.Name = "boxOdTextBox";
            this.boxOdTextBox.Size = new System.Drawing.Size(53, 24);
            this.boxOdTextBox.TabIndex = 2;
            this.boxOdTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.boxOdTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(137, 141);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 20);
            this.label6.Text = "do";
            // 
            // boxDoTextBox
            // 
            this.boxDoTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.boxDoTextBox.Location = new System.Drawing.Point(172, 140);
            this.boxDoTextBox.Name = "boxDoTextBox";
            this.boxDoTextBox.Size = new System.Drawing.Size(53, 24);
            this.boxDoTextBox.TabIndex = 3;
            this.boxDoTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.boxDoTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // ksKarLabel
            // 
            this.ksKarLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.ksKarLabel.Location = new System.Drawing.Point(3, 173);
            this.ksKarLabel.Name = "ksKarLabel";
            this.ksKarLabel.Size = new System.Drawing.Size(68, 20);
            this.ksKarLabel.Text = "Ks/Kar";
            // 
            // ksKartTextBox
            // 
            this.ksKartTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.ksKartTextBox.Location = new System.Drawing.Point(73, 170);
            this.ksKartTextBox.Name = "ksKartTextBox";
            this.ksKartTextBox.Size = new System.Drawing.Size(53, 24);
            this.ksKartTextBox.TabIndex = 4;
            this.ksKartTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.ksKartTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(133, 173);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(41, 20);
            this.label8.Text = "Kar";
            // 
            // kartonuCelkemLabel
            // 
            this.kartonuCelkemLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.kartonuCelkemLabel.Location = new System.Drawing.Point(180, 173);
            this.kartonuCelkemLabel.Name = "kartonuCelkemLabel";
            this.kartonuCelkemLabel.Size = new System.Drawing.Size(45, 20);
            this.kartonuCelkemLabel.Text = "0";
            // 
            // ksLabel
            // 
            this.ksLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.ksLabel.Location = new System.Drawing.Point(4, 200);
            this.ksLabel.Name = "ksLabel";
            this.ksLabel.Size = new System.Drawing.Size(47, 20);
            this.ksLabel.Text = "Ks";
            // 
            // ksCelkemLabel
            // 
            this.ksCelkemLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ksCelkemLabel.Location = new System.Drawing.Point(83, 200);
            this.ksCelkemLabel.Name = "ksCelkemLabel";
            this.ksCelkemLabel.Size = new System.Drawing.Size(66, 20);
            this.ksCelkemLabel.Text = "0";
            this.ksCelkemLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(149, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 20);
            this.label3.Text = "/";
            // 
            // ksZbyvLabel
            // 
            this.ksZbyvLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ksZbyvLabel.Location = new System.Drawing.Point(162, 200);
            this.ksZbyvLabel.Name = "ksZbyvLabel";
            this.ksZbyvLabel.Size = new System.Drawing.Size(63, 20);
            this.ksZbyvLabel.Text = "0";
            // 
            // backBtn
            // 
            this.backBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.backBtn.Location = new System.Drawing.Point(3, 259);
            this.backBtn.Name = "backBtn";
            this.backBtn.Size = new System.Drawing.Size(77, 32);
            this.backBtn.TabIndex = 6;
            this.backBtn.Text = "Storno";
            this.backBtn.Click += new System.EventHandler(this.backBtn_Click);
            // 
            // saveBtn
            // 
            this.saveBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.saveBtn.Location = new System.Drawing.Point(158, 259);
            this.saveBtn.Name = "saveBtn";
            this.saveBtn.Size = new System.Drawing.Size(77, 32);
            this.saveBtn.TabIndex = 5;
            this.saveBtn.Text = "Uložit";
            this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
            // 
            // ItemEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.saveBtn);
            this.Controls.Add(this.backBtn);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ItemEdit";
            this.Text = "ItemEdit";
            this.Load += new System.EventHandler(this.ItemEdit_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ItemEdit_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void ItemEdit_Load(object sender, System.EventArgs e)
        {
            // Lists the packing-item types: the rows of sVPULpolView whose parent in sVPULView has
            // vIDS 'TypBalPol'.
            this._typy = SqlHelper.Query("SELECT sVPULpolView.* FROM sVPULpolView INNER JOIN sVPULView ON sVPULpolView.vRefAg = sVPULView.vID WHERE sVPULView.vIDS = 'TypBalPol'", new SqlParameter[0]);
            this.typComboBox.DataSource = this._typy;
            this.typComboBox.DisplayMember = "vSText";
            this.typComboBox.ValueMember = "vConstID";
            // Set after DataSource and ValueMember, so the item's current type is matched against
            // the vConstID values.
            this.typComboBox.SelectedValue = this._item["vRefVPrTypPol"];

            this.eanLabel.Text = this._item["vVPrEAN"].ToString();
            this.infoLabel.Text = this._item["vVPrIDS"].ToString() + "\n" + this._item["vVPrNazev"].ToString();
            // Both unit labels take the item's unit, so the piece total and the error message in
            // saveItem read in that unit.
            this.ksLabel.Text = this._item["vVPrMJ"].ToString();
            this.ksKarLabel.Text = this._item["vVPrMJ"].ToString() + "/Kar";
            this.boxOdTextBox.Text = this._item["vVPrBoxOd"].ToString();
            this.boxDoTextBox.Text = this._item["vVPrBoxDo"].ToString();
            this.ksKartTextBox.Text = this._item["vVPrKusKarton"].ToString();
            // Fills the totals from the loaded boxes before any key is pressed, so saveItem has
            // current labels even when nothing is edited.
            this.recalc();

            // Free is the order line's quantity less what all packing lists hold of it, this
            // item left out.
            DataTable query = SqlHelper.Query("SELECT ISNULL((SELECT vMnozstvi FROM OBJpolView WHERE vID = @vRefOBJpol), 0) - ISNULL(SUM(vVPrMnozCelkem), 0) AS Mnozstvi " +
                                              "FROM VTbBalListypolView WHERE vVPrRefOBJpol = @vRefOBJpol AND vID <> @vID",
                                              new SqlParameter[] { new SqlParameter("@vRefOBJpol", this._item["vVPrRefOBJpol"]), new SqlParameter("@vID", this._item["vID"]) });
            // The query aggregates without GROUP BY, so it always returns one row. Both ISNULL
            // calls keep the result a number: with no other items the sum counts as 0, and a
            // missing order line counts as 0. Example: an order line of 100 pieces with other
            // items holding 30 and 30 leaves 40 free.
            this._mnozstvi = Convert.ToInt32(query.Rows[0]["Mnozstvi"]);
            this.ksZbyvLabel.Text = this._mnozstvi.ToString();

            // Focus starts on the first box number, where the Enter chain in ItemEdit_KeyDown
            // begins.
            this.boxOdTextBox.Focus();
        }

        private void backBtn_Click(object sender, System.EventArgs e)
        {
            // Closes without writing; edits live only in the controls until saveItem runs.
            this.Close();
        }

        private void saveBtn_Click(object sender, System.EventArgs e)
        {
            this.saveItem();
        }

        /// <summary>
        /// The same totals as ItemNew: cartons counted inclusively, times pieces per carton.
        /// </summary>
        private void recalc()
        {
            // An empty box, or a start after the end, shows 0 cartons and 0 pieces instead of a
            // negative count. The checks short-circuit, so the numbers are converted only when all
            // three boxes hold text.
            if (String.IsNullOrEmpty(this.boxOdTextBox.Text) || String.IsNullOrEmpty(this.boxDoTextBox.Text) ||
                String.IsNullOrEmpty(this.ksKartTextBox.Text) || Convert.ToInt32(this.boxOdTextBox.Text) > Convert.ToInt32(this.boxDoTextBox.Text))
            {
                this.kartonuCelkemLabel.Text = "0";
                this.ksCelkemLabel.Text = "0";
            }
            else
            {
                // Both end boxes count. Boxes 3 to 7 give 7 - 3 + 1 = 5 cartons, and at 12 pieces
                // per carton the piece label shows 60.
                int kartonu = Convert.ToInt32(this.boxDoTextBox.Text) - Convert.ToInt32(this.boxOdTextBox.Text) + 1;
                this.kartonuCelkemLabel.Text = kartonu.ToString();
                this.ksCelkemLabel.Text = (kartonu * Convert.ToInt32(this.ksKartTextBox.Text)).ToString();
            }
        }

        private void saveItem()
        {
            // The checks run in this order and stop at the first failure, which shows an error and
            // moves focus to the field to fix. Only when every check passes is anything written.
            if (this.typComboBox.SelectedValue == null)
            {
                MessageBox.Show("Musíte vybrat typ položky!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.typComboBox.Focus();
            }
            else if (String.IsNullOrEmpty(this.boxOdTextBox.Text) || String.IsNullOrEmpty(this.boxDoTextBox.Text) ||
                     Convert.ToInt32(this.boxOdTextBox.Text) < 0 || Convert.ToInt32(this.boxDoTextBox.Text) < 0)
            {
                MessageBox.Show("Číslo boxu musí být kladné číslo!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.boxOdTextBox.Focus();
                this.boxOdTextBox.SelectAll();
            }
            else if (Convert.ToInt32(this.boxDoTextBox.Text) < Convert.ToInt32(this.boxOdTextBox.Text))
            {
                // Equal numbers pass and give one carton; only a start after the end is refused,
                // matching the zero case in recalc.
                MessageBox.Show("Číslo prvního boxu nesmí být větší než číslo druhého boxu!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.boxDoTextBox.Focus();
                this.boxDoTextBox.SelectAll();
            }
            else if (String.IsNullOrEmpty(this.ksKartTextBox.Text) || Convert.ToInt32(this.ksKartTextBox.Text) <= 0)
            {
                // A pieces-per-carton of 0 would make the total 0, so it is refused even when the
                // box range is valid.
                MessageBox.Show("Počet kusů na karton musí být větší než 0!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.ksKartTextBox.Focus();
                this.ksKartTextBox.SelectAll();
            }
            else if (Convert.ToInt32(this.ksCelkemLabel.Text) > this._mnozstvi)
            {
                // Compares the total shown by recalc, not a fresh product, with the free amount
                // read on load. Example: with 40 free, a total of 60 fails, and the message states
                // 40 in the item's unit.
                MessageBox.Show("Celkový množství překračuje zbývající množství této položky objednávky! Položka balícího listu může obsahovat maximálně " + this._mnozstvi.ToString() + " " + this.ksLabel.Text + "!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.boxOdTextBox.Focus();
                this.boxOdTextBox.SelectAll();
            }
            else
            {
                try
                {
                    // The carton count and the total are written from the labels, so the stored
                    // values match what the user last saw.
                    SqlHelper.Query("UPDATE VTbBalListypol SET VPrBoxOd = @BoxOd, VPrBoxDo = @BoxDo, VPrKusKarton = @KusKarton, " +
                                    "VPrMnozKartonu = @MnozKartonu, VPrMnozCelkem = @MnozCelkem, RefVPrTypPol = @TypPol WHERE ID = @ID",
                                    new SqlParameter[] { new SqlParameter("@BoxOd", Convert.ToInt32(this.boxOdTextBox.Text)),
                                                         new SqlParameter("@BoxDo", Convert.ToInt32(this.boxDoTextBox.Text)),
                                                         new SqlParameter("@KusKarton", Convert.ToInt32(this.ksKartTextBox.Text)),
                                                         new SqlParameter("@MnozKartonu", Convert.ToInt32(this.kartonuCelkemLabel.Text)),
                                                         new SqlParameter("@MnozCelkem", Convert.ToInt32(this.ksCelkemLabel.Text)),
                                                         new SqlParameter("@TypPol", Convert.ToInt32(this.typComboBox.SelectedValue)),
                                                         new SqlParameter("@ID", this._item["vID"]) });
                    // Runs after the item row is written; vRefAg of that row keys the parent
                    // packing list.
                    SqlHelper.Query("UPDATE VTbBalListy SET RefVPrEditoval = @Editoval, VPrDatumZmeny = GETDATE() WHERE ID = @ID",
                                    new SqlParameter[] { new SqlParameter("@Editoval", Convert.ToInt32(this._user.Id)), new SqlParameter("@ID", this._item["vRefAg"]) });
                    // The form closes only after both updates return without an exception.
                    this.Close();
                }
                catch (Exception ex)
                {
                    // A database error keeps the form open with the entered values, so the user
                    // can retry or cancel.
                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ItemEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // KeyPreview is set, so this handler sees Escape and Enter before the focused control
            // does.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                // Enter steps from type to first box, to last box, to pieces per carton, selecting
                // each text box's content so typing replaces it. Enter in the last box saves, the
                // same as the save button.
                if (this.typComboBox.Focused)
                {
                    this.boxOdTextBox.Focus();
                    this.boxOdTextBox.SelectAll();
                }
                else if (this.boxOdTextBox.Focused)
                {
                    this.boxDoTextBox.Focus();
                    this.boxDoTextBox.SelectAll();
                }
                else if (this.boxDoTextBox.Focused)
                {
                    this.ksKartTextBox.Focus();
                    this.ksKartTextBox.SelectAll();
                }
                else if (this.ksKartTextBox.Focused)
                {
                    this.saveItem();
                }
            }
        }

        private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only digits and control keys are accepted.
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                // Marking the character handled drops it, so letters never reach the box while
                // Backspace and other control keys still work.
                e.Handled = true;
            }
        }

        private void textBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Runs after the text box has applied the key, so the totals follow the new text; all
            // three number boxes share this handler.
            this.recalc();
        }
    }
}
