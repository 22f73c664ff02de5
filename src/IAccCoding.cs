/*
 * Declares the operations of the account coding service, which Program hosts at AccCoding.svc.
 * Every operation takes one CurrentCustomerActivityModel as its only argument and returns a plain
 * value. All request data therefore travels in that model, and since no operation returns Task<T>,
 * the host's task behavior changes none of them.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Acc4Service.Core;
using AccAllService.Models;
using AccAllService.Models.AccDocument;

namespace AccAllService
{
    /// <summary>
    /// The WCF contract for account groups, the chart of accounts, accounting documents and their rows, locks and reviews.
    /// </summary>
    [ServiceContract]
    public interface IAccCoding
    {
        /// <summary>
        /// No operation sets Name or Action, so WCF derives each action from the method name.
        /// Renaming a method changes what clients have to send.
        /// </summary>
        [OperationContract]
        bool AccGroupCreate(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        bool AccGroupUpdate(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        bool AccGroupDestroy(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        DocumentViewModel GetHeaderValueOfDocument(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        DocumentViewModel GetFeildValueOfDocument(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// The declared return type is an interface, which the serializer cannot write on its own.
        /// Naming PagedList&lt;DocumentViewModel&gt; as a known type lets it, and on this host
        /// KnownTypesSerializerBehavior passes that type in because the operation is synchronous.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(PagedList<DocumentViewModel>))]
        IPagedList<DocumentViewModel> ListOfDocumentForDescktop(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        int NoOfPageDocInReportDocList(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<DocumentViewModel> ReportDocList(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// The reply carries Kendo.Mvc.UI.TreeViewItemModel, so both sides of the contract depend
        /// on that library's type.
        /// </summary>
        [OperationContract]
        List<Kendo.Mvc.UI.TreeViewItemModel> filterTreeeViewInAllDb(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<AccAllService.Models.Coding.AccKolTitleViewModel> ListKolTitel(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<AccAllService.Models.Coding.AccMoeenTitleViewModel> ListMoeenTitel(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<AccAllService.Models.Coding.AccTafziliTitleViewModel> ListTafziliTitel(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        DocumentDetailsModel getDetailsRowOfDoc(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<DocumentDetailsViewModel> ReportDocDetailList(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<ReviewKolViewModel> ReviewForKol(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// Many operations from here on answer with a bare string whose content the service sets;
        /// the contract gives that string no structure.
        /// </summary>
        [OperationContract]
        string setUdateOrInsertRowOfDocument(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string destroyRowOfDocument(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string getLastNumberandCountRowOfDocument(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string CreateRowInDocumentByCopySpicialRow(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string MoveSpicialRowInDocumentToNewNumber(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string getDetailsRowForReport(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<ReviewMoeenViewModel> ReviewForMoeen(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<ReviewTafziliViewModel> ReviewForTafzili(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<AccSelectListItem> GetDocsListCode(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string FirstStepCreateDoc(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string UpdateDocumentHeaderFields(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string IsDocumentReleased(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string destroyDocumentFromList(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string changeTextInDetailsDocDescriptions(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string IsDocumentExist(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string porposeDNoAndDDateForNew(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string copyOrMoveDocumentComplete(CurrentCustomerActivityModel bCCAM);

        /// <summary>
        /// Returns DocumentModel, whereas the header and field reads above return
        /// DocumentViewModel.
        /// </summary>
        [OperationContract]
        DocumentModel GetDocFieldsValue(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string SetLockedObject(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        string IsLockedObjectOrNot(CurrentCustomerActivityModel bCCAM);
    }
}
