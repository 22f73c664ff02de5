/*
 * Serves sign-up, login, session, company, finance-year, user and site-item setting data for an
 * accounting system over WCF, with all database work going through the shared c2db field. Most
 * public methods first pass group identity, company id and session string to CheckRequest, and
 * return null or false when the holder id it yields is not positive. They then run SQL text built
 * with SqlText quoting, or stored procedures fed flat arrays of name, type code, direction and
 * value. AccSignUpHolder creates a holder, then PLogin2Acc matches the user, saves or reuses a
 * session, builds the customer via GetCustomerByOldInfo and lists authorized companies.
 */
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using Acc4Service.Core;
using System.Collections.Generic;
using AccAllService.Models.Coding;
using Acc4Service.Core.Domain.Customers;
using AccAllService.Models.Setting;
using AccAllService.Models.Finance;
using AccAllService.Models.Company;
using System.Threading.Tasks;
using AccAllService.Models;

namespace AccAllService
{
    /// <summary>
    /// InstanceContextMode.Single makes WCF serve every call with one AccLogin object, so the c2db
    /// field below is one DbAcc shared by all requests for the service's lifetime. The
    /// compatibility attribute lets the service run whether or not ASP.NET compatibility mode is
    /// switched on.
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class AccLogin :  IAccLogin
    {
        /// <summary>
        /// Created once together with the service object. Every method reaches the database only
        /// through this instance, so anything DbAcc keeps between calls is shared by all callers.
        /// </summary>
        protected DbAcc c2db = new DbAcc();
        /// <summary>
        /// Switches the session's finance year through dbo.SetCurrentFinanceYear and reports only
        /// whether the procedure's reply starts with ok. A rejected request returns false just like
        /// a refusal by the procedure, so callers cannot tell the two apart.
        /// </summary>
        public  bool ChangeCurrentFinanceYear(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            // CheckRequest resolves the holder id from group identity, company id and session
            // string, and hands back the user code through the out parameter; that user code is
            // then sent to the procedure as BR_UC.
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            // CheckRequest runs before anything else, so a request it rejects reaches no
            // procedure; zero and negative ids are treated alike.
            if (idHolder <= 0)
            {
                return false;
            }

            // resultV only ever becomes 1, so the return value is simply whether the ok test below
            // passed.
            int resultV = 0;
            // Despite its name, CompanyIdNeed holds KT_Code of the coding item and is the value
            // sent as BR_UCF2; the company itself goes as BR_UCC.
            string CompanyIdNeed = bCCAM.CodingConditionParameterItem.KT_Code;
            string errMsg = string.Empty;
            // Each parameter takes four array entries: name, type code, direction and value. The
            // OUT entry carries "200" in its value slot, and the string the helper returns is what
            // the test below examines.
            string resultOfProcedureStr = c2db.ExecuteAccSPWithParametersAndReturnString("dbo.SetCurrentFinanceYear"
                                            , new string[] {    "BR_SESION", "16", "IN" , bCCAM.CurrentSessionStr                                            
                                                                , "BR_UC", "16", "IN" , userCode
                                                                , "BR_UCC", "16", "IN" , bCCAM.CurrentCompanyId
                                                                , "BR_UCF2", "16", "IN" , CompanyIdNeed                                                                
                                                                , "retCalcObject", "16", "OUT", "200"
                                            });
            // The test is case-insensitive and looks only at the text before the first comma: a
            // reply of "OK,3" or "ok" gives true, while "NOTOK,3" gives false because its first
            // part is "notok".
            if (resultOfProcedureStr.Split(',')[0].ToLower()=="ok")
            {
                resultV=1;
            }
            return (resultV == 1);
        }
        /// <summary>
        /// Lists finance years of the current company, but only when that company belongs to the
        /// checked holder and is active. All five fields come back as strings rather than dates or
        /// numbers.
        /// </summary>
        public  List<FinanceInfo> ListOfFinanceYearsCompany(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            
            List<FinanceInfo> Finances = new List<FinanceInfo>();
            // The join on C_Code = FK_Company limits years to the company row, and the WHERE part
            // ties that company to idHolder, so a company code belonging to another holder yields
            // no rows.
            string mstrSql = "SELECT FinanceYear.FY_RowNo,FinanceYear.FY_FromDate,FinanceYear.FY_ToDate,FinanceYear.FY_Code ,FinanceYear.FY_LastFYear ";
            mstrSql += " FROM FinanceYear INNER JOIN Company ON C_Code = FK_Company ";
            // idHolder is an int and goes into the text unquoted; the company id goes through
            // SqlText so an embedded apostrophe is doubled and stays inside the N'...' literal.
            mstrSql += " WHERE ( Company.C_Code = N'" + SqlText(bCCAM.CurrentCompanyId) + "' AND Company.ID_Holder = " + idHolder + "  AND Company.CompanyActive = 1 ) ";
            try
            {
                DataTable result = c2db.ExecuteReaderSqlStr(mstrSql);
                // An empty table is reported as null, not as an empty list, so null from this
                // method means no years, a table with errors, or an exception.
                if (result.Rows.Count <= 0 || result.HasErrors)
                {
                    result.Dispose();
                    return null;
                }
                // Rows keep whatever order the query returns; there is no ORDER BY, so callers
                // should not rely on year order.
                foreach (DataRow rw in result.Rows)
                {
                    FinanceInfo FinanceInfoItem = new FinanceInfo();
                    // ToString on a DBNull cell gives an empty string, so a missing value in any
                    // of these columns arrives as "" rather than null.
                    FinanceInfoItem.FY_RowNo = rw["FY_RowNo"].ToString();
                    FinanceInfoItem.FY_FromDate = rw["FY_FromDate"].ToString();
                    FinanceInfoItem.FY_ToDate = rw["FY_ToDate"].ToString();
                    FinanceInfoItem.FY_Code = rw["FY_Code"].ToString();
                    FinanceInfoItem.FY_LastFYear = rw["FY_LastFYear"].ToString();
                    Finances.Add(FinanceInfoItem);
                }
                result.Dispose();
            }
            catch (Exception)
            {     
                // Any exception during the query or the mapping is swallowed and reported as null,
                // the same as an empty result.
                return null;
            }            
            return Finances;
        }


        /// <summary>
        /// Grants, changes or removes a user's access to a company and finance year through
        /// dbo.AllocateCFUser. It returns the procedure's reply text, or a fixed failure message
        /// chosen by the operation when the reply is empty or an exception occurs.
        /// </summary>
        public string AllocateCFUser(CurrentCustomerActivityModel bCCAM)
        {
            string result = string.Empty;
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            // A rejected request returns null rather than a message, which lets callers tell a
            // session problem apart from an operation failure.
            if (idHolder <= 0)
            {
                return null;
            }

            try
            {                                
                string CmdResult = string.Empty;
                // Only the three row operations run the procedure. Any other actParameter leaves
                // CmdResult empty and falls through to the final else branch, returning the same
                // message as a failed update.
                if (bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable ||
                     bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ||
                     bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    // The general request model is reused with per-method meanings:
                    // CurrentDocumentNo carries the company code, CurrentRowNo the finance year,
                    // Id the user, CurrentFinanceYear the user's finance year, and pageSize a row
                    // count sent as BR_E2.
                    string CompanyId = bCCAM.CurrentDocumentNo;
                    string FinanceYear = bCCAM.CurrentRowNo;
                    string UsId = bCCAM.Id;
                    string UserFinanceYear = bCCAM.CurrentFinanceYear;
                    string rowcountToRegisterDocument = bCCAM.pageSize.ToString();
                    // The operation code is Update 1, Insert 0, Delete 2; the trailing "3" is
                    // never reached because of the guard above. FinanceProperties uses a different
                    // mapping, so codes must not be copied between the calls. An IpAddress longer
                    // than 200 characters is cut to its first 199, so 250 characters become 199
                    // while exactly 200 pass whole.
                    CmdResult = c2db.ExecuteAccSPWithParametersAndReturnString("dbo.AllocateCFUser", new string[] { "BR_SESION", "16", "IN" ,"SP_INTERNAL_KEY_PLACEHOLDER" /*Key Word For Counting Finance Year and Company of a holder*/
                                                                                                                        , "BR_1SESION ", "16", "IN" , bCCAM.CurrentSessionStr 
                                                                                                                        , "BR_CO", "16", "IN" , CompanyId
                                                                                                                        , "BR_FY", "16", "IN" , FinanceYear
                                                                                                                        , "BR_UN", "16", "IN" , UserFinanceYear /*Finance year current Code=1301 for example*/
                                                                                                                        , "BR_UCL", "16", "IN" , UsId
                                                                                                                        , "BR_E2", "11", "IN" , rowcountToRegisterDocument
                                                                                                                        , "BR_D2", "11", "IN" , bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable ? "1" :
                                                                                                                               bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ? "0" :
                                                                                                                               bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable ? "2" : "3"
                                                                                                                        , "BR_UPI", "16", "IN" , bCCAM.IpAddress.Length > 200 ? bCCAM.IpAddress.Substring(0, 199) : bCCAM.IpAddress
                                                                                                                        , "retCalcObject", "16", "OUT", "100" });
                    
                }
                // Any non-empty reply is passed back unchanged, error text included; the method
                // does not parse it.
                if (!string.IsNullOrEmpty(CmdResult))
                {
                    result = CmdResult;
                    
                }
                else
                {
                    // Insert and Delete get their own failure texts; Update and anything else
                    // share the last one.
                    if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                    {
                        result = "تخصیص سال مالی و کمپانی به کاربر با اشکال مواجه شد";
                    }
                    else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                    {
                        result = "حذف دسترسی کاربر به سال مالی مشخص شده با اشکال مواجه شد";
                    }
                    else
                    {
                        result = "ثبت تغییرات مشخصات کاربر با اشکال مواجه شد";
                    }
                }
            }
            catch (Exception excp)
            {
                string tempError = excp.Message;
                // Exceptions map to the same operation-based text as an empty reply, so the caller
                // receives no exception detail.
                if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                {
                    result = "تخصیص سال مالی و کمپانی به کاربر با اشکال مواجه شد";
                }
                else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    result = "حذف دسترسی کاربر به سال مالی مشخص شده با اشکال مواجه شد";
                }
                else
                {
                    result = "ثبت تغییرات مشخصات کاربر با اشکال مواجه شد";
                }
                
            }
            return result;
        }
        /// <summary>
        /// Inserts, updates or deletes a user record through dbo.ACC_UserCommandInDb, packing
        /// address, phone, coding and date fields of the request into a long parameter list. It
        /// returns the reply text, or an operation-specific failure message when the reply is empty
        /// or anything throws.
        /// </summary>
        public string UserProperties(CurrentCustomerActivityModel bCCAM)
        {
            string result = string.Empty;
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }

