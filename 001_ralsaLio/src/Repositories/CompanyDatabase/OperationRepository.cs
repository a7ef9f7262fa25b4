using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Helpers;
using ralsaLio.Resources;
using SQLite;
using Velsara.Common.Extensions;
using Unity;

/// <summary>
/// Repozitář činnosti.
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro entitu činnosti.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.PhSyncRepositoryBase{ralsaLio.Models.Operation}" />
    public class OperationRepository : PhSyncRepositoryBase<Operation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationRepository"/> class.
        /// </summary>
        [InjectionConstructor]
        public OperationRepository()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationRepository"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public OperationRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Gets the operation ids and ph ids.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IdPhIdHolder> GetOperationIdsAndPhIds()
            => Connection.Query<IdPhIdHolder>("SELECT Id, PhId FROM Operation;");

        /// <summary>
        /// Gets the operation code by ph identifier.
        /// </summary>
        /// <param name="operationPhId">The operation ph identifier.</param>
        /// <returns></returns>
        public string GetOperationCodeByPhId(int operationPhId)
        {
            var result = Connection.Query<Operation>($"SELECT {nameof(Operation.Code)} FROM {nameof(Operation)} WHERE {nameof(Operation.PhId)} = {operationPhId};");

            return result.FirstOrDefault()?.Code;
        }

        /// <summary>
        /// Gets the operations ordered by Code.
        /// </summary>
        /// <returns></returns>
        public List<Operation> GetOperations()
        {
            var result = GetQuery(DeletedRecord.Without).OrderBy(i => i.Code, StringComparer.CurrentCultureIgnoreCase).ToList();

            if (result.Count > 0)
                result.Insert(0, new Operation {PhId = -1, Code = Strings.NotSelected});

            return result;
        }

        /// <summary>
        /// Removes the deleted operations from documents (delayed, issue slip and other documents).
        /// </summary>
        public void RemoveDeletedOperationsFromDocuments()
        {
            var docsRelations = new List<(string DocumentType, string OperationColumn)>
            {
                (nameof(Models.Documents.SaleVoucher.Document), nameof(IDocument.Operation)),
                (nameof(DelayedDocument), nameof(IDocument.Operation)),
                (nameof(Models.Documents.IssueSlip.IssueSlip), nameof(IDocument.Operation))
            };

            var deletedOperationsIds = GetQuery(DeletedRecord.Only).ToList().Select(i => i.PhId).ToArray();

            if (!deletedOperationsIds.Any())
                return;

            foreach (var docRelation in docsRelations)
            {
                var updateQuery = $"UPDATE {docRelation.DocumentType} SET {docRelation.OperationColumn} = NULL " + $"WHERE {docRelation.OperationColumn} IN ({string.Join(",", deletedOperationsIds)});";
                Connection.Execute(updateQuery);
            }

#if DEBUG
            CheckIfAllDocumentTypesAreProcessedDuringDeletedOperationsRemoval(docsRelations.Select(i=>i.DocumentType));
#endif
        }

        /// <summary>
        /// Checks if all document types are processed during deleted operations removal, so whenever new document is added in app, it cannot be forgotten 
        /// to update in <see cref="RemoveDeletedOperationsFromDocuments"/>.
        /// </summary>
        /// <exception cref="System.Exception"> Unhandled processing of document type - there is missing document relation somewhere!</exception>
        [Conditional("DEBUG")]
        private void CheckIfAllDocumentTypesAreProcessedDuringDeletedOperationsRemoval(IEnumerable<string> processedDocumentTypes)
        {
            var iDocumentType = typeof(IDocument);
            Assembly.GetAssembly(iDocumentType).GetTypes()
                .Where(type => type.GetInterfaces().Contains(iDocumentType) && type.GetCustomAttribute<TableAttribute>() != null)
                .ToList()
                .ForEach(entity =>
                {
                    if (entity.Name.NotIn(processedDocumentTypes))
                        throw new Exception($"Pro doklad typu '{entity.Name}' je potřeba v metodě {nameof(RemoveDeletedOperationsFromDocuments)} implementovat odebrání smazané činnosti při synchronizaci!");
                });
        }
    }
}
