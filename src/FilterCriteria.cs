/*
 * Builds a filter expression from criteria strings joined by AND or OR. Two parallel lists hold
 * each criterion and the join word placed before it, and Add, Remove and Clear keep them at
 * matching indexes. ToString concatenates the pairs but drops the first entry's join word.
 * DataStateInfo is a separate holder of paired values with no behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBRestore
{
    public class FilterCriteria
    {
        /// <summary>
        /// Parallel to _joinType: index i in both lists describes the same criterion, so every
        /// insert or removal must change both.
        /// </summary>
        List<string> _filters;
        List<string> _joinType;

        public FilterCriteria()
            : this(null)
        { }

        public FilterCriteria(string filter)
        {
            this._filters = new List<string>();
            this._joinType = new List<string>();

            // The parameterless constructor passes null, and this check turns null or empty into
            // an empty set.
            if (String.IsNullOrEmpty(filter))
                return;

            Add(FilterCriteriaJoinTypes.AND, filter);
        }

        public void Add(string criteria)
        {
            Add(FilterCriteriaJoinTypes.AND, criteria);
        }

        /// <summary>
        /// criteria must not be null, since Trim is called on it. A blank criteria is not stored,
        /// nor is its join word.
        /// </summary>
        public void Add(FilterCriteriaJoinTypes joinAs, string criteria)
        {
            if (criteria.Trim().Length > 0)
            {
                _filters.Add(criteria);

                if (joinAs == FilterCriteriaJoinTypes.AND)
                    _joinType.Add(@"AND");
                else
                    _joinType.Add(@"OR");
            }
        }

        /// <summary>
        /// Removes only the first exact match. If that match was at index 0, the next criterion
        /// becomes first, and its join word is no longer written.
        /// </summary>
        public void Remove(string criteria)
        {
            int index = _filters.IndexOf(criteria);
            if (index >= 0)
            {
                _filters.RemoveAt(index);
                _joinType.RemoveAt(index);
            }
        }

        public void Clear()
        {
            _filters = new List<string>();
            _joinType = new List<string>();
        }

        /// <summary>
        /// Compares against the text exactly as it was stored, untrimmed.
        /// </summary>
        public bool Contains(string criteria)
        {
            return _filters.Contains(criteria);
        }

        public override string ToString()
        {
            string crit, join, filter;
            string result = string.Empty;
            // For example, Add("a = 1") then Add(OR, " b = 2 ") gives " a = 1 OR b = 2". Every
            // piece gets a leading space, including the first, and only criteria after the first
            // are trimmed.
            for (int i = 0; i < _filters.Count; i++)
            {
                crit = this._filters[i].Trim();
                join = this._joinType[i].Trim();

                if (i == 0)
                    filter = this._filters[i];
                else
                    filter = join + @" " + crit;

                result = result + @" " + filter;
            }

            return result;
        }
    }

    /// <summary>
    /// Stores two matching sets of six values, one set with names ending FromFile and one ending
    /// FromDB, with no logic of its own.
    /// </summary>
    public class DataStateInfo
    {
        public int LastDXSendIDFromFile { get; set; }
        public int LastDXReceiveIDFromFile { get; set; }
        public string storeNameFromFile { get; set; }
        public string storeCUIDFromFile { get; set; }
        public string dbVersionFromFile { get; set; }
        public string CPvalueFromFile { get; set; }

        public int LastDXSendIDFromDB { get; set; }
        public int LastDXReceiveIDFromDB { get; set; }
        public string storeNameFromDB { get; set; }
        public string storeCUIDFromDB { get; set; }
        public string dbVersionFromDB { get; set; }
        public string CPvalueFromDB { get; set; }
    }
}
