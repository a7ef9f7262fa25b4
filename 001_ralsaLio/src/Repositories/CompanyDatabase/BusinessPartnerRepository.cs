/*
 * Stores business partners and answers the queries the rest of the program runs on them: rows
 * waiting for synchronization, PhId lookups, partners referenced by documents, and paged or
 * searched lightweight lists. Insert and Update both call SetNormalizedProperties first, so every
 * row written through this class carries normalized copies of its company name, name and city. The
 * list and search queries sort and match on those copies. They are built from shared SELECT, FROM,
 * WHERE and ORDER BY fragments, so both skip rows with IsDeleted set and share one ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.QueryParams;
using ralsaLio.Providers;
using ralsaLio.Providers.TypeProviders;
using SQLite;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class BusinessPartnerRepository : PhSyncRepositoryBase<BusinessPartner>
    {
        /// <summary>
        /// CreateIndexOnPhId and DropIndexOnPhId share this name, so the drop removes the same
        /// index that the create added.
        /// </summary>
        private const string PhIdIndexName = "BusinessPartner_PhId_Index";

        /// <summary>
        /// Unity uses this parameterless constructor. The other constructor takes an explicit
        /// connection.
        /// </summary>
        [InjectionConstructor]
        public BusinessPartnerRepository()
        {
        }
        
        public BusinessPartnerRepository(DatabaseConnection connection) : base(connection)
        {
        }
        
        public List<BusinessPartner> GetBusinessPartnersToSynchronize()
        {
            return GetQuery(DeletedRecord.Without).Where(x => x.PhId == -1).ToList();
        }

        /// <summary>
        /// Only the PhId column is selected, so the mapped BusinessPartner has just that property
        /// filled, and the given id is paired with it. Returns null when no row matches;
        /// SingleOrDefault throws if more than one row matches.
        /// </summary>
        public KeyValuePair<Guid, int>? GetBusinessPartnerPhId(Guid businnesPartnerId)
        {
            var businessPartner = Connection.Query<BusinessPartner>($"SELECT {nameof(BusinessPartner.PhId)} " +
                                                                    $"FROM {nameof(BusinessPartner)} " +
                                                                    $"WHERE {nameof(BusinessPartner.Id)} LIKE '{businnesPartnerId}';")
                                            .SingleOrDefault();

            return businessPartner != null ? new KeyValuePair<Guid, int>(businnesPartnerId, businessPartner.PhId) : (KeyValuePair<Guid, int>?)null;
        }

        public void CreateIndexOnPhId()
        {
            Connection.CreateIndex(PhIdIndexName, nameof(BusinessPartner), nameof(BusinessPartner.PhId));
        }
        
        public void DropIndexOnPhId()
        {
            Connection.DropIndex(PhIdIndexName);
        }

        /// <summary>
        /// Normalization runs before the base insert, so the stored row already holds the search
        /// columns.
        /// </summary>
        public override BusinessPartner Insert(BusinessPartner entity)
        {
            SetNormalizedProperties(entity);

            return base.Insert(entity);
        }

        public override BusinessPartner Update(BusinessPartner entity)
        {
            SetNormalizedProperties(entity);

            return base.Update(entity);
        }

        /// <summary>
        /// CompanyNameOrNameNormalized falls back to NameNormalized when the normalized company
        /// name is null or whitespace. A partner with a blank CompanyName therefore still sorts and
        /// searches by its name, and when both are filled the company name wins.
        /// </summary>
        private void SetNormalizedProperties(BusinessPartner entity)
        {
            entity.CompanyNameNormalized = entity.CompanyName.NormalizeForSearch();
            entity.NameNormalized = entity.Name.NormalizeForSearch();

            entity.CompanyNameOrNameNormalized = !entity.CompanyNameNormalized.IsNullOrWhiteSpace() ? entity.CompanyNameNormalized : entity.NameNormalized;
            entity.CityNormalized = entity.City.NormalizeForSearch();
        }
        
        /// <summary>
        /// Builds one SELECT per document type that the provider lists and joins them with UNION.
        /// UNION drops duplicate rows, so a partner used on documents in several tables comes back
        /// once.
        /// </summary>
        public List<BusinessPartner> GetNewAndDeletedBusinessPartnersUsedOnDocument()
        {
            var documentTypeProvider = ContainerProvider.Resolve<ITypesProvider<IDocument>>();

            var queryParts = documentTypeProvider.Types
                                                 .Select(GetNewAndDeletedBusinessPartnersUsedOnDocument);

            var queryString = queryParts.JoinStringsWith(" UNION ") + ";";

            return Connection.Query<BusinessPartner>(queryString);
        }

        /// <summary>
        /// The document type's class name is used as its table name. The inner join keeps only
        /// partners referenced by at least one document in that table, and only those whose
        /// MphSyncStatus is NewAndDeleted.
        /// </summary>
        private string GetNewAndDeletedBusinessPartnersUsedOnDocument(Type documentType)
        {
            var tableName = documentType.Name;

            return $"SELECT bp.* FROM {nameof(BusinessPartner)} AS bp INNER JOIN {tableName} AS d ON bp.{nameof(BusinessPartner.Id)} = d.{nameof(IDocument.BusinessPartnerId)} " +
                   $"WHERE bp.{nameof(BusinessPartner.MphSyncStatus)} = {(int)Api.MphSyncStatus.NewAndDeleted}";
        }

        /// <summary>
        /// SELECT EXISTS yields 1 or 0, and the comparison turns that into a bool.
        /// </summary>
        public bool ExistsNonDeletedBusinessPartnerWithUndefinedMphSyncStatus()
        {
            return Connection.ExecuteScalar<int>($"SELECT EXISTS(SELECT 1 FROM {nameof(BusinessPartner)} " +
                                                            $"WHERE {nameof(BusinessPartner.IsDeleted)} = 0 AND {nameof(BusinessPartner.MphSyncStatus)} = {(int)Api.MphSyncStatus.Undefined} " +
                                                            $"LIMIT 1);") == 1;
        }

        private static string GetBasicSelectExpression()
        {
            return "SELECT " +
                   $"{nameof(BusinessPartnerSimple.Id)}," +
                   $"{nameof(BusinessPartnerSimple.PhId)}," +
                   $"{nameof(BusinessPartnerSimple.Name)}," +
                   $"{nameof(BusinessPartnerSimple.CompanyName)}," +
                   $"{nameof(BusinessPartnerSimple.CompanyNameOrNameNormalized)}," +
                   $"{nameof(BusinessPartnerSimple.City)}";
        }

        private static string GetFromExpression()
        {
            return $" FROM {nameof(BusinessPartner)}";
        }
        
        private static string GetBasicWhereExpression()
        {
            return $" WHERE {nameof(BusinessPartner.IsDeleted)} = 0";
        }
        
        private static string GetOrderByExpression()
        {
            return $" ORDER BY {nameof(BusinessPartner.CompanyNameOrNameNormalized)}";
        }
        
        /// <summary>
        /// The fragments are joined in SQL clause order. The paging text from queryParams goes
        /// last, after ORDER BY, so pages follow the normalized-name ordering.
        /// </summary>
        public IEnumerable<BusinessPartnerSimple> GetBusinessPartnerSimples(QueryParamsBase queryParams)
        {
            var selectExpression = GetBasicSelectExpression();
            var fromExpression = GetFromExpression();
            var whereExpression = GetBasicWhereExpression();
            var orderByExpression = GetOrderByExpression();
            
            return Connection.Query<BusinessPartnerSimple>(selectExpression + fromExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite());
        }

        public IEnumerable<BusinessPartnerSimple> SearchBusinessPartnerSimples(SearchQueryParamsBase queryParamsBase)
        {
            var selectExpression = GetBasicSelectExpression();
            var fromExpression = GetFromExpression();
            const string whereParameter = "@searchedKeyword";
            // The percent signs make LIKE match the keyword anywhere, e.g. "abc" becomes "%abc%"
            // and matches "xabcx".
            var searchedKeyword = '%' + queryParamsBase.SearchedKeyword + '%';
            // The same named parameter appears three times, and one Bind supplies all of them.
            // IdentificationNumber can be matched even though it is not among the selected
            // columns.
            var whereExpression = GetBasicWhereExpression() +
                                  $" AND ({nameof(BusinessPartnerSimple.CompanyNameOrNameNormalized)} LIKE {whereParameter} OR {nameof(BusinessPartner.CityNormalized)} LIKE {whereParameter} OR {nameof(BusinessPartner.IdentificationNumber)} LIKE {whereParameter})";
            var orderByExpression = GetOrderByExpression();
            var query = selectExpression + fromExpression + whereExpression + orderByExpression + queryParamsBase.TakeSkipToSqlite();

            var command = Connection.CreateCommand(query);
            command.Bind("@searchedKeyword", searchedKeyword);

            return command.ExecuteQuery<BusinessPartnerSimple>();
        }
    }
}
