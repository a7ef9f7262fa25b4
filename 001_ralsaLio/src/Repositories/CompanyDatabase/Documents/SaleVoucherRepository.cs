/*
 * Stores sale vouchers (Document rows) with their items and payments on top of a generic document
 * repository. Most reads go through GetAllWithItemsAndPayments: it copies the Document rows that
 * match SQL status filters into a temp table, loads the chosen columns of documents, items and
 * payments joined against that table, drops the table, attaches items and payments in memory, and
 * then applies an optional in-memory payment-terminal filter. The export, sync and count methods
 * differ only in the filters, column lists and delegate they pass. Payments are written after the
 * base class handles the document: inserted under the new id, or deleted and reinserted on update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Extensions;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase.Documents
{
    public class SaleVoucherRepository : DocumentRepositoryBase<Document, DocumentItem>
    {
        #region Fields

        /// <summary>
        /// Suffix of the temp table Document_&lt;suffix&gt;. Each GetAllWithItemsAndPayments call
        /// creates this table and drops it again.
        /// </summary>
        private const string _tempDocumentTableName = "4F6F198B";

        #endregion Fields

        #region Properties

        /// <summary>
        /// Stavy dokladů určené k odeslání do FM.
        /// </summary>
        private List<SyncStatusEnum> AccountablePhSyncStatuses => new List<SyncStatusEnum> { SyncStatusEnum.SynchronizedAndConfirmed, SyncStatusEnum.SynchronizedWithWarning };
        /// <summary>
        /// Výraz filtru pro export dokladů posečtených do fiskální paměti.
        /// </summary>
        public string AccountableDocumentsExpression => $"PhSyncStatus IN ({string.Join(",", AccountablePhSyncStatuses.Cast<int>())})";

        /// <summary>
        /// Stavy evidence/odeslání do EET pro export (obsahuje i stavy, které zajišťují, že doklad nebude iniciovat vznik fronty).
        /// </summary>
        private List<DocumentEetStatusEnum> ExportedEetStatuses => new List<DocumentEetStatusEnum> { DocumentEetStatusEnum.DoNotSend, DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning, DocumentEetStatusEnum.DoNotEnter };

        /// <summary>
        /// Stavy evidence/odeslání do EET určené k odeslání.
        /// </summary>
        public List<DocumentEetStatusEnum> EetStatusesSentToEet =>
            new List<DocumentEetStatusEnum>
            {
                DocumentEetStatusEnum.Waiting,
                DocumentEetStatusEnum.Error,
                DocumentEetStatusEnum.InvalidData,
                DocumentEetStatusEnum.SimplifiedMode
            };

        /// <summary>
        /// Výraz filtru stavů EET pro doklady určené k exportu.
        /// </summary>
        private string EetStatusExportWhereExpression => GetEetStatusWhereExpression(true);

        /// <summary>
        /// Výraz filtru stavů EET pro doklady, které se neexportují.
        /// </summary>
        private string EetStatusNotExportWhereExpression => GetEetStatusWhereExpression(false);

        /// <summary>
        /// Výraz filtru pro export dokladů pro EET.
        /// </summary>
        public string EetDocumentForSendingExpression => $"EetStatus IN ({string.Join(",", EetStatusesSentToEet.Cast<int>())})";

        /// <summary>
        /// Platební terminálové stavy pro export (obsahuje i stavy, které zajišťují, že doklad nebude iniciovat vznik fronty).
        /// </summary>
        private static List<PaymentTerminalStatusEnum> ExportedPaymentTerminalStatuses => new List<PaymentTerminalStatusEnum> { PaymentTerminalStatusEnum.DoNotSend, PaymentTerminalStatusEnum.Success, PaymentTerminalStatusEnum.DoNotSend, PaymentTerminalStatusEnum.SuccessByUser };

        /// <summary>
        /// Platební terminálové stavy pro EET.
        /// </summary>
        public List<PaymentTerminalStatusEnum> EetPaymentTerminalStatuses => ExportedPaymentTerminalStatuses;

        /// <summary>
        /// A document passes export only if every payment's terminal status is in the exported set.
        /// A document with no payments passes, because All on an empty sequence is true.
        /// </summary>
        private Func<Document, bool> PaymentTerminalStatusExportFilterFunc => i => i.Payments.All(j => j.PaymentTerminalStatus.In(ExportedPaymentTerminalStatuses));

        /// <summary>
        /// Negation of the export filter: a document matches if any payment has a terminal status
        /// outside the exported set. A document with no payments never matches.
        /// </summary>
        private Func<Document, bool> PaymentTerminalStatusNotExportFilterFunc => i => i.Payments.Any(j => j.PaymentTerminalStatus.NotIn(ExportedPaymentTerminalStatuses));

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Unity picks this constructor when it resolves the repository. The overload below is for
        /// callers that supply a connection themselves.
        /// </summary>
        [InjectionConstructor]
        public SaleVoucherRepository()
        {
        }

        public SaleVoucherRepository(DatabaseConnection connection)
            : base(connection)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates the document, item and payment tables this repository reads and writes. The
        /// payment table is specific to sale vouchers.
        /// </summary>
        public override void Initialize()
        {
            Connection.CreateTable<Document>();
            Connection.CreateTable<DocumentItem>();
            Connection.CreateTable<DocumentPayment>();
        }

        /// <summary>
        /// Zjistí, zda je prodejka účetně uzavřená.
        /// </summary>
        /// <returns><c>true</c>, pokud je přenesen do fiskální paměti, jinak <c>false</c></returns>
        /// <param name="saleVoucher">Prodejka.</param>
        public bool IsSaleVoucherAccountable<TSaleVoucher>(TSaleVoucher saleVoucher)
            where TSaleVoucher : IDocumentBase
        {
            // True only for SynchronizedAndConfirmed or SynchronizedWithWarning. Every other
            // PhSyncStatus gives false.
            return saleVoucher.PhSyncStatus.In(AccountablePhSyncStatuses);
        }

        /// <summary>
        /// Vloží přidružené entity k dokladu.
        /// </summary>
        /// <param name="document">Doklad.</param>
        protected override void InsertRelatedEntities(Document document, Document insertedDocument)
        {
            // The base insert runs first. Payments then take their DocumentId from
            // insertedDocument, the row just written, rather than from the caller's object.
            base.InsertRelatedEntities(document, insertedDocument);

            foreach (DocumentPayment payment in document.Payments)
            {
                // Overwrites whatever DocumentId the payment object carried, so the caller's
                // payments are changed in place.
                payment.DocumentId = insertedDocument.Id;

                Connection.Insert(payment);
            }
        }

        /// <summary>
        /// Uloží přidružené entity dokladu do databáze.
        /// </summary>
        /// <param name="document">Doklad.</param>
        protected override void UpdateRelatedEntities(Document document)
        {
            base.UpdateRelatedEntities(document);

            // Update replaces the payments as a whole: all stored rows for the document are
            // deleted, then the current Payments list is inserted. A payment removed from the list
            // disappears, and an empty list leaves the document with no payments.
            Connection.Execute($"DELETE FROM {nameof(DocumentPayment)} WHERE {nameof(DocumentPayment.DocumentId)}='{document.Id}'");

            foreach (DocumentPayment payment in document.Payments)
            {
                payment.DocumentId = document.Id;

                Connection.Insert(payment);
            }
        }

        /// <summary>
        /// Vyhledání všech dokladů s položkami a platbami.
        /// </summary>
        /// <param name="eetStatusWhereExpression">Filtr stavů odeslání do EET.</param>
        /// <param name="phSyncStatusWhereExpression">Filtr stavů účetní synchronizace.</param>
        /// <param name="paymentTerminalStatusFilterFunc">Funkce, pomocí které je filtrován platební terminálový stav. Touto funkccí se nepodmíní generování dočasné tabulky Document. Provede se až nad výsledkem dotazu stejně jako v aplikaci.</param>
        /// <returns>Doklady splňující dané filtry.</returns>
        public IEnumerable<Document> GetAllWithItemsAndPayments(
            string eetStatusWhereExpression,
            string phSyncStatusWhereExpression,
            Func<Document, bool> paymentTerminalStatusFilterFunc,
            List<string> loadedDocumentColumns,
            List<string> loadedDocumentItemColumns,
            List<string> loadedDocumentPaymentColumns)
        {
            // Drops any leftover temp table, for example from an earlier call that threw before
            // its own DropTable, so the CREATE below does not meet an existing table.
            Connection.DropTableIfExists($"{nameof(Document)}_{_tempDocumentTableName}");

            // Reuses Document's own CREATE script as a TEMP table so the columns match exactly.
            // The INSERT ... SELECT * below relies on that to line up column by column.
            string createTableScript = Connection.GetCreateTableScript(nameof(Document)).Replace("CREATE TABLE", "CREATE TEMP TABLE");
            Regex rg = new Regex(nameof(Document));

            // Count 1 renames only the first occurrence of "Document", which is the table name
            // right after CREATE TEMP TABLE. Any later column whose name contains "Document" keeps
            // its name.
            createTableScript = rg.Replace(createTableScript, $"{nameof(Document)}_{_tempDocumentTableName}", 1);
            Connection.Execute(createTableScript);

            string insertDocumentsToTemporaryTableScript = $"INSERT INTO {nameof(Document)}_{_tempDocumentTableName} SELECT * FROM {nameof(Document)}";
            // Builds the WHERE from the two raw SQL fragments. With both null or empty, every
            // document is copied; with one, that fragment is used alone; with both, the result is
            // "<eet> AND <phSync>", e.g. "EetStatus IN (...) AND <phSync fragment>".
            string filterExpression = string.Empty;

            if (!string.IsNullOrEmpty(eetStatusWhereExpression))
            {
                filterExpression = eetStatusWhereExpression;
            }

            if (!string.IsNullOrEmpty(phSyncStatusWhereExpression))
            {
                if (!string.IsNullOrEmpty(filterExpression))
                {
                    filterExpression += " AND ";
                }

                filterExpression += phSyncStatusWhereExpression;
            }

            if (!string.IsNullOrEmpty(filterExpression))
            {
                insertDocumentsToTemporaryTableScript += $" WHERE {filterExpression}";
            }
            insertDocumentsToTemporaryTableScript += ";";

            Connection.Execute(insertDocumentsToTemporaryTableScript);

            List<Document> documents = new List<Document>();
            // Documents are loaded only for a non-empty column list, so null or empty yields no
            // documents and nothing for items or payments to attach to. Columns left out keep
            // their default values, as in the count query that reads only Id and PhSyncStatus.
            if (loadedDocumentColumns != null && loadedDocumentColumns.Any())
            {
                string loadedColumnsExpression = loadedDocumentColumns.JoinStringsWith(",");
                documents = Connection.Query<Document>($"SELECT {loadedColumnsExpression} FROM {nameof(Document)}_{_tempDocumentTableName};");
            }

            List<DocumentItem> documentItems = new List<DocumentItem>();
            if (loadedDocumentItemColumns != null && loadedDocumentItemColumns.Any())
            {
                // Prefixes each item column with di., so "*" becomes di.* and only item columns
                // come back from the join. The inner join limits items to documents in the temp
                // table.
                string loadedColumnsExpression = loadedDocumentItemColumns.Select(i => $"di.{i}").JoinStringsWith(",");
                documentItems = Connection.Query<DocumentItem>($"SELECT {loadedColumnsExpression} FROM {nameof(DocumentItem)} AS di INNER JOIN {nameof(Document)}_{_tempDocumentTableName} AS d ON di.MasterId = d.Id;");
            }

            List<DocumentPayment> payments = new List<DocumentPayment>();
            if (loadedDocumentPaymentColumns != null && loadedDocumentPaymentColumns.Any())
            {
                string loadedColumnsExpression = loadedDocumentPaymentColumns.Select(i => $"dp.{i}").JoinStringsWith(",");
                // Same pattern as for items, but payments link through DocumentId where items use
                // MasterId.
                payments = Connection.Query<DocumentPayment>($"SELECT {loadedColumnsExpression} FROM {nameof(DocumentPayment)} AS dp INNER JOIN {nameof(Document)}_{_tempDocumentTableName} AS d ON dp.DocumentId = d.Id;");
            }

            // Everything the rest of the method needs is already in memory, so the temp table can
            // be dropped here.
            Connection.DropTable($"{nameof(Document)}_{_tempDocumentTableName}");

            // Matching needs Id on the documents and MasterId or DocumentId on the children among
            // the loaded columns. Each document scans both whole lists; when item or payment
            // columns were skipped, those lists stay empty.
            foreach (Document sv in documents)
            {
                sv.Items.AddRange(documentItems.Where(i => i.MasterId == sv.Id));
                sv.Payments.AddRange(payments.Where(i => i.DocumentId == sv.Id));
            }

            // The terminal filter runs in memory after payments are attached, so it sees only the
            // loaded payment columns. Terminal-status filters therefore need DocumentId and
            // PaymentTerminalStatus in the payment column list. Null keeps every document.
            if (paymentTerminalStatusFilterFunc != null)
            {
                documents = documents.Where(paymentTerminalStatusFilterFunc).ToList();
            }

            return documents;
        }

        /// <summary>
        /// Vyhledání všech dokladů s položkami a platbami.
        /// </summary>
        /// <returns>Všechny doklady.</returns>
        public override IEnumerable<Document> GetAllWithItems()
        {
            // No filters and every column of documents, items and payments.
            return GetAllWithItemsAndPayments(null, null, null);
        }

        /// <summary>
        /// Vyhledání všech dokladů s položkami a platbami.
        /// </summary>
        /// <param name="eetStatusWhereExpression">Filtr stavů odeslání do EET.</param>
        /// <param name="phSyncStatusWhereExpression">Filtr stavů účetní synchronizace.</param>
        /// <param name="paymentTerminalStatusFilterFunc">Funkce, pomocí které je filtrován platební terminálový stav. Touto funkccí se nepodmíní generování dočasné tabulky Document.</param>
        /// <returns>Doklady splňující dané filtry.</returns>
        public IEnumerable<Document> GetAllWithItemsAndPayments(
            string eetStatusWhereExpression,
            string phSyncStatusWhereExpression,
            Func<Document, bool> paymentTerminalStatusFilterFunc)
        {
            // "*" for each list loads every column; for items and payments it becomes di.* and
            // dp.*.
            return GetAllWithItemsAndPayments(eetStatusWhereExpression, phSyncStatusWhereExpression, paymentTerminalStatusFilterFunc, new List<string> { "*" }, new List<string> { "*" }, new List<string> { "*" });
        }

        /// <summary>
        /// Vyhledání všech dokladů pro účetní synchronizaci.
        /// </summary>
        /// <returns>Všechny doklady k exportu.</returns>
        public override IEnumerable<Document> GetAllForPhSync()
        {
            // Documents for PhSync must pass all three filters: an exported EET status, the base
            // PhSync export filter, and exported terminal statuses on every payment.
            return GetAllWithItemsAndPayments(EetStatusExportWhereExpression, PhSyncStatusExportWhereExpression, PaymentTerminalStatusExportFilterFunc);
        }

        /// <summary>
        /// Vyhledání všech dokladů pro mobilní účetní synchronizaci.
        /// </summary>
        /// <returns>Všechny doklady k exportu.</returns>
        public override IEnumerable<Document> GetAllForMphSync()
        {
            // Only the EET filter runs in SQL; the rest runs in memory. A document is kept if the
            // base mPh filter accepts it, or if EetSendingDate is later than PhSyncDate.
            // Nullable.Compare treats null as smaller than any value: a set EetSendingDate with a
            // null PhSyncDate counts as later, and two nulls never match. Example: sent 10:05,
            // synced 10:00 gives 1, so the document is included. The Where is deferred and is
            // evaluated on enumeration.
            IEnumerable<Document> documentsToSynchronizeBecauseOfDifferentStatus = GetAllWithItemsAndPayments(EetStatusExportWhereExpression, null, null).Where(i =>
                PhSyncStatusMPhSynchronizationFilter(i)
                || Nullable.Compare(i.EetSendingDate, i.PhSyncDate) > 0);

            return documentsToSynchronizeBecauseOfDifferentStatus;
        }

        /// <summary>
        /// Vyhledání všech dokladů k exportu pro export přes package.
        /// </summary>
        /// <returns>Všechny doklady.</returns>
        public override IEnumerable<Document> GetAllWithItemsForPackageExport()
        {
            // Same as PhSync export but without a PhSync status filter.
            return GetAllWithItemsAndPayments(EetStatusExportWhereExpression, null, PaymentTerminalStatusExportFilterFunc);
        }

        /// <summary>
        /// Vyhledání všech dokladů optimalizovaném pro export do package.
        /// </summary>
        /// <returns>Doklady splňující filtrační kritéria.</returns>
        protected override List<Document> GetDocumentsForPackageExportCounts()
        {
            // Same filters as package export, loading only what counting and the terminal filter
            // need. For documents that is Id and PhSyncStatus; for payments, DocumentId and
            // PaymentTerminalStatus; no items at all.
            return GetAllWithItemsAndPayments(
                EetStatusExportWhereExpression,
                null,
                PaymentTerminalStatusExportFilterFunc,
                new List<string> { nameof(Document.Id), nameof(Document.PhSyncStatus) },
                null,
                new List<string> { nameof(DocumentPayment.DocumentId), nameof(DocumentPayment.PaymentTerminalStatus) }).ToList();
        }

        /// <summary>
        /// Vrátí počet nesynchronizovaných prodejek (stav je nastaven na "nepřenáší se" a EetStatus neukládá do fronty).
        /// </summary>
        /// <returns>Počet nesynchronizovaných prodejek.</returns>
        public int GetNotIncludedToPhSynchronizationDocumentsCount()
        {
            // Counts documents excluded for either reason. The first list holds documents with a
            // non-exported EET status, filtered in SQL and reading Id only. The second loads every
            // document with minimal payment columns and keeps those with a non-exported terminal
            // status. A document failing both appears in both lists, hence Distinct. Example: A
            // fails EET, B fails terminal, C fails both; {A,C} plus {B,C} gives 3.
            List<Document> notIncludedBusedOnBasicFilters = GetAllWithItemsAndPayments(EetStatusNotExportWhereExpression, null, null, new List<string> { nameof(Document.Id) }, null, null).ToList();
            List<Document> notIncludedBusedOnPaymentTerminalStatus = GetAllWithItemsAndPayments(null, null, PaymentTerminalStatusNotExportFilterFunc, new List<string> { nameof(Document.Id) }, null, new List<string> { nameof(DocumentPayment.DocumentId), nameof(DocumentPayment.PaymentTerminalStatus) }).ToList();

            return notIncludedBusedOnBasicFilters.Concat(notIncludedBusedOnPaymentTerminalStatus).Select(i => i.Id).Distinct().Count();
        }

        /// <summary>
        /// Vrátí počet nesynchronizovaných prodejek do mPh (stav je nastaven na "nepřenáší se" a QueueStatus neukládá do fronty).
        /// </summary>
        /// <returns>Počet nesynchronizovaných prodejek.</returns>
        public int GetNotIncludedToMphSynchronizationDocumentsCount()
        {
            // Only the EET status is considered here; payment terminal status plays no part in the
            // mPh count.
            return GetNotIncludedToSynchronizationDocumentsCount(EetStatusNotExportWhereExpression);
        }

        /// <summary>
        /// Odstraní entity navázané na doklady s konkrétními Id.
        /// </summary>
        /// <param name="documentIdsToDelete">ID dokladů k odstranění.</param>
        protected override void DeleteDocumentRelatedEntitiesByDocumentIds(List<Guid> documentIdsToDelete)
        {
            // Adds payment removal to the base batch deletion by document ids.
            DeleteEntities(documentIdsToDelete, nameof(DocumentPayment), nameof(DocumentPayment.DocumentId));
        }

        /// <summary>
        /// Načtení dokladu s navázanými entitami.
        /// </summary>
        /// <param name="id">Identifikátor dokladu.</param>
        /// <param name="document">Doklad, do kterého se mají přidružené entity načíst.</param>
        protected override void GetRelatedEntities(Guid id, Document document)
        {
            // Payments are cleared before loading, so loading into the same object twice does not
            // duplicate them.
            base.GetRelatedEntities(id, document);

            document.Payments.Clear();
            document.Payments.AddRange(GetDocumentPayments(id));
        }

        /// <summary>
        /// Vrací všechny platby dokladu.
        /// </summary>
        /// <param name="documentId">ID dokladu.</param>
        /// <returns>Platby dokladu.</returns>
        public IEnumerable<DocumentPayment> GetDocumentPayments(Guid documentId)
        {
            // Returns a deferred query that runs when enumerated; GetRelatedEntities enumerates it
            // at once through AddRange.
            return Connection.Table<DocumentPayment>().Where(i => i.DocumentId == documentId);
        }

        public override List<Document> GetFilteredDocuments(DocumentFilterBase documentFilter, string addionalWhereCondition)
        {
            List<Document> documents = base.GetFilteredDocuments(documentFilter, addionalWhereCondition);
            IEnumerable<Guid> docIds = documents.Select(x => x.Id);
            // Fetches payments for all filtered documents in one query, e.g. IN ('id1','id2'),
            // instead of one query per document.
            List<DocumentPayment> payments = Connection.Query<DocumentPayment>($"SELECT * FROM {nameof(DocumentPayment)} WHERE {nameof(DocumentPayment.DocumentId)} IN ({docIds.Select(g => $"'{g}'").JoinStringsWith(",")})");

            foreach (Document document in documents)
            {
                // Clear drops any payments already on the object before the fetched ones are
                // attached.
                document.Payments.Clear();
                document.Payments.AddRange(payments.Where(x => x.DocumentId == document.Id));
            }

            return documents;
        }

        /// <summary>
        /// Vrací, zda existus nějaký doklad s EET.
        /// </summary>
        /// <returns>Existuje doklad s EET</returns>
        public bool ExistsAnyDocumentWithEet()
        {
            // DoNotSend and DoNotEnter both mean the receipt never took part in EET.
            return GetQuery().Any(i => i.EetStatus != DocumentEetStatusEnum.DoNotSend && i.EetStatus != DocumentEetStatusEnum.DoNotEnter);
        }

        public override void DeleteWithCheck(Guid id, bool checkCanDelete = true)
        {
            // With checking on, a document whose EET status is Success or SuccessWithWarning is
            // left in place, and the method returns without any signal. With checkCanDelete false,
            // the document is deleted whatever its status.
            if (checkCanDelete && Get(id).EetStatus.In(DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning))
            {
                return;
            }

            Delete(id);
        }

        protected override string GetDocumentTypeColumnExpression()
        {
            // Maps SaleVoucherType to the common document type in SQL: SaleVoucher to
            // IssuedInvoice, Deposit to Deposit, Withdrawal to Withdrawal. There is no ELSE, so
            // any other value yields NULL.
            return $"(CASE {nameof(Document.SaleVoucherType)} " +
                $"WHEN {(int)SaleVoucherType.SaleVoucher} THEN {(int)Velsara.Common.Constants.Enums.DocumentTypeEnum.IssuedInvoice} " +
                $"WHEN {(int)SaleVoucherType.Deposit} THEN {(int)Velsara.Common.Constants.Enums.DocumentTypeEnum.Deposit} " +
                $"WHEN {(int)SaleVoucherType.Withdrawal} THEN {(int)Velsara.Common.Constants.Enums.DocumentTypeEnum.Withdrawal} " +
                "END)";
        }

        protected override void SingleDocumentAdditionalEntitiesDeletion(Guid documentId)
        {
            base.SingleDocumentAdditionalEntitiesDeletion(documentId);

            // Runs after the base deletion. A GUID string has no % or _, so LIKE here matches the
            // whole id text.
            string deleteDocumentPaymentsExpression = $"DELETE FROM {nameof(DocumentPayment)} WHERE {nameof(DocumentPayment.DocumentId)} LIKE '{documentId}'";
            Connection.Execute(deleteDocumentPaymentsExpression);
        }

        protected override void MultipleDocumentAdditionalEntitiesDeletion(string tempDocumentTable)
        {
            base.MultipleDocumentAdditionalEntitiesDeletion(tempDocumentTable);

            // Deletes the payments of every document whose Id is listed in the given temp table.
            string deleteDocumentPaymentsExpression = $"DELETE FROM {nameof(DocumentPayment)} WHERE {nameof(DocumentPayment.DocumentId)} IN (SELECT Id FROM {tempDocumentTable});";
            Connection.Execute(deleteDocumentPaymentsExpression);
        }

        #region DocumentExports

        public List<Document> GetDocuments(DocumentTypeSupportFilterBase documentTypeSupportFilter)
        {
            string filterWhereCondition = GetFilterWhereCondition(documentTypeSupportFilter);

            // Filter from the base class without a table alias, since only Document is queried.
            return Connection.Query<Document>($"SELECT * FROM {nameof(Document)} {filterWhereCondition};");
        }

        public List<DocumentItem> GetDocumentItems(DocumentTypeSupportFilterBase documentTypeSupportFilter)
        {
            // The alias "d" lets the base filter refer to the joined Document columns; only item
            // columns are returned.
            string filterWhereCondition = GetFilterWhereCondition(documentTypeSupportFilter, "d");
            string select = $"SELECT di.* FROM {nameof(DocumentItem)} di INNER JOIN {nameof(Document)} d ON di.{nameof(DocumentItem.MasterId)} = d.{nameof(Document.Id)} {filterWhereCondition};";

            return Connection.Query<DocumentItem>(select);
        }

        #endregion DocumentExports

        #region Reports

        public List<ItemReportGridRowEntity> GetHistoryDocumentItems(DocumentTypeSupportFilterBase documentTypeSupportFilter)
        {
            // Delegates to the base; payments play no part in item history.
            return base.GetHistoryDocumentItems(documentTypeSupportFilter);
        }

        public IEnumerable<PaymentReportGridRowEntity> GetHistoryPaymentMethods(DocumentTypeSupportFilterBase documentTypeSupportFilter)
        {
            string whereCondition = GetFilterWhereCondition(documentTypeSupportFilter, "d");
            // Prepares the condition so each UNION half can append its own PaymentMethodId test.
            // An empty condition becomes "WHERE dp.PaymentMethodId IS NOT NULL"; "WHERE x" becomes
            // "WHERE x AND dp.PaymentMethodId IS NOT NULL".
            whereCondition += whereCondition.IsNullOrEmpty() ? "WHERE" : " AND";

            // The base column expression for alias d is followed directly by dp. columns, so it is
            // expected to end with a separator. selectBase ends with a space so a LEFT JOIN can be
            // appended.
            string selectBase = $"SELECT {GetReportGridRowEntityBaseSelectColumnsExpression("d")}dp.{nameof(DocumentPayment.AcceptedAmount)} AS {nameof(PaymentReportGridRowEntity.AcceptedAmount)}, dp.{nameof(DocumentPayment.AcceptedAmountInCzk)} AS {nameof(PaymentReportGridRowEntity.AcceptedAmountInCzk)}, dp.{nameof(DocumentPayment.PaymentType)} AS {nameof(PaymentReportGridRowEntity.PaymentType)}, d.{nameof(Document.TotalPrice)} AS {nameof(PaymentReportGridRowEntity.DocumentTotalPrice)}, d.{nameof(Document.SaleVoucherType)} AS {nameof(PaymentReportGridRowEntity.DocumentType)}, pm.{nameof(PaymentMethod.Name)} AS {nameof(PaymentReportGridRowEntity.PaymentMethodName)} FROM {nameof(DocumentPayment)} dp INNER JOIN {nameof(Document)} d ON dp.{nameof(DocumentPayment.DocumentId)} = d.{nameof(Document.Id)} ";

            // Each payment falls into exactly one half. Payments with PaymentMethodId find their
            // method by Id; those without it find it by PaymentMethodPhId against PhId. LEFT JOIN
            // keeps payments whose method is not found, with a null name.
            string select = $"{selectBase}LEFT JOIN {nameof(PaymentMethod)} pm ON dp.{nameof(DocumentPayment.PaymentMethodId)} = pm.{nameof(PaymentMethod.Id)} {whereCondition} dp.{nameof(DocumentPayment.PaymentMethodId)} IS NOT NULL UNION ALL {selectBase}LEFT JOIN {nameof(PaymentMethod)} pm ON dp.{nameof(DocumentPayment.PaymentMethodPhId)} = pm.{nameof(PaymentMethod.PhId)} {whereCondition} dp.{nameof(DocumentPayment.PaymentMethodId)} IS NULL;";

            List<PaymentReportGridRowEntity> paymentMethods = Connection.Query<PaymentReportGridRowEntity>(select);

            #region Richtig

            // GroupBy buffers the whole list when iteration starts, so adding rows inside the loop
            // does not disturb it. The total is taken from the first row because every row of a
            // document carries the same DocumentTotalPrice. Documents with no payments produce no
            // rows here.
            foreach (IGrouping<Guid, PaymentReportGridRowEntity> documentPaymentMethodsGroup in paymentMethods.GroupBy(i => i.DocumentId))
            {
                PaymentReportGridRowEntity firstPaymentMethodRecord = documentPaymentMethodsGroup.First();

                decimal documentTotalPrice = firstPaymentMethodRecord.DocumentTotalPrice;
                decimal sumOfPayments = documentPaymentMethodsGroup.Sum(s => s.AcceptedAmountInCzk);

                // Example: total 80 with 100 accepted gives a -20 row added for that document.
                PaymentReportGridRowEntity returnedAmount = CreateHistoryPaymentFromReturnedAmount(firstPaymentMethodRecord.DocumentId, documentTotalPrice, firstPaymentMethodRecord.Date, sumOfPayments);
                if (returnedAmount != null)
                {
                    paymentMethods.Add(returnedAmount);
                }
            }

            #endregion Richtig

            return paymentMethods;
        }

        #endregion Reports

        /// <summary>
        /// Vytvoří platbu hotově v případě, že nebyly vráceny všechny peníze při platbě hotově.
        /// </summary>
        /// <param name="documentId">Id dokladu.</param>
        /// <param name="documentTotalPrice">Cena dokladu.</param>
        /// <param name="documentDate">Datum dokladu.</param>
        /// <param name="sumOfPayments">Suma plateb.</param>
        /// <returns>Vrácená platba hotově.</returns>
        private PaymentReportGridRowEntity CreateHistoryPaymentFromReturnedAmount(Guid documentId, decimal documentTotalPrice, DateTimeOffset documentDate, decimal sumOfPayments)
        {
            // Zero or positive means exact payment or underpayment, so no row is produced.
            // Negative means overpayment, recorded as a negative cash row: 80 - 100 = -20.
            decimal returnedAmount = documentTotalPrice - sumOfPayments;

            if (returnedAmount >= 0)
            {
                return null;
            }

            // The row is marked cash and gets the document's date, whatever the methods of the
            // original payments.
            return new PaymentReportGridRowEntity
            {
                //musí být nastaveno
                Id = Guid.NewGuid(),
                DocumentId = documentId,
                AcceptedAmountInCzk = returnedAmount,
                PaymentType = PaymentType.cash,
                PaymentMethodName = Resources.Strings.Refunded,
                Date = documentDate
            };
        }

        /// <summary>
        /// With export true, keeps EetStatus in {DoNotSend, Success, SuccessWithWarning,
        /// DoNotEnter}; with false, keeps statuses outside that set, such as Waiting or Error. The
        /// SQL is built by the base GetEnumWhereExpression.
        /// </summary>
        private string GetEetStatusWhereExpression(bool export) => GetEnumWhereExpression(nameof(Document.EetStatus), ExportedEetStatuses.Cast<int>(), export);

        /// <summary>
        /// Yields the base columns in their order, then the two sale-voucher columns; the sequence
        /// is produced lazily.
        /// </summary>
        protected override IEnumerable<string> GetColumnsForSelectExpression()
        {
            foreach (string column in base.GetColumnsForSelectExpression())
            {
                yield return column;
            }

            yield return nameof(Document.SaleVoucherType);
            yield return nameof(Document.EetStatus);
        }

        #endregion Methods
    }
}
