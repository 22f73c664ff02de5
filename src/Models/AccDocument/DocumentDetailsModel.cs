using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    /// <summary>
    /// One voucher line. DD_RowNo orders it within the voucher named by FK_Document and
    /// DocumentModelId.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class DocumentDetailsModel
    {
        public DocumentDetailsModel()
        {

            // Every new line gets an empty parent document. Code that reads DocumentModel to
            // decide whether a parent exists will always find one.
            this.DocumentModel = new AccDocument.DocumentModel();

        }
        [DataMember]
        public String FK_Document { get; set; }
        [DataMember]
        public int DD_RowNo { get; set; }

        [DataMember]
        public string FK_KolTitle { get; set; }//کد کل

        [DataMember]
        public string FK_MoeenTitle { get; set; }//کد معین

        [DataMember]
        public string FK_TafziliTitle { get; set; }//کد تفضیلی

        [DataMember]
        public string FK_CenterTitle { get; set; }//کد مرجع

        [DataMember]
        public string DD_Description { get; set; }    

        /// <summary>
        /// DD_Debit and DD_Credit are whole long amounts with no fractional part.
        /// </summary>
        [DataMember]
        public long DD_Debit { get; set; }//بدهکار

        [DataMember]
        public long DD_Credit { get; set; }//بستانکار 

        [DataMember]
        public string DD_Refrence { get; set; }

        [DataMember]
        public string DD_RefrenceDate { get; set; }   

        [DataMember]
        public string FK_FinanceYear { get; set; }//کد سال مالی

        [DataMember]
        public string FK_Company { get; set; }//کد شرکت     

        /// <summary>
        /// DocumentModelId and DocumentModel describe the same parent. Changing one does not update
        /// the other.
        /// </summary>
        [DataMember]
        public long DocumentModelId { get; set; }

        /// <summary>
        /// Serializing this navigation makes the parent travel with every line, and the parent's
        /// lines travel with it. A line is written once and referred to after, so that loop
        /// serializes.
        /// </summary>
        [DataMember]
        public virtual DocumentModel DocumentModel { get; set; }


        [DataMember]
        public long Id { get; set; }
    
        
        [DataMember]
        public String UserCreatorCode { get; set; }
        [DataMember]
        public String LastUserUpdated { get; set; }
        /// <summary>
        /// DateTime is not nullable here, so an unset value serializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public System.DateTime CreatedOnUtc { get; set; }
        [DataMember]
        public System.DateTime UpdatedOnUtc { get; set; }
    }
}
