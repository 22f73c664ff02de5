/*
 * Serializable document header that owns its lines through DocumentDetails. Each
 * DocumentDetailsModel points back here through its DocumentModel property, so header and lines
 * form a two-way object graph.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class DocumentModel
    {
		/// <summary>
		/// Backing field for DocumentDetails. It can be null after deserialization, because
		/// DataContractSerializer does not run constructors.
		/// </summary>
		private ICollection<DocumentDetailsModel> _documentDetails;
        [DataMember]
        public string D_No { get; set; }
        [DataMember]
        public string D_Date { get; set; }
        [DataMember]
        public string D_Description { get; set; }
        /// <summary>
        /// A bool here, but a string in DocumentDetailsViewModel.
        /// </summary>
        [DataMember]
        public bool D_Finalized { get; set; }
        [DataMember]
        public string FK_UserExporter { get; set; }
        [DataMember]
        public string FK_UserFinalizer { get; set; }
        [DataMember]
        public int D_Include { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public System.DateTime CreatedOnUtc { get; set; }
        /// <summary>
        /// Nullable here, while DocumentDetailsModel.UpdatedOnUtc is a non-nullable DateTime.
        /// </summary>
        [DataMember]
        public Nullable<System.DateTime> UpdatedOnUtc { get; set; }
        [DataMember]
        public virtual ICollection<DocumentDetailsModel> DocumentDetails
        {
            // Lazily creates an empty list, so readers always get a collection rather than null.
            get { return _documentDetails ?? (_documentDetails = new List<DocumentDetailsModel>()); }
            protected set { _documentDetails = value; }
        }

        [DataMember]
        public long Id { get; set; }
    }
}
