/*
 * Three shapes of center data. AccCenterModel is a full record scoped by finance year and company.
 * AccBranchCenterModel pairs a CT_Code with a branch code and description. CenterListForComboBox
 * keeps only a description and a code.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Coding
{
    [Serializable]
    [DataContract]

    public class AccCenterModel
    {
        [DataMember]
        public string CT_Code { get; set; }
        [DataMember]
        public string CT_Description { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        /// <summary>
        /// An int here, while treeViewModel.hasChildren is a bool, so any mapping between them has
        /// to convert.
        /// </summary>
        [DataMember]
        public int hasChildren { get; set; }
    }  
    [Serializable]
    [DataContract]
    public class AccBranchCenterModel
    {
        /// <summary>
        /// CT_Code and CT_CodeBranch are separate strings; no relation between them is enforced
        /// here.
        /// </summary>
        [DataMember]
        public string CT_Code { get; set; }
        [DataMember]
        public string CT_CodeBranch { get; set; }
        [DataMember]
        public string CT_DescriptionBranch { get; set; }  
    }
    [Serializable]
    [DataContract]
    public class CenterListForComboBox
    {
        [DataMember]
        public string CT_Description { get; set; }
        [DataMember]
        public string CT_Code { get; set; }
    }
}
