/*
 * Exercises the AccLogin endpoint against the database behind the shared fixture. It covers
 * sign-up, login, authorization and log-out, switching company and finance year, the connection
 * test, and the menu and group listings. A test typically signs up a fresh holder from
 * Sessions.NewHolder and turns the service reply into a request model with Sessions.Model. It then
 * calls the service in the order it needs: sign up first, then log in or authorize, then the calls
 * that want an authorized session. Where a call reads data that sign-up does not make, the test
 * inserts rows straight into the database through the fixture.
 */
using System.Collections.Generic;
using AccAllService.Models;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Sign-up, login and session jobs of AccLogin, through the host's endpoint.
    /// </summary>
    [Collection("services")]
    public class LoginTests
    {
        /// <summary>
        /// Kept so tests can build other clients on the same endpoint and run raw SQL for setup.
        /// </summary>
        private readonly ServiceFixture fixture;
        private readonly IAccLogin login;

        public LoginTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance of this class for each test, so every test gets its own
            // client.
            login = fixture.Client<IAccLogin>("AccLogin");
        }

        /// <summary>
        /// Builds a login request from an empty LoginDataNeeds. The username goes in Id and the
        /// password travels in CurrentSessionStr, the field the Login2Acc call is given it in.
        /// </summary>
        private CurrentCustomerActivityModel LoginModel(SignUpHolderInLogin holder, string password)
        {
            CurrentCustomerActivityModel model = Sessions.Model(holder, new LoginDataNeeds());
            model.Id = holder.Username;
            model.CurrentSessionStr = password;
            return model;
        }

        [Fact]
        public void SignUp_LogsTheNewHolderInAndRefusesTheSameIdentityAgain()
        {
            SignUpHolderInLogin holder = Sessions.NewHolder();

            LoginDataNeeds signedUp = login.AccSignUpHolder(holder);

            Assert.True(signedUp.LoginSucceeds);
            Assert.Equal(holder.HolderIdentity, signedUp.HolderIdentity);
            Assert.Equal(holder.Username, signedUp.CurrentUserName);
            Assert.Equal("0303", Assert.Single(signedUp.C_List).FinanceYearCode);
            Assert.Equal(holder.FirstName, signedUp.CurCustomer.CustomerInfo.FirstName);
            // A second sign-up with the same holder must come back as an error message in the
            // reply, not as an exception.
            Assert.StartsWith("شناسه وارد شده تکراری است", login.AccSignUpHolder(holder).ErrorMsg);
        }

        [Fact]
        public void Login_OpensASessionListingTheHoldersCompaniesAndRefusesAWrongPassword()
        {
            SignUpHolderInLogin holder = Sessions.NewHolder();
            login.AccSignUpHolder(holder);
            // Login2Acc is reached through a separate client contract on the same "AccLogin"
            // endpoint.
            ILogin2AccClient client = fixture.Client<ILogin2AccClient>("AccLogin");

            LoginDataNeeds loggedIn = client.Login2Acc(LoginModel(holder, holder.Password));
            // The model is built from the login reply, so it carries the session that the later
            // calls check.
            CurrentCustomerActivityModel model = Sessions.Model(holder, loggedIn);

            Assert.True(loggedIn.LoginSucceeds);
            // A password differing by one trailing character must not log in.
            Assert.False(client.Login2Acc(LoginModel(holder, holder.Password + "x")).LoginSucceeds);
            LoginDataNeeds listed = login.LoginListCompanyAcc(model);
            Assert.Equal(loggedIn.C_List[0].CompanyId, Assert.Single(listed.C_List).CompanyId);
            Assert.Equal("AliRezaei", listed.HolderFullName);
            // AccAuthrize answers a '|'-separated string whose first field is the company name.
            Assert.Equal(login.AccAuthrize(model).Split('|')[0], holder.CompanyName);
            Assert.Equal(1, login.ListCompanyAndFinanceYearOfHolder(model).Rows.Count);
        }

        [Fact]
        public void Authorize_OpensTheCompanyForTheSessionUntilLogOut()
        {
            SignUpHolderInLogin holder = Sessions.NewHolder();
            CurrentCustomerActivityModel model = Sessions.Model(holder, login.AccSignUpHolder(holder));
            // Before AccAuthrize the check answers the string "False" rather than a bool, and the
            // finance-year list is null rather than empty.
            Assert.Equal("False", login.IsAccAuthrized(model));
            Assert.Null(login.ListOfFinanceYearsCompany(model));

            Assert.StartsWith(holder.CompanyName, login.AccAuthrize(model));
            Assert.Equal("OK", login.IsAccAuthrized(model));
            Assert.Equal("1403/01/01", Assert.Single(login.ListOfFinanceYearsCompany(model)).FY_FromDate);
            // Logging in again with the same password is expected to give back the session string
            // the authorized model already holds.
            Assert.Equal(model.CurrentSessionStr, fixture.Client<ILogin2AccClient>("AccLogin").Login2Acc(LoginModel(holder, holder.Password)).SesionString);

            // After log-out the same model is back to "False" and a null list.
            Assert.True(login.AccAuthrizedLogOut(model));
            Assert.Equal("False", login.IsAccAuthrized(model));
            Assert.Null(login.ListOfFinanceYearsCompany(model));
        }

        [Fact]
        public void ChangeCurrentCompany_OpensANewSessionAndLogsTheOldOneOut()
        {
            CurrentCustomerActivityModel model = Sessions.Authorized(fixture);
            // The target company for the switch travels in CurrentRowNo; here it is the company
            // already open.
            model.CurrentRowNo = model.CurrentCompanyId;
            model.CurrentDocumentNo = "user";
            model.CodingConditionParameterItem.KT_Description = "Ali Rezaei";

            List<string> changed = login.ChangeCurrentCompany(model);

            // The reply is six strings: index 1 is the new session string and index 2 the
            // finance-year code. The session switched from is no longer authorized.
            Assert.Equal(6, changed.Count);
            Assert.Equal("False", login.IsAccAuthrized(model));
            // Moving the model onto the new session makes the finance-year list readable again.
            model.CurrentSessionStr = changed[1];
            Assert.Equal("0303", changed[2]);
            Assert.NotNull(login.ListOfFinanceYearsCompany(model));
        }

        [Fact]
        public void ChangeCurrentFinanceYear_MovesTheUserToAYearOfTheCompanyOnly()
        {
            CurrentCustomerActivityModel model = Sessions.Authorized(fixture);
            // A year of the company is accepted; a code the company has no year for is refused
            // with false.
            model.CodingConditionParameterItem.KT_Code = model.CurrentFinanceYear;
            Assert.True(login.ChangeCurrentFinanceYear(model));
            model.CodingConditionParameterItem.KT_Code = "9999";
            Assert.False(login.ChangeCurrentFinanceYear(model));
        }

        [Fact]
        public void AccTestConnection_AnswersTheHoldersName()
        {
            // The holder is inserted directly, bypassing sign-up, and its generated ID_Holder is
            // then read back by email.
            fixture.Execute("INSERT INTO HolderInfo (HO_Email, HO_Name, HO_Family) VALUES (N'test@connection', N'Sara', N'Ahmadi')");
            var model = new CurrentCustomerActivityModel { CurrentGroupIdentity = fixture.Query("SELECT ID_Holder FROM HolderInfo WHERE HO_Email = N'test@connection'").Rows[0][0].ToString() };

            Assert.Equal("Sara Ahmadi", login.AccTestConnection(model));
            // An id with no holder answers "Empty", while "0" answers "EmptyError".
            Assert.Equal("Empty", login.AccTestConnection(new CurrentCustomerActivityModel { CurrentGroupIdentity = "987654" }));
            Assert.Equal("EmptyError", login.AccTestConnection(new CurrentCustomerActivityModel { CurrentGroupIdentity = "0" }));
        }

        [Fact]
        public void SiteItemsAndListGroup_ShowTheCompanysMenuAndGroups()
        {
            CurrentCustomerActivityModel model = Sessions.Authorized(fixture);
            model.pageIndex = 1;
            model.CodingConditionParameterItem.FK_Group = "Menu";
            model.CodingConditionParameterItem.KT_Code = "Main";
            // Page 1 of the menu chosen by group "Menu" and code "Main" is expected to hold three
            // items for a newly signed-up company.
            Assert.Equal(3, login.SiteItems(model).Count);

            model.CodingConditionParameterItem.FK_Group = "";
            // With no group rows the listing is null, not an empty list; after one insert it holds
            // exactly that group.
            Assert.Null(login.ListGroup(model));
            fixture.Execute("INSERT INTO AccGroup (G_Code, G_Description, FK_Company) VALUES (N'01', N'Assets', @p0)", model.CurrentCompanyId);
            Assert.Equal("Assets", Assert.Single(login.ListGroup(model)).G_Description);
        }
    }
}
