/*
 * Drives the AccLogin service of the host through changes to companies, finance years, users and
 * allocations, using a model that Sessions.Authorized has already signed in. Each step sets
 * model.actParameter to insert, update or delete and puts its inputs in the model's general
 * fields. Because one model is shared within a test, each step depends on the values the earlier
 * steps left in it. An insert replies "OK," followed by the new code, which later steps reuse.
 * xUnit builds a new instance for every test, so each test calls Sessions.Authorized afresh.
 */
using AccAllService.Models;
using AccAllService.Models.Finance;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Companies, finance years and users of AccLogin, on a session made by sign-up, through the
    /// host's endpoint.
    /// </summary>
    [Collection("services")]
    public class CompanyTests
    {
        private readonly ServiceFixture fixture;
        private readonly IAccLogin login;
        private readonly CurrentCustomerActivityModel model;

        public CompanyTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            login = fixture.Client<IAccLogin>("AccLogin");
            model = Sessions.Authorized(fixture);
        }

        [Fact]
        public void CompanyProperties_CreatesEditsAndDeletesACompanyOfTheHolder()
        {
            // An insert reads the new company's name from KT_Description, and pageIndex is set to
            // 1 before it, as in the allocation test.
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            model.CodingConditionParameterItem.KT_Description = "Second Co";
            model.pageIndex = 1;
            string created = login.CompanyProperties(model);
            Assert.StartsWith("OK,", created);
            // The reply is "OK," followed by the new company code, so element 1 of the split is
            // that code; the StartsWith check above runs first on the same reply.
            string code = created.Split(',')[1];
            // There are two companies: the one the signed-in session already holds, plus the new
            // one.
            Assert.Equal(2, login.ListCompaniesOfHolder(model).Count);

            model.actParameter = ActionParametreDoing.UpdateRowGeneralTable;
            // Update and delete name the company by CurrentRowNo, while the single-company read
            // below takes it from CurrentDocumentNo.
            model.CurrentRowNo = code;
            model.CodingConditionParameterItem.KT_Description = "Renamed Co";
            Assert.StartsWith("OK", login.CompanyProperties(model));
            model.CurrentDocumentNo = code;
            Assert.Equal("Renamed Co", login.GetCompanyPropertyByCode(model).CompanyName);

            model.actParameter = ActionParametreDoing.DeleteRowGeneralTable;
            Assert.StartsWith("OK", login.CompanyProperties(model));
            // Delete still finds the company through CurrentRowNo, which has held the code since
            // the update, so only the session's company remains.
            Assert.Single(login.ListCompaniesOfHolder(model));

            model.actParameter = ActionParametreDoing.GetCountRowsFromGeneralTable;
            // An action other than insert, update or delete answers with the fixed Persian failure
            // text rather than "OK".
            Assert.Equal("ثبت تغییرات شرکت با اشکال مواجه شد", login.CompanyProperties(model));
        }

        [Fact]
        public void FinanceProperties_CreatesEditsAndDeletesAYearOfTheCompany()
        {
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            // Insert takes the company from Id, the first day of the year from CurrentDocumentNo
            // and the last day from CurrentRowNo.
            model.Id = model.CurrentCompanyId;
            model.CurrentDocumentNo = "1404/01/01";
            model.CurrentRowNo = "1404/12/29";
            Assert.StartsWith("OK", login.FinanceProperties(model));
            // Listing reads the company from CurrentDocumentNo, so the start date put there for
            // the insert must be replaced first; the count is the session's own year plus the new
            // one.
            model.CurrentDocumentNo = model.CurrentCompanyId;
            Assert.Equal(2, login.ListFinanceYearsOfCompany(model).Count);
            // The single-year read takes the company from CurrentDocumentNo and the year code
            // "0404" from CurrentRowNo.
            model.CurrentRowNo = "0404";
            FinanceInfo year = login.GetFinanceYearOfCompanyProperty(model);
            Assert.Equal("1404/12/29", year.FY_ToDate);
            // The stored start and end dates also come back split into integer year, month and day
            // parts: 1404, 1, 1 and 1404, 12, 29.
            Assert.Equal(new[] { 1404, 1, 1, 1404, 12, 29 }, new[] { year.DateOfStartFinanceYear, year.DateOfStartFinanceMonth,
                year.DateOfStartFinanceDay, year.DateOEndFinanceYear, year.DateOfEndFinanceMonth, year.DateOfEndFinanceDay });

            model.actParameter = ActionParametreDoing.UpdateRowGeneralTable;
            // Update again takes the dates from these two fields, so both are set back after the
            // reads above used them for other values; only the end day changes, to 12/28.
            model.CurrentDocumentNo = "1404/01/01";
            model.CurrentRowNo = "1404/12/28";
            Assert.StartsWith("OK", login.FinanceProperties(model));
            // Delete runs on the fields the update left.
            model.actParameter = ActionParametreDoing.DeleteRowGeneralTable;
            Assert.StartsWith("OK", login.FinanceProperties(model));
            model.CurrentDocumentNo = model.CurrentCompanyId;
            Assert.Single(login.ListFinanceYearsOfCompany(model));

            // A three-digit start date is refused with the fixed Persian failure text.
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            model.CurrentDocumentNo = "141";
            Assert.Equal("ثبت سال مالی جدید با اشکال مواجه شد", login.FinanceProperties(model));
        }

        [Fact]
        public void UserProperties_CreatesListsEditsAndDeletesAUserWithItsContacts()
        {
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            // Insert spreads the user over the model: the user name in ToPersianDate, the contact
            // values joined by '|' in ToEndTime (the first comes back as Fax, the second as
            // ContactEmail), the first and last names in CurrentDocumentNo and CurrentRowNo, and
            // three codes in KT_Code, MT_Code and TT_Code.
            model.Id = "secret1";
            model.DateConditionParameterItem.ToPersianDate = "clerk";
            model.DateConditionParameterItem.ToEndTime = "0912000|clerk@mail|021555";
            model.CurrentDocumentNo = "Reza";
            model.CurrentRowNo = "Karimi";
            model.CodingConditionParameterItem.KT_Code = "5";
            model.CodingConditionParameterItem.MT_Code = "6";
            model.CodingConditionParameterItem.TT_Code = "2";
            string created = login.UserProperties(model);
            Assert.StartsWith("OK,", created);
            string code = created.Split(',')[1];

            // There are two users: the session's own and the new one.
            Assert.Equal(2, login.ListUsersProperty(model).Count);
            model.CurrentDocumentNo = code;
            UserPropertyModel user = login.GetUserProperty(model);
            Assert.Equal("clerk", user.U_UserName);
            Assert.Equal("0912000", user.Fax);
            Assert.Equal("clerk@mail", user.ContactEmail);
            // The first name is kept in a separate customer record, reached through CustomerInfoId
            // by a new model built only from the session fields and that id.
            Assert.Equal("Reza", login.GetCustomerInfoById(new CurrentCustomerActivityModel
            {
                CurrentGroupIdentity = model.CurrentGroupIdentity, CurrentCompanyId = model.CurrentCompanyId,
                CurrentSessionStr = model.CurrentSessionStr, CurrentDocumentNo = user.CustomerInfoId.ToString(),
            }).FirstName);

            model.actParameter = ActionParametreDoing.UpdateRowGeneralTable;
            // Update names the user by CurrentTimeOfChangeedValue because CurrentDocumentNo now
            // carries the new first name; Id is empty for this call.
            model.Id = "";
            model.CurrentDocumentNo = "Reza2";
            model.CurrentTimeOfChangeedValue = code;
            Assert.StartsWith("OK", login.UserProperties(model));
            model.actParameter = ActionParametreDoing.DeleteRowGeneralTable;
            // Delete uses the same fields and leaves only the session's user.
            Assert.StartsWith("OK", login.UserProperties(model));
            Assert.Single(login.ListUsersProperty(model));
        }

        [Fact]
        public void AllocateCFUser_GivesAUserACompanyAndYear()
        {
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            model.CodingConditionParameterItem.KT_Description = "Branch";
            model.pageIndex = 1;
            // Makes a second company for the allocation and takes its code from element 1 of the
            // "OK," reply.
            string company = login.CompanyProperties(model).Split(',')[1];
            // Gives that company a year from 1403/01/01 to 1403/12/30, with the company code in Id
            // as the finance insert expects.
            model.Id = company;
            model.CurrentDocumentNo = "1403/01/01";
            model.CurrentRowNo = "1403/12/30";
            Assert.StartsWith("OK", login.FinanceProperties(model));

            // Allocation reads the company from CurrentDocumentNo, the year from CurrentRowNo (the
            // session's current year) and the user code "001" from Id.
            model.CurrentDocumentNo = company;
            model.CurrentRowNo = model.CurrentFinanceYear;
            model.Id = "001";
            // A delete runs first and is expected to answer OK, and the insert after it is
            // expected to succeed.
            model.actParameter = ActionParametreDoing.DeleteRowGeneralTable;
            Assert.StartsWith("OK", login.AllocateCFUser(model));
            model.actParameter = ActionParametreDoing.InsertRowGeneralTable;
            // Insert answers "OK," followed by the user code and then the company code.
            Assert.StartsWith("OK,001," + company, login.AllocateCFUser(model));
            // Repeating the same insert is refused with "NOTOK,allocated".
            Assert.Equal("NOTOK,allocated", login.AllocateCFUser(model));
            model.actParameter = ActionParametreDoing.GetCountRowsFromGeneralTable;
            // Any other action gets the fixed Persian failure text.
            Assert.Equal("ثبت تغییرات مشخصات کاربر با اشکال مواجه شد", login.AllocateCFUser(model));

            // The model is authorized again with the new company in CurrentCompanyId;
            // AccAuthrize's reply is not checked, only that SiteItems then lists three entries for
            // group "Menu" and code "Main".
            model.CurrentCompanyId = company;
            login.AccAuthrize(model);
            model.CodingConditionParameterItem.FK_Group = "Menu";
            model.CodingConditionParameterItem.KT_Code = "Main";
            Assert.Equal(3, login.SiteItems(model).Count);
        }
    }
}
