/*
 * Calls DbAcc directly on the database that ServiceFixture reaches, seeding rows with plain SQL.
 * The constructor adds a holder under an email built from a random company code, reads back the
 * holder's generated id and adds that company, so each test instance works on its own rows.
 * Document adds a header in year "0304" with the given number of detail rows, each a debit of 10.
 * The tests then check the session lookup, the document number and date rules, the transaction
 * helper, and the generic query and procedure helpers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// DbAcc's session and document rules against the stand-in, on rows inserted with SQL.
    /// </summary>
    [Collection("services")]
    public class DbAccTests
    {
        private readonly ServiceFixture fixture;
        private readonly DbAcc db = new DbAcc();
        /// <summary>
        /// "T" plus six hex digits of a new GUID, made again for every test because xUnit builds a
        /// new instance per test.
        /// </summary>
        private readonly string company = "T" + Guid.NewGuid().ToString("N").Substring(0, 6);
        private readonly int holder;

        public DbAccTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            string email = company + "@holder";
            fixture.Execute("INSERT INTO HolderInfo (HO_Email, HO_Name, HO_Family) VALUES (@p0, N'Ali', N'Rezaei')", email);
            // The holder's generated id is found again through its unique email.
            holder = (int)fixture.Query("SELECT ID_Holder FROM HolderInfo WHERE HO_Email = @p0", email).Rows[0]["ID_Holder"];
            fixture.Execute("INSERT INTO Company (C_Code, C_Name, ID_Holder) VALUES (@p0, N'Co', @p1)", company, holder);
        }

        private void Document(string number, string date, bool finalized, int rows)
        {
            fixture.Execute("INSERT INTO AccDocument (D_No, D_Date, D_Finalized, FK_FinanceYear, FK_Company) VALUES (@p0, @p1, @p2, N'0304', @p3)", number, date, finalized, company);
            for (int row = 1; row <= rows; row++)
                fixture.Execute("INSERT INTO AccDocumentDetail (FK_Document, DD_RowNo, DD_Debit, FK_FinanceYear, FK_Company) VALUES (@p0, @p1, 10, N'0304', @p2)", number, row, company);
        }

        [Fact]
        public void CheckRequest_AcceptsOnlyAnActiveSessionOfTheCompany()
        {
            // One active and one inactive login row, both for this company and user "001".
            string sql = "INSERT INTO AccLogLogin (SesionCode, U_Code, C_Code, IsActiveSesion, ID_Holder) VALUES (@p0, N'001', @p1, @p2, @p3)";
            fixture.Execute(sql, company + "-on", company, true, holder);
            fixture.Execute(sql, company + "-off", company, false, holder);
            string user;

            // An active session of the company yields the holder id, and the user code comes back
            // through the out parameter.
            Assert.Equal(holder, db.CheckRequest(company + "@holder", company, company + "-on", out user));
            Assert.Equal("001", user);
            // An inactive session and a different company code both give -1.
            Assert.Equal(-1, db.CheckRequest(company + "@holder", company, company + "-off", out user));
            Assert.Equal(-1, db.CheckRequest(company + "@holder", "other", company + "-on", out user));
        }

        [Fact]
        public void IsDocNumberValid_CountsRowsAndMarksFinalizedDocuments()
        {
            Document("00001", "1403/01/05", false, 2);
            Document("00002", "1403/01/06", true, 1);
            string date;

            // An unknown number gives -2; an open document gives its row count and hands back its
            // date.
            Assert.Equal(-2, db.IsDocNumberValid(holder, company, "0304", "00009", out date));
            Assert.Equal(2, db.IsDocNumberValid(holder, company, "0304", "00001", out date));
            Assert.Equal("1403/01/05", date);
            // A finalized document is marked by adding -100000000 to its row count, so one row
            // gives -99999999.
            Assert.Equal(-100000000 + 1, db.IsDocNumberValid(holder, company, "0304", "00002", out date));
        }

        [Fact]
        public void IsDocNoAndDateValid_PlacesANumberBetweenItsNeighboursInDateOrder()
        {
            Document("00002", "1403/01/10", false, 1);
            Document("00005", "1403/01/20", false, 1);

            // Number 3 dated 1403/01/15 lies between 00002 of 01/10 and 00005 of 01/20, so the
            // reply is 1 followed by both neighbours' numbers and dates.
            Assert.Equal("1,00002,1403/01/10,00005,1403/01/20", db.IsDocNoAndDateValid(holder, company, "0304", "3", "1403/01/15"));
            // A date after the next number's date gives -7, and a number that is not all digits
            // gives -4, each with NaN in the neighbour places.
            Assert.Equal("-7,NaN,NaN,NaN,NaN", db.IsDocNoAndDateValid(holder, company, "0304", "3", "1403/01/25"));
            Assert.Equal("-4,NaN,NaN,NaN,NaN", db.IsDocNoAndDateValid(holder, company, "0304", "3a", "1403/01/15"));
        }

        [Fact]
        public void ExecuteSqlUsingTransaction_RollsBackWhenALaterStatementFails()
        {
            string insert = "INSERT INTO AccDocument (D_No, D_Date, FK_FinanceYear, FK_Company) VALUES (N'00007', N'1403/02/01', N'0304', N'" + company + "')";

            // The update fails on a table that does not exist, so the call answers -20 and the
            // insert before it is rolled back, as the count of 0 rows shows.
            Assert.Equal(-20, db.ExecuteSqlUsingTransaction(insert, new[] { "UPDATE NoSuchTable SET X = 1" }));
            Assert.Equal(0, fixture.Query("SELECT D_No FROM AccDocument WHERE FK_Company = @p0", company).Rows.Count);
            // With both statements valid the call answers 2.
            Assert.Equal(2, db.ExecuteSqlUsingTransaction(insert, new[] { "UPDATE AccDocument SET D_Description = N'x' WHERE FK_Company = N'" + company + "'" }));
        }
            /// <summary>
            /// The properties are named after the selected columns, which is how the row readers
            /// map each result column.
            /// </summary>
            public class DocumentRow
        {
            public string D_No { get; set; }
            public string D_Date { get; set; }
        }

        [Fact]
        public void SqlQuery_ReadsRowsIntoAClassThroughEntityFramework()
        {
            Document("00003", "1403/03/01", false, 0);
            Document("00004", "1403/03/02", false, 0);

            // The values after the SQL fill @p0 onward.
            var rows = db.SqlQuery<DocumentRow>("SELECT D_No, D_Date FROM AccDocument WHERE FK_Company = @p0 ORDER BY D_No", company).ToList();

            Assert.Equal(new[] { "00003", "00004" }, rows.Select(r => r.D_No));
            Assert.Equal("1403/03/02", rows[1].D_Date);
            // TableList takes SQL with the company code written in and returns the same two rows.
            Assert.Equal(2, db.TableList<DocumentRow>("SELECT D_No, D_Date FROM AccDocument WHERE FK_Company = N'" + company + "'").Count());
        }

        [Fact]
        public void ProcedureAndRowHelpers_RunWhatTheyAreGiven()
        {
            Document("00003", "1403/03/01", false, 0);
            Document("00004", "1403/03/02", false, 0);

            // The reader helper yields each row as an IDataRecord, read here by column name.
            Assert.Equal(new[] { "00003", "00004" }, db.RowExecuteReaderSqlStr("SELECT D_No FROM AccDocument WHERE FK_Company = N'" + company + "' ORDER BY D_No")
                .Cast<IDataRecord>().Select(r => (string)r["D_No"]));
            // The procedure name carries the random company code, so each test instance creates
            // its own.
            fixture.Execute("CREATE PROCEDURE dbo.DocumentsOf" + company + " @company nvarchar(10) AS SELECT COUNT(*) FROM AccDocument WHERE FK_Company = @company");
            // The single value the procedure selects comes back as the string "2".
            Assert.Equal("2", db.ExecutStoredProcedure("dbo.DocumentsOf" + company, new SqlParameter("company", company)));
            // SetLockedDocObjectDb is called with an Int output parameter and answers 1 here.
            Assert.Equal(1, db.IntExecutStoredProcedure("dbo.SetLockedDocObjectDb", new SqlParameter("@BR_HAVETOLOCKORUNLOCL", (object)0), new SqlParameter("@BR_SESION", company),
                new SqlParameter("@BR_COMPANY", company), new SqlParameter("@BR_FINANCE", "0304"), new SqlParameter("@BR_DOCNO", "00003"),
                new SqlParameter("@retCalcObject", SqlDbType.Int) { Direction = ParameterDirection.Output }));
            // An unfinished second argument gives -1 rather than an exception.
            Assert.Equal(-1, db.InsertUpdateDeleteTablesByLinQ("update", "{", "ScheduleTask"));
        }

        [Fact]
        public void ExecuteSqlCommand_ChangesRowsAndCountsThem()
        {
            Document("00003", "1403/03/01", false, 0);
            Document("00004", "1403/03/02", false, 0);

            // After the SQL and the false and null arguments, the remaining values fill @p0 and
            // @p1; the reply is the number of rows changed, both documents here.
            Assert.Equal(2, db.ExecuteSqlCommand("UPDATE AccDocument SET D_Description = @p0 WHERE FK_Company = @p1", false, null, "checked", company));
            Assert.Equal(2, fixture.Query("SELECT D_No FROM AccDocument WHERE FK_Company = @p0 AND D_Description = N'checked'", company).Rows.Count);
        }
    }
}
