/*
 * Drives the row-editing and locking calls of AccCoding against document 00001, made afresh by the
 * constructor for each test after a new holder signs up and is authorized. The helpers all work on
 * one shared model, setting its action, row number, target, document details or lock flag just
 * before each call. A call therefore reads whatever the last helper left there. Row, At and Lock
 * send the edit, copy, move, destroy and lock calls. Listed reads the rows back as a compact
 * string such as "1a,2b" for comparison. SecondSession opens a second login of the same holder
 * under another HTTP session id, so locks of one session can be tested against the other.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Rows of a document made by FirstStepCreateDoc, and the locks of AccCoding, through the
    /// host's endpoint.
    /// </summary>
    [Collection("services")]
    public class RowTests
    {
        /// <summary>
        /// Short names for the three actions setUdateOrInsertRowOfDocument is told through
        /// actParameter.
        /// </summary>
        private const ActionParametreDoing Add = ActionParametreDoing.AddRowOfDocument;
        private const ActionParametreDoing Insert = ActionParametreDoing.InsertRowOfDocument;
        private const ActionParametreDoing Update = ActionParametreDoing.UpdateRowOfDocument;
        private readonly ServiceFixture fixture;
        private readonly IAccCoding coding;
        private readonly SignUpHolderInLogin holder = Sessions.NewHolder();
        private readonly CurrentCustomerActivityModel model;

        public RowTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            coding = fixture.Client<IAccCoding>("AccCoding");
            IAccLogin login = fixture.Client<IAccLogin>("AccLogin");
            model = Sessions.Model(holder, login.AccSignUpHolder(holder));
            login.AccAuthrize(model);
            model.CurrentDocumentNo = "00001";
            // FK_Document "NewDocument" with a date and description is how the create call is
            // given the new document here.
            model.CurrentDocDetailsParameter = new DocumentDetailsModel { FK_Document = "NewDocument", DocumentModel = new DocumentModel { D_Date = "1403/01/05", D_Description = "Base" } };
            Assert.Equal("Ok", coding.FirstStepCreateDoc(model));
        }

        /// <summary>
        /// Sends one row on Kol 11 and Moeen 01 whose debit is 100 times its number and whose
        /// reference is "R" plus the number, e.g. row 2 gives debit 200 and reference R2. The
        /// answer is a comma-separated status: "OK,OK" on success, starting "err," when refused.
        /// </summary>
        private string Row(ActionParametreDoing act, int row, string text)
        {
            model.actParameter = act;
            model.CurrentRowNo = row.ToString();
            model.CurrentDocDetailsParameter = new DocumentDetailsModel { FK_KolTitle = "11", FK_MoeenTitle = "01", DD_Description = text, DD_Debit = 100 * row, DD_Refrence = "R" + row };
            return coding.setUdateOrInsertRowOfDocument(model);
        }

        /// <summary>
        /// Appends one row for each text to the empty document, then lists the rows as "1a,2b".
        /// </summary>
        private string Rows(params string[] texts)
        {
            // Rows are numbered by position, so texts "a" and "b" become rows 1 and 2.
            for (int i = 0; i < texts.Length; i++)
                Assert.Equal("OK,OK", Row(Add, i + 1, texts[i]));
            return Listed();
        }

        private string Listed()
        {
            List<DocumentDetailsViewModel> rows = coding.ReportDocDetailList(model);
            // A null answer means no rows and lists as an empty string; each row shows its number
            // followed directly by its description.
            return rows == null ? "" : string.Join(",", rows.Select(r => r.DD_RowNo + r.DD_Description));
        }

        /// <summary>
        /// rowCountOfDocument doubles as the target row for copy and move. Any job other than
        /// "destroy" or "copy" is sent as a move.
        /// </summary>
        private string At(int row, string job, int target = 0)
        {
            model.CurrentRowNo = row.ToString();
            model.rowCountOfDocument = target;
            switch (job)
            {
                case "destroy": return coding.destroyRowOfDocument(model);
                case "copy": return coding.CreateRowInDocumentByCopySpicialRow(model);
                default: return coding.MoveSpicialRowInDocumentToNewNumber(model);
            }
        }

        [Fact]
        public void AddRow_AppendsAtTheEndAndRefusesANumberInUse()
        {
            Assert.Equal("1a,2b", Rows("a", "b"));
            // Number 2 is taken, so the add is refused and the listing stays as it was.
            Assert.StartsWith("err,", Row(Add, 2, "x"));
            Assert.Equal("1a,2b", Listed());
        }

        [Fact]
        public void InsertRow_GoesBeforeTheRowAndShiftsTheRest()
        {
            Rows("a", "b");
            // Inserting at 1 puts "c" first and pushes a and b to rows 2 and 3.
            Assert.Equal("OK,OK", Row(Insert, 1, "c"));
            Assert.Equal("1c,2a,3b", Listed());
            // A row the table refuses leaves the rows after it where they were.
            Assert.Equal("false,false", Row(Insert, 2, new string('x', 401)));
            Assert.Equal("1c,2a,3b", Listed());
        }

        [Fact]
        public void ALineInItsDocumentsRows_IsSerializedOnce()
        {
            var line = new DocumentDetailsModel { DD_Description = "a" };
            // The row is added to its own document's row list, making a cycle. This line relies on
            // a new DocumentDetailsModel already having a DocumentModel with a DocumentDetails
            // list.
            line.DocumentModel.DocumentDetails.Add(line);
            var serializer = new DataContractSerializer(typeof(DocumentDetailsModel));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, line);
            // The stream must be rewound before it is read back.
            stream.Position = 0;
            var read = (DocumentDetailsModel)serializer.ReadObject(stream);
            // After the round trip the list must hold the very object that was read, not a second
            // copy.
            Assert.Same(read, read.DocumentModel.DocumentDetails.Single());
        }

        [Fact]
        public void UpdateRow_ChangesTheRowInPlace()
        {
            Rows("a", "b");
            // Row 2 keeps its number; only its content changes.
            Assert.Equal("OK,OK", Row(Update, 2, "b2"));
            Assert.Equal("1a,2b2", Listed());
        }

        [Fact]
        public void DestroyRow_ClosesUpTheRowsAfterIt()
        {
            Rows("a", "b", "c");
            // Destroying row 2 of three moves "c" from 3 to 2.
            Assert.Equal("OK,OK", At(2, "destroy"));
            Assert.Equal("1a,2c", Listed());
        }

        [Fact]
        public void LastNumberAndCount_OfAnEmptyAndAFilledDocument()
        {
            // An empty document answers a last number of -1 and a count of 0; two rows give "2,2".
            Assert.Equal("-1,0", coding.getLastNumberandCountRowOfDocument(model));
            Rows("a", "b");
            Assert.Equal("2,2", coding.getLastNumberandCountRowOfDocument(model));
        }

        [Fact]
        public void CopyRow_InPlaceOrAtTheEnd()
        {
            Rows("a", "b");
            // With target 1 the copy of row 1 lands right after it and b moves to 3. With target 2
            // the copy of row 3 is appended as row 4.
            Assert.Equal("OK,OK", At(1, "copy", 1));
            Assert.Equal("1a,2a,3b", Listed());
            Assert.Equal("OK,OK", At(3, "copy", 2));
            Assert.Equal("1a,2a,3b,4b", Listed());
        }

        [Fact]
        public void MoveRow_ToAnEarlierOrALaterPlace()
        {
            Rows("a", "b", "c", "d");
            // Moving row 4 to 2 turns a,b,c,d into a,d,b,c. Moving row 1 to 3 then takes a out
            // (d,b,c) and puts it third, giving d,b,a,c.
            Assert.Equal("OK,OK", At(4, "move", 2));
            Assert.Equal("1a,2d,3b,4c", Listed());
            Assert.Equal("OK,OK", At(1, "move", 3));
            Assert.Equal("1d,2b,3a,4c", Listed());
        }

        [Fact]
        public void ChangeText_ReplacesItInEveryDescriptionOfTheDocument()
        {
            Rows("cash in", "Cash out", "bank");
            // The expected result shows the match ignoring case: "cash in" and "Cash out" both
            // change, "bank" does not.
            model.saveChangeItemsHistory = new List<ChangeItemHistory> { new ChangeItemHistory { SourceValueOfField = "cash", NewValueOfField = "box" } };
            Assert.Equal("OK,OK", coding.changeTextInDetailsDocDescriptions(model));
            Assert.Equal("1box in,2box out,3bank", Listed());
        }

        [Fact]
        public void DetailsRowOfDoc_ReadsOneRow()
        {
            Rows("a", "b");
            model.CurrentRowNo = "2";
            DocumentDetailsModel row = coding.getDetailsRowOfDoc(model);
            Assert.Equal("b", row.DD_Description);
            // 200 comes from Row's 100 times row number 2.
            Assert.Equal(200, row.DD_Debit);
            Assert.Equal("00001", row.FK_Document);
            model.CurrentRowNo = "3";
            // A row number past the last gives null.
            Assert.Null(coding.getDetailsRowOfDoc(model));
        }

        [Fact]
        public void DetailsRowForReport_ReadsTheRowAsJson()
        {
            Rows("a", "b");
            model.CurrentRowNo = "2";
            // The answer is a JSON array holding a single row object.
            JObject row = (JObject)JArray.Parse(coding.getDetailsRowForReport(model)).Single();
            Assert.Equal("b", (string)row["DD_Description"]);
            Assert.Equal(200, (long)row["DD_Debit"]);
            model.CurrentRowNo = "x";
            // A row number that is not a number gives null.
            Assert.Null(coding.getDetailsRowForReport(model));
        }

        [Fact]
        public void ReportDocDetailList_ListsTheRowsWithTheirTitles()
        {
            // An empty document lists as null.
            Assert.Null(coding.ReportDocDetailList(model));
            fixture.Execute("INSERT INTO AccGroup (G_Code, G_Description, FK_Company) VALUES (N'01', N'Assets', @p0)", model.CurrentCompanyId);
            // A group and a Kol title are inserted so the listing can show both descriptions for
            // rows on Kol 11.
            fixture.Execute("INSERT INTO AccKolTitle (KT_Code, KT_Description, FK_Group, FK_FinanceYear, FK_Company) VALUES (N'11', N'Cash', N'01', @p0, @p1)", model.CurrentFinanceYear, model.CurrentCompanyId);
            Rows("a", "b");
            DocumentDetailsViewModel second = coding.ReportDocDetailList(model)[1];
            Assert.Equal("Cash", second.KT_Description);
            Assert.Equal("Assets", second.G_Description);
            Assert.Equal("1403/01/05", second.D_Date);
            // An open document lists D_Finalized as an empty string.
            Assert.Equal("", second.D_Finalized);
        }

        [Fact]
        public void RowNumberPastTheLast_IsRefused()
        {
            Rows("a", "b");
            // With two rows, row 3 is refused by insert, update, destroy and copy, and move
            // refuses target 3; nothing in the document changes.
            Assert.StartsWith("err,", Row(Insert, 3, "x"));
            Assert.StartsWith("err,", Row(Update, 3, "x"));
            Assert.StartsWith("err,خطای 161", At(3, "destroy"));
            Assert.StartsWith("err,", At(3, "copy", 2));
            Assert.Equal("err,شماره ردیف مقصد نباید از تعداد ردیفها بیشتر باشد", At(1, "move", 3));
            Assert.Equal("1a,2b", Listed());
        }

        [Fact]
        public void FinalizedDocument_KeepsItsRows()
        {
            Rows("a", "b");
            // Marks every document of the company finalized directly in the table.
            fixture.Execute("UPDATE AccDocument SET D_Finalized = 1 WHERE FK_Company = @p0", model.CurrentCompanyId);
            string finalized = "err,این سند قطعی شده";
            // Every writing call answers with the same finalized-document message prefix.
            Assert.StartsWith(finalized, Row(Add, 3, "x"));
            Assert.StartsWith(finalized, Row(Update, 1, "x"));
            Assert.StartsWith(finalized, At(1, "destroy"));
            Assert.StartsWith(finalized, At(1, "copy", 2));
            Assert.StartsWith(finalized, At(2, "move", 1));
            model.saveChangeItemsHistory = new List<ChangeItemHistory> { new ChangeItemHistory { SourceValueOfField = "a", NewValueOfField = "z" } };
            Assert.StartsWith(finalized, coding.changeTextInDetailsDocDescriptions(model));
            // Reads still work on a finalized document, and its listing shows a non-empty
            // D_Finalized.
            Assert.Equal("2,2", coding.getLastNumberandCountRowOfDocument(model));
            Assert.NotEmpty(coding.ReportDocDetailList(model)[0].D_Finalized);
            Assert.Equal("1a,2b", Listed());
        }

        private CurrentCustomerActivityModel SecondSession()
        {
            // Logs in as the same holder again, but with a different HTTP session id, then
            // authorizes and points at the same document.
            CurrentCustomerActivityModel request = Sessions.Model(holder, new LoginDataNeeds());
            request.Id = holder.Username;
            request.CurrentSessionStr = holder.Password;
            request.CurrenthttpSession += "-other-browser";
            CurrentCustomerActivityModel second = Sessions.Model(holder, fixture.Client<ILogin2AccClient>("AccLogin").Login2Acc(request));
            // The altered HTTP session id is copied onto the new model; it is what sets this
            // session apart from the first.
            second.CurrenthttpSession = request.CurrenthttpSession;
            fixture.Client<IAccLogin>("AccLogin").AccAuthrize(second);
            second.CurrentDocumentNo = model.CurrentDocumentNo;
            return second;
        }

        /// <summary>
        /// The flag travels in rowCountOfDocument: 0 takes a lock and 1 frees it. An empty row
        /// locks the whole document, while a row number locks only that row.
        /// </summary>
        private string Lock(CurrentCustomerActivityModel session, int flag, string row = "")
        {
            session.rowCountOfDocument = flag;
            session.CurrentRowNo = row;
            return coding.SetLockedObject(session);
        }

        /// <summary>
        /// The tests expect "OK,OK" when the object is free or held by the caller, and "OK,False"
        /// when another session holds it.
        /// </summary>
        private string Locked(CurrentCustomerActivityModel session, string row = "")
        {
            session.CurrentRowNo = row;
            return coding.IsLockedObjectOrNot(session);
        }

        [Fact]
        public void DocumentLock_IsHeldByItsSessionAndRefusedToAnotherUntilFreedOrLoggedOut()
        {
            CurrentCustomerActivityModel second = SecondSession();
            Assert.Equal("OK,OK", Locked(model));
            Assert.Equal("OK,OK", Lock(model, 0));
            // Taking a lock already held by this session answers "OK,NOTHING".
            Assert.Equal("OK,NOTHING", Lock(model, 0));
            Assert.Equal("OK,OK", Locked(model));
            Assert.Equal("OK,False", Locked(second));
            // The second session can neither take the lock nor free it.
            Assert.Equal("FALSE,FALSE", Lock(second, 0));
            Assert.Equal("FALSE,FALSE,FALSE", Lock(second, 1));
            Assert.Equal("OK,OK,OK", Lock(model, 1));
            // Freeing a lock that is no longer held answers "FALSE,FALSE,NOTHING".
            Assert.Equal("FALSE,FALSE,NOTHING", Lock(model, 1));
            Assert.Equal("OK,OK", Lock(second, 0));
            // Logging the second session out frees its lock, so the first can take it again.
            Assert.True(fixture.Client<IAccLogin>("AccLogin").AccAuthrizedLogOut(second));
            Assert.Equal("OK,OK", Lock(model, 0));
        }

        [Fact]
        public void RowLock_KeepsOtherRowsFreeButNotTheWholeDocument()
        {
            Rows("a", "b");
            CurrentCustomerActivityModel second = SecondSession();
            Assert.Equal("OK,OK", Lock(model, 0, "1"));
            // Row 1 is held by the first session, but row 2 stays free for the second.
            Assert.Equal("OK,False", Locked(second, "1"));
            Assert.Equal("OK,OK", Locked(second, "2"));
            Assert.Equal("OK,OK", Lock(second, 0, "2"));
            // A row held by the first session keeps the second from locking the whole document.
            Assert.Equal("FALSE,FALSE", Lock(second, 0));
            Assert.Equal("OK,OK,OK", Lock(model, 1, "1"));
            Assert.Equal("OK,OK", Lock(second, 0, "1"));
        }

        [Fact]
        public void RecordLock_IsHeldByItsUserAndRefusedToAnother()
        {
            // An empty document number locks a record instead: the table name comes from FK_Group
            // and the key from KT_Code.
            model.CurrentDocumentNo = "";
            model.CodingConditionParameterItem = new CodingParameters { FK_Group = "AccKolTitle", KT_Code = "11", MT_Code = "", TT_Code = "" };
            Assert.Equal("OK,OK", Lock(model, 0));
            Assert.Equal("OK,NOTHING", Lock(model, 0));
            Assert.Equal("OK,OK", Locked(model));
            model.CodingConditionParameterItem.MT_Code = null;
            // With MT_Code null instead of empty the check answers "False,False", yet freeing with
            // null succeeds below.
            Assert.Equal("False,False", Locked(model));
            Assert.Equal("OK,OK,OK", Lock(model, 1));
            model.CodingConditionParameterItem.MT_Code = "";
            Assert.Equal("FALSE,FALSE,NOTHING", Lock(model, 1));
            // A lock held by another user is written directly into ListOfLockedObject; it is
            // reported as held by someone else and refuses this user's lock.
            fixture.Execute("INSERT INTO ListOfLockedObject (FK_Company, FK_FinanceYear, TableName, Key1, U_Code) VALUES (@p0, @p1, N'AccKolTitle', N'11', N'other')", model.CurrentCompanyId, model.CurrentFinanceYear);
            Assert.Equal("OK,False", Locked(model));
            Assert.Equal("FALSE,FALSE", Lock(model, 0));
        }
    }
}
