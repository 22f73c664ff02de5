/*
 * Declares the report operations, and each takes the caller's CurrentCustomerActivityModel as its
 * only argument. The Flow2Columns report and the document report each take two calls: one returns
 * the single header object and the other returns the list of detail rows. GetTotalKMTReport
 * returns one TotalKMTReport.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Acc4Service.Core.Domain.ReportViewModel;
using AccAllService.Models;

namespace AccAllService
{
    /// <summary>
    /// The WCF contract for the printed reports: account flow and document print.
    /// </summary>
    [ServiceContract]
    public interface IAccCustRep
    {
        [OperationContract]
        Flow2ColumnsHeaderRepot GetHeaderOfFlow2ColumnsReport(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        TotalKMTReport GetTotalKMTReport(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<Flow2ColumnsDetailsRepot> GetDetailsOfFlow2ColumnsReport(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        DocumentHeaderRepotModel GetHeaderOfDocumentReportModel(CurrentCustomerActivityModel bCCAM);

        [OperationContract]
        List<DocumentDetailsRepotModel> GetDetailsOfDocumentReportModel(CurrentCustomerActivityModel bCCAM);
    }
}
