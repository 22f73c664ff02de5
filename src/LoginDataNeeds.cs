using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Acc4Service.Core.Domain.Customers;

namespace AccAllService
{
    /// <summary>
    /// What a login answers: who logged in, the session it opened, the device it came from, the
    /// customer behind the user and the companies with finance years the session may choose.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LoginDataNeeds
    {
        public LoginDataNeeds()
        {
            C_List = new List<ListOfAuthorizedCompany>();
        }

        [DataMember]
        public bool LoginSucceeds { get; set; }
        [DataMember]
        public string ErrorMsg { get; set; }
        [DataMember]
        public string CurrentUserName { get; set; }
        [DataMember]
        public string CurrentUserCode { get; set; }
        [DataMember]
        public string HolderIdentity { get; set; }
        [DataMember]
        public string HolderFullName { get; set; }
        [DataMember]
        public string IdOfHolder { get; set; }
        [DataMember]
        public string SesionString { get; set; }
        [DataMember]
        public string UserBrowserUsed { get; set; }
        [DataMember]
        public string UserDeviceMacAddress { get; set; }
        [DataMember]
        public string UserDeviceName { get; set; }
        [DataMember]
        public string UserIpAddress { get; set; }
        [DataMember]
        public decimal UserLocationLatitude { get; set; }
        [DataMember]
        public decimal UserLocationLongitude { get; set; }
        [DataMember]
        public CustomerModel CurCustomer { get; set; }
        [DataMember]
        public List<ListOfAuthorizedCompany> C_List { get; set; }

        /// <summary>
        /// A company and one of its finance years that the session may be authorized for.
        /// </summary>
        [Serializable]
        [DataContract]
        public class ListOfAuthorizedCompany
        {
            [DataMember]
            public string CompanyId { get; set; }
            [DataMember]
            public string ComapnyName { get; set; }
            [DataMember]
            public string FinanceYearCode { get; set; }
        }
    }
}
