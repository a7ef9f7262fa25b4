/*
 * Supplies the issue slip versions of the five document request DTOs by returning the matching
 * issue slip request class from each factory method. Callers holding the base factory type get
 * issue slip requests without naming those classes.
 */
using ralsaLio.Api.Models.Documents.IssueSlip;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.PutEntity;

namespace ralsaLio.Api.Services.RequestFactories
{
    public class IssueSlipRequestsFactory : DocumentRequestsFactoryBase<IssueSlipDto, IssueSlipItemDto>
    {
        /// <summary>
        /// Each factory method builds a fresh instance on every call, so a request filled in by one
        /// caller is never shared with another.
        /// </summary>
        public override GetEntityRequestDtoBase<IssueSlipDto> CreateGetDocumentRequestDto()
        {
            return new GetIssueSlipRequestDto();
        }

        public override GetDocumentsRequestDtoBase<IssueSlipDto, IssueSlipItemDto> CreateGetDocumentsRequestDto()
        {
            return new GetIssueSlipsRequestDto();
        }

        public override GetDeletedEntitiesRequestDtoBase CreateGetDeletedDocumentsRequestDto()
        {
            return new GetDeletedIssueSlipsRequestDto();
        }

        public override PutEntityRequestDtoBase<IssueSlipDto> CreatePutDocumentRequestDto()
        {
            return new PutIssueSlipRequestDto();
        }

        public override DeleteEntityRequestDtoBase CreateDeleteDocumentRequestDto()
        {
            return new DeleteIssueSlipRequestDto();
        }
    }
}
