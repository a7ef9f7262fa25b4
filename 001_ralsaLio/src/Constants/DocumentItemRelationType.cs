/*
 * Relation kinds of a document item: none, tied, suite or complet.
 */
namespace ralsaLio.Constants
{
    public enum DocumentItemRelationType
    {
        NoRelation,
        TiedRelation,
        SuiteRelation,
        CompletRelation,
    }
}
