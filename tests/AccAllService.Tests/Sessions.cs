using System;
using System.ServiceModel;
using AccAllService.Models;

namespace AccAllService.Tests
{
    /// <summary>
    /// Login2Acc as a client calls it: the host answers with the task's result.
    /// </summary>
    [ServiceContract(Name = "IAccLogin")]
    public interface ILogin2AccClient
    {
        [OperationContract]
        LoginDataNeeds Login2Acc(CurrentCustomerActivityModel bCCAM);
    }

    /// <summary>
    /// Holders signed up, logged in and authorized through the services, as the web client does.
    /// </summary>
    public static class Sessions
    {
        public static SignUpHolderInLogin NewHolder()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            return new SignUpHolderInLogin
            {
                HolderIdentity = "h" + id + "@acc", Password = "Pass" + id, GeneralString1 = "SHA1",
                Email = id + "@mail", FirstName = "Ali", LastName = "Rezaei", CellPhone = "0912",
                CompanyName = "Co" + id, LogoImgUrl = "logo" + id + ".png", Username = "user" + id,
                DateOfStartFinanceYear = 1403, DateOfStartFinanceMonth = 1, DateOfStartFinanceDay = 1,
                DateOfEndFinanceYear = 1403, DateOfEndFinanceMonth = 12, DateOfEndFinanceDay = 30,
                BrowserName = "Firefox", IpAddress = "127.0.0.1", UserDeviceMacAddress = "00-00",
                CurrenthttpSession = "http" + id, DeviceName = "desk",
                ConnectedDeviceName = TypeOfDeviceConnected.DesctopComputer,
            };
        }

        /// <summary>
        /// The model a client sends for a holder's session.
        /// </summary>
        public static CurrentCustomerActivityModel Model(SignUpHolderInLogin holder, LoginDataNeeds login)
        {
            return new CurrentCustomerActivityModel
            {
                CurrentGroupIdentity = holder.HolderIdentity,
                CurrentSessionStr = login.SesionString,
                CurrentCompanyId = login.C_List.Count > 0 ? login.C_List[0].CompanyId : "",
                CurrentFinanceYear = login.C_List.Count > 0 ? login.C_List[0].FinanceYearCode : "",
                CurrenthttpSession = holder.CurrenthttpSession,
                BrowserName = holder.BrowserName,
                IpAddress = holder.IpAddress,
                DeviceName = holder.DeviceName,
                UserDeviceMacAddress = holder.UserDeviceMacAddress,
                CurrentDocumentNo = "",
                CurrentRowNo = "",
                CodingConditionParameterItem = new CodingParameters(),
                DateConditionParameterItem = new DateConditionParameters(),
            };
        }

        /// <summary>
        /// A new holder, signed up and authorized for its first company and finance year.
        /// </summary>
        public static CurrentCustomerActivityModel Authorized(ServiceFixture fixture)
        {
            IAccLogin login = fixture.Client<IAccLogin>("AccLogin");
            SignUpHolderInLogin holder = NewHolder();
            CurrentCustomerActivityModel model = Model(holder, login.AccSignUpHolder(holder));
            login.AccAuthrize(model);
            return model;
        }
    }
}
