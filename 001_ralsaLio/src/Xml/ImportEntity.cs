/*
 * Holds one entity during import, with flags for whether it is already stored and whether it
 * failed.
 */
namespace ralsaLio.Xml
{
    public class ImportEntity<TEntity>
    {
        public TEntity Entity { get; set; }
        public bool IsInDatabase { get; set; }
        public bool Failed { get; set; }

        public ImportEntity() { }

        public ImportEntity(TEntity entity)
        {
            Entity = entity;
        }
    }
}
