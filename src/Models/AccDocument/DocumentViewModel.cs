/*
 * Summary row for a document list. It carries renamed header fields plus a row count and debit and
 * credit totals, and all of them are supplied from outside.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class DocumentViewModel
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string DocNumber { get; set; }
        [DataMember]
        public string DateOfDoc { get; set; }
        [DataMember]
        public string DescriptionOfDoc { get; set; }
        /// <summary>
        /// A string here, unlike the bool DocumentModel.D_Finalized.
        /// </summary>
        [DataMember]
        public string IsFinalized { get; set; }       
        [DataMember]
        public int DocHasInclude { get; set; }
        /// <summary>
        /// The count and the two totals are not derived in this class; whoever builds the row sets
        /// them.
        /// </summary>
        [DataMember]
        public int DocCountOfRows { get; set; }
        [DataMember]
        public long DocTotalDebitValue { get; set; }
        [DataMember]
        public long DocTotalCreditValue { get; set; }

    }
}
