/*
 * A flattened row that joins Kol, group, Moeen and Tafzili codes, descriptions and types in one
 * object. The constructor fills every string with an empty string.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]
    public class AccCodingViewModel
    {
        /// <summary>
        /// Newly created instances serialize empty strings instead of nulls. Deserialized instances
        /// skip this constructor, so members missing from the input come back null.
        /// </summary>
        public AccCodingViewModel()
        {
            FK_KolTitle = "";
            KT_Description = "";
            FK_Group = "";
            G_Description = "";
            // Int fields already default to 0, so these two assignments do not change the result.
            KT_Type = 0;
            FK_MoeenTitle = "";
            MT_Description = "";
            MT_Type = 0;
            TT_Code = "";
            TT_Description = "";
        }
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string FK_Group { get; set; }
        [DataMember]
        public string G_Description { get; set; }
        [DataMember]
        public int KT_Type { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }
        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public int MT_Type { get; set; }
        [DataMember]
        public string TT_Code { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
    }
}
