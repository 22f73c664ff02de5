/*
 * Checks the account flow report of the AccCustRep endpoint: header, totals at each level and
 * detail rows. It also checks the document print report. The constructor runs afresh for every
 * test, signing up and authorizing a new holder. It inserts Kol, Moeen and Tafzili titles, creates
 * two documents through AccCoding.FirstStepCreateDoc and writes their rows straight into
 * AccDocumentDetail. It adds one more row to a same-numbered document of another finance year,
 * which the reports must leave out. Every report call reads the one shared model, so the account
 * chosen by the last Path call is the one reported.
 */
using System.Collections.Generic;
using System.Linq;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using Acc4Service.Core.Domain.ReportViewModel;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// The account flow and document print reports of AccCustRep, through the host's endpoint,
    /// over two documents with rows on Kol 11 and Kol 21 of a new holder's company (and one of the next year); Kol 31 has none.
    /// </summary>
    [Collection("services")]
    public class ReportTests
    {
        private readonly IAccCustRep reports;
        /// <summary>
        /// A new holder per test instance gives each test its own company and data.
        /// </summary>
        private readonly SignUpHolderInLogin holder = Sessions.NewHolder();
        private readonly CurrentCustomerActivityModel model;

        public ReportTests(ServiceFixture fixture)
        {
            reports = fixture.Client<IAccCustRep>("AccCustRep");
            IAccLogin login = fixture.Client<IAccLogin>("AccLogin");
            model = Sessions.Model(holder, login.AccSignUpHolder(holder));
            // The reports need an authorized session; the finance year and company id are read
            // from the model after this call.
            login.AccAuthrize(model);
            string fy = model.CurrentFinanceYear, co = model.CurrentCompanyId;
            // Kol 31 gets no rows; the empty-account test relies on that.
            fixture.Execute("INSERT INTO AccKolTitle (KT_Code, KT_Description, FK_FinanceYear, FK_Company) VALUES (N'11', N'Cash', @p0, @p1), (N'21', N'Capital', @p0, @p1), (N'31', N'Idle', @p0, @p1)", fy, co);
            fixture.Execute("INSERT INTO AccMoeenTitle (FK_KolTitle, MT_Code, MT_Description, FK_FinanceYear, FK_Company) VALUES (N'11', N'01', N'Bank', @p0, @p1), (N'11', N'02', N'Box', @p0, @p1)", fy, co);
            fixture.Execute("INSERT INTO AccTafziliTitle (FK_KolTitle, FK_MoeenTitle, TT_Code, TT_Description, FK_FinanceYear, FK_Company) VALUES (N'11', N'01', N'001', N'Melli', @p0, @p1)", fy, co);
            IAccCoding coding = fixture.Client<IAccCoding>("AccCoding");
            foreach (string[] doc in new[] { new[] { "00001", "1403/02/01", "Opening" }, new[] { "00002", "1403/03/05", "Sales" } })
            {
                model.CurrentDocumentNo = doc[0];
                model.CurrentDocDetailsParameter = new DocumentDetailsModel { FK_Document = "NewDocument", DocumentModel = new DocumentModel { D_Date = doc[1], D_Description = doc[2] } };
                // Each document must be created by the service before its rows are inserted by SQL
                // below.
                Assert.Equal("Ok", coding.FirstStepCreateDoc(model));
            }
            // Cleared once the documents exist; the report calls below use only the account path
            // and the document number.
            model.CurrentDocDetailsParameter = null;
            // Same number 00002 but another finance year. Its row must not appear in the current
            // year's reports or totals.
            fixture.Execute("INSERT INTO AccDocument (D_No, D_Date, FK_FinanceYear, FK_Company) VALUES (N'00002', N'1404/01/10', N'0404', @p0)", co);
            // Each array is document number, row number, Kol, Moeen, Tafzili, debit, credit,
            // description and finance year. The company id is appended as @p9. The SQL reads debit
            // from @p5, credit from @p6 and description from @p7, and builds DD_Refrence as "R"
            // plus the document number, e.g. R00001.
            foreach (object[] row in new[]
            {
                new object[] { "00001", 1, "11", "01", "001", 1000, 0, "deposit", fy }, new object[] { "00001", 2, "21", "01", "", 0, 1000, "capital", fy },
                new object[] { "00002", 1, "11", "02", "", 300, 0, "cash in", fy }, new object[] { "00002", 2, "11", "01", "", 0, 200, "fee", fy },
                new object[] { "00002", 3, "21", "01", "", 100, 0, "drawing", fy }, new object[] { "00002", 1, "11", "01", "001", 5000, 0, "next year", "0404" },
            })
                fixture.Execute("INSERT INTO AccDocumentDetail (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, FK_FinanceYear, FK_Company) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, N'C1', @p7, @p5, @p6, N'R' + @p0, @p8, @p9)", row.Concat(new object[] { co }).ToArray());
        }

        /// <summary>
        /// Overwrites the path on the shared model and returns that same model, so later calls in
        /// the test keep this path.
        /// </summary>
        private CurrentCustomerActivityModel Path(string kol, string moeen, string tafzili)
        {
            model.CodingConditionParameterItem = new CodingParameters { KT_Code = kol, MT_Code = moeen, TT_Code = tafzili };
            return model;
        }

        [Fact]
        public void AccountFlow_GivesTitlesTotalsAtEachLevelAndTheRowsOfTheAccount()
        {
            Flow2ColumnsHeaderRepot header = reports.GetHeaderOfFlow2ColumnsReport(Path("11", "01", "001"));
            Assert.Equal(new[] { "Cash", "Bank", "Melli", holder.CompanyName, holder.LogoImgUrl, "11" },
                new[] { header.KT_Description, header.MT_Description, header.TT_Description, header.FK_Company, header.LogoImgUrl, header.FK_KolTitle });

            // Worked from the rows of the current year. Kol 11 has debits 1000 and 300 and a
            // credit of 200, giving 1300 and 200. Kol 11 with Moeen 01 has 1000 debit and 200
            // credit. With Tafzili 001 added it has only the 1000 debit. The 5000 row of the other
            // year is left out.
            TotalKMTReport totals = reports.GetTotalKMTReport(model);
            Assert.Equal(new long[] { 1300, 200, 1000, 200, 1000, 0 }, new[] { totals.TotalKolDebit, totals.TotalKolCredit,
                totals.TotalKolMoeenDebit, totals.TotalKolMoeenCredit, totals.TotalKolMoeenTafDebit, totals.TotalKolMoeenTafCredit });
            Assert.Equal(holder.LogoImgUrl, totals.LogoImgUrl);

            // Only the deposit row matches 11/01/001 in this year; the next year's row on the same
            // path is not listed.
            Flow2ColumnsDetailsRepot deposit = Assert.Single(reports.GetDetailsOfFlow2ColumnsReport(model));
            Assert.Equal(new object[] { "00001", "1403/02/01", 1, "R00001", "deposit", 1000L, 0L, "C1" }, new object[] { deposit.D_No, deposit.D_Date,
                deposit.DD_RowNo, deposit.DD_Refrence, deposit.DD_Description, deposit.DD_Debit, deposit.DD_Credit, deposit.FK_CenterTitle });
            // a blank Moeen is no Moeen (SQL Server ignores trailing blanks), a missing Tafzili takes the default
            List<Flow2ColumnsDetailsRepot> kol = reports.GetDetailsOfFlow2ColumnsReport(Path("11", " ", null));
            // Rows of Kol 11 in this year, ordered by document and row number; the 00002/1 row of
            // the other year is absent.
            Assert.Equal(new[] { "00001/1", "00002/1", "00002/2" }, kol.Select(r => r.D_No + "/" + r.DD_RowNo));
        }

        [Fact]
        public void AccountFlow_OfAnAccountWithoutRowsGivesItsTitleZeroTotalsAndNoRows()
        {
            // Kol 31 has a title but no rows.
            Assert.Equal("Idle", reports.GetHeaderOfFlow2ColumnsReport(Path("31", "", "")).KT_Description);
            TotalKMTReport totals = reports.GetTotalKMTReport(model);
            // new long[6] is six zeros: the totals come back as zeros, not null.
            Assert.Equal(new long[6], new[] { totals.TotalKolDebit, totals.TotalKolCredit,
                totals.TotalKolMoeenDebit, totals.TotalKolMoeenCredit, totals.TotalKolMoeenTafDebit, totals.TotalKolMoeenTafCredit });
            // No rows gives null rather than an empty list.
            Assert.Null(reports.GetDetailsOfFlow2ColumnsReport(model));
            // A session string the service does not know makes the header call answer null.
            model.CurrentSessionStr += "x";
            Assert.Null(reports.GetHeaderOfFlow2ColumnsReport(model));
        }

        [Fact]
        public void DocumentPrint_GivesTheHeaderAndRowsOfOneDocument()
        {
            // The print report takes its document from CurrentDocumentNo.
            model.CurrentDocumentNo = "00002";
            DocumentHeaderRepotModel header = reports.GetHeaderOfDocumentReportModel(model);
            Assert.Equal(new[] { "00002", "1403/03/05", "Sales", holder.CompanyName, holder.LogoImgUrl },
                new[] { header.FK_Document, header.FK_DocumentDate, header.D_Description, header.FK_Company, header.LogoImgUrl });

            List<DocumentDetailsRepotModel> rows = reports.GetDetailsOfDocumentReportModel(model);
            // Each expected string reads Kol/Moeen, Kol title, sign, amount, debit/credit,
            // MasterOrderMoeen and MasterKolTitle. Debit rows show D and credit rows C.
            // DD_Debit_Credit carries the nonzero side (300, 200, 100). MasterKolTitle joins code
            // and title with " - ".
            Assert.Equal(new[] { "11/02 Cash D 300 300/0 1 11 - Cash", "11/01 Cash C 200 0/200 2 11 - Cash", "21/01 Capital D 100 100/0 3 21 - Capital" }, rows.Select(r =>
                r.FK_KolTitle + "/" + r.FK_MoeenTitle + " " + r.KT_Description + " " + r.SignDebitCredit + " " + r.DD_Debit_Credit + " " + r.DD_Debit + "/" + r.DD_Credit + " " + r.MasterOrderMoeen + " " + r.MasterKolTitle));
            // Every row is from this year's 00002; the next year's row with that number is not
            // listed.
            Assert.All(rows, r => Assert.Equal("00002", r.D_No));

            // A document number with no document gives null from both calls.
            model.CurrentDocumentNo = "00003";
            Assert.Null(reports.GetHeaderOfDocumentReportModel(model));
            Assert.Null(reports.GetDetailsOfDocumentReportModel(model));
        }
    }
}
