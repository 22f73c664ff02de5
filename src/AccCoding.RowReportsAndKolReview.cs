/*
 * Serves three read-only accounting queries: one line item of a document, all line items of a
 * document with their title descriptions, and a per-Kol balance review for a finance year. Each
 * public method first calls c2db.CheckRequest with the group identity, company and session string
 * from the CurrentCustomerActivityModel. A result of zero or less returns null; otherwise the
 * returned value and user code feed the query. Each query is built as SQL text with string values
 * passed through SqlText, run by c2db.ExecuteReaderSqlStr, and its DataTable rows are copied into
 * model objects before the table is disposed. Empty or erroneous results come back as null rather
 * than as empty collections.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using System.Data.Linq;
using System.Data;
using System.Web.Security;
using System.ServiceModel.Web;
using System.Xml.Serialization;
using Kendo.Mvc.UI;
using MD.PersianDateTime;
using AccAllService.Models;
using AccAllService.Models.AccDocument;
using System.ServiceModel.Activation;

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {
        /// <summary>
        /// Turns a value into text that can sit between single quotes in the SQL strings below:
        /// null becomes an empty string and each single quote is doubled, so ab'c becomes ab''c and
        /// the literal does not end early.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Loads one detail row, picked by CurrentDocumentNo and CurrentRowNo within the caller's
        /// company and finance year, and returns it as a DocumentDetailsModel. It returns null when
        /// the session check fails or the query does not yield exactly one row.
        /// </summary>
        public DocumentDetailsModel getDetailsRowOfDoc(CurrentCustomerActivityModel bCCAM)
        {
            string uCode = "";
            // A positive result is later matched against HolderInfo.ID_Holder, and uCode is
            // matched against [User].U_Code, so only rows reachable through the caller's user
            // record and the holder owning the company are returned.
            int vCheck = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out uCode);
            if (vCheck <= 0) return null;
            string sql = " ";
            sql += " SELECT        AccDocument.Id, AccDocument.D_No, AccDocument.D_Date,  AccDocument.FK_FinanceYear,  ";
            sql += "                          AccDocument.FK_Company, AccDocumentDetail.Id AS DetailId, AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle,  ";
            sql += "                          AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description, AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate  ";
            sql += " FROM            AccGroup INNER JOIN ";
            // AccGroup and AccKolTitle form the left side of a RIGHT OUTER JOIN whose ON clause
            // comes after the AccMoeenTitle join and matches Kol code, company and year. Every
            // detail row is therefore kept even without a matching Kol title or group. COLLATE
            // Arabic_CI_AS compares the two company codes under one collation.
            sql += "                          AccKolTitle ON AccGroup.FK_Company = AccKolTitle.FK_Company COLLATE Arabic_CI_AS AND AccGroup.G_Code = AccKolTitle.FK_Group RIGHT OUTER JOIN ";
            sql += "                          [User] INNER JOIN ";
            sql += "                          AccDocument INNER JOIN ";
            sql += "                          AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON  ";
            sql += "                          [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND [User].FK_Company = AccDocument.FK_Company INNER JOIN ";
            sql += "                          FinanceYear ON [User].FK_Company = FinanceYear.FK_Company AND [User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN ";
            sql += "                          HolderInfo INNER JOIN ";
            sql += "                          Company ON HolderInfo.ID_Holder = Company.ID_Holder ON [User].FK_Company = Company.C_Code LEFT OUTER JOIN ";
            sql += "                          AccTafziliTitle ON AccDocumentDetail.FK_TafziliTitle = AccTafziliTitle.TT_Code AND AccDocumentDetail.FK_MoeenTitle = AccTafziliTitle.FK_MoeenTitle AND AccDocumentDetail.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND  ";
            sql += "                          AccDocumentDetail.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccTafziliTitle.FK_Company LEFT OUTER JOIN ";
            sql += "                          AccMoeenTitle ON AccDocumentDetail.FK_KolTitle = AccMoeenTitle.FK_KolTitle AND AccDocumentDetail.FK_MoeenTitle = AccMoeenTitle.MT_Code AND AccDocumentDetail.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND ";
            sql += "                           AccDocumentDetail.FK_Company = AccMoeenTitle.FK_Company ON AccKolTitle.FK_Company = AccDocumentDetail.FK_Company AND AccKolTitle.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND  ";
            sql += "                          AccKolTitle.KT_Code = AccDocumentDetail.FK_KolTitle LEFT OUTER JOIN ";
            sql += "                          AccCenterTitle ON AccDocumentDetail.FK_CenterTitle = AccCenterTitle.CT_Code AND AccDocumentDetail.FK_FinanceYear = AccCenterTitle.FK_FinanceYear AND  ";
            sql += "                          AccDocumentDetail.FK_Company = AccCenterTitle.FK_Company ";
            // The filter ties every row to the caller: user code, company and finance year from
            // the session, the holder id from CheckRequest, then the document number and the row
            // number.
            sql += " WHERE        ([User].U_Code = N'" + SqlText(uCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ([User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (HolderInfo.ID_Holder = " + vCheck.ToString() + ")  AND (AccDocument.D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "')  AND (AccDocumentDetail.DD_RowNo = " + bCCAM.CurrentRowNo + ") ";
            // Grouping by every selected column acts as a DISTINCT, so identical rows produced by
            // the joins collapse to one; this matters for the exactly-one check below.
            sql += " GROUP BY AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocumentDetail.Id,  ";
            sql += "                          AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle, AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description,  ";
            sql += "                          AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate ";
            sql += " ORDER BY AccDocument.D_No, AccDocument.D_Date, AccDocumentDetail.DD_RowNo ";
            DataTable dtl5 = c2db.ExecuteReaderSqlStr(sql);
            // Zero rows (no such document or row) and more than one row both return null, and the
            // table is disposed on this path too.
            if (dtl5.Rows.Count != 1 || dtl5.HasErrors) { dtl5.Dispose(); return null; }
            DocumentDetailsModel dm = new DocumentDetailsModel();
            // With exactly one row guaranteed, the loop body runs once and fills dm.
            foreach (DataRow dr in dtl5.Rows)
            {
                // Numeric columns are read through ToString and Parse. A NULL there gives an empty
                // string and Parse throws a FormatException, so Id, DetailId, DD_RowNo, DD_Debit
                // and DD_Credit must be non-NULL; NULL text columns simply become empty strings.
                dm.DocumentModelId = Int64.Parse(dr["Id"].ToString());
                dm.Id = Int64.Parse(dr["DetailId"].ToString());
                dm.FK_Document = dr["D_No"].ToString();
                dm.DD_RowNo = int.Parse(dr["DD_RowNo"].ToString());
                dm.FK_KolTitle = dr["FK_KolTitle"].ToString();
                dm.FK_MoeenTitle = dr["FK_MoeenTitle"].ToString();
                dm.FK_TafziliTitle = dr["FK_TafziliTitle"].ToString();
                dm.FK_CenterTitle = dr["FK_CenterTitle"].ToString();
                dm.DD_Description = dr["DD_Description"].ToString();
                dm.DD_Debit = Int64.Parse(dr["DD_Debit"].ToString());
                dm.DD_Credit = Int64.Parse(dr["DD_Credit"].ToString());
                dm.DD_Refrence = dr["DD_Refrence"].ToString();
                dm.DD_RefrenceDate = dr["DD_RefrenceDate"].ToString();
                dm.FK_FinanceYear = dr["FK_FinanceYear"].ToString();
                dm.FK_Company = dr["FK_Company"].ToString();
            }
            dtl5.Dispose();
            return dm;
        }

        /// <summary>
        /// Returns every detail row of the document CurrentDocumentNo, ordered by row number. Each
        /// row carries the document header fields and the descriptions of the group, Kol, Moeen,
        /// Tafzili and Center titles it points at.
        /// </summary>
        public List<DocumentDetailsViewModel> ReportDocDetailList(CurrentCustomerActivityModel bCCAM)
        {
            string uCode = "";
            int vCheck = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out uCode);
            if (vCheck <= 0) return null;
            string docDate = "";
            // IsDocNumberValid checks the document number against holder, company and year and
            // hands back a date through docDate. Results -1, -2 and -3 end the call with null; any
            // other value, including other negatives, lets the query run.
            int vv = c2db.IsDocNumberValid(vCheck, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out docDate);
            if (vv < 0)
            {
                if (vv == -1) return null;
                if (vv == -2) return null;
                if (vv == -3) return null;
            }
            string sql = " ";
            // The CASE turns the D_Finalized flag into text: a fixed label when the flag is 1, and
            // an empty string for 0 or NULL.
            sql += " SELECT        AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, CASE WHEN AccDocument.D_Finalized = 1 THEN 'نهایی شده' ELSE '' END AS D_Finalized, AccDocument.FK_FinanceYear,  ";
            sql += "                          AccDocument.FK_Company, AccDocument.D_Include, AccDocumentDetail.Id AS DetailId, AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle,  ";
            sql += "                          AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description, AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate,  ";
            // These descriptions come from outer-joined title tables. A row whose codes match no
            // title still appears, and its descriptions become empty strings after ToString.
            sql += "                          AccKolTitle.KT_Description, AccGroup.G_Description, AccMoeenTitle.MT_Description, AccTafziliTitle.TT_Description, AccCenterTitle.CT_Description  ";
            sql += " FROM            AccGroup INNER JOIN ";
            sql += "                          AccKolTitle ON AccGroup.FK_Company = AccKolTitle.FK_Company COLLATE Arabic_CI_AS AND AccGroup.G_Code = AccKolTitle.FK_Group RIGHT OUTER JOIN ";
            sql += "                          [User] INNER JOIN ";
            sql += "                          AccDocument INNER JOIN ";
            sql += "                          AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND AccDocument.FK_Company = AccDocumentDetail.FK_Company ON  ";
            sql += "                          [User].FK_FinanceYear = AccDocument.FK_FinanceYear AND [User].FK_Company = AccDocument.FK_Company INNER JOIN ";
            sql += "                          FinanceYear ON [User].FK_Company = FinanceYear.FK_Company AND [User].FK_FinanceYear = FinanceYear.FY_Code INNER JOIN ";
            sql += "                          HolderInfo INNER JOIN ";
            sql += "                          Company ON HolderInfo.ID_Holder = Company.ID_Holder ON [User].FK_Company = Company.C_Code LEFT OUTER JOIN ";
            sql += "                          AccTafziliTitle ON AccDocumentDetail.FK_TafziliTitle = AccTafziliTitle.TT_Code AND AccDocumentDetail.FK_MoeenTitle = AccTafziliTitle.FK_MoeenTitle AND AccDocumentDetail.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND  ";
            sql += "                          AccDocumentDetail.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccTafziliTitle.FK_Company LEFT OUTER JOIN ";
            sql += "                          AccMoeenTitle ON AccDocumentDetail.FK_KolTitle = AccMoeenTitle.FK_KolTitle AND AccDocumentDetail.FK_MoeenTitle = AccMoeenTitle.MT_Code AND AccDocumentDetail.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND ";
            sql += "                           AccDocumentDetail.FK_Company = AccMoeenTitle.FK_Company ON AccKolTitle.FK_Company = AccDocumentDetail.FK_Company AND AccKolTitle.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND  ";
            sql += "                          AccKolTitle.KT_Code = AccDocumentDetail.FK_KolTitle LEFT OUTER JOIN ";
            sql += "                          AccCenterTitle ON AccDocumentDetail.FK_CenterTitle = AccCenterTitle.CT_Code AND AccDocumentDetail.FK_FinanceYear = AccCenterTitle.FK_FinanceYear AND  ";
            sql += "                          AccDocumentDetail.FK_Company = AccCenterTitle.FK_Company ";
            // Same filter as in getDetailsRowOfDoc but without the row number, so all rows of the
            // document match.
            sql += " WHERE        ([User].U_Code = N'" + SqlText(uCode) + "') AND ([User].FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND ([User].FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (HolderInfo.ID_Holder = " + vCheck.ToString() + ")  AND (AccDocument.D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') ";
            // Grouping by every selected column removes duplicates from the joins. D_Finalized is
            // grouped by its raw column, from which the CASE output is derived.
            sql += " GROUP BY AccDocument.Id, AccDocument.D_No, AccDocument.D_Date, AccDocument.D_Description, AccDocument.FK_FinanceYear, AccDocument.FK_Company, AccDocument.D_Finalized, AccDocument.D_Include, AccDocumentDetail.Id,  ";
            sql += "                          AccDocumentDetail.DD_RowNo, AccDocumentDetail.FK_KolTitle, AccDocumentDetail.FK_MoeenTitle, AccDocumentDetail.FK_TafziliTitle, AccDocumentDetail.FK_CenterTitle, AccDocumentDetail.DD_Description,  ";
            sql += "                          AccDocumentDetail.DD_Debit, AccDocumentDetail.DD_Credit, AccDocumentDetail.DD_Refrence, AccDocumentDetail.DD_RefrenceDate, AccKolTitle.KT_Description, AccGroup.G_Description, AccMoeenTitle.MT_Description,  ";
            sql += "                          AccTafziliTitle.TT_Description , AccCenterTitle.CT_Description ";
            sql += " ORDER BY AccDocument.D_No, AccDocument.D_Date, AccDocumentDetail.DD_RowNo ";
            DataTable dtl5 = c2db.ExecuteReaderSqlStr(sql);
            // An empty result returns null, not an empty list, so callers have to check for null.
            if (dtl5.Rows.Count <= 0 || dtl5.HasErrors) { dtl5.Dispose(); return null; }
            List<DocumentDetailsViewModel> dmList = new List<DocumentDetailsViewModel>();
            // One view model is built per row and added in ORDER BY order, that is, by row number
            // within the document.
            foreach (DataRow dr in dtl5.Rows)
            {
                DocumentDetailsViewModel dm = new DocumentDetailsViewModel();
                dm.DocumentModelId = Int64.Parse(dr["Id"].ToString());
                dm.Id = Int64.Parse(dr["DetailId"].ToString());
                dm.FK_Document = dr["D_No"].ToString();
                dm.DD_RowNo = int.Parse(dr["DD_RowNo"].ToString());
                dm.FK_KolTitle = dr["FK_KolTitle"].ToString();
                dm.FK_MoeenTitle = dr["FK_MoeenTitle"].ToString();
                dm.FK_TafziliTitle = dr["FK_TafziliTitle"].ToString();
                dm.FK_CenterTitle = dr["FK_CenterTitle"].ToString();
                dm.DD_Description = dr["DD_Description"].ToString();
                dm.DD_Debit = Int64.Parse(dr["DD_Debit"].ToString());
                dm.DD_Credit = Int64.Parse(dr["DD_Credit"].ToString());
                dm.DD_Refrence = dr["DD_Refrence"].ToString();
                dm.DD_RefrenceDate = dr["DD_RefrenceDate"].ToString();
                dm.FK_FinanceYear = dr["FK_FinanceYear"].ToString();
                dm.FK_Company = dr["FK_Company"].ToString();
                dm.D_Finalized = dr["D_Finalized"].ToString();
                dm.D_Date = dr["D_Date"].ToString();
                dm.D_Description = dr["D_Description"].ToString();
                dm.CT_Description = dr["CT_Description"].ToString();
                dm.KT_Description = dr["KT_Description"].ToString();
                dm.MT_Description = dr["MT_Description"].ToString();
                dm.TT_Description = dr["TT_Description"].ToString();
                dm.G_Description = dr["G_Description"].ToString();
                dmList.Add(dm);
            }
            dtl5.Dispose();
            return dmList;
        }

        /// <summary>
        /// Builds the Kol-level review for the caller's company and finance year. Each entry covers
        /// one Kol title with total debit and credit, the net balance on its debit or credit side,
        /// the number of detail rows and the number of documents using it.
        /// </summary>
        public List<ReviewKolViewModel> ReviewForKol(CurrentCustomerActivityModel bCCAM)
        {
            string uCode = "";
            int vCheck = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out uCode);
            // Here vCheck and uCode only gate the call; the query itself filters by company and
            // finance year alone.
            if (vCheck <= 0) return null;
            string sql = "";

            // TotalDebit and TotalCredit split the net balance by side. With debits 500 and
            // credits 200, TotalDebit is 300 and TotalCredit 0. With debits 200 and credits 500,
            // they are 0 and 300. When the sums are equal, both are 0.
            sql += " SELECT   AccKolTitle.KT_Code, AccKolTitle.KT_Description, SUM(AccDocumentDetail.DD_Debit) AS SumDocDebit, SUM(AccDocumentDetail.DD_Credit) AS SumDocCredit, CASE WHEN SUM(AccDocumentDetail.DD_Debit)  ";
            sql += " 			> SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Debit) - SUM(AccDocumentDetail.DD_Credit) ELSE 0 END AS TotalDebit, CASE WHEN SUM(AccDocumentDetail.DD_Debit) 					  ";
            // CountOfRows counts detail rows for the Kol, so a document using the Kol on three
            // rows adds three here.
            sql += " 			< SUM(AccDocumentDetail.DD_Credit) THEN SUM(AccDocumentDetail.DD_Credit) - SUM(AccDocumentDetail.DD_Debit) ELSE 0 END AS TotalCredit, COUNT(AccDocumentDetail.FK_Document) AS CountOfRows, 		  ";
            sql += " 			DocumentCounter.CountOfDocNo																								  ";
            sql += " FROM	AccDocument INNER JOIN																												  ";
            sql += " 		AccDocumentDetail ON AccDocument.D_No = AccDocumentDetail.FK_Document AND AccDocument.FK_FinanceYear = AccDocumentDetail.FK_FinanceYear AND 		  ";
            sql += " 		AccDocument.FK_Company = AccDocumentDetail.FK_Company INNER JOIN																				  ";
            sql += " 		AccKolTitle ON AccDocument.FK_FinanceYear = AccKolTitle.FK_FinanceYear AND AccDocument.FK_Company = AccKolTitle.FK_Company AND AccDocumentDetail.FK_FinanceYear = AccKolTitle.FK_FinanceYear AND 	  ";
            sql += " 		AccDocumentDetail.FK_Company = AccKolTitle.FK_Company AND AccDocumentDetail.FK_KolTitle = AccKolTitle.KT_Code INNER JOIN									  ";
            // Joining FinanceYear with its date range keeps only documents whose D_Date lies
            // between the FY_FromDate and FY_ToDate of their year.
            sql += " 		FinanceYear ON AccDocument.FK_FinanceYear = FinanceYear.FY_Code AND AccDocument.FK_Company = FinanceYear.FK_Company AND AccDocument.D_Date >= FinanceYear.FY_FromDate AND 							  ";
            sql += " 		AccDocument.D_Date <= FinanceYear.FY_ToDate INNER JOIN																						  ";
            // DocumentCounter gives, per Kol, company and year, the number of distinct documents
            // that use the Kol. The inner t has one row per document and Kol. It is joined to
            // AccDocument_1 on company and year only, so every header pairs with every t row of
            // that year, and grouping by D_No and Kol gives the same count for each header.
            // Example: Kol 11 is used in documents 5 and 7, and the year has ten headers. That
            // gives ten groups each counting 2, which the outer GROUP BY folds into one row with
            // CountOfDocNo 2.
            sql += " 			(SELECT  CountOfDocNo, FK_KolTitle, FK_FinanceYear, FK_Company																			  ";
            sql += " 				FROM  (SELECT        COUNT(t.FK_Document) AS CountOfDocNo, t.FK_KolTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company											  ";
            sql += " 						FROM AccDocument AS AccDocument_1 INNER JOIN																											  ";
            sql += " 							(SELECT        FK_Document, FK_KolTitle, FK_Company, FK_FinanceYear																					  ";
            sql += " 								FROM            AccDocumentDetail AS AccDocumentDetail_1																											  ";
            sql += " 								GROUP BY FK_KolTitle, FK_Document, FK_Company, FK_FinanceYear) AS t ON AccDocument_1.FK_Company = t.FK_Company AND AccDocument_1.FK_FinanceYear = t.FK_FinanceYear					  ";
            sql += " 						GROUP BY AccDocument_1.D_No, t.FK_KolTitle, AccDocument_1.FK_FinanceYear, AccDocument_1.FK_Company) AS kolUsed															  ";
            sql += " 				GROUP BY CountOfDocNo, FK_KolTitle, FK_FinanceYear, FK_Company) AS DocumentCounter ON AccDocumentDetail.FK_Company = DocumentCounter.FK_Company AND 									  ";
            sql += " 		AccDocumentDetail.FK_FinanceYear = DocumentCounter.FK_FinanceYear AND AccDocumentDetail.FK_KolTitle = DocumentCounter.FK_KolTitle											  ";
            // The DocumentCounter counts span the whole year and are not narrowed by this WHERE
            // clause or by the date bounds that follow.
            sql += " WHERE   (AccKolTitle.FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND (AccKolTitle.FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "')																      ";
            // Each date bound is added only when its trimmed text is not empty. With both blank
            // the whole year is reported; with only the From date set, only the lower bound
            // applies. Bounds are compared as text against D_Date, so they must use the same
            // format as stored dates.
            sql += " " + (bCCAM.DateConditionParameterItem.FromPersianDate.Trim() == "" ? "" : " And ( AccDocument.D_Date >='" + SqlText(bCCAM.DateConditionParameterItem.FromPersianDate.Trim()) + "') ") + (bCCAM.DateConditionParameterItem.ToPersianDate.Trim() == "" ? "" : " And ( AccDocument.D_Date <='" + SqlText(bCCAM.DateConditionParameterItem.ToPersianDate.Trim()) + "') ") + "  ";
            // CountOfDocNo must be grouped on because it is not aggregated. It has one value per
            // Kol, so it does not split the groups.
            sql += " GROUP BY AccKolTitle.KT_Code, AccKolTitle.KT_Description, DocumentCounter.CountOfDocNo																			  ";
            sql += " order by AccKolTitle.KT_Code																														  ";

            DataTable dtl5 = c2db.ExecuteReaderSqlStr(sql);
            // As in the other methods, no rows or a table with errors gives null.
            if (dtl5.Rows.Count <= 0 || dtl5.HasErrors) { dtl5.Dispose(); return null; }
            List<ReviewKolViewModel> dmList = new List<ReviewKolViewModel>();
            foreach (DataRow dr in dtl5.Rows)
            {
                ReviewKolViewModel dm = new ReviewKolViewModel();
                dm.KT_Code = dr["KT_Code"].ToString();
                dm.KT_Description = dr["KT_Description"].ToString();
                // SumDocDebit or SumDocCredit is NULL only when every value summed in the group is
                // NULL; Parse then throws. The CASE columns fall back to 0 in that situation.
                dm.SumDocDebit = Int64.Parse(dr["SumDocDebit"].ToString());
                dm.SumDocCredit = Int64.Parse(dr["SumDocCredit"].ToString());
                dm.TotalDebit = Int64.Parse(dr["TotalDebit"].ToString());
                dm.TotalCredit = Int64.Parse(dr["TotalCredit"].ToString());
                dm.CountOfRows = Int32.Parse(dr["CountOfRows"].ToString());
                dm.CountOfDocNo = Int32.Parse(dr["CountOfDocNo"].ToString());
                dmList.Add(dm);

            }
            // The table is released on the success path as well, after all values have been copied
            // into the list.
            dtl5.Dispose();
            return dmList;
        }
    }
}
