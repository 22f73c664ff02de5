/*
 * Kol title record linked to a group by FK_Group and scoped by finance year and company. KT_Type
 * is an int here but a string in CodingParameters.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccKolTitleModel
    {
        [DataMember]
        public string KT_Code { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string FK_Group { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public int KT_Type { get; set; }
    }
}
