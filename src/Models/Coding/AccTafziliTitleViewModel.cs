/*
 * Display form of a Tafziliti title: the parent codes, TT_Code and a description, with no year or
 * company keys.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccTafziliTitleViewModel
    {
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }
        [DataMember]
        public string TT_Code { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
    }
}
