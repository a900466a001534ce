// Test helpers: the SQL Server stand-in on its own port with a fresh database, the tests' own
// data put in with SQL, and a user's hands on the forms. Keys and typing go through the focused
// control's window procedure, as the keyboard's do; the dialogs and message boxes that a form
// opens are answered by a WinForms timer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BaliciListy.Tests
{
    public sealed class Ui : IDisposable
    {
        public static readonly UserObject User = new UserObject("tester", "7", string.Empty);
        private static readonly MethodInfo WndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
        private static int _unique;

        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly Queue<Action<Form>> _answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> _seen = new HashSet<Form>();
        private readonly Form[] _before = Application.OpenForms.Cast<Form>().ToArray();
        private readonly List<Exception> _failures = new List<Exception>();
        /// <summary>The texts of the message boxes answered, in order.</summary>
        public readonly List<string> Messages = new List<string>();

        static Ui()
        {
            TdsServer server = new TdsServer(0, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            server.Start();
            ConfigInfo.GetInstance().Server = "127.0.0.1," + server.Port;
        }

        public Ui()
        {
            _seen.UnionWith(_before);
            _timer.Tick += Tick;
            _timer.Start();
        }

        /// <summary>
        /// Each answer takes the next form that opens; a form that opens with no answer left fails
        /// the test and is closed.
        /// </summary>
        public void Expect(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers) _answers.Enqueue(answer);
        }

        private void Tick(object sender, EventArgs e)
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !_seen.Contains(f));
            if (form == null) return;
            _seen.Add(form);
            Action<Form> answer = _answers.Count > 0 ? _answers.Dequeue() : f => { throw new InvalidOperationException("Unexpected form: " + f.Text + " " + MessageOf(f)); };
            // Run from the message queue, so that a dialog the answer opens is answered too.
            form.BeginInvoke((Action)(() =>
            {
                try { answer(form); }
                catch (Exception ex) { _failures.Add(ex); form.Close(); }
            }));
        }

        /// <summary>Answers a message box with the button of that text.</summary>
        public Action<Form> Reply(string button)
        {
            return f =>
            {
                Messages.Add(MessageOf(f));
                f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
        }

        private static string MessageOf(Form f)
        {
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? null : (string)text.GetValue(f);
        }

        public Form Show(Form form)
        {
            _seen.Add(form);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public void Dispose()
        {
            _timer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().Except(_before).ToList()) form.Close();
            if (_failures.Count > 0) throw new Exception("An answer failed", _failures[0]);
            Assert.Empty(_answers);
        }

        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static string Text(Form form, string name)
        {
            return Get<Control>(form, name).Text;
        }

        public static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
        }

        /// <summary>Presses a key on the form's focused control.</summary>
        public static void Press(Form form, Keys key)
        {
            Control focused = form.ActiveControl ?? form;
            Send(focused, 0x100, (int)key);
            if (!focused.IsDisposed) Send(focused, 0x101, (int)key);
        }

        /// <summary>Focuses a text box, selects its text and types over it, key by key.</summary>
        public static void Type(Form form, string name, string text)
        {
            TextBox box = Get<TextBox>(form, name);
            box.Focus();
            box.SelectAll();
            foreach (char c in text)
            {
                Send(box, 0x100, char.ToUpperInvariant(c));
                Send(box, 0x102, c);
                Send(box, 0x101, char.ToUpperInvariant(c));
            }
        }

        private static void Send(Control control, int message, int key)
        {
            WndProc.Invoke(control, new object[] { Message.Create(control.Handle, message, (IntPtr)key, IntPtr.Zero) });
        }

        /// <summary>The scans that the scanner will read, one a line.</summary>
        public static void Scans(params string[] codes)
        {
            Console.SetIn(new StringReader(string.Join("\n", codes) + "\n"));
        }

        /// <summary>The tests' own SQL through SqlHelper, with the values as @p0, @p1, ...</summary>
        public static DataTable Sql(string sql, params object[] values)
        {
            return SqlHelper.Query(sql, values.Select((v, i) => new SqlParameter("@p" + i, v)).ToArray());
        }

        public static string Unique(string prefix)
        {
            return prefix + (++_unique);
        }

        /// <summary>
        /// An open order (type 1) of firm "Firma " + number, with one line of the given quantity
        /// at 12 pieces a carton, its stock card of type 1; returns the line's EAN.
        /// </summary>
        public static string Order(string number, int quantity, int done = 0)
        {
            string ean = (8590000000000 + ++_unique).ToString();
            Sql("INSERT INTO OBJ (Cislo, RelTpObj, Vyrizeno, VPrVykryto, RefCM, KcCelkem, CmCelkem, Datum, Firma, Jmeno, Obec, Ulice, PSC) " +
                "VALUES (@p0, 1, @p1, 0, 0, 1500, 0, '2026-12-01 00:00:00', @p2, 'Jan Novák', 'Brno', 'Hlavní 1', '60200')", number, done, "Firma " + number);
            Sql("INSERT INTO SKz (IDS, EAN, RelSkTyp) VALUES (@p0, @p1, 1)", "K" + ean, ean);
            Sql("INSERT INTO OBJpol (RefAg, RefSkz, Kod, SText, Pozn, Mnozstvi, MJ, MJKoef, VPrKusKarton) " +
                "SELECT OBJ.ID, SKz.ID, SKz.IDS, 'Šroub M6', 'pozn', @p2, 'ks', 1, 12 FROM OBJ, SKz WHERE OBJ.Cislo = @p0 AND SKz.EAN = @p1", number, ean, quantity);
            return ean;
        }

        /// <summary>A packing list of the order; returns its VTbBalListyView row.</summary>
        public static DataRow List(string order)
        {
            string number = Unique("BLT");
            Sql("INSERT INTO VTbBalListy (Cislo, VPrDatum, VPrCisloOBJ, VPrRefOBJ, VPrFirma) SELECT @p0, '12/13/2026 12:00:00 AM', Cislo, ID, Firma FROM OBJ WHERE Cislo = @p1", number, order);
            return Sql("SELECT * FROM VTbBalListyView WHERE vCislo = @p0", number).Rows[0];
        }

        /// <summary>An item of the list: the order line with that EAN in boxes from..to, 12 a carton, type 1.</summary>
        public static void Item(DataRow list, string ean, int from, int to)
        {
            Sql("INSERT INTO VTbBalListypol (RefAg, VPrEAN, VPrIDS, VPrNazev, VPrRefSKz, VPrBoxOd, VPrBoxDo, VPrKusKarton, VPrMnozKartonu, VPrMnozCelkem, RefVPrTypPol, VPrRefOBJpol, VPrMJ) " +
                "SELECT @p0, SKz.EAN, SKz.IDS, OBJpol.SText, SKz.ID, @p2, @p3, 12, @p3 - @p2 + 1, (@p3 - @p2 + 1) * 12, 1, OBJpol.ID, OBJpol.MJ " +
                "FROM OBJpol JOIN SKz ON SKz.ID = OBJpol.RefSkz WHERE SKz.EAN = @p1", list["vID"], ean, from, to);
        }

        public static DataTable Items(DataRow list)
        {
            return Sql("SELECT * FROM VTbBalListypolView WHERE vRefAg = @p0 ORDER BY vID", list["vID"]);
        }
    }
}
