/*
 * These tests check that ConfigInfo loads its settings from BHIT.config in the assembly's folder,
 * and that SqlHelper reads, writes and reports errors. The second test empties ConfigInfo's
 * private static instance through reflection, which forces the next GetInstance call to load the
 * settings again. Its finally block puts back the original instance and user, so that later tests
 * keep working settings.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Xunit;

namespace BaliciListy.Tests
{
    public class SettingsAndDatabaseTests
    {
        [Fact]
        public void SettingsAreReadFromBhitConfigBesideTheAssembly()
        {
            ConfigInfo config = ConfigInfo.GetInstance();
            Assert.Equal("BHIT", config.ConfigDatabase);
            Assert.Equal("BHIT", config.WorkDatabase);
            Assert.Equal("bhit", config.User);
        }

        [Fact]
        public void SettingsAreReadAgainAfterAFailedLoadAndUsedAsTheyStand()
        {
            // Ui's static constructor runs first here, so the settings captured next already carry
            // the local server address.
            Ui.Sql("SELECT 1"); // the stand-in is started and the settings point at it
            ConfigInfo config = ConfigInfo.GetInstance();
            FieldInfo instance = typeof(ConfigInfo).GetField("_configInfo", BindingFlags.NonPublic | BindingFlags.Static);
            string file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConfigInfo).Assembly.CodeBase).LocalPath), "BHIT.config");
            try
            {
                instance.SetValue(null, null);
                File.Move(file, file + ".off");
                // With the file moved away, loading throws an IOException, and the instance stays
                // empty.
                Assert.ThrowsAny<IOException>(() => ConfigInfo.GetInstance());
                File.Move(file + ".off", file);
                // The second load succeeds, which shows that the failed load was not kept.
                Assert.Equal("bhit", ConfigInfo.GetInstance().User);

                instance.SetValue(null, config);
                config.User = "";
                SqlHelper.Dispose();
                SqlHelper.Connect();
                // After the reconnect, the connection string carries the empty user exactly as it
                // was set.
                Assert.Contains("User ID=;", SqlHelper.sConn.ConnectionString);
            }
            finally
            {
                // The original instance and connection are restored even if an assertion failed.
                instance.SetValue(null, config);
                config.User = "bhit";
                SqlHelper.Dispose();
            }
        }

        [Fact]
        public void SqlHelperQueriesWritesThroughProcUpdateAndSurfacesErrors()
        {
            string number = Ui.Unique("DB");
            Ui.Order(number, 10);
            Assert.Equal("Firma " + number, Ui.Sql("SELECT vFirma FROM OBJView WHERE vCislo = @p0", number).Rows[0]["vFirma"]);

            // This write goes through updateQuery rather than Ui.Sql, and the view read-back below
            // confirms it.
            SqlHelper.updateQuery("UPDATE OBJ SET Firma = 'Nová firma' WHERE Cislo = '" + number + "'");
            Assert.Equal("Nová firma", Ui.Sql("SELECT vFirma FROM OBJView WHERE vCislo = @p0", number).Rows[0]["vFirma"]);

            // An unknown column reaches the caller as a SqlException that carries the server's
            // message.
            SqlException error = Assert.Throws<SqlException>(() => Ui.Sql("SELECT vNeni FROM OBJView"));
            Assert.Contains("no such column: vNeni", error.Message);
        }
    }
}
