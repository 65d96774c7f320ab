using System;
using System.Collections.Generic;

namespace DBRestore
{
    /// <summary>
    /// Holds the columns a query fetches; ToString joins them with commas. An empty list gives an
    /// empty string, which the query reader takes as every column.
    /// </summary>
    public class ColumnList
    {
        List<string> _columns;

        public ColumnList(params string[] columns)
        {
            _columns = new List<string>();

            if (columns != null)
            {
                // Blank column names are left out.
                foreach (string column in columns)
                    if (!String.IsNullOrWhiteSpace(column))
                        _columns.Add(column.Trim());
            }
        }

        public override string ToString()
        {
            return String.Join(",", _columns);
        }
    }
}
