/*
 * Declares the operations for sign-up, login and logout, the authorization checks, switching
 * company and finance year, and reading companies, finance years, users and site items. Every
 * operation except AccSignUpHolder takes a CurrentCustomerActivityModel, which carries the
 * caller's group, company, finance year and session. AccSignUpHolder takes a SignUpHolderInLogin
 * instead. Login2Acc, LoginListCompanyAcc and AccSignUpHolder all answer with a LoginDataNeeds.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Threading.Tasks;
using Acc4Service.Core.Domain.Customers;
using AccAllService.Models;
using AccAllService.Models.Coding;
using AccAllService.Models.Company;
using AccAllService.Models.Finance;
using AccAllService.Models.Setting;

namespace AccAllService
{
    /// <summary>
    /// The WCF contract for sign-up, login and sessions, companies, finance years, users and menu items.
    /// </summary>
    [ServiceContract]
    public interface IAccLogin
    {
        [OperationContract]
        bool ChangeCurrentFinanceYear(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// Same argument and result type as ListFinanceYearsOfCompany. WCF tells operations apart
        /// by name, which is the method name when OperationContract sets none, so renaming either
        /// one changes what clients call.
        /// </summary>
        [OperationContract]
        List<FinanceInfo> ListOfFinanceYearsCompany(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string AllocateCFUser(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string UserProperties(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<UserPropertyModel> ListUsersProperty(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        UserPropertyModel GetUserProperty(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string FinanceProperties(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string CompanyProperties(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<string> ChangeCurrentCompany(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        CompanyInfo GetCompanyPropertyByCode(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<CompanyInfo> ListCompaniesOfHolder(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        FinanceInfo GetFinanceYearOfCompanyProperty(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<FinanceInfo> ListFinanceYearsOfCompany(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        CustomerInfo GetCustomerInfoById(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string IsAccAuthrized(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string AccAuthrize(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// The only operation here that returns a Task. WCF gives a task-based operation the same
        /// request and reply messages as a synchronous one, so clients still receive a plain
        /// LoginDataNeeds.
        /// </summary>
        [OperationContract]
        Task<LoginDataNeeds> Login2Acc(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        bool AccAuthrizedLogOut(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        LoginDataNeeds LoginListCompanyAcc(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string AccTestConnection(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        LoginDataNeeds AccSignUpHolder(SignUpHolderInLogin SUH);

        [OperationContract]
        List<ItemsSetting> SiteItems(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// Returns an untyped DataTable, so a client reads its columns by name instead of through a
        /// data contract, as it does with the typed lists.
        /// </summary>
        [OperationContract]
        DataTable ListCompanyAndFinanceYearOfHolder(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<AccGroupModel> ListGroup(CurrentCustomerActivityModel bCCAM);
    }
}
