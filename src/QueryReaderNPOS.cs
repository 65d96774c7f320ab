/*
 * Builds SQL text for three data-exchange views. Each public Read method picks a template and
 * hands it to GetSQL, which fills in the column list and an optional leading select modifier, then
 * appends WHERE and ORDER BY from the criteria and sort objects. Every template wraps its real
 * query in a derived table named Qry, so filters and sort keys address the outer column aliases,
 * including the computed Status and StatusDisplay. The class only returns strings and runs
 * nothing.
 */
using System;

namespace DBRestore
{
    /// <summary>
    /// Selects which template GetSQL formats; each value maps to exactly one of the three template
    /// fields.
    /// </summary>
    public enum QuerySourceNPOS
    {
        DXSend,
        DXReceive,
        DXWeb
    }

    public class QueryReaderNPOS
    {

        /// <summary>
        /// Send-side query. Each DxSend row is inner-joined to its file data and to the Store whose
        /// ParentCUID matches the receiver, so rows missing either are dropped. The two session
        /// logs are left-joined and may yield null times. Status comes from testing Signature
        /// against an MD5 of a status code followed by the trimmed id; for Id 42 and code 10 the
        /// hashed text is '1042'. LTRIM/RTRIM are needed because STR pads the number with leading
        /// spaces. A signature matching none of the five codes gives -99 and TAMPERED.
        /// </summary>
        private string _dxSendSQL =
                        "SELECT {0} "
                        + "FROM " +
                            " ( "
                            + "SELECT d.Id AS DxSendId "
                                 + ",d.DxCollectionSessionId "
                                 + ",d.DxSendSessionId "
                                 + ",S1.StartTime  AS CollectionSessionStartTime "
                                 + ",S1.EndTime AS CollectionSessionEndTime "
                                 + ",S2.StartTime  AS SendSessionStartTime "
                                 + ",S2.EndTime AS SendSessionEndTime "
                                 + ",d.ReceiverCUID "
                                 + ",st.ParentName AS ReceiverName "
                                 + ",d.WebDxId "
                                 + ",d.ReceiveDxId "
                                 + ",CASE WHEN d.Signature = HASHBYTES('MD5', '10' + LTRIM(RTRIM(STR(d.Id)))) THEN 10 "
                                 + "    WHEN  d.Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(d.Id)))) THEN 30 "
                                 + "    WHEN  d.Signature  = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(d.Id)))) THEN -10 "
                                 + "    WHEN  d.Signature  = HASHBYTES('MD5', '40' + LTRIM(RTRIM(STR(d.Id)))) THEN 40 "
                                 + "    WHEN  d.Signature = HASHBYTES('MD5', '0' +  LTRIM(RTRIM(STR(d.Id)))) THEN 0 "
                                 + "    ELSE  -99 "
                                 + "    END  Status "
                                 + ",CASE WHEN d.Signature = HASHBYTES('MD5', '10' + LTRIM(RTRIM(STR(d.Id)))) THEN 'UPLOADED' "
                                 + "    WHEN  d.Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(d.Id)))) THEN 'PROCESSED' "
                                 + "    WHEN  d.Signature  = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(d.Id)))) THEN 'FAILED' "
                                 + "    WHEN  d.Signature  = HASHBYTES('MD5', '40' + LTRIM(RTRIM(STR(d.Id)))) THEN 'RESEND PENDING' "
                                 + "    WHEN  d.Signature = HASHBYTES('MD5', '0' + LTRIM(RTRIM(STR(d.Id)))) THEN 'UNSENT' "
                                 + "    ELSE 'TAMPERED' "
                                 + "  END  StatusDisplay "
                                + "\t ,DATALENGTH(dd.FileData) FileSize "
                                 + ",d.UploadTryCount "
                                 + ",d.SendError "
                                 + ",d.ReceiveError "
                                 + ",d.CreatedOn "
                                 + ",d.LastModifiedOn "
                                 + ",d.CP "
                                 + ",d.Signature "
                                 + "FROM DxSend d "
                                 + "JOIN DxSendData dd "
                                 + "  ON d.Id = dd.DxSendId "
                                 + "JOIN Store St  "
                                 + "  ON d.ReceiverCUID = st.ParentCUID "
                                 + "LEFT OUTER JOIN DxSessionLog S1  "
                                 + "  ON d.DxCollectionSessionId = s1.id "
                                 + "LEFT OUTER JOIN DxSessionLog S2  "
                                 + "  ON d.DxSendSessionId = s2.id "
                            + " ) Qry ";

