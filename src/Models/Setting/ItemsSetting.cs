/*
 * Flat record for one configurable UI item. It holds locale key and value, display order, a parent
 * id, styling strings, a controller and action name, and enable, visible and new-tab flags. Items
 * form a hierarchy only through parentId, because the class keeps no child list, unlike
 * treeViewModel. The class validates none of its values.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Setting
{
    [Serializable]
    [DataContract]
    public class ItemsSetting
    {
         [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int LanguageId { get; set; }
        [DataMember]
        public int ID_Holder { get; set; }
        [DataMember]
        public string CompanyCode { get; set; }
        /// <summary>
        /// A decimal here, but FinanceInfo.FY_RowNo is a string.
        /// </summary>
        [DataMember]
        public decimal FinanceRowNo { get; set; }
        [DataMember]
        public string LocaleKeyGroup { get; set; }
        [DataMember]
        public string LocaleKey { get; set; }
        [DataMember]
        public string LocaleValue { get; set; }
        /// <summary>
        /// Ordering is left to whoever sorts the items, since nothing in this class uses
        /// DisplayOrder.
        /// </summary>
        [DataMember]
        public int DisplayOrder { get; set; }
        /// <summary>
        /// The only link to a parent item. No sentinel value for a top-level item is defined in
        /// this class.
        /// </summary>
        [DataMember]
        public int parentId { get; set; }
        [DataMember]
        public bool IsActive { get; set; }
        [DataMember]
        public string SLug { get; set; }
        [DataMember]
        public int PictureId { get; set; }
        [DataMember]
        public string FontAssowmChar { get; set; }
        [DataMember]
        public string ClassNames { get; set; }
        [DataMember]
        public string ItemStyles { get; set; }
        [DataMember]
        public string ItemClassName { get; set; }
        [DataMember]
        public string typeOfItem { get; set; }
        /// <summary>
        /// Plain strings, not checked here against any real controller or action.
        /// </summary>
        [DataMember]
        public string ControllerName { get; set; }
        [DataMember]
        public string ActionName { get; set; }
        [DataMember]
        public bool ItemEnable { get; set; }
        [DataMember]
        public bool ItemVisible { get; set; }
        [DataMember]
        public bool OpenUrlInNewTab { get; set; }

        /// <summary>
        /// Leaves every member at its default, so all the bool flags start false.
        /// </summary>
        public ItemsSetting() { }
    }
}
