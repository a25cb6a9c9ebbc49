/*
 * Reads branch and terminal rows through SqlQuery and returns each result as a DataTable.
 * GetAllBranches and GetAllOutlets read the same branch table and differ only in the isremote flag
 * they match (0 or 1). GetAllPosTerminals narrows the terminal table to one branch. Every method
 * returns null instead of an empty table, so callers must check for null before reading Rows.
 */
using System;
using System.Data;
using TerminalManager.Entities;
using TerminalManager.Helpers;

namespace TerminalManager.Repository
{
    public class BranchRepository
    {
        public static DataTable GetAllBranches()
        {
            SqlQuery sqlQuery = new SqlQuery(@"
                        SELECT
                            `wid`, `name`, `show`
                        FROM
                            `branch`
                        WHERE
                             `isremote` = 0");

            DataTable dataTable = sqlQuery.ExecuteReader();
            // A result with no rows is turned into null, so a caller sees null rather than an
            // empty table when no branch has isremote 0.
            if (dataTable.Rows.Count <= 0)
            {
                return null;
            }
            return dataTable;
        }

        public static DataTable GetAllOutlets()
        {
            SqlQuery sqlQuery = new SqlQuery(@"
                        SELECT
                            `wid`, `name`, `show`
                        FROM
                            `branch`
                        WHERE
                             `isremote` = 1");

            DataTable dataTable = sqlQuery.ExecuteReader();
            if (dataTable.Rows.Count <= 0)
            {
                return null;
            }
            return dataTable;
        }

        /// <summary>
        /// Because branchid is an int, the text joined into the query is always a plain number.
        /// Rows whose terminalno is 0 are left out.
        /// </summary>
        public static DataTable GetAllPosTerminals(int branchid)
        {
            SqlQuery sqlQuery = new SqlQuery(@"
                        SELECT
                            `terminalno`, `sqlserver`
                        FROM
                            `terminal`
                        WHERE
                            `terminalno` != 0
                        AND
                            `branchid` = " + branchid);

            DataTable dataTable = sqlQuery.ExecuteReader();
            if (dataTable.Rows.Count <= 0)
            {
                return null;
            }
            return dataTable;
        }
    }
}
