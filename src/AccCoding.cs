/*
 * Serves account-group coding and accounting-document reads for one company, session and finance
 * year, building SQL text and running it through the shared c2db field. The group create, update
 * and delete calls first confirm the session is an active login, then confirm that it is tied to
 * the requested company, and report success only when exactly one row changes. The document calls
 * instead ask c2db.CheckRequest for a holder id and a user code, return null or -1 when the id is
 * not positive, and filter every query by that user, company, finance year and holder. The header,
 * field, paged-list and full-list calls map grouped document rows with debit and credit totals
 * into DocumentViewModel objects. The position call walks the same ordering the list calls use to
 * find where one document number falls.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using MD.PersianDateTime;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using Kendo.Mvc;
using Acc4Service.Core;
using Acc4Service.Core.Data;
#endregion

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {
        /// <summary>
        /// Shared by every method here for all reads and writes; the class keeps no other state
        /// between calls.
        /// </summary>
        protected DbAcc c2db = new DbAcc();

        #region AccGroup

        /// <summary>
        /// Adds a group to the current company, generating its two-character code inside the INSERT
        /// statement itself, so the code is never read back into C# before it is stored. Returns
        /// true only when AlterValue reports 1.
        /// </summary>
        public bool AccGroupCreate(CurrentCustomerActivityModel bCCAM)
        {
            // Both checks must pass before any SQL runs. An inactive or unknown session fails the
            // first check, and a session logged in to another company fails the second.
            if (!UserCanEditBaseCoding(bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;

            if (!IsCompanyValid(bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;
            // The description is placed in the same statement as an N'' literal after passing
            // through SqlText.
            string pdesc = bCCAM.CodingConditionParameterItem.KT_Description;
            // The outer SELECT pads the generated value kk by prefixing '0' when its LEN is 1. LEN
            // ignores trailing spaces, so an nchar(2) result such as '8 ' from the numeric branch
            // counts as length 1 and becomes '08'.
            var sql = "Insert Into [dbo].[AccGroup] ([G_Code],[G_Description],[FK_Company]) " +
                  " Values (( " +
                  "Select case when LEN(k1.kk)>1 then k1.kk else '0'+k1.kk end as t from (";

            // Picks one of three schemes. If any company code is not two ASCII digits (both
            // character codes above 47 and below 58), or the largest numeric code is 99, the code
            // with the highest sum of its first two character codes has its second character
            // bumped; '99' gives '9' plus CHAR(58), which is ':'. When that second character code
            // is above 252, the first character is bumped instead and CHAR(40) follows it.
            // Otherwise the largest two-digit code plus one is used, so '03' and '07' give 8,
            // which is padded to '08'. With no codes at all, the result is '00'.
            sql = " " + (sql.Trim() + "   select case when((select count(*) " +
                                      "       from[dbo].[AccGroup] " +
                                      "       where  Not(ASCII(SUBSTRING(G_Code, 1, 1)) > 47 and ASCII(SUBSTRING(G_Code, 1, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) > 47) And[FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "') > 0  OR ((Select Max(convert(int, case when ISNUMERIC(G_Code)>0 then G_Code else 0 end )) From [dbo].[AccGroup] Where [FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "')=99) )   then     " +
                                      "        (Select g1.New_C_Code from " +
                                      "            (Select Top 1 " +
                                      "               case when ASCII(SUBSTRING(G_Code, 2, 1)) > 252  Then " +
                                      "                        CHAR(ASCII(SUBSTRING(G_Code, 1, 1)) + 1) + CHAR(40) " +
                                      "               else " +
                                      "                        CHAR(ASCII(SUBSTRING(G_Code, 1, 1))) + CHAR(ASCII(SUBSTRING(G_Code, 2, 1)) + 1) " +
                                      "               End " +
                                      "                   As New_C_Code, " +
                                      "                    Max( " +
                                      "                    ASCII(SUBSTRING(G_Code, 1, 1)) + " +
                                      "                    ASCII(SUBSTRING(G_Code, 2, 1)) " +
                                      "                    ) as n3, G_Code " +
                                      "                from [dbo].[AccGroup] " +
                                      "                where[FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "' " +
                                      "                Group By " +
                                      "                    ASCII(SUBSTRING(G_Code, 1, 1)), " +
                                      "                    ASCII(SUBSTRING(G_Code, 2, 1)), G_Code,[FK_Company] " +
                                      "                Order by " +
                                      "                    ASCII(SUBSTRING(G_Code, 1, 1)) + " +
                                      "                    ASCII(SUBSTRING(G_Code, 2, 1))  Desc) as g1)                                                                                                                                                                   " +
                                      "                                                                                                                                                                                                                   " +
                                      "       else " +
                                      "           case when(select count(*) " +
                                      "               from [dbo].[AccGroup] " +
                                      "               where (ASCII(SUBSTRING(G_Code, 1, 1)) > 47 and ASCII(SUBSTRING(G_Code, 1, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) > 47) And[FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "')>0  then " +
                                      "                   (select Convert(nchar(2), Max(convert(int, G_Code)) + 1) as New_C_Code " +
                                      "                       from [dbo].[AccGroup] " +
                                      "                       where (ASCII(SUBSTRING(G_Code, 1, 1)) > 47 and ASCII(SUBSTRING(G_Code, 1, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) < 58 and ASCII(SUBSTRING(G_Code, 2, 1)) > 47) And[FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "'   " +
                                      "                   ) " +
                                      "               else " +
                                      "                  '00' " +
                                      "               end " +
                                      "   end as kk ) as k1  ),N'" + SqlText(pdesc) + "',N'" + SqlText(bCCAM.CurrentCompanyId) + "')"); ;

            // The result of AlterValue is compared with 1, so any other count is reported as
            // false.
            var chres = c2db.AlterValue(sql);
            return chres == 1;
        }

        /// <summary>
        /// Changes only G_Description of one group of the current company; the group code itself is
        /// never altered by this call.
        /// </summary>
        public bool AccGroupUpdate(CurrentCustomerActivityModel bCCAM)
        {
            if (!UserCanEditBaseCoding(bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;

            if (!IsCompanyValid(bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;
            // FK_Group of the parameter item carries the code of the group to change.
            string pkey = bCCAM.CodingConditionParameterItem.FK_Group;
            string pdesc = bCCAM.CodingConditionParameterItem.KT_Description;
            // Rows are matched on code and company together, so the same code in another company
            // is left alone. An unknown code changes no rows, and the method then returns false.
            var sql = "Update [dbo].[AccGroup] " +
                           "Set G_Description=N'" + SqlText(pdesc) + "' " +
                           "where ( G_Code=N'" + SqlText(pkey) + "' And  FK_Company=N'" + SqlText(bCCAM.CurrentCompanyId) + "' )";
            var chres = c2db.AlterValue(sql);
            return chres == 1;
        }

        /// <summary>
        /// Removes the group whose code is in FK_Group from the current company, after the same
        /// session and company checks used by create and update.
        /// </summary>
        public bool AccGroupDestroy(CurrentCustomerActivityModel bCCAM)
        {
            if (!UserCanEditBaseCoding(bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;

            if (!IsCompanyValid(bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, "AccGroup", 1)) return false;
            string pkey = bCCAM.CodingConditionParameterItem.FK_Group;

            // Returns true only when exactly one row is deleted; a code that is not present yields
            // false.
            var sql = "Delete From [dbo].[AccGroup] Where ( G_Code=N'" + SqlText(pkey) + "' And  FK_Company=N'" + SqlText(bCCAM.CurrentCompanyId) + "' )";
            var chres = c2db.AlterValue(sql);
            return chres == 1;
        }


        #endregion


        #region UserAuthentication

        /// <summary>
        /// Passes when AccLogLogin has at least one row with this session code marked active. The
        /// session value is bound as a SqlParameter, not concatenated.
        /// </summary>
        private protected bool UserCanEditBaseCoding(string strsesion, String _tableName, Int32 _activity)
        {
            return c2db.CountRecordSelectedStr("SELECT COUNT(*) FROM AccLogLogin WHERE (SesionCode = @SesionStr) AND (IsActiveSesion = 1)",
                new SqlParameter("@SesionStr", strsesion)) > 0;
        }

        /// <summary>
        /// Stricter than UserCanEditBaseCoding because the active session row must also carry
        /// C_Code equal to the requested company. A session that is live for a different company
        /// therefore fails here.
        /// </summary>
        private protected bool IsCompanyValid(string CodeOfCompany, string strsesion, String _tableName, Int32 _activity)
        {
            return c2db.CountRecordSelectedStr("SELECT COUNT(*) FROM AccLogLogin WHERE (SesionCode = @SesionStr) AND (IsActiveSesion = 1) AND (C_Code = @CompanyId)",
                new SqlParameter("@SesionStr", strsesion), new SqlParameter("@CompanyId", CodeOfCompany)) > 0;
        }

        #endregion


        #region Document

        /// <summary>
        /// Loads one document's header with its detail totals for CurrentDocumentNo. Returns null
        /// when the request check fails or no row matches.
        /// </summary>
        public DocumentViewModel GetHeaderValueOfDocument(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            // CheckRequest yields the holder id and, through the out parameter, the user code;
            // both feed the WHERE clause. A non-positive id stops the call before any query runs.
            var holderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (holderId <= 0) return null;

            string whr = "";

            // The detail table is joined with LEFT OUTER JOIN, so a document without detail lines
            // still returns one row. That row has RowsCount 0, because COUNT skips NULLs, and NULL
            // sums.
            whr = " " + (whr.Trim() +
            "  SELECT AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, CASE WHEN AccDocument.D_Finalized = 1 THEN 'نهایی شده' ELSE '' END AS D_Finalized, AccDocument.D_Include,  " +
            "               AccDocument.FK_FinanceYear, AccDocument.FK_Company, SUM(AccDocumentDetail.DD_Debit) AS TotalDebit, SUM(AccDocumentDetail.DD_Credit) AS TotalCredit, COUNT(AccDocumentDetail.FK_Document)  " +
            "               AS RowsCount " +
            "      FROM FinanceYear INNER JOIN " +
            "                               AccDocument INNER JOIN " +
            "                               [User] ON AccDocument.FK_FinanceYear = [User].FK_FinanceYear AND AccDocument.FK_Company = [User].FK_Company ON FinanceYear.FK_Company = [User].FK_Company AND " +
            "                               FinanceYear.FY_Code = [User].FK_FinanceYear INNER JOIN " +
            "                               HolderInfo INNER JOIN " +
            "                               Company ON HolderInfo.ID_Holder = Company.ID_Holder ON[User].FK_Company = Company.C_Code LEFT OUTER JOIN " +
            "                              AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND " +
            "                               AccDocument.FK_Company = AccDocumentDetail.FK_Company ");
            // Limits the rows to the caller's user, company, finance year and holder, plus the one
            // document number. The numeric holder id is appended directly.
            whr += " " + "      WHERE ([User].U_Code = N'" + SqlText(userCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ( [User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND ( HolderInfo.ID_Holder = " + holderId.ToString() + ") And (AccDocument.D_No=N'" + SqlText(bCCAM.CurrentDocumentNo) + "')";
            // Grouping by every selected document column gives one row per document, with SUM and
            // COUNT taken over its detail lines.
            whr += " " +
            "      GROUP BY AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized " +
            "      ORDER BY AccDocument.D_No, AccDocument.D_Date ";
            var mdt = c2db.ExecuteReaderSqlStr(whr);

            // No rows, or a table flagged with errors, both yield null. The table is disposed on
            // this path as well as after mapping.
            if (mdt.Rows.Count <= 0 || mdt.HasErrors)
            {
                mdt.Dispose();
                return null;
            }

            var result = new DocumentViewModel();

            // When several rows match, each one replaces result, so the last row in D_No, D_Date
            // order is returned.
            foreach (DataRow nr in mdt.Rows)
            {
                var st = new DocumentViewModel();
                st.Id = long.Parse(nr["Id"].ToString());
                st.DocNumber = nr["D_No"].ToString();
                st.DateOfDoc = (nr["D_Date"].ToString());
                st.DescriptionOfDoc = nr["D_Description"].ToString();
                st.IsFinalized = nr["D_Finalized"].ToString();
                // A NULL D_Include reads back as an empty string and is mapped to 0 rather than
                // parsed.
                if (nr["D_Include"].ToString() == "")
                {
                    st.DocHasInclude = 0;
                }
                else
                {
                    st.DocHasInclude = int.Parse(nr["D_Include"].ToString());
                }
                st.DocCountOfRows = int.Parse(nr["RowsCount"].ToString());
                // NULL sums read as empty strings and become 0. For example, a document with no
                // lines gives debit 0, credit 0 and RowsCount 0.
                if (nr["TotalDebit"].ToString().Trim() == "")
                {
                    st.DocTotalDebitValue = 0;
                }
                else
                {
                    st.DocTotalDebitValue = long.Parse(nr["TotalDebit"].ToString());
                }
                if (nr["TotalCredit"].ToString().Trim() == "")
                {
                    st.DocTotalCreditValue = 0;
                }
                else
                {
                    st.DocTotalCreditValue = long.Parse(nr["TotalCredit"].ToString());
                }
                result = st;
            }
            mdt.Dispose();
            return result;
        }

        /// <summary>
        /// Returns the same fields as GetHeaderValueOfDocument, but joins the detail table with
        /// INNER JOIN. A document with no detail lines therefore yields no row, and the method
        /// returns null.
        /// </summary>
        public DocumentViewModel GetFeildValueOfDocument(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            var holderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (holderId <= 0) return null;

            string whr = "";

            whr = " " + (whr.Trim() +
            "  SELECT AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, Case When AccDocument.D_Finalized = 1 then 'نهایی شده' else '' end as D_Finalized  , AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, SUM(AccDocumentDetail.DD_Debit) " +
            "               AS TotalDebit, SUM(AccDocumentDetail.DD_Credit) AS TotalCredit, COUNT(AccDocumentDetail.FK_Document) AS RowsCount " +
            "      FROM [User] INNER JOIN " +
            "               AccDocument INNER JOIN " +
            "               AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON " +
            "               [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND[User].FK_Company = AccDocument.FK_Company INNER JOIN " +
            "               FinanceYear ON[User].FK_Company = FinanceYear.FK_Company AND[User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN " +
            "               HolderInfo INNER JOIN " +
            "               Company ON HolderInfo.ID_Holder = Company.ID_Holder ON[User].FK_Company = Company.C_Code ");
            // Uses the same user, company, finance year, holder and document-number filter as the
            // header query.
            whr += " " + "      WHERE ([User].U_Code = N'" + SqlText(userCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ( [User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND ( HolderInfo.ID_Holder = " + holderId.ToString() + ") And (AccDocument.D_No=N'" + SqlText(bCCAM.CurrentDocumentNo) + "')";
            whr += " " +
            "      GROUP BY AccDocument.Id,AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized " +
            "      Order By AccDocument.D_No, AccDocument.D_Date ";
            var mdt = c2db.ExecuteReaderSqlStr(whr);

            if (mdt.Rows.Count <= 0 || mdt.HasErrors)
            {
                mdt.Dispose();
                return null;
            }

            var result = new DocumentViewModel();

            foreach (DataRow nr in mdt.Rows)
            {
                // The sums are parsed with no empty-string check, so this mapping relies on
                // TotalDebit and TotalCredit being non-NULL for every document that has detail
                // lines.
                var st = new DocumentViewModel()
                {
                    Id = long.Parse(nr["Id"].ToString()),
                    DocNumber = nr["D_No"].ToString(),
                    DateOfDoc = (nr["D_Date"].ToString()),
                    DescriptionOfDoc = nr["D_Description"].ToString(),
                    IsFinalized = nr["D_Finalized"].ToString(),
                    DocHasInclude = nr["D_Include"].ToString() == "" ? 0 : int.Parse(nr["D_Include"].ToString()),
                    DocCountOfRows = int.Parse(nr["RowsCount"].ToString()),
                    DocTotalDebitValue = long.Parse(nr["TotalDebit"].ToString()),
                    DocTotalCreditValue = long.Parse(nr["TotalCredit"].ToString())
                };
                // As in the header call, the last matching row in query order is the one returned.
                result = st;
            }
            mdt.Dispose();
            return result;
        }

        /// <summary>
        /// Returns one page of the caller's documents with per-document totals, plus page-level
        /// count and sums. Returns null when the request check fails or the page is empty.
        /// </summary>
        public IPagedList<DocumentViewModel> ListOfDocumentForDescktop(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            var holderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            // A rejected request returns null before any SQL is built.
            if (holderId <= 0) return null;

            string whr = "";

            whr = " " + (whr.Trim() +
            "  SELECT AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, Case When AccDocument.D_Finalized = 1 then 'نهایی شده' else '' end as D_Finalized  , AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, SUM(AccDocumentDetail.DD_Debit) " +
            "               AS TotalDebit, SUM(AccDocumentDetail.DD_Credit) AS TotalCredit, COUNT(AccDocumentDetail.FK_Document) AS RowsCount " +
            "      FROM [User] INNER JOIN " +
            "               AccDocument INNER JOIN " +
            "               AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON " +
            "               [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND[User].FK_Company = AccDocument.FK_Company INNER JOIN " +
            "               FinanceYear ON[User].FK_Company = FinanceYear.FK_Company AND[User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN " +
            "               HolderInfo INNER JOIN " +
            "               Company ON HolderInfo.ID_Holder = Company.ID_Holder ON[User].FK_Company = Company.C_Code ");
            whr += " " + "      WHERE ([User].U_Code = N'" + SqlText(userCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ( [User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND ( HolderInfo.ID_Holder = " + holderId.ToString() + ") ";
            whr += " " +
            "      GROUP BY AccDocument.Id,AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized " +
            "      Order By AccDocument.D_No, AccDocument.D_Date ";
            // SQL Server pages the results after the ORDER BY, skipping pageIndex*pageSize rows
            // and then fetching pageSize rows. With pageIndex 2 and pageSize 10, it skips 20
            // documents and returns the 21st to the 30th, which makes pageIndex zero-based.
            whr += " " + " OFFSET (" + (bCCAM.pageIndex * bCCAM.pageSize).ToString().PersianToEnglish() + ") ROWS FETCH NEXT (" + bCCAM.pageSize.ToString().PersianToEnglish() + " ) ROWS ONLY ";

            var mdt = c2db.ExecuteReaderSqlStr(whr);

            // An index past the last page returns no rows, so the result is null rather than an
            // empty list.
            if (mdt.Rows.Count <= 0 || mdt.HasErrors)
            {
                mdt.Dispose();
                return null;
            }

            var result = new List<DocumentViewModel>();
            // cc counts rows on this page only, not across all documents. t1 sums debits, t2 sums
            // credits, and t3 sums credit minus debit.
            var cc = 0;
            long t1 = 0, t2 = 0,t3=0;

            foreach (DataRow nr in mdt.Rows)
            {
                var st = new DocumentViewModel();
                st.Id = long.Parse(nr["Id"].ToString());
                st.DocNumber = nr["D_No"].ToString();
                st.DateOfDoc = (nr["D_Date"].ToString());
                st.DescriptionOfDoc = nr["D_Description"].ToString();
                st.IsFinalized = nr["D_Finalized"].ToString();
                st.DocHasInclude = nr["D_Include"].ToString() == "" ? 0 : int.Parse(nr["D_Include"].ToString());
                st.DocCountOfRows = int.Parse(nr["RowsCount"].ToString());
                st.DocTotalDebitValue = long.Parse(nr["TotalDebit"].ToString());
                st.DocTotalCreditValue = long.Parse(nr["TotalCredit"].ToString());

                // For two rows with debit 100/credit 100 and debit 50/credit 80, cc is 2, t1 is
                // 150, t2 is 180 and t3 is 30.
                cc += 1;
                t1 += st.DocTotalDebitValue;
                t2 += st.DocTotalCreditValue;
                t3 += st.DocTotalCreditValue-st.DocTotalDebitValue;
                result.Add(st);
            }
            mdt.Dispose();

            // The page's rows, index, size and the three page totals are all handed to PagedList.
            return new PagedList<DocumentViewModel>(result, bCCAM.pageIndex, bCCAM.pageSize, cc,t1,t2,t3);

        }

        /// <summary>
        /// Returns the 1-based position of CurrentDocumentNo among the caller's documents in D_No,
        /// D_Date order. Returns -1 when the request check fails or there are no documents.
        /// </summary>
        public int NoOfPageDocInReportDocList(CurrentCustomerActivityModel bCCAM)
        {

            string userCode;
            var holderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (holderId <= 0) return -1;

            string whr = "";

            // Only Id and D_No are selected, but the joins, filter, GROUP BY and ORDER BY mirror
            // ListOfDocumentForDescktop, so positions counted here line up with the paged list's
            // row order. Changing one query without the other breaks that match.
            whr = " " + (whr.Trim() +
            "  SELECT AccDocument.Id, AccDocument.D_No");
            whr += " " +
            "      FROM [User] INNER JOIN " +
            "               AccDocument INNER JOIN " +
            "               AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON " +
            "               [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND[User].FK_Company = AccDocument.FK_Company INNER JOIN " +
            "               FinanceYear ON[User].FK_Company = FinanceYear.FK_Company AND[User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN " +
            "               HolderInfo INNER JOIN " +
            "               Company ON HolderInfo.ID_Holder = Company.ID_Holder ON[User].FK_Company = Company.C_Code ";
            whr += " " + "      WHERE ([User].U_Code = N'" + SqlText(userCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ( [User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND ( HolderInfo.ID_Holder = " + holderId.ToString() + ") ";
            whr += " " +
            "      GROUP BY AccDocument.Id,AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized " +
            "      Order By AccDocument.D_No, AccDocument.D_Date ";
            var mdt = c2db.ExecuteReaderSqlStr(whr);

            if (mdt.Rows.Count <= 0 || mdt.HasErrors)
            {
                mdt.Dispose();
                return -1;
            }

            int cc=0;

            // cc is incremented before the comparison, so the matching row is counted. With no
            // match the loop runs to the end and cc equals the total count: for order '1','2','5',
            // current '2' gives 2 and '9' gives 3.
            foreach (DataRow nr in mdt.Rows)
            {
                cc += 1;
                var st = new DocumentViewModel()
                {
                    Id = long.Parse(nr["Id"].ToString()),
                    DocNumber = nr["D_No"].ToString()
                };
                // The comparison is an exact, case-sensitive string equality on the document
                // number as text.
                if (st.DocNumber == bCCAM.CurrentDocumentNo) break;
            }
            mdt.Dispose();
            return cc;

        }

        /// <summary>
        /// Returns every document of the caller, unpaged, with the same columns, joins, filter and
        /// order as the paged list. Returns null when the request check fails or nothing matches.
        /// </summary>
        public List<DocumentViewModel> ReportDocList(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            // A non-positive holder id means the request was rejected, and null is returned before
            // any query runs.
            var holderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (holderId <= 0) return null;

            string whr = "";

            whr = " " + (whr.Trim() +
            "  SELECT AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, Case When AccDocument.D_Finalized = 1 then 'نهایی شده' else '' end as D_Finalized  , AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, SUM(AccDocumentDetail.DD_Debit) " +
            "               AS TotalDebit, SUM(AccDocumentDetail.DD_Credit) AS TotalCredit, COUNT(AccDocumentDetail.FK_Document) AS RowsCount " +
            "      FROM [User] INNER JOIN " +
            "               AccDocument INNER JOIN " +
            "               AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON " +
            "               [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND[User].FK_Company = AccDocument.FK_Company INNER JOIN " +
            "               FinanceYear ON[User].FK_Company = FinanceYear.FK_Company AND[User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN " +
            "               HolderInfo INNER JOIN " +
            "               Company ON HolderInfo.ID_Holder = Company.ID_Holder ON[User].FK_Company = Company.C_Code ");
            whr += " " + "      WHERE ([User].U_Code = N'" + SqlText(userCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ( [User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND ( HolderInfo.ID_Holder = " + holderId.ToString() + ") ";
            whr += " " +
            "      GROUP BY AccDocument.Id,AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.D_Include, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized " +
            "      Order By AccDocument.D_No, AccDocument.D_Date ";
            var mdt = c2db.ExecuteReaderSqlStr(whr);

            if (mdt.Rows.Count <= 0 || mdt.HasErrors)
            {
                mdt.Dispose();
                return null;
            }

            var result = new List<DocumentViewModel>();

            // Each row becomes one DocumentViewModel, added in query order. As in the paged list,
            // the sums are parsed directly.
            foreach (DataRow nr in mdt.Rows)
            {
                var st = new DocumentViewModel();

                st.Id = long.Parse(nr["Id"].ToString());
                st.DocNumber = nr["D_No"].ToString();
                st.DateOfDoc = (nr["D_Date"].ToString());
                st.DescriptionOfDoc = nr["D_Description"].ToString();
                st.IsFinalized = nr["D_Finalized"].ToString();
                st.DocHasInclude = nr["D_Include"].ToString() == "" ? 0 : int.Parse(nr["D_Include"].ToString());
                st.DocCountOfRows = int.Parse(nr["RowsCount"].ToString());
                st.DocTotalDebitValue = long.Parse(nr["TotalDebit"].ToString());
                st.DocTotalCreditValue = long.Parse(nr["TotalCredit"].ToString());

                result.Add(st);
            }
            mdt.Dispose();

            return result;
        }

        #endregion
    }
}
