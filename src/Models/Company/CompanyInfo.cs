/*
 * Serializable company record with identifying codes, limits, status and contact fields. It holds
 * data only, and nothing in it is enforced or derived.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Company
{
    [Serializable]
    [DataContract]
    public class CompanyInfo
    {
        [DataMember]
        public string CompanyCode { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        /// <summary>
        /// An int limit, but nothing in this class checks it.
        /// </summary>
        [DataMember]
        public int MaxDocuments { get; set; }
        /// <summary>
        /// Held as a string, so parsing and comparison are left to callers.
        /// </summary>
        [DataMember]
        public string ExpireDateOfCompanyName { get; set; }
        [DataMember]
        public int RegisterOnHolderId { get; set; }
        /// <summary>
        /// Both the int IDCompany and the string CompanyCode are carried, and no link between them
        /// is kept here.
        /// </summary>
        [DataMember]
        public int IDCompany { get; set; }
        [DataMember]
        public bool CompanyActive { get; set; }
        [DataMember]
        public string CompanyType { get; set; }
        [DataMember]
        public string RegisterCodeOfCompany { get; set; }
        [DataMember]
        public string phone { get; set; }
        [DataMember]
        public string EconomyCodeOfCompany { get; set; }
        [DataMember]
        public string Address { get; set; }
        [DataMember]
        public string TypeOfActivity { get; set; }
        /// <summary>
        /// Leaves every member at its default: null strings, 0 and false.
        /// </summary>
        public CompanyInfo() { }

    }
}
