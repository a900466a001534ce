/*
 * Starts the packing-list editor for the user named on the command line, optionally opening an
 * existing list found by its number.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BaliciListy
{
    static class Program
    {
        /// <summary>
        /// Arguments: the user's id, and optionally the number of a packing list to edit.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // args[0] is required; the user name comes from the operating-system account.
            UserObject user = new UserObject(Environment.UserName, args[0], string.Empty);
            DataRow row = null;
            if (args.Length > 1)
            {
                SqlParameter[] par = new SqlParameter[1];
                par[0] = new SqlParameter();
                par[0].ParameterName = "@vCislo";
                par[0].Value = args[1];
                // Takes the first row with that vCislo; with no match, Rows[0] throws before any
                // form opens.
                row = SqlHelper.Query("SELECT * FROM VTbBalListyView WHERE vCislo = @vCislo", par).Rows[0];
            }
            Application.Run(new BalListEdit(user, row));
            // Runs once the main form has closed and Application.Run returns.
            SqlHelper.Dispose();
        }
    }
}
