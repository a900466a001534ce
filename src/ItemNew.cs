/*
 * Adds one item to the list row passed in, after the user scans or types an EAN. The EAN is looked
 * up among the lines of the order that this list row refers to, and only lines that still have
 * unpacked quantity match. For the matched line the form shows its details and takes a box range
 * and a number of pieces per carton. It checks them against the remaining quantity, inserts the
 * item record and stamps the parent row with the editing user and the time. The state that links
 * these steps is `_skz`, `_mnozstvi` and `_refOBJpol`: `barcodeReaded` and `loadMnozstvi` fill
 * them, `insertItem` reads them and `resetForm` clears them. Load must run first, because it
 * obtains the scanner and binds the type list.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.ComponentModel;
using BarcodeScanner;

namespace BaliciListy
{
    /// <summary>
    /// Borderless form with `KeyPreview` on, so `ItemNew_KeyDown` sees keys before the focused
    /// control and drives the Enter-key field sequence.
    /// </summary>
    public class ItemNew : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button backBtn;
        private System.Windows.Forms.Button insertBtn;
        private System.Windows.Forms.TextBox eanTextBox;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button eanOKBtn;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox typComboBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label ksKarLabel;
        private System.Windows.Forms.Label ksLabel;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label ksCelkemLabel;
        private System.Windows.Forms.Label kartonuCelkemLabel;
        private System.Windows.Forms.Button polozkyBtn;
        private System.Windows.Forms.Label ksZbyvLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ksKartTextBox;
        private System.Windows.Forms.TextBox boxDoTextBox;
        private System.Windows.Forms.TextBox boxOdTextBox;

        /// <summary>
        /// End box of the last successful insert, or -1 before any insert; `resetForm` starts the
        /// next box range one after it.
        /// </summary>
        private int _lastBox;
        private UserObject _user;
        /// <summary>
        /// Parent row; its vID is the target of the insert and update, vVPrRefOBJ scopes the EAN
        /// lookup, and vCislo goes into the title.
        /// </summary>
        private DataRow _balList;
        private DataTable _typy;
        /// <summary>
        /// Item id of the loaded order line, or -1 when nothing is loaded; `insertItem` refuses to
        /// insert while it is negative.
        /// </summary>
        private int _skz;
        /// <summary>
        /// Remaining unpacked quantity of the loaded order line, as computed by `loadMnozstvi`; -1
        /// when nothing is loaded.
        /// </summary>
        private int _mnozstvi;
        private BarcodeScanner.Scanner _scanner;
        /// <summary>
        /// Id of the loaded order line; the insert copies that line's fields, and
        /// `polozkyBtn_Click` recomputes its remaining quantity.
        /// </summary>
        private int _refOBJpol;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Puts -1 into all three counters to mean "nothing loaded, nothing inserted yet" until a
        /// scan or insert sets real values.
        /// </summary>
        public ItemNew(UserObject user, DataRow row)
        {
            _user = user;
            _balList = row;
            _skz = -1;
            _mnozstvi = -1;
            _lastBox = -1;
            InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ksKartTextBox = new System.Windows.Forms.TextBox();
            this.boxDoTextBox = new System.Windows.Forms.TextBox();
            this.boxOdTextBox = new System.Windows.Forms.TextBox();
            this.ksZbyvLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ksCelkemLabel = new System.Windows.Forms.Label();
            this.kartonuCelkemLabel = new System.Windows.Forms.Label();
            this.ksLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ksKarLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.typComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.infoLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.eanOKBtn = new System.Windows.Forms.Button();
            this.eanTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.backBtn = new System.Windows.Forms.Button();
            this.insertBtn = new System.Windows.Forms.Button();
            this.polozkyBtn = new System.Windows.Forms.Button();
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
            this.titleLabel.Text = "Položka listu";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ksKartTextBox);
            this.panel1.Controls.Add(this.boxDoTextBox);
            this.panel1.Controls.Add(this.boxOdTextBox);
            this.panel1.Controls.Add(this.ksZbyvLabel);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.ksCelkemLabel);
            this.panel1.Controls.Add(this.kartonuCelkemLabel);
            this.panel1.Controls.Add(this.ksLabel);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.ksKarLabel);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.typComboBox);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.infoLabel);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.eanOKBtn);
            this.panel1.Controls.Add(this.eanTextBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(3, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 227);
            // 
            // ksKartTextBox
            // 
            this.ksKartTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.ksKartTextBox.Location = new System.Drawing.Point(73, 170);
            this.ksKartTextBox.Name = "ksKartTextBox";
            this.ksKartTextBox.Size = new System.Drawing.Size(53, 24);
            this.ksKartTextBox.TabIndex = 19;
            this.ksKartTextBox.Text = "0";
            this.ksKartTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.ksKartTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // boxDoTextBox
            // 
            this.boxDoTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.boxDoTextBox.Location = new System.Drawing.Point(172, 140);
            this.boxDoTextBox.Name = "boxDoTextBox";
            this.boxDoTextBox.Size = new System.Drawing.Size(53, 24);
            this.boxDoTextBox.TabIndex = 18;
            this.boxDoTextBox.Text = "0";
            this.boxDoTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.boxDoTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // boxOdTextBox
            // 
            this.boxOdTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.boxOdTextBox.Location = new System.Drawing.Point(73, 140);
            this.boxOdTextBox.Name = "boxOdTextBox";
            this.boxOdTextBox.Size = new System.Drawing.Size(53, 24);
            this.boxOdTextBox.TabIndex = 17;
            this.boxOdTextBox.Text = "0";
            this.boxOdTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyUp);
            this.boxOdTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // ksZbyvLabel
            // 
            this.ksZbyvLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.ksZbyvLabel.Location = new System.Drawing.Point(162, 200);
            this.ksZbyvLabel.Name = "ksZbyvLabel";
            this.ksZbyvLabel.Size = new System.Drawing.Size(63, 20);
            this.ksZbyvLabel.Text = "0";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(149, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 20);
            this.label3.Text = "/";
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
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label8.Location = new System.Drawing.Point(133, 173);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(41, 20);
            this.label8.Text = "Kar";
            // 
            // ksKarLabel
            // 
            this.ksKarLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.ksKarLabel.Location = new System.Drawing.Point(3, 173);
            this.ksKarLabel.Name = "ksKarLabel";
            this.ksKarLabel.Size = new System.Drawing.Size(68, 20);
            this.ksKarLabel.Text = "Ks/Kar";
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(137, 141);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 20);
            this.label6.Text = "do";
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(3, 144);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 20);
            this.label5.Text = "Box od";
            // 
            // typComboBox
            // 
            this.typComboBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.typComboBox.Location = new System.Drawing.Point(73, 109);
            this.typComboBox.Name = "typComboBox";
            this.typComboBox.Size = new System.Drawing.Size(152, 24);
            this.typComboBox.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(3, 108);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 20);
            this.label4.Text = "Typ";
            // 
            // infoLabel
            // 
            this.infoLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.infoLabel.Location = new System.Drawing.Point(57, 32);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(166, 74);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(3, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 20);
            this.label2.Text = "Info";
            // 
            // eanOKBtn
            // 
            this.eanOKBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.eanOKBtn.Location = new System.Drawing.Point(188, 6);
            this.eanOKBtn.Name = "eanOKBtn";
            this.eanOKBtn.Size = new System.Drawing.Size(37, 24);
            this.eanOKBtn.TabIndex = 2;
            this.eanOKBtn.Text = "OK";
            this.eanOKBtn.Click += new System.EventHandler(this.eanOKBtn_Click);
            // 
            // eanTextBox
            // 
            this.eanTextBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
            this.eanTextBox.Location = new System.Drawing.Point(57, 6);
            this.eanTextBox.Name = "eanTextBox";
            this.eanTextBox.Size = new System.Drawing.Size(131, 24);
            this.eanTextBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 20);
            this.label1.Text = "EAN";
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
            // insertBtn
            // 
            this.insertBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.insertBtn.Location = new System.Drawing.Point(158, 259);
            this.insertBtn.Name = "insertBtn";
            this.insertBtn.Size = new System.Drawing.Size(77, 32);
            this.insertBtn.TabIndex = 8;
            this.insertBtn.Text = "Vložit";
            this.insertBtn.Click += new System.EventHandler(this.insertBtn_Click);
            // 
            // polozkyBtn
            // 
            this.polozkyBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.polozkyBtn.Location = new System.Drawing.Point(86, 259);
            this.polozkyBtn.Name = "polozkyBtn";
            this.polozkyBtn.Size = new System.Drawing.Size(66, 32);
            this.polozkyBtn.TabIndex = 7;
            this.polozkyBtn.Text = "Položky";
            this.polozkyBtn.Click += new System.EventHandler(this.polozkyBtn_Click);
            // 
            // ItemNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.polozkyBtn);
            this.Controls.Add(this.insertBtn);
            this.Controls.Add(this.backBtn);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ItemNew";
            this.Text = "ItemEdit";
            this.Load += new System.EventHandler(this.ItemNew_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ItemNew_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private void backBtn_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs once when the form loads, before any scan or Enter handling can use `_scanner` or
        /// the type list.
        /// </summary>
        private void ItemNew_Load(object sender, System.EventArgs e)
        {
            this._scanner = Scanner.getScanner();
            this.titleLabel.Text = "Položka listu " + this._balList["vCislo"].ToString();

            // Item types come from the values whose parent has IDS 'TypBalPol'; the combo shows
            // vSText and yields vConstID, which `insertItem` stores as the type reference.
            this._typy = SqlHelper.Query("SELECT sVPULpolView.* FROM sVPULpolView INNER JOIN sVPULView ON sVPULpolView.vRefAg = sVPULView.vID WHERE sVPULView.vIDS = 'TypBalPol'", new SqlParameter[0]);
            this.typComboBox.DataSource = this._typy;
            this.typComboBox.DisplayMember = "vSText";
            this.typComboBox.ValueMember = "vConstID";

            this.eanTextBox.Focus();
        }

        /// <summary>
        /// Same action as pressing Enter while the EAN box has focus.
        /// </summary>
        private void eanOKBtn_Click(object sender, System.EventArgs e)
        {
            this.barcodeReaded(this.eanTextBox.Text);
        }

        private void boxOdTextBox_ValueChanged(object sender, System.EventArgs e)
        {
            this.recalc();
        }

        private void boxDoTextBox_ValueChanged(object sender, System.EventArgs e)
        {
            this.recalc();
        }

        private void ksKartTextBox_ValueChanged(object sender, System.EventArgs e)
        {
            this.recalc();
        }

        /// <summary>
        /// Totals are recomputed only here, on key-up and after a scan fills the fields in code.
        /// </summary>
        private void recalc()
        {
            // Any empty field, or a start box above the end box, gives zero cartons instead of a
            // negative count. Example: from 3 to 5 gives 5 - 3 + 1 = 3 cartons, and 3 × 12 pieces
            // per carton gives 36 pieces.
            if (String.IsNullOrEmpty(this.boxOdTextBox.Text) || String.IsNullOrEmpty(this.boxDoTextBox.Text) ||
                String.IsNullOrEmpty(this.ksKartTextBox.Text) || Convert.ToInt32(this.boxOdTextBox.Text) > Convert.ToInt32(this.boxDoTextBox.Text))
            {
                this.kartonuCelkemLabel.Text = "0";
            }
            else
            {
                this.kartonuCelkemLabel.Text = (Convert.ToInt32(this.boxDoTextBox.Text) - Convert.ToInt32(this.boxOdTextBox.Text) + 1).ToString();
            }

            // The piece total depends on the carton label just set, so a zero carton count always
            // forces a zero piece total.
            if (this.kartonuCelkemLabel.Text == "0")
            {
                this.ksCelkemLabel.Text = "0";
            }
            else
            {
                this.ksCelkemLabel.Text = ((Convert.ToInt32(this.boxDoTextBox.Text) - Convert.ToInt32(this.boxOdTextBox.Text) + 1) * Convert.ToInt32(this.ksKartTextBox.Text)).ToString();
            }
        }

        private void insertBtn_Click(object sender, System.EventArgs e)
        {
            this.insertItem();
        }

        private void insertItem()
        {
            // The checks run in order, and the first one that fails shows its message and moves
            // focus to the field at fault. Nothing is written unless every check passes.
            if (this._skz < 0)
            {
                MessageBox.Show("Není načtena žádná položka!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.eanTextBox.Focus();
            }
            else if (this.typComboBox.SelectedValue == null)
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
                MessageBox.Show("Číslo prvního boxu nesmí být větší než číslo druhého boxu!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.boxDoTextBox.Focus();
                this.boxDoTextBox.SelectAll();
            }
            else if (String.IsNullOrEmpty(this.ksKartTextBox.Text) || Convert.ToInt32(this.ksKartTextBox.Text) <= 0)
            {
                MessageBox.Show("Počet kusů na karton musí být větší než 0!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.ksKartTextBox.Focus();
                this.ksKartTextBox.SelectAll();
            }
            else if (Convert.ToInt32(this.ksCelkemLabel.Text) > this._mnozstvi)
            {
                MessageBox.Show("Celkový množství překračuje zbývající množství této položky objednávky! Položka balícího listu může obsahovat maximálně " + this._mnozstvi.ToString() + " " + this.ksLabel.Text + "!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.boxOdTextBox.Focus();
                this.boxOdTextBox.SelectAll();
            }
            else
            {
                try
                {
                    // Copies EAN and IDS from the item, and text, note, unit and unit coefficient
                    // from the order line chosen by `_refOBJpol`. The numbers typed into the form
                    // and the computed totals are passed through `Convert.ToInt32` before they are
                    // joined into the statement.
                    SqlHelper.updateQuery("INSERT INTO VTbBalListypol " +
                                                    "(RefAg, VPrEAN, VPrIDS, VPrNazev, " +
                                                    "VPrRefSKz, VPrBoxOd, VPrBoxDo, " +
                                                    "VPrKusKarton, VPrMnozKartonu, VPrMnozCelkem, " +
                                                    "RefVPrTypPol, VPrPozn, VPrRefOBJpol, VPrMJ, VPrMJkoef) " +
                                                    "SELECT " + Convert.ToInt32(this._balList["vID"]).ToString() +
                                                    ", SKz.EAN, SKz.IDS, OBJpol.SText, " +
                                                    "SKz.ID, " + Convert.ToInt32(this.boxOdTextBox.Text).ToString() + ", " + Convert.ToInt32(this.boxDoTextBox.Text).ToString() +
                                                    ", " + Convert.ToInt32(this.ksKartTextBox.Text).ToString() + ", " + Convert.ToInt32(this.kartonuCelkemLabel.Text).ToString() + ", " + Convert.ToInt32(this.ksCelkemLabel.Text).ToString() +
                                                    ", " + Convert.ToInt32(this.typComboBox.SelectedValue) + ", OBJpol.Pozn, " + this._refOBJpol +
                                                    ", OBJpol.MJ, OBJpol.MJKoef FROM OBJpol INNER JOIN SKz ON OBJpol.RefSkz = SKz.ID WHERE OBJpol.ID = " +
                                                    this._refOBJpol);

                    // Records the current user as the editor of the parent row and stamps it with
                    // the database server's current time.
                    SqlHelper.updateQuery("UPDATE VTbBalListy set RefVPrEditoval = " + Convert.ToInt32(this._user.Id) + ", VPrDatumZmeny = GETDATE() WHERE ID = " + Convert.ToInt32(this._balList["vID"]).ToString());

                    // Must be set before `resetForm`, which pre-fills both box fields with the
                    // next number. After a range of 3 to 5, the next range starts at 6 to 6.
                    this._lastBox = Convert.ToInt32(this.boxDoTextBox.Text);
                    this.resetForm();
                    MessageBox.Show("Položka byla úspěšně vytvořena.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.eanTextBox.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Escape closes the form. Enter moves from EAN (lookup) to type, then from-box, to-box and
        /// pieces per carton, and on the last field it inserts. F8 runs a hardware scan.
        /// </summary>
        private void ItemNew_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                if (this.eanTextBox.Focused)
                {
                    this.barcodeReaded(this.eanTextBox.Text);
                }
                else if (this.typComboBox.Focused)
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
                    this.insertItem();
                }
            }
            else if (e.KeyCode == Keys.F8)
            {
                try
                {
                    string code;
                    // Only a scan that reports success passes its code on; scanner exceptions are
                    // shown to the user and the form stays as it was.
                    if (this._scanner.StartScan(out code))
                    {
                        this.barcodeReaded(code);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void barcodeReaded(string code)
        {
            // An empty code does nothing at all, and in particular does not clear a line that is
            // already loaded.
            if (!String.IsNullOrEmpty(code))
            {
                try
                {
                    SqlParameter[] parameters = new SqlParameter[2];
                    parameters[0] = new SqlParameter();
                    parameters[0].ParameterName = "@vRefAg";
                    parameters[0].Value = this._balList["vVPrRefOBJ"];
                    parameters[1] = new SqlParameter();
                    parameters[1].ParameterName = "@vEAN";
                    parameters[1].Value = code;

                    // Matches order lines of the referenced order whose item has this EAN and
                    // vRelSkTyp 1 or 5. A line matches only while its ordered quantity exceeds the
                    // sum of piece totals already stored for it.
                    DataTable items = SqlHelper.Query("SELECT OBJpolView.*, SKzView.* FROM OBJpolView " +
                                                                "JOIN SKzView ON SKzView.vID = OBJpolView.vRefSKz " +
                                                                "WHERE OBJpolView.vRefAg = @vRefAg AND SKzView.vEAN = @vEAN AND (SkzView.vRelSkTyp = 1 OR SKzView.vRelSkTyp = 5) " +
                                                                "AND OBJpolView.vMnozstvi > (SELECT ISNULL(SUM(VTbBalListypolView.vVPrMnozCelkem), 0) FROM VTbBalListypolView WHERE VTbBalListypolView.vVPrRefOBJpol = OBJpolView.vID)", parameters);

                    // No match, including a line that is already fully packed, clears the form
                    // back to an empty state.
                    if (items == null || items.Rows.Count < 1)
                    {
                        this.resetForm();
                    }
                    else
                    {
                        // Only the first matching row is used. The remaining quantity is computed
                        // before the label that shows it is set below.
                        this.loadMnozstvi(Convert.ToInt32(items.Rows[0]["vID"]));

                        this.eanTextBox.Text = code;
                        this.infoLabel.Text = items.Rows[0]["vKod"].ToString() + "\n" + items.Rows[0]["vSText"].ToString() + "\n" + items.Rows[0]["vPozn"].ToString();
                        // Pieces per carton are prefilled from the order line, and the totals
                        // follow.
                        this.ksKartTextBox.Text = items.Rows[0]["vVPrKusKarton"].ToString();
                        // Setting Text in code does not raise the key-up handler, so totals are
                        // recomputed here explicitly.
                        this.recalc();
                        this._skz = Convert.ToInt32(items.Rows[0]["vRefSkz"]);
                        this.ksZbyvLabel.Text = this._mnozstvi.ToString();
                        this._refOBJpol = Convert.ToInt32(items.Rows[0]["vID"]);
                        this.ksLabel.Text = items.Rows[0]["vMJ"].ToString();
                        this.ksKarLabel.Text = items.Rows[0]["vMJ"].ToString() + "/Kar";

                        this.boxOdTextBox.Focus();
                        this.boxOdTextBox.SelectAll();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Clears the loaded line and all totals, and restores the default unit captions. Both box
        /// fields start one after `_lastBox`, which gives "0" before the first insert. The type
        /// selection and `_refOBJpol` are left as they are.
        /// </summary>
        private void resetForm()
        {
            this.eanTextBox.Text = String.Empty;
            this.infoLabel.Text = String.Empty;
            this.boxDoTextBox.Text = (this._lastBox + 1).ToString();
            this.boxOdTextBox.Text = (this._lastBox + 1).ToString();
            this.ksKartTextBox.Text = "0";
            this._skz = -1;
            this._mnozstvi = -1;
            this.kartonuCelkemLabel.Text = "0";
            this.ksCelkemLabel.Text = "0";
            this.ksZbyvLabel.Text = "0";
            this.ksLabel.Text = "Ks";
            this.ksKarLabel.Text = "Ks/Kar";
        }

        /// <summary>
        /// Opens the item list dialog modally with the same user and parent row, and disposes it
        /// once it closes.
        /// </summary>
        private void polozkyBtn_Click(object sender, System.EventArgs e)
        {
            ItemSelect itemSelect = new ItemSelect(this._user, this._balList);
            itemSelect.ShowDialog();
            itemSelect.Dispose();

            // When a line is loaded, re-reads its remaining quantity so the label matches the
            // stored records after the dialog.
            if (this._skz > 0)
            {
                this.loadMnozstvi(this._refOBJpol);
                this.ksZbyvLabel.Text = this._mnozstvi.ToString();
            }

            this.eanTextBox.Focus();
        }

        /// <summary>
        /// Sets `_mnozstvi` to the ordered quantity minus the sum of piece totals already stored
        /// against the order line. For example, 100 ordered and 60 stored gives 40. A missing line
        /// or quantity counts as 0 ordered.
        /// </summary>
        private void loadMnozstvi(int id)
        {
            SqlParameter[] parameters = new SqlParameter[1];
            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@vID";
            parameters[0].Value = id;

            DataTable query = SqlHelper.Query("SELECT vMnozstvi as Mnozstvi FROM OBJpolView WHERE OBJpolView.vID = @vID", parameters);
            if (query == null || query.Rows.Count < 1 || query.Rows[0]["Mnozstvi"] == DBNull.Value)
            {
                this._mnozstvi = 0;
            }
            else
            {
                this._mnozstvi = Convert.ToInt32(query.Rows[0]["Mnozstvi"]);
            }

            parameters = new SqlParameter[1];
            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@vID";
            parameters[0].Value = id;

            DataTable rec = SqlHelper.Query("SELECT ISNULL(SUM(VTbBalListypolView.vVPrMnozCelkem), 0) as Mnozstvi FROM VTbBalListypolView WHERE VTbBalListypolView.vVPrRefOBJpol = @vID", parameters);
            // An empty or null sum leaves the ordered quantity unchanged.
            if (rec != null && rec.Rows.Count > 0 && rec.Rows[0]["Mnozstvi"] != DBNull.Value)
            {
                this._mnozstvi -= Convert.ToInt32(rec.Rows[0]["Mnozstvi"]);
            }
        }

        /// <summary>
        /// Shared by the three numeric boxes: only digits and control keys such as Backspace get
        /// through. Their text is therefore digits or empty, and the other methods check for empty
        /// before converting.
        /// </summary>
        private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (!Char.IsControl(e.KeyChar) && !Char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Recomputes the totals after every key in the numeric boxes, so the labels follow the
        /// typing.
        /// </summary>
        private void textBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            this.recalc();
        }
    }
}
