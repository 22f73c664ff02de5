/*
 * Group record holding a code, a description and a company key. Unlike the Kol, Moeen and Tafzili
 * models, it has no FK_FinanceYear.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccGroupModel
    {
        [DataMember]
        public string G_Code { get; set; }
        [DataMember]
        public string G_Description { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
    }
}
