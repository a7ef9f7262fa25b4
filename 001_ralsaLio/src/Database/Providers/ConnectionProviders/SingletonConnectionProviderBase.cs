/*
 * Provides the long-lived connection for one database kind. Its path comes from the active path
 * provider on every request, so the base reopens the connection when that path changes. It also
 * maintains indexes declared on table model types: properties marked with SQLite's Indexed
 * attribute get an index named Type_Property. Bulk work can run with all existing indexes dropped
 * except those on properties carrying RetainIndexAttributte. ProcessWithoutIndices saves each
 * dropped index's own CREATE statement first and replays it in a finally block, so the indexes
 * come back even when the action fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ralsaLio.Migration.Metadata;
using ralsaLio.Models.Attributtes;
using ralsaLio.Providers;
using ralsaLio.Providers.TypeProviders;
using ralsaLio.Utils.Attributes;
using SQLite;
using Velsara.Common.Extensions;
using IndexedAttribute = SQLite.IndexedAttribute;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class SingletonConnectionProviderBase<TDatabase> : ConnectionProviderBase<TDatabase>, ISingletonConnectionProvider<TDatabase>
        where TDatabase : IDatabase
    {
        public void CreateIndicesIfNeeded()
        {
            // The table name is the CLR type name. A property Number on type Order gives index
            // Order_Number on table Order, and IF NOT EXISTS in CreateIndex makes this repeatable
            // on every start.
            var propertiesWithIndex = GetTypesWithPropertiesByAttributte(GetTableTypes(), typeof(IndexedAttribute));

            foreach (var (type, property) in propertiesWithIndex)
            {
                var indexName = CreateIndexNameFromTypeAndPropertyName(type, property);

                var indexedAttribute = property.GetCustomAttribute<IndexedAttribute>();
                GetConnection().CreateIndex(indexName, type.Name, indexedAttribute.Unique, property.Name);
            }
        }

        public async Task ProcessWithoutIndices(Func<Task> action)
        {
            // The indexes are read before dropping so each entry still holds the SQL that
            // recreates it; requiring non-null sql leaves out the automatic indexes SQLite builds
            // for UNIQUE and PRIMARY KEY constraints.
            var indices = GetAllIndices();
            ExcludeRetainedIndices(indices);
            DropIndices(indices);
            try
            {
                await action();
            }
            finally
            {
                // Recreation runs even when the action throws, and the action's exception then
                // propagates after the indexes are back.
                CreateIndices(indices);
            }
        }

        protected override string Path
        {
            get => ContainerProvider.Resolve<IActiveDatabasePathProvider<TDatabase>>().Path;
            // The path always comes from the active path provider, so an explicit path is refused.
            set => throw new InvalidOperationException("Do not set Path in SingletonConnectionProviderBase.");
        }

        private IEnumerable<Type> GetTableTypes()
        {
            return ContainerProvider.Resolve<ITableTypesProvider<TDatabase>>().Types;
        }

        private List<DatabaseIndexInfo> GetAllIndices()
        {
            // Internal sqlite_% tables are skipped; the second query uses one ? placeholder per
            // table, so three tables give IN (?,?,?) bound to their names.
            var tables = GetConnection().Query<DatabasaTableInfoBase>(@"SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'");
            var tableNames = tables.Select(g => (object)g.Name).ToArray();
            var indices = GetConnection().Query<DatabaseIndexInfo>($"SELECT name, sql FROM sqlite_master WHERE tbl_name IN ({tables.Select(g => "?").JoinStringsWith(",")}) AND type = 'index' AND sql is not null", tableNames);

            return indices;
        }

        private void ExcludeRetainedIndices(List<DatabaseIndexInfo> indices)
        {
            // Retained indexes are removed from the list, so they stay in place during the action
            // and are neither dropped nor recreated. Matching relies on the Type_Property naming,
            // so only indexes under that name are retained.
            var retainIndexPropertiesWithIndices = GetTypesWithPropertiesByAttributte(GetTableTypes(), typeof(RetainIndexAttributte));

            foreach (var (type, property) in retainIndexPropertiesWithIndices)
            {
                var indexName = CreateIndexNameFromTypeAndPropertyName(type, property);
                var indexInfo = indices.Find(x => x.Name == indexName);
                if (indexInfo != null)
                {
                    indices.Remove(indexInfo);
                }
            }
        }

        private void DropIndices(IEnumerable<DatabaseIndexInfo> indices)
        {
            foreach (var item in indices)
            {
                // DropIndex uses IF EXISTS, so an index already gone does not throw.
                GetConnection().DropIndex(item.Name);
            }
        }

        private void CreateIndices(IEnumerable<DatabaseIndexInfo> indices)
        {
            foreach (var item in indices)
            {
                GetConnection().Execute(item.Sql);
            }
        }

        private IEnumerable<(Type Type, PropertyInfo Property)> GetTypesWithPropertiesByAttributte(IEnumerable<Type> types, Type attributteType)
        {
            // Yields one (type, property) pair per public property whose own declaration carries
            // the attribute, across all given types.
            return types.SelectMany(t => t.GetProperties().Where(y => y.IsDefined(attributteType, false)).Select(p => (t, p)));
        }

        private string CreateIndexNameFromTypeAndPropertyName(Type type, PropertyInfo property)
        {
            // This one naming rule is shared by index creation and the retain check, for example
            // Order and Number give Order_Number.
            return type.Name + "_" + property.Name;
        }
    }
}
