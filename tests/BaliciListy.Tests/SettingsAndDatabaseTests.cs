using System.Data.SqlClient;
using Xunit;

namespace BaliciListy.Tests
{
    public class SettingsAndDatabaseTests
    {
        [Fact]
        public void SettingsAreReadFromBhitConfigBesideTheAssembly()
        {
            ConfigInfo config = ConfigInfo.GetInstatnce();
            Assert.Equal("BHIT", config.ConfigDatabase);
            Assert.Equal("BHIT", config.WorkDatabase);
            Assert.Equal("bhit", config.User);
        }

        [Fact]
        public void SqlHelperQueriesWritesThroughProcUpdateAndSurfacesErrors()
        {
            string number = Ui.Unique("DB");
            Ui.Order(number, 10);
            Assert.Equal("Firma " + number, Ui.Sql("SELECT vFirma FROM OBJView WHERE vCislo = @p0", number).Rows[0]["vFirma"]);

            SqlHelper.updateQuery("UPDATE OBJ SET Firma = 'Nová firma' WHERE Cislo = '" + number + "'");
            Assert.Equal("Nová firma", Ui.Sql("SELECT vFirma FROM OBJView WHERE vCislo = @p0", number).Rows[0]["vFirma"]);

            SqlException error = Assert.Throws<SqlException>(() => Ui.Sql("SELECT vNeni FROM OBJView"));
            Assert.Contains("no such column: vNeni", error.Message);
        }
    }
}
