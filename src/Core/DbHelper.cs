using System; 
using System.Text;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Collections;

#if !CF
using Sollano.Framework.Profiling;
#endif

namespace Sollano.Framework.Core
{
    public sealed class DbHelper
    {
        public const DbType EmptyDbType = (DbType)128;

        private static DbProviderFactory _factory;
        private static DbConnection _connection;
        private static readonly Dictionary<string, DataTable> _dataTablePool = new Dictionary<string, DataTable>();
        private static List<string> _dbTableNames = new List<string>();
        private static Dictionary<Type, DbType> dbTypes = new Dictionary<Type, DbType>();

        #region Prepared Statements Management
        private static Dictionary<string, DbCommand> _commands = new Dictionary<string, DbCommand>();
        #endregion

        #region Transaction Management
        private static bool _disableTransactions = true;
        private static readonly Stack<NamedDbTransaction> _transactionStack = new Stack<NamedDbTransaction>();
        #endregion

        public struct FieldInfo
        {
            public string Name;
            public DbType DbType;

            public FieldInfo(string name, DbType type)
            {
                this.Name = name;
                this.DbType = type;
            }
        }

        private struct NamedDbTransaction
        {
            public string Name;
            public DbTransaction Transaction;

            public NamedDbTransaction(string name, DbTransaction transaction)
            {
                this.Name = name;
                this.Transaction = transaction;
            }
        }

        public static void Initialize(string providerInvariantName, string connectionString)
        {
            Initialize(DbProviderFactories.GetFactory(providerInvariantName), connectionString);
        }

        public static void Initialize(DbProviderFactory factory, string connectionString)
        {       
            _factory = factory;            
            _connection = _factory.CreateConnection();
            _connection.ConnectionString = connectionString;
        }

        public static string DataSource
        {
            get
            {
                if (_connection != null)
                {
                    return _connection.DataSource;
                }

                return string.Empty;
            }
        }

        public static DataTable GetFactoryClasses()
        {
            return DbProviderFactories.GetFactoryClasses();
        }

        public static DbProviderFactory GetFactory(DataRow providerRow)
        {
            return DbProviderFactories.GetFactory(providerRow);
        }

        public static DbProviderFactory GetFactory(string providerInvariantName)
        {
            return DbProviderFactories.GetFactory(providerInvariantName);
        }

        public static bool IsOpen()
        {
            if (_connection != null && _connection.State == ConnectionState.Open)
            {
                return true;
            }

            return false;
        }
        public static DataTable GetSchema()
        {
            if (IsOpen())
            {
                return _connection.GetSchema();
            }

            return null;
        }

        public static DataTable GetSchema(string collectionName)
        {
            if (IsOpen())
            {
                return _connection.GetSchema(collectionName);
            }

            return null;
        }

        public static DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (IsOpen())
            {
                return _connection.GetSchema(collectionName, restrictionValues);
            }

            return null;
        }

        public static List<string> DatabaseTableNames()
        {
            if (_dbTableNames.Count > 0)
            {
                return _dbTableNames;
            }

            if (IsOpen())
            {
                DataTable tab = _connection.GetSchema("Tables", new string[] { null, null, null, "TABLE" });

                foreach (DataRow row in tab.Rows)
                {
                    _dbTableNames.Add(row["TABLE_NAME"].ToString());
                }

                return _dbTableNames;
            }

            return null;
        }

        public static void Open()
        {
            if (_connection == null)
            {
                throw new InvalidOperationException("Connection object is null.");
            }

            if (_connection.State == ConnectionState.Closed)
            {
                try
                {
                    _connection.Open();
                }
                catch (InvalidOperationException ex)
                {
                    LogManager.Exception(LogLevel.Warning, ex);
                    throw;
                }
                catch (Exception ex)
                {
                    LogManager.Exception(ex);
                    throw;
                }
            }
            else
            {
                LogManager.Log(LogLevel.Warning, "db already open");
            }
        }

		public static void Close()
		{
			if (_connection != null && _connection.State == ConnectionState.Open)
			{
                try
                {
                    DisposeCachedCommands();
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    LogManager.Exception(ex);
                    throw;
                }
			}
		}

