/*
 * Drives the list header form and its order picker through their controls, then checks the outcome
 * in the database views. Creating a list must copy the order's company, address, price and
 * currency into it, take the next number from the counter row that Series reads, and bring up a
 * form titled with that number. Refusing an empty, unknown or closed order number must leave both
 * the lists and the counter untouched. The order picker is tested by button, Enter, Escape and
 * scanner input. Editing goes through the program's Main, which must lock the order of a list that
 * has items and drop the items of a list whose order is changed.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BaliciListy.Tests
{
    public class BalListEditTests
    {
        /// <summary>
        /// Reads the first counter row joined to the BalListy entry of sVPView: vIDS is the prefix
        /// and vCislo the zero-padded counter that the tests compare before and after saving.
        /// </summary>
        private static DataRow Series()
        {
            return Ui.Sql("SELECT sCRadyView.vIDS, sCRadyView.vCislo FROM sCRadyView JOIN sVPView ON sCRadyView.vRelCrAg = sVPView.vUsrAgID WHERE sVPView.vIDS = 'BalListy'").Rows[0];
        }

        [Fact]
        public void NewListIsCopiedFromTheOrderAdvancesTheSeriesAndOpensItemNew()
        {
            string order = Ui.Unique("N");
            Ui.Order(order, 100);
            Ui.Sql("INSERT INTO sCMeny (IDS) VALUES ('EUR')");
            // Gives the order a total of 60 in the newly inserted currency, the highest sCMeny id,
            // so the list must show 60.0 and EUR.
            Ui.Sql("UPDATE OBJ SET RefCM = (SELECT MAX(ID) FROM sCMeny), CmCelkem = 60 WHERE Cislo = @p0", order);
            DataRow series = Series();
            string number = series["vIDS"].ToString() + series["vCislo"];
            string itemNewTitle = null;
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new BalListEdit(Ui.User, null));
                // The number is on the form before anything is saved, and the button reads Další
                // for a new list, against Uložit for an existing one in the editing test.
                Assert.Equal(number, Ui.Text(form, "cisloLabel"));
                Assert.Equal("Další", Ui.Text(form, "saveBtn"));
                Ui.Type(form, "nazevTextBox", "Zasilka");
                Ui.Type(form, "objTextBox", order);
                // The title is captured in the handler and checked only after the block ends.
                ui.Expect(f => { itemNewTitle = Ui.Text(f, "titleLabel"); f.Close(); });
                Ui.Click(form, "saveBtn");
                // Saving a new list closes this form.
                Assert.True(form.IsDisposed);
            }
            Assert.Equal("Položka listu " + number, itemNewTitle);
            DataRow list = Ui.Sql("SELECT * FROM VTbBalListyView WHERE vCislo = @p0", number).Rows[0];
            Assert.Equal(order, list["vVPrCisloOBJ"]);
            Assert.Equal("Zasilka", list["vVPrListNazev"]);
            Assert.Equal(DateTime.Today, list["vVPrDatum"]);
            Assert.Equal("Firma " + order, list["vVPrFirma"]);
            Assert.Equal("Hlavní 1", list["vVPrUlice"]);
            Assert.Equal(60.0, list["vVPrCena"]);
            Assert.Equal("EUR", list["vVPrMena"]);
            // 7 is the creator id the list must carry, the same id the editing test passes to
            // Main.
            Assert.Equal(7, list["vRefVPrVytvoril"]);
            string next = Series()["vCislo"].ToString();
            // The counter keeps its width: a counter read as 00012 must now read 00013, formatted
            // with as many digits as the old value had.
            Assert.Equal((int.Parse(series["vCislo"].ToString()) + 1).ToString("D" + series["vCislo"].ToString().Length), next);
        }

        [Fact]
        public void TwoNewListsOpenAtOnceGetTheirOwnNumbers()
        {
            string order = Ui.Unique("N");
            Ui.Order(order, 100);
            int first = int.Parse(Series()["vCislo"].ToString());
            using (Ui ui = new Ui())
            {
                // Both forms are shown before either saves, so both read the same counter. The
                // saved lists must still get first and first + 1 in save order, and the counter
                // must end at first + 2.
                Form one = ui.Show(new BalListEdit(Ui.User, null));
                Form two = ui.Show(new BalListEdit(Ui.User, null));
                // One handler for each of the two saves.
                ui.Expect(f => f.Close(), f => f.Close());
                foreach (Form form in new[] { one, two })
                {
                    Ui.Type(form, "objTextBox", order);
                    Ui.Click(form, "saveBtn");
                }
            }
            DataTable lists = Ui.Sql("SELECT vCislo FROM VTbBalListyView WHERE vVPrCisloOBJ = @p0 ORDER BY vID", order);
            // Unlike the first test, the expected numbers assume the prefix BL and a five-digit
            // counter: with first = 41 they are BL00041 and BL00042.
            Assert.Equal(new[] { "BL" + first.ToString("D5"), "BL" + (first + 1).ToString("D5") }, lists.Rows.Cast<DataRow>().Select(r => r["vCislo"].ToString()));
            Assert.Equal((first + 2).ToString("D5"), Series()["vCislo"]);
        }

        [Fact]
        public void NewListRefusesAMissingUnknownOrClosedOrderAndWritesNothing()
        {
            string closed = Ui.Unique("C");
            Ui.Order(closed, 10, 1);
            // Counts taken before the refusals and compared after the block, to show that no list
            // was written and no number was used.
            object lists = Ui.Sql("SELECT COUNT(*) FROM VTbBalListyView").Rows[0][0];
            object series = Series()["vCislo"];
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new BalListEdit(Ui.User, null));
                // Three OK replies for the three refusals: an empty order number, one that matches
                // no order, and the closed order.
                ui.Expect(ui.Reply("OK"), ui.Reply("OK"), ui.Reply("OK"));
                Ui.Click(form, "saveBtn");
                Ui.Type(form, "objTextBox", "NENI");
                Ui.Click(form, "saveBtn");
                Ui.Type(form, "objTextBox", closed);
                Ui.Click(form, "saveBtn");
                Assert.Equal(new[] { "Musíte zadat číslo objednávky!", "Objednávka č. NENI nemůže být načtena!", "Objednávka č. " + closed + " nemůže být načtena!" }, ui.Messages);
                // A refused save leaves the form open.
                Assert.False(form.IsDisposed);
            }
            Assert.Equal(lists, Ui.Sql("SELECT COUNT(*) FROM VTbBalListyView").Rows[0][0]);
            Assert.Equal(series, Series()["vCislo"]);
        }

        [Fact]
        public void ObjSelectListsOpenOrdersAndHandsBackTheChosenOne()
        {
            string open = Ui.Unique("O");
            string closed = Ui.Unique("C");
            Ui.Order(open, 10);
            Ui.Order(closed, 10, 1);
            string[] listed = null;
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new BalListEdit(Ui.User, null));
                Ui.Type(form, "objTextBox", "STARA");
                // The handler picks the open order in the picker's grid by its position among the
                // listed numbers and confirms it.
                ui.Expect(f =>
                {
                    DataGrid grid = Ui.Get<DataGrid>(f, "objDataGrid");
                    DataTable orders = (DataTable)grid.DataSource;
                    listed = orders.Rows.Cast<DataRow>().Select(r => r["vCislo"].ToString()).ToArray();
                    grid.CurrentRowIndex = Array.IndexOf(listed, open);
                    Ui.Click(f, "selectBtn");
                });
                Ui.Click(form, "objBrowseBtn");
                Assert.Equal(open, Ui.Text(form, "objTextBox"));
                // The grid must list the open order and leave out the closed one.
                Assert.Contains(open, listed);
                Assert.DoesNotContain(closed, listed);

                // Going back from the picker keeps the number chosen before.
                ui.Expect(f => Ui.Click(f, "backBtn"));
                Ui.Click(form, "objBrowseBtn");
                Assert.Equal(open, Ui.Text(form, "objTextBox"));
            }
        }

        [Fact]
        public void ObjSelectTakesEnterAndEscape()
        {
            string open = Ui.Unique("O");
            Ui.Order(open, 10);
            using (Ui ui = new Ui())
            {
                // Escape with the back button focused closes the picker and keeps the number it
                // was given; Enter with the select button focused closes it with another number.
                ObjSelect select = new ObjSelect(Ui.User, -1, "STARA");
                ui.Show(select);
                Ui.Get<Button>(select, "backBtn").Focus();
                Ui.Press(select, Keys.Escape);
                Assert.True(select.IsDisposed);
                Assert.Equal("STARA", select.cisloObj);

                select = new ObjSelect(Ui.User, -1, "STARA");
                ui.Show(select);
                Ui.Get<Button>(select, "selectBtn").Focus();
                Ui.Press(select, Keys.Enter);
                Assert.True(select.IsDisposed);
                Assert.NotEqual("STARA", select.cisloObj);
            }
        }

        [Fact]
        public void ObjSelectWithNoOpenOrderRefusesToSelect()
        {
            // Sets Vyrizeno on every order in the database, not only on those of this test, so
            // that no open order remains for the picker.
            Ui.Sql("UPDATE OBJ SET Vyrizeno = 1");
            using (Ui ui = new Ui())
            {
                ObjSelect select = new ObjSelect(Ui.User, -1, "STARA");
                ui.Show(select);
                // With no order to pick, the select button is disabled, yet Enter still reaches
                // the refusal message and the number stays STARA.
                Assert.False(Ui.Get<Button>(select, "selectBtn").Enabled);
                ui.Expect(ui.Reply("OK"));
                Ui.Press(select, Keys.Enter);
                Assert.Equal(new[] { "Není vybrána žádná objednávka!" }, ui.Messages);
                Assert.Equal("STARA", select.cisloObj);
            }
        }

        [Fact]
        public void ScannedOrderNumberFillsTheFieldOnlyForAnOpenOrder()
        {
            string open = Ui.Unique("O");
            string closed = Ui.Unique("C");
            Ui.Order(open, 10);
            Ui.Order(closed, 10, 1);
            using (Ui ui = new Ui())
            {
                Form form = ui.Show(new BalListEdit(Ui.User, null));
                // The two scans are taken in order, one per F8: the open order fills the field,
                // while the closed one is refused and the field keeps the open order.
                Ui.Scans(open, closed);
                Ui.Press(form, Keys.F8);
                Assert.Equal(open, Ui.Text(form, "objTextBox"));
                ui.Expect(ui.Reply("OK"));
                Ui.Press(form, Keys.F8);
                Assert.Equal(new[] { "Objednávka č. " + closed + " nemůže být načtena!" }, ui.Messages);
                Assert.Equal(open, Ui.Text(form, "objTextBox"));
            }
        }

        /// <summary>Runs the program's Main, as the start does, with the user's id and a list number.</summary>
        private static void Main(string listNumber)
        {
            // Main is not public, so it is reached by reflection. Wrapping the string array in an
            // object array passes it as Main's single argument instead of spreading its items as
            // separate arguments.
            typeof(BalListEdit).Assembly.GetType("BaliciListy.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new[] { "7", listNumber } });
        }

        [Fact]
        public void EditingAListSavesItLocksTheOrderOfAFilledListAndDropsItemsWhenTheOrderChanges()
        {
            string order = Ui.Unique("E");
            string other = Ui.Unique("E");
            string ean = Ui.Order(order, 100);
            Ui.Order(other, 100);
            // The filled list gets an item and the empty one none. Both belong to the same order,
            // and other is the order the empty list is moved to.
            DataRow filled = Ui.List(order);
            Ui.Item(filled, ean, 1, 2);
            DataRow empty = Ui.List(order);
            using (Ui ui = new Ui())
            {
                bool locked = false;
                ui.Expect(f =>
                {
                    // For a list with items, the order field and its browse button must both be
                    // disabled; locked is read after Main returns.
                    locked = !Ui.Get<TextBox>(f, "objTextBox").Enabled && !Ui.Get<Button>(f, "objBrowseBtn").Enabled;
                    Assert.Equal("Uložit", Ui.Text(f, "saveBtn"));
                    Ui.Type(f, "nazevTextBox", "Upraveno");
                    Ui.Click(f, "saveBtn");
                }, ui.Reply("OK"));
                Main(filled["vCislo"].ToString());
                Assert.True(locked);

                ui.Expect(f =>
                {
                    Assert.Equal(order, Ui.Text(f, "objTextBox"));
                    Assert.True(Ui.Get<TextBox>(f, "objTextBox").Enabled);
                    // Another scanner fills the list while it is open.
                    Ui.Item(empty, ean, 3, 3);
                    // Changing the order must still be allowed for a list that gained an item
                    // while open, and it must delete that item, as the zero item count below
                    // shows.
                    Ui.Type(f, "objTextBox", other);
                    Ui.Click(f, "saveBtn");
                }, ui.Reply("OK"));
                Main(empty["vCislo"].ToString());
                // Each save confirms with the same message, answered by the two OK replies.
                Assert.Equal(new[] { "Změny byly uloženy.", "Změny byly uloženy." }, ui.Messages);
            }
            DataRow saved = Ui.Sql("SELECT * FROM VTbBalListyView WHERE vID = @p0", filled["vID"]).Rows[0];
            Assert.Equal("Upraveno", saved["vVPrListNazev"]);
            Assert.Equal(7, saved["vRefVPrEditoval"]);
            // The filled list keeps its single item, since only its name changed.
            Assert.Equal(1, Ui.Items(filled).Rows.Count);
            saved = Ui.Sql("SELECT * FROM VTbBalListyView WHERE vID = @p0", empty["vID"]).Rows[0];
            Assert.Equal(other, saved["vVPrCisloOBJ"]);
            Assert.Equal("Firma " + other, saved["vVPrFirma"]);
            // The moved list now carries the company, currency and price of the other order.
            Assert.Equal("CZK", saved["vVPrMena"]);
            Assert.Equal(1500.0, saved["vVPrCena"]);
            Assert.Equal(0, Ui.Items(empty).Rows.Count);
        }
    }
}