        /// <summary>
        /// Receive-side counterpart with the same derived-table shape and join pattern, keyed on
        /// SenderCUID. Only 20, 30 and -10 are recognised, so anything else, including send-side
        /// codes such as 10, reports -99 and TAMPERED.
        /// </summary>
        private string _dxReceiveSQL =
                    "SELECT {0} "
                + "FROM "
                + "(  SELECT r.Id " 
                    + " AS DxReceiveId " 
                    + ",r.WebDxId " 
                    + ",r.SendDxId " 
                    + ",r.DxReceiveSessionId " 
                    + ",r.DxProcessSessionId " 
                    + ",s1.StartTime  " 
                    + "AS ReceiveSessionStartTime " 
                    + ",s1.EndTime AS ReceiveSessionEndTime " 
                    + ",s2.StartTime " 
                    + " AS ProcessSessionStartTime " 
                    + ",s2.EndTime AS ProcessSessionEndTime " 
                + "\t ,r.SenderCUID " 
                    + ",st.ParentName AS SenderName " 
                    + ",CASE WHEN r.Signature = HASHBYTES('MD5', '20' + LTRIM(RTRIM(STR(r.Id)))) THEN 20 " 
                    + "    WHEN  r.Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(r.Id)))) THEN 30 " 
                    + "    WHEN  r.Signature = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(r.Id)))) THEN -10 " 
                    + "    ELSE  -99 " 
                    + " END  Status " 
                    + ",CASE WHEN r.Signature = HASHBYTES('MD5', '20' + LTRIM(RTRIM(STR(r.Id)))) THEN 'DOWNLOADED' " 
                    + "    WHEN  r.Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(r.Id)))) THEN 'PROCESSED' " 
                    + "    WHEN  r.Signature = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(r.Id)))) THEN 'FAILED' " 
                    + "    ELSE 'TAMPERED' " 
                    + " END  StatusDisplay " 
                    + ",DATALENGTH(rr.FileData) FileSize " 
                    + ",r.ReceiveError " 
                    + ",r.Signature " 
                    + ",r.CreatedOn " 
                    + ",r.LastModifiedOn " 
                    + ",CP " 
            + "FROM DxReceive r " 
            + "JOIN DxReceiveData rr " 
            + "  ON r.Id = rr.DxReceiveId " 
            + "JOIN Store St " 
            + "\t  ON r.SenderCUID =  st.ParentCUID " 
            + "LEFT OUTER JOIN DxSessionLog S1 " 
            + "  ON r.DxReceiveSessionId =  s1.Id " 
            + "LEFT OUTER JOIN DxSessionLog S2 " 
            + "  ON r.DxProcessSessionId =  s2.Id " +
 ") Qry";

        /// <summary>
        /// Here the status hashes use DxsendId rather than the row's own Id, and only 10, 30, -10
        /// and 40 are checked. The tables are joined through a comma list with the condition in the
        /// inner WHERE. READPAST makes SQL Server skip rows locked by other transactions instead of
        /// waiting, so the result can omit rows that exist.
        /// </summary>
        private string _webDataExchangeSQL =
                        "SELECT {0} " +
                            "FROM " +
                            "( " +
                            "SELECT Id " +
                                " AS DataExchangeId, DxsendId, SenderCUID, DxReceiveId, ReceiverCUID " +
                                ",CASE WHEN Signature = HASHBYTES('MD5', '10' + LTRIM(RTRIM(STR(DxsendId)))) THEN 10 " +
                                "   WHEN  Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(DxsendId)))) THEN 30 " +
                                "   WHEN  Signature = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(DxsendId)))) THEN -10 " +
                                "   WHEN  Signature = HASHBYTES('MD5', '40' + LTRIM(RTRIM(STR(DxsendId)))) THEN 40 " +
                                "   ELSE  -99 " +
                                " END Status " +
                                ",CASE WHEN  Signature = HASHBYTES('MD5', '10' + LTRIM(RTRIM(STR(DxsendId)))) THEN 'UPLOADED' " +
                                "   WHEN  Signature = HASHBYTES('MD5', '30' + LTRIM(RTRIM(STR(DxsendId)))) THEN 'PROCESSED' " +
                                "   WHEN  Signature = HASHBYTES('MD5', '-10' + LTRIM(RTRIM(STR(DxsendId)))) THEN 'FAILED' " +
                                "   WHEN  Signature = HASHBYTES('MD5', '40' + LTRIM(RTRIM(STR(DxsendId)))) THEN 'RESEND PENDING' " +
                                    "   ELSE 'TAMPERED' " +
                                " END  StatusDisplay " +
                                ",DATALENGTH(df.FileData) FileSize, Error, InternalError, CP, Signature, CreatedOn, LastModifiedOn " +