        private static void DisposeCachedCommands()
        {
            foreach (DbCommand command in _commands.Values)
            {
                command.Dispose();
            }

            _commands.Clear();
        }

        /// <summary>
        /// Returns true if value is null or DbNull. 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNull(object value)
        {
            return value == null || value == DBNull.Value;
        }

		public static void UpdateDataTable(DataTable table)
		{
            try
            {
                DbDataAdapter adp = _factory.CreateDataAdapter();
                DbCommandBuilder commandBuilder = _factory.CreateCommandBuilder();

		        commandBuilder.DataAdapter = adp;

		        adp.SelectCommand = EncodeSelectCommand(table);
                adp.InsertCommand = commandBuilder.GetInsertCommand();
                adp.DeleteCommand = EncodeDeleteCommand(table);
		
				if (!IsOpen())
				{
					_connection.Open();
				}
		
				adp.Update(table);
            }
            catch (DbException ex)
            {
                LogManager.Exception(ex);
                throw;
            }
		}

		public static bool CreateUpdateCommand(string commandName, string tableName, List<FieldInfo> fields, List<FieldInfo> whereFields)
        {
			if (GetCommand(commandName) != null)
			{
				return false;
			}

			DbCommand dbCmd = CreateUpdateCommand(tableName, fields, whereFields);
			_commands.Add(commandName, dbCmd);
			return true;
		}

        public static DbCommand CreateUpdateCommand(string tableName, List<FieldInfo> fields, List<FieldInfo> whereFields)
        {
            DbCommand dbCommand = EncodeUpdateCommand(tableName, fields, whereFields);
            ApplyConnection(dbCommand);

            return dbCommand;
        }

        public static DbCommand CreateInsertCommand(DbCommand dbCmd, DataTable table)
        {
            if (dbCmd == null)
            {
                dbCmd = EncodeInsertCommand(table);
            }

            ApplyConnection(dbCmd);

            return dbCmd;
        }

        public static DbCommand CreateInsertCommand(DbCommand dbCmd, string tableName)
        {
            return dbCmd;
        }

		private static string BuildParametersText(IDbCommand command)
		{
			StringBuilder builder = new StringBuilder();
			foreach (IDbDataParameter p in command.Parameters)
			{
				if (builder.Length > 0)
					builder.Append(",");

				builder.Append(p.Value);
			}
			return builder.ToString();
		}

		private static string BuildProfileSampleName(IDbCommand command)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(command.CommandText);
			builder.Append("_");
			builder.Append(BuildParametersText(command));

            builder.Replace(" ", "");

