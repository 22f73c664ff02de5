/*
 * Serves five accounting reports over WCF, each as one self-contained call. Every method first
 * checks the caller's group, company and session through c2db.CheckRequest, then builds six string
 * SqlParameters and runs one stored procedure through c2db.ExecuteAccStoredProcedureList. The
 * three header-style methods need exactly one row and copy its columns onto a model seeded from
 * the request. The two detail methods need at least one row and map each row to a list item. All
 * methods share the single DbAcc field, and none relies on another being called first.
 */
using Acc4Service.Core.Domain.ReportViewModel;
using AccAllService.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel.Activation;
using System.Collections.Generic;

namespace AccAllService
{
    /// <summary>
    /// With InstanceContextMode.Single the host creates one AccCustRep object and routes every call
    /// to it, so any field added here is shared by all callers and all requests, not kept per
    /// request.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class AccCustRep : IAccCustRep
    {
        /// <summary>
        /// The only data-access object, used by every method for both the session check and the
        /// stored-procedure call; because the service instance is a singleton, it lives as long as
        /// the service host.
        /// </summary>
        private DbAcc c2db = new DbAcc();

        /// <summary>
        /// Builds the page header for the two-column flow report from dbo.GetHeaderOfFlow2Columns,
        /// using the three coding codes in the request as the filter.
        /// </summary>
        public Flow2ColumnsHeaderRepot GetHeaderOfFlow2ColumnsReport(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            // A result of zero or less rejects the request. The caller gets null, not a fault, so
            // a rejected session looks the same as missing data. userCode is filled by the check
            // but not used here.
            if (c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode)<=0)
            {
                return null;
            }

            // These six parameter names are fixed for every procedure in this class; only the
            // values bound to @BR_P1 to @BR_P3 change from one report to the next.
            SqlParameter _BR_SESION = new SqlParameter();
            _BR_SESION.ParameterName = "@BR_SESION";
            _BR_SESION.Value = bCCAM.CurrentSessionStr;
            _BR_SESION.DbType = DbType.String;

            SqlParameter _BR_COMPANY = new SqlParameter();
            _BR_COMPANY.ParameterName = "@BR_COMPANY";
            _BR_COMPANY.Value = bCCAM.CurrentCompanyId;
            _BR_COMPANY.DbType = DbType.String;

            SqlParameter _BR_FINANCE = new SqlParameter();
            _BR_FINANCE.ParameterName = "@BR_FINANCE";
            _BR_FINANCE.Value = bCCAM.CurrentFinanceYear;
            _BR_FINANCE.DbType = DbType.String;

            SqlParameter _BR_P1 = new SqlParameter();
            _BR_P1.ParameterName = "@BR_P1";
            // @BR_P1 to @BR_P3 carry the KT, MT and TT codes; a null CodingConditionParameterItem
            // throws NullReferenceException here, before any query runs.
            _BR_P1.Value = bCCAM.CodingConditionParameterItem.KT_Code;
            _BR_P1.DbType = DbType.String;

            SqlParameter _BR_P2 = new SqlParameter();
            _BR_P2.ParameterName = "@BR_P2";
            _BR_P2.Value = bCCAM.CodingConditionParameterItem.MT_Code;
            _BR_P2.DbType = DbType.String;

            SqlParameter _BR_P3 = new SqlParameter();
            _BR_P3.ParameterName = "@BR_P3";
            _BR_P3.Value = bCCAM.CodingConditionParameterItem.TT_Code;
            _BR_P3.DbType = DbType.String;

            // The parameters go to the procedure in this fixed order, and the same order is used
            // by every method in the class.
            DataTable dt = c2db.ExecuteAccStoredProcedureList("dbo.GetHeaderOfFlow2Columns",
                   _BR_SESION, _BR_COMPANY, _BR_FINANCE, _BR_P1, _BR_P2, _BR_P3);
            // Exactly one row is required. Zero rows, several rows or a table with row errors all
            // give null, and the table is disposed on this early exit as well.
            if (dt.Rows.Count != 1 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            Flow2ColumnsHeaderRepot flow2ColumnsHeader = new Flow2ColumnsHeaderRepot();
            flow2ColumnsHeader.FK_KolTitle = bCCAM.CodingConditionParameterItem.KT_Code;
            flow2ColumnsHeader.FK_MoeenTitle = bCCAM.CodingConditionParameterItem.MT_Code;
            flow2ColumnsHeader.FK_TafziliTitle = bCCAM.CodingConditionParameterItem.TT_Code;
            // Keeps only the first two characters of the finance year, so "9901" becomes "99". A
            // shorter string throws ArgumentOutOfRangeException, and a null one throws
            // NullReferenceException.
            flow2ColumnsHeader.FK_FinanceYear = bCCAM.CurrentFinanceYear.Substring(0, 2);
            flow2ColumnsHeader.FK_Company = bCCAM.CurrentCompanyId;
            flow2ColumnsHeader.LogoImgUrl = "";

            // Runs exactly once because of the row check above. It replaces FK_Company, first set
            // from the id, with the C_Name column, so callers receive the company name and not the
            // id.
            foreach (DataRow drow in dt.Rows)
            {
                // DBNull.ToString() returns an empty string, so a null database column becomes ""
                // in the model rather than null.
                flow2ColumnsHeader.KT_Description = drow["KT_Description"].ToString();
                flow2ColumnsHeader.MT_Description = drow["MT_Description"].ToString();
                flow2ColumnsHeader.TT_Description = drow["TT_Description"].ToString();
                flow2ColumnsHeader.FK_Company = drow["C_Name"].ToString();
                flow2ColumnsHeader.LogoImgUrl = drow["LogoImgUrl"].ToString();
            }
            dt.Dispose();
            return flow2ColumnsHeader;
        }

        /// <summary>
        /// Follows the same steps as the flow header, using dbo.GetTKMT. It also reads six running
        /// totals, a debit and credit pair at each of the three coding levels.
        /// </summary>
        public TotalKMTReport GetTotalKMTReport(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            if (c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode)<=0)
            {
                return null;
            }

            SqlParameter _BR_SESION = new SqlParameter();
            _BR_SESION.ParameterName = "@BR_SESION";
            _BR_SESION.Value = bCCAM.CurrentSessionStr;
            _BR_SESION.DbType = DbType.String;

            SqlParameter _BR_COMPANY = new SqlParameter();
            _BR_COMPANY.ParameterName = "@BR_COMPANY";
            _BR_COMPANY.Value = bCCAM.CurrentCompanyId;
            _BR_COMPANY.DbType = DbType.String;

            SqlParameter _BR_FINANCE = new SqlParameter();
            _BR_FINANCE.ParameterName = "@BR_FINANCE";
            _BR_FINANCE.Value = bCCAM.CurrentFinanceYear;
            _BR_FINANCE.DbType = DbType.String;

            SqlParameter _BR_P1 = new SqlParameter();
            _BR_P1.ParameterName = "@BR_P1";
            _BR_P1.Value = bCCAM.CodingConditionParameterItem.KT_Code;
            _BR_P1.DbType = DbType.String;

            SqlParameter _BR_P2 = new SqlParameter();
            _BR_P2.ParameterName = "@BR_P2";
            _BR_P2.Value = bCCAM.CodingConditionParameterItem.MT_Code;
            _BR_P2.DbType = DbType.String;

            SqlParameter _BR_P3 = new SqlParameter();
            _BR_P3.ParameterName = "@BR_P3";
            _BR_P3.Value = bCCAM.CodingConditionParameterItem.TT_Code;
            _BR_P3.DbType = DbType.String;

            DataTable dt = c2db.ExecuteAccStoredProcedureList("dbo.GetTKMT",
                   _BR_SESION, _BR_COMPANY, _BR_FINANCE, _BR_P1, _BR_P2, _BR_P3);
            // Same single-row rule as the header method: anything but one error-free row gives
            // null, after the table is disposed.
            if (dt.Rows.Count != 1 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            TotalKMTReport totalkmtReport = new TotalKMTReport();
            totalkmtReport.FK_KolTitle = bCCAM.CodingConditionParameterItem.KT_Code;
            totalkmtReport.FK_MoeenTitle = bCCAM.CodingConditionParameterItem.MT_Code;
            totalkmtReport.FK_TafziliTitle = bCCAM.CodingConditionParameterItem.TT_Code;
            // Same two-character cut as in the header method, with the same exceptions for short
            // or null finance years.
            totalkmtReport.FK_FinanceYear = bCCAM.CurrentFinanceYear.Substring(0, 2);
            totalkmtReport.FK_Company = bCCAM.CurrentCompanyId;
            totalkmtReport.LogoImgUrl = "";

            foreach (DataRow drow in dt.Rows)
            {
                totalkmtReport.KT_Description = drow["KT_Description"].ToString();
                totalkmtReport.MT_Description = drow["MT_Description"].ToString();
                totalkmtReport.TT_Description = drow["TT_Description"].ToString();
                totalkmtReport.FK_Company = drow["C_Name"].ToString();
                totalkmtReport.LogoImgUrl = drow["LogoImgUrl"].ToString();

                // long.Parse works on the column's text. A null column arrives as "" and throws
                // FormatException, as does a value with a fractional part such as "12.50". A value
                // beyond the range of long throws OverflowException. These exceptions are not
                // caught here, so they reach the caller as faults instead of a null result.
                totalkmtReport.TotalKolDebit = long.Parse(drow["TotalKolDebit"].ToString());
                totalkmtReport.TotalKolCredit = long.Parse(drow["TotalKolCredit"].ToString());

                totalkmtReport.TotalKolMoeenDebit = long.Parse(drow["TotalKolMoeenDebit"].ToString());
                totalkmtReport.TotalKolMoeenCredit = long.Parse(drow["TotalKolMoeenCredit"].ToString());

                totalkmtReport.TotalKolMoeenTafDebit = long.Parse(drow["TotalKolMoeenTafDebit"].ToString());
                totalkmtReport.TotalKolMoeenTafCredit = long.Parse(drow["TotalKolMoeenTafCredit"].ToString());
            }
            dt.Dispose();
            return totalkmtReport;
        }

        /// <summary>
        /// Returns the line items of the two-column flow report from dbo.GetDetailsOfFlow2Columns,
        /// one list entry per row, using the same six parameters as the header call.
        /// </summary>
        public List<Flow2ColumnsDetailsRepot> GetDetailsOfFlow2ColumnsReport(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            if (c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode)<=0)
            {
                return null;
            }

            SqlParameter _BR_SESION = new SqlParameter();
            _BR_SESION.ParameterName = "@BR_SESION";
            _BR_SESION.Value = bCCAM.CurrentSessionStr;
            _BR_SESION.DbType = DbType.String;

            SqlParameter _BR_COMPANY = new SqlParameter();
            _BR_COMPANY.ParameterName = "@BR_COMPANY";
            _BR_COMPANY.Value = bCCAM.CurrentCompanyId;
            _BR_COMPANY.DbType = DbType.String;

            SqlParameter _BR_FINANCE = new SqlParameter();
            _BR_FINANCE.ParameterName = "@BR_FINANCE";
            _BR_FINANCE.Value = bCCAM.CurrentFinanceYear;
            _BR_FINANCE.DbType = DbType.String;

            SqlParameter _BR_P1 = new SqlParameter();
            _BR_P1.ParameterName = "@BR_P1";
            _BR_P1.Value = bCCAM.CodingConditionParameterItem.KT_Code;
            _BR_P1.DbType = DbType.String;

            SqlParameter _BR_P2 = new SqlParameter();
            _BR_P2.ParameterName = "@BR_P2";
            _BR_P2.Value = bCCAM.CodingConditionParameterItem.MT_Code;
            _BR_P2.DbType = DbType.String;

            SqlParameter _BR_P3 = new SqlParameter();
            _BR_P3.ParameterName = "@BR_P3";
            _BR_P3.Value = bCCAM.CodingConditionParameterItem.TT_Code;
            _BR_P3.DbType = DbType.String;

            DataTable dt = c2db.ExecuteAccStoredProcedureList("dbo.GetDetailsOfFlow2Columns", _BR_SESION, _BR_COMPANY, _BR_FINANCE, _BR_P1, _BR_P2, _BR_P3);
            // Any number of rows above zero is accepted here. No rows gives null rather than an
            // empty list, so a caller cannot tell an empty result from a rejected session or a
            // table with errors.
            if (dt.Rows.Count == 0 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            // Items are appended in the order the procedure returns rows; nothing in this method
            // sorts or filters them.
            List<Flow2ColumnsDetailsRepot> flow2ColumnsDetails = new List<Flow2ColumnsDetailsRepot>();
            foreach (DataRow drow in dt.Rows)
            {
                Flow2ColumnsDetailsRepot fcd = new Flow2ColumnsDetailsRepot();
                fcd.D_No = drow["D_No"].ToString();
                fcd.D_Date = drow["D_Date"].ToString();
                // The row number is parsed as int, so a null column or a value outside the range
                // of int throws and stops the whole list.
                fcd.DD_RowNo = int.Parse(drow["DD_RowNo"].ToString());
                fcd.DD_Refrence = drow["DD_Refrence"].ToString();
                fcd.DD_RefrenceDate = drow["DD_RefrenceDate"].ToString();
                fcd.DD_Description = drow["DD_Description"].ToString();
                // The debit and credit columns are parsed on their own, and each has the same
                // FormatException and OverflowException cases as the totals report.
                fcd.DD_Debit = long.Parse(drow["DD_Debit"].ToString());
                fcd.DD_Credit = long.Parse(drow["DD_Credit"].ToString());
                fcd.FK_CenterTitle = drow["FK_CenterTitle"].ToString();
                flow2ColumnsDetails.Add(fcd);
            }
            dt.Dispose();

            return flow2ColumnsDetails;
        }

        /// <summary>
        /// Builds the header for a single accounting document from
        /// dbo.GetHeaderOfDocumentReportModel, keyed by CurrentDocumentNo rather than by coding
        /// codes.
        /// </summary>
        public DocumentHeaderRepotModel GetHeaderOfDocumentReportModel(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            if (c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode)<=0)
            {
                return null;
            }

            SqlParameter _BR_SESION = new SqlParameter();
            _BR_SESION.ParameterName = "@BR_SESION";
            _BR_SESION.Value = bCCAM.CurrentSessionStr;
            _BR_SESION.DbType = DbType.String;

            SqlParameter _BR_COMPANY = new SqlParameter();
            _BR_COMPANY.ParameterName = "@BR_COMPANY";
            _BR_COMPANY.Value = bCCAM.CurrentCompanyId;
            _BR_COMPANY.DbType = DbType.String;

            SqlParameter _BR_FINANCE = new SqlParameter();
            _BR_FINANCE.ParameterName = "@BR_FINANCE";
            _BR_FINANCE.Value = bCCAM.CurrentFinanceYear;
            _BR_FINANCE.DbType = DbType.String;

            SqlParameter _BR_P1 = new SqlParameter();
            _BR_P1.ParameterName = "@BR_P1";
            // The shared parameter layout is reused with new meanings: @BR_P1 and @BR_P3 both
            // carry the document number and @BR_P2 repeats the company id.
            _BR_P1.Value = bCCAM.CurrentDocumentNo;
            _BR_P1.DbType = DbType.String;

            SqlParameter _BR_P2 = new SqlParameter();
            _BR_P2.ParameterName = "@BR_P2";
            _BR_P2.Value = bCCAM.CurrentCompanyId;
            _BR_P2.DbType = DbType.String;

            SqlParameter _BR_P3 = new SqlParameter();
            _BR_P3.ParameterName = "@BR_P3";
            _BR_P3.Value = bCCAM.CurrentDocumentNo;
            _BR_P3.DbType = DbType.String;

            DataTable dt = c2db.ExecuteAccStoredProcedureList("dbo.GetHeaderOfDocumentReportModel",
                   _BR_SESION, _BR_COMPANY, _BR_FINANCE, _BR_P1, _BR_P2, _BR_P3);
            // One row is required, as in the other header methods.
            if (dt.Rows.Count != 1 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            DocumentHeaderRepotModel documentHeader = new DocumentHeaderRepotModel();
            // The finance year is the only field taken from the request that the row loop below
            // does not overwrite. FK_Company and LogoImgUrl are both replaced from the row.
            documentHeader.FK_FinanceYear = bCCAM.CurrentFinanceYear.Substring(0, 2);
            documentHeader.FK_Company = bCCAM.CurrentCompanyId;
            documentHeader.LogoImgUrl = "";

            foreach (DataRow drow in dt.Rows)
            {
                documentHeader.FK_Document = drow["FK_Document"].ToString();
                documentHeader.FK_DocumentDate = drow["FK_DocumentDate"].ToString();
                documentHeader.D_Description = drow["D_Description"].ToString();
                documentHeader.FK_Company = drow["C_Name"].ToString();
                documentHeader.LogoImgUrl = drow["LogoImgUrl"].ToString();
            }
            dt.Dispose();
            return documentHeader;
        }

        /// <summary>
        /// Returns the lines of one document from dbo.GetDetailsOfDocumentReportModel, with the
        /// same document-keyed parameters as GetHeaderOfDocumentReportModel.
        /// </summary>
        public List<DocumentDetailsRepotModel> GetDetailsOfDocumentReportModel(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            if (c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode) <= 0)
            {
                return null;
            }

            SqlParameter _BR_SESION = new SqlParameter();
            _BR_SESION.ParameterName = "@BR_SESION";
            _BR_SESION.Value = bCCAM.CurrentSessionStr;
            _BR_SESION.DbType = DbType.String;

            SqlParameter _BR_COMPANY = new SqlParameter();
            _BR_COMPANY.ParameterName = "@BR_COMPANY";
            _BR_COMPANY.Value = bCCAM.CurrentCompanyId;
            _BR_COMPANY.DbType = DbType.String;

            SqlParameter _BR_FINANCE = new SqlParameter();
            _BR_FINANCE.ParameterName = "@BR_FINANCE";
            _BR_FINANCE.Value = bCCAM.CurrentFinanceYear;
            _BR_FINANCE.DbType = DbType.String;

            SqlParameter _BR_P1 = new SqlParameter();
            _BR_P1.ParameterName = "@BR_P1";
            _BR_P1.Value = bCCAM.CurrentDocumentNo;
            _BR_P1.DbType = DbType.String;

            SqlParameter _BR_P2 = new SqlParameter();
            _BR_P2.ParameterName = "@BR_P2";
            _BR_P2.Value = bCCAM.CurrentCompanyId;
            _BR_P2.DbType = DbType.String;

            SqlParameter _BR_P3 = new SqlParameter();
            _BR_P3.ParameterName = "@BR_P3";
            _BR_P3.Value = bCCAM.CurrentDocumentNo;
            _BR_P3.DbType = DbType.String;

            DataTable dt = c2db.ExecuteAccStoredProcedureList("dbo.GetDetailsOfDocumentReportModel", _BR_SESION, _BR_COMPANY, _BR_FINANCE, _BR_P1, _BR_P2, _BR_P3);
            // Null on no rows or row errors, matching GetDetailsOfFlow2ColumnsReport.
            if (dt.Rows.Count == 0 || dt.HasErrors)
            {
                dt.Dispose();
                return null;
            }

            List<DocumentDetailsRepotModel> documentDetails = new List<DocumentDetailsRepotModel>();
            foreach (DataRow drow in dt.Rows)
            {
                DocumentDetailsRepotModel docdetail = new DocumentDetailsRepotModel();
                docdetail.D_No = drow["D_No"].ToString();
                docdetail.FK_MoeenTitle = drow["FK_MoeenTitle"].ToString();
                docdetail.FK_KolTitle = drow["FK_KolTitle"].ToString();
                docdetail.FK_CenterTitle = drow["FK_CenterTitle"].ToString();
                docdetail.KT_Description = drow["KT_Description"].ToString();
                docdetail.DD_Description = drow["DD_Description"].ToString();
                // SignDebitCredit is kept as text, while the combined amount and the separate
                // debit and credit are parsed on their own; no check here ties the sign text to
                // the amounts.
                docdetail.SignDebitCredit = drow["SignDebitCredit"].ToString();
                docdetail.DD_Debit_Credit = long.Parse(drow["DD_Debit_Credit"].ToString());
                docdetail.DD_Debit = long.Parse(drow["DD_Debit"].ToString());
                docdetail.DD_Credit = long.Parse(drow["DD_Credit"].ToString());
                docdetail.MasterKolTitle = drow["MasterKolTitle"].ToString();
                // MasterOrderMoeen is parsed as int, so a null column or a value beyond the range
                // of int throws FormatException or OverflowException and no list is returned.
                docdetail.MasterOrderMoeen = int.Parse(drow["MasterOrderMoeen"].ToString());
                documentDetails.Add(docdetail);
            }
            dt.Dispose();

            return documentDetails;
        }
    }
}
