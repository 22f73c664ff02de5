/*
 * Tafzili title record addressed by its Kol and Moeen parent codes plus TT_Code, and scoped by
 * finance year and company. Nothing here checks that the parents exist.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccTafziliTitleModel
    {
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }
        [DataMember]
        public string TT_Code { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
    }
}
