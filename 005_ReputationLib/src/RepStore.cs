/*
 * Stores reputation snapshots in the Reputations table and reads them back, using the ADO.NET
 * provider factory so the same SQL runs against whichever provider is configured. Save works out
 * each item's points earned against the newest stored value of the same member and category from
 * an earlier day, then inserts it, with the whole batch in one transaction. Load returns a
 * member's rows in scrape order, with the stored points earned.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ReputationLib
{
    /// <summary>
    /// The Reputations table (schema in sql/Reputationator.sql), reached through the ADO.NET
    /// provider named by Globals.ProviderName with Globals.ConnectionString.
    /// </summary>
    internal static class RepStore
    {
        /// <summary>
        /// Every call opens a new connection, and the caller owns and disposes it.
        /// </summary>
        private static DbConnection Open()
        {
            DbConnection connection = DbProviderFactories.GetFactory(Globals.ProviderName).CreateConnection();
            connection.ConnectionString = Globals.ConnectionString;
            connection.Open();
            return connection;
        }

        private static DbCommand Command(DbConnection connection, string sql, params object[] nameValuePairs)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)nameValuePairs[i];
                parameter.Value = nameValuePairs[i + 1];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>
        /// Stores the items in one transaction, each with its points earned since the member's
        /// last stored value of its category on an earlier day, as CalcChangedValues works it out
        /// (which also becomes the item's ChangeValue).
        /// </summary>
        public static void Save(IList<RepItem> items)
        {
            using (DbConnection connection = Open())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                foreach (RepItem item in items)
                {
                    // Only rows scraped before the item's calendar day count. ExecuteScalar takes
                    // the first row, which is the newest because of the descending order. Rows
                    // inserted earlier in this loop are visible through the same transaction, so
                    // the order of items matters when one member and category span several days.
                    DbCommand last = Command(connection,
                        "SELECT rep_value FROM Reputations WHERE rep_member_id = @member AND rep_category = @category AND rep_time_scraped < @day ORDER BY rep_time_scraped DESC",
                        "@member", item.CPUserID, "@category", item.Category.ToString(), "@day", item.TimeScraped.Date);
                    // A command on a connection with a pending transaction has to be enlisted in
                    // it, or providers reject it.
                    last.Transaction = transaction;
                    object lastValue = last.ExecuteScalar();
                    // Example: 100 was stored yesterday and the item's value is 130, so
                    // ChangeValue is 30. With no earlier row, or a NULL value, it is 0.
                    item.ChangeValue = (lastValue == null || lastValue is DBNull) ? 0 : item.Value - Convert.ToInt32(lastValue);

                    DbCommand insert = Command(connection,
                        "INSERT INTO Reputations (rep_member_id, rep_category, rep_value, rep_points_earned, rep_time_scraped) VALUES (@member, @category, @value, @earned, @time)",
                        "@member", item.CPUserID, "@category", item.Category.ToString(), "@value", item.Value,
                        "@earned", item.ChangeValue, "@time", item.TimeScraped);
                    insert.Transaction = transaction;
                    insert.ExecuteNonQuery();
                }
                // Nothing is kept unless every insert succeeds. If an exception skips the commit,
                // disposing the transaction rolls back the whole batch.
                transaction.Commit();
            }
        }

        /// <summary>
        /// The member's stored items, oldest first, each with its stored points earned as ChangeValue.
        /// </summary>
        public static List<RepItem> Load(int memberID)
        {
            List<RepItem> items = new List<RepItem>();

            using (DbConnection connection = Open())
            using (DbDataReader reader = Command(connection,
                "SELECT rep_category, rep_value, rep_points_earned, rep_time_scraped FROM Reputations WHERE rep_member_id = @member ORDER BY rep_time_scraped",
                "@member", memberID).ExecuteReader())
            {
                while (reader.Read())
                {
                    // An unrecognised category string becomes RepCategory.Unknown. Convert.ToInt32
                    // accepts whatever numeric type the provider returns for the columns.
                    items.Add(new RepItem()
                    {
                        CPUserID = memberID,
                        Category = Globals.StringToEnum(reader.GetString(0), RepCategory.Unknown),
                        Value = Convert.ToInt32(reader.GetValue(1)),
                        ChangeValue = Convert.ToInt32(reader.GetValue(2)),
                        TimeScraped = reader.GetDateTime(3)
                    });
                }
            }

            return items;
        }
    }
}
