/*
 * One aggregated row per Moeen code for a review report. FK_KolTitle keeps the parent Kol code
 * alongside MT_Code. The sums and counts have the same layout as ReviewKolViewModel and are all
 * set from outside.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class ReviewMoeenViewModel
    {
        /// <summary>
        /// MT_Code alone does not carry its Kol code here, so this field is kept with it.
        /// </summary>
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string MT_Code { get; set; }

        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public long SumDocDebit { get; set; }
        [DataMember]
        public long SumDocCredit { get; set; }
        [DataMember]
        public long TotalDebit { get; set; }
        [DataMember]
        public long TotalCredit { get; set; }
        [DataMember]
        public int CountOfRows { get; set; }
        [DataMember]
        public int CountOfDocNo { get; set; }
    }
}
