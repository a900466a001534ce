/*
 * Drives one form that either creates a new packing list (no row given) or edits an existing one,
 * and links the list to an open order. Load fills the fields from the row or reserves the next
 * list number from a numbering series. On save, the order number is checked against the open-order
 * view. The code then runs an UPDATE, or an INSERT that copies the order's customer and price data
 * into the list. For a new list it then advances the series counter and opens ItemNew on the
 * freshly read row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using BarcodeScanner;
using System.Globalization;

namespace BaliciListy
{
    public partial class BalListEdit : Form
    {
        /// <summary>
        /// The row decides the mode: null means create a new list, anything else means edit that
        /// list.
        /// </summary>
        UserObject _user;
        DataRow _listRow;
        /// <summary>
        /// Set by getCislo and read by updateCislo, so getCislo must run before updateCislo for the
        /// counter to advance from the number actually used.
        /// </summary>
        private int _listCisloValue;
        private int _listCisloLength;

        /// <summary>
        /// Taken in Load and used only by the F8 handler to start a scan.
        /// </summary>
        private Scanner _scanner;

        public BalListEdit(UserObject user, DataRow row)
        {
            InitializeComponent();
            _user = user;
            _listRow = row;

        }

        private void BalListEdit_Load(object sender, EventArgs e)
        {
            nazevTextBox.Focus();
            _scanner = Scanner.getScanner();

            // Edit mode shows the stored values and labels the button for saving instead of moving
            // on.
            if (_listRow != null)
            {
                cisloLabel.Text = _listRow["vCislo"].ToString();
                dateTimePicker.Value = Convert.ToDateTime(_listRow["vVPrDatum"]);
                nazevTextBox.Text = _listRow["vVPrListNazev"].ToString();
                objTextBox.Text = _listRow["vVPrCisloOBJ"].ToString();

                SqlParameter[] par = new SqlParameter[1];
                par[0] = new SqlParameter();

                par[0].ParameterName = "@vRefAg";
                par[0].Value = _listRow["vID"];

                // Once the list already has item rows (matched by vRefAg to the list's vID), the
                // order number and its browse button are locked so the items stay tied to the
                // order they were taken from.
                if (Convert.ToInt32(SqlHelper.Query("SELECT COUNT(vID) FROM VTbBalListypolView WHERE vRefAg = @vRefAg", par).Rows[0][0]) > 0)
                {
                    objTextBox.Enabled = false;
                    objBrowseBtn.Enabled = false;
                }
                saveBtn.Text = "Uložit";


            }
            else
            {
                saveBtn.Text = "Další";
                // New mode shows the next series number now, but save reads it again before
                // inserting.
                cisloLabel.Text = getCislo();
            }
        }

        private void backBtn_Click(object sender, EventArgs e)
        {

            end();
        }

        private static string sqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil; null passes through unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        private void save()
        {
            DateTime datum = dateTimePicker.Value;

            // An order number is required in both modes; nothing reaches the database without it.
            if (String.IsNullOrEmpty(objTextBox.Text))
            {
                MessageBox.Show("Musíte zadat číslo objednávky!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            SqlParameter[] par = new SqlParameter[1];
            par[0] = new SqlParameter();

            par[0].ParameterName = "@Cislo";
            par[0].Value = objTextBox.Text;

            

            DataTable objTable;
            try
            {
                // Accepts only orders that match these filters: vRelTpObj = 1, vVyrizeno = 0 and
                // vVPrVykryto = 0. barcodeReaded uses the same filter.
                objTable = SqlHelper.Query("SELECT vID FROM OBJView WHERE vCislo = @Cislo AND vRelTpObj = 1 AND vVyrizeno = 0 AND vVPrVykryto = 0", par);
                if (objTable == null || objTable.Rows.Count < 1)
                {
                    MessageBox.Show("Objednávka č. " + objTextBox.Text + " nemůže být načtena!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }
            if (_listRow != null)
            {
                try
                {
                    // Changing the order of an existing list deletes all of its item rows first,
                    // because those items belonged to the previous order.
                    if (_listRow["vVPrCisloOBJ"].ToString() != objTextBox.Text)
                    {
                        SqlHelper.updateQuery("DELETE FROM VTbBalListypol WHERE RefAg = " + _listRow["vID"].ToString());
                    }
                    // The date is written as the date part in sortable form (yyyy-MM-ddT00:00:00),
                    // so the culture of the device does not matter. Price and currency follow
                    // OBJ.RefCM. A null or 0 value takes KcCelkem with 'CZK'; any other value
                    // takes CmCelkem with the currency code joined from sCMeny.
                    SqlHelper.updateQuery("UPDATE VTbBalListy SET VTbBalListy.Cislo = '" + sqlText(cisloLabel.Text) +
                        "', VTbBalListy.VPrListNazev = " + (string.IsNullOrEmpty(nazevTextBox.Text) ? "NULL" : "'" + sqlText(nazevTextBox.Text) + "'") +
                                        ", VTbBalListy.VPrDatum = '" + datum.Date.ToString("s", CultureInfo.InvariantCulture) + "', VTbBalListy.VPrCisloOBJ = '" + sqlText(objTextBox.Text) + "'" +
                                        ", VTbBalListy.VPrCena = (CASE WHEN OBJ.RefCM is Null OR OBJ.RefCM = 0 THEN OBJ.KcCelkem ELSE OBJ.CmCelkem END), \r\n" +
                                        @"                                        VPrMena = (CASE WHEN OBJ.RefCM is Null OR OBJ.RefCM = 0 THEN 'CZK' ELSE sCMeny.IDS END), 
                                        VPrFirma = OBJ.Firma, VPrEmail = OBJ.Email, VPrFax = OBJ.Fax, 
                                        VPrJmeno = OBJ.Jmeno, VPrOBJDatum = OBJ.Datum, VPrObec = OBJ.Obec, 
                                        VPrPSC = OBJ.PSC, VPrTel = OBJ.Tel, VPrUlice = OBJ.Ulice, 
                                        VPrUtvar = OBJ.Utvar, VPrRefOBJ = OBJ.ID,
                                        RefVPrEditoval = " + _user.Id + ", VPrDatumZmeny = GETDATE()" +
                                        "FROM OBJ LEFT JOIN sCMeny ON sCMeny.ID = OBJ.RefCM WHERE OBJ.Cislo = '" + sqlText(objTextBox.Text) + "' AND VTbBalListy.ID = " + Convert.ToInt32(_listRow["vID"]));

                    MessageBox.Show("Změny byly uloženy.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    Close();
                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                try
                {
                    // The number is read again here, so a list saved meanwhile from another form
                    // does not leave this one with the same number.
                    cisloLabel.Text = getCislo();
                    // INSERT ... SELECT creates the list only when an OBJ row has this number. It
                    // copies the same order fields and uses the same currency rule as the edit
                    // branch.
                    SqlHelper.updateQuery(@"INSERT INTO VTbBalListy (Cislo, VPrListNazev, VPrDatum, 
                                        VPrCisloOBJ, VPrCena, VPrMena, VPrFirma, VPrEmail, 
                                        VPrFax, VPrJmeno, VPrOBJDatum, VPrObec, VPrPSC, VPrTel, 
                                        VPrUlice, VPrUtvar, VPrRefOBJ, RefVPrVytvoril, VPrDatumZmeny)
                                        SELECT '" + sqlText(cisloLabel.Text) + "', " + (string.IsNullOrEmpty(nazevTextBox.Text) ? "NULL" : "'" + sqlText(nazevTextBox.Text) + "'") + ", '" + datum.Date.ToString("s", CultureInfo.InvariantCulture) + @"', '" + sqlText(objTextBox.Text) + @"', (CASE WHEN OBJ.RefCM is Null OR OBJ.RefCM = 0 THEN KcCelkem ELSE CmCelkem END), 
                                        (CASE WHEN OBJ.RefCM is Null OR OBJ.RefCM = 0 THEN 'CZK' ELSE sCMeny.IDS END), OBJ.Firma, OBJ.Email,
                                        OBJ.Fax, OBJ.Jmeno, OBJ.Datum, OBJ.Obec, OBJ.PSC, OBJ.Tel, OBJ.Ulice, OBJ.Utvar, OBJ.ID, " + _user.Id + @", GETDATE() FROM OBJ LEFT JOIN sCMeny ON sCMeny.ID = OBJ.RefCM WHERE OBJ.Cislo = '" + sqlText(objTextBox.Text) + "'"); 

                    par = new SqlParameter[1];
                    par[0] = new SqlParameter();

                    par[0].ParameterName = "@vCislo";
                    par[0].Value = cisloLabel.Text;
                    // The new list is read back by its number to get the view row, including its
                    // ID, which ItemNew needs.
                    DataTable dataTable = SqlHelper.Query("SELECT * FROM VTbBalListyView WHERE vCislo = @vCislo", par);

                    // The series counter moves on only after the insert has gone through, so a
                    // failed insert leaves the number free for the next attempt.
                    updateCislo();

                    var itemNew = new ItemNew(_user, dataTable.Rows[0]);
                    itemNew.ShowDialog();
                    itemNew.Dispose();

                    Close();
                    
                }
                catch (Exception ex)
                {

                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }

        }

        private void saveBtn_Click(object sender, EventArgs e)
        {
            save();
        }

        private void objBrowseBtn_Click(object sender, EventArgs e)
        {
            // For a new list, -1 is passed instead of a list ID, and the current text is passed as
            // the starting value.
            var objSelect = new ObjSelect(_user, _listRow != null ? int.Parse(_listRow["vID"].ToString()) : -1, objTextBox.Text);

            objSelect.ShowDialog();
            // The text box always takes whatever cisloObj holds after the dialog closes.
            objTextBox.Text = objSelect.cisloObj;
            objSelect.Dispose();
            saveBtn.Focus();
        }

        /// <summary>
        /// KeyPreview is on, so these keys reach the form before the focused control does.
        /// </summary>
        private void BalListEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                end();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                // Enter in the multiline name box moves to the order box instead of saving; from
                // any other control, Enter saves.
                if (nazevTextBox.Focused)
                {
                    objTextBox.Focus();
                }
                else
                {
                    save();
                }
            }

            string code;
            // Scanning is offered only while the order box is enabled, so a list that already has
            // items cannot get a new order by barcode either.
            if (e.KeyCode == Keys.F8 && objTextBox.Enabled && _scanner.StartScan(out code))
                barcodeReaded(code);
        }

        /// <summary>
        /// Both modes ask for confirmation before closing, each with its own warning text;
        /// answering No keeps the form open.
        /// </summary>
        private void end()
        {
            if (_listRow != null)
            {

                if (MessageBox.Show("Provedené změny budou ztraceny! Chcete pokračovat?", "Upozornění", MessageBoxButtons.YesNo,
                       MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    Close();
                }
            }
            else
            {
                if (MessageBox.Show("Balící list nebude vytvořen! Chcete pokračovat?", "Upozornění", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Builds the list number from the 'BalListy' series as prefix plus digit string. For
        /// example, vIDS "BL" and vCislo "00042" give "BL00042", store value 42 and length 5. With
        /// no matching row, it returns an empty string and leaves both fields unchanged.
        /// </summary>
        private string getCislo()
        {
            string cislo = string.Empty;

            DataTable dataTable = SqlHelper.Query("SELECT sCRadyView.vIDS, sCRadyView.vCislo FROM sCRadyView JOIN sVPView on sCRadyView.vRelCrAg = sVPView.vUsrAgID WHERE sVPView.vIDS = 'BalListy'", new SqlParameter[0]);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                _listCisloValue = Convert.ToInt32(dataTable.Rows[0]["vCislo"]);

                _listCisloLength = dataTable.Rows[0]["vCislo"].ToString().Length;

                cislo = dataTable.Rows[0]["vIDS"].ToString() + dataTable.Rows[0]["vCislo"].ToString();

            }

            return cislo;
        }

        private void updateCislo()
        {
            // Writes back the next value zero-padded to the stored length: 42 with length 5
            // becomes "00043". The D format only sets a minimum width, so 99999 becomes "100000".
            SqlHelper.updateQuery("UPDATE sCRady set Cislo = '" + (_listCisloValue + 1).ToString("D" + _listCisloLength) + "' FROM sVP WHERE sCRady.RelCrAg = sVP.UsrAgID AND sVP.IDS = 'BalListy'");
        }

        /// <summary>
        /// A scanned code fills the order box only if it passes the same open-order check as save.
        /// An empty code does nothing.
        /// </summary>
        private void barcodeReaded(string code)
        {
            if (!String.IsNullOrEmpty(code))
            {
                try
                {
                    SqlParameter[] par = new SqlParameter[1];
                    par[0] = new SqlParameter();

                    par[0].ParameterName = "@Cislo";
                    par[0].Value = code;

                    DataTable objTable = SqlHelper.Query("SELECT vID FROM OBJView WHERE vCislo = @Cislo AND vRelTpObj = 1 AND vVyrizeno = 0 AND vVPrVykryto = 0", par);

                    if (objTable == null || objTable.Rows.Count < 1)
                    {
                        MessageBox.Show("Objednávka č. " + code + " nemůže být načtena!", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        return;
                    }

                    objTextBox.Text = code;

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }

        }

    }
}
