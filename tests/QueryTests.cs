/*
 * Checks the SQL that QueryReaderNPOS builds and the parts it is built from. ColumnList,
 * FilterCriteria and SortOrder each render to text that the query methods place into a fixed
 * SELECT over a subquery named Qry.
 */
using System;
using Xunit;

namespace DBRestore.Tests
{
    public class QueryTests
    {
        [Fact]
        public void EachQueryWrapsItsSourceInTheGivenSelectFilterAndSort()
        {
            QueryReaderNPOS reader = new QueryReaderNPOS();
            // All three query methods share one signature: a text put right after SELECT, the
            // columns, the filter and the sort.
            var queries = new Func<string, ColumnList, FilterCriteria, SortOrder, string>[]
            {
                reader.ReadDXSendQuery, reader.ReadDXReceiveQuery, reader.ReadWebDataExchangeQuery
            };
            string[] sources = { "FROM DxSend d", "FROM DxReceive r", "FROM DataExchange d" };

            for (int i = 0; i < queries.Length; i++)
            {
                // The blank column name " " is dropped, so the list renders as DxSendId,Status.
                string sql = queries[i]("TOP 5", new ColumnList("DxSendId", " ", "Status"),
                    new FilterCriteria("Status = 10"), new SortOrder("DxSendId desc"));

                Assert.StartsWith("SELECT  TOP 5 DxSendId,Status FROM", sql);
                Assert.Contains(sources[i], sql);
                // The sort text comes out upper-cased after ORDER BY, while the filter text is
                // kept as given.
                Assert.Matches(@"\) Qry\s+WHERE  Status = 10 ORDER BY DXSENDID DESC$", sql);
            }
        }

        [Fact]
        public void NullsSelectEveryColumnWithNoWhereOrOrderBy()
        {
            QueryReaderNPOS reader = new QueryReaderNPOS();
            foreach (string sql in new[] { reader.ReadDXSendQuery(null, null, null, null),
                reader.ReadDXReceiveQuery(null, null, null, null), reader.ReadWebDataExchangeQuery(null, null, null, null) })
            {
                // With null columns the select list is *, and null filter and sort leave no WHERE
                // or ORDER BY behind.
                Assert.StartsWith("SELECT   * ", sql);
                Assert.Matches(@"\) Qry\s*$", sql);
                Assert.DoesNotContain("{0}", sql);
            }
        }

        [Fact]
        public void SortOrderReadsSuffixesDefaultsToAscendingAndRemovesByName()
        {
            SortOrder order = new SortOrder("Name desc", "Id ASC", "Code", " ");
            // Names given with a suffix are upper-cased whole, a name without one gets ASC, and
            // the blank entry is skipped.
            Assert.Equal("NAME DESC,ID ASC,Code ASC", order.ToString());

            // "ID" removes the entry given as "Id ASC", so matching by name ignores case.
            order.Remove("ID");
            order.Add("Total", SortOrders.DESC);
            Assert.Equal("NAME DESC,Code ASC,Total DESC", order.ToString());
        }

        [Fact]
        public void FilterCriteriaJoinsRemovesAndClears()
        {
            FilterCriteria criteria = new FilterCriteria("A=1");
            criteria.Add(FilterCriteriaJoinTypes.OR, "B=2");
            criteria.Add("C=3");
            // The first condition carries no join word, and Add without a join type uses AND.
            Assert.Equal(" A=1 OR B=2 AND C=3", criteria.ToString());

            criteria.Remove("B=2");
            Assert.Equal(" A=1 AND C=3", criteria.ToString());

            criteria.Clear();
            Assert.Equal("", criteria.ToString());

            // A blank condition keeps no join word, so the later ones keep theirs.
            criteria = new FilterCriteria(" ");
            criteria.Add("A=1");
            criteria.Add(FilterCriteriaJoinTypes.OR, "B=2");
            Assert.Equal(" A=1 OR B=2", criteria.ToString());
        }
    }
}
