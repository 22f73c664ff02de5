/*
 * Display form of a Kol title. It drops the year and company keys and adds the group description
 * and an int hasChildren, which is set from outside.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccKolTitleViewModel
    {
        [DataMember]
        public string KT_Code { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string FK_Group { get; set; }
        [DataMember]
        public string G_Description { get; set; }
        [DataMember]
        public int KT_Type { get; set; }
        [DataMember]
        public int hasChildren { get; set; }
    }
}
