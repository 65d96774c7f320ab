/*
 * Keeps an ordered list of sort fields, each paired with ASC or DESC, and renders them as an ORDER
 * BY body such as 'NAME DESC,Id ASC'. Two parallel lists share one index per entry. Add, Remove
 * and Clear change both lists together, which ToString relies on.
 */
using System;
using System.Collections.Generic;

namespace DBRestore
{
    public enum SortOrders
    {
        ASC,
        DESC
    }

    public class SortOrder 
    {
        List<string> _orderFields;
        List<string> _orderMethod;

        public SortOrder() : this((string[])null) { }

        /// <summary>
        /// A field containing ' DESC' or ' ASC' is upper-cased and stripped of it, so 'Name desc'
        /// is stored as 'NAME' with DESC, while 'Name' stays 'Name' with ASC. Suffixed elements are
        /// rewritten in the caller's array, and each element must be non-null.
        /// </summary>
        public SortOrder(params string[] orderFields)
        {
            _orderFields = new List<string>();
            _orderMethod = new List<string>();

            if (orderFields != null)
            {
                for (int index = 0; index < orderFields.Length; index++)
                {
                    if (orderFields[index].ToUpper().Contains(" DESC"))
                    {
                        orderFields[index] = orderFields[index].ToUpper().Replace(" DESC", "");
                        Add(orderFields[index], SortOrders.DESC);
                    }
                    else if (orderFields[index].ToUpper().Contains(" ASC"))
                    {
                        orderFields[index] = orderFields[index].ToUpper().Replace(" ASC", "");
                        Add(orderFields[index], SortOrders.ASC);
                    }
                    else
                    {
                        Add(orderFields[index], SortOrders.ASC);
                    }
                }
            }
        }

        public void Add(string orderField)
        {
            Add(orderField, SortOrders.ASC);
        }

        /// <summary>
        /// Whitespace-only fields are ignored, duplicates are kept, and a null field throws on
        /// Trim.
        /// </summary>
        public void Add(string orderField, SortOrders orderBy )
        {
            if (orderField.Trim().Length > 0)
            {
                _orderFields.Add(orderField);
                if (orderBy == SortOrders.ASC)
                    _orderMethod.Add("ASC");
                else
                    _orderMethod.Add("DESC");
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so a field upper-cased by the constructor must be
        /// removed by its upper-case name. Only the first match is removed.
        /// </summary>
        public void Remove(string orderField)
        {
            int index = _orderFields.IndexOf(orderField);
            if (index >= 0)
            {
                _orderFields.RemoveAt(index);
                _orderMethod.RemoveAt(index);
            }
        }

        public void Clear()
        {
            _orderFields = new List<string>();
            _orderMethod = new List<string>();
        }

        public bool Contains(string orderField)
        {
            return _orderFields.Contains(orderField);
        }

        /// <summary>
        /// Each pair is written as 'field method,' and the final comma is cut, so A ASC and B DESC
        /// give 'A ASC,B DESC'. An empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string fieldName, fieldMethod;
            string retStr = string.Empty;
            for (int index = 0; index < _orderFields.Count; index++)
            {
                fieldName = _orderFields[index].Trim();
                fieldMethod = _orderMethod[index].Trim();
                retStr += fieldName + " " + fieldMethod + ",";
            }

            if (retStr.Trim().EndsWith(","))
                retStr = retStr.Substring(0, retStr.Length - 1);

            return retStr;
        }
    }
}
