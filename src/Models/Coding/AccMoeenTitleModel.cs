/*
 * Moeen title record placed under a Kol code by FK_KolTitle and scoped by finance year and
 * company. MT_Type is held as an int.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccMoeenTitleModel
    {
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string MT_Code { get; set; }
        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public int MT_Type { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
    }
}
