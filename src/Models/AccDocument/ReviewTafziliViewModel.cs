/*
 * One aggregated row per Tafzili code for a review report. It keeps both parent codes, FK_KolTitle
 * and FK_MoeenTitle, next to TT_Code. The debit, credit and count fields match the Kol and Moeen
 * review rows and are filled in by the caller.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class ReviewTafziliViewModel
    {

        /// <summary>
        /// Both parent codes travel with TT_Code, so a row can be placed without a further lookup.
        /// </summary>
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }    
        [DataMember]
        public string TT_Code { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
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
