/*
 * Exercises the host's AccCoding endpoint through a fixture client, with a signed-in model whose
 * company and finance year scope every query. Helpers write groups, Kol, Moeen and Tafzili titles
 * and documents straight into the tables with parameterised SQL, each row stamped with the model's
 * company, and also with the finance year for titles and documents. The facts then call the
 * service and compare its answers with those rows. Chart builds the titles, and Documents builds
 * the chart plus two balanced documents. The review facts derive their expected sums from these
 * documents, and InFebruary narrows the date window.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using AccAllService.Models.Coding;
using Kendo.Mvc.UI;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Account groups, the chart of accounts and the balance reviews of AccCoding, through the
    /// host's endpoint, on a session made by sign-up and AccAuthrize. The Kol, Moeen and Tafzili
    /// titles and the documents are inserted with SQL: no operation here creates them.
    /// </summary>
    [Collection("services")]
    public class CodingTests
    {
        private readonly ServiceFixture fixture;
        private readonly IAccCoding coding;
        private readonly CurrentCustomerActivityModel model;

        /// <summary>
        /// xUnit makes a new instance for each fact, so each fact gets its own authorized session;
        /// the date bounds are emptied, and with them the reviews sum both documents until
        /// InFebruary sets a window.
        /// </summary>
        public CodingTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            coding = fixture.Client<IAccCoding>("AccCoding");
            model = Sessions.Authorized(fixture);
            model.DateConditionParameterItem.FromPersianDate = "";
            model.DateConditionParameterItem.ToPersianDate = "";
        }

        /// <summary>
        /// Only the codes of the session's company are returned, in the order the database sorts
        /// them.
        /// </summary>
        private string[] GroupCodes()
        {
            return fixture.Query("SELECT G_Code FROM AccGroup WHERE FK_Company = @p0 ORDER BY G_Code", model.CurrentCompanyId)
                .Rows.Cast<DataRow>().Select(row => (string)row["G_Code"]).ToArray();
        }

        private void Group(string code, string description)
        {
            fixture.Execute("INSERT INTO AccGroup (G_Code, G_Description, FK_Company) VALUES (@p0, @p1, @p2)", code, description, model.CurrentCompanyId);
        }

        private void Title(string table, string columns, params object[] values)
        {
            string parameters = string.Join(", ", values.Select((v, i) => "@p" + i));
            fixture.Execute("INSERT INTO " + table + " (" + columns + ", FK_FinanceYear, FK_Company) VALUES (" + parameters + ", @p" + values.Length + ", @p" + (values.Length + 1) + ")",
                values.Concat(new object[] { model.CurrentFinanceYear, model.CurrentCompanyId }).ToArray());
        }

        /// <summary>
        /// Group 01 with Kol 1 (Moeen 01 with Tafzili 001; Moeen 02 with Tafzili 001 and 002), and
        /// group 02 with Kol 2 (Moeen 01 with Tafzili 001).
        /// </summary>
        private void Chart()
        {
            Group("01", "دارایی ها");
            Group("02", "ندارد");
            Title("AccKolTitle", "KT_Code, KT_Description, FK_Group, KT_Type", "1", "دارایی های جاری", "01", 1);
            Title("AccKolTitle", "KT_Code, KT_Description, FK_Group, KT_Type", "2", "بدهی های جاری", "02", 2);
            Title("AccMoeenTitle", "FK_KolTitle, MT_Code, MT_Description, MT_Type", "1", "01", "صندوق", 1);
            Title("AccMoeenTitle", "FK_KolTitle, MT_Code, MT_Description, MT_Type", "1", "02", "بانک", 1);
            Title("AccMoeenTitle", "FK_KolTitle, MT_Code, MT_Description, MT_Type", "2", "01", "حساب های پرداختنی", 2);
            Title("AccTafziliTitle", "FK_KolTitle, FK_MoeenTitle, TT_Code, TT_Description", "1", "01", "001", "صندوق مرکزی");
            Title("AccTafziliTitle", "FK_KolTitle, FK_MoeenTitle, TT_Code, TT_Description", "1", "02", "001", "بانک ملی");
            Title("AccTafziliTitle", "FK_KolTitle, FK_MoeenTitle, TT_Code, TT_Description", "1", "02", "002", "بانک ملت");
            Title("AccTafziliTitle", "FK_KolTitle, FK_MoeenTitle, TT_Code, TT_Description", "2", "01", "001", "شرکت نمونه");
        }

        /// <summary>
        /// The chart, and two documents: 00001 of 1403/01/10 and 00002 of 1403/02/15.
        /// </summary>
        private void Documents()
        {
            Chart();
            Document("00001", "1403/01/10",
                new object[] { "1", "01", "001", 1000, 0 },
                new object[] { "1", "02", "001", 0, 400 },
                new object[] { "2", "01", "001", 0, 600 });
            Document("00002", "1403/02/15",
                new object[] { "1", "02", "002", 300, 0 },
                new object[] { "1", "02", "001", 200, 0 },
                new object[] { "2", "01", "001", 0, 500 });
        }

        /// <summary>
        /// Each row array holds Kol, Moeen and Tafzili codes, then debit and credit; details point
        /// at their document by its number and are numbered from 1.
        /// </summary>
        private void Document(string number, string date, params object[][] rows)
        {
            fixture.Execute("INSERT INTO AccDocument (D_No, D_Date, FK_FinanceYear, FK_Company) VALUES (@p0, @p1, @p2, @p3)",
                number, date, model.CurrentFinanceYear, model.CurrentCompanyId);
            for (int i = 0; i < rows.Length; i++)
                fixture.Execute("INSERT INTO AccDocumentDetail (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, DD_Debit, DD_Credit, FK_FinanceYear, FK_Company) " +
                                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    number, i + 1, rows[i][0], rows[i][1], rows[i][2], rows[i][3], rows[i][4], model.CurrentFinanceYear, model.CurrentCompanyId);
        }

        private void InFebruary()
        {
            model.DateConditionParameterItem.FromPersianDate = "1403/02/01";
            model.DateConditionParameterItem.ToPersianDate = "1403/02/31";
        }

        /// <summary>
        /// The six figures are joined in the order the review assertions spell them: period debit
        /// and credit, the balance left after netting them as debit or credit, rows, documents.
        /// </summary>
        private static string Sums(long debit, long credit, long totalDebit, long totalCredit, int rows, int documents)
        {
            return debit + "," + credit + "," + totalDebit + "," + totalCredit + "," + rows + "," + documents;
        }

        [Fact]
        public void AccGroupCreate_GivesTheCodeTheSqlPicks()
        {
            model.CodingConditionParameterItem.KT_Description = "گروه";

            // The assertions expect the first two codes to be 00 and 01, and then the code after
            // the highest one: 09 is followed by 10, and 99 by "9:" and "9;", the characters that
            // come after '9', not by a three-digit code.
            Assert.True(coding.AccGroupCreate(model));
            Assert.True(coding.AccGroupCreate(model));
            Assert.Equal(new[] { "00", "01" }, GroupCodes());

            Group("09", "نه");
            Assert.True(coding.AccGroupCreate(model));
            Assert.Equal(new[] { "00", "01", "09", "10" }, GroupCodes());

            Group("99", "نود و نه");
            Assert.True(coding.AccGroupCreate(model));
            Assert.True(coding.AccGroupCreate(model));
            // The codes are sorted ordinally, where ':' and ';' come after the digits, so the
            // check does not depend on the order the database returns.
            Assert.Equal(new[] { "00", "01", "09", "10", "99", "9:", "9;" }, GroupCodes().OrderBy(c => c, System.StringComparer.Ordinal));
        }

        [Fact]
        public void AccGroupUpdate_RenamesTheGroupOfTheCode()
        {
            Group("00", "old");
            model.CodingConditionParameterItem.FK_Group = "00";
            model.CodingConditionParameterItem.KT_Description = "تازه";

            Assert.True(coding.AccGroupUpdate(model));
            Assert.Equal("تازه", fixture.Query("SELECT G_Description FROM AccGroup WHERE FK_Company = @p0 AND G_Code = N'00'", model.CurrentCompanyId).Rows[0][0]);
            model.CodingConditionParameterItem.FK_Group = "05";
            // A code that has no group in the company makes the update return false.
            Assert.False(coding.AccGroupUpdate(model));
        }

        [Fact]
        public void AccGroupDestroy_DeletesTheGroupOfTheCode()
        {
            Group("00", "a");
            Group("01", "b");
            model.CodingConditionParameterItem.FK_Group = "00";

            Assert.True(coding.AccGroupDestroy(model));
            Assert.Equal(new[] { "01" }, GroupCodes());
            // A second delete of the same code finds nothing and returns false.
            Assert.False(coding.AccGroupDestroy(model));

            // Neither a company the session is not open on nor a session that has ended deletes a group.
            string own = model.CurrentCompanyId;
            // A second authorized session supplies another company id; this session is not open on
            // that company, so deleting that company's group 01 must fail.
            model.CurrentCompanyId = Sessions.Authorized(fixture).CurrentCompanyId;
            Group("01", "c");
            model.CodingConditionParameterItem.FK_Group = "01";
            Assert.False(coding.AccGroupDestroy(model));
            Assert.Equal(new[] { "01" }, GroupCodes());
            model.CurrentCompanyId = own;
            // After log-out, the own company's group 01 is still there, so the ended session
            // cannot delete it.
            Assert.True(fixture.Client<IAccLogin>("AccLogin").AccAuthrizedLogOut(model));
            Assert.False(coding.AccGroupDestroy(model));
            Assert.Equal(new[] { "01" }, GroupCodes());
        }

        [Fact]
        public void FilterTreeeViewInAllDb_FindsTitlesByDescriptionUnderTheirParents()
        {
            Chart();
            // The search text goes in CurrentRowNo; only Moeen 02 of Kol 1 and its two Tafzilis
            // carry it, so a single Kol node is expected.
            model.CurrentRowNo = "بانک";

            List<TreeViewItemModel> tree = coding.filterTreeeViewInAllDb(model);

            TreeViewItemModel kol = Assert.Single(tree);
            Assert.Equal("1", kol.Id);
            Assert.Equal("1 - دارایی های جاری , شرح گروه : دارایی ها", kol.Text);
            TreeViewItemModel moeen = Assert.Single(kol.Items);
            // Node ids join the parent codes: Kol 1 and Moeen 02 give 102, and Tafzili 001 under
            // them gives 102001.
            Assert.Equal("102", moeen.Id);
            Assert.Equal("02 - بانک", moeen.Text);
            Assert.Equal(new[] { "102001:001 - بانک ملی", "102002:002 - بانک ملت" }, moeen.Items.Select(t => t.Id + ":" + t.Text));

            // This text matches both Kol descriptions, and both Kols come back with no children;
            // the text of Kol 2 has no group part.
            model.CurrentRowNo = "جاری";
            Assert.Equal(new[] { "1:1 - دارایی های جاری , شرح گروه : دارایی ها:0", "2:2 - بدهی های جاری:0" },
                coding.filterTreeeViewInAllDb(model).Select(t => t.Id + ":" + t.Text + ":" + t.Items.Count));
        }

        [Fact]
        public void FilterTreeeViewInAllDb_AnswersNullWhenNothingMatches()
        {
            Chart();
            model.CurrentRowNo = "انبار";

            // When nothing matches the answer is null, not an empty list.
            Assert.Null(coding.filterTreeeViewInAllDb(model));
        }

        [Fact]
        public void ListKolTitel_ListsTheKolsWithTheirGroupAndMoeenCount()
        {
            Chart();

            // The last figure counts each Kol's Moeens: Kol 1 has Moeens 01 and 02, and Kol 2 has
            // Moeen 01.
            Assert.Equal(new[] { "1,دارایی های جاری,01,دارایی ها,1,2", "2,بدهی های جاری,02,ندارد,2,1" },
                coding.ListKolTitel(model).Select(k => string.Join(",", k.KT_Code, k.KT_Description, k.FK_Group, k.G_Description, k.KT_Type, k.hasChildren)));
        }

        [Fact]
        public void ListMoeenTitel_ListsTheMoeensOfAllKolsOrOfOne()
        {
            Chart();
            // An empty Kol code lists the Moeens of every Kol; the last figure is each Moeen's
            // Tafzili count.
            model.CodingConditionParameterItem.KT_Code = "";

            Assert.Equal(new[] { "1,01,صندوق,1,1", "1,02,بانک,1,2", "2,01,حساب های پرداختنی,2,1" },
                coding.ListMoeenTitel(model).Select(m => string.Join(",", m.FK_KolTitle, m.MT_Code, m.MT_Description, m.MT_Type, m.hasChildren)));
            model.CodingConditionParameterItem.KT_Code = "2";
            Assert.Equal("01", Assert.Single(coding.ListMoeenTitel(model)).MT_Code);
        }

        [Fact]
        public void ListTafziliTitel_ListsTheTafzilisOfAllOfAKolOrOfAMoeen()
        {
            Chart();
            model.CodingConditionParameterItem.KT_Code = "";
            model.CodingConditionParameterItem.MT_Code = "";

            Assert.Equal(new[] { "1,01,001,صندوق مرکزی", "1,02,001,بانک ملی", "1,02,002,بانک ملت", "2,01,001,شرکت نمونه" },
                coding.ListTafziliTitel(model).Select(t => string.Join(",", t.FK_KolTitle, t.FK_MoeenTitle, t.TT_Code, t.TT_Description)));
            model.CodingConditionParameterItem.KT_Code = "1";
            // A Kol code on its own gives Kol 1's three Tafzilis, across both of its Moeens.
            Assert.Equal(3, coding.ListTafziliTitel(model).Count);
            model.CodingConditionParameterItem.MT_Code = "02";
            Assert.Equal(new[] { "001", "002" }, coding.ListTafziliTitel(model).Select(t => t.TT_Code));
        }

        [Fact]
        public void ReviewForKol_SumsTheRowsOfEachKolOverTheDocuments()
        {
            Documents();

            // Kol 1 takes debits 1000, 300 and 200 (1500) and credit 400, which nets to a debit of
            // 1100 over four rows in two documents; Kol 2 takes credits 600 and 500 (1100) over
            // two rows.
            Assert.Equal(new[] { "1,دارایی های جاری:1500,400,1100,0,4,2", "2,بدهی های جاری:0,1100,0,1100,2,2" },
                coding.ReviewForKol(model).Select(k => k.KT_Code + "," + k.KT_Description + ":" + Sums(k.SumDocDebit, k.SumDocCredit, k.TotalDebit, k.TotalCredit, k.CountOfRows, k.CountOfDocNo)));
            // The dates narrow the sums; the count of documents covers the whole year.
            InFebruary();
            // In February only document 00002 counts: Kol 1 has debits 300 and 200, and Kol 2 has
            // credit 500.
            Assert.Equal(new[] { "1:500,0,500,0,2,2", "2:0,500,0,500,1,2" },
                coding.ReviewForKol(model).Select(k => k.KT_Code + ":" + Sums(k.SumDocDebit, k.SumDocCredit, k.TotalDebit, k.TotalCredit, k.CountOfRows, k.CountOfDocNo)));
        }

        [Fact]
        public void ReviewForMoeen_SumsTheRowsOfEachMoeenOfTheKol()
        {
            Documents();
            model.CodingConditionParameterItem.KT_Code = "1";

            // Moeen 01 has a single debit of 1000; Moeen 02 has debits 300 and 200 and credit 400,
            // which leaves a net debit of 100 over three rows in two documents.
            Assert.Equal(new[] { "1,01,صندوق:1000,0,1000,0,1,1", "1,02,بانک:500,400,100,0,3,2" },
                coding.ReviewForMoeen(model).Select(m => m.FK_KolTitle + "," + m.MT_Code + "," + m.MT_Description + ":" + Sums(m.SumDocDebit, m.SumDocCredit, m.TotalDebit, m.TotalCredit, m.CountOfRows, m.CountOfDocNo)));
            InFebruary();
            // Moeen 01 has no February rows, so it drops out of the list.
            Assert.Equal(new[] { "02:500,0,500,0,2,2" },
                coding.ReviewForMoeen(model).Select(m => m.MT_Code + ":" + Sums(m.SumDocDebit, m.SumDocCredit, m.TotalDebit, m.TotalCredit, m.CountOfRows, m.CountOfDocNo)));
        }

        [Fact]
        public void ReviewForTafzili_SumsTheRowsOfEachTafziliOfTheMoeen()
        {
            Documents();
            model.CodingConditionParameterItem.KT_Code = "1";
            model.CodingConditionParameterItem.MT_Code = "02";

            // Tafzili 001 of Moeen 02 has debit 200 and credit 400, a net credit of 200; Tafzili
            // 002 has the one debit of 300.
            Assert.Equal(new[] { "1,02,001,بانک ملی:200,400,0,200,2,2", "1,02,002,بانک ملت:300,0,300,0,1,1" },
                coding.ReviewForTafzili(model).Select(t => t.FK_KolTitle + "," + t.FK_MoeenTitle + "," + t.TT_Code + "," + t.TT_Description + ":" + Sums(t.SumDocDebit, t.SumDocCredit, t.TotalDebit, t.TotalCredit, t.CountOfRows, t.CountOfDocNo)));
            InFebruary();
            // In February, Tafzili 001 keeps only its 200 debit yet still counts two documents,
            // while 002 keeps its one row.
            Assert.Equal(new[] { "001:200,0,200,0,1,2", "002:300,0,300,0,1,1" },
                coding.ReviewForTafzili(model).Select(t => t.TT_Code + ":" + Sums(t.SumDocDebit, t.SumDocCredit, t.TotalDebit, t.TotalCredit, t.CountOfRows, t.CountOfDocNo)));
        }
    }
}
