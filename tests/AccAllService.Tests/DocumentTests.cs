/*
 * Runs AccCoding's document operations on the host for a session that Sessions.Authorized signed
 * in, checking both the replies and the AccDocument and AccDocumentDetail rows read back with SQL.
 * Header puts a number, date and description into a new details object on the model. Create sends
 * that header through FirstStepCreateDoc and then inserts the rows with Rows, so rows reach the
 * tables by SQL, not by the service. Propose and CopyOrMove set the model fields those calls read.
 * Because every helper shares one model, each call can overwrite what the previous one left in
 * CurrentDocumentNo.
 */
using System.Data;
using System.Linq;
using Acc4Service.Core;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Accounting documents of AccCoding through the host's endpoint: headers made by
    /// FirstStepCreateDoc, rows inserted with SQL, on a new holder's company and year.
    /// </summary>
    [Collection("services")]
    public class DocumentTests
    {
        private readonly ServiceFixture fixture;
        private readonly IAccCoding coding;
        private readonly CurrentCustomerActivityModel model;

        public DocumentTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            coding = fixture.Client<IAccCoding>("AccCoding");
            model = Sessions.Authorized(fixture);
        }

        private DocumentModel Header(string no, string date, string description)
        {
            model.CurrentDocumentNo = no;
            // A new details object is made on every call, and its DocumentModel property supplies
            // the header object filled in below.
            model.CurrentDocDetailsParameter = new DocumentDetailsModel { FK_Document = "NewDocument" };
            DocumentModel header = model.CurrentDocDetailsParameter.DocumentModel;
            header.D_No = no;
            header.D_Date = date;
            header.D_Description = description;
            header.D_Include = 1;
            return header;
        }

        private void Create(string no, string date, params long[] debitsAndCredits)
        {
            Header(no, date, "doc " + no);
            // The header step answers "Ok" in this casing, unlike the "OK" of most other calls.
            Assert.Equal("Ok", coding.FirstStepCreateDoc(model));
            Rows(no, debitsAndCredits);
        }

        private void Rows(string no, params long[] debitsAndCredits)
        {
            // Values come in debit and credit pairs, one row per pair, numbered from 1: 100, 0, 0,
            // 100 makes a row debiting 100 and a row crediting 100; an odd count would fail on the
            // last index.
            for (int i = 0; i < debitsAndCredits.Length; i += 2)
                fixture.Execute("INSERT INTO AccDocumentDetail (FK_Document, DD_RowNo, DD_Description, DD_Debit, DD_Credit, FK_FinanceYear, FK_Company) VALUES (@p0, @p1, N'row', @p2, @p3, @p4, @p5)",
                    no, i / 2 + 1, debitsAndCredits[i], debitsAndCredits[i + 1], model.CurrentFinanceYear, model.CurrentCompanyId);
        }

        /// <summary>
        /// Rows are ordered by number, so row 0 is the company's lowest-numbered document.
        /// </summary>
        private DataTable Stored(string columns) => fixture.Query("SELECT " + columns + " FROM AccDocument WHERE FK_Company = @p0 ORDER BY D_No", model.CurrentCompanyId);

        private string Propose(string no)
        {
            model.CurrentDocumentNo = no;
            // An empty number asks for the next free number and its date; a number asks for a date
            // that fits it.
            return coding.porposeDNoAndDDateForNew(model);
        }

        private string CopyOrMove(ActionParametreDoing act, string from, string to, string date, string autoNumber = "0", int rows = 1)
        {
            // Header writes the target number into CurrentDocumentNo, so the source number has to
            // be put back after it.
            Header(to, date, "");
            model.CurrentDocumentNo = from;
            model.actParameter = act;
            // CurrentRowNo "1" lets the service choose the number, as the copy asked to be 00009
            // but stored as 00006 shows; rows is the row count the source is expected to have.
            model.CurrentRowNo = autoNumber;
            model.rowCountOfDocument = rows;
            return coding.copyOrMoveDocumentComplete(model);
        }

        [Fact]
        public void StartingADocument_ProposesCreatesEditsAndChecksIt()
        {
            // With no documents the proposal starts at 00001.
            Assert.StartsWith("00001,", Propose(""));
            Create("00001", "1403/01/05");
            Create("00005", "1403/02/10");
            // After 00005 of 1403/02/10, the next proposal is 00006, dated a day later.
            Assert.Equal("00006,1403/02/11", Propose(""));
            // A bare 3 is padded to five digits and dated the day after 00001, the document before
            // it.
            Assert.Equal("00003,1403/01/06", Propose("3"));

            model.CurrentDocumentNo = "00001";
            // The middle part says NOROWS until the document has a row.
            Assert.Equal("OK,NOROWS,1403/01/05", coding.IsDocumentExist(model));
            Rows("00001", 500, 0);
            Assert.Equal("OK,OK,1403/01/05", coding.IsDocumentExist(model));
            // D_Include on the returned header is raised to 2 before the update.
            Header("00001", "1403/01/07", "edited").D_Include = 2;
            Assert.Equal("OK,OK", coding.UpdateDocumentHeaderFields(model));
            Assert.Equal("1403/01/07|edited|2", string.Join("|", Stored("D_Date, D_Description, D_Include").Rows[0].ItemArray));
            // A date written in Persian digits is stored in ASCII digits.
            Header("00001", "۱۴۰۳/۰۱/۰۸", "edited");
            Assert.Equal("OK,OK", coding.UpdateDocumentHeaderFields(model));
            Assert.Equal("1403/01/08", Stored("D_Date").Rows[0][0]);
            // 0 marks an open document.
            Assert.Equal("OK,0", coding.IsDocumentReleased(model));
            model.CurrentDocumentNo = "00009";
            // An unknown number answers FALSE in both parts.
            Assert.Equal("FALSE,FALSE", coding.IsDocumentExist(model));
        }

        [Fact]
        public void ReadingAndListing_GivesHeadersTotalsAndPagesOfTheStoredRows()
        {
            Create("00001", "1403/01/05", 100, 0, 0, 100);
            Create("00002", "1403/01/06", 300, 0, 0, 250);
            Create("00003", "1403/01/07");

            // CurrentDocumentNo still holds 00003, which was made without rows: its header shows 0
            // rows, and both field reads answer null.
            Assert.Equal(0, coding.GetHeaderValueOfDocument(model).DocCountOfRows);
            Assert.Null(coding.GetFeildValueOfDocument(model));
            Assert.Null(coding.GetDocFieldsValue(model));
            model.CurrentDocumentNo = "00002";
            DocumentViewModel header = coding.GetHeaderValueOfDocument(model);
            // The totals are sums over the rows: 300 debit and 250 credit for 00002.
            Assert.Equal("00002|1403/01/06|doc 00002|1|2|300|250", string.Join("|", header.DocNumber, header.DateOfDoc, header.DescriptionOfDoc,
                header.DocHasInclude, header.DocCountOfRows, header.DocTotalDebitValue, header.DocTotalCreditValue));
            Assert.Equal(header.Id, coding.GetFeildValueOfDocument(model).Id);
            DocumentModel fields = coding.GetDocFieldsValue(model);
            Assert.Equal(header.Id + "|1403/01/06|False|1|" + Stored("FK_UserExporter").Rows[0][0], string.Join("|", fields.Id, fields.D_Date, fields.D_Finalized, fields.D_Include, fields.FK_UserExporter));
            Assert.Null(fields.UpdatedOnUtc);

            // 00003, which has no rows, is left out of the code list and the report list.
            Assert.Equal(new[] { "00001", "00002" }, coding.GetDocsListCode(model).Select(i => i.Value));
            Assert.Contains("1403/01/06", coding.GetDocsListCode(model)[1].Text);
            Assert.Equal(new[] { "00001", "00002" }, coding.ReportDocList(model).Select(d => d.DocNumber));
            Assert.Equal(2, coding.NoOfPageDocInReportDocList(model));

            // With one document per page, page 1 holds 00002, and TotalSum3 is that page's credit
            // minus its debit: 250 - 300 = -50.
            model.pageSize = 1;
            model.pageIndex = 1;
            IPagedList<DocumentViewModel> page = coding.ListOfDocumentForDescktop(model);
            Assert.Equal("00002", Assert.Single(page.Items).DocNumber);
            Assert.Equal("1|1|1|300|250|-50", string.Join("|", page.PageIndex, page.PageSize, page.TotalCount, page.TotalSum1, page.TotalSum2, page.TotalSum3));
            model.pageIndex = 2;
            // A page beyond the last answers null.
            Assert.Null(coding.ListOfDocumentForDescktop(model));
        }

        [Fact]
        public void CopyMoveAndDelete_KeepHeadersAndRowsTogether()
        {
            Create("00001", "1403/01/05", 100, 0, 0, 100);
            Create("00005", "1403/02/10", 7, 0);

            // Moving 00001 to 00002 renumbers and redates it, keeping its description and both
            // rows.
            Assert.Equal("OK,OK", CopyOrMove(ActionParametreDoing.MoveDocumentToNewNumberAndDate, "00001", "00002", "1403/01/07"));
            Assert.StartsWith("OK,", CopyOrMove(ActionParametreDoing.CopyDocumentToNewNumberAndDate, "00002", "00004", "1403/02/01"));
            // With automatic numbering, the copy asked to be 00009 is stored as 00006, the number
            // after 00005.
            Assert.StartsWith("OK,", CopyOrMove(ActionParametreDoing.CopyDocumentToNewNumberAndDate, "00005", "00009", "1403/02/15", "1"));
            Assert.Equal("00002|1403/01/07|doc 00001,00004|1403/02/01|doc 00001,00005|1403/02/10|doc 00005,00006|1403/02/15|doc 00005",
                string.Join(",", Stored("D_No, D_Date, D_Description").Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray))));
            // Each copy brings its source's rows: two from 00001 and one from 00005.
            Assert.Equal("00002:2,00004:2,00005:1,00006:1", string.Join(",", fixture.Query("SELECT FK_Document, COUNT(*) FROM AccDocumentDetail WHERE FK_Company = @p0 GROUP BY FK_Document ORDER BY FK_Document", model.CurrentCompanyId)
                .Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1])));

            model.CurrentDocumentNo = "00004";
            // Destroying a document removes its rows as well; a second try answers "OK,err,"
            // followed by a message.
            Assert.Equal("OK,OK", coding.destroyDocumentFromList(model));
            Assert.Equal(0, fixture.Query("SELECT COUNT(*) FROM AccDocumentDetail WHERE FK_Company = @p0 AND FK_Document = N'00004'", model.CurrentCompanyId).Rows[0][0]);
            Assert.StartsWith("OK,err,", coding.destroyDocumentFromList(model));
        }

        [Fact]
        public void ProposingWithANumber_RefusesANonNumberAndATakenNumber()
        {
            Create("00004", "1403/03/10", 1, 0);
            // A number with a letter and the taken number 4 both get an empty reply.
            Assert.Equal("", Propose("12a"));
            Assert.Equal("", Propose("4"));
            // Free numbers are dated around 00004 of 1403/03/10: number 2 a day before it, number
            // 7 a day after.
            Assert.Equal("00002,1403/03/09", Propose("2"));
            Assert.Equal("00007,1403/03/11", Propose("7"));
        }

        [Fact]
        public void AFinalizedDocument_CannotBeEditedMovedOrDeleted()
        {
            Create("00001", "1403/01/05", 100, 0);
            // The document is finalized by SQL, so the refusals below depend on that flag alone.
            fixture.Execute("UPDATE AccDocument SET D_Finalized = 1 WHERE FK_Company = @p0", model.CurrentCompanyId);
            Assert.Equal("OK,1", coding.IsDocumentReleased(model));
            // The existence check reports Finalized with the date, in "Ok" casing.
            Assert.Equal("Ok,Finalized,1403/01/05", coding.IsDocumentExist(model));
            Assert.StartsWith("err,", coding.UpdateDocumentHeaderFields(model));
            Assert.StartsWith("err,", coding.destroyDocumentFromList(model));
            Assert.StartsWith("err,", CopyOrMove(ActionParametreDoing.MoveDocumentToNewNumberAndDate, "00001", "00002", "1403/01/07"));
            // The header is left as it was.
            Assert.Equal("00001|1403/01/05|doc 00001", string.Join("|", ((DataRow)Assert.Single(Stored("D_No, D_Date, D_Description").Rows)).ItemArray));
        }

        [Fact]
        public void CopyOrMove_RefusesATakenNumberAndADateOutOfOrder()
        {
            Create("00001", "1403/01/05", 100, 0);
            Create("00003", "1403/01/09", 100, 0);
            Create("00004", "1403/01/20");
            const ActionParametreDoing copy = ActionParametreDoing.CopyDocumentToNewNumberAndDate;
            // Target 00003 is already taken.
            Assert.StartsWith("err,خطای 176", CopyOrMove(copy, "00001", "00003", "1403/01/09"));
            // Target 00004 is taken too, and has no rows.
            Assert.StartsWith("err,خطای 175", CopyOrMove(copy, "00001", "00004", "1403/01/20"));
            // Source 00004 has no rows.
            Assert.StartsWith("err,خطای 174", CopyOrMove(copy, "00004", "00002", "1403/01/06"));
            // Number 00002 falls between 00001 of 01/05 and 00003 of 01/09, so a date of 01/15 is
            // refused with a plain text message.
            Assert.Equal("err,شماره با تاریخ مقصد همخوانی ندارند", CopyOrMove(copy, "00001", "00002", "1403/01/15"));
            // The target number contains a letter.
            Assert.StartsWith("err,خطای 1596", CopyOrMove(copy, "00001", "0000x", "1403/01/06"));
            // A copy that gets fewer rows than the document showed keeps no new header.
            Assert.StartsWith("err,خطای 1593", CopyOrMove(copy, "00001", "00002", "1403/01/06", "0", 2));
            // The failed copy leaves no rows under 00002, and the company still has its three
            // headers.
            Assert.Equal(0, fixture.Query("SELECT COUNT(*) FROM AccDocumentDetail WHERE FK_Company = @p0 AND FK_Document = N'00002'", model.CurrentCompanyId).Rows[0][0]);
            Assert.Equal(3, Stored("D_No").Rows.Count);
        }
    }
}