            try
            {                
                string CmdResult = string.Empty;
                if (bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable ||
                     bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ||
                     bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    string saltKey = string.Empty;
                    string passCreated = string.Empty;
                    string oldPassDecrypted = string.Empty;
                    // A non-empty Id is treated as the new password: it is hashed with a fresh
                    // salt and also run through EncryptFunc keyed by ToPersianDate, the same value
                    // that is sent as BR_UN. With an empty Id all three strings stay empty and are
                    // sent that way.
                    if (!string.IsNullOrEmpty(bCCAM.Id))
                    {
                        // Five random bytes encode to an eight-character Base64 salt ending in
                        // "=", and the SHA1 hex hash built from password plus salt is 40
                        // characters long.
                        saltKey = CreateSaltKey(5);
                        passCreated = CreatePasswordHash(bCCAM.Id, saltKey, "SHA1");
                        oldPassDecrypted = EncryptFunc(bCCAM.Id, bCCAM.DateConditionParameterItem.ToPersianDate);
                    }

                    string EmailAddress = "";
                    string PhonesNumbers = "";
                    string mobileNumbers = "";
                    // ToEndTime packs mobile|email|phones, and "-1" in any slot means none:
                    // "m1|-1|p1" gives mobile "m1", email "" and phones "p1". A value with only
                    // one '|' has no third part, so index 2 throws and the catch returns the
                    // failure text.
                    if (!string.IsNullOrEmpty(bCCAM.DateConditionParameterItem.ToEndTime) 
                        && bCCAM.DateConditionParameterItem.ToEndTime.Contains('|'))
                    {
                        string[] AdditionalAddressXml = bCCAM.DateConditionParameterItem.ToEndTime.Split('|');
                        mobileNumbers = AdditionalAddressXml[0];
                        EmailAddress = AdditionalAddressXml[1];
                        PhonesNumbers = AdditionalAddressXml[2];
                        if (mobileNumbers == "-1")
                        {
                            mobileNumbers = "";
                        }
                        if (EmailAddress == "-1")
                        {
                            EmailAddress = "";
                        }
                        if (PhonesNumbers == "-1")
                        {
                            PhonesNumbers = "";
                        }
                    }
                      
                        
                                                                                                            
                    // Email goes as BR_CO, phones as BR_FY and mobile as BR_FAX. oldPassDecrypted,
                    // which holds the EncryptFunc output, goes as BR_UP, the salted hash as BR_P1
                    // and its salt as BR_P3. Operation codes follow AllocateCFUser: Update 1,
                    // Insert 0, Delete 2, and IpAddress is cut the same way.
                    CmdResult = c2db.ExecuteAccSPWithParametersAndReturnString("dbo.ACC_UserCommandInDb", new string[] { "BR_SESION", "16", "IN" ,"SP_INTERNAL_KEY_PLACEHOLDER" /*Key Word For writing in internal data base*/
                                                                                                                        , "BR_1SESION ", "16", "IN" , bCCAM.CurrentSessionStr 
                                                                                                                        , "BR_CO", "16", "IN" ,EmailAddress
                                                                                                                        , "BR_FY", "16", "IN" , PhonesNumbers
                                                                                                                        , "BR_HS", "11", "IN" , bCCAM.pageIndex.ToString()
                                                                                                                        , "BR_HN", "16", "IN" , bCCAM.CurrentDocumentNo
                                                                                                                        , "BR_HL", "16", "IN" , bCCAM.CurrentRowNo
                                                                                                                        , "BR_HM", "16", "IN" , bCCAM.CodingConditionParameterItem.FK_Group
                                                                                                                        , "BR_HDY", "11", "IN" , bCCAM.rowCountOfDocument.ToString()
                                                                                                                        , "BR_HDM", "11", "IN" , bCCAM.CodingConditionParameterItem.KT_Code
                                                                                                                        , "BR_HDD", "11", "IN" , bCCAM.CodingConditionParameterItem.MT_Code
                                                                                                                        , "BR_HT", "11", "IN" , bCCAM.CodingConditionParameterItem.TT_Code
                                                                                                                        , "BR_HPRO", "16", "IN" , bCCAM.CodingConditionParameterItem.KT_Description
                                                                                                                        , "BR_HCITY", "16", "IN" , bCCAM.CodingConditionParameterItem.MT_Description
                                                                                                                        , "BR_ADD1", "16", "IN" , bCCAM.CodingConditionParameterItem.TT_Description
                                                                                                                        , "BR_ADD2", "16", "IN" ,  bCCAM.CodingConditionParameterItem.KT_Type
                                                                                                                        , "BR_ZIP", "16", "IN" , bCCAM.DateConditionParameterItem.FromPersianDate
                                                                                                                        , "BR_NAT", "16", "IN" , bCCAM.DateConditionParameterItem.FromTimeStart
                                                                                                                        , "BR_PHON", "16", "IN" , bCCAM.DateConditionParameterItem.FromUTCDate
                                                                                                                        , "BR_FAX", "16", "IN" ,mobileNumbers
                                                                                                                        , "BR_UN", "16", "IN" , bCCAM.DateConditionParameterItem.ToPersianDate
                                                                                                                        , "BR_UP", "16", "IN" , oldPassDecrypted
                                                                                                                        , "BR_P1", "16", "IN" , passCreated
                                                                                                                        , "BR_P2", "16", "IN" , "1"
                                                                                                                        , "BR_P3", "16", "IN" , saltKey
                                                                                                                        , "BR_E1", "16", "IN" , bCCAM.DateConditionParameterItem.ToUTCDate
                                                                                                                        , "BR_E2", "11", "IN" , bCCAM.pageSize.ToString()
                                                                                                                        , "BR_E3", "16", "IN" , SystemCustomerRoleNames.Registered
                                                                                                                        , "BR_HPIC", "16", "IN" , "" /*Expire Date of Usage Software*/
                                                                                                                        , "BR_UNL ", "16", "IN" , bCCAM.CurrentHejryDateChangedValue
                                                                                                                        , "BR_UCL ", "16", "IN" , bCCAM.CurrentTimeOfChangeedValue
                                                                                                                        , "BR_D2", "11", "IN" , bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable ? "1" :
                                                                                                                               bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ? "0" :
                                                                                                                               bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable ? "2" : "3"
                                                                                                                        , "BR_UPI", "16", "IN" , bCCAM.IpAddress.Length > 200 ? bCCAM.IpAddress.Substring(0, 199) : bCCAM.IpAddress
                                                                                                                        , "retCalcObject", "16", "OUT", "100" });
                    
                }
                // Same pattern as AllocateCFUser: a non-empty reply passes through; otherwise
                // Insert and Delete get their own texts and everything else gets the change text.
                if (!string.IsNullOrEmpty(CmdResult))
                {
                    result = CmdResult;
                    
                }
                else
                {
                    if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                    {
                        result = "ثبت کاربر جدید با اشکال مواجه شد";
                    }
                    else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                    {
                        result = "حذف کاربر با اشکال مواجه شد";
                    }
                    else
                    {
                        result = "ثبت تغییرات مشخصات کاربر با اشکال مواجه شد";
                    }
                }
            }
            catch (Exception excp)
            {
                string tempError = excp.Message;
                // An exception anywhere in the block, including a malformed ToEndTime or a null
                // sub-model in the request, ends here and yields the operation's failure text.
                if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                {
                    result = "ثبت کاربر جدید با اشکال مواجه شد";
                }
                else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    result = "حذف کاربر با اشکال مواجه شد";
                }
                else
                {
                    result = "ثبت تغییرات مشخصات کاربر با اشکال مواجه شد";
                }
                
            }
            return result;
        }

        /// <summary>
        /// Lists the users that dbo.GetCustomerUserList returns for the session when BR_UC is empty
        /// and BR_UCO is "1", mapping the rows onto UserPropertyModel with DataTableToList.
        /// </summary>
        public List<UserPropertyModel> ListUsersProperty(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            DataTable userInfo = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerUserList"
                      , new string[] { "BR_SESION", "16", "IN" 
                                        , bCCAM.CurrentSessionStr                                       
                                        , "BR_UC", "16", "IN" , ""
                                        , "BR_UCO", "11", "IN" , "1"
                                      });
            
            // A null or error-flagged table gives null, but a table with zero rows gives an empty
            // list, unlike most list methods in this class.
            if (userInfo == null || userInfo.HasErrors)
            {
                if (userInfo != null)
                {
                    userInfo.Dispose();
                }
                return null;
            }
            List<UserPropertyModel> UserDstItem = new List<UserPropertyModel>();
            if (userInfo.Rows.Count > 0)
            {
                UserDstItem = userInfo.DataTableToList<UserPropertyModel>();
            }
            return UserDstItem;
        }

        /// <summary>
        /// Fetches one user by passing CurrentDocumentNo as BR_UC to the same procedure that
        /// ListUsersProperty calls.
        /// </summary>
        public UserPropertyModel GetUserProperty(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            DataTable userInfo = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerUserList"
                      , new string[] { "BR_SESION", "16", "IN" 
                                        , bCCAM.CurrentSessionStr                                       
                                        , "BR_UC", "16", "IN" , bCCAM.CurrentDocumentNo
                                        , "BR_UCO", "11", "IN" , "1"
                                      });


            if (userInfo == null || userInfo.HasErrors)
            {
                if (userInfo != null)
                {
                    userInfo.Dispose();
                }
                return null;
            }

            UserPropertyModel UserDstItem = new UserPropertyModel();
            // Only exactly one row is mapped. Zero or several rows return a blank
            // UserPropertyModel instead of null, so callers must check its fields, not null, to
            // detect a missing user.
            if (userInfo.Rows.Count == 1)
            {
                UserDstItem = userInfo.DataTableToClass<UserPropertyModel>();
            }

            return UserDstItem;
        }
        /// <summary>
        /// Creates, changes or deletes a finance year of a company through dbo.FinanceCommandInDb,
        /// taking start and end dates from CurrentDocumentNo and CurrentRowNo and returning the
        /// reply or a failure message.
        /// </summary>
        public string FinanceProperties(CurrentCustomerActivityModel bCCAM)
        {
            string result = string.Empty;
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);

            if (idHolder <= 0)
            {
                return null;
            }
            try
            {


                // Here Update maps to 0 and Insert to 1, the reverse of AllocateCFUser and
                // UserProperties. BR_E3 joins characters two and three of each trimmed date:
                // "ab01cd" and "ab02cd" give "01" + "02" = "0102". A date shorter than four
                // characters makes Substring throw, and the catch turns that into the failure
                // text. FY_LastFYear is sent as the constant "0".
                string CmdResult = c2db.ExecuteAccSPWithParametersAndReturnString("dbo.FinanceCommandInDb", new string[] { "BR_SESION", "16", "IN" , bCCAM.CurrentSessionStr
                                            , "BR_CO", "16", "IN"/*Acc4_Id*/ , bCCAM.Id 
                                            , "BR_HO", "11", "IN"/*Holder Id*/ , idHolder.ToString()
                                            , "BR_P1", "16", "IN"/*Date From*/ , bCCAM.CurrentDocumentNo /*DateOfStartFinanceYear DateForMattedPatternDb*/ 
                                            , "BR_P2", "16", "IN"/*To Date*/ , bCCAM.CurrentRowNo /*DateOfEndFinanceDay DateForMattedPatternDb*/
                                            , "BR_P3", "11", "IN"/*FY_LastFYear*/ , "0"
                                            , "BR_E1", "16", "IN"/*FY_InaugurationDoc*/ , bCCAM.CurrentTimeOfChangeedValue 
                                            , "BR_E2", "16", "IN"/*FY_ConclusionDoc*/ , bCCAM.CurrentFinanceYear 
                                            , "BR_E3", "16", "IN"/*FK_Company*/ , bCCAM.CurrentDocumentNo.Trim().Substring(2, 2) + bCCAM.CurrentRowNo.Trim().Substring(2, 2)                                            
                                            , "BR_D2", "11", "IN" /*Db Operation 0 For Update ,1 for Insert, 2 for delete*/
                                            , bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable ? "0" :
                                                   bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ? "1" :
                                                   bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable ? "2" : "3"
                                            , "retCalcObject", "16", "OUT", "100" });

                if (!string.IsNullOrEmpty(CmdResult))
                {
                    result = CmdResult;

                }
                else
                {
                    if (bCCAM.actParameter==ActionParametreDoing.InsertRowGeneralTable)
                    {
                        result = "ثبت سال مالی جدید با اشکال مواجه شد";
                    }
                    else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                    {
                        result = "حذف سال مالی با اشکال مواجه شد";
                    }
                    else
                    {
                        result = "ثبت تغییرات سال مالی با اشکال مواجه شد";
                    }
                }
            }
            catch (Exception excp)
            {
                string tempError = excp.Message;
                if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                {
                    result = "ثبت سال مالی جدید با اشکال مواجه شد";
                }
                else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    result = "حذف سال مالی با اشکال مواجه شد";
                }
                else
                {
                    result = "ثبت تغییرات سال مالی با اشکال مواجه شد";
                }
                
            }
            return result;
        }
        /// <summary>
        /// Creates, changes or deletes a company of the checked holder through
        /// CreateOrChangeCompanyInDb, passing the request's coding fields straight through and
        /// returning its reply or an operation-specific failure message.
        /// </summary>
        public string CompanyProperties(CurrentCustomerActivityModel bCCAM)
        {
            string result = string.Empty;
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);

            if (idHolder <= 0)
            {
                return null;
            }
            try
            {
                /*FinanceYear Info*/
                string C_Code = bCCAM.CurrentRowNo;/*CompanyCode Of New Company*/
                // mCur_FinanceYear is taken from CurrentDocumentNo and C_Code from CurrentRowNo;
                // both reach the DbAcc call unchanged.
                string mCur_FinanceYear = bCCAM.CurrentDocumentNo;/*DateOfStartFinanceYear DateForMattedPatternDb*/
                string KT_Code = bCCAM.CodingConditionParameterItem.KT_Code;
                string MT_Code = bCCAM.CodingConditionParameterItem.MT_Code;
                string KT_Type = bCCAM.CodingConditionParameterItem.KT_Type;
                string MT_Description = bCCAM.CodingConditionParameterItem.MT_Description;
                string TT_Code = bCCAM.CodingConditionParameterItem.TT_Code;
                string TT_Description = bCCAM.CodingConditionParameterItem.TT_Description;
                string KT_Description = bCCAM.CodingConditionParameterItem.KT_Description;
                string FK_Group = bCCAM.CodingConditionParameterItem.FK_Group;
                int pageIndex = bCCAM.pageIndex;
                string Res = string.Empty;
                // Delete passes the existing C_Code with operation 2. Insert passes the literal
                // "NewCompanyAdded" in place of a code with operation 1, and Update passes C_Code
                // with 0. Any other actParameter leaves Res empty and returns the change-failure
                // text.
                if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {

                    Res = c2db.CreateOrChangeCompanyInDb(bCCAM.CurrentSessionStr, bCCAM.CurrentCompanyId, idHolder, mCur_FinanceYear, KT_Code, MT_Code, KT_Type, MT_Description, TT_Code, TT_Description, KT_Description, FK_Group, C_Code, 2, pageIndex);
                }
                else if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ||
                    bCCAM.actParameter == ActionParametreDoing.UpdateRowGeneralTable)
                {
                    Res = c2db.CreateOrChangeCompanyInDb(bCCAM.CurrentSessionStr, bCCAM.CurrentCompanyId, idHolder, mCur_FinanceYear, KT_Code, MT_Code, KT_Type, MT_Description, TT_Code, TT_Description, KT_Description, FK_Group, (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ? "NewCompanyAdded" : C_Code), (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable ? 1 : 0), pageIndex);
                }
                
                if (!string.IsNullOrEmpty(Res))
                {
                    result= Res;
                    
                }
                else
                {
                    if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                    {
                        result = "ثبت شرکت جدید با اشکال مواجه شد";
                    }
                    else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                    {
                        result = "حذف شرکت با اشکال مواجه شد";
                    }
                    else
                    {
                        result = "ثبت تغییرات شرکت با اشکال مواجه شد";
                    }
                }
            }
            catch (Exception excp)
            {
                string tempError = excp.Message;
                if (bCCAM.actParameter == ActionParametreDoing.InsertRowGeneralTable)
                {
                    result = "ثبت شرکت جدید با اشکال مواجه شد";
                }
                else if (bCCAM.actParameter == ActionParametreDoing.DeleteRowGeneralTable)
                {
                    result = "حذف شرکت با اشکال مواجه شد";
                }
                else
                {
                    result = "ثبت تغییرات شرکت با اشکال مواجه شد";
                }
                
            }
            return result;
        }
        /// <summary>
        /// Moves the caller to another company by opening a new session for the same user,
        /// authorizing it on the target company and only then logging out the old session. It
        /// returns display data plus the new session string, or null on a checked failure.
        /// </summary>
        public  List<string> ChangeCurrentCompany(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            // CurrentDocumentNo carries the user name, KT_Description the holder's full name and
            // CurrentRowNo the target company code.
            string mTemLogin_UserName = bCCAM.CurrentDocumentNo;
            string mTemLogin_RealUserName = bCCAM.CodingConditionParameterItem.KT_Description;
            string mTemLogin_CompanyCode = bCCAM.CurrentRowNo;/*CompanyCode*/
            LoginDataNeeds mltempLogin = new LoginDataNeeds();
            List<string> AccLoginResults = new List<string>();
            mltempLogin.CurrentUserName = mTemLogin_UserName;
            mltempLogin.HolderIdentity = bCCAM.CurrentGroupIdentity;
            mltempLogin.HolderFullName = mTemLogin_RealUserName;
            // User code and holder id come from the old session's CheckRequest result and the
            // holder identity from the request, so the user stays the same and only the session
            // string and company change.
            mltempLogin.CurrentUserCode = userCode;
            mltempLogin.IdOfHolder = idHolder.ToString();
            // Guid.ToString gives 36 characters with hyphens at positions 8, 13, 18 and 23; the
            // first 30 keep all four, which become underscores, so the session string is 30
            // characters long. PLogin2Acc, Login2Acc and GetCustomerByOldInfo use the same recipe.
            mltempLogin.SesionString = Guid.NewGuid().ToString().Substring(0, 30).Replace("-", "_");
            mltempLogin.LoginSucceeds = true;
            try
            {
                // Every checked failure from here deletes the AccLogLogin row of the new session
                // before returning null. The old session is logged out only after the new one has
                // been authorized, so earlier failures leave it untouched.
                if (!c2db.SaveLoginInfo(mltempLogin, idHolder.ToString()))
                {
                    c2db.AlterValue("Delete From  [dbo].[AccLogLogin]  Where (SesionCode=N'" + mltempLogin.SesionString + "')");
                    return null;
                }

                /*Authrizd logged user(check session id last)*/

                CurrentCustomerActivityModel mCCAM = new CurrentCustomerActivityModel();
                // A fresh model carries only the target company and the new session string into
                // AccAuthrize.
                mCCAM.CurrentCompanyId = mTemLogin_CompanyCode;
                mCCAM.CurrentSessionStr = mltempLogin.SesionString;
                // AccAuthrize both records the authorization and returns the packed display
                // string; an empty string means it failed.
                string LogoNameNamed = AccAuthrize(mCCAM);
                if (LogoNameNamed == "")
                {
                    c2db.AlterValue("Delete From  [dbo].[AccLogLogin]  Where (SesionCode=N'" + mltempLogin.SesionString + "')");
                    return null;
                }
                /*Log out the previous session*/
                if (!c2db.SaveAuthorizedLogout(bCCAM.CurrentSessionStr))
                {
                    /*Delete Lastly Created Session*/
                    c2db.AlterValue("Delete From  [dbo].[AccLogLogin]  Where (SesionCode=N'" + mltempLogin.SesionString + "')");
                    return null;
                }

                string LogoUrlOfCompany = "";
                // AccAuthrize appends "$$$$$" and a logo URL when the company has one:
                // "Name|a|b|c$$$$$url" splits into "Name|a|b|c" and "url".
                if (LogoNameNamed.Contains("$$$$$"))
                {
                    LogoUrlOfCompany = LogoNameNamed.Split(new string[] { "$$$$$" }, StringSplitOptions.None)[1];
                    LogoNameNamed = LogoNameNamed.Split(new string[] { "$$$$$" }, StringSplitOptions.None)[0];
                    
                    
                }



                // The name part needs at least four '|'-separated pieces; with fewer, indexing
                // throws and the catch below rethrows. The result list is piece 0, the new session
                // string, pieces 1 to 3, then the logo URL or "NoUrl".
                string[] LogoNameItems = LogoNameNamed.Split('|');

                AccLoginResults.Add(LogoNameItems[0]);
                AccLoginResults.Add(mltempLogin.SesionString);
                AccLoginResults.Add(LogoNameItems[1]);
                AccLoginResults.Add(LogoNameItems[2]);
                AccLoginResults.Add(LogoNameItems[3]);
                if (string.IsNullOrEmpty(LogoUrlOfCompany))
                {
                    AccLoginResults.Add("NoUrl");
                }
                else
                {
                    AccLoginResults.Add(LogoUrlOfCompany);
                }
            }
            catch (Exception)
            {

                // The bare throw rethrows with the original stack trace intact.
                throw;
            }
            
            mltempLogin = null;
            return AccLoginResults;
        }
        /// <summary>
        /// Returns one company of the checked holder by code (CurrentDocumentNo); the aliases
        /// rename Company columns to names such as CompanyCode and CompanyName before
        /// DataTableToClass maps the table.
        /// </summary>
        public CompanyInfo GetCompanyPropertyByCode(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }

            int result_status = 0;
            // The holder id is an int placed unquoted in {0}; only the company code needs SqlText.
            // Though the helper's name mentions stored procedures, it is given this plain SELECT
            // text.
            string onlyUserInfo = string.Format(@"SELECT [C_Code]           As [CompanyCode],[C_Name]			   As [CompanyName],[Max_Sanad]		   As [MaxDocuments],[Date_Exp]		   As [ExpireDateOfCompanyName],[ID_Holder]	       As [RegisterOnHolderId],[ID_Company]		   As [IDCompany] ,[CompanyActive]	   As [CompanyActive] ,[Type_Company]	   As [CompanyType] ,[No_SabtCompany]	   As [RegisterCodeOfCompany],[C_Tel]			   As [phone] ,[C_Economy]		   As [EconomyCodeOfCompany] ,[C_Address]		   As [Address] ,[C_TypeActivity]    As [TypeOfActivity] FROM [dbo].[Company]  Where ([ID_Holder]={0}) And ([C_Code]=N'{1}') "
                                                , idHolder.ToString()
                                                , SqlText(bCCAM.CurrentDocumentNo));



            DataTable userInfo = c2db.ExecuteAccStoredProcedureGetDataTableValue(onlyUserInfo, out result_status);
            if (userInfo == null)
            {
                return null;
            }
            // More than one matching row returns null; zero or one row is handed to
            // DataTableToClass.
            if (userInfo.Rows.Count > 1)
            {
                userInfo.Dispose();
                return null;
            }
            return userInfo.DataTableToClass<CompanyInfo>();
        }
        /// <summary>
        /// Lists every company of the checked holder with the same aliases as
        /// GetCompanyPropertyByCode; unlike ListOfFinanceYearsCompany it does not filter on
        /// CompanyActive. A null table gives null.
        /// </summary>
        public List<CompanyInfo> ListCompaniesOfHolder(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }


            int result_status = 0;
            string onlyUserInfo = string.Format(@"SELECT [C_Code]           As [CompanyCode],[C_Name]			   As [CompanyName],[Max_Sanad]		   As [MaxDocuments],[Date_Exp]		   As [ExpireDateOfCompanyName],[ID_Holder]	       As [RegisterOnHolderId],[ID_Company]		   As [IDCompany] ,[CompanyActive]	   As [CompanyActive] ,[Type_Company]	   As [CompanyType] ,[No_SabtCompany]	   As [RegisterCodeOfCompany],[C_Tel]			   As [phone] ,[C_Economy]		   As [EconomyCodeOfCompany] ,[C_Address]		   As [Address] ,[C_TypeActivity]    As [TypeOfActivity] FROM [dbo].[Company]  Where ([ID_Holder]={0})"
                                                , idHolder.ToString());



            DataTable userInfo = c2db.ExecuteAccStoredProcedureGetDataTableValue(onlyUserInfo, out result_status);
            if (userInfo == null)
            {
                return null;
            }
            
            return userInfo.DataTableToList<CompanyInfo>();
        }

        /// <summary>
        /// Fetches one finance year by company code (CurrentDocumentNo) and year code
        /// (CurrentRowNo), adding integer year, month and day columns cut out of the stored date
        /// strings.
        /// </summary>
        public FinanceInfo GetFinanceYearOfCompanyProperty(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            int result_status = 0;
            // SUBSTRING positions 1–4, 6–7 and 9–10 expect dates laid out as four digits,
            // separator, two digits, separator, two digits; a differently shaped value makes the
            // CONVERT to int fail in the query. The alias DateOEndFinanceYear is used exactly as
            // spelled.
            string onlyUserInfo = string.Format(@"SELECT Convert(int,Substring([FY_FromDate],1,4)) As DateOfStartFinanceYear,Convert(int,Substring([FY_FromDate],6,2)) As DateOfStartFinanceMonth,Convert(int,Substring([FY_FromDate],9,2)) As DateOfStartFinanceDay,Convert(int,Substring([FY_ToDate],1,4)) As DateOEndFinanceYear,Convert(int,Substring([FY_ToDate],6,2)) As DateOfEndFinanceMonth,Convert(int,Substring([FY_ToDate],9,2)) As DateOfEndFinanceDay,[FY_RowNo]               As [FY_RowNo] ,[FY_FromDate]			As [FY_FromDate] ,[FY_ToDate]				As [FY_ToDate] ,[FY_Code]				As [FY_Code] ,[FY_InaugurationDoc]		As [FY_InaugurationDoc],[FY_ConclusionDoc]		As [FY_ConclusionDoc] ,[FK_Company]				As [FK_Company] ,[FY_LastFYear]        	As [FY_LastFYear]   FROM [dbo].[FinanceYear]  Where ([FK_Company]=N'{0}') And ([FY_Code]=N'{1}')"
                                                , SqlText(bCCAM.CurrentDocumentNo)
                                                , SqlText(bCCAM.CurrentRowNo));
            DataTable userInfo = c2db.ExecuteAccStoredProcedureGetDataTableValue(onlyUserInfo, out result_status);
            if (userInfo == null)
            {
                return null;
            }

            // Unlike GetCompanyPropertyByCode, several matching rows are not rejected here; the
            // table goes straight to DataTableToClass.
            return userInfo.DataTableToClass<FinanceInfo>();
        }
        /// <summary>
        /// Uses the same columns as GetFinanceYearOfCompanyProperty for all years of the company in
        /// CurrentDocumentNo, mapped by DataTableToList. It differs from ListOfFinanceYearsCompany,
        /// which reads the company from CurrentCompanyId, ties it to the holder and returns string
        /// fields only.
        /// </summary>
        public List<FinanceInfo> ListFinanceYearsOfCompany(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }
            int result_status = 0;
            string onlyUserInfo = string.Format(@"SELECT Convert(int,Substring([FY_FromDate],1,4)) As DateOfStartFinanceYear ,Convert(int,Substring([FY_FromDate],6,2)) As DateOfStartFinanceMonth,Convert(int,Substring([FY_FromDate],9,2)) As DateOfStartFinanceDay,Convert(int,Substring([FY_ToDate],1,4)) As DateOEndFinanceYear,Convert(int,Substring([FY_ToDate],6,2)) As DateOfEndFinanceMonth,Convert(int,Substring([FY_ToDate],9,2)) As DateOfEndFinanceDay ,[FY_RowNo]               As [FY_RowNo] ,[FY_FromDate]			As [FY_FromDate] ,[FY_ToDate]				As [FY_ToDate] ,[FY_Code]				As [FY_Code] ,[FY_InaugurationDoc]		As [FY_InaugurationDoc],[FY_ConclusionDoc]		As [FY_ConclusionDoc] ,[FK_Company]				As [FK_Company] ,[FY_LastFYear]        	As [FY_LastFYear]   FROM [dbo].[FinanceYear]  Where ([FK_Company]=N'{0}')"
                                                , SqlText(bCCAM.CurrentDocumentNo));
            DataTable userInfo = c2db.ExecuteAccStoredProcedureGetDataTableValue(onlyUserInfo, out result_status);
            
            if (userInfo == null)
            {
                return null;
            }

            return userInfo.DataTableToList<FinanceInfo>();
        }
        
        /// <summary>
        /// Reads one CustomerInfo row by id (CurrentDocumentNo) and fills only Id, names, gender,
        /// birth-date parts, Active and CityName, although the query selects more columns.
        /// </summary>
        public CustomerInfo GetCustomerInfoById(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }

            // result starts as a blank CustomerInfo but is returned only after exactly one row has
            // filled it.
            CustomerInfo result = new CustomerInfo();
            DataTable current_Customer = new DataTable();

            string sqlQ = @"SELECT id, UserNationalCode, Gender, FirstName, LastName, DateOfBirthDay, DateOfBirthMonth, DateOfBirthYear, UserTahsilat, StateProvinceName, CityName, StreetAddress, StreetAddress2, ZipPostalCode, Phone, CellPhone, Fax,Active, Deleted, UserEducationlevel FROM CustomerInfo WHERE  (id = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') ";


            try
            {
                int resultCopID;
                current_Customer = c2db.ExecuteAccStoredProcedureGetDataTableValue(sqlQ, out resultCopID);

                // No row, or more than one, returns null, so the loop below runs exactly once.
                if (current_Customer.Rows.Count <= 0 || current_Customer.HasErrors)
                {
                    current_Customer.Dispose();
                    return null;
                }
                if (current_Customer.Rows.Count > 1)
                {
                    current_Customer.Dispose();
                    return null;
                }
                foreach (DataRow dr in current_Customer.Rows)
                {
                    // int.Parse needs a numeric id; a failure lands in the catch and the method
                    // returns null.
                    result.Id = int.Parse(dr["id"].ToString());
                    result.FirstName = dr["FirstName"].ToString();
                    result.LastName = dr["LastName"].ToString();
                    // Gender and Active accept several encodings: empty gives false, "1" true, "0"
                    // false, and anything else goes to bool.Parse, so a bit column's "True" gives
                    // true while "yes" throws and the whole call returns null. Empty birth day,
                    // month or year becomes 0.
                    result.Gender = (string.IsNullOrEmpty(dr["Gender"].ToString())) ? false : (dr["Gender"].ToString() == "1") ? true : (dr["Gender"].ToString() == "0") ? false : bool.Parse(dr["Gender"].ToString());
                    result.DateOfBirthDay = string.IsNullOrEmpty(dr["DateOfBirthDay"].ToString()) == true ? 0 : int.Parse(dr["DateOfBirthDay"].ToString());
                    result.DateOfBirthMonth = string.IsNullOrEmpty(dr["DateOfBirthMonth"].ToString()) == true ? 0 : int.Parse(dr["DateOfBirthMonth"].ToString());
                    result.DateOfBirthYear = string.IsNullOrEmpty(dr["DateOfBirthYear"].ToString()) == true ? 0 : int.Parse(dr["DateOfBirthYear"].ToString());
                    result.Active = (string.IsNullOrEmpty(dr["Active"].ToString())) ? false : (dr["Active"].ToString() == "1") ? true : (dr["Active"].ToString() == "0") ? false : bool.Parse(dr["Active"].ToString());
                    result.CityName = dr["CityName"].ToString();
                }
                current_Customer.Dispose();
            }
            catch (Exception lockExp)
            {
                // Errors are written to the console only, with the labels as they stand, and null
                // is returned.
                Console.WriteLine("Lock Exception Type: {0}", lockExp.GetType());
                Console.WriteLine("Lock  Message: {0}", lockExp.Message);


                return null;
            }
            return result;
        }
        /// <summary>
        /// Checks a session by session string, HTTP session and browser name without CheckRequest,
        /// and answers with the text "OK" or "False" rather than a bool.
        /// </summary>
        public string IsAccAuthrized(CurrentCustomerActivityModel bCCAM)
        {
            long result_status = c2db.IsUserAuthorized(bCCAM.CurrentSessionStr, bCCAM.CurrenthttpSession, bCCAM.BrowserName);
            if (result_status <= 0)
            {
                return "False";
            }
            else
            {
                return "OK";
            }
        }
        /// <summary>
        /// Records an authorized login of the session on a company, reads the company's display
        /// data, calls CreateInstanceOfCookie and returns a packed string. Every failure gives an
        /// empty string, which ChangeCurrentCompany tests for.
        /// </summary>
        public string AccAuthrize(CurrentCustomerActivityModel bCCAM)
        {
            if (c2db.SaveAuthorizeLogin(bCCAM.CurrentSessionStr, bCCAM.CurrentCompanyId))
            {

                DataTable OfficeInfo = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetUserAuthrizedLoginInfo"
                                                        , new string[] { "BRSesionCode", "16", "IN" , bCCAM.CurrentSessionStr
                                                                        , "BRCCode", "16", "IN" ,bCCAM.CurrentCompanyId
                                                        });

                if (OfficeInfo == null)
                {
                    return "";
                }
                // Only the first row is read, even if the procedure returns several; a null table
                // returns "" with nothing to dispose.
                if (OfficeInfo.Rows.Count <= 0)
                {
                    OfficeInfo.Dispose();
                    return "";
                }

                string UserAuthrizedName = "";
                // Without C_Name, the string is CompanyName followed by three fixed "|Khali"
                // pieces, giving the four pieces ChangeCurrentCompany indexes; with C_Name that
                // value is returned alone. Either form gets "$$$$$" plus LogoImgUrl when a logo
                // URL exists. Empty C_Name, CompanyName "Co" and no logo give
                // "Co|Khali|Khali|Khali".
                if (string.IsNullOrEmpty(OfficeInfo.Rows[0]["C_Name"].ToString()))
                {
                    if (string.IsNullOrEmpty(OfficeInfo.Rows[0]["LogoImgUrl"].ToString()))
                    {
                        UserAuthrizedName = OfficeInfo.Rows[0]["CompanyName"].ToString() + "|Khali|Khali|Khali";
                    }
                    else
                    {
                        UserAuthrizedName = OfficeInfo.Rows[0]["CompanyName"].ToString() + "|Khali|Khali|Khali$$$$$" + OfficeInfo.Rows[0]["LogoImgUrl"].ToString();
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(OfficeInfo.Rows[0]["LogoImgUrl"].ToString()))
                    {
                        UserAuthrizedName = OfficeInfo.Rows[0]["C_Name"].ToString();
                    }
                    else
                    {
                        UserAuthrizedName = OfficeInfo.Rows[0]["C_Name"].ToString() + "$$$$$" + OfficeInfo.Rows[0]["LogoImgUrl"].ToString();
                    }
                }
                

                OfficeInfo.Dispose();
                // Runs only on the success path, after the table is disposed, so a session whose
                // company data could not be read gets no cookie call.
                c2db.CreateInstanceOfCookie(bCCAM.CurrentSessionStr, bCCAM.CurrenthttpSession, bCCAM.BrowserName);
                return UserAuthrizedName;
            }
            return "";
        }
        /// <summary>
        /// Logs a user in, reading Id as the user name, CurrentSessionStr as the entered password
        /// and CurrentGroupIdentity as the holder identity. On success it returns user, holder,
        /// device and session data, the customer model and the authorized company list; a failed
        /// lookup returns LoginSucceeds false.
        /// </summary>
        protected LoginDataNeeds PLogin2Acc(CurrentCustomerActivityModel bCCAM)
        {
            LoginDataNeeds mltempLogin = new LoginDataNeeds();
            string mTemLogin_HolderIdentity = bCCAM.CurrentGroupIdentity;
            string mTemLogin_UserName = bCCAM.Id;
            string enteredPassword = bCCAM.CurrentSessionStr;
            DataTable current_User = new DataTable();
            try
            {
                // The password is compared in encrypted form: it goes through EncryptFunc keyed by
                // the user name, so the same pair always gives the same BRUP value. Because
                // EncryptFunc lowercases its key, user names differing only in case give the same
                // key.
                current_User = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetStartLoginInfo"
                                            , new string[] { "BR_SESION", "16", "IN" , bCCAM.CurrenthttpSession
                                                                        , "BRUN", "16", "IN" , mTemLogin_UserName
                                                                        , "BRUP", "16", "IN" , EncryptFunc(enteredPassword, mTemLogin_UserName)
                                                                        , "BRHE", "16", "IN" , mTemLogin_HolderIdentity
                                            });
            }
            catch (System.Reflection.ReflectionTypeLoadException exp)
            {
                // Only a ReflectionTypeLoadException is turned into a failed login here; any other
                // exception from the lookup propagates to the caller.
                string resultOfError = string.Empty;
                foreach (Exception subException in exp.LoaderExceptions)
                {
                    resultOfError += subException.Message + System.Environment.NewLine;
                }
                Exception exOfResult = new Exception(resultOfError, exp);
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }
            
            // A null table and a table with no rows both return LoginSucceeds false with no other
            // fields set.
            if (current_User == null)
            {
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }
            if (current_User.Rows.Count <= 0)
            {
                current_User.Dispose();
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }
            //In this way we save data into authetication user for idetifying user on the time
            //that user going to work with service
            string tmpDeviceType = "";
            // The device kind becomes a one-letter prefix with "::": Mobile with DeviceName "Pad"
            // gives "M::Pad". An enum value outside the five cases gets no prefix.
            switch (bCCAM.ConnectedDeviceName)
            {
                case TypeOfDeviceConnected.DesctopComputer: { tmpDeviceType = "D" + "::"; } break;
                case TypeOfDeviceConnected.LapTopComputer: { tmpDeviceType = "L" + "::"; } break;
                case TypeOfDeviceConnected.Mobile: { tmpDeviceType = "M" + "::"; } break;
                case TypeOfDeviceConnected.Tablet: { tmpDeviceType = "T" + "::"; } break;
                case TypeOfDeviceConnected.OtherWiseOrUnKnown: { tmpDeviceType = "O" + "::"; } break;
                default: break;
            }
            // DeviceName is cut to 48 characters before the three-character prefix is added, so
            // the stored device name is at most 51 characters.
            if (bCCAM.DeviceName.Length > 48)
            {
                bCCAM.DeviceName = bCCAM.DeviceName.Substring(0, 48);
            }
            mltempLogin.UserBrowserUsed = bCCAM.BrowserName; //passed as parameter
            mltempLogin.UserDeviceMacAddress = bCCAM.UserDeviceMacAddress; /*macAdrreess and other string must be passeds as parameter*/
            mltempLogin.UserDeviceName = tmpDeviceType + bCCAM.DeviceName;
            mltempLogin.UserIpAddress = bCCAM.IpAddress;
            // User and holder fields come from the first row only; HolderIdentity is filled from
            // HO_Email, the column SiteItems matches CurrentGroupIdentity against.
            mltempLogin.CurrentUserName = current_User.Rows[0]["U_UserName"].ToString();
            mltempLogin.HolderIdentity = current_User.Rows[0]["HO_Email"].ToString();
            mltempLogin.HolderFullName = current_User.Rows[0]["HolderFullName"].ToString();
            mltempLogin.CurrentUserCode = current_User.Rows[0]["U_Code"].ToString();
            mltempLogin.IdOfHolder = current_User.Rows[0]["ID_Holder"].ToString();
            // ID_User must parse as an int; a non-numeric value throws out of the method.
            int userId = int.Parse(current_User.Rows[0]["ID_User"].ToString());
            string mIDHolder = current_User.Rows[0]["ID_Holder"].ToString();
            // An active session already tied to this HTTP session is reused, and only a newly made
            // session string is saved with SaveLoginInfo, so a repeated login from one HTTP
            // session is not saved again.
            string investigationUserActiveSesion = c2db.GetLastActiveSession(bCCAM.CurrenthttpSession);
            if (investigationUserActiveSesion == "")
            {

                mltempLogin.SesionString = Guid.NewGuid().ToString().Substring(0, 30).Replace("-", "_");
            }
            else
            {
                mltempLogin.SesionString = investigationUserActiveSesion;
            }
            mltempLogin.LoginSucceeds = true;

            // The user table is disposed only after every field needed from it has been copied.
            current_User.Dispose();
            try
            {
                /*Creating a session for current user*/
                if (investigationUserActiveSesion == "")
                {
                    c2db.SaveLoginInfo(mltempLogin, mIDHolder);
                }

                // GetCustomerByOldInfo receives rowCountOfDocument as the store id and
                // CurrentDocumentNo as the hash algorithm name for checking the entered password;
                // it may return null, which is stored as is.
                mltempLogin.CurCustomer = GetCustomerByOldInfo(mltempLogin, userId, bCCAM.rowCountOfDocument, enteredPassword, bCCAM.CurrentDocumentNo);
                //*******************ADD LIST COMPANY A AND FINANCE YEAR*************************           

                DataTable userCF = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerUserLoginInfo"
                                                                , new string[] { "BRSesionCode", "16", "IN" , mltempLogin.SesionString
                                                });
                // The company list is read by the session string chosen above, so this step must
                // follow the session choice; each row adds one company with its finance-year code.
                if (userCF.Rows.Count > 0)
                {
                    foreach (DataRow drCF in userCF.Rows)
                    {
                        LoginDataNeeds.ListOfAuthorizedCompany tmpCF = new LoginDataNeeds.ListOfAuthorizedCompany();
                        tmpCF.CompanyId = drCF["C_Code"].ToString();
                        tmpCF.ComapnyName = drCF["C_Name"].ToString();
                        tmpCF.FinanceYearCode = drCF["FY_Code"].ToString();
                        mltempLogin.C_List.Add(tmpCF);




                    }
                }

                userCF.Dispose();
            }
            catch (System.Reflection.ReflectionTypeLoadException exp)
            {
                // Here the loader messages, one per line, become the message of a new exception
                // that wraps the original and is thrown, unlike the first lookup, where the same
                // error only marks the login as failed.
                string resultOfError = string.Empty;
                foreach (Exception subException in exp.LoaderExceptions)
                {
                    resultOfError += subException.Message + System.Environment.NewLine;
                }
                Exception exOfResult = new Exception(resultOfError, exp);
                throw exOfResult;
            }
            return mltempLogin;
        }
        /// <summary>
        /// Public entry with the same body as PLogin2Acc. It contains no await, so everything runs
        /// synchronously on the calling thread and the returned task is already completed; a change
        /// to either copy must be made in the other as well.
        /// </summary>
        public async Task<LoginDataNeeds> Login2Acc(CurrentCustomerActivityModel bCCAM)
        {
            LoginDataNeeds mltempLogin = new LoginDataNeeds();
            string mTemLogin_HolderIdentity = bCCAM.CurrentGroupIdentity;
            string mTemLogin_UserName = bCCAM.Id;
            string enteredPassword = bCCAM.CurrentSessionStr;
            DataTable current_User = new DataTable();
            try
            {
                // Same encrypted-password lookup as PLogin2Acc, with a ReflectionTypeLoadException
                // again reported as LoginSucceeds false.
                current_User = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetStartLoginInfo"
                                            , new string[] { "BR_SESION", "16", "IN" , bCCAM.CurrenthttpSession
                                                                        , "BRUN", "16", "IN" , mTemLogin_UserName
                                                                        , "BRUP", "16", "IN" , EncryptFunc(enteredPassword, mTemLogin_UserName)
                                                                        , "BRHE", "16", "IN" , mTemLogin_HolderIdentity
                                            });
            }
            catch (System.Reflection.ReflectionTypeLoadException exp)
            {
                string resultOfError = string.Empty;
                foreach (Exception subException in exp.LoaderExceptions)
                {
                    resultOfError += subException.Message + System.Environment.NewLine;
                }
                Exception exOfResult = new Exception(resultOfError, exp);
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }

            if (current_User == null)
            {
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }
            if (current_User.Rows.Count <= 0)
            {
                current_User.Dispose();
                mltempLogin.LoginSucceeds = false;
                return mltempLogin;
            }
            //In this way we save data into authetication user for idetifying user on the time
            //that user going to work with service
            string tmpDeviceType = "";
            switch (bCCAM.ConnectedDeviceName)
            {
                case TypeOfDeviceConnected.DesctopComputer: { tmpDeviceType = "D" + "::"; } break;
                case TypeOfDeviceConnected.LapTopComputer: { tmpDeviceType = "L" + "::"; } break;
                case TypeOfDeviceConnected.Mobile: { tmpDeviceType = "M" + "::"; } break;
                case TypeOfDeviceConnected.Tablet: { tmpDeviceType = "T" + "::"; } break;
                case TypeOfDeviceConnected.OtherWiseOrUnKnown: { tmpDeviceType = "O" + "::"; } break;
                default: break;
            }
            if (bCCAM.DeviceName.Length > 48)
            {
                bCCAM.DeviceName = bCCAM.DeviceName.Substring(0, 48);
            }
            mltempLogin.UserBrowserUsed = bCCAM.BrowserName; //passed as parameter
            mltempLogin.UserDeviceMacAddress = bCCAM.UserDeviceMacAddress; /*macAdrreess and other string must be passeds as parameter*/
            mltempLogin.UserDeviceName = tmpDeviceType + bCCAM.DeviceName;
            mltempLogin.UserIpAddress = bCCAM.IpAddress;
            mltempLogin.CurrentUserName = current_User.Rows[0]["U_UserName"].ToString();
            mltempLogin.HolderIdentity = current_User.Rows[0]["HO_Email"].ToString();
            mltempLogin.HolderFullName = current_User.Rows[0]["HolderFullName"].ToString();
            mltempLogin.CurrentUserCode = current_User.Rows[0]["U_Code"].ToString();
            mltempLogin.IdOfHolder = current_User.Rows[0]["ID_Holder"].ToString();
            int userId = int.Parse(current_User.Rows[0]["ID_User"].ToString());
            string mIDHolder = current_User.Rows[0]["ID_Holder"].ToString();
            // Same session choice as PLogin2Acc: an active session for the HTTP session is reused,
            // otherwise a new 30-character string is made and saved.
            string investigationUserActiveSesion = c2db.GetLastActiveSession(bCCAM.CurrenthttpSession);
            if (investigationUserActiveSesion == "")
            {

                mltempLogin.SesionString = Guid.NewGuid().ToString().Substring(0, 30).Replace("-", "_");
            }
            else
            {
                mltempLogin.SesionString = investigationUserActiveSesion;
            }
            mltempLogin.LoginSucceeds = true;

            current_User.Dispose();
            try
            {
                /*Creating a session for current user*/
                if (investigationUserActiveSesion == "")
                {
                    c2db.SaveLoginInfo(mltempLogin, mIDHolder);
                }

                mltempLogin.CurCustomer = GetCustomerByOldInfo(mltempLogin, userId, bCCAM.rowCountOfDocument, enteredPassword, bCCAM.CurrentDocumentNo);
                //*******************ADD LIST COMPANY A AND FINANCE YEAR*************************           

                DataTable userCF = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerUserLoginInfo"
                                                                , new string[] { "BRSesionCode", "16", "IN" , mltempLogin.SesionString
                                                });
                if (userCF.Rows.Count > 0)
                {
                    foreach (DataRow drCF in userCF.Rows)
                    {
                        LoginDataNeeds.ListOfAuthorizedCompany tmpCF = new LoginDataNeeds.ListOfAuthorizedCompany();
                        tmpCF.CompanyId = drCF["C_Code"].ToString();
                        tmpCF.ComapnyName = drCF["C_Name"].ToString();
                        tmpCF.FinanceYearCode = drCF["FY_Code"].ToString();
                        mltempLogin.C_List.Add(tmpCF);




                    }
                }

                userCF.Dispose();
            }
            catch (System.Reflection.ReflectionTypeLoadException exp)
            {
                // As in PLogin2Acc, a type-load failure after the session is chosen is rethrown as
                // a new exception listing each loader message on its own line.
                string resultOfError = string.Empty;
                foreach (Exception subException in exp.LoaderExceptions)
                {
                    resultOfError += subException.Message + System.Environment.NewLine;
                }
                Exception exOfResult = new Exception(resultOfError, exp);
                throw exOfResult;
            }
            return mltempLogin;
        }


        /// <summary>
        /// Finds or creates the customer record for a logged-in user and checks the entered
        /// password against it. It returns null when a lookup or the creation fails, or when no
        /// customer id results.
        /// </summary>
        protected Acc4Service.Core.Domain.Customers.CustomerModel GetCustomerByOldInfo(LoginDataNeeds mltempLogin, int UserCodeId, int StoreId, string enteredPassword, string BHashedPasswordFormat)
        {

            // IdOfHolder must parse as an int; PLogin2Acc fills it from the ID_Holder column
            // before calling.
            int mIDHolderReg = int.Parse(mltempLogin.IdOfHolder);
            string mAccCustomerCode = mltempLogin.CurrentUserCode;

            Guid customerGuidValue = Guid.Empty;
            string Email = "";
            string Username = "";
            int customerId = 0;
            int customerInfoId = 0;
            string firstName = "";
            string lastName = "";
            int customerGender = 0;
            int customerPasswordId = 0;
            string userPasswordPass = "";
            int customerPasswordFormatId = 1; ///**** defaulted
            string customerPasswordSalt = "";
            DataTable current_Customer = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerLoginInfo"
                                            , new string[] { "BRStoreId", "16", "IN" , StoreId.ToString()
                                                           , "BRHolderId", "16", "IN" , mIDHolderReg.ToString()
                                                           , "BRUserCode", "16", "IN" , mAccCustomerCode
                                            });
            
            if (current_Customer == null)
            {
                return null;
            }
            // Several matching customers return null at once, without creating anything.
            if (current_Customer.Rows.Count > 1)
            {
                return null;
            }
            // With no customer yet, one is created from a salted hash of the entered password and
            // a generated email, then the lookup is repeated. The email is
            // "TempEmailForNewCustomer" plus 30 GUID-derived characters and "@Temp.com", so it
            // differs on every call.
            if (current_Customer.Rows.Count == 0)
            {
                string SaltKey = CreateSaltKey(5);
                // BHashedPasswordFormat names the hash algorithm: an empty name falls back to SHA1
                // in CreateHash, and an unknown one throws ArgumentException.
                string EnteredPasswordValueHashed = CreatePasswordHash(enteredPassword, SaltKey, BHashedPasswordFormat);
                string v_EmailForCustomer = "TempEmailForNewCustomer" + Guid.NewGuid().ToString().Substring(0, 30).Replace("-", "_") + "@Temp.com";
                if (c2db.CreateCustomerInDb(mltempLogin.SesionString, EnteredPasswordValueHashed, 1, SaltKey, v_EmailForCustomer, StoreId, SystemCustomerRoleNames.Registered) <= 0)
                {
                    return null;
                }
                else
                {

                    // The empty first table is disposed before the variable is reused for the
                    // second lookup.
                    current_Customer.Dispose();
                    // The second lookup must find exactly one row; none or several still return
                    // null even though a customer was just created.
                    current_Customer = c2db.ExecuteAccStoredProcedureWithStringParameters("dbo.GetCustomerLoginInfo"
                                                , new string[] { "BRStoreId", "16", "IN" , StoreId.ToString()
                                                               , "BRHolderId", "16", "IN" , mIDHolderReg.ToString()
                                                               , "BRUserCode", "16", "IN" , mAccCustomerCode
                                                });
                    if (current_Customer == null)
                    {
                        return null;
                    }
                    if (current_Customer.Rows.Count > 1)
                    {
                        return null;
                    }



                    if (current_Customer.Rows.Count == 0)
                    {
                        return null;
                    }
                }

            }
            // At most one row reaches this loop. Its CustomerInfo and CustomerPassword parts may
            // be DBNull, so each part is read only when its id column is non-null, and each field
            // inside only when non-null, otherwise keeping the defaults set above.
            foreach (DataRow dr in current_Customer.Rows)
            {
                customerGuidValue = Guid.Parse(dr["CustomerGuid"].ToString());
                Email = dr["Email"].ToString();
                Username = dr["Username"].ToString();
                customerId = int.Parse(dr["Id"].ToString());
                //__________CUstomerInfo*****
                if (!dr.ItemArray[dr.Table.Columns["CustomerInfoId"].Ordinal].Equals(DBNull.Value))
                {
                    customerInfoId = int.Parse(dr["CustomerInfoId"].ToString());

                    if (!dr.ItemArray[dr.Table.Columns["FirstName"].Ordinal].Equals(DBNull.Value))
                    {
                        firstName = dr["FirstName"].ToString();
                    }
                    if (!dr.ItemArray[dr.Table.Columns["LastName"].Ordinal].Equals(DBNull.Value))
                    {
                        lastName = dr["LastName"].ToString();
                    }
                    if (!dr.ItemArray[dr.Table.Columns["Gender"].Ordinal].Equals(DBNull.Value))
                    {
                        // Gender counts as 0 only for the text "false" in any letter case; every
                        // other non-null value, including "0", becomes 1.
                        customerGender = dr["Gender"].ToString().ToLower() == "false" ? 0 : 1;
                    }


                }
                //__________CustomerPassword*****
                if (!dr.ItemArray[dr.Table.Columns["CustomerPasswordId"].Ordinal].Equals(DBNull.Value))
                {
                    customerPasswordId = int.Parse(dr["CustomerPasswordId"].ToString());

                    if (!dr.ItemArray[dr.Table.Columns["Password"].Ordinal].Equals(DBNull.Value))
                    {
                        userPasswordPass = dr["Password"].ToString();
                    }
                    if (!dr.ItemArray[dr.Table.Columns["PasswordFormatId"].Ordinal].Equals(DBNull.Value))
                    {
                        customerPasswordFormatId = int.Parse(dr["PasswordFormatId"].ToString());
                    }
                    if (!dr.ItemArray[dr.Table.Columns["PasswordSalt"].Ordinal].Equals(DBNull.Value))
                    {
                        customerPasswordSalt = dr["PasswordSalt"].ToString();
                    }
                }

            }

            CustomerInfo customerInfoValue = null;
            // CustomerInfo is built only when a CustomerInfoId was read; otherwise the model
            // carries null for it.
            if (customerInfoId != 0)
            {
                customerInfoValue = new CustomerInfo()
                {
                    Id = customerInfoId,
                    FirstName = firstName,
                    LastName = lastName,
                    Gender = customerGender == 1 ? true : false
                };
            }

            CustomerPassword customerPassword = new CustomerPassword()
            {
                Id = customerPasswordId,
                CustomerId = customerId,
                Password = userPasswordPass,
                PasswordFormatId = customerPasswordFormatId,
                PasswordSalt = customerPasswordSalt
            };

            bool comparePassword = false;
            // The entered password is hashed with the stored salt and compared by exact string
            // match with the stored hash. Without a password part, stored password and salt are
            // both empty, and since a hex hash is never empty the comparison is false.
            string mParString = CreatePasswordHash(enteredPassword, customerPassword.PasswordSalt, BHashedPasswordFormat);
            comparePassword = customerPassword.Password.Equals(mParString);

            CustomerModel result = null;
            if (customerId != 0)
            {
                Acc4Service.Core.Domain.Customers.Customer customer = new Acc4Service.Core.Domain.Customers.Customer()
                {
                    Id = customerId,
                    CustomerGuid = customerGuidValue,
                    Email = Email,
                    Username = Username,
                    CustomerLastDbId = mAccCustomerCode
                };
                // WrongPasswordInLogin is set to 1 when the hashes matched and 0 when they did
                // not; a customerId of 0 leaves the whole result null.
                result = new CustomerModel() { WrongPasswordInLogin = comparePassword ? 1 : 0, Customer = customer, CustomerInfo = customerInfoValue, CustomerGuid = customerGuidValue };
            }

            // The customer table is disposed whether or not a model was built.
            current_Customer.Dispose();
            return result;
        }


        /// <summary>
        /// Logs out the session named by CurrentSessionStr, with no CheckRequest beforehand.
        /// </summary>
        public bool AccAuthrizedLogOut(CurrentCustomerActivityModel bCCAM)
        {
            return c2db.SaveAuthorizedLogout(bCCAM.CurrentSessionStr);
        }
        /// <summary>
        /// Rebuilds login data from an existing session string alone: user and holder names plus
        /// one company entry per active company reachable through the session's AccLogLogin record.
        /// </summary>
        public LoginDataNeeds LoginListCompanyAcc(CurrentCustomerActivityModel bCCAM)
        {
            LoginDataNeeds mltempLogin = new LoginDataNeeds();

            //*******************ADD LIST COMPANY A AND FINANCE YEAR*************************


            string sqlCF = "";

            // Each compared or returned text column is forced to SQL_Latin1_General_CP1256_CI_AS
            // so columns stored with different collations can be joined and compared without a
            // collation conflict. HolderFullName joins trimmed name and family with no space
            // between them, unlike AccTestConnection.
            sqlCF += "SELECT        [User].U_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS As U_Code " +
                                   ", [User].U_UserName  COLLATE SQL_Latin1_General_CP1256_CI_AS As U_UserName" +
                                   ", FinanceYear.FY_FromDate  COLLATE SQL_Latin1_General_CP1256_CI_AS As FY_FromDate" +
                                   ", FinanceYear.FY_ToDate  COLLATE SQL_Latin1_General_CP1256_CI_AS As FY_ToDate" +
                                   ", FinanceYear.FY_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS As FY_Code" +
                                   ", Company.C_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS As C_Code" +
                                   ", Company.C_Name  COLLATE SQL_Latin1_General_CP1256_CI_AS As C_Name" +
                                   ", HolderInfo.HO_Email  COLLATE SQL_Latin1_General_CP1256_CI_AS As HO_Email " +
                                   ", LTRIM(RTRIM(HolderInfo.HO_Name  COLLATE SQL_Latin1_General_CP1256_CI_AS )) + LTRIM(RTRIM(HolderInfo.HO_Family  COLLATE SQL_Latin1_General_CP1256_CI_AS )) AS HolderFullName ";
            // FinanceYear is a LEFT OUTER JOIN on the user's company and FK_FinanceYear, so a user
            // without a matching year still yields a row, with FY_Code read as an empty string.
            sqlCF += " FROM HolderInfo INNER JOIN " +
                     "   Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN " +
                     "   [User] ON Company.C_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS  = [User].FK_Company  COLLATE SQL_Latin1_General_CP1256_CI_AS  INNER JOIN " +
                     "   AccLogLogin ON [User].U_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS  = AccLogLogin.U_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS  AND HolderInfo.ID_Holder = AccLogLogin.ID_Holder LEFT OUTER JOIN " +
                     "  FinanceYear ON [User].FK_Company  COLLATE SQL_Latin1_General_CP1256_CI_AS = FinanceYear.FK_Company  COLLATE SQL_Latin1_General_CP1256_CI_AS  AND [User].FK_FinanceYear  COLLATE SQL_Latin1_General_CP1256_CI_AS  = FinanceYear.FY_Code  COLLATE SQL_Latin1_General_CP1256_CI_AS  ";
            // Matching SesionCode is the only check on the caller; no CheckRequest is made, and
            // inactive companies are left out.
            sqlCF += " WHERE(AccLogLogin.SesionCode = N'" + SqlText(bCCAM.CurrentSessionStr) + "') And (Company.CompanyActive=1) ";


            DataTable userCF_first = c2db.ExecuteReaderSqlStr(sqlCF);
            // No row returns null. User and holder fields come from the first row, and every row,
            // the first included, adds a company entry.
            if (userCF_first.Rows.Count <= 0)
            {
                userCF_first.Dispose();
                return null;
            }
            mltempLogin.CurrentUserName = userCF_first.Rows[0]["U_UserName"].ToString();
            mltempLogin.HolderIdentity = userCF_first.Rows[0]["HO_Email"].ToString();
            mltempLogin.HolderFullName = userCF_first.Rows[0]["HolderFullName"].ToString();
            mltempLogin.CurrentUserCode = userCF_first.Rows[0]["U_Code"].ToString();

            foreach (DataRow drCF in userCF_first.Rows)
            {
                LoginDataNeeds.ListOfAuthorizedCompany tmpCF = new LoginDataNeeds.ListOfAuthorizedCompany();
                tmpCF.CompanyId = drCF["C_Code"].ToString();
                tmpCF.ComapnyName = drCF["C_Name"].ToString();
                tmpCF.FinanceYearCode = drCF["FY_Code"].ToString();
                mltempLogin.C_List.Add(tmpCF);
            }

            // The session string passed in is returned unchanged; no new session is created.
            mltempLogin.SesionString = bCCAM.CurrentSessionStr;
            mltempLogin.LoginSucceeds = true;

            userCF_first.Dispose();
            return mltempLogin;
        }
        /*Veri important function with invisible service*/
        public string AccTestConnection(CurrentCustomerActivityModel bCCAM)
        {

            string result = string.Empty;
            string holderNameSql = string.Empty;
            // CurrentGroupIdentity must be numeric here; int.Parse throws on other text before any
            // of the text results can be returned. Zero or a negative id gives "EmptyError".
            int holderId = int.Parse(bCCAM.CurrentGroupIdentity);
            if (holderId <= 0)
            {
                return "EmptyError";
            }
            // Name and family are trimmed and joined with a single space under the HFName alias.
            holderNameSql = "Select  LTRIM (RTRIM(HolderInfo.HO_Name  COLLATE SQL_Latin1_General_CP1256_CI_AS )) +' '+ LTRIM (RTRIM(HolderInfo.HO_Family  COLLATE SQL_Latin1_General_CP1256_CI_AS )) As HFName  from[dbo].[HolderInfo]   where ([ID_Holder] = '" + holderId.ToString() + "') ";
            DataTable DtResult = new DataTable();
            try
            {
                DtResult = c2db.ExecuteReaderSqlStr(holderNameSql);
            }
            catch (System.Reflection.ReflectionTypeLoadException exp)
            {
                // Only a ReflectionTypeLoadException is handled: its loader messages, one per
                // line, are written to ErrorLogLogin.txt and "ErrorConnecting" is returned. Other
                // exceptions propagate.
                string resultOfError = string.Empty;
                foreach (Exception subException in exp.LoaderExceptions)
                {
                    resultOfError += subException.Message + System.Environment.NewLine;
                }
                Exception exOfResult = new Exception(resultOfError, exp);
                c2db.WriteToFile("ErrorLogLogin.txt", exOfResult.Message);

                DtResult.Dispose();
                return "ErrorConnecting";
            }

            // The possible results are therefore "EmptyError", "ErrorConnecting", "Empty" or the
            // holder's full name, all plain strings the caller must tell apart.
            if (DtResult.Rows.Count <= 0)
            {
                DtResult.Dispose();
                return "Empty";
            }
            string mresult = DtResult.Rows[0]["HFName"].ToString();
            DtResult.Dispose();
            return mresult;
        }
        /// <summary>
        /// Registers a new holder with company, finance year and first user through
        /// dbo.ACC_SIGNUPInDb, then logs that user in through PLogin2Acc and returns its
        /// LoginDataNeeds. Failures before the login come back as a LoginDataNeeds with ErrorMsg
        /// set.
        /// </summary>
        public LoginDataNeeds AccSignUpHolder(SignUpHolderInLogin SUH)
        {
            LoginDataNeeds mltempLogin = new LoginDataNeeds();

            string result_status = string.Empty;
            mltempLogin.ErrorMsg = string.Empty;
            string phoneNo = SUH.HolderIdentity;

            // IsHolderExist must answer exactly "None" to continue; any other answer is copied
            // into ErrorMsg and returned.
            string okOrerror = c2db.IsHolderExist(phoneNo);
            if (okOrerror != "None")
            {
                mltempLogin.ErrorMsg = okOrerror;
                return mltempLogin;
            }



            /* now we created Holder Group and Customer and Holder Requiered Info (email, Address ...)*/
            string SaltKey = CreateSaltKey(5);

            // GeneralString1 names the hash algorithm for the salted hash; the password is also
            // sent as BR_UP in EncryptFunc form keyed by the user name, the form that
            // GetStartLoginInfo receives at login.
            string EnteredPasswordValueHashed = CreatePasswordHash(SUH.Password, SaltKey, SUH.GeneralString1);


            // Start and end dates are sent as year/month/day, with C1to2 padding month and day to
            // two digits: month 7 and day 15 become "07" and "15".
            string v_EmailForCustomer = SUH.Email;
            /*Defining and Setting New USer Data*/
            string UserTypeId = c2db.ExecuteAccSPWithParametersAndReturnString("dbo.ACC_SIGNUPInDb"
                                                    , new string[] { "BR_SESION", "16", "IN" ,"SP_SIGNUP_KEY_PLACEHOLDER" /*Key Word For Writing signup opration in internal data base*/
                                                                    , "BR_1SESION", "16", "IN" , "" /*There is no session for a new holder*/
                                                                    , "BR_HI", "16", "IN" , SUH.HolderIdentity
                                                                    , "BR_HN", "16", "IN" , SUH.FirstName
                                                                    , "BR_HL", "16", "IN" , SUH.LastName
                                                                    , "BR_HM", "16", "IN" , SUH.CellPhone
                                                                    , "BR_CN", "16", "IN" , SUH.CompanyName
                                                                    , "BR_CL", "16", "IN" , SUH.LogoImgUrl
                                                                    , "BR_FS", "16", "IN" , (SUH.DateOfStartFinanceYear.ToString().Trim() + "/" + C1to2(SUH.DateOfStartFinanceMonth.ToString().Trim()) + "/" + C1to2(SUH.DateOfStartFinanceDay.ToString().Trim()))
                                                                    , "BR_FE", "16", "IN" , (SUH.DateOfEndFinanceYear.ToString().Trim() + "/" + C1to2(SUH.DateOfEndFinanceMonth.ToString().Trim())  + "/" + C1to2(SUH.DateOfEndFinanceDay.ToString().Trim()))
                                                                    , "BR_UN", "16", "IN" , SUH.Username
                                                                    , "BR_UP", "16", "IN" , EncryptFunc(SUH.Password, SUH.Username)
                                                                    , "BR_P1", "16", "IN" , EnteredPasswordValueHashed
                                                                    , "BR_P2", "16", "IN" , "1"
                                                                    , "BR_P3", "16", "IN" , SaltKey
                                                                    , "BR_E1", "16", "IN" , v_EmailForCustomer
                                                                    , "BR_E2", "16", "IN" , SUH.GeneralNumber1.ToString()
                                                                    , "BR_E3", "16", "IN" , SystemCustomerRoleNames.Registered
                                                                    , "retCalcObject", "16", "OUT", "100" });
            // An empty reply and a reply whose first comma-separated part is exactly "NOTOK" are
            // both failures; the match is case-sensitive here, unlike the ok test in
            // ChangeCurrentFinanceYear. Any other reply counts as success.
            if (string.IsNullOrEmpty(UserTypeId))
            {
                mltempLogin.ErrorMsg = "گروه کاری مورد نظر ایجاد نشد لطفا دوباره سعی کنید";
                return mltempLogin;
            }
            else if (UserTypeId.Split(',')[0] == "NOTOK")
            {
                mltempLogin.ErrorMsg = " سیستم در ایجاد گروه کاری مورد نظر با اشکال مواجه شد لطفا با مدیر سیستم تماس بگیرید";
                return mltempLogin;
            }
            /*Forward to Login 2 Acc to create a Session in this time we ready to login from customerservice to Acc4Service*/
            // If the user wants to register to be logged on directly we do this
            CurrentCustomerActivityModel mCCAM = new CurrentCustomerActivityModel();
            // The login request is filled the way PLogin2Acc reads it: Id carries the trimmed user
            // name and CurrentSessionStr the trimmed password, not a session.
            mCCAM.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            mCCAM.BrowserName = SUH.BrowserName;
            mCCAM.IpAddress = SUH.IpAddress;
            mCCAM.UserDeviceMacAddress = SUH.UserDeviceMacAddress;
            mCCAM.ConnectedDeviceName = SUH.ConnectedDeviceName;
            mCCAM.CurrenthttpSession = SUH.CurrenthttpSession;
            mCCAM.DeviceName = SUH.DeviceName;
            mCCAM.CurrentUserLangitute = SUH.CurrentUserLangitute;
            mCCAM.CurrentUserLatitute = SUH.CurrentUserLatitute;

            mCCAM.CurrentGroupIdentity = SUH.HolderIdentity;/*Holderid identity*/
            // The finance-year code joins characters two and three of each year: years 1234 and
            // 1235 give "34" + "35" = "3435". A year with fewer than four digits makes Substring
            // throw.
            mCCAM.CurrentFinanceYear = SUH.DateOfStartFinanceYear.ToString().Trim().Substring(2, 2) + SUH.DateOfEndFinanceYear.ToString().Trim().Substring(2, 2) /*Finance year current Code=1301 for example*/;
            mCCAM.CurrentCompanyId = "-1";
            mCCAM.Id = (SUH.Username.Trim()); /*user name*/
            mCCAM.CurrentSessionStr = (SUH.Password.Trim()); /*password*/
            mCCAM.CurrentUrl = SUH.IpAddress; /*In login Url it's used for version check and nothing else*/
            mCCAM.pageSize = Int32.MaxValue;/*sessionPeriod=max int to avoid breaking session period*/
            mCCAM.pageIndex = 0; /*Like position parameter*/
            // rowCountOfDocument becomes the store id under which GetCustomerByOldInfo looks up
            // and, if needed, creates the customer, so the new user's customer is stored under
            // store 0.
            mCCAM.rowCountOfDocument = 0;
            mltempLogin = PLogin2Acc(mCCAM);
            return mltempLogin;
        }


        /// <summary>
        /// Pads a date part to two characters: "" gives "00", "7" gives "07" and "12" stays "12".
        /// Text that is not an integer makes int.Parse throw.
        /// </summary>
        protected string C1to2(string mPartofDate)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(mPartofDate))
            {
                result = "00";
            }
            else
            {
                if (int.Parse(mPartofDate) < 10)
                {
                    result = "0" + mPartofDate;
                }
                else
                {
                    result = mPartofDate;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the active site-item settings for one language, locale group and key of the
        /// current company, checking the session directly against HolderInfo, AccLogLogin and
        /// Company instead of through CheckRequest.
        /// </summary>
        public List<ItemsSetting> SiteItems(CurrentCustomerActivityModel bCCAM)
        {

            // The check needs HO_Email equal to CurrentGroupIdentity, the company code, the
            // session code and an active session; any miss, or a null table, gives null.
            DataTable result = c2db.ExecuteReaderSqlStr("SELECT HolderInfo.ID_Holder, AccLogLogin.U_Code FROM " +
                " HolderInfo INNER JOIN AccLogLogin ON HolderInfo.ID_Holder = AccLogLogin.ID_Holder INNER JOIN Company ON AccLogLogin.ID_Holder = Company.ID_Holder AND AccLogLogin.C_Code COLLATE SQL_Latin1_General_CP1_CI_AS = Company.C_Code " +
                " WHERE(HolderInfo.HO_Email = N'" + SqlText(bCCAM.CurrentGroupIdentity) + "') AND(Company.C_Code = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND(AccLogLogin.SesionCode = N'" + SqlText(bCCAM.CurrentSessionStr) + "') AND(AccLogLogin.IsActiveSesion = 1)");
            if (result == null || result.Rows.Count <= 0)
            {
                return null;
            }
            // Request fields are reused: pageIndex is the language id, FK_Group the locale key
            // group and KT_Code the locale key.
            int LanguageId = bCCAM.pageIndex;
            string LocaleKeyGroup = bCCAM.CodingConditionParameterItem.FK_Group;
            string LocaleKey = bCCAM.CodingConditionParameterItem.KT_Code;
            // The direct cast needs ID_Holder to come back as a boxed int; the table is disposed
            // right after the two values are read.
            int ID_Holder = (int)result.Rows[0]["ID_Holder"];
            string U_Code = result.Rows[0]["U_Code"].ToString();
            result.Dispose();


            string SQlCommandGetMenuItems = string.Empty;


            SQlCommandGetMenuItems += " SELECT AccSetting.Id,  AccSetting.LocaleKeyGroup, AccSetting.LocaleKey, AccSetting.LocaleValue, AccSetting.DisplayOrder, AccSetting.parentId, AccSetting.SLug, AccSetting.FontAssowmChar, AccSetting.ClassNames, AccSetting.ItemStyles, ";
			SQlCommandGetMenuItems += "          AccSetting.ItemClassName , AccSetting.typeOfItem , AccSetting.ControllerName ,AccSetting.ActionName,ItemEnable,ItemVisible,OpenUrlInNewTab ";
            SQlCommandGetMenuItems += "    FROM     Company INNER JOIN ";
            SQlCommandGetMenuItems += "            AccSetting INNER JOIN ";
            SQlCommandGetMenuItems += "            HolderInfo ON AccSetting.ID_Holder = HolderInfo.ID_Holder ON Company.C_Code = AccSetting.CompanyCode COLLATE SQL_Latin1_General_CP1_CI_AS ";
            SQlCommandGetMenuItems += "    WHERE(AccSetting.LanguageId=" + LanguageId.ToString() + " And AccSetting.ID_Holder = " + ID_Holder.ToString() + ") AND(AccSetting.CompanyCode = N'" + SqlText(bCCAM.CurrentCompanyId) + "') AND(AccSetting.LocaleKeyGroup = N'" + SqlText(LocaleKeyGroup) + "') AND(AccSetting.LocaleKey = N'" + SqlText(LocaleKey) + "') AND(AccSetting.IsActive = 1) ";
            // Sorting by parentId then DisplayOrder places items with the same parent next to each
            // other in display order.
            SQlCommandGetMenuItems += "    ORDER BY AccSetting.parentId, AccSetting.DisplayOrder ";





            DataTable dtItems = c2db.ExecuteReaderSqlStr(SQlCommandGetMenuItems);
            // An empty or error-flagged result gives null rather than an empty list.
            if (dtItems.Rows.Count <= 0 || dtItems.HasErrors)
            {
                dtItems.Dispose();
                return null;
            }
            List<ItemsSetting> resultTmpobjX = new List<ItemsSetting>();
            try
            {
                foreach (DataRow dr in dtItems.Rows)
                {

                    ItemsSetting TmpItem = new ItemsSetting();
                    TmpItem.Id = int.Parse(dr["Id"].ToString());
                    TmpItem.LanguageId = LanguageId;
                    TmpItem.ID_Holder = ID_Holder;
                    TmpItem.CompanyCode = bCCAM.CurrentCompanyId;
                    // FinanceRowNo and PictureId are set to 0, and IsActive to true because the
                    // query keeps only active rows.
                    TmpItem.FinanceRowNo = 0;
                    TmpItem.LocaleKeyGroup = dr["LocaleKeyGroup"].ToString();
                    TmpItem.LocaleKey = dr["LocaleKey"].ToString();
                    TmpItem.LocaleValue = dr["LocaleValue"].ToString();
                    // Empty DisplayOrder or parentId becomes 0. ItemEnable and ItemVisible go
                    // through bool.Parse, so a bit column's "True" or "False" text works and empty
                    // gives false. OpenUrlInNewTab is cast straight to bool, so a DBNull there
                    // throws.
                    TmpItem.DisplayOrder = string.IsNullOrEmpty(dr["DisplayOrder"].ToString()) ? 0 : int.Parse(dr["DisplayOrder"].ToString());
                    TmpItem.parentId = string.IsNullOrEmpty(dr["parentId"].ToString()) ? 0 : int.Parse(dr["parentId"].ToString());
                    TmpItem.IsActive = true;
                    TmpItem.SLug = dr["SLug"].ToString();
                    TmpItem.PictureId = 0;
                    TmpItem.FontAssowmChar = dr["FontAssowmChar"].ToString();
                    TmpItem.ClassNames = dr["ClassNames"].ToString();
                    TmpItem.ItemStyles = dr["ItemStyles"].ToString();

                    TmpItem.ItemClassName = dr["ItemClassName"].ToString();
                    TmpItem.typeOfItem = dr["typeOfItem"].ToString();
                    TmpItem.ControllerName = dr["ControllerName"].ToString();
                    TmpItem.ActionName = dr["ActionName"].ToString();
                    TmpItem.ItemEnable = (string.IsNullOrEmpty(dr["ItemEnable"].ToString()) ? false : bool.Parse(dr["ItemEnable"].ToString()));
                    TmpItem.ItemVisible = (string.IsNullOrEmpty(dr["ItemVisible"].ToString()) ? false : bool.Parse(dr["ItemVisible"].ToString()));
                    TmpItem.OpenUrlInNewTab = (bool)dr["OpenUrlInNewTab"];
                    resultTmpobjX.Add(TmpItem);
                }
            }
            catch (Exception exp)
            {
                // A parse or cast failure in any one row discards every row and returns null.
                dtItems.Dispose();
                return null;
            }
            
            dtItems.Dispose();
            return resultTmpobjX;
        }

        /*very important while we need to get information about existing compnies and finance years */
        public DataTable ListCompanyAndFinanceYearOfHolder(CurrentCustomerActivityModel bCCAM)
        {
            
            // Gated by CheckRequest like the other list methods; the holder id it yields, not a
            // request field, selects the companies.
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }



            string SQlCommand = string.Empty;


            SQlCommand += " ";
            // The raw table holds one row per active company and finance year, or one row with
            // null year columns for a company without years, ordered by company code and then
            // start date.
            SQlCommand += "   SELECT FinanceYear.FY_FromDate, FinanceYear.FY_ToDate, FinanceYear.FY_Code, Company.C_Code, Company.C_Name ";
            SQlCommand += "   FROM        Company INNER JOIN ";
            SQlCommand += "               HolderInfo ON Company.ID_Holder = HolderInfo.ID_Holder LEFT OUTER JOIN ";
            SQlCommand += "               FinanceYear ON Company.C_Code = FinanceYear.FK_Company ";
            SQlCommand += "   WHERE(HolderInfo.ID_Holder = " + idHolder.ToString() + ") AND(Company.CompanyActive = 1) ";
            SQlCommand += "   ORDER BY Company.C_Code, FinanceYear.FY_FromDate ";
            DataTable result = c2db.ExecuteReaderSqlStr(SQlCommand);
            // A DataTable needs a TableName to be serialized, so it is named before being returned
            // across the service boundary.
            result.TableName = "CompanyAndFinanceYear";
            return result;
        }

        /*important and just part of settings*/
        public List<AccGroupModel> ListGroup(CurrentCustomerActivityModel bCCAM)
        {
            
            string userCode;
            int idHolder
                = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            
            if (idHolder <= 0)
            {
                return null;
            }


            // FK_Group of the coding item is an optional filter on G_Code; an empty value lists
            // every group of the company.
            string LocaleKeyGroup = bCCAM.CodingConditionParameterItem.FK_Group;

            string SQlCommand = string.Empty;

            SQlCommand += " SELECT AccGroup.G_Code, AccGroup.G_Description, AccGroup.FK_Company ";
            SQlCommand += " FROM            Company INNER JOIN ";
            SQlCommand += "    HolderInfo ON Company.ID_Holder = HolderInfo.ID_Holder INNER JOIN ";
            SQlCommand += "     AccGroup ON Company.C_Code = AccGroup.FK_Company COLLATE SQL_Latin1_General_CP1_CI_AS ";
            // The company must belong to the checked holder and match CurrentCompanyId; the join
            // to AccGroup forces the Latin1 collation on the comparison with FK_Company.
            SQlCommand += " WHERE(HolderInfo.ID_Holder = " + idHolder.ToString() + ") AND(Company.C_Code = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";

            SQlCommand += " " + (string.IsNullOrEmpty(LocaleKeyGroup) ? "" : " And (AccGroup.G_Code=N'" + SqlText(LocaleKeyGroup) + "')") + "";
            // Ordering compares only the character codes of the first and then the second
            // character: "B1", "A2" and "A10" come out as "A10", "A2", "B1". Codes sharing their
            // first two characters have no defined order among themselves.
            SQlCommand += " Order by ASCII(SUBSTRING(AccGroup.G_Code, 1, 1)), ASCII(SUBSTRING(AccGroup.G_Code, 2, 1)) ";
            DataTable result = c2db.ExecuteReaderSqlStr(SQlCommand);
            // No group gives null, not an empty list.
            if (result.Rows.Count <= 0 || result.HasErrors)
            {
                result.Dispose();
                return null;
            }
            List<AccGroupModel> objItems = new List<AccGroupModel>();
            //*Converting Datatable row type to BLL Object
            foreach (DataRow dr in result.Rows)
            {
                AccGroupModel objItem = new AccGroupModel();
                objItem.G_Code = dr["G_Code"].ToString();
                objItem.G_Description = dr["G_Description"].ToString();
                objItem.FK_Company = dr["FK_Company"].ToString();

                objItems.Add(objItem);
            }

            result.Dispose();
            return objItems;
        }
        
        /// <summary>
        /// Looks up the holder id by HO_Email and reports it through IdHolderFound, "0" when none
        /// is found. It then runs a customer query matching user name and EncryptFunc password
        /// within that holder, or matching the email when no holder was found.
        /// </summary>
        protected AccUserInfo FindRequesedUser(string HolderIdentity, string UserNameStr, string UserPasswordStr, string EmailAddress, out string IdHolderFound)
        {
            string msg = string.Empty;
            AccUserInfo USER = new AccUserInfo();

            //****Get HolderId
            IdHolderFound = "0";
            string sqlCommandHolder = "Select Convert(nvarchar(20), [ID_Holder]) As ID_Holder from HolderInfo Where ([HO_Email]='" + SqlText(HolderIdentity) + "') ";
            string rsc = c2db.ExecQueryOneResult(sqlCommandHolder);
            // An empty answer counts as "0"; a non-numeric answer makes int.Parse throw.
            rsc = string.IsNullOrEmpty(rsc) ? "0" : rsc;
            if (int.Parse(rsc) > 0)
            {
                //****** Now we must find Customer and holderid


                IdHolderFound = rsc;
                sqlCommandHolder = "Select id from dbo.[Customer] Where ([Username]='" + SqlText(UserNameStr) + "') And ([Password]='" + SqlText(EncryptFunc(UserPasswordStr, UserNameStr)) + "') And ([RegisteredInHoderId]=" + rsc + ") ";


            }
            else
            {
                sqlCommandHolder = "Select id from dbo.[Customer] Where ([Username]='" + SqlText(UserNameStr) + "') And ([Password]='" + SqlText(EncryptFunc(UserPasswordStr, UserNameStr)) + "') And ([Email]='" + SqlText(EmailAddress) + "') ";
            }
            c2db.ExecQueryOneResult(sqlCommandHolder);

            return USER;
        }
        /// <summary>
        /// Substitutes each character of sData through a fixed alphabet of Latin letters, a run of
        /// Persian letters, digits and symbols, shifted by the matching key character and by its
        /// position; the output has the same length as the input. The same data and key always give
        /// the same text, which the encrypted-password lookups rely on.
        /// </summary>
        protected static string EncryptFunc(string sData, string sKey)


        {
            int i;
            int iChar;

            int iKey;
            int iPos;
            string sOutPut = string.Empty;


            string strInset;



            // The alphabet order defines the substitution; adding, removing or reordering any
            // character changes every result, so values already stored would no longer match.
            strInset = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            strInset += "آابپتثجچحخدذرزژسشصضطظعغفقگلمنوهيئءؤکك";
            strInset += "0123456789+-*/[]{}()&^%$#@!~\\?؟<>.:'_=`";




            // Lowercasing the key makes "KEY" and "key" equivalent, while sData keeps its case.
            sKey = sKey.ToLower();

            // i is 1-based and iKey cycles through key positions, so a key of length 3 uses
            // positions 1, 2, 3, 1, 2 for characters 1 to 5. An empty key makes i % 0 throw when
            // sData is non-empty; an empty sData returns "".
            for (i = 1; i <= sData.Length; i++)
            {
                iKey = i % sKey.Length;
                if (iKey == 0)
                {
                    iKey = sKey.Length;
                }


                // IndexOf plus 1 gives a 1-based alphabet position, or 0 when the character is not
                // in the alphabet.
                iChar = strInset.IndexOf(sData.Substring((i - 1), 1)) + 1;

                iPos = strInset.IndexOf(sKey.Substring((iKey - 1), 1)) + 1;

                // A data or key character outside the alphabet, such as a space, makes the data
                // character pass through unchanged; i still advances, so later characters use the
                // same key positions as before.
                if (iChar == 0 || iPos == 0)
                {
                    sOutPut += sData.Substring(i - 1, 1);
                }
                else
                {
                    // The new position is data position plus key position plus i, modulo the
                    // alphabet length, with 0 mapped to the last character: data "a" (1) with key
                    // "b" (2) at i = 1 gives 4, which is "d".
                    iPos = (iChar + iPos + i) % (strInset.Length);

                    if (iPos == 0)
                    {
                        iPos = strInset.Length;
                    }

                    sOutPut += strInset.Substring(iPos - 1, 1);
                }

            }

            return sOutPut;

        }
        /// <summary>
        /// Doubles each single quote so the value stays inside the '...' or N'...' literal it is
        /// pasted into: "it's" becomes "it''s". A null input returns null, which string
        /// concatenation turns into an empty literal.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }
        /// <summary>
        /// Fills size bytes from the cryptographic random generator and returns them as Base64;
        /// size 5 gives eight characters ending in "=". The generator is disposed by the using
        /// block.
        /// </summary>
        public virtual string CreateSaltKey(int size)
        {
            // Generate a cryptographic random number
            using (var rng = new RNGCryptoServiceProvider())
            {
                var buff = new byte[size];
                rng.GetBytes(buff);
                // Return a Base64 string representation of the random number
                return Convert.ToBase64String(buff);
            }
        }
        /// <summary>
        /// Hashes the UTF-8 bytes of the password with the salt appended, so "pw" with salt "abc"
        /// hashes the text "pwabc"; the same pair always gives the same hash, which
        /// GetCustomerByOldInfo relies on when comparing.
        /// </summary>
        protected virtual string CreatePasswordHash(string password, string saltkey, string passwordFormat = "SHA1")
        {
            return CreateHash(System.Text.Encoding.UTF8.GetBytes(password + saltkey), passwordFormat);
        }
        /// <summary>
        /// Picks the algorithm by name through HashAlgorithm.Create, defaulting to SHA1 when the
        /// name is null or empty and throwing ArgumentException for a name it does not recognize.
        /// </summary>
        protected virtual string CreateHash(byte[] data, string hashAlgorithm= "SHA1")
        {
            if (string.IsNullOrEmpty(hashAlgorithm))
            {
                hashAlgorithm = "SHA1";
            }

            var hashAlgorithm2 = HashAlgorithm.Create(hashAlgorithm);
            if (hashAlgorithm2 == null)
            {
                throw new ArgumentException("Unrecognized hash name");
            }

            var hashByteArray = hashAlgorithm2.ComputeHash(data);
            // BitConverter gives uppercase hex pairs joined by hyphens, such as "0A-1B"; removing
            // the hyphens leaves "0A1B", so SHA1 yields 40 characters and SHA256 64.
            return BitConverter.ToString(hashByteArray).Replace("-", "");
        } 
    }
}