			return builder.ToString();
		}

		public static IDisposable Sample(IDbCommand command)
		{
			return Profiler.Instance.Sample(BuildProfileSampleName(command));
		}

        public static void InsertRecord(DbCommand dbCmd, DataRow newRow)
        {
            int i = 0;
            foreach (DbParameter p in dbCmd.Parameters)
            {
                p.Value = newRow[i++];
            }

            if (CurrentTransaction != null && dbCmd.Transaction != CurrentTransaction)
            {
                dbCmd.Transaction = CurrentTransaction;
            }

            using (Sample(dbCmd))
            {
                dbCmd.ExecuteNonQuery();
            }
        }

		public static DbCommand EncodeInsertCommand(DataTable table)
		{
            StringBuilder columnListBuilder = new StringBuilder();
            StringBuilder valueListBuilder = new StringBuilder();
			bool firstParam = true;

			DbCommand cmd = _connection.CreateCommand();

			// Map column to parameter
            foreach (DataColumn column in table.Columns)
            {
				DbParameter p = cmd.CreateParameter();

				p.ParameterName = column.ColumnName;
                p.DbType = ToDbType(column.DataType);
                cmd.Parameters.Add(p);


                if (!firstParam)
                {
                    columnListBuilder.Append(", ");
                    valueListBuilder.Append(", ");
                }

                columnListBuilder.Append(column.ColumnName);
                valueListBuilder.Append("?");

                firstParam = false;
            }

			cmd.CommandType = CommandType.Text;
			cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table.TableName, columnListBuilder, valueListBuilder);

            return cmd;
        }

        private static DbCommand EncodeSelectCommand(DataTable table)
        {
			DbCommand cmd = _connection.CreateCommand();

			// Column list for SELECT statement.
            StringBuilder columnListBuilder = new StringBuilder();
            columnListBuilder.Append("SELECT ");
            foreach (DataColumn column in table.Columns)
            {
                columnListBuilder.Append(column.ColumnName);
                columnListBuilder.Append(",");
            }
            columnListBuilder = columnListBuilder.Remove(columnListBuilder.Length-1, 1);
			columnListBuilder.AppendLine();
			columnListBuilder.AppendFormat("FROM [{0}]", table.TableName);

			cmd.CommandText = columnListBuilder.ToString();

			return cmd;
		}

        private static DbType ToDbType(Type type)
        {
            if (dbTypes.Count == 0)
            {
                dbTypes.Add(typeof(short), DbType.Int16);
                dbTypes.Add(typeof(ushort), DbType.UInt16);
                dbTypes.Add(typeof(int), DbType.Int32);
                dbTypes.Add(typeof(uint), DbType.UInt32);
                dbTypes.Add(typeof(long), DbType.Int64);
                dbTypes.Add(typeof(ulong), DbType.UInt64);
                dbTypes.Add(typeof(float), DbType.Single);
                dbTypes.Add(typeof(double), DbType.Double);
                dbTypes.Add(typeof(decimal), DbType.Decimal);
                dbTypes.Add(typeof(bool), DbType.Boolean);
                dbTypes.Add(typeof(DateTime), DbType.DateTime);
                dbTypes.Add(typeof(char), DbType.AnsiStringFixedLength);
                dbTypes.Add(typeof(string), DbType.String);
                dbTypes.Add(typeof(byte), DbType.Byte);
                dbTypes.Add(typeof(Guid), DbType.Guid);
                dbTypes.Add(typeof(byte[]), DbType.Binary);
            }

            return dbTypes[type];
        }

        private static DbCommand EncodeDeleteCommand(DataTable table)
        {
			DbCommand cmd = _connection.CreateCommand();

			StringBuilder commandBuilder = new StringBuilder();

			// Column list for WHERE clause of DELETE statement.
			commandBuilder.AppendFormat("DELETE FROM {0} WHERE ", table.TableName);
			foreach (DataColumn column in table.Columns)
			{
				commandBuilder.Append(column.ColumnName);
				commandBuilder.Append("=");
                commandBuilder.Append("?");
				commandBuilder.Append(" AND ");

				DbParameter p = cmd.CreateParameter();

				p.ParameterName = column.ColumnName;
                p.DbType = ToDbType(column.DataType);
				p.SourceColumn = column.ColumnName;
				cmd.Parameters.Add(p);
			}
			commandBuilder = commandBuilder.Remove(commandBuilder.Length - 5, 5);

			cmd.CommandText = commandBuilder.ToString();

			return cmd;
		}

		/// <summary>
		/// Executes a named DbCommand with the specified argument.
		/// </summary>
		/// <param name="commandName">Name of the cached command.</param>
		/// <param name="arg0">Argument to be passed.</param>
		/// <returns>Number of rows affected by the execution.</returns>
		public static int ExecuteNonQuery(string commandName, object arg0)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null)
			{
				cmd.Parameters[0].Value = arg0;
				return ExecuteNonQueryInternal(cmd);
			}

			return -1;
		}

		/// <summary>
		/// Executes a named DbCommand with the specified arguments.
		/// </summary>
		/// <param name="commandName">Name of the cached command.</param>
		/// <param name="arg0">First argument to be passed.</param>
		/// <param name="arg1">Second argument to be passed.</param>
		/// <returns>Number of rows affected by the execution.</returns>
		public static int ExecuteNonQuery(string commandName, object arg0, object arg1)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null)
			{
				cmd.Parameters[0].Value = arg0;
				cmd.Parameters[1].Value = arg1;
				return ExecuteNonQueryInternal(cmd);
			}

			return -1;
		}

		/// <summary>
		/// Executes a named DbCommand with the specified arguments.
		/// </summary>
		/// <param name="commandName">Name of the cached command.</param>
		/// <param name="arg0">First argument to be passed.</param>
		/// <param name="arg1">Second argument to be passed.</param>
		/// <param name="arg2">Third argument to be passed.</param>
		/// <returns>Number of rows affected by the execution.</returns>
		public static int ExecuteNonQuery(string commandName, object arg0, object arg1, object arg2)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null)
			{
				cmd.Parameters[0].Value = arg0;
				cmd.Parameters[1].Value = arg1;
				cmd.Parameters[2].Value = arg2;
				return ExecuteNonQueryInternal(cmd);
			}

			return -1;
		}

		/// <summary>
		/// Executes a named DbCommand with the specified array of arguments.
		/// </summary>
		/// <param name="commandName">Name of the cached command.</param>
		/// <param name="parameters">Array of arguments to be passed.</param>
		/// <returns>Number of rows affected by the execution.</returns>
		public static int ExecuteNonQuery(string commandName, object[] parameters)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null)
			{
				if (AssignParameters(cmd, parameters))
				{
					return ExecuteNonQueryInternal(cmd);
				}
			}

			return -1;
		}

        public static int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            int rowsAffected = -1;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType))
            {
                rowsAffected = ExecuteNonQueryInternal(cmd);
            }

            return rowsAffected;
        }

        public static int ExecuteNonQuery(string commandText, CommandType commandType, object arg0)
        {
            int rowsAffected = -1;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0))
            {
                rowsAffected = ExecuteNonQueryInternal(cmd);
            }

            return rowsAffected;
        }

        public static int ExecuteNonQuery(string commandText, CommandType commandType, object arg0, object arg1)
        {
            int rowsAffected = -1;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0, arg1))
            {
                rowsAffected = ExecuteNonQueryInternal(cmd);
            }

            return rowsAffected;
        }

        public static int ExecuteNonQuery(string commandText, CommandType commandType, object arg0, object arg1, object arg2)
        {
            int rowsAffected = -1;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0, arg1, arg2))
            {
                rowsAffected = ExecuteNonQueryInternal(cmd);
            }

            return rowsAffected;
        }

        public static int ExecuteNonQuery(string commandText, CommandType commandType, object[] parameters)
        {
            int rowsAffected = -1;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, parameters))
            {
                rowsAffected = ExecuteNonQueryInternal(cmd);
            }

            return rowsAffected;
        }

		public static object ExecuteScalar(string commandName, object[] parameters)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null && AssignParameters(cmd, parameters))
			{
				return ExecuteScalarInternal(cmd);
			}

			return null;
		}

        public static object ExecuteScalar(string commandText, CommandType commandType)
		{
            object scalar = null;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType))
            {
                scalar = ExecuteScalarInternal(cmd);
            }

            return scalar;
		}

        public static object ExecuteScalar(string commandText, CommandType commandType, object arg0)
        {
            object scalar = null;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0))
            {
                scalar = ExecuteScalarInternal(cmd);
            }

            return scalar;
        }

        public static object ExecuteScalar(string commandText, CommandType commandType, object arg0, object arg1)
        {
            object scalar = null;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0, arg1))
            {
                scalar = ExecuteScalarInternal(cmd);
            }

            return scalar;
        }

        public static object ExecuteScalar(string commandText, CommandType commandType, object arg0, object arg1, object arg2)
        {
            object scalar = null;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, arg0, arg1, arg2))
            {
                scalar = ExecuteScalarInternal(cmd);
            }

            return scalar;
        }

        public static object ExecuteScalar(string commandText, CommandType commandType, object[] parameters)
        {
            object scalar = null;
            using (DbCommand cmd = CreateCommandInternal(commandText, commandType, parameters))
            {
                scalar = ExecuteScalarInternal(cmd);
            }

            return scalar;
        }

		/// <summary>
		/// Executes a named DbCommand passing the array of arguments and returns an IDataReader.
		/// </summary>
		/// <param name="commandName">Name of the cached command.</param>
		/// <param name="parameters">Array of arguments to be passed.</param>
		/// <returns>
		/// An IDataReader containing the records.
		/// </returns>
		public static DbDataReader ExecuteReader(string commandName, object[] parameters)
		{
			DbCommand cmd = GetCommand(commandName);
			if (cmd != null && AssignParameters(cmd, parameters))
			{
				return ExecuteReaderInternal(cmd);
			}

			return null;
		}

        public static DbDataReader ExecuteReader(string commandText, CommandType commandType)
        {
            return ExecuteReaderInternal(CreateCommandInternal(commandText, commandType));
        }

        public static DbDataReader ExecuteReader(string commandText, CommandType commandType, object arg0)
        {
            return ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0));
        }

        public static DbDataReader ExecuteReader(string commandText, CommandType commandType, object arg0, object arg1)
        {
            return ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0, arg1));
        }

        public static DbDataReader ExecuteReader(string commandText, CommandType commandType, object arg0, object arg1, object arg2)
        {
            return ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0, arg1, arg2));
        }

        public static DbDataReader ExecuteReader(string commandText, CommandType commandType, object[] parameters)
        {
            return ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, parameters));
        }

        public static Dictionary<string, object> ExecuteRow(string commandText, CommandType commandType)
        {
            return ExecuteRowInternal(ExecuteReaderInternal(CreateCommandInternal(commandText, commandType), CommandBehavior.SingleRow));
        }

        public static Dictionary<string, object> ExecuteRow(string commandText, CommandType commandType, object arg0)
        {
            return ExecuteRowInternal(ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0), CommandBehavior.SingleRow));
        }

        public static Dictionary<string, object> ExecuteRow(string commandText, CommandType commandType, object arg0, object arg1)
        {
            return ExecuteRowInternal(ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0, arg1), CommandBehavior.SingleRow));
        }

        public static Dictionary<string, object> ExecuteRow(string commandText, CommandType commandType, object arg0, object arg1, object arg2)
        {
            return ExecuteRowInternal(ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, arg0, arg1, arg2), CommandBehavior.SingleRow));
        }

        public static Dictionary<string, object> ExecuteRow(string commandText, CommandType commandType, object[] parameters)
        {
            return ExecuteRowInternal(ExecuteReaderInternal(CreateCommandInternal(commandText, commandType, parameters), CommandBehavior.SingleRow));
        }

        private static Dictionary<string, object> ExecuteRowInternal(IDataReader reader)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();

            if (reader != null)
            {
                if (reader.Read())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row.Add(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
                    }
                }

                reader.Close();
            }

            return row;
        }

        public static DbTransaction CurrentTransaction
        {
            get { return _transactionStack.Count > 0 ? _transactionStack.Peek().Transaction : null; }
        }

        public static void BeginTransaction(string name)
        {

#if !CF
            if (_disableTransactions)
            {
                LogManager.Verbose(string.Format("Transactions are disabled. Beginning transaction '{0}'.", name));
                return;
            }
#endif


            if (_connection != null)
            {
                DbTransaction transaction = null;
                if (CurrentTransaction != null && CurrentTransaction.Connection != null)
                {
                    OleDbTransaction oleTransaction = CurrentTransaction as OleDbTransaction;
                    if (oleTransaction != null)
                    {
                        transaction = oleTransaction.Begin();
                    }
                    else
                    {
                        // Other providers do not nest: the inner name shares the current transaction.
                        transaction = CurrentTransaction;
                    }
                }
                else
                {
                    transaction = _connection.BeginTransaction();
                }

                if (transaction != null)
                {
                    _transactionStack.Push(new NamedDbTransaction(name, transaction));
                }
            }
        }

        public static void RollbackTransaction(string name)
        {

#if !CF
            if (_disableTransactions)
            {
                LogManager.Verbose(string.Format("Transactions are disabled. Rolling back transaction '{0}'.", name));
                return;
            }
#endif

            if (_transactionStack.Count > 0)
            {
                NamedDbTransaction namedTransaction = _transactionStack.Peek();
                if (namedTransaction.Name == name)
                {
                    while (_transactionStack.Count > 0)
                    {
                        namedTransaction = _transactionStack.Pop();
                        try
                        {
                            LogManager.Verbose(string.Format("Rolling back transaction '{0}'.", namedTransaction.Name));
                            if (namedTransaction.Transaction != CurrentTransaction)
                                namedTransaction.Transaction.Rollback();
                        }
                        catch (Exception ex)
                        {
                            LogManager.Error(string.Format("Error rolling back transaction '{0}'", namedTransaction.Name));
                            LogManager.Exception(ex);
                            throw;
                        }
                    }

                    return;
                }
                else
                {
                    throw new InvalidOperationException(string.Format("The requested transaction '{0}' is  not the current '{1}'.", name, namedTransaction.Name));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("There is no current open transaction to roll back. Requested transaction '{0}'.", name));
            }
        }

        public static void CommitTransaction(string name)
        {
#if !CF
            if (_disableTransactions)
            {
                LogManager.Verbose(string.Format("Transactions are disabled. Committing transaction '{0}'.", name));
                return;
            }
#endif
            if (_connection != null && CurrentTransaction != null)
            {
                NamedDbTransaction namedTransaction = _transactionStack.Pop();
                if (namedTransaction.Name != name)
                {
                    LogManager.Warning(string.Format("Requested transaction '{0}' to be committed is not the current '{1}'.", name, namedTransaction.Name));
                }

                try
                {
                    LogManager.Verbose(string.Format("Committing transaction '{0}'.", namedTransaction.Name));
                    if (namedTransaction.Transaction != CurrentTransaction)
                        namedTransaction.Transaction.Commit();
                }
                catch (Exception ex)
                {
                    LogManager.Error(string.Format("Error committing transaction '{0}'", namedTransaction.Name));
                    LogManager.Exception(ex);
                    throw;
                }
            }
        }

        #region Prepared Statements
        /// <summary>
        /// Creates a named insert DbCommand instance.
        /// </summary>
        /// <param name="commandName">Name to use to refer to the DbCommand instance.</param>
        /// <param name="tableName">Table to insert into.</param>
        /// <param name="fields">Fields to insert.</param>
        /// <returns>false if command already exists.</returns>
        public static bool CreateInsertCommand(string commandName, string tableName, List<FieldInfo> fields)
        {
            if (GetCommand(commandName) != null)
            {
                return false;
            }

            DbCommand dbCommand = CreateInsertCommand(tableName, fields);
            _commands.Add(commandName, dbCommand);

            return true;
        }

        private static DbCommand EncodeUpdateCommand(string tableName, List<FieldInfo> fields, List<FieldInfo> whereFields)
        {
            DbCommand command = _connection.CreateCommand();
            command.CommandType = CommandType.Text;

            StringBuilder fieldsBuilder = new StringBuilder();
            bool firstParam = true;

            // SET clause.
            fieldsBuilder.AppendFormat("UPDATE {0} SET ", tableName);
            foreach (FieldInfo field in fields)
            {
                DbParameter p = command.CreateParameter();

                p.ParameterName = field.Name;
                p.DbType = field.DbType;
                command.Parameters.Add(p);

                if (!firstParam)
                {
                    fieldsBuilder.Append(", ");
                }

                fieldsBuilder.Append(field.Name + " = ?");

                firstParam = false;
            }

            // WHERE clause.
            if (whereFields.Count > 0)
            {
                fieldsBuilder.Append(" WHERE ");
            }

            firstParam = true;
            foreach (FieldInfo field in whereFields)
            {
                DbParameter p = command.CreateParameter();

                p.ParameterName = field.Name;
                p.DbType = field.DbType;
                command.Parameters.Add(p);

                if (!firstParam)
                {
                    fieldsBuilder.Append(" AND ");
                }

                fieldsBuilder.Append(field.Name + " = ?");

                firstParam = false;
            }

            command.CommandText = fieldsBuilder.ToString();

            return command;
        }

        public static DbCommand CreateInsertCommand(string tableName, List<FieldInfo> fields)
        {
            StringBuilder fieldsBuilder = new StringBuilder();
            StringBuilder paramsBuilder = new StringBuilder();
            bool firstParam = true;

            DbCommand command = _connection.CreateCommand();
            foreach (FieldInfo field in fields)
            {
                DbParameter p = command.CreateParameter();

                p.ParameterName = field.Name;
                p.DbType = field.DbType;
                command.Parameters.Add(p);

                if (!firstParam)
                {
                    fieldsBuilder.Append(", ");
                    paramsBuilder.Append(", ");
                }

                fieldsBuilder.Append(field.Name);
                paramsBuilder.Append("?");

                firstParam = false;
            }

            command.CommandType = CommandType.Text;
            command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, fieldsBuilder, paramsBuilder);

            return command;
        }

        #region createcommand
        private static DbCommand CreateCommandInternal(string commandText, CommandType commandType)
		{
			DbCommand command = _factory.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;

			return command;
		}

        private static DbCommand CreateCommandInternal(string commandText, CommandType commandType, object arg0)
		{
            DbCommand command = CreateCommandInternal(commandText, commandType);
			AddParameter(command, arg0);

			return command;
		}

        private static DbCommand CreateCommandInternal(string commandText, CommandType commandType, object arg0, object arg1)
		{
            DbCommand command = CreateCommandInternal(commandText, commandType);
			AddParameter(command, arg0);
			AddParameter(command, arg1);

			return command;
		}

        private static DbCommand CreateCommandInternal(string commandText, CommandType commandType, object arg0, object arg1, object arg2)
		{
            DbCommand command = CreateCommandInternal(commandText, commandType);
			AddParameter(command, arg0);
			AddParameter(command, arg1);
			AddParameter(command, arg2);

			return command;
		}

        private static DbCommand CreateCommandInternal(string commandText, CommandType commandType, object[] parameters)
		{
            DbCommand command = CreateCommandInternal(commandText, commandType);
            if (parameters != null)
            {
                foreach (object parameter in parameters)
                {
                    AddParameter(command, parameter);
                }
            }

            return command;
		}

        private static DbCommand GetCommand(string commandName)
		{
            DbCommand dbCommand;
            if (!_commands.TryGetValue(commandName, out dbCommand))
            {
                dbCommand = null;
            }

			return dbCommand;
		}
        #endregion

        public static bool CommandExists(string commandName)
        {
			return _commands.ContainsKey(commandName);
        }

        #endregion

        /// <summary>
		/// Creates a named DbCommand instance.
		/// </summary>
		/// <param name="commandName">Name to use to refer to the DbCommand instance.</param>
		/// <param name="commandText">Command text as defined in the underlying database.</param>
		/// <param name="commandType">The type of command that the DbCommand represents.</param>
		/// <returns>false if command already exists.</returns>
		public static bool CreateCommand(string commandName, string commandText, CommandType commandType)
		{
			if (!CommandExists(commandName))
			{
				_commands.Add(commandName, CreateCommandInternal(commandText, commandType));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds a parameter to the specified DbCommand instance.
		/// </summary>
		/// <param name="commandName">Name by which the DbCommand is referred to.</param>
		/// <param name="parameterName">Parameter name.</param>
		/// <param name="type">Parameter type.</param>
		/// <returns>false if the command does not exist.</returns>
		public static bool AddParameter(string commandName, string parameterName, DbType type)
		{
			DbCommand command = GetCommand(commandName);
			if (command != null)
			{
                DbParameter parameter = _factory.CreateParameter();
				parameter.ParameterName = parameterName;
				parameter.DbType = type;
				command.Parameters.Add(parameter);
				return true;
			}

			return false;
		}
		/// <summary>
		/// Sets the specified value to the DbParameter object.
		/// </summary>
        /// <param name="commandName">The name of the command to set the parameter value.</param>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="value">The value to assign.</param>
		/// <returns>false if the command does not exist.</returns>
		public static bool SetParameterValue(string commandName, string parameterName, object value)
		{
            DbCommand command = GetCommand(commandName);
			if (command != null)
			{
				command.Parameters[parameterName].Value = value;
				return true;
			}
			return false;
		}

    	private static int ExecuteNonQueryInternal(DbCommand command)
		{
			int numRowsAffected = -1;
			using (Sample(command))
			{
				try
				{
					PrepareCommand(command);
					numRowsAffected = command.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
                    LogManager.Exception(ex);
					throw;
				}
			}

			return numRowsAffected;
		}

		private static DbDataReader ExecuteReaderInternal(DbCommand command)
		{
			return ExecuteReaderInternal(command, CommandBehavior.Default);
		}

		private static DbDataReader ExecuteReaderInternal(DbCommand command, CommandBehavior commandBehavior)
		{
			DbDataReader reader;
			using (Sample(command))
			{
				try
				{
					PrepareCommand(command);
					reader = command.ExecuteReader(commandBehavior);
				}
				catch (Exception ex)
				{
					LogManager.Exception(ex);
					throw;
				}
			}

			return reader;
		}

        private static object ExecuteScalarInternal(DbCommand command)
		{
            object scalar;
            using (Sample(command))
			{
				try
				{
					PrepareCommand(command);

                    scalar = command.ExecuteScalar();
				}
				catch (Exception ex)
				{
					LogManager.Exception(ex);
					throw;
				}
			}

			return scalar;
		}

		/// <summary>
		/// Adds the specified parameter value to the DbCommand instance.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="value"></param>
        private static void AddParameter(DbCommand command, object value)
		{
			DbParameter parameter = _factory.CreateParameter();
			parameter.Value = value;
			command.Parameters.Add(parameter);
		}

        private static bool PrepareCommand(DbCommand command)
		{
            ApplyConnection(command);
            ApplyTransaction(command);

			return true;
		}

        private static void ApplyConnection(DbCommand command)
        {
            if (command.Connection != _connection)
            {
                command.Connection = _connection;
            }
        }

        private static void ApplyTransaction(DbCommand command)
        {
            if (command.Transaction != CurrentTransaction)
            {
                command.Transaction = CurrentTransaction;
            }
        }
		/// <summary>
		/// Initializes the specified DbCommand instance with the specified array of objects.
		/// </summary>
		/// <param name="command"></param>
		/// <param name="parameters"></param>
        private static bool AssignParameters(DbCommand command, object[] parameters)
		{
			if (command.Parameters.Count != parameters.Length)
			{
				LogManager.Error("Command parameters mismatch with actual parameters.");
				return false;
			}

			int i = 0;
			foreach (DbParameter parameter in command.Parameters)
			{
				parameter.Value = parameters[i++];
			}

			return true;
		}

		#region Table functions
        /// <summary>
		/// Retrieves the table contents from the specified table name in the database.
		/// </summary>
		/// <param name="tableName">Table name to retrieve contents from.</param>
		/// <returns></returns>
		public static DataTable LoadTable(string tableName)
		{
			if (_dataTablePool.ContainsKey(tableName))
			{
			    return _dataTablePool[tableName];
			}

            DataTable table = new DataTable(tableName);
			table.Load(ExecuteReader(tableName, CommandType.TableDirect, (object[])null));

			return table;
		}

		public static DataTable LoadTable(string tableName, bool addToPool)
		{
			DataTable tab = LoadTable(tableName);
			if (addToPool && !_dataTablePool.ContainsKey(tableName))
			{
				_dataTablePool.Add(tableName, tab);
			}

			return tab;
		}

		public static DataTable LoadDataFromProcedure(string procedureName)
		{
			return LoadDataFromProcedure(procedureName, null);
		}

		public static DataTable LoadDataFromProcedure(string procedureName, object[] parameters)
		{
			DataTable table = new DataTable();

			table.Load(ExecuteReader(procedureName, CommandType.StoredProcedure, parameters));

			return table;
		}

		public static DataTable LoadDataFromQuery(string queryText, object[] parameters)
		{
			DataTable table = new DataTable();

			table.Load(ExecuteReader(queryText, CommandType.Text, parameters));

			return table;
		}
		#endregion

		/// <summary>
		/// Returns an instance of DbDataAdapter.
		/// </summary>
		public static DataAdapter CreateDataAdapter(DataTable table)
		{
			if (_factory != null && IsOpen())
			{
				DbCommand command = EncodeSelectCommand(table);
				
				DbDataAdapter adapter = _factory.CreateDataAdapter(); 
				adapter.SelectCommand = command;

				DbCommandBuilder builder = _factory.CreateCommandBuilder();
                builder.QuotePrefix = "[";
                builder.QuoteSuffix = "]";
				builder.DataAdapter = adapter;

				adapter.DeleteCommand = builder.GetDeleteCommand();
				adapter.InsertCommand = builder.GetInsertCommand();
				adapter.UpdateCommand = builder.GetUpdateCommand();

				return adapter;
			}

			return null;
		}

		#region Properties
		public static bool DisableTransactions
		{
			get { return _disableTransactions; }
			set { _disableTransactions = value; }
		}
		#endregion
	}
}
