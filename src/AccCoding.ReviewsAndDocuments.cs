/*
 * Implements account review reports and document header operations, each entry point taking a
 * CurrentCustomerActivityModel. Every method first calls c2db.CheckRequest and returns null when
 * it yields zero or less. It then builds one SQL string with request values passed through
 * SqlText, and runs it through c2db.ExecuteReaderSqlStr for reads or c2db.AlterValue for writes.
 * The two review methods total debit and credit per account under a chosen parent code, optionally
 * bounded by document dates, and map the rows to view models. Most document methods first consult
 * c2db.IsDocNumberValid, whose negative codes become comma-separated "status,message" replies,
 * before they update, delete or report on a document keyed by number, finance year and company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using System.Data.SqlClient;
using Acc4Service.Core;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using MD.PersianDateTime;

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {  

        #region ReviewForMoeen
        /// <summary>
        /// Totals the debit and credit of detail rows for each MT_Code under the requested KT_Code,
        /// in the current company and finance year. It returns null when the request is rejected,
        /// when no row matches or when the table reports errors, so a caller cannot tell an empty
        /// report from a failure.
        /// </summary>
        public List<ReviewMoeenViewModel> ReviewForMoeen(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            // The out user code is not used here. Only the sign of the returned id matters: zero
            // or a negative value ends the call with null before any SQL runs.
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            // Each date bound is added only when its trimmed text is non-empty, and it is compared
            // as text against D_Date, so a blank FromPersianDate leaves the start of the range
            // open. Both date properties must be non-null, because Trim is called on them.
            string SQL;
            SQL = "";
            // TotalDebit and TotalCredit put the net balance on the larger side: debits 500 and
            // credits 200 give TotalDebit 300 and TotalCredit 0, and equal sums give 0 on both.
            // CountOfRows counts detail rows per account. CountOfDocNo comes from DocumentCounter,
            // which reduces details to one row per document and account and pairs every
            // AccDocument row of the year with them. Its outer GROUP BY then folds the repeated
            // counts into the number of distinct documents using the account, counted over the
            // whole year regardless of the date bounds. Only documents whose D_Date lies inside
            // the FinanceYear range are summed.
            SQL += " SELECT " +
                    "\tAccMoeenTitle.FK_KolTitle, AccMoeenTitle.MT_Code, AccMoeenTitle.MT_Description, SUM(AccDocumentDetail.DD_Debit) AS SumDocDebit, SUM(AccDocumentDetail.DD_Credit) AS SumDocCredit,    " +
                    "\tCASE WHEN SUM(AccDocumentDetail.DD_Debit) > SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Debit) - SUM(AccDocumentDetail.DD_Credit) ELSE 0 END AS TotalDebit,   " +
                    "\tCASE WHEN SUM(AccDocumentDetail.DD_Debit) < SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Credit) - SUM(AccDocumentDetail.DD_Debit) ELSE 0 END AS TotalCredit,   " +
                    "\tCOUNT(AccDocumentDetail.FK_Document) AS CountOfRows, DocumentCounter.CountOfDocNo" +
                    " FROM   AccDocument INNER JOIN" +
                    "\tAccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND" +
                    "\tAccDocument.FK_Company = AccDocumentDetail.FK_Company INNER JOIN" +
                    "\tFinanceYear ON AccDocument.FK_FinanceYear = FinanceYear.FY_Code AND AccDocument.FK_Company = FinanceYear.FK_Company AND AccDocument.D_Date >= FinanceYear.FY_FromDate AND" +
                    "\tAccDocument.D_Date <= FinanceYear.FY_ToDate INNER JOIN" +
                    "\t\t(SELECT    CountOfDocNo, FK_KolTitle, FK_MoeenTitle, FK_FinanceYear, FK_Company" +
                    "\t\t\tFROM    (SELECT COUNT(t.FK_Document) AS CountOfDocNo, t.FK_KolTitle, t.FK_MoeenTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company" +
                    "\t\t\t\t  FROM\tAccDocument AS AccDocument_1 INNER JOIN" +
                    "\t\t\t\t\t\t(SELECT        FK_Document, FK_KolTitle, FK_MoeenTitle, FK_Company, FK_FinanceYear" +
                    "\t\t\t\t\t\t\tFROM            AccDocumentDetail AS AccDocumentDetail_1" +
                    "\t\t\t\t\t\t\tGROUP BY FK_KolTitle, FK_MoeenTitle, FK_Document, FK_Company, FK_FinanceYear) AS t ON AccDocument_1.FK_Company = t.FK_Company AND" +
                    "\t\t\t\t\t\tAccDocument_1.FK_FinanceYear = t.FK_FinanceYear" +
                    "\t\t\t\tGROUP BY AccDocument_1.D_No, t.FK_KolTitle, t.FK_MoeenTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company) AS kolUsed" +
                    "\t\t\tGROUP BY CountOfDocNo, FK_KolTitle, FK_MoeenTitle, FK_FinanceYear, FK_Company) AS DocumentCounter ON AccDocumentDetail.FK_Company = DocumentCounter.FK_Company AND" +
                    "\tAccDocumentDetail.FK_FinanceYear = DocumentCounter.FK_FinanceYear AND AccDocumentDetail.FK_KolTitle = DocumentCounter.FK_KolTitle AND" +
                    "\tAccDocumentDetail.FK_MoeenTitle = DocumentCounter.FK_MoeenTitle INNER JOIN" +
                    "\tAccMoeenTitle ON AccDocumentDetail.FK_Company = AccMoeenTitle.FK_Company AND AccDocumentDetail.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND" +
                    "\tAccDocumentDetail.FK_MoeenTitle = AccMoeenTitle.MT_Code AND AccDocumentDetail.FK_KolTitle = AccMoeenTitle.FK_KolTitle " +
                    " WHERE (AccMoeenTitle.FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND (AccMoeenTitle.FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (AccMoeenTitle.FK_KolTitle = N'" + SqlText(bCCAM.CodingConditionParameterItem.KT_Code) + "')" +
                        " " + (bCCAM.DateConditionParameterItem.FromPersianDate.Trim() == ""
                        ? ""
                        : " And ( AccDocument.D_Date >='" + SqlText(bCCAM.DateConditionParameterItem.FromPersianDate.Trim()) + "') "
                        ) + (bCCAM.DateConditionParameterItem.ToPersianDate.Trim() == ""
                        ? ""
                        : " And ( AccDocument.D_Date <='" + SqlText(bCCAM.DateConditionParameterItem.ToPersianDate.Trim()) + "') "
                        ) + "" +
                             " GROUP BY DocumentCounter.CountOfDocNo, AccMoeenTitle.MT_Description, AccMoeenTitle.MT_Code, AccMoeenTitle.FK_KolTitle" +
                             " ORDER BY AccMoeenTitle.MT_Code" +
                             "";

                // The DataTable belongs to this method, which disposes it on both the early-null
                // path and the normal path.
                DataTable tbl = c2db.ExecuteReaderSqlStr(SQL);

                if (tbl.Rows.Count <= 0 || tbl.HasErrors == true) { tbl.Dispose(); return null; }

                List<ReviewMoeenViewModel> cList = new List<ReviewMoeenViewModel>();
                foreach (DataRow dr in tbl.Rows)
                {
                    ReviewMoeenViewModel cSource = new ReviewMoeenViewModel();
                    cSource.FK_KolTitle = dr["FK_KolTitle"].ToString();
                    cSource.MT_Code = dr["MT_Code"].ToString();
                    cSource.MT_Description = dr["MT_Description"].ToString();
                    // Each value is parsed from its ToString text, so a DBNull column would give
                    // an empty string and make long.Parse throw FormatException.
                    cSource.SumDocDebit = long.Parse(dr["SumDocDebit"].ToString());
                    cSource.SumDocCredit = long.Parse(dr["SumDocCredit"].ToString());
                    cSource.TotalDebit = long.Parse(dr["TotalDebit"].ToString());
                    cSource.TotalCredit = long.Parse(dr["TotalCredit"].ToString());
                    cSource.CountOfRows = int.Parse(dr["CountOfRows"].ToString());
                    cSource.CountOfDocNo = int.Parse(dr["CountOfDocNo"].ToString());
                    cList.Add(cSource);
                }
                tbl.Dispose();
                return cList;

        }
        #endregion

        #region ReviewForTafzili
        /// <summary>
        /// Produces the same report one level down. It totals per TT_Code within the requested
        /// KT_Code and MT_Code pair, and returns null for rejection, no rows or table errors.
        /// </summary>
        public List<ReviewTafziliViewModel> ReviewForTafzili(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            // Date bounds follow the same rule as in ReviewForMoeen: each is appended only when
            // its trimmed text is non-empty.
            string SQL;
            SQL = "";
            // The statement mirrors ReviewForMoeen with FK_TafziliTitle added to every grouping
            // and join key. CountOfDocNo therefore counts distinct documents per third-level
            // account over the whole year. The net split works the same way: debits 80 and credits
            // 120 give TotalDebit 0 and TotalCredit 40. Both KT_Code and MT_Code of
            // CodingConditionParameterItem must be set, because each becomes an equality
            // condition.
            SQL += " SELECT         AccTafziliTitle.FK_KolTitle, AccTafziliTitle.FK_MoeenTitle, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description, SUM(AccDocumentDetail.DD_Debit) AS SumDocDebit, SUM(AccDocumentDetail.DD_Credit) AS SumDocCredit, " +
                            "     CASE WHEN SUM(AccDocumentDetail.DD_Debit) > SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Debit) - SUM(AccDocumentDetail.DD_Credit) ELSE 0 END AS TotalDebit, " +
                            "     CASE WHEN SUM(AccDocumentDetail.DD_Debit) < SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Credit) - SUM(AccDocumentDetail.DD_Debit) ELSE 0 END AS TotalCredit, " +
                            "     COUNT(AccDocumentDetail.FK_Document) AS CountOfRows, DocumentCounter.CountOfDocNo " +
                            "        FROM            AccDocument INNER JOIN " +
                            "     AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND " +
                            "     AccDocument.FK_Company = AccDocumentDetail.FK_Company INNER JOIN " +
                            "     FinanceYear ON AccDocument.FK_FinanceYear = FinanceYear.FY_Code AND AccDocument.FK_Company = FinanceYear.FK_Company AND AccDocument.D_Date >= FinanceYear.FY_FromDate AND " +
                            "     AccDocument.D_Date <= FinanceYear.FY_ToDate INNER JOIN " +
                            "    	(SELECT CountOfDocNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_FinanceYear, FK_Company " +
                            "    	FROM    (SELECT COUNT(t.FK_Document) AS CountOfDocNo, t.FK_KolTitle, t.FK_MoeenTitle, t.FK_TafziliTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company " +
                            "    	         FROM    AccDocument AS AccDocument_1 INNER JOIN " +
                            "                             (SELECT        FK_Document, FK_KolTitle, FK_TafziliTitle, FK_MoeenTitle, FK_Company, FK_FinanceYear " +
                            "                                    FROM            AccDocumentDetail AS AccDocumentDetail_1 " +
                            "                                    GROUP BY FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_Document, FK_Company, FK_FinanceYear) AS t ON AccDocument_1.FK_Company = t.FK_Company AND " +
                            "                                    AccDocument_1.FK_FinanceYear = t.FK_FinanceYear " +
                            "                              GROUP BY AccDocument_1.D_No, t.FK_KolTitle, t.FK_MoeenTitle, t.FK_TafziliTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company) AS kolUsed " +
                            "            GROUP BY CountOfDocNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_FinanceYear, FK_Company) AS DocumentCounter ON AccDocumentDetail.FK_Company = DocumentCounter.FK_Company AND " +
                            "     AccDocumentDetail.FK_FinanceYear = DocumentCounter.FK_FinanceYear AND AccDocumentDetail.FK_KolTitle = DocumentCounter.FK_KolTitle AND AccDocumentDetail.FK_MoeenTitle = DocumentCounter.FK_MoeenTitle AND " +
                            "     AccDocumentDetail.FK_TafziliTitle = DocumentCounter.FK_TafziliTitle INNER JOIN " +
                            "     AccTafziliTitle ON AccDocumentDetail.FK_Company = AccTafziliTitle.FK_Company AND AccDocumentDetail.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND AccDocumentDetail.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND " +
                            "     AccDocumentDetail.FK_MoeenTitle = AccTafziliTitle.FK_MoeenTitle AND AccDocumentDetail.FK_TafziliTitle = AccTafziliTitle.TT_Code " +
                            " WHERE (AccTafziliTitle.FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND (AccTafziliTitle.FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (AccTafziliTitle.FK_KolTitle = N'" + SqlText(bCCAM.CodingConditionParameterItem.KT_Code) + "')	AND (AccTafziliTitle.FK_MoeenTitle = N'" + SqlText(bCCAM.CodingConditionParameterItem.MT_Code) + "') " +
                            " " + (bCCAM.DateConditionParameterItem.FromPersianDate.Trim() == ""
                                        ? ""
                                        : " And ( AccDocument.D_Date >='" + SqlText(bCCAM.DateConditionParameterItem.FromPersianDate.Trim()) + "') "
                                        ) + (bCCAM.DateConditionParameterItem.ToPersianDate.Trim() == ""
                                        ? ""
                                        : " And ( AccDocument.D_Date <='" + SqlText(bCCAM.DateConditionParameterItem.ToPersianDate.Trim()) + "') "
                                        ) + "" +
                            " GROUP BY DocumentCounter.CountOfDocNo, AccTafziliTitle.FK_KolTitle, AccTafziliTitle.FK_MoeenTitle, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description " +
                            " ORDER BY AccTafziliTitle.TT_Code " +
                            "";

            // The table is disposed on every exit below.
            DataTable tbl = c2db.ExecuteReaderSqlStr(SQL);

            if (tbl.Rows.Count <= 0 || tbl.HasErrors == true) { tbl.Dispose(); return null; }

            List<ReviewTafziliViewModel> cList = new List<ReviewTafziliViewModel>();
            foreach (DataRow dr in tbl.Rows)
            {
                ReviewTafziliViewModel cSource = new ReviewTafziliViewModel();
                cSource.FK_KolTitle = dr["FK_KolTitle"].ToString();
                cSource.FK_MoeenTitle = dr["FK_MoeenTitle"].ToString();
                cSource.TT_Code = dr["TT_Code"].ToString();
                cSource.TT_Description = dr["TT_Description"].ToString();
                // These parses need non-NULL numeric text in each column, as in ReviewForMoeen.
                cSource.SumDocDebit = long.Parse(dr["SumDocDebit"].ToString());
                cSource.SumDocCredit = long.Parse(dr["SumDocCredit"].ToString());
                cSource.TotalDebit = long.Parse(dr["TotalDebit"].ToString());
                cSource.TotalCredit = long.Parse(dr["TotalCredit"].ToString());
                cSource.CountOfRows = int.Parse(dr["CountOfRows"].ToString());
                cSource.CountOfDocNo = int.Parse(dr["CountOfDocNo"].ToString());
                cList.Add(cSource);
            }
            tbl.Dispose();
            return cList;
        }
        #endregion

        #region GetDocsListCode
        /// <summary>
        /// Lists the current year's documents as value/text pairs, with D_No as the value.
        /// CheckRequest's out value is the user code. The result is limited to rows where that user belongs to
        /// this company and year, and the company belongs to the holder id CheckRequest returned.
        /// </summary>
        public List<AccSelectListItem> GetDocsListCode(CurrentCustomerActivityModel bCCAM)
        {
            // The list is created before the checks, but every failure path, including an empty
            // query result, returns null instead of this empty list.
            List<AccSelectListItem> docItems = new List<AccSelectListItem>();

            string currentUserCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out currentUserCode);
            if (currentHokmdarId <= 0) { return null; }

            string SQL;
            SQL = "";
            // The join with AccDocumentDetail keeps only documents that have at least one detail
            // row. Because each detail row repeats its document, the GROUP BY reduces the result
            // to one row per D_No, date and description.
            SQL += " Select AccDocument.D_No,AccDocument.D_Date,AccDocument.D_Description  " +
                   " From dbo.AccDocument INNER JOIN dbo.AccDocumentDetail ON AccDocumentDetail.FK_Document = AccDocument.D_No AND AccDocumentDetail.FK_FinanceYear = AccDocument.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccDocument.FK_Company " +
                   " INNER JOIN dbo.[User] ON[User].FK_Company = AccDocument.FK_Company AND[User].FK_FinanceYear = AccDocument.FK_FinanceYear INNER JOIN dbo.Company ON[User].FK_Company = dbo.Company.C_Code " +
                   " INNER JOIN dbo.HolderInfo ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN dbo.FinanceYear ON[User].FK_FinanceYear = dbo.FinanceYear.FY_Code " +
                   " WHERE dbo.FinanceYear.FY_Code = N'" + SqlText(bCCAM.CurrentFinanceYear) + "' AND company.C_Code = N'" + SqlText(bCCAM.CurrentCompanyId) + "' AND[USER].U_Code = N'" + SqlText(currentUserCode) + "' AND HolderInfo.ID_Holder = " + currentHokmdarId + " " +
                   " GROUP BY AccDocument.D_No,AccDocument.D_Date,AccDocument.D_Description " +
                   " ORDER BY AccDocument.D_No,AccDocument.D_Date ";
            DataTable tbl = c2db.ExecuteReaderSqlStr(SQL);

            if (tbl.Rows.Count <= 0 || tbl.HasErrors == true) { tbl.Dispose(); return null; }

            foreach (DataRow dr in tbl.Rows)
            {
                AccSelectListItem docItem = new AccSelectListItem();
                // The text joins the date and description after fixed labels. Both come from
                // ToString, so a NULL description becomes empty text.
                docItem.Value = dr["D_No"].ToString();
                docItem.Text = " تاریخ : " + dr["D_Date"].ToString() + " و به شرح : " + dr["D_Description"].ToString() + " ";
                docItems.Add(docItem);
            }
            tbl.Dispose();
            return docItems;
        }
        #endregion
        
        #region FirstStepCreateDoc
        //-----------------------------------------------------------------------
        public string FirstStepCreateDoc(CurrentCustomerActivityModel bCCAM)
        {

            // Inserts a new header row under CurrentDocumentNo. D_Finalized is set to 0 and the
            // caller's user code is stored as FK_UserExporter.
            string currentUserCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out currentUserCode);
            if (currentHokmdarId <= 0) { return null; }

            // The date is taken from the server clock on every call, but only the else branch uses
            // it.
            PersianDateTime currentDate = new PersianDateTime(DateTime.Now);
            int rowsAffected = 0;
            // The literal "NewDocument" in FK_Document selects the insert that takes date,
            // description and D_Include from the request's DocumentModel. Any other value inserts
            // a header with today's date, no description and D_Include 0.
            if (bCCAM.CurrentDocDetailsParameter.FK_Document == "NewDocument")
            {
                // D_Date passes through PersianToEnglish before storage. DocumentModel must be
                // non-null on this branch, because its properties are read directly.
                rowsAffected = c2db.AlterValue("INSERT INTO [dbo].[AccDocument] ([D_No],[D_Date],[D_Description],[D_Finalized],[FK_UserExporter],[D_Include],[FK_FinanceYear],[FK_Company])     " +
                                      "VALUES (N'" + SqlText(bCCAM.CurrentDocumentNo) + "',N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Date.PersianToEnglish()) + "',N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description) + "'" +
                                      ",0,N'" + SqlText(currentUserCode) + "','" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Include) + "',N'" + SqlText(bCCAM.CurrentFinanceYear) + "',N'" + SqlText(bCCAM.CurrentCompanyId) + "')");
            }
            else
            {
                rowsAffected = c2db.AlterValue("INSERT INTO [dbo].[AccDocument] ([D_No],[D_Date],[D_Finalized],[FK_UserExporter],[D_Include],[FK_FinanceYear],[FK_Company])     " +
                                      "VALUES (N'" + SqlText(bCCAM.CurrentDocumentNo) + "',N'" + currentDate.ToShortDateString().PersianToEnglish() + "',0,N'" + SqlText(currentUserCode) + "',0,N'" + SqlText(bCCAM.CurrentFinanceYear) + "',N'" + SqlText(bCCAM.CurrentCompanyId) + "')");
            }
            // Exactly one inserted row returns "Ok". Any other count returns "false", and a
            // rejected request has already returned null.
            if (rowsAffected != 1) return "false";
            return "Ok";

        }
        //-----------------------------------------------------------------------
        #endregion

        #region UpdateDocumentHeaderFields
        //-----------------------------------------------------------------------
        public string UpdateDocumentHeaderFields(CurrentCustomerActivityModel bCCAM)
        {

            // Rewrites date, description and D_Include of an existing header, after the shared
            // validity checks.
            string userCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            string docDate;
            // IsDocNumberValid codes -1, -2 and -3 each map to their own message, and any code
            // below -10000000 marks a finalized document that cannot be edited. docDate is not
            // used here. Negative codes outside these cases pass through to the update.
            int IsDocValid = c2db.IsDocNumberValid(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);
            if (IsDocValid < 0)
            {
                // Replies are comma-separated, with "err" in the first field and the user message
                // in the second.
                if (IsDocValid == -1) { return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid == -2) { return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود"; }
                if (IsDocValid == -3) { return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid < (-10000000)) { return "err,این سند قطعی شده و امکان ویرایش و یا حذف آن وجود ندارد"; }
            }


            string SQL;


            

            // The UPDATE matches on D_No, FK_FinanceYear and FK_Company, and it stamps
            // UpdatedOnUtc with the database server's UTC time through GETUTCDATE.
            SQL = "UPDATE AccDocument SET D_Date = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Date.PersianToEnglish()) + "', D_Description = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description) + "'" +
                    ", D_Include = '" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Include) + "', UpdatedOnUtc = GETUTCDATE() WHERE        (D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')";

            // Only exactly one updated row counts as success. Zero or several rows give
            // "false,false".
            if (c2db.AlterValue(SQL) != 1)
                return "false,false";
            else
                return "OK,OK";
        }
        #endregion

        #region IsDocumentReleased

        /// <summary>
        /// این متد بررسی می کند که آیا این شماره سند نهایی شده است؟
        /// </summary>
        public string IsDocumentReleased(CurrentCustomerActivityModel bCCAM)
        {

            // Answers "OK,1" for a final document and "OK,0" otherwise, after the shared existence
            // checks.
            string userCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            string docDate;
            // Unlike UpdateDocumentHeaderFields, this method does not stop on codes below
            // -10000000. Such a document falls through to IsDocumentFinalDocument, which then
            // decides the answer.
            int IsDocValid = c2db.IsDocNumberValid(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);
            if (IsDocValid < 0)
            {
                if (IsDocValid == -1) { return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid == -2) { return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود"; }
                if (IsDocValid == -3) { return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید"; }
            }

            // Every code that did not return early reaches this check, including negatives other
            // than -1, -2 and -3.
            if (!c2db.IsDocumentFinalDocument(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo)) { return "OK,0"; }//سند نهایی که نشده هیچ اگر نشده است

            return "OK,1";
        }
        #endregion

        #region destroyDocumentFromList

        /// <summary>
        /// این متد درخواست حذف یک شماره سند را می دهد
        /// </summary>
        public string destroyDocumentFromList(CurrentCustomerActivityModel bCCAM)
        {
            #region HelperVariableDefination

            string SQL;
            // returnResult also works as a flag: it stays empty while every check passes, and each
            // later stage runs only while it is still empty.
            string returnResult = "";
            #endregion

            #region userAccess
            string userCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }
            #endregion

            #region IsDocumentValid

            string docDate;
            // Codes -1 and -2 give replies that start with "OK,err", while -3 gives a reply that
            // starts with "err". Codes below -10000000 are not matched here and are left to the
            // finality check that follows.
            int IsDocValid = c2db.IsDocNumberValid(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);
            if (IsDocValid < 0)
            {
                if (IsDocValid == -1) { returnResult = "OK,err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid == -2) { returnResult = "OK,err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود"; }
                if (IsDocValid == -3) { returnResult = "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید"; }
            }
            #endregion

            #region IsDocumentFinal

            if (returnResult == "")
            {
                // A final document blocks deletion even when its validity code was accepted.
                if (c2db.IsDocumentFinalDocument(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo)) { returnResult = "err,این سند نهایی شده بنابراین امکان حذف آن وجود ندارد"; }//سند نهایی که شده هیچ اگر شده سیگنال ارسال نشود
            }
            #endregion

            #region DeleteDoc
            if (returnResult == "")
            {
                // The header is deleted first. Detail rows are removed in a separate AlterValue
                // call, and only when exactly one header row was deleted.
                SQL = "DELETE FROM AccDocument  WHERE (D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')";
                int Count_RowAff = c2db.AlterValue(SQL);

                if (Count_RowAff == 1)
                {
                    SQL = "Delete  From [dbo].[AccDocumentDetail] Where   ([FK_Document] = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND ([FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId)
                                    + "') AND ([FK_FinanceYear] = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') ";
                    Count_RowAff = c2db.AlterValue(SQL);
                    // Zero deleted detail rows still counts as success, since a header may have no
                    // details. A negative count leaves returnResult empty, so the method returns
                    // an empty string.
                    if (Count_RowAff >= 0) { returnResult = "OK,OK"; }
                }
                else
                {
                    if (Count_RowAff == 0)
                    {
                        returnResult = "err,سندی با این شماره به جهت حذف پیدا نشد لطفا با مدیر سیستم تماس بگیرید";
                    }
                    // When several headers are deleted at once, the reply starts with OK, but
                    // their detail rows stay in place, because the detail delete runs only in the
                    // exactly-one branch.
                    if (Count_RowAff > 1)
                    {
                        returnResult = "OK,این شماره سند دچار پراکندگی شده بود تعدادی سند با همین شماره وجود داشت که حذف شد";
                    }
                }
            }
            #endregion

            // A negative header count matches neither branch and also yields an empty string.
            return returnResult;
        }
        #endregion

        #region changeTextInDetailsDocDescriptions

        /// <summary>
        /// این متد تغییر متن ردیفها را انجام می دهد
        /// </summary>
        public string changeTextInDetailsDocDescriptions(CurrentCustomerActivityModel bCCAM)
        {
            // Replaces text inside the descriptions of the document's detail rows, using only the
            // first entry of saveChangeItemsHistory. An empty collection makes the index 0 access
            // throw.
            string userCode;
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            string docDate;
            int IsDocValid = c2db.IsDocNumberValid(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);
            if (IsDocValid < 0)
            {
                if (IsDocValid == -1) { return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid == -2) { return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود"; }
                if (IsDocValid == -3) { return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید"; }
                if (IsDocValid < (-10000000)) { return "err,این سند قطعی شده و امکان ویرایش و یا حذف آن وجود ندارد"; }
            }

            string SQL;

            
            // REPLACE swaps every occurrence within each matching description: with source "rent"
            // and new text "fee", "rent of rent" becomes "fee of fee". The LIKE filter limits the
            // update to rows that contain the source text. Any % or _ in that text acts as a
            // wildcard in the filter but as literal text in REPLACE.
            SQL = "UPDATE [dbo].[AccDocumentDetail] SET DD_Description = REPLACE(DD_Description  ,'" + SqlText(bCCAM.saveChangeItemsHistory[0].SourceValueOfField) + "','" + SqlText(bCCAM.saveChangeItemsHistory[0].NewValueOfField) + "' ) " +
                   " where FK_Document=N'" + SqlText(bCCAM.CurrentDocumentNo) + "' and  FK_FinanceYear=N'" + SqlText(bCCAM.CurrentFinanceYear) + "' And FK_Company=N'" + SqlText(bCCAM.CurrentCompanyId) + "' and DD_Description Like '%" + SqlText(bCCAM.saveChangeItemsHistory[0].SourceValueOfField) + "%'";
           
            // Any non-negative count, zero included, is reported as success.
            if (c2db.AlterValue(SQL) < 0)
                return "false,false";
            else
                return "OK,OK";
        }
        #endregion

        #region IsDocumentExist
        /// <summary>
        /// بررسی می کند که آیا شماره سند در لیست وجود دارد و نهایی شده و یا غیر نهایی ؟
        /// </summary>
        public string IsDocumentExist(CurrentCustomerActivityModel bCCAM)
        {
            //userAccess
            string userCode;
            // Successful replies carry the document date as their third field, so callers can
            // split on commas.
            int currentHokmdarId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (currentHokmdarId <= 0) { return null; }

            string DocDate;
            int IsDocValid = c2db.IsDocNumberValid(currentHokmdarId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out DocDate);
            // A null or empty date becomes the literal "EmptyDate", so the reply always has a
            // third field.
            if (DocDate == null || DocDate == "") DocDate = "EmptyDate";

            // This test must stay ahead of the general negative branch. Finalized codes are
            // negative too, match none of its cases and would otherwise end up reported as
            // "OK,OK".
            if (IsDocValid < -10000000)//سند نهایی شده است لذا امکان ویرایش آن نیست
            {
                return "Ok,Finalized," + DocDate;
            }
            if (IsDocValid < 0)//سند قبلا حذف شده است لذا امکان ویرایش آن وجود ندارد
            {
                if (IsDocValid == -1) { return "err,خطای 151 : این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید"; }
                // Code -2 replies "FALSE,FALSE" with no date field.
                if (IsDocValid == -2) { return "FALSE,FALSE"; }
                if (IsDocValid == -3) { return "DBErr,خطای 153 : این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید"; }
            }
            else if (IsDocValid == 0) { return "OK,NOROWS," + DocDate; }//سند وجود ندارد و باید جدید ایجاد شود در این حالت امکان ویرایش وجود دارد

            // Positive codes end here, together with negative codes from -10000000 to -4, which
            // match none of the cases above.
            return "OK,OK," + DocDate;//بگیرد و این امکان ویرایش وجود دارد ولی قبلا ایجاد شده است
        }
        #endregion


    }
}
