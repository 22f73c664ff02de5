/*
 * Defines three data-contract enums: the kind of window a client has open, the data action
 * requested and the kind of connected device. Each member carries EnumMember, so
 * DataContractSerializer exchanges it by member name.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models
{
    /// <summary>
    /// Window states are numbered 1 to 23 with no zero member, so a default or unset value matches
    /// no named state.
    /// </summary>
    [Serializable]
    [DataContract]
    [Flags]
    public enum StateOfWindow
    {
        /// <summary>
        /// EnumMember without a Value keeps the member name on the wire, so renaming a member
        /// breaks exchange with peers that still use the old name.
        /// </summary>
        [EnumMember]
        OpenedDocumentEdit = 1,
        [EnumMember]
        OpenedDocumentNew = 2,
        [EnumMember]
        OpenedDocumentDelete = 3,
        [EnumMember]
        OpenedMoveDocument = 4,
        [EnumMember]
        OpenedCopyDocument = 5,
        [EnumMember]
        OpenedRowEdit = 6,
        [EnumMember]
        OpenedRowNew = 7,
        [EnumMember]
        OpenedRowDelete = 8,
        [EnumMember]
        OpenedMoveRow = 9,
        [EnumMember]
        OpenedCopyRow = 10,
        [EnumMember]
        OpenedCentersList = 11,
        [EnumMember]
        OpenedCenterList = 12,
        [EnumMember]
        OpenedCenterNew = 13,
        [EnumMember]
        OpenedCenterDelete = 14,
        [EnumMember]
        OpenedGroupList = 15,
        [EnumMember]
        OpenedGroupEdit = 16,
        [EnumMember]
        OpenedGroupNew = 17,
        [EnumMember]
        OpenedGroupDelete = 18,
        [EnumMember]
        OpenedCodingList = 19,
        [EnumMember]
        OpenedCodingEdit = 20,
        [EnumMember]
        OpenedCodingNew = 21,
        [EnumMember]
        OpenedCodingDelete = 22,
        [EnumMember]
        OpenedReport = 23,
    }

    /// <summary>
    /// Requested operations are numbered 1 to 13: document rows and moves, center codes, one
    /// mapping-table action, then general-table rows and a row count.
    /// </summary>
    [Serializable]
    [DataContract]
    [Flags]
    public enum ActionParametreDoing
    {
        [EnumMember]
        UpdateRowOfDocument = 1,
        [EnumMember]
        AddRowOfDocument = 2,
        [EnumMember]
        InsertRowOfDocument = 3,
        [EnumMember]
        MoveDocumentToNewNumberAndDate = 4,
        [EnumMember]
        CopyDocumentToNewNumberAndDate = 5,

        [EnumMember]
        InsertCenterCode = 6,
        [EnumMember]
        UpdateCenterCode = 7,
        [EnumMember]
        DeleteCenterCode = 8,

        [EnumMember]
        InsertUpdateDeleteMappingTable = 9,

        [EnumMember]
        InsertRowGeneralTable = 10,
        [EnumMember]
        DeleteRowGeneralTable = 11,
        [EnumMember]
        UpdateRowGeneralTable = 12,
        [EnumMember]
        GetCountRowsFromGeneralTable = 13,

    }

    /// <summary>
    /// Device kinds are numbered 1 to 5, with OtherWiseOrUnKnown as the last value.
    /// </summary>
    [Serializable]
    [DataContract]
    [Flags]
    public enum TypeOfDeviceConnected
    {
        [EnumMember]
        DesctopComputer = 1,
        [EnumMember]
        LapTopComputer = 2,
        [EnumMember]
        Mobile = 3,
        [EnumMember]
        Tablet = 4,
        [EnumMember]
        OtherWiseOrUnKnown = 5,
    }

}
