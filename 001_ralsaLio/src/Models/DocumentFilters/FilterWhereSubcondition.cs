namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// One condition of a filter's WHERE clause. When CanBeTableAliasApllied is set, the condition
    /// starts with a column name, so a table alias can be put in front of it.
    /// </summary>
    public class FilterWhereSubcondition
    {
        private readonly string condition;

        public bool CanBeTableAliasApllied { get; }

        public FilterWhereSubcondition(string condition, bool canBeTableAliasApllied)
        {
            this.condition = condition;
            CanBeTableAliasApllied = canBeTableAliasApllied;
        }

        public override string ToString()
        {
            return condition;
        }
    }
}
