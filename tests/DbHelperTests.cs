/*
 * Exercises the static DbHelper against a SQLite database file kept in a fresh folder. The
 * constructor sets the provider and connection string, opens the connection and seeds Item with
 * apple (Id 1, price 0.5) and pear (Id 2, price 2.5); Dispose closes it again. Because DbHelper's
 * state is static, the class joins the Framework collection, so it never runs in parallel with
 * other tests in that collection. Parameters are positional question marks, bound in the order the
 * values are given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    /// <summary>
    /// DbHelper on SQLite, which stands in for Jet OLE DB here.
    /// </summary>
    [Collection("Framework")]
    public class DbHelperTests : IDisposable
    {
        public DbHelperTests()
        {
            DbHelper.Initialize("Mono.Data.Sqlite", "Data Source=" + Path.Combine(FrameworkFixture.NewFolder(), "game.db"));
            DbHelper.Open();
            DbHelper.ExecuteNonQuery("CREATE TABLE Item (Id INTEGER PRIMARY KEY, Name TEXT, Price REAL)", CommandType.Text);
            DbHelper.ExecuteNonQuery("INSERT INTO Item (Id, Name, Price) VALUES (?, ?, ?)", CommandType.Text, 1, "apple", 0.5);
            // Values may be passed as separate arguments or as one object array; both seed a row
            // the same way.
            DbHelper.ExecuteNonQuery("INSERT INTO Item (Id, Name, Price) VALUES (?, ?, ?)", CommandType.Text, new object[] { 2, "pear", 2.5 });
        }

        public void Dispose()
        {
            // NamedTransactions switches transactions on, and setting the flag back here means
            // each following test starts with them disabled, as that test expects at its start.
            DbHelper.DisableTransactions = true;
            DbHelper.Close();
        }

        private static long Count()
        {
            // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)DbHelper.ExecuteScalar("SELECT COUNT(*) FROM Item", CommandType.Text);
        }

        private static DataTable LoadItems()
        {
            // Null means the query has no parameters. The table name is set because the insert
            // command built from the table and UpdateDataTable rely on it naming the database
            // table.
            DataTable table = DbHelper.LoadDataFromQuery("SELECT Id, Name, Price FROM Item ORDER BY Id", null);
            table.TableName = "Item";
            return table;
        }

        [Fact]
        public void TextCommandsWithParameters()
        {
            Assert.True(DbHelper.IsOpen());
            Assert.Equal(2L, Count());
            // ExecuteRow returns the first matching row as a map from column name to value.
            Dictionary<string, object> row = DbHelper.ExecuteRow("SELECT Name, Price FROM Item WHERE Id = ?", CommandType.Text, 2);
            Assert.Equal("pear", row["Name"]);
            Assert.Equal(2.5, Convert.ToDouble(row["Price"]));

            DataTable table = DbHelper.LoadDataFromQuery("SELECT Name FROM Item WHERE Price < ?", new object[] { 1.0 });
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("apple", table.Rows[0]["Name"]);
        }

        [Fact]
        public void NamedCommands()
        {
            Assert.True(DbHelper.CreateCommand("rename", "UPDATE Item SET Name = ? WHERE Id = ?", CommandType.Text));
            // A second CreateCommand under an existing name returns false and leaves the first
            // command in place, since the later calls each change only one row.
            Assert.False(DbHelper.CreateCommand("rename", "DELETE FROM Item", CommandType.Text));
            Assert.True(DbHelper.AddParameter("rename", "Name", DbType.String));
            Assert.True(DbHelper.AddParameter("rename", "Id", DbType.Int32));
            Assert.False(DbHelper.AddParameter("missing", "Id", DbType.Int32));
            Assert.True(DbHelper.SetParameterValue("rename", "Id", 2));
            // Id was preset to 2, and passing only quince fills the first parameter, so pear
            // becomes quince; the next call gives both values and renames Id 1 to plum.
            Assert.Equal(1, DbHelper.ExecuteNonQuery("rename", "quince"));
            Assert.Equal(1, DbHelper.ExecuteNonQuery("rename", "plum", 1));
            Assert.True(DbHelper.CommandExists("rename"));

            Assert.Equal("plum", DbHelper.ExecuteScalar("SELECT Name FROM Item WHERE Id = ?", CommandType.Text, 1));
            Assert.Equal("quince", DbHelper.ExecuteScalar("SELECT Name FROM Item WHERE Id = ?", CommandType.Text, 2));
            // An unknown command name yields -1 instead of throwing.
            Assert.Equal(-1, DbHelper.ExecuteNonQuery("missing", 1));
        }

        [Fact]
        public void InsertAndUpdateCommandsByName()
        {
            List<DbHelper.FieldInfo> fields = new List<DbHelper.FieldInfo>();
            fields.Add(new DbHelper.FieldInfo("Id", DbType.Int32));
            fields.Add(new DbHelper.FieldInfo("Name", DbType.String));
            // names holds Name and ids holds Id, so the update command sets Name where Id matches.
            List<DbHelper.FieldInfo> names = fields.GetRange(1, 1);
            List<DbHelper.FieldInfo> ids = fields.GetRange(0, 1);

            Assert.True(DbHelper.CreateInsertCommand("insert", "Item", fields));
            Assert.True(DbHelper.CreateUpdateCommand("update", "Item", names, ids));
            Assert.Equal(1, DbHelper.ExecuteNonQuery("insert", new object[] { 3, "fig" }));
            // The update takes the values to set first and then the key values: Id 1 becomes date.
            Assert.Equal(1, DbHelper.ExecuteNonQuery("update", new object[] { "date", 1 }));
            // Too few values for the insert give -1 and insert nothing.
            Assert.Equal(-1, DbHelper.ExecuteNonQuery("insert", new object[] { 4 }));

            DataTable table = LoadItems();
            DataRow row = table.NewRow();
            // The Id is given as a long to match the column type the INTEGER column loaded as.
            row.ItemArray = new object[] { 5L, "lime", 1.25 };
            // With a null name the insert command is built from the table's name and columns, and
            // InsertRecord fills it from the row.
            DbHelper.InsertRecord(DbHelper.CreateInsertCommand(null, table), row);

            // Two seeded rows plus fig and lime give 4.
            Assert.Equal(4L, Count());
            Assert.Equal("date", DbHelper.ExecuteScalar("SELECT Name FROM Item WHERE Id = 1", CommandType.Text));
            Assert.Equal(1.25, Convert.ToDouble(DbHelper.ExecuteScalar("SELECT Price FROM Item WHERE Id = 5", CommandType.Text)));

            // A BLOB column checks that byte arrays pass through InsertRecord unchanged.
            DbHelper.ExecuteNonQuery("CREATE TABLE Icon (Id INTEGER, Data BLOB)", CommandType.Text);
            DbHelper.ExecuteNonQuery("INSERT INTO Icon (Id, Data) VALUES (?, ?)", CommandType.Text, 1, new byte[] { 1 });
            DataTable icons = DbHelper.LoadDataFromQuery("SELECT Id, Data FROM Icon", null);
            icons.TableName = "Icon";
            row = icons.NewRow();
            row.ItemArray = new object[] { 2L, new byte[] { 7, 8 } };
            DbHelper.InsertRecord(DbHelper.CreateInsertCommand(null, icons), row);
            Assert.Equal(new byte[] { 7, 8 }, DbHelper.ExecuteScalar("SELECT Data FROM Icon WHERE Id = 2", CommandType.Text));
        }

        [Fact]
        public void UpdateDataTableWritesDeletedAndAddedRows()
        {
            DataTable table = LoadItems();
            // The deleted row makes UpdateDataTable remove Id 1 and the added row inserts kiwi, so
            // the count stays at 2.
            table.Rows[0].Delete();
            table.Rows.Add(3L, "kiwi", 0.75);

            DbHelper.UpdateDataTable(table);

            Assert.Equal(2L, Count());
            Assert.Null(DbHelper.ExecuteScalar("SELECT Name FROM Item WHERE Id = 1", CommandType.Text));
            Assert.Equal("kiwi", DbHelper.ExecuteScalar("SELECT Name FROM Item WHERE Id = 3", CommandType.Text));

            // With a unique index on Name, a second kiwi makes the update fail, and the provider's
            // DbException reaches the caller.
            DbHelper.ExecuteNonQuery("CREATE UNIQUE INDEX ItemName ON Item (Name)", CommandType.Text);
            table = LoadItems();
            table.Rows.Add(4L, "kiwi", 1.0);
            Assert.ThrowsAny<DbException>(() => DbHelper.UpdateDataTable(table));
        }

        [Fact]
        public void DataAdapterUpdatesAChangedRow()
        {
            DataTable table = LoadItems();
            DbDataAdapter adapter = (DbDataAdapter)DbHelper.CreateDataAdapter(table);
            table.Rows[1]["Price"] = 3.0;

            // Changing one cell after the adapter was built from the table makes Update write
            // exactly one row.
            Assert.Equal(1, adapter.Update(table));
            Assert.Equal(3.0, Convert.ToDouble(DbHelper.ExecuteScalar("SELECT Price FROM Item WHERE Id = 2", CommandType.Text)));
        }

        [Fact]
        public void NamedTransactions()
        {
            // Transactions are disabled at this point, so no transaction is opened and the
            // rollback cannot undo the delete: the count drops from 2 to 1.
            DbHelper.BeginTransaction("ignored");
            Assert.Null(DbHelper.CurrentTransaction);
            DbHelper.ExecuteNonQuery("DELETE FROM Item WHERE Id = 1", CommandType.Text);
            DbHelper.RollbackTransaction("ignored");
            Assert.Equal(1L, Count());

            // Once enabled, committing keeps the inserted row 7, bringing the count back to 2.
            DbHelper.DisableTransactions = false;
            DbHelper.BeginTransaction("kept");
            DbHelper.ExecuteNonQuery("INSERT INTO Item (Id, Name) VALUES (?, ?)", CommandType.Text, 7, "kept");
            DbHelper.CommitTransaction("kept");
            Assert.Equal(2L, Count());

            DbHelper.BeginTransaction("undone");
            DbHelper.ExecuteNonQuery("DELETE FROM Item", CommandType.Text);
            // Rolling back a name other than the open transaction's throws; the matching rollback
            // then restores both rows and clears CurrentTransaction.
            Assert.Throws<InvalidOperationException>(() => DbHelper.RollbackTransaction("other"));
            DbHelper.RollbackTransaction("undone");
            Assert.Null(DbHelper.CurrentTransaction);
            Assert.Equal(2L, Count());

            // Committing the inner name does not make the delete permanent, because rolling back
            // outer still restores both rows.
            DbHelper.BeginTransaction("outer");
            DbHelper.BeginTransaction("inner");
            DbHelper.ExecuteNonQuery("DELETE FROM Item", CommandType.Text);
            DbHelper.CommitTransaction("inner");
            DbHelper.RollbackTransaction("outer");
            Assert.Equal(2L, Count());
        }

        [Fact]
        public void DatabaseTableNamesListsTheTable()
        {
            Assert.Contains("Item", DbHelper.DatabaseTableNames());
        }
    }
}