                            "FROM DataExchange d " +
                            "WITH (READPAST),DataExchangeFile df " +
                                        "WITH (READPAST) " +
                                    " WHERE d.Id = df.DataExchangeId " +
                                ") Qry ";

        /// <summary>
        /// The three Read methods differ only in the source they pass. Every other argument may be
        /// null, and GetSQL treats null as empty.
        /// </summary>
        public string ReadDXSendQuery(string selectClause, ColumnList column, FilterCriteria criteria, SortOrder sortOrder)
        {
            return GetSQL(selectClause, QuerySourceNPOS.DXSend, column, criteria, sortOrder);
        }
        public string ReadDXReceiveQuery(string selectClause, ColumnList column, FilterCriteria criteria, SortOrder sortOrder)
        {
            return GetSQL(selectClause, QuerySourceNPOS.DXReceive, column, criteria, sortOrder);
        }

        public string ReadWebDataExchangeQuery(string selectClause, ColumnList column, FilterCriteria criteria, SortOrder sortOrder)
        {
            return GetSQL(selectClause, QuerySourceNPOS.DXWeb, column, criteria, sortOrder);
        }

        /// <summary>
        /// Formats in two passes. First, {0} in the template becomes ' {0} ' plus the column list
        /// or '*', which leaves a fresh {0}. The second pass puts selectClause there. With
        /// selectClause 'DISTINCT' and a column list whose ToString is 'Status', the result starts
        /// 'SELECT  DISTINCT Status FROM'. Because the column text goes through string.Format
        /// twice, it must not contain braces.
        /// </summary>
        private string GetSQL(string selectClause, QuerySourceNPOS source,
                                            ColumnList columnsToFetch, FilterCriteria criteria,
                                                                  SortOrder sortOrder)
        {

            string SQL = string.Empty;
            string whereClause = string.Empty;
            string orderByClause = string.Empty;

            // A null column list is replaced so that ToString can be called in the switch without
            // a null check.
            if (columnsToFetch == null)
                columnsToFetch = new ColumnList(String.Empty);

            switch (source)
            {
                case QuerySourceNPOS.DXSend:
                    if (string.IsNullOrEmpty(columnsToFetch.ToString()))
                        SQL = string.Format(_dxSendSQL, " {0} * ");
                    else
                        SQL = string.Format(_dxSendSQL, " {0} " + columnsToFetch.ToString());
                    break;
                case QuerySourceNPOS.DXReceive:
                    if (string.IsNullOrEmpty(columnsToFetch.ToString()))
                        SQL = string.Format(_dxReceiveSQL, " {0} * ");
                    else
                        SQL = string.Format(_dxReceiveSQL, " {0} " + columnsToFetch.ToString());
                    break;
                case QuerySourceNPOS.DXWeb:
                    if (string.IsNullOrEmpty(columnsToFetch.ToString()))
                        SQL = string.Format(_webDataExchangeSQL, " {0} * ");
                    else
                        SQL = string.Format(_webDataExchangeSQL, " {0} " + columnsToFetch.ToString());
                    break;
                // A source outside the three cases leaves SQL empty, so the later steps yield only
                // a WHERE or ORDER BY fragment.
                default:
                    break;
            }

            // This pass is needed even with an empty selectClause, or the literal {0} left by the
            // first pass would stay in the query.
            if (!string.IsNullOrEmpty(selectClause))
                SQL = string.Format(SQL, selectClause);
            else
                SQL = string.Format(SQL, "");

            // The criteria text is appended after ') Qry', so it must name columns by their outer
            // aliases.
            if (criteria == null)
                criteria = new FilterCriteria(string.Empty);

            if (string.IsNullOrEmpty(criteria.ToString()))
                whereClause = string.Empty;
            else
                whereClause = criteria.ToString();

            // A null sortOrder is swapped for one built from an empty string, whose only element
            // Add drops as blank; orderByClause stays empty either way.
            if (sortOrder == null)
                sortOrder = new SortOrder(String.Empty);
            else if (string.IsNullOrEmpty(sortOrder.ToString()))
                orderByClause = string.Empty;
            else
                orderByClause = sortOrder.ToString();

            // WHERE is added before ORDER BY to keep valid SQL order. Each keyword appears only
            // when its text is non-empty.
            if (!string.IsNullOrEmpty(whereClause))
                SQL = SQL + " WHERE " + whereClause;
            if (!string.IsNullOrEmpty(orderByClause))
                SQL = SQL + " ORDER BY " + orderByClause;

            return SQL;
        }

    }
}
