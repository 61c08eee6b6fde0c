/*
 * SQL execution contract: scalar, table and non-query calls, transaction start and commit, and
 * prepared statements kept under string keys and run with named parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Core.DataAccess
{
    public interface IDatabaseManager
    {
        /// <summary>
        /// Each optional flag defaults to false.
        /// </summary>
        string ExecuteScalar(string sql, bool ignoreInitialisedState = false);
        DataTable GetDataTable(string sql, bool overrideInitialisationCheck = false);
        bool StartTransaction();
        bool PrepareStatement(string key, string sql);
        int ExecuteNonQuery(string sql, bool ignoreInitialisedState = false);
        int ExecutePreparedNonQuery(string key, Dictionary<string, Object> parameters);
        bool CommitTransaction();
        void ClearPreparedStatements(string[] statementKeysToClear);
    }
}
