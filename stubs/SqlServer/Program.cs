// Stand-in for SQL Server: starts the TDS listener on 127.0.0.1.
using System;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        /// <summary>
        /// Arguments: the port (by default 14330, the one that BHIT.config names) and the database
        /// file (by default BHIT.db, created from schema.sql when it is missing).
        /// </summary>
        static void Main(string[] args)
        {
            TdsServer server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 14330, args.Length > 1 ? args[1] : "BHIT.db");
            server.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
