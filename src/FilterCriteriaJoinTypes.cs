/*
 * Holds the two logical connectors, AND and OR, in that order.
 */
namespace DBRestore
{
    public enum FilterCriteriaJoinTypes
    {
        AND,
        OR
    }
}
