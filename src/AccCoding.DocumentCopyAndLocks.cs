/*
 * Serves accounting-document requests scoped to a company and finance year: proposing the next
 * document number and date, copying or moving a document's header in AccDocument together with its
 * rows in AccDocumentDetail, reading one header back, and setting or querying locks on a document
 * row or a coding item. Each public method first passes the caller's group identity, company and
 * session to c2db.CheckRequest and returns null when that yields zero or less. The number-proposal
 * and copy/move methods then pass that positive value on to c2db's document checks. SQL is built
 * as text, with request values passed through SqlText. Most replies are comma-separated strings
 * led by a status such as OK, err or FALSE, and callers split them on commas.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Activation;
using System.ServiceModel;
using AccAllService.Models.AccDocument;
using AccAllService.Models;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data.OleDb;
using Kendo.Mvc.UI;
using System.Data.Linq;
using System.Data.Common;
using System.Data.Entity.Core.Objects;
using System.Data.Entity;
using Acc4Service.Core;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {
        /// <summary>
        /// Proposes a document number and date, returned as "number,date". It returns null when the
        /// session check fails, and "" when a given number is not numeric, is negative, is not
        /// reported free by the number check, or is rejected by the date check. With a number
        /// given, only its date is worked out. With none, the highest stored number plus one is
        /// proposed, dated the day after that document.
        /// </summary>
        public string porposeDNoAndDDateForNew(CurrentCustomerActivityModel bCCAM)   //صورت :شماره پیشنهادی ،تاریخ پیشنهادی
        {
            //  هرقدر باشد  "" در صورت خطا
            //  و در غیر اینصورت کامایی و دو مقدار شماره پیشنهادی به همراه تاریخ پیشنهادی را باز می گرداند
            string lastDocnum = "";
            string lastDocDate = "";
            string strFirstDocDay;
            // strFirstDocDay is only an out target here and is overwritten by the number check
            // below. Only the sign of result is tested before result is passed on.
            int result = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out strFirstDocDay); ;
            if (result <= 0)
                return null;


            string r = "";
            if (bCCAM.CurrentDocumentNo != "")                            //بررسی وضعیت شماره سند جاری
            {
                // IsStrNumber screens out non-numeric text before int.Parse runs on it just below.
                if (!c2db.IsStrNumber(bCCAM.CurrentDocumentNo))           //اگر شماره سند جاری مثبت و صحیح نباشد
                    return "";

                if (int.Parse(bCCAM.CurrentDocumentNo) < 0)                 //منفی
                    return "";


                // Left-pads with zeros to five characters, e.g. "42" takes "0000".Substring(0, 3)
                // and becomes "00042". Numbers of five or more characters are left as they are.
                if (bCCAM.CurrentDocumentNo.Length < 5)  //5 رقمی کردن
                {
                    bCCAM.CurrentDocumentNo = "0000".Substring(0, 5 - (bCCAM.CurrentDocumentNo).Length) + bCCAM.CurrentDocumentNo;
                }
                // Only -2 lets the proposal go on. The copy/move method below reports -2 as a
                // document number that does not exist, so any other code makes the proposal fail.
                if (c2db.IsDocNumberValid(result, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out strFirstDocDay) != -2)
                    return "";

                // No date is passed (empty string and 0). In the reply, field 0 is a status code
                // and fields 2 and 4 hold dates that the branches below choose from.
                string DocStatus = c2db.IsDocNoAndDateValid(result, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, "", 0);
                if (int.Parse(DocStatus.Split(',')[0]) < 0)
                    return "";


                // Status 1 proposes field 2 unchanged when fields 2 and 4 are equal, and otherwise
                // the day after field 2. Status 2 also proposes the day after field 2, and status
                // 3 the day before field 4. Any other non-negative status leaves the date empty,
                // giving e.g. "00042,".
                if (int.Parse(DocStatus.Split(',')[0]) == 1)
                {
                    if (DocStatus.Split(',')[2] == DocStatus.Split(',')[4])
                    {
                        lastDocDate = (DocStatus.Split(',')[2]).PersianToEnglish();
                    }
                    else
                    {
                        lastDocDate = DocStatus.Split(',')[2];
                        MD.PersianDateTime.PersianDateTime dt;
                        // The date text is read as year, month and day from characters 0-3, 5-6
                        // and 8-9, as in yyyy/mm/dd. AddDays then carries across month and year
                        // ends of the PersianDateTime calendar.
                        dt = new MD.PersianDateTime.PersianDateTime(int.Parse(lastDocDate.Substring(0, 4)), int.Parse(lastDocDate.Substring(5, 2)), int.Parse(lastDocDate.Substring(8, 2)));
                        dt = dt.AddDays(1);
                        lastDocDate = (dt.ToShortDateString()).PersianToEnglish();
                    }
                }
                else if (int.Parse(DocStatus.Split(',')[0]) == 2)
                {
                    lastDocDate = DocStatus.Split(',')[2];
                    MD.PersianDateTime.PersianDateTime dt;
                    dt = new MD.PersianDateTime.PersianDateTime(int.Parse(lastDocDate.Substring(0, 4)), int.Parse(lastDocDate.Substring(5, 2)), int.Parse(lastDocDate.Substring(8, 2)));
                    dt = dt.AddDays(1);
                    lastDocDate = (dt.ToShortDateString()).PersianToEnglish();
                }
                else if (int.Parse(DocStatus.Split(',')[0]) == 3)
                {
                    lastDocDate = DocStatus.Split(',')[4];
                    MD.PersianDateTime.PersianDateTime dt;
                    dt = new MD.PersianDateTime.PersianDateTime(int.Parse(lastDocDate.Substring(0, 4)), int.Parse(lastDocDate.Substring(5, 2)), int.Parse(lastDocDate.Substring(8, 2)));
                    dt = dt.AddDays(-1);
                    lastDocDate = (dt.ToShortDateString()).PersianToEnglish();
                }
                // The padded form of the number is returned, not the raw input.
                r = bCCAM.CurrentDocumentNo + "," + lastDocDate;
            }
            else  //"0" باشد "خالی" اگر شماره سند جاری
            {
                MD.PersianDateTime.PersianDateTime dt;
                dt = new MD.PersianDateTime.PersianDateTime();
                string Q2;
                Q2 = " ";
                // Selects the row(s) holding the largest D_No of this company and year. MAX over
                // the text column compares as text, which agrees with numeric order only while
                // numbers keep the five-digit width produced below.
                Q2 += "Select D_No ,D_Date FROM AccDocument Where D_No=(SELECT MAX(D_No) As D FROM AccDocument Where (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')) And " +
                     "   (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')";
                DataTable dt2 = c2db.ExecuteReaderSqlStr(Q2);
                // No earlier document, or a failed read, starts numbering at "00001" with today's
                // date, through lastDocnum "0" below.
                if ((dt2.Rows.Count <= 0) || (dt2.HasErrors == true))
                {
                    lastDocnum = "0";
                    dt = new MD.PersianDateTime.PersianDateTime(DateTime.Now);
                    dt2.Dispose();
                }
                else
                {
                    // Only the first row is read if several rows share the top number.
                    DataRow dr4 = dt2.Rows[0];
                    lastDocnum = ((dr4)["D_No"].ToString());
                    lastDocDate = ((dr4)["D_Date"].ToString());
                    dt2.Dispose();
                    MD.PersianDateTime.PersianDateTime dt1;
                    // The next document is dated one day after the last one.
                    dt1 = new MD.PersianDateTime.PersianDateTime(int.Parse(lastDocDate.Substring(0, 4)), int.Parse(lastDocDate.Substring(5, 2)), int.Parse(lastDocDate.Substring(8, 2)));
                    dt = dt1.AddDays(1);
                }
                // Increments and pads, e.g. "00041" → 42 → "00042". With no earlier document, "0"
                // → 1 → "00001".
                lastDocnum = (int.Parse(lastDocnum) + 1).ToString();
                lastDocnum = ("0000".Substring(0, 5 - (lastDocnum).Length) + lastDocnum);

                lastDocDate = (dt.ToShortDateString()).PersianToEnglish();
                r = lastDocnum + "," + lastDocDate;
            }
            return r;
        }

        /// <summary>
        /// Copies or moves document CurrentDocumentNo to the number and date in
        /// CurrentDocDetailsParameter.DocumentModel. It returns null on a failed session check and
        /// "err,&lt;message&gt;" on any rejection. Otherwise it returns an "OK,..." reply, or
        /// "false,false" for a move whose result ends negative without a known code.
        /// </summary>
        public string copyOrMoveDocumentComplete(CurrentCustomerActivityModel bCCAM)        //صورت انجام دهد OK عبارت  در غیر اینصورت    بر می گرداند true  عبارت 
        {
            string userLoginCode;
            int result = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userLoginCode); ;
            if (result <= 0)
                return null;


            // actParameter 4 gives 1 and selects the move branch; actParameter 5 gives 2 and
            // selects the copy branch. Any other value passes the checks below and then returns
            // "OK,OK" without writing anything.
            int CopyOrMove = ((int)bCCAM.actParameter - 3);      //کپی انتقال ،کپی مدارک در فرانت ،  یک انتقال مدارک در فرانت 
            // For a copy, a row number of 1 makes SQL choose the next free number instead of using
            // the requested D_No.
            int DocumentRowCount = int.Parse(bCCAM.CurrentRowNo);//CurrentCustomerActivityModel وارده
            string newDocNo = bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No;
            string newId = "";
            int result1;
            string strFirstDocDay;
            int resultx = c2db.IsDocNumberValid(result, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocumentNo, out strFirstDocDay); ;
            // A code below -10000000 marks the source document as finalized. Such a source may
            // still be copied, but a move is refused.
            if (resultx < (-10000000))      // در صورتیکه قطعی شده باشد سند مبداء
            {

                if (CopyOrMove == 1)
                {
                    return "err,این سند قطعی شده و امکان ویرایش و یا حذف آن وجود ندارد";
                }
            }
            // Removes the finalized offset, e.g. -99999995 + 100000000 = 5, leaving the plain code
            // that is checked next.
            if (resultx < (-10000000))  //مبداء IsDocExist چک کردن برگشت تابع 
                resultx = resultx + 100000000;

            // The source must exist and have rows. Codes -1, -2, -3 and 0 each return their own
            // error, while a positive code lets the operation continue.
            if (resultx < 0)   //start check result #################################################################
            {
                if (resultx == (-1))
                {
                    return "err,خطای 151 : این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                }
                else if (resultx == (-2))
                {
                    return "err,خطای 152 : این شماره سند وجود ندارد بنابر این امکان کپی و یا انتقال آن مقدور نخواهد بود";
                }
                else if (resultx == (-3))
                {
                    return "err,خطای 153 : این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                }
            }                                       // ---  end IsDocExist حتما باید برای جملات بالا انجام می شد زیراکه  کد چهار زیر را اجرا نمی کند در غیر اینصورت
            else if (resultx == 0)
            {
                return "err,خطای 174 : این شماره سند وجود دارد ولی محتوا یا ردیفی ندارد بنابر این امکان کپی و یا انتقال آن مقدور نخواهد بود";
            }

            string strD_DateOfNewDoc;                                                                                               // تکرار       IsDocExist  سند مقصد با فراخوانی
            // The destination number goes through the same check and decoding. Here only a
            // negative code other than -1 and -3 (such as -2) lets the operation continue, because
            // 0 or more means the number is already in use.
            result1 = c2db.IsDocNumberValid(result, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No, out strD_DateOfNewDoc);

            if (result1 < (-10000000))    //چک کردن برگشت تابع مقصد
                result1 = result1 + 100000000;

            if (result1 >= 0)
            {
                if (result1 == 0)
                {
                    return "err,خطای 175 : شماره سند مقصد وجود دارد ولی محتوای ندارد در هر حال امکان کپی و یا انتقال به این شماره ممکن نیست";
                }
                else if (result1 > 0)
                {
                    return "err,خطای 176 : شماره سند مقصد وجود دارد بنابراین امکان کپی و یا انتقال به این شماره ممکن نیست";
                }
            }
            else
            {
                if (result1 == (-1))
                {

                    return "err,خطای 154 : این شماره سند وجود ندارد  لطفا با مدیر سیستم تماس بگیرید";
                }
                else if (result1 == (-3))
                {
                    return "err,خطای 156 : این شماره سند وجود دارد ولی محتوای سند دچار پراکندگی شده است لطفا با مدیر سیستم تماس بگیرید";
                }
            }
            //########################################################################   end check result  IsDocExist






            string DocStatus = c2db.IsDocNoAndDateValid(result, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear, bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No, bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Date, 0);
            // The destination number and date must fit together. Status -7 is reported as a
            // number/date mismatch, and any other negative status as an unexpected error.
            if (int.Parse(DocStatus.Split(',')[0]) < 0)           //checking-1
            {
                if (int.Parse(DocStatus.Split(',')[0]) == -7)
                {
                    return "err,شماره با تاریخ مقصد همخوانی ندارند"; //-  نکته ویژه
                }
                return "err,خطای 1596 : خطای رخ داده خطای غیر قابل پیش بینی میباشد احتمالا شماره و یا تاریخ مقصد اشتباه است";
            }
            //############################################################
            if (bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description == null)
                bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description = "";

            // The description is trimmed and cut to 70 characters, so a longer text is stored
            // shortened rather than rejected.
            bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description = bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description.Trim();
            if (bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description.Trim().Length > 70)
                bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description = bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description.Substring(0, 70);

            string Q7 = " ";
            if (CopyOrMove == 1)
            {
                // Renames the source header to the destination number and date, and sets the
                // description only when one was given. The NOT IN clause makes the update match no
                // row if the destination number was created after the checks above; error 158
                // below reports that case.
                Q7 = " Update [dbo].[AccDocument] Set [D_No]=N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "' " +
                           ",[D_Date]=N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Date) + (bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description == "" ? "" : "' ,[D_Description]=N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description)) + "'" +
                           ", [UpdatedOnUtc]=GETUTCDATE() " +
                    " Where (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') And ([D_No]=N'" + SqlText(bCCAM.CurrentDocumentNo) + "' ) " +
                    " And (N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "' Not In (Select D_No From [dbo].[AccDocument] Where (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')))   ";

                // The header and its rows move together, the rows only after exactly one header moved.
                result = c2db.ExecuteSqlUsingTransaction(Q7, new[] { "Update [dbo].[AccDocumentDetail] Set [FK_Document]=N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "' ," +
                        " LastUserUpdated=N'" + SqlText(userLoginCode) + "' ,UpdatedOnUtc=GETUTCDATE()  " +
                        " where (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') And (FK_Document=N'" + SqlText(bCCAM.CurrentDocumentNo) + "') " }, headers => headers == 1);
                // A result of 1 or more is reduced by one. When that leaves 0, the destination's
                // rows are stamped again and the count touched must reach rowCountOfDocument.
                if (result >= 1)
                {
                    result -= 1;
                    if (result == 0)
                    {
                        // Re-stamps LastUserUpdated on the rows now filed under the destination
                        // number. The affected count is the evidence that all rowCountOfDocument
                        // rows moved.
                        Q7 = "Update [dbo].[AccDocumentDetail] Set  LastUserUpdated=N'" + SqlText(userLoginCode) + "' ,UpdatedOnUtc=GETUTCDATE()  " +
                        " where (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') And (FK_Document=N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "') ";
                        result = c2db.ExecuteSqlUsingTransaction(Q7, null);

                        if (result < bCCAM.rowCountOfDocument)
                        {
                            return "err,خطای 157 : انتقال سند بطور کامل صورت نگرفت لطفا با مدیر سیستم تماس بگیرید";
                        }
                    }
                }
                else
                {
                    // 0, -20 and -30 map to their own messages. Any other negative result falls
                    // through to "false,false".
                    if (result == 0)
                    {
                        return "err, خطای 158 : انتقال سند انجام نشد احتمالا قبل از شروع انتقال ، کاربر دیگری سند را تغییر داده است و یا شماره سند مقصد قبل از انتقال توسط کاربر دیگری ساخته شده است";
                    }
                    else if (result == -20)
                    {
                        return "err,خطای 159 : انتقال سند انجام نشد احتمالا قبل از شروع انتقال ، کاربر دیگری سند را قفل نموده است شرایط به قبل از انتقال بازگشت داده شد ";
                    }
                    else if (result == -30)
                    {
                        return "err,خطای 1590 : انتقال سند انجام نشد ارتباط با سرور بانک اطلاعاتی با اشکال مواجه شد";
                    }
                }
                // A remainder above 0 after the subtraction also ends here as "OK,OK", without the
                // row-count check.
                if (result < 0)
                    return "false,false";
                else
                    return "OK,OK";
            }
            else if (CopyOrMove == 2)
            {
                System.Random R3 = new System.Random();
                // Builds a marker from the current UTC ticks and a random number. It is written as
                // the new header's description so the inserted row can be found again, and it is
                // replaced before the rows are copied.
                string StrTemp = "Welberel" + (System.DateTimeOffset.UtcNow.UtcTicks).ToString() + (R3.Next(1000, 50000)).ToString() + "Evberio";
                Q7 = "";
                Q7 += " INSERT INTO AccDocument ";
                Q7 += "     (D_No, D_Date, D_Description, D_Finalized, FK_UserExporter, FK_UserFinalizer, D_Include, FK_FinanceYear, FK_Company, CreatedOnUtc, UpdatedOnUtc) ";
                Q7 += "     SELECT ";
                // Row number 1 lets SQL pick the destination number: the largest numeric D_No plus
                // one, left-padded to five digits. For example, 41 → "42" → REPLICATE('0', 3) →
                // "00042". Only D_No values whose first character is a digit (ASCII 48 to 57) take
                // part.
                if (DocumentRowCount == 1)
                {
                    Q7 += "             (Select Top 1   REPLICATE('0', 5 - LEN(RTRIM(LTRIM(Convert(nvarchar(10), Max(CONVERT(int, D_No)) + 1))))) + RTRIM(LTRIM(Convert(nvarchar(10), Max(CONVERT(int, D_No)) + 1))) As D_No ";
                    Q7 += "             FROM            AccDocument ";
                    Q7 += "             where(FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') and ASCII(SUBSTRING(D_No, 1, 1)) > 47 and ASCII(SUBSTRING(D_No, 1, 1)) < 58 ";
                    Q7 += "             ) AS D_No, ";
                }
                else
                {
                    // Otherwise the requested destination number is used as it is.
                    Q7 += " N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "' AS D_No, ";
                }
                // The date comes from the request. The finalized flag, the users, D_Include, year
                // and company are copied from the source header, and creation and update times are
                // set to now.
                Q7 += "           N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Date) + "' AS D_Date, N'" + StrTemp + "' AS D_Description, D_Finalized, FK_UserExporter, FK_UserFinalizer, D_Include,  ";
                Q7 += "          FK_FinanceYear, FK_Company, GETUTCDATE() AS" + " CreatedOnUtc, GETUTCDATE() AS UpdatedOnUtc ";
                Q7 += "     FROM AccDocument AS AccDocument_1 ";
                Q7 += "     WHERE(D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND(FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";
                // The insert's own result is not tested. Success is judged by finding the marker
                // row next.
                result = c2db.ExecuteSqlUsingTransaction(Q7, null);

                string Q8 = "Select D_No,Id From AccDocument  WHERE( (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') And  (D_Description Like N'" + StrTemp + "')) ";
                DataTable dt8 = c2db.ExecuteReaderSqlStr(Q8);
                // With no marker row the copy stops; the message differs between an SQL-chosen
                // number and a requested one.
                if ((dt8.Rows.Count <= 0) || (dt8.HasErrors == true))
                {
                    dt8.Dispose();
                    if (DocumentRowCount == 1)
                    {
                        return "err,خطای 1591 : کپی سند انجام نشد ارتباط با سرور بانک اطلاعاتی با اشکال مواجه شد خطای رخ داده خطای غیر قابل پیش بینی میباشد";
                    }
                    else
                    {
                        return "err, خطای 1592 : کپی سند انجام نشد احتمالا قبل از شروع کپی ، کاربر دیگری سند را تغییر داده است و یا شماره سند مقصد قبل از کپی توسط کاربر دیگری ساخته شده است";
                    }
                }
                string newDNoDocDetails;
                DataRow dr8 = dt8.Rows[0];
                newDNoDocDetails = ((dr8)["D_No"].ToString());
                newId = ((dr8)["Id"].ToString());
                dt8.Dispose();
                // The stored number, which SQL may have chosen, replaces the requested one so that
                // the detail rows below are filed under it.
                bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No = newDNoDocDetails;

                // An empty description takes over the source's description; otherwise the given
                // text is written. Either way the marker is overwritten, and the row is located by
                // its new Id.
                if (bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description.Trim() == "")
                {
                    Q7 = "UPDATE AccDocument SET D_Description " +
                        "=(SELECT D_Description FROM AccDocument AS AccDocument_1 WHERE (D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') " +
                    "AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')) WHERE (Id = " + newId + ") AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') " +
                    "AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')";
                }
                else
                {
                    Q7 = "UPDATE AccDocument SET D_Description =N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_Description) + "' WHERE (Id = " + newId + ") AND (FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') " +
                    "AND (FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "')";

                }
                // This result is overwritten by the detail insert below without being checked.
                result = c2db.ExecuteSqlUsingTransaction(Q7, null);

                Q7 = " ";                      //body of transfer
                Q7 += " INSERT INTO AccDocumentDetail ";
                Q7 += "        (FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, DocumentModelId, ";
                Q7 += "        UserCreatorCode, LastUserUpdated, UpdatedOnUtc) ";
                // Copies each source row under the new number. Each copy is linked to the new
                // header through DocumentModelId, with the caller recorded as both creator and
                // last updater.
                Q7 += " SELECT N'" + SqlText(bCCAM.CurrentDocDetailsParameter.DocumentModel.D_No) + "' AS FK_Document, DD_RowNo, FK_KolTitle, FK_MoeenTitle, FK_TafziliTitle, FK_CenterTitle, DD_Description, DD_Debit, DD_Credit, DD_Refrence, DD_RefrenceDate, FK_FinanceYear, FK_Company, ";
                Q7 += "                     " + newId + " AS DocumentModelId, N'" + SqlText(userLoginCode) + "' AS UserCreatorCode, N'" + SqlText(userLoginCode) + "' AS LastUserUpdated, GETUTCDATE() AS UpdatedOnUtc ";
                Q7 += " FROM AccDocumentDetail AS AccDocumentDetail_1 ";
                Q7 += " WHERE(FK_Document = N'" + SqlText(bCCAM.CurrentDocumentNo) + "') AND(FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "') AND(FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "') ";

                result = c2db.ExecuteSqlUsingTransaction(Q7, null);

                // A copy that failed or fell short of the rows takes its new header and rows away again.
                if (result < bCCAM.rowCountOfDocument)
                {
                    // The new Id was read back as text from the marker row, and it is bound as a
                    // parameter for both deletes, rows first and then the header.
                    c2db.AlterValue("DELETE FROM AccDocumentDetail WHERE DocumentModelId = @NewId; DELETE FROM AccDocument WHERE Id = @NewId", new SqlParameter("@NewId", long.Parse(newId)));
                }

                // A count of 0 or more that is short returns error 1593, and -20 and -30 have
                // their own messages. Any other result reaches the success message.
                if (result >= 0)
                {
                    if (result < bCCAM.rowCountOfDocument)
                    {
                        return "err,خطای 1593 : کپی سند انجام نشد  خطای رخ داده خطای غیر قابل پیش بینی میباشد";
                    }
                }
                else
                {
                    if (result == -20)
                    {
                        return "err,خطای 1594 : کپی سند انجام نشد  خطای رخ داده خطای غیر قابل پیش بینی میباشد";
                    }
                    else if (result == -30)
                    {
                        return "err,خطای 1595 : کپی سند بطور کامل انجام نشد ارتباط با سرور بانک اطلاعاتی با اشکال مواجه شد";
                    }

                }
                return "OK,کپی سند با موفقیت انجام شد";
            }
            // Reached only when CopyOrMove is neither 1 nor 2.
            return "OK,OK";
        }

        /// <summary>
        /// Reads one document header by number, company and year. It returns null on a failed
        /// session check, on a failed read, or when the query does not yield exactly one row.
        /// </summary>
        public DocumentModel GetDocFieldsValue(CurrentCustomerActivityModel bCCAM)  //"ناموفق" تابع در صورت خطا و یا عدم یافته شدن سند فاقد هر گونه مقدری را باز می گرداند و در غیر اینصورت سند جاری را باز می گرداند
        {
            string userLoginCode;
            int result = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userLoginCode);
            if (result <= 0)
                return null;

            string sSql = "";
            DocumentModel ucDoc = new DocumentModel();
            // The inner join with AccDocumentDetail plus GROUP BY over the header columns gives
            // one row per header that has at least one detail row. A header without rows therefore
            // comes back empty, and the method returns null.
            sSql = "SELECT a.D_No,a.D_Date,a.D_Description,a.D_Finalized,a.FK_UserExporter,a.FK_UserFinalizer ";
            sSql += ",a.D_Include,a.Id,a.CreatedOnUtc,a.UpdatedOnUtc ,a.FK_FinanceYear , a.FK_Company FROM AccDocument AS a INNER JOIN AccDocumentDetail AS b ON b.FK_FinanceYear = a.FK_FinanceYear AND ";
            sSql += "a.FK_Company = b.FK_Company AND a.D_No = b.FK_Document ";
            sSql += " where a.D_No = N'" + SqlText(bCCAM.CurrentDocumentNo) + "'  AND a.FK_Company = N'" + SqlText(bCCAM.CurrentCompanyId) + "' AND a.FK_FinanceYear = N'" + SqlText(bCCAM.CurrentFinanceYear) + "' ";
            sSql += " GROUP BY a.D_No,a.D_Date,a.D_Description,a.D_Finalized,a.FK_UserExporter,a.FK_UserFinalizer ";
            sSql += ",a.D_Include,a.Id,a.CreatedOnUtc,a.UpdatedOnUtc ,a.FK_FinanceYear , a.FK_Company ";
            DataTable dt = c2db.ExecuteReaderSqlStr(sSql);
            if ((dt.Rows.Count != 1) || (dt.HasErrors == true))
            {
                dt.Dispose();
                return null;
            }

            foreach (DataRow dr in dt.Rows)
            {
                ucDoc.D_No = (dr["D_No"].ToString());
                ucDoc.D_Date = (dr["D_Date"].ToString());
                ucDoc.D_Description = (dr["D_Description"].ToString());
                // The bit column reads as "True" or "False", so the lower-cased text decides the
                // flag.
                ucDoc.D_Finalized = (dr["D_Finalized"].ToString().ToLower() == "true");
                // A NULL D_Include reads as an empty string and becomes 0.
                ucDoc.D_Include = dr["D_Include"].ToString() == "" ? 0 : int.Parse(dr["D_Include"].ToString());
                ucDoc.FK_Company = (dr["FK_Company"].ToString());
                ucDoc.FK_FinanceYear = (dr["FK_FinanceYear"].ToString());
                ucDoc.FK_UserExporter = (dr["FK_UserExporter"].ToString());
                ucDoc.FK_UserFinalizer = (dr["FK_UserFinalizer"].ToString());
                ucDoc.Id = long.Parse(dr["Id"].ToString());
                // A NULL UpdatedOnUtc stays null in the model. CreatedOnUtc is parsed without that
                // check, through its string form.
                if (dr.ItemArray[dr.Table.Columns["UpdatedOnUtc"].Ordinal].Equals(DBNull.Value))
                {
                    ucDoc.UpdatedOnUtc = null;
                }
                else
                {
                    ucDoc.UpdatedOnUtc = DateTime.Parse(dr["UpdatedOnUtc"].ToString());
                }
                ucDoc.CreatedOnUtc = DateTime.Parse(dr["CreatedOnUtc"].ToString());
            }
            dt.Dispose();
            return ucDoc;
        }

        /// <summary>
        /// Sets a lock through c2db.InternalSetLockedOrFreeObject and turns the returned code into
        /// a status string. With a document number, the lock targets that document and
        /// CurrentRowNo. Without one, row "-1" and the group and KT/MT/TT codes of
        /// CodingConditionParameterItem are passed instead.
        /// </summary>
        public string SetLockedObject(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int result = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (result <= 0)
                return null;

            string r;
            int resultFinal = 0;

            if (!string.IsNullOrEmpty(bCCAM.CurrentDocumentNo))
            {
                resultFinal = c2db.InternalSetLockedOrFreeObject(bCCAM.rowCountOfDocument, bCCAM.CurrentSessionStr, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo, userCode, bCCAM.CurrentCompanyId,
                    bCCAM.CurrentFinanceYear, "", "", "", "");
            }
            else
            {
                resultFinal = c2db.InternalSetLockedOrFreeObject(bCCAM.rowCountOfDocument, "", "", "-1", userCode, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear,
                    bCCAM.CodingConditionParameterItem.FK_Group, bCCAM.CodingConditionParameterItem.KT_Code, bCCAM.CodingConditionParameterItem.MT_Code, bCCAM.CodingConditionParameterItem.TT_Code);
            }

            // rowCountOfDocument is passed to the lock call and also chooses the reply shape: 0
            // gives two fields and 1 gives three. Any other value gives "FALSE,FALSE,NOTHING",
            // even though the lock call has already run.
            if (bCCAM.rowCountOfDocument == 0)
            {
                // Code 1 gives "OK,OK", 0 gives "OK,NOTHING", and 2 or -2 means the object is
                // already locked. Any other code is treated as a database problem.
                if (resultFinal == 1)
                {
                    r = "OK,OK"; //سند - ردیف
                }
                else if (resultFinal == 0)
                {
                    r = "OK,NOTHING";  //سند - صفر
                }
                else if (resultFinal == 2 || resultFinal == -2)
                {
                    r = "FALSE,FALSE";    //قفل کردن سند  باین معنی که قفل کردن انجام نشد سند قفل است
                }
                else
                {
                    r = "FALSE,NOTHING";    // مشکل بانکی
                    //علت  insert یا update شماره نکردن
                }
            }
            else if (bCCAM.rowCountOfDocument == 1)
            {
                if (resultFinal == 1)
                {
                    r = "OK,OK,OK";
                }
                else if (resultFinal == 2 || resultFinal == -2)
                {
                    r = "FALSE,FALSE,FALSE";
                }
                else
                {
                    r = "FALSE,FALSE,NOTHING";
                }
            }
            else
            {
                r = "FALSE,FALSE,NOTHING";
            }
            return r;
        }

        /// <summary>
        /// Asks c2db.InternalIsLockedObjectOrNot about a document row. With no document number, it
        /// asks about the coding item given by the group and KT/MT/TT codes, at row "-1". The
        /// session string is sent only for a document.
        /// </summary>
        public string IsLockedObjectOrNot(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int result = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (result <= 0)
                return null;

            int result2 = 0;

            if (!string.IsNullOrEmpty(bCCAM.CurrentDocumentNo))
            {
                result2 = c2db.InternalIsLockedObjectOrNot(bCCAM.CurrentSessionStr, bCCAM.CurrentDocumentNo, bCCAM.CurrentRowNo, userCode, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear,
                    "", "", "", "");
            }
            else
            {
                result2 = c2db.InternalIsLockedObjectOrNot("", "", "-1", userCode, bCCAM.CurrentCompanyId, bCCAM.CurrentFinanceYear,
                    bCCAM.CodingConditionParameterItem.FK_Group, bCCAM.CodingConditionParameterItem.KT_Code, bCCAM.CodingConditionParameterItem.MT_Code, bCCAM.CodingConditionParameterItem.TT_Code);
            }

            // Codes 1 and 2 give "OK,OK", and 3 and 6 give "OK,False". Every other code, including
            // 0, 4, 5 and negatives, gives "False,False".
            if ((result2 < 4 && result2 > 0) || result2 == 6)
            {
                if (result2 == 3 || result2 == 6)
                {
                    return "OK,False";
                }
                return "OK,OK";
            }
            return "False,False";
        }

        /// <summary>
        /// Returns the highest DD_RowNo among a document's detail rows for a company and year. It
        /// returns -1 when the document has no rows, when the read fails, or when anything throws.
        /// </summary>
        int InternalgetLastRowNumberOfDocument(string DocumentNumber, string CurrentCompanyId, string CurrentFinanceYear)      //مفقود شدن واقع می شود ، چنانچه میل به پرداختن و تغییر تابع فوق باشید حتما باید تغییرات تابع فوق در توابع تحت فراخوانی موثر باشد
        {
            string Q3 = "";
            int lastDDRow = -1;
            try
            {
                // MAX without GROUP BY yields exactly one row even when nothing matches, holding
                // NULL then. So a row count other than 1 comes only from a failed read.
                Q3 = "Select Max(DD_RowNo) as mDDRow " +
                    " FROM [dbo].[AccDocumentDetail]  " +
                    " Where " +
                    "  (FK_Document = N'" + SqlText(DocumentNumber) + "') AND (FK_Company = N'" + SqlText(CurrentCompanyId) + "') AND (FK_FinanceYear = N'" + SqlText(CurrentFinanceYear) + "') ";
                DataTable dt = c2db.ExecuteReaderSqlStr(Q3);
                if ((dt.Rows.Count != 1) || (dt.HasErrors == true))
                {
                    dt.Dispose();
                    return -1;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.ItemArray[dr.Table.Columns["mDDRow"].Ordinal].Equals(DBNull.Value))
                    {
                        lastDDRow = -1;
                    }
                    else
                    {
                        lastDDRow = int.Parse((dr["mDDRow"]).ToString());
                    }
                }
                dt.Dispose();
            }
            catch
            {
                // An exception, such as a parse failure, also becomes -1, so a caller cannot tell
                // an error from a document with no rows.
                lastDDRow = -1;
            }
            return lastDDRow;
        }
    }

    /// <summary>
    /// A value/text pair for WCF data contracts, with both members marked for serialization.
    /// </summary>
    [DataContract]
    public class AccSelectListItem
    {

        /// <summary>
        /// Starts both members at "" so a newly built item has no null members.
        /// DataContractSerializer does not run this constructor when deserializing, so members
        /// missing from a message stay null.
        /// </summary>
        public AccSelectListItem()
        {
            this.Value = "";
            this.Text = "";
        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Text { get; set; }

    }
}
