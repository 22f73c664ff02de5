using System.Collections.Generic;
using System.ServiceModel;

namespace AccAllService
{
    /// <summary>
    /// The WCF contract for the values kept for each session of the web client.
    /// </summary>
    [ServiceContract]
    public interface ICookieManagmentService
    {
        [OperationContract]
        Models.CookieItemModel GetCookieItemValue(Models.CookieManagementModel cmgm);

        [OperationContract]
        string GetCookieItemValueStr(Models.CookieManagementModel cmgm);

        [OperationContract]
        List<Models.CookieItemModel> GetListCookieItemValues(Models.CookieManagementModel cmgm);

        [OperationContract]
        Acc4Service.Core.Domain.Customers.CustomerInfo GetCookieCustomerInfoValueStr(Models.CookieManagementModel cmgm);

        [OperationContract]
        int SetCookieItemValue(Models.CookieManagementModel cmgm);
    }
}
