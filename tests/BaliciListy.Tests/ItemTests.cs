/*
 * Exercises the item forms of one list through their controls and checks the saved rows in the
 * database views. An order line is loaded by typing its code and pressing OK or Enter, or by a
 * scan taken with F8. The form then fills pieces per carton and the pieces still free, and works
 * out cartons as box to minus box from plus one and total pieces as cartons times pieces per
 * carton. It inserts only an item that passes each rule, each refusal having its own message. The
 * pieces free are the line's quantity less what the order's other items, on any list, already
 * hold.
 */
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace BaliciListy.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ItemNewLoadsTheOrderLineByOkEnterOrScanAndInsertsTheItem()
        {
            string order = Ui.Unique("I");
            string ean = Ui.Order(order, 100);
            DataRow list = Ui.List(order);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemNew(Ui.User, list));
                Ui.Type(form, "eanTextBox", ean);
                Ui.Click(form, "eanOKBtn");
                // The info label joins K with the code, then the line's text and its note,
                // separated by newlines. The 12 pieces per carton and all 100 pieces free come
                // from the order line.
                Assert.Equal("K" + ean + "\nŠroub M6\npozn", Ui.Text(form, "infoLabel"));
                Assert.Equal("12", Ui.Text(form, "ksKartTextBox"));
                Assert.Equal("100", Ui.Text(form, "ksZbyvLabel"));
                Assert.Equal("ks/Kar", Ui.Text(form, "ksKarLabel"));

                Ui.Type(form, "eanTextBox", "0000");
                Ui.Press(form, Keys.Enter);
                // A code with no order line clears the info label, and Enter loads like the OK
                // button.
                Assert.Equal("", Ui.Text(form, "infoLabel"));
                Ui.Type(form, "eanTextBox", ean);
                Ui.Press(form, Keys.Enter);
                // Reloading the code shows all 100 free again, so the earlier loads reserved
                // nothing.
                Assert.Equal("100", Ui.Text(form, "ksZbyvLabel"));

                Ui.Click(form, "backBtn");
                form = ui.Show(new ItemNew(Ui.User, list));
                Ui.Scans(ean);
                Ui.Press(form, Keys.F8);
                // The scan taken with F8 is put into the code field.
                Assert.Equal(ean, Ui.Text(form, "eanTextBox"));
                Ui.Type(form, "boxOdTextBox", "1");
                Ui.Type(form, "boxDoTextBox", "3");
                Ui.Type(form, "ksKartTextBox", "12");
                // Boxes 1 to 3 make 3 - 1 + 1 = 3 cartons, and 3 × 12 = 36 pieces.
                Assert.Equal("3", Ui.Text(form, "kartonuCelkemLabel"));
                Assert.Equal("36", Ui.Text(form, "ksCelkemLabel"));
                ui.Expect(ui.Reply("OK"));
                Ui.Press(form, Keys.Enter);
                Assert.Equal(new[] { "Položka byla úspěšně vytvořena." }, ui.Messages);
                // After an insert, both box fields move to the box after the last one used, here
                // 4.
                Assert.Equal("4", Ui.Text(form, "boxOdTextBox"));
                Assert.Equal("4", Ui.Text(form, "boxDoTextBox"));
            }
            DataRow item = Ui.Items(list).Rows[0];
            Assert.Equal(ean, item["vVPrEAN"]);
            Assert.Equal("Šroub M6", item["vVPrNazev"]);
            // The stored row holds boxes 1 to 3, 12 per carton, 3 cartons, 36 pieces, type 1 and
            // the unit ks of the order line.
            Assert.Equal(new object[] { 1, 3, 12, 3, 36, 1, "ks" },
                new[] { item["vVPrBoxOd"], item["vVPrBoxDo"], item["vVPrKusKarton"], item["vVPrMnozKartonu"], item["vVPrMnozCelkem"], item["vRefVPrTypPol"], item["vVPrMJ"] });
            // Inserting an item also records 7 as the list's editor.
            Assert.Equal(7, Ui.Sql("SELECT vRefVPrEditoval FROM VTbBalListyView WHERE vID = @p0", list["vID"]).Rows[0][0]);
        }

        [Fact]
        public void ItemNewRefusesAnItemThatBreaksARule()
        {
            string order = Ui.Unique("I");
            string ean = Ui.Order(order, 100);
            DataRow list = Ui.List(order);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemNew(Ui.User, list));
                // Eight OK replies, one for each refusal listed at the end, each set off by a
                // click on insert or by Enter.
                ui.Expect(ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"));
                // Insert before any line is loaded gives the first refusal.
                Ui.Click(form, "insertBtn");
                Ui.Type(form, "eanTextBox", ean);
                Ui.Click(form, "eanOKBtn");
                // Clearing the type selection gives the refusal for a missing type.
                Ui.Get<ComboBox>(form, "typComboBox").SelectedIndex = -1;
                Ui.Click(form, "insertBtn");
                Ui.Get<ComboBox>(form, "typComboBox").SelectedIndex = 1;
                // A box from of -1 is refused as not a positive number.
                Ui.Get<TextBox>(form, "boxOdTextBox").Text = "-1";
                Ui.Click(form, "insertBtn");
                Ui.Type(form, "boxOdTextBox", "\b");
                Ui.Click(form, "insertBtn");
                Ui.Type(form, "boxOdTextBox", "-5");
                Ui.Type(form, "boxDoTextBox", "3");
                // With box to at 3, the fifth message says box from is above box to.
                Ui.Click(form, "insertBtn");
                Ui.Type(form, "boxOdTextBox", "1");
                Ui.Type(form, "ksKartTextBox", "0");
                // Zero pieces per carton is refused. Enter after the backspace gives the same
                // message, so Enter runs the same checks as the insert button.
                Ui.Click(form, "insertBtn");
                Ui.Type(form, "ksKartTextBox", "\b");
                Ui.Press(form, Keys.Enter);
                Ui.Type(form, "boxDoTextBox", "9");
                Ui.Type(form, "ksKartTextBox", "12");
                // With box to at 9 and 12 per carton, the total goes over the 100 pieces free, and
                // the message states that maximum.
                Ui.Click(form, "insertBtn");
                Assert.Equal(new[]
                {
                    "Není načtena žádná položka!",
                    "Musíte vybrat typ položky!",
                    "Číslo boxu musí být kladné číslo!",
                    "Číslo boxu musí být kladné číslo!",
                    "Číslo prvního boxu nesmí být větší než číslo druhého boxu!",
                    "Počet kusů na karton musí být větší než 0!",
                    "Počet kusů na karton musí být větší než 0!",
                    "Celkový množství překračuje zbývající množství této položky objednávky! Položka balícího listu může obsahovat maximálně 100 ks!"
                }, ui.Messages);
            }
            // No refused attempt stored an item.
            Assert.Equal(0, Ui.Items(list).Rows.Count);
        }

        [Fact]
        public void ItemNewSavesTheScannedLineWithItsPrefilledTotals()
        {
            string order = Ui.Unique("I");
            string ean = Ui.Order(order, 0);
            // The order's first line is created with 0, and a second line with the same RefAg,
            // RefSkz and Kod is added with its own text, note, unit bal, factor 10 and 12 pieces
            // per carton. The assertions expect the scan to take this second line.
            Ui.Sql("INSERT INTO OBJpol (RefAg, RefSkz, Kod, SText, Pozn, Mnozstvi, MJ, MJKoef, VPrKusKarton) " +
                   "SELECT RefAg, RefSkz, Kod, 'Šroub M6 balený', 'druhá', 50, 'bal', 10, 12 FROM OBJpol WHERE RefSkz = (SELECT ID FROM SKz WHERE EAN = @p0)", ean);
            DataRow list = Ui.List(order);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemNew(Ui.User, list));
                Ui.Scans(ean);
                Ui.Press(form, Keys.F8);
                // A scan prefills one carton of 12 pieces, so insert can be clicked without
                // typing.
                Assert.Equal("1", Ui.Text(form, "kartonuCelkemLabel"));
                Assert.Equal("12", Ui.Text(form, "ksCelkemLabel"));
                ui.Expect(ui.Reply("OK"));
                Ui.Click(form, "insertBtn");
            }
            DataRow item = Ui.Items(list).Rows[0];
            // The item takes its text, note, unit and factor from the second line; the factor
            // comes back as a double.
            Assert.Equal(new object[] { "Šroub M6 balený", "druhá", "bal", 10.0, 1, 12 },
                new[] { item["vVPrNazev"], item["vVPrPozn"], item["vVPrMJ"], item["vVPrMJkoef"], item["vVPrMnozKartonu"], item["vVPrMnozCelkem"] });
        }

        [Fact]
        public void ItemSelectRemovesOneOrAllItemsAndItemNewShowsThePiecesFreeAgain()
        {
            string order = Ui.Unique("S");
            string ean = Ui.Order(order, 100);
            DataRow list = Ui.List(order);
            // Boxes 1-2, 3 and 4 at 12 per carton hold 24 + 12 + 12 = 48 pieces, leaving 100 - 48
            // = 52 free, as checked after the code is loaded.
            Ui.Item(list, ean, 1, 2);
            Ui.Item(list, ean, 3, 3);
            Ui.Item(list, ean, 4, 4);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemNew(Ui.User, list));
                Ui.Type(form, "eanTextBox", ean);
                Ui.Click(form, "eanOKBtn");
                Assert.Equal("52", Ui.Text(form, "ksZbyvLabel"));
                // rows packs the three grid counts into decimal digits: 3 items, then 2 after
                // removing the current one, then 0 after removing all, giving 320.
                int rows = 0;
                ui.Expect(f =>
                {
                    DataGrid grid = Ui.Get<DataGrid>(f, "listPolDataGrid");
                    rows = ((DataTable)grid.DataSource).Rows.Count;
                    grid.CurrentRowIndex = 1;
                    Ui.Click(f, "rmvBtn");
                    rows = rows * 10 + ((DataTable)grid.DataSource).Rows.Count;
                    Ui.Click(f, "rmvAllBtn");
                    rows = rows * 10 + ((DataTable)grid.DataSource).Rows.Count;
                    Ui.Click(f, "backBtn");
                }, ui.Reply("Yes"), ui.Reply("Yes"));
                Ui.Click(form, "polozkyBtn");
                Assert.Equal(320, rows);
                Assert.Equal("Položka s čárovým kódem " + ean + " bude odstraněna! Chcete pokračovat?", ui.Messages[0]);
                // Back on the new-item form, the pieces free are 100 again, so the count was
                // refreshed after the removals.
                Assert.Equal("100", Ui.Text(form, "ksZbyvLabel"));
            }
            Assert.Equal(0, Ui.Items(list).Rows.Count);
        }

        [Fact]
        public void ScanInItemSelectOpensTheItemWithThatEan()
        {
            string order = Ui.Unique("S");
            string first = Ui.Order(order, 100);
            DataRow list = Ui.List(order);
            string second = Ui.Order(Ui.Unique("S"), 100);
            // Moves the second order's line to the first order, so the list holds items with two
            // different codes of one order.
            Ui.Sql("UPDATE OBJpol SET RefAg = (SELECT ID FROM OBJ WHERE Cislo = @p0) WHERE RefSkz = (SELECT ID FROM SKz WHERE EAN = @p1)", order, second);
            Ui.Item(list, first, 1, 1);
            Ui.Item(list, second, 2, 2);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemSelect(Ui.User, list));
                string opened = null;
                ui.Expect(f => { opened = Ui.Text(f, "eanLabel"); Ui.Click(f, "backBtn"); });
                Ui.Scans(second);
                Ui.Press(form, Keys.F8);
                // The scanned code decides which item opens, as the eanLabel of the opened form
                // shows.
                Assert.Equal(second, opened);
            }
        }

        /// <summary>
        /// A list with one item of boxes 1-3 (36 pieces) of an order line of 100, of which another
        /// list holds 24: 76 are free for the item.
        /// </summary>
        private static DataRow ListOfAnItemWith76Free(out string ean)
        {
            string order = Ui.Unique("D");
            ean = Ui.Order(order, 100);
            DataRow list = Ui.List(order);
            Ui.Item(list, ean, 1, 3);
            // This second list of the same order takes 24 pieces, so the item on the returned list
            // may hold at most 100 - 24 = 76, its own 36 included.
            Ui.Item(Ui.List(order), ean, 1, 2);
            return list;
        }

        [Fact]
        public void ItemEditSavesTheItemAndTheListShowsItOnReload()
        {
            string ean;
            DataRow list = ListOfAnItemWith76Free(out ean);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemSelect(Ui.User, list));
                string[] shown = null;
                ui.Expect(f =>
                {
                    shown = new[] { Ui.Text(f, "eanLabel"), Ui.Text(f, "boxOdTextBox"), Ui.Text(f, "boxDoTextBox"), Ui.Text(f, "ksKartTextBox"), Ui.Text(f, "ksCelkemLabel"), Ui.Text(f, "ksZbyvLabel"), Ui.Text(f, "typComboBox") };
                    Ui.Type(f, "boxDoTextBox", "5");
                    Ui.Get<ComboBox>(f, "typComboBox").SelectedIndex = 1;
                    Ui.Click(f, "saveBtn");
                });
                Ui.Click(form, "editBtn");
                // The edit form opens with the item's boxes 1-3, 12 per carton, 36 pieces, 76 free
                // and the type shown as Karton.
                Assert.Equal(new[] { ean, "1", "3", "12", "36", "76", "Karton" }, shown);
                DataRow row = ((DataTable)Ui.Get<DataGrid>(form, "listPolDataGrid").DataSource).Rows[0];
                // Boxes 1 to 5 give 5 cartons and 5 × 12 = 60 pieces, within the 76 free, and
                // selecting index 1 must store type 2. The list's grid holds the new values
                // without the form being reopened.
                Assert.Equal(new object[] { 5, 5, 60, 2 }, new[] { row["vVPrBoxDo"], row["vVPrMnozKartonu"], row["vVPrMnozCelkem"], row["vRefVPrTypPol"] });
                // Saving the item also records 7 as the list's editor.
                Assert.Equal(7, Ui.Sql("SELECT vRefVPrEditoval FROM VTbBalListyView WHERE vID = @p0", list["vID"]).Rows[0][0]);
            }
        }

        [Fact]
        public void ItemEditRefusesATotalAboveThePiecesFree()
        {
            string ean;
            DataRow list = ListOfAnItemWith76Free(out ean);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new ItemSelect(Ui.User, list));
                ui.Expect(f =>
                {
                    // An empty box to is refused as not positive. Box to 7 then gives 7 × 12 = 84
                    // pieces, above the 76 free, hence the maximum of 76 in the message.
                    Ui.Type(f, "boxDoTextBox", "\b");
                    Ui.Click(f, "saveBtn");
                    Ui.Type(f, "boxDoTextBox", "7");
                    Ui.Press(f, Keys.Enter);
                    Ui.Press(f, Keys.Enter);
                    Ui.Press(f, Keys.Escape);
                }, ui.Reply("OK"), ui.Reply("OK"));
                Ui.Click(form, "editBtn");
                Assert.Equal(new[] { "Číslo boxu musí být kladné číslo!", "Celkový množství překračuje zbývající množství této položky objednávky! Položka balícího listu může obsahovat maximálně 76 ks!" }, ui.Messages);
            }
            // Neither refused attempt was stored, so box to is still 3.
            Assert.Equal(3, Ui.Items(list).Rows[0]["vVPrBoxDo"]);
        }
    }
}
