/*
 * Handles the rows of one accounting document in AccDocumentDetail for the current company and
 * finance year: editing, adding or inserting, deleting, copying, moving, counting and reading a
 * single row for a report. Each public method first checks the caller's group, company and session
 * with c2db.CheckRequest and returns null when that check fails. Next it checks the document with
 * c2db.IsDocNumberValid and usually the row with c2db.IsRowOfDocumentValid, turning known negative
 * codes into "err,message" strings. Only then does it build a SQL string and run it. Methods that
 * shift row numbers send the shift and its paired statement together, so DD_RowNo stays a gap-free
 * 1..n sequence within a document.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System;
using System.Web;
using System.Data;
using AccAllService.Models;

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {
        /// <summary>
        /// Returns "OK,OK" on success, "false,false" when the database step does not give the
        /// expected count, "err,..." for a rejected document or row, and null when the request
        /// check fails.
        /// </summary>
        public string setUdateOrInsertRowOfDocument(CurrentCustomerActivityModel bCCAM)
        {
            // actParameter is one-based, so 1 gives 0 (edit an existing row), 2 gives 1 (add a row
            // at a free number) and 3 gives 2 (insert between existing rows).
            int typeOperat = (int)bCCAM.actParameter - 1;
            string userCode;
            // userCode comes back through the out parameter and is written into the creator and
            // last-updater columns; a holder id of zero or below ends the call with null before
            // any document lookup.
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;


            #region بخش های بررسی و آماده سازی زمانیکه عملیات ویرایش ،اضافه کردن و حذف یک سطر خاصی در کل مجموعه سطر ها  باشد

            string docDate;
            // docDate is filled but not read here; idDoc holds the value the checks below use.
            int idDoc = c2db.IsDocNumberValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);

            // Only -1, -2, -3 and values below -10000000 map to a message, the last one for a
            // document that no longer accepts row changes; any other negative code falls through
            // to the row work.
            if (idDoc < 0)
            {
                if (idDoc == -1)
                    return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc == -2)
                    return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idDoc == -3)
                    return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc < -10000000)
                    return "err,این سند قطعی شده و امکان ویرایش سند و یا ردیف های آن و همچنین حذف سند و یا حذف و اضافه نمودن ردیفهای آن وجود ندارد";
            }

            string sqlExpress  = "";
            sqlExpress += " ";

            int idRow;
            // Edit branch: the row must already exist and is changed in place, so no other row
            // numbers move.
            if (typeOperat == 0 )            // ویرایش رکوردی که در لیست وجود دارد
            {
                idRow = c2db.IsRowOfDocumentValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo);
                if (idRow < 0)
                {
                    if (idRow == -1)
                        return "err,این شماره ردیف برای این سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                    else if (idRow == -2)
                        return "err,این شماره ردیف برای این سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                    else if (idRow == -3)
                        return "err,این شماره ردیف برای این سند وجود دارد ولی محتوای سند و ردیف دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                }

                // int.Parse throws FormatException when CurrentRowNo is not a whole number; a
                // positive idRow that differs from the requested number is refused as an internal
                // mismatch.
                if (idRow != int.Parse(bCCAM.CurrentRowNo))
                {
                    return "err,این شماره ردیف برای این سند وجود دارد اما بدلیل وجود خطای درون سیستم امکان ویرایش وجود ندارد لطفا با مدیر سیستم تماس بگیرید";
                }
                // Every editable column is overwritten from CurrentDocDetailsParameter, and the
                // row is located by document, row number, finance year and company together.
                sqlExpress += " UPDATE AccDocumentDetail ";
                sqlExpress += " SET FK_KolTitle = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_KolTitle) + "', FK_MoeenTitle = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_MoeenTitle) + "', FK_TafziliTitle = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_TafziliTitle) + "', ";
                sqlExpress += "     FK_CenterTitle = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_CenterTitle) + "', DD_Description = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DD_Description) + "', ";
                sqlExpress += "     DD_Debit = " + bCCAM.CurrentDocDetailsParameter.DD_Debit.ToString() + ", DD_Credit = " + bCCAM.CurrentDocDetailsParameter.DD_Credit.ToString() + ", ";
                sqlExpress += "     DD_Refrence = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DD_Refrence) + "', DD_RefrenceDate = N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DD_RefrenceDate) + "',  ";
                sqlExpress += "     LastUserUpdated = N'" + userCode + "', UpdatedOnUtc = GETUTCDATE() ";
                sqlExpress += " WHERE(FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND(DD_RowNo = " + bCCAM.CurrentRowNo + ") AND(FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";

                // Exactly one changed row counts as success; zero rows (for example if another
                // user deleted it meanwhile) or more than one both give "false,false".
                if (c2db.AlterValue(sqlExpress) != 1)
                {
                    return "false,false";
                }
                return "OK,OK";
            }
            else if (typeOperat == 1 || typeOperat == 2)
            {

                // For adding, a -2 result, which the edit branch rejects as a missing row, is not
                // turned away here, because a new row needs a number that is still free.
                idRow = c2db.IsRowOfDocumentValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo);
                if (idRow < 0)
                {
                    if (idRow == -1)
                        return "err,خطا در اضافه کردن ردیف سند ، لطفا با مدیر سیستم تماس بگیرید";
                    else if (idRow == -3)
                        return "err,این شماره ردیف برای این سند وجود دارد ولی محتوای سند و ردیف دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                }
                // Add mode refuses any positive idRow: the target number is already taken,
                // possibly by another user who got there first.
                if (typeOperat == 1)
                {
                    if (idRow == int.Parse(bCCAM.CurrentRowNo) || idRow > 0)
                    {
                        return "err,این شماره ردیف برای این سند وجود دارد بنابراین امکان اضافه کردن تحت این شماره ردیف وجود ندارد احتمال دارد کاربر دیگری در همین لحظه این ردیف را اضافه نموده باشد ";
                    }
                }
                // Insert mode needs the opposite: a row must already sit at the chosen number so
                // the rows from there on can be pushed down by one.
                if (typeOperat == 2)
                {
                    if (idRow != int.Parse(bCCAM.CurrentRowNo) && idRow <= 0)
                    {
                        return "err,امکان اضافه کردن تحت این شماره ردیف وجود ندارد زیرا ردیفهایی که شما میخواهید بین آنها اضافه کنید وجود ندارند احتمال دارد کاربر دیگری در همین لحظه این ردیف(ها) را حذف نموده باشد ";
                    }
                }
                // Makes room by raising every row at or after the target number by one; e.g. rows
                // 1..5 with target 3 become 1, 2, 4, 5, 6, leaving 3 free for the insert.
                string shiftExpress = "Update AccDocumentDetail Set DD_RowNo=DD_RowNo+1  Where ( FK_Document=N'" + SqlText(bCCAM.CurrentDocumentNo) + "'  AND FK_Company=N'" + SqlText(bCCAM.CurrentCompanyId) + "' AND FK_FinanceYear=N'" + SqlText(bCCAM.CurrentFinanceYear) + "' AND DD_RowNo>=" + bCCAM.CurrentRowNo + ")";

                sqlExpress = "";
                // The new row takes CurrentRowNo itself plus the company, finance year and
                // DocumentModelId from the request, with the current user as both creator and last
                // updater.
                sqlExpress += " INSERT INTO AccDocumentDetail ";
                sqlExpress += "   (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, DocumentModelId, ";
                sqlExpress += "   UserCreatorCode, LastUserUpdated, UpdatedOnUtc) ";
                sqlExpress += " VALUES(N'" + SqlText(bCCAM.CurrentDocumentNo) + "', " + bCCAM.CurrentRowNo + ", N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_KolTitle) + "', N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_MoeenTitle) + "', N'" + SqlText(bCCAM.CurrentDocDetailsParameter.FK_TafziliTitle) + "', N'" +
SqlText(bCCAM.CurrentDocDetailsParameter.FK_CenterTitle) + "', N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DD_Description) + "', " + bCCAM.CurrentDocDetailsParameter.DD_Debit.ToString() + ", " + bCCAM.CurrentDocDetailsParameter.DD_Credit.ToString() + ", N'" +
SqlText(bCCAM.CurrentDocDetailsParameter.DD_Refrence) + "', N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DD_RefrenceDate) + "', N'" + SqlText(bCCAM.CurrentFinanceYear) + "', N'" + SqlText(bCCAM.CurrentCompanyId) + "', " + bCCAM.CurrentDocDetailsParameter.DocumentModelId.ToString() + ", N'" + userCode + "', N'" + userCode + "', GETUTCDATE()) ";


                // The shift and the insert commit together; the insert follows a shift that moved a row or, adding, none.
                if (c2db.ExecuteSqlUsingTransaction(shiftExpress, new[] { sqlExpress }, ir => ir >= 1 || ir == 0 && typeOperat == 1) < 1)
                {
                    return "false,false";
                }
                return "OK,OK";
            }
            else
            {
                return "OK,OK";
            }

            #endregion
        }

        /// <summary>
        /// Removes one row and closes the gap after it, returning "OK,OK" or a numbered "err,..."
        /// message; the request, document and row are checked the same way as for an edit.
        /// </summary>
        public string destroyRowOfDocument(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;


            string docDate;
            int idDoc = c2db.IsDocNumberValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);

            if (idDoc < 0)
            {
                if (idDoc == -1)
                    return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc == -2)
                    return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idDoc == -3)
                    return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc < -10000000)
                    return "err,این سند قطعی شده و امکان ویرایش و یا حذف آن وجود ندارد";

            }

            string sqlExpress = "";

            int idRow;

            // The row must exist and IsRowOfDocumentValid must return exactly its number; a
            // non-numeric CurrentRowNo makes int.Parse throw.
            idRow = c2db.IsRowOfDocumentValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo);
            if (idRow < 0)
            {
                if (idRow == -1)
                    return "err,خطای 160 : این شماره ردیف برای این سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idRow == -2)
                    return "err,خطای 161 : این شماره ردیف برای این سند وجود ندارد بنابر این امکان حذف آن مقدور نخواهد بود";
                else if (idRow == -3)
                    return "err,خطای 162 : این شماره ردیف برای این سند وجود دارد ولی محتوای سند و ردیف دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
            }
            if (idRow != int.Parse(bCCAM.CurrentRowNo))
            {
                return "err,خطای 163 : این شماره ردیف برای این سند وجود دارد اما بدلیل وجود خطای درون سیستم امکان حذف وجود ندارد لطفا با مدیر سیستم تماس بگیرید";
            }



            // Deleting row 2 from rows 1..4 leaves 1, 3, 4, and the paired update then turns them
            // into 1, 2, 3; the predicate lets the renumbering run only when exactly one row was
            // deleted.
            sqlExpress = "Delete  From [dbo].[AccDocumentDetail] Where   ([FK_Document] = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND ([FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ([FK_FinanceYear] = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') And ([DD_RowNo]=" + bCCAM.CurrentRowNo + ")";
            // The delete of the one row and the renumbering of the rows after it commit together.
            if (c2db.ExecuteSqlUsingTransaction(sqlExpress, new[] { "Update [dbo].[AccDocumentDetail] Set [DD_RowNo]=[DD_RowNo]-1 where ([FK_Document] = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND ([FK_Company] = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ([FK_FinanceYear] = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') And ([DD_RowNo]>" + bCCAM.CurrentRowNo + ")" }, deleted => deleted == 1) >= 1)
            {
                return "OK,OK";
            }
            else
            {
                return "err,خطای 165 : حذف با خطا مواجه شد و نرم افزار در میانه کار با خطای غیر قابل پیش بینی مواجه گردید";
            }

        }

        /// <summary>
        /// Returns "max,count" for the document's row numbers, e.g. "7,7" for rows 1..7, or null
        /// when the request check fails or the query does not give exactly one row.
        /// </summary>
        public string getLastNumberandCountRowOfDocument(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;


            string docDate;
            // Unlike the methods that change rows, the locked-document code below -10000000 is not
            // rejected here, so the counts can still be read for such a document.
            int idDoc = c2db.IsDocNumberValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);

            if (idDoc < 0)
            {
                if (idDoc == -1)
                    return "err,خطای 171 : این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc == -2)
                    return "err,خطای 172 : این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idDoc == -3)
                    return "err,خطای 173 : این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
            }

            string sqlExpress = "";
            string resultString = "";

            // An aggregate query with no GROUP BY always returns one row, even for a document with
            // no rows; then MAX is NULL and COUNT is 0.
            sqlExpress = "Select Max(DD_RowNo) as mDDRow , Count(DD_RowNo) as cDDRow  FROM [dbo].[AccDocumentDetail]  Where  (FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') ";
            DataTable dt = c2db.ExecuteReaderSqlStr(sqlExpress);

            // Any other row count, or a table marked with errors, yields null rather than a
            // partial string.
            if (dt.Rows.Count != 1 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }
            foreach (DataRow dr in dt.Rows)
            {
                // A NULL maximum means no rows, reported as -1, so an empty document gives "-1,0".
                if (dr.ItemArray[dr.Table.Columns["mDDRow"].Ordinal].Equals(DBNull.Value))
                {
                    resultString = "-1";
                }
                else
                {
                    resultString = dr["mDDRow"].ToString();
                }
                if (dr.ItemArray[dr.Table.Columns["cDDRow"].Ordinal].Equals(DBNull.Value))
                {
                    resultString += ",-1";
                }
                else
                {
                    resultString += "," + dr["cDDRow"].ToString();
                }
            }
            dt.Dispose();
            return resultString;
        }

        /// <summary>
        /// Duplicates an existing row; rowCountOfDocument is read here as a mode flag, not as a
        /// count: 1 puts the copy directly before the source row, 2 appends it after the current
        /// last row.
        /// </summary>
        public string CreateRowInDocumentByCopySpicialRow(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;


            string docDate;
            int idDoc = c2db.IsDocNumberValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);

            if (idDoc < 0)
            {
                if (idDoc == -1)
                    return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc == -2)
                    return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idDoc == -3)
                    return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc < -10000000)
                    return "err,این سند قطعی شده و امکان ویرایش سند و یا ردیف های آن و همچنین حذف سند و یا حذف و اضافه نمودن ردیفهای آن وجود ندارد";
            }

            int idRow = c2db.IsRowOfDocumentValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo);
            if (idRow < 0)
            {
                if (idRow == -1)
                    return "err,این شماره ردیف برای این سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idRow == -2)
                    return "err,این شماره ردیف برای این سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idRow == -3)
                    return "err,این شماره ردیف برای این سند وجود دارد ولی محتوای سند و ردیف دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
            }

            if (idRow != int.Parse(bCCAM.CurrentRowNo))
            {
                return "err,این شماره ردیف برای این سند وجود دارد اما بدلیل وجود خطای درون سیستم امکان ویرایش وجود ندارد لطفا با مدیر سیستم تماس بگیرید";
            }

            // The requested row number may not be greater than idDoc; a parse failure throws as in
            // the other methods.
            if (int.Parse(bCCAM.CurrentRowNo) > idDoc)
            {
                return "err,شماره ردیف انتخاب شده اشتباه میباشد";
            }

            string sqlExpress = "";
            // Mode 1 sends the shift and the copy as one batch: after rows at or above
            // CurrentRowNo move up by one, the source row sits at CurrentRowNo + 1, which is why
            // the SELECT reads that number.
            if (bCCAM.rowCountOfDocument == 1)
            {
                sqlExpress = sqlExpress + " Update AccDocumentDetail Set DD_RowNo = (DD_RowNo + 1) WHERE(FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND(DD_RowNo >= " + bCCAM.CurrentRowNo + ")  AND(FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";

                sqlExpress += " INSERT INTO AccDocumentDetail ";
                sqlExpress += "         (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, DocumentModelId, ";
                sqlExpress += "         UserCreatorCode, LastUserUpdated, UpdatedOnUtc) ";
                sqlExpress += "     SELECT FK_Document, ";
                // Worked case: copying row 3 of rows 1..5 turns 3..5 into 4..6, then reads row 4
                // (the old row 3) and inserts its copy as row 3, so the copy ends up above the
                // original.
                sqlExpress += "     " + (bCCAM.CurrentRowNo) + " As DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, ";
                sqlExpress += "                         DocumentModelId, N'" + userCode + "' AS UserCreatorCode, N'" + userCode + "' AS LastUserUpdated, GETUTCDATE() AS UpdatedOnUtc ";
                sqlExpress += "     FROM AccDocumentDetail AS AccDocumentDetail_1 ";
                sqlExpress += "     WHERE(FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (DD_RowNo = " + (int.Parse(bCCAM.CurrentRowNo) + 1).ToString() + ")  AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";

            }
            else if (bCCAM.rowCountOfDocument == 2)
            {
                // Mode 2 needs no shift; the source row keeps its number and only the new row gets
                // a fresh one.
                sqlExpress += " INSERT INTO AccDocumentDetail ";
                sqlExpress += "         (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, DocumentModelId, ";
                sqlExpress += "         UserCreatorCode, LastUserUpdated, UpdatedOnUtc) ";
                sqlExpress += " SELECT FK_Document, ";
                // The new number is worked out inside the statement as the document's current
                // maximum plus one, e.g. 8 for rows 1..7.
                sqlExpress += " (Select Max(DD_RowNo) + 1 as MDDRow From  AccDocumentDetail AS AccDocumentDetail_2 ";
                sqlExpress += " WHERE (FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')) ";
                sqlExpress += " As DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, ";
                sqlExpress += "           DocumentModelId, N'" + userCode + "' AS UserCreatorCode, N'" + userCode + "' AS LastUserUpdated, GETUTCDATE() AS UpdatedOnUtc ";
                sqlExpress += " FROM AccDocumentDetail AS AccDocumentDetail_1 ";
                sqlExpress += " WHERE (FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (DD_RowNo = " + bCCAM.CurrentRowNo + ")  AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";
            }



            // Only a negative result counts as failure, so a batch that inserts nothing still
            // returns "OK,OK".
            if (c2db.ExecuteSqlUsingTransaction(sqlExpress, null) < 0)
            {

                return "false,false";
            }
            return "OK,OK";
        }



        /// <summary>
        /// Moves one row to a new position and renumbers the rows between; rowCountOfDocument is
        /// used here as the destination row number, not as a count.
        /// </summary>
        public string MoveSpicialRowInDocumentToNewNumber(CurrentCustomerActivityModel bCCAM)
        {

            string userCode;
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;


            string docDate;
            int idDoc = c2db.IsDocNumberValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);

            if (idDoc < 0)
            {
                if (idDoc == -1)
                    return "err,این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc == -2)
                    return "err,این شماره سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idDoc == -3)
                    return "err,این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                else if (idDoc < -10000000)
                    return "err,این سند قطعی شده و امکان ویرایش سند و یا ردیف های آن و همچنین حذف سند و یا حذف و اضافه نمودن ردیفهای آن وجود ندارد";
            }

            int idRow = c2db.IsRowOfDocumentValid(convertedHolderId, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo);
            if (idRow < 0)
            {
                if (idRow == -1)
                    return "err,این شماره ردیف برای این سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                else if (idRow == -2)
                    return "err,این شماره ردیف برای این سند وجود ندارد بنابر این امکان ویرایش آن مقدور نخواهد بود";
                else if (idRow == -3)
                    return "err,این شماره ردیف برای این سند وجود دارد ولی محتوای سند و ردیف دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
            }

            if (idRow != int.Parse(bCCAM.CurrentRowNo))
            {
                return "err,این شماره ردیف برای این سند وجود دارد اما بدلیل وجود خطای درون سیستم امکان ویرایش وجود ندارد لطفا با مدیر سیستم تماس بگیرید";
            }

            // The destination may not be greater than idDoc; the source row was already checked
            // above.
            if (bCCAM.rowCountOfDocument > idDoc)
            {
                return "err,شماره ردیف مقصد نباید از تعداد ردیفها بیشتر باشد";
            }
            string sqlExpress = "";
            // One UPDATE over every row of the document, so the moved row and the rows it passes
            // are renumbered in the same statement.
            sqlExpress += " Update AccDocumentDetail Set DD_RowNo = ";
            // The moved row takes the destination number directly; every other row goes through
            // the nested cases below.
            sqlExpress += " Case When DD_RowNo = " + bCCAM.CurrentRowNo + " then " + bCCAM.rowCountOfDocument + " else  ";
            // Rows below the smaller of source and destination keep their numbers.
            sqlExpress += "     Case When DD_RowNo < Case When " + bCCAM.CurrentRowNo + " > " + bCCAM.rowCountOfDocument + " then " + bCCAM.rowCountOfDocument + " else " + bCCAM.CurrentRowNo + " end then DD_RowNo else   ";
            // Moving up (source greater than destination) picks rows from the destination to
            // source - 1; moving down picks rows from source + 1 up to the destination.
            sqlExpress += "         Case When DD_RowNo > Case When " + bCCAM.CurrentRowNo + " > " + bCCAM.rowCountOfDocument + " then " + (bCCAM.rowCountOfDocument - 1) + " else " + bCCAM.CurrentRowNo + " end And DD_RowNo <= Case When " + bCCAM.CurrentRowNo + " > " + bCCAM.rowCountOfDocument + " then " + (int.Parse(bCCAM.CurrentRowNo) - 1) + " else " + bCCAM.rowCountOfDocument + " end ";
            sqlExpress += "            then ";
            // Moving row 5 to 2 in rows 1..6 makes 2, 3, 4 into 3, 4, 5; moving row 2 to 5 makes
            // 3, 4, 5 into 2, 3, 4; row 1 and row 6 stay put in both.
            sqlExpress += "               Case When " + bCCAM.CurrentRowNo + " > " + bCCAM.rowCountOfDocument + " then DD_RowNo+1 else DD_RowNo - 1 end ";
            sqlExpress += "            else     ";
            // Rows above the larger of source and destination keep their numbers; when source
            // equals destination, every row keeps its number.
            sqlExpress += " \t            Case When DD_RowNo > Case When " + bCCAM.CurrentRowNo + " > " + bCCAM.rowCountOfDocument + " then " + bCCAM.CurrentRowNo + " else " + bCCAM.rowCountOfDocument + " end then DD_RowNo ";
            sqlExpress += "               end ";
            sqlExpress += "         end ";
            sqlExpress += "     end ";
            sqlExpress += " end ";
            sqlExpress += " Where FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "' And FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "' AND FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "' ";


            // Any non-negative count is treated as success, including zero rows changed.
            if (c2db.AlterValue(sqlExpress) >= 0)

                return "OK,OK";
            else
            {
                return "err,خطای 164 : فرایند انتقال سطر جاری به شماره ردیف جدید بطور کامل صورت نگرفت و نرم افزار در میانه کار با خطای غیر قابل پیش بینی مواجه شد";

            }

        }



        /// <summary>
        /// Returns the one detail row, joined with its document header, as JSON, or null when the
        /// request check fails, the row number is not numeric, or the query does not give exactly
        /// one row.
        /// </summary>
        public string getDetailsRowForReport(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int convertedHolderId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (convertedHolderId <= 0)
                return null;

            int rowNo;
            // TryParse makes a non-numeric row number return null here instead of throwing, and
            // the raw CurrentRowNo text is then used in the query.
            if (!int.TryParse(bCCAM.CurrentRowNo, out rowNo))
                return null;

            string sqlExpress = " ";

            sqlExpress += " SELECT        AccDocument.Id, AccDocument.D_No, AccDocument.D_Date,  AccDocument.FK_FinanceYear,  ";
            sqlExpress += "                          AccDocument.FK_Company, AccDocumentDetail.Id AS DetailId, AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle,  ";
            sqlExpress += "                          AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description, AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate  ";
            // The inner joins tie the row to a [User] record of the same company and finance year,
            // to that FinanceYear, and to the Company of the holder; the title tables are outer
            // joins, so a row whose account codes have no matching title still comes back.
            sqlExpress += " FROM            AccGroup INNER JOIN ";
            // The company columns of AccGroup and AccKolTitle are compared under the Arabic_CI_AS
            // collation.
            sqlExpress += "                          AccKolTitle ON AccGroup.FK_Company = AccKolTitle.FK_Company COLLATE Arabic_CI_AS AND AccGroup.G_Code = AccKolTitle.FK_Group RIGHT OUTER JOIN ";
            sqlExpress += "                          [User] INNER JOIN ";
            sqlExpress += "                          AccDocument INNER JOIN ";
            sqlExpress += "                          AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON  ";
            sqlExpress += "                          [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND [User].FK_Company = AccDocument.FK_Company INNER JOIN ";
            sqlExpress += "                          FinanceYear ON [User].FK_Company = FinanceYear.FK_Company AND [User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN ";
            sqlExpress += "                          HolderInfo INNER JOIN ";
            sqlExpress += "                          Company ON HolderInfo.ID_Holder = Company.ID_Holder ON [User].FK_Company = Company.C_Code LEFT OUTER JOIN ";
            sqlExpress += "                          AccTafziliTitle ON AccDocumentDetail.FK_TafziliTitle = AccTafziliTitle.TT_Code AND AccDocumentDetail.FK_MoeenTitle = AccTafziliTitle.FK_MoeenTitle AND AccDocumentDetail.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND  ";
            sqlExpress += "                          AccDocumentDetail.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccTafziliTitle.FK_Company LEFT OUTER JOIN ";
            sqlExpress += "                          AccMoeenTitle ON AccDocumentDetail.FK_KolTitle = AccMoeenTitle.FK_KolTitle AND AccDocumentDetail.FK_MoeenTitle = AccMoeenTitle.MT_Code AND AccDocumentDetail.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND ";
            sqlExpress += "                           AccDocumentDetail.FK_Company = AccMoeenTitle.FK_Company ON AccKolTitle.FK_Company = AccDocumentDetail.FK_Company AND AccKolTitle.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND  ";
            sqlExpress += "                          AccKolTitle.KT_Code = AccDocumentDetail.FK_KolTitle LEFT OUTER JOIN ";
            sqlExpress += "                          AccCenterTitle ON AccDocumentDetail.FK_CenterTitle = AccCenterTitle.CT_Code AND AccDocumentDetail.FK_FinanceYear = AccCenterTitle.FK_FinanceYear AND  ";
            sqlExpress += "                          AccDocumentDetail.FK_Company = AccCenterTitle.FK_Company ";
            // Restricting on the user code, holder id, company, finance year, document number and
            // row number makes the query return at most that single row when those keys match only
            // once.
            sqlExpress += " WHERE        ([User].U_Code = N'" + userCode + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ([User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (HolderInfo.ID_Holder = " + convertedHolderId.ToString() + ")  AND (AccDocument.D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "')  AND (AccDocumentDetail.DD_RowNo = " + bCCAM.CurrentRowNo + ") ";
            // Grouping by every selected column folds together copies of the same row that the
            // joins could produce, for example from several AccGroup matches.
            sqlExpress += " GROUP BY AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocumentDetail.Id,  ";
            sqlExpress += "                          AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle, AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description,  ";
            sqlExpress += "                          AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate ";
            sqlExpress += " ORDER BY AccDocument.D_No, AccDocument.D_Date, AccDocumentDetail.DD_RowNo ";

            DataTable dt = c2db.ExecuteReaderSqlStr(sqlExpress);

            // Zero rows and more than one row are both answered with null.
            if (dt.Rows.Count != 1 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            return ToListLinq.DataTableToJSONWithJSONNet(dt);
        }


    }
}
