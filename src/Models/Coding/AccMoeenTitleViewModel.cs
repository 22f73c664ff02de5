/*
 * Display form of a Moeen title. It has no year or company keys and adds an int hasChildren that
 * the caller supplies.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccMoeenTitleViewModel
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
        public int hasChildren { get; set; }
    }
}
