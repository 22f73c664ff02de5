using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using Acc4Service.Core.Data;
using Acc4Service.Core.Domain.AccHolder;
using Acc4Service.Core.Domain.Common;
using Acc4Service.Core.Domain.Configuration;
using Acc4Service.Core.Domain.Customers;
using Acc4Service.Core.Domain.Directory;
using Acc4Service.Core.Domain.Localization;
using Acc4Service.Core.Domain.Logging;
using Acc4Service.Core.Domain.Media;
using Acc4Service.Core.Domain.Messages;
using Acc4Service.Core.Domain.Polls;
using Acc4Service.Core.Domain.Security;
using Acc4Service.Core.Domain.Seo;
using Acc4Service.Core.Domain.Stores;
using Acc4Service.Core.Domain.Tasks;
using Acc4Service.Core.Domain.Topics;
using MD.PersianDateTime;

namespace AccAllService
{
	/// <summary>
	/// Each method opens and disposes its own connection or context, so no connection outlives a
	/// call; an instance can be created for one use or kept.
	/// </summary>
	public class DbAcc
	{
		/// <summary>
		/// Reassigned by each helper's using statement and disposed when that block ends, so
		/// between calls it always points at a disposed connection and cannot be reused.
		/// </summary>
		private SqlConnection cnn;

		private DataSet ds = new DataSet();

		internal class intResult
		{
			private int ResInt;
		}

		/// <summary>
		/// Reads the data settings again on every call, so a changed stored connection string takes
		/// effect on the next query. Every method here goes through this virtual method, so a
		/// subclass can redirect all of them to another database.
		/// </summary>
		internal virtual string connStr()
		{
			DataSettings dataSettings = new DataSettingsManager().LoadSettings();
			// The builder parses the stored string, so a malformed connection string throws here,
			// before any command is built. ConnectTimeout is in seconds.
			SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(dataSettings.DataConnectionString);
			sqlConnectionStringBuilder.ConnectTimeout = 600;
			return sqlConnectionStringBuilder.ToString();
		}

		/// <summary>
		/// Doubles each single quote so a value can sit inside an N'...' literal in built SQL text;
		/// for example the text it's becomes it''s and is written as N'it''s'. Convert.ToString
		/// turns a null object into an empty string, so a null field becomes N''.
		/// </summary>
		private static string SqlTextLiteral(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		/// <summary>
		/// Sends every value as a Unicode string parameter. Convert.ToString turns null into an
		/// empty string, so a null reaches the database as '' rather than NULL, and numbers passed
		/// here travel as text that SQL Server converts to the column type.
		/// </summary>
		private static SqlParameter TextParameter(string parameterName, object parameterValue)
		{
			return new SqlParameter
			{
				ParameterName = parameterName,
				Value = Convert.ToString(parameterValue),
				DbType = DbType.String
			};
		}

		/// <summary>
		/// Runs raw SQL through Entity Framework and materializes every row with ToList before the
		/// context is disposed. The IQueryable returned wraps that in-memory list, so further LINQ
		/// on it runs in process, not on the server. T's property names must match the result
		/// column names.
		/// </summary>
		public virtual IQueryable<T> TableList<T>(string sql)
		{
			using (DbContext dbContext = new DbContext(this.connStr()))
			{
				return dbContext.Database.SqlQuery<T>(sql).ToList().AsQueryable<T>();
			}
		}

		/// <summary>
		/// The params values go to Database.SqlQuery, which accepts either DbParameter objects or
		/// plain values referenced as {0}, {1} in the text. ToList runs the query inside the using
		/// block, so the caller never enumerates against a disposed context.
		/// </summary>
		public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
		{
			IEnumerable<TElement> result;
			using (DbContext dbContext = new DbContext(this.connStr()))
			{
				result = dbContext.Database.SqlQuery<TElement>(sql, parameters).ToList();
			}
			return result;
		}

		/// <summary>
		/// Runs a non-query through Entity Framework. EnsureTransaction is the default, so the
		/// statement runs inside a transaction unless doNotEnsureTransaction is true; the returned
		/// count is what ExecuteSqlCommand reports, normally rows affected.
		/// </summary>
		public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
		{
			int result;
			using (DbContext dbContext = new DbContext(this.connStr()))
			{
				// The previous CommandTimeout is saved and put back only when a timeout is
				// supplied; a null timeout leaves the context's default untouched.
				int? previousTimeout = null;
				if (timeout != null)
				{
					previousTimeout = ((IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout;
					((IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout = timeout;
				}

				TransactionalBehavior transactionalBehavior = doNotEnsureTransaction ? TransactionalBehavior.DoNotEnsureTransaction : TransactionalBehavior.EnsureTransaction;
				result = dbContext.Database.ExecuteSqlCommand(transactionalBehavior, sql, parameters);
				if (timeout != null)
				{
					((IObjectContextAdapter)dbContext).ObjectContext.CommandTimeout = previousTimeout;
				}
			}
			return result;
		}

		internal string ExecutStoredProcedure(string commandText, params object[] parameters)
		{
			if (parameters != null && parameters.Length > 0)
			{
				for (int i = 0; i <= parameters.Length - 1; i++)
				{
					SqlParameter sqlParameter = parameters[i] as SqlParameter;
					if (sqlParameter == null)
					{
						throw new Exception("Not support parameter type");
					}

					commandText += ((i == 0) ? " " : ", ");
					// TrimStart removes every leading @, so A, @A and @@A all appear as @A in the
					// text; the SqlParameter's own name is left as given.
					commandText = commandText + "@" + sqlParameter.ParameterName.TrimStart('@');
					if (sqlParameter.Direction == ParameterDirection.Output || sqlParameter.Direction == ParameterDirection.InputOutput)
					{
						// Output and InputOutput parameters need the output keyword in the call
						// text; without it SQL Server does not write their values back.
						commandText += " output";
					}
				}
			}

			string result;
			using (DbContext dbContext = new DbContext(this.connStr()))
			{
				dbContext.Database.Connection.Open();
				// The query is typed as int, so the procedure's first result column must convert
				// to int. With no rows FirstOrDefault gives null, and Convert.ToString turns that
				// into an empty string.
				result = Convert.ToString(dbContext.Database.SqlQuery(typeof(int), commandText, parameters).Cast<object>().FirstOrDefault());
			}
			return result;
		}

		internal int IntExecutStoredProcedure(string commandText, params object[] parameters)
		{
			int result = 0;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(commandText, this.cnn))
				{
					try
					{
						this.cnn.Open();
						// ConnectionTimeout comes from connStr, 600 seconds, so the command gets
						// the same limit.
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						if (parameters != null && parameters.Length > 0)
						{
							for (int i = 0; i <= parameters.Length - 1; i++)
							{
								SqlParameter sqlParameter = parameters[i] as SqlParameter;
								if (sqlParameter == null)
								{
									throw new Exception("Not support parameter type");
								}

								// The name is normalized on the caller's own SqlParameter object,
								// so the caller sees the @-prefixed name afterwards. For
								// StoredProcedure commands ADO.NET binds parameters by name, so
								// each name must match the procedure's declaration.
								sqlParameter.ParameterName = "@" + sqlParameter.ParameterName.TrimStart('@');
								sqlCommand.Parameters.Add(sqlParameter);
							}
						}

						result = sqlCommand.ExecuteNonQuery();
						// Only the last parameter is inspected; an output parameter anywhere else
						// is not read. Example: ExecuteNonQuery reports 1 and the last output
						// holds 7, so 7 is returned.
						SqlParameter lastParameter = parameters[parameters.Length - 1] as SqlParameter;
						if (lastParameter.Direction == ParameterDirection.Output || lastParameter.Direction == ParameterDirection.InputOutput)
						{
							// A NULL output prints as empty text and int.Parse then throws
							// FormatException. Only ReflectionTypeLoadException is caught below,
							// so that error and any SqlException reach the caller.
							result = int.Parse(sqlCommand.Parameters[parameters.Length - 1].Value.ToString());
						}

						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						// Loader failures are the only ones handled: each loader message is
						// appended to ErrorLogLogin.txt and the method returns result as it stood,
						// 0 if the command never finished.
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs text SQL through SqlDataAdapter.Fill, which builds the table's columns from the
		/// result even when it has no rows. The string runs exactly as given, so any values in it
		/// must already be valid SQL text.
		/// </summary>
		internal DataTable ExecuteSqlCommandString(string _SelectString)
		{
			DataTable dataTable = new DataTable();
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(_SelectString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlDataAdapter.Fill(dataTable);
						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
						// After logging, the exception is rethrown, unlike ExecuteReaderSqlStr,
						// which returns an empty table instead.
						throw;
					}
				}
			}
			return dataTable;
		}

		/// <summary>
		/// The main query helper for the session and document checks: it binds the given parameters
		/// by name to the text SQL and loads the reader into a DataTable. The returned table is
		/// always a new object and never null.
		/// </summary>
		internal DataTable ExecuteReaderSqlStr(string _SelectString, params SqlParameter[] parameters)
		{
			DataTable dataTable = new DataTable();
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(_SelectString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						if (parameters != null)
						{
							// AddRange attaches the caller's SqlParameter objects to this command.
							// A SqlParameter can belong to only one collection at a time, so each
							// call needs fresh parameter objects, as the TextParameter calls in
							// this class provide.
							sqlCommand.Parameters.AddRange(parameters);
						}
						using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
						{
							// Load is skipped on an empty result, so the table then has no columns
							// at all; callers test Rows.Count before reading any column by name.
							if (sqlDataReader.HasRows)
							{
								dataTable.Load(sqlDataReader);
							}

							if (!sqlDataReader.IsClosed)
							{
								sqlDataReader.Close();
							}
						}

						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
					}
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Returns each result row as an IDataRecord in an Array, collected while the reader is
		/// still open. With no rows the array is empty; a loader exception is logged and rethrown,
		/// so null is never returned from that path.
		/// </summary>
		internal Array RowExecuteReaderSqlStr(string _SelectString)
		{
			Array result = null;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(_SelectString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
						{
							// Cast enumerates the reader itself, so ToArray has to complete before
							// the reader is closed on the next line.
							result = sqlDataReader.Cast<IDataRecord>().ToArray();
							sqlDataReader.Close();
						}

						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
						throw;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first column of the first row as a string. The direct (string) cast means
		/// the query must produce a string column; a number or a NULL value throws
		/// InvalidCastException, which is not caught here. No rows at all gives null. IsHolderExist
		/// converts its id to nvarchar for this reason.
		/// </summary>
		internal string ExecQueryOneResult(string _SelectString, params SqlParameter[] parameters)
		{
			string result = string.Empty;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(_SelectString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						if (parameters != null)
						{
							sqlCommand.Parameters.AddRange(parameters);
						}
						result = (string)sqlCommand.ExecuteScalar();
						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
						throw;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs an INSERT, UPDATE or DELETE as text and returns the rows affected; the session
		/// methods treat exactly 1 as success. It returns -2 only on a ReflectionTypeLoadException;
		/// SQL errors propagate to the caller.
		/// </summary>
		internal int AlterValue(string _SQlString, params SqlParameter[] parameters)
		{
			int result = 0;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand execCommand = new SqlCommand(_SQlString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						execCommand.CommandTimeout = execCommand.Connection.ConnectionTimeout;
						execCommand.CommandType = CommandType.Text;
						if (parameters != null)
						{
							execCommand.Parameters.AddRange(parameters);
						}
						result = execCommand.ExecuteNonQuery();
						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}
						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
						result = -2;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs a main statement and then each extra statement in order on one connection and one
		/// transaction, committing only when all succeed. The result is the sum of rows affected:
		/// main 3 plus extras 1 and 2 gives 6. A failure rolls back and returns -20, or -30 when
		/// the rollback itself fails.
		/// </summary>
		internal int ExecuteSqlUsingTransaction(string _mainSQLString, string[] _SQlString = null, Func<int, bool> _mainRowsAccepted = null)
		{
			int result = 0;
			using (SqlConnection sqlConnection = new SqlConnection(this.connStr()))
			{
				sqlConnection.Open();
				// ReadUncommitted lets these statements read rows that other sessions have not yet
				// committed.
				using (SqlTransaction sqlTransaction = sqlConnection.BeginTransaction(IsolationLevel.ReadUncommitted))
				{
					using (SqlCommand sqlCommand = new SqlCommand(_mainSQLString, sqlConnection, sqlTransaction))
					{
						try
						{
							sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
							result = sqlCommand.ExecuteNonQuery();
							// A main statement whose row count the caller refuses is undone, and nothing after it runs.
							if (_mainRowsAccepted != null && !_mainRowsAccepted(result))
							{
								sqlTransaction.Rollback();
								// Returning from inside the using blocks still disposes the
								// command, transaction and connection, in that order.
								return 0;
							}
							if (_SQlString != null)
							{
								foreach (string commandText in _SQlString)
								{
									// The same command object is reused, so it keeps the
									// connection and the transaction; only the text and timeout
									// change for each statement.
									sqlCommand.CommandText = commandText;
									sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
									result += sqlCommand.ExecuteNonQuery();
								}
							}

							sqlTransaction.Commit();
						}
						catch (Exception ex)
						{
							// Errors are reported only on the console; the caller sees nothing but
							// the negative code.
							Console.WriteLine("Commit Exception Type: {0}", ex.GetType());
							Console.WriteLine("  Message: {0}", ex.Message);

							try
							{
								sqlTransaction.Rollback();
								return -20;
							}
							catch (Exception ex2)
							{
								Console.WriteLine("Rollback Exception Type: {0}", ex2.GetType());
								Console.WriteLine("  Message: {0}", ex2.Message);
								return -30;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads one scalar as int. Convert.ToInt32 maps a null scalar, meaning no row came back,
		/// to 0; this matters for GROUP BY ... HAVING counts, which return no row at all when
		/// nothing matches. A DBNull scalar throws. Returns -1 only on a loader exception.
		/// </summary>
		internal int CountRecordSelectedStr(string _SQlString, params SqlParameter[] parameters)
		{
			int result = 0;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(_SQlString, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						if (parameters != null)
						{
							sqlCommand.Parameters.AddRange(parameters);
						}
						result = Convert.ToInt32(sqlCommand.ExecuteScalar());
						this.cnn.Close();
					}
					catch (ReflectionTypeLoadException ex)
					{
						string loaderMessages = string.Empty;
						foreach (Exception ex2 in ex.LoaderExceptions)
						{
							loaderMessages += ex2.Message;
							loaderMessages += Environment.NewLine;
						}

						this.WriteToFile("ErrorLogLogin.txt", loaderMessages);
						if (this.cnn.State == ConnectionState.Open)
						{
							this.cnn.Close();
						}
						result = -1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Inserts the login row with IsActiveSesion 0, C_Code -1 and ID_User 0; the session
		/// becomes usable only after SaveAuthorizeLogin sets IsActiveSesion to 1 and the company.
		/// Returns true only when exactly one row was inserted.
		/// </summary>
		internal bool SaveLoginInfo(LoginDataNeeds mLogInf, string HolderIdNumber)
		{
			string sql = "INSERT INTO [dbo].[AccLogLogin] ";
			sql += " ([U_Code],[U_MacAddress],[C_Code],[DateOfLogin],[TimeOfLogin],[SesionCode],[IsActiveSesion], [ID_Holder],[ID_User],[U_IpAddress],";
			sql += " [U_Browser],[UserLocationLatitude],[UserLocationLongitude],[UserDeviceName])";
			sql += " VALUES ";
			sql = sql + " (@CurrentUserCode";
			sql = sql + " ,@UserDeviceMacAddress";
			sql += " ,N'-1'";
			// Date and time come from the server clock as Persian-calendar text passed through
			// MyExtensions.PersianToEnglish and are written into the SQL as literals;
			// SaveAuthorizedLogout fills the logout columns the same way.
			sql = sql + " ,N'" + MyExtensions.PersianToEnglish(PersianDateTime.Now.ToShortDateString()) + "'";
			sql = sql + " ,N'" + MyExtensions.PersianToEnglish(PersianDateTime.Now.ToLongTimeString()) + "'";
			sql = sql + " ,@SesionString";
			sql += " , 0 ";
			sql = sql + " , @HolderIdNumber ";
			sql += " , 0 ";
			sql = sql + " ,@UserIpAddress";
			sql = sql + " ,@UserBrowserUsed";
			sql = sql + " ,@UserLocationLatitude";
			sql = sql + " ,@UserLocationLongitude";
			sql = sql + " ,@UserDeviceName)";
			// Every value, HolderIdNumber and the coordinates included, travels as a string
			// parameter, so null fields are stored as empty strings.
			return this.AlterValue(sql,
				TextParameter("@CurrentUserCode", mLogInf.CurrentUserCode),
				TextParameter("@UserDeviceMacAddress", mLogInf.UserDeviceMacAddress),
				TextParameter("@SesionString", mLogInf.SesionString),
				TextParameter("@HolderIdNumber", HolderIdNumber),
				TextParameter("@UserIpAddress", mLogInf.UserIpAddress),
				TextParameter("@UserBrowserUsed", mLogInf.UserBrowserUsed),
				TextParameter("@UserLocationLatitude", mLogInf.UserLocationLatitude),
				TextParameter("@UserLocationLongitude", mLogInf.UserLocationLongitude),
				TextParameter("@UserDeviceName", mLogInf.UserDeviceName)) == 1;
		}

		internal long IsUserAuthorized(string CurrentSessionStr, string CurrenthttpSessionStr, string browserName)
		{
			long result = 0L;
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESSION",
				Value = CurrentSessionStr,
				DbType = DbType.String
			};
			SqlParameter financeParameter = new SqlParameter
			{
				ParameterName = "@BR_FINANCE",
				Value = CurrenthttpSessionStr,
				DbType = DbType.String
			};
			SqlParameter p1Parameter = new SqlParameter
			{
				ParameterName = "@BR_P1",
				Value = browserName,
				DbType = DbType.String
			};
			SqlParameter p2Parameter = new SqlParameter
			{
				ParameterName = "@BR_P2",
				Value = "Acc4Client",
				DbType = DbType.String
			};
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retResultValue",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int64
			};
			string procedureName = "dbo.IsUserAuthorizedAcc";
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						// ADO.NET matches stored-procedure parameters by name, not by the order
						// they are added, so these names must match the procedure's declared
						// parameters exactly.
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(financeParameter);
						sqlCommand.Parameters.Add(p1Parameter);
						sqlCommand.Parameters.Add(p2Parameter);
						sqlCommand.Parameters.Add(resultParameter);
						result = sqlCommand.ExecuteNonQuery();
						// The output arrives as an object; a NULL output prints as empty text,
						// long.Parse throws FormatException, and the catch leaves result at the
						// count from the line above.
						result = long.Parse(sqlCommand.Parameters["@retResultValue"].Value.ToString());
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Activates every login row with the given session code and records the chosen company. It
		/// returns true only when exactly one row matched, so a session code present on two rows
		/// updates both yet reports false.
		/// </summary>
		internal bool SaveAuthorizeLogin(string msesionstr, string companyselected)
		{
			string sql = "Update [dbo].[AccLogLogin] SET IsActiveSesion=1,C_Code=@CompanySelected where (SesionCode=@SesionCode)";
			return this.AlterValue(sql, TextParameter("@CompanySelected", companyselected), TextParameter("@SesionCode", msesionstr)) == 1;
		}

		/// <summary>
		/// Deactivates the session and stamps the logout date and time. The WHERE clause does not
		/// test IsActiveSesion, so a second logout for the same code matches the row again and also
		/// returns true.
		/// </summary>
		internal bool SaveAuthorizedLogout(string msesionstr)
		{
			string sql = "Update [dbo].[AccLogLogin] SET IsActiveSesion=0,DateOfLogout=N'" + MyExtensions.PersianToEnglish(PersianDateTime.Now.ToShortDateString()) + "',TimeOfLogout=N'" + MyExtensions.PersianToEnglish(PersianDateTime.Now.ToLongTimeString()) + "' where (SesionCode=@SesionCode)";
			return this.AlterValue(sql, TextParameter("@SesionCode", msesionstr)) == 1;
		}

		internal string GetUserIpAddress()
		{
			return "192.168.1.1";
		}

		internal string GetUserBrowserName()
		{
			return "Chrome";
		}

		internal decimal GetUserLocationLatitudeLongitude(int i)
		{
			return 2m;
		}

		internal string GetUserMacAddress()
		{
			return "00-00-5E-00-53-01";
		}

		internal string GetUserDeviceName()
		{
			return "Mobile";
		}

		/// <summary>
		/// Checks a request against an active session: the holder is matched by HO_Email, the
		/// company by code, and the login row by session code with IsActiveSesion 1. Returns the
		/// holder id and, through IdOfUser, the login's U_Code; -1 with an empty IdOfUser when
		/// nothing matches. When several rows match, only the first is used.
		/// </summary>
		internal int CheckRequest(string HolderId, string CompanyId, string SesionStr, out string IdOfUser)
		{
			string sql = " ";
			sql += " SELECT HolderInfo.ID_Holder, AccLogLogin.U_Code";
			// COLLATE puts both C_Code values under one collation for the join, so the equality
			// works even if the two columns are declared with different collations.
			sql += " FROM  HolderInfo INNER JOIN  AccLogLogin ON HolderInfo.ID_Holder = AccLogLogin.ID_Holder INNER JOIN Company ON AccLogLogin.ID_Holder = Company.ID_Holder AND AccLogLogin.C_Code COLLATE SQL_Latin1_General_CP1_CI_AS = Company.C_Code";
			sql = sql + " WHERE(HolderInfo.HO_Email = @HolderId) AND(Company.C_Code = @CompanyId) AND(AccLogLogin.SesionCode = @SesionStr) AND(AccLogLogin.IsActiveSesion = 1)";
			DataTable dataTable = this.ExecuteReaderSqlStr(sql, TextParameter("@HolderId", HolderId), TextParameter("@CompanyId", CompanyId), TextParameter("@SesionStr", SesionStr));
			if (dataTable == null)
			{
				dataTable.Dispose();
				IdOfUser = "";
				return -1;
			}

			if (dataTable.Rows.Count <= 0)
			{
				dataTable.Dispose();
				IdOfUser = "";
				return -1;
			}

			// The cast needs ID_Holder to come back as an int; a bigint or any other column type
			// throws InvalidCastException.
			int result = (int)dataTable.Rows[0]["ID_Holder"];
			IdOfUser = dataTable.Rows[0]["U_Code"].ToString();
			dataTable.Dispose();
			return result;
		}

		/// <summary>
		/// Normalizes a typed Persian date to yyyy/MM/dd and returns it as t,date, or f,f when the
		/// text can't be read. Accepted shapes: 10 characters such as 1402/05/09, 8 such as
		/// 02/05/09, 6 digits such as 020509, and 5 or 4 digits; every shorter form takes its first
		/// two year digits from the current Persian date.
		/// </summary>
		internal string ChkFarsiDateRequest(string mDateR)
		{
			mDateR = mDateR.Trim();
			// Any other length after trimming, such as 7 or 9, is rejected at once.
			if (mDateR.Length != 10 && mDateR.Length != 8 && mDateR.Length != 6 && mDateR.Length != 5 && mDateR.Length != 4)
			{
				return "f,f";
			}

			// Only digits may stand outside the two separators of an 8- or 10-character date.
			if (!this.IsStrNumber(mDateR.Length > 6 ? mDateR.Remove(mDateR.Length - 3, 1).Remove(mDateR.Length - 6, 1) : mDateR))
			{
				return "f,f";
			}

			// The default century is the first two characters of today's short date text; only the
			// 10-character form replaces it.
			string century = MyExtensions.PersianToEnglish(PersianDateTime.Now.ToShortDateString()).Substring(0, 2);
			string year = "";
			string month = "";
			string day = "";
			if (mDateR.Length == 10)
			{
				// In the 10-character form, positions 4 and 7 hold the separators and are skipped:
				// 1402/05/09 gives century 14, year 02, month 05, day 09.
				century = mDateR.Substring(0, 2).Trim();
				year = mDateR.Substring(2, 2).Trim();
				month = mDateR.Substring(5, 2).Trim();
				day = mDateR.Substring(8, 2).Trim();
			}
			else if (mDateR.Length == 8)
			{
				// 02/05/09 gives year 02, month 05, day 09 under the current century.
				year = mDateR.Substring(0, 2).Trim();
				month = mDateR.Substring(3, 2).Trim();
				day = mDateR.Substring(6, 2).Trim();
			}
			else if (mDateR.Length == 6)
			{
				year = mDateR.Substring(0, 2).Trim();
				month = mDateR.Substring(2, 2).Trim();
				day = mDateR.Substring(4, 2).Trim();
			}
			else if (mDateR.Length == 5)
			{
				// Five digits can mean a one- or two-digit month. If the two digits after the year
				// exceed 12, the month has one digit: 02315 gives month 3, day 15. Otherwise the
				// day has one digit: 02115 gives month 11, day 5.
				year = mDateR.Substring(0, 2).Trim();
				month = mDateR.Substring(2, 2).Trim();
				if (int.Parse(month) > 12)
				{
					month = mDateR.Substring(2, 1).Trim();
					day = mDateR.Substring(3, 2).Trim();
				}
				else
				{
					day = mDateR.Substring(4, 1).Trim();
				}
			}
			else if (mDateR.Length == 4)
			{
				// Four digits mean a one-digit month and a one-digit day: 0235 gives year 02,
				// month 3, day 5.
				year = mDateR.Substring(0, 2).Trim();
				month = mDateR.Substring(2, 1).Trim();
				day = mDateR.Substring(3, 1).Trim();
			}
			else
			{
				return "f,f";
			}

			// Parts below 10 are rebuilt with a leading zero, so 5 and 05 both become 05 and every
			// part has two digits before the date is composed.
			year = ((int.Parse(year) < 10) ? ("0" + int.Parse(year)) : year);
			month = ((int.Parse(month) < 10) ? ("0" + int.Parse(month)) : month);
			day = ((int.Parse(day) < 10) ? ("0" + int.Parse(day)) : day);
			// The composed text, such as 1402/03/05, is parsed as a Persian date with / as
			// separator and printed back as a short date; the result is accepted only when that
			// text is exactly 10 characters long.
			string persianDate = MyExtensions.PersianToEnglish(PersianDateTime.Parse(century + year + "/" + month + "/" + day, "/").ToShortDateString());
			if (persianDate.Length == 10)
			{
				return "t," + persianDate;
			}
			return "f,f";
		}

		/// <summary>
		/// True when every character is one of 0 to 9. An empty string passes because the loop
		/// never runs; signs, spaces and Persian-script digits make it false.
		/// </summary>
		internal bool IsStrNumber(string mNumber)
		{
			string digits = "0123456789";
			string character = "";
			for (int i = 0; i < mNumber.Length; i++)
			{
				character = mNumber.Substring(i, 1);
				if (!digits.Contains(character))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Compares two yyyy/MM/dd Persian dates: 1 when the first is later, 2 when it is earlier,
		/// -1 when either text is not 10 characters. On equal dates compstate2Date chooses the
		/// answer (1 gives 1, 2 gives 2, anything else 3), so a caller testing on-or-after passes 1
		/// and checks for 1, as IsDocNoAndDateValid does.
		/// </summary>
		internal int Compare2PersionDateString(string mDate1, string mDate2, int compstate2Date)
		{
			if (mDate1.Length != 10 || mDate2.Length != 10)
			{
				return -1;
			}

			int result = 0;
			// Year, month and day are read from fixed positions 0-3, 5-6 and 8-9; the characters
			// between them are not examined, and a non-digit part throws FormatException.
			PersianDateTime firstDate = new PersianDateTime(int.Parse(mDate1.Substring(0, 4)), int.Parse(mDate1.Substring(5, 2)), int.Parse(mDate1.Substring(8, 2)));
			PersianDateTime secondDate = new PersianDateTime(int.Parse(mDate2.Substring(0, 4)), int.Parse(mDate2.Substring(5, 2)), int.Parse(mDate2.Substring(8, 2)));
			if (firstDate > secondDate)
			{
				result = 1;
			}
			else if (firstDate < secondDate)
			{
				result = 2;
			}
			else if (firstDate == secondDate)
			{
				if (compstate2Date == 1)
				{
					result = 1;
				}
				else if (compstate2Date == 2)
				{
					result = 2;
				}
				else
				{
					result = 3;
				}
			}
			return result;
		}

		/// <summary>
		/// Decides whether a document number, and optionally a date, fits between the neighbouring
		/// documents of the same holder, company and financial year. The answer has five
		/// comma-separated fields: a code, then previous number and date, then next number and
		/// date, with NaN where there is no neighbour. Codes: 1 between two neighbours, 2 after the
		/// last, 3 before the first, -2 no neighbour though documents exist, -4 bad number, -5 bad
		/// date, -7 out of order.
		/// </summary>
		internal string IsDocNoAndDateValid(int IdOfHolder, string CompanyId, string FinanceYearCode, string DocumentNumber, string DocumentDate, int MustHaveNewDate = 0)
		{
			string sql = " ";
			string result = "";
			if (DocumentNumber.Trim() == "")
			{
				return "-4,NaN,NaN,NaN,NaN";
			}

			// An empty date is allowed unless MustHaveNewDate is non-zero; when it is allowed, the
			// later checks compare numbers only.
			if (DocumentDate.Trim() == "" && MustHaveNewDate != 0)
			{
				return "-5,NaN,NaN,NaN,NaN";
			}

			if (!this.IsStrNumber(DocumentNumber))
			{
				return "-4,NaN,NaN,NaN,NaN";
			}

			// Zero, such as 0000, fails here with -4. A digit string long enough to exceed int's
			// range makes int.Parse throw OverflowException before the length check below is
			// reached.
			if (int.Parse(DocumentNumber) <= 0)
			{
				return "-4,NaN,NaN,NaN,NaN";
			}

			if (DocumentNumber.Length > 5)
			{
				return "-4,NaN,NaN,NaN,NaN";
			}

			if (DocumentNumber.Length < 5)
			{
				// Left-pads to five digits because D_No is compared as text in the query: 7
				// becomes 00007 and 1234 becomes 01234, so text order agrees with numeric order
				// among five-digit values.
				DocumentNumber = "0000".Substring(0, 5 - DocumentNumber.Length) + DocumentNumber;
			}

			if (DocumentDate.Trim() != "")
			{
				// ChkFarsiDateRequest gives t,date or f,f; on failure the second field is f, whose
				// length of 1 leads to -5.
				string normalizedDate = this.ChkFarsiDateRequest(DocumentDate).Split(new char[] { ',' })[1];
				if (normalizedDate.Length != 10)
				{
					return "-5,NaN,NaN,NaN,NaN";
				}

				DocumentDate = normalizedDate;
			}
			// The outer query returns the documents whose D_No is the nearest lower number (TOP 1,
			// descending) or the nearest higher number (TOP 1, ascending), sorted by D_No. The row
			// count is therefore 0, 1 or 2, and more only when one of those numbers appears with
			// several D_Date values, since D_Date is in the GROUP BY.
			sql += " SELECT AccDocument.D_No, AccDocument.D_Date ";
			sql += "     FROM  Company INNER JOIN ";
			sql += "              HolderInfo ON Company.ID_Holder = HolderInfo.ID_Holder INNER JOIN ";
			sql += "              AccDocument ON Company.C_Code = AccDocument.FK_Company ";
			sql += "     Group By AccDocument.D_No, AccDocument.D_Date,AccDocument.FK_Company,AccDocument.FK_FinanceYear,HolderInfo.ID_Holder ";
			// IdOfHolder is an int and DocumentNumber has been reduced to five digits above, so
			// both are written into the SQL text, while company and year go as parameters.
			sql = sql + "     Having (AccDocument.FK_Company = @CompanyId) AND(AccDocument.FK_FinanceYear = @FinanceYearCode) AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") ";
			sql += "            And  ((AccDocument.D_No In( ";
			sql += "                                      SELECT TOP(1) AccDocument.D_No ";
			sql += "                                             FROM Company INNER JOIN ";
			sql += "                                                  HolderInfo ON Company.ID_Holder = HolderInfo.ID_Holder INNER JOIN ";
			sql += "                                                  AccDocument ON Company.C_Code = AccDocument.FK_Company ";
			sql += "                                             Group By AccDocument.D_No, AccDocument.D_Date, AccDocument.FK_Company, AccDocument.FK_FinanceYear, HolderInfo.ID_Holder ";
			sql = sql + "                                             Having (AccDocument.FK_Company = @CompanyId) AND(AccDocument.FK_FinanceYear = @FinanceYearCode) AND(AccDocument.D_No < N'" + DocumentNumber + "') AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") ";
			sql += "                                             ORDER BY AccDocument.D_No DESC)) ";
			sql += "            OR (AccDocument.D_No In ( ";
			sql += "                                      SELECT TOP(1) AccDocument.D_No ";
			sql += "                                             FROM Company INNER JOIN ";
			sql += "                                                  HolderInfo ON Company.ID_Holder = HolderInfo.ID_Holder INNER JOIN ";
			sql += "                                                  AccDocument ON Company.C_Code = AccDocument.FK_Company ";
			sql += "                                             Group By AccDocument.D_No, AccDocument.D_Date, AccDocument.FK_Company, AccDocument.FK_FinanceYear, HolderInfo.ID_Holder ";
			sql = sql + "                                             Having (AccDocument.FK_Company = @CompanyId) AND(AccDocument.FK_FinanceYear = @FinanceYearCode) AND(AccDocument.D_No > N'" + DocumentNumber + "') AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") ";
			sql += "                                             ORDER BY AccDocument.D_No ";
			sql += "                                     ))) ";
			sql += "     ORDER BY AccDocument.D_No ";
			DataTable dataTable = this.ExecuteReaderSqlStr(sql, TextParameter("@CompanyId", CompanyId), TextParameter("@FinanceYearCode", FinanceYearCode));
			if (dataTable == null)
			{
				dataTable.Dispose();
				return "-1,NaN,NaN,NaN,NaN";
			}

			// No lower and no higher neighbour. The count query then asks whether the company and
			// year hold any document at all: if so the answer is -2, and if not, result stays the
			// empty string.
			if (dataTable.Rows.Count == 0)
			{
				string commandText = "SELECT COUNT(*) AS CtCount  ";
				commandText += "    FROM HolderInfo INNER JOIN Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN AccDocument ON Company.C_Code = AccDocument.FK_Company INNER JOIN  ";
				commandText += "         FinanceYear ON AccDocument.FK_Company = FinanceYear.FK_Company AND AccDocument.FK_FinanceYear = FinanceYear.FY_Code AND Company.C_Code = FinanceYear.FK_Company ";
				commandText += "    GROUP BY HolderInfo.ID_Holder, AccDocument.FK_Company, AccDocument.FK_FinanceYear ";
				commandText += "    HAVING  (HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") AND (AccDocument.FK_Company = @CompanyId) AND (AccDocument.FK_FinanceYear = @FinanceYearCode)";
				if (this.CountRecordSelectedStr(commandText, TextParameter("@CompanyId", CompanyId), TextParameter("@FinanceYearCode", FinanceYearCode)) > 0)
				{
					result = "-2,NaN,NaN,NaN,NaN";
				}
			}
            else if (dataTable.Rows.Count > 2)
            {
                result = "-3,NaN,NaN,NaN,NaN";
            }
            else if (dataTable.Rows.Count <= 2)
            {
                // Two rows: row 0 is the previous document and row 1 the next. Example: neighbours
                // 00003 dated 1402/01/10 and 00008 dated 1402/01/20; number 5 dated 1402/01/15
                // passes and yields 1,00003,1402/01/10,00008,1402/01/20.
                if (dataTable.Rows.Count == 2)
                {
                    if (DocumentDate != "")
                    {
                        // With a date, it must be on or after the previous document's date (tie
                        // mode 1) and on or before the next one's (tie mode 2). A stored date that
                        // is not 10 characters makes Compare2PersionDateString return -1, and the
                        // check ends in -7.
                        if ((int.Parse(DocumentNumber) > int.Parse(dataTable.Rows[0]["D_No"].ToString()) && this.Compare2PersionDateString(DocumentDate, dataTable.Rows[0]["D_Date"].ToString(), 1) == 1) && (int.Parse(DocumentNumber) < int.Parse(dataTable.Rows[1]["D_No"].ToString()) && this.Compare2PersionDateString(DocumentDate, dataTable.Rows[1]["D_Date"].ToString(), 2) == 2))
                        {
                            result = "1," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString() + "," + dataTable.Rows[1]["D_No"].ToString() + "," + dataTable.Rows[1]["D_Date"].ToString();
                        }
                        else
                        {
                            result = "-7,NaN,NaN,NaN,NaN";
                        }
                    }
                    else if ((int.Parse(DocumentNumber) > int.Parse(dataTable.Rows[0]["D_No"].ToString()) && int.Parse(DocumentNumber) < int.Parse(dataTable.Rows[1]["D_No"].ToString())))
                    {
                        result = "1," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString() + "," + dataTable.Rows[1]["D_No"].ToString() + "," + dataTable.Rows[1]["D_Date"].ToString();
                    }
                    else
                    {
                        result = "-7,NaN,NaN,NaN,NaN";
                    }
                }
                else if (int.Parse(DocumentNumber) > int.Parse(dataTable.Rows[0]["D_No"].ToString()))
                {
                    // One neighbour with a lower number: it is the previous document and none
                    // follows, so the number would become the last; code 2 fills only the previous
                    // fields.
                    if (DocumentDate != "")
                    {
                        if (int.Parse(DocumentNumber) > int.Parse(dataTable.Rows[0]["D_No"].ToString()) && this.Compare2PersionDateString(DocumentDate, dataTable.Rows[0]["D_Date"].ToString(), 1) == 1)
                        {
                            result = "2," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString() + ",NaN,Nan";
                        }
                        else
                        {
                             result = "-7,NaN,NaN,NaN,NaN";
                        }
                    }
                    else
                    {
                        result = "2," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString() + ",NaN,Nan";
                    }
                }
                else if (int.Parse(DocumentNumber) < int.Parse(dataTable.Rows[0]["D_No"].ToString()))
                {
                    // One neighbour with a higher number: it is the next document and none comes
                    // before, so code 3 fills only the next fields.
                    if (DocumentDate != "")
                    {
                        if (int.Parse(DocumentNumber) < int.Parse(dataTable.Rows[0]["D_No"].ToString()) && this.Compare2PersionDateString(DocumentDate, dataTable.Rows[0]["D_Date"].ToString(), 2) == 2)
                        {
                            result = "3,NaN,Nan," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString();
                        }
                        else
                        {
                            result = "-7,NaN,NaN,NaN,NaN";
                        }
                    }
                    else
                    {
                        result = "3,NaN,Nan," + dataTable.Rows[0]["D_No"].ToString() + "," + dataTable.Rows[0]["D_Date"].ToString();
                    }
                }
                else
                {
                    result = "-7,NaN,NaN,NaN,NaN";
                }
            }
            else
            {
                result = "-6,NaN,NaN,NaN,NaN";
            }
			dataTable.Dispose();
			return result;
		}

		/// <summary>
		/// True only when exactly one grouped row matches and its D_Finalized converts to 1; no
		/// match, several matches or any other flag value give false.
		/// </summary>
		internal bool IsDocumentFinalDocument(int IdOfHolder, string CompanyId, string FinanceYearCode, string DocumentNumber)
		{
			string sql = " ";
			sql += "  SELECT AccDocument.D_No, Convert(int, AccDocument.D_Finalized) As D_Finalized ";
			sql += "      FROM HolderInfo INNER JOIN ";
			sql += "                               Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN ";
			sql += "                               AccDocument INNER JOIN ";
			// The CROSS JOIN repeats each document once per AccDocumentDetail row, and the GROUP
			// BY folds the repeats back to one row per document; when AccDocumentDetail has no
			// rows at all, the join yields nothing and the result is false.
			sql += "                               FinanceYear ON AccDocument.FK_Company = FinanceYear.FK_Company AND AccDocument.FK_FinanceYear = FinanceYear.FY_Code ON Company.C_Code = AccDocument.FK_Company CROSS JOIN ";
			sql += "                               AccDocumentDetail ";
			sql += "      GROUP BY AccDocument.D_No, Company.C_Code, FinanceYear.FY_Code, HolderInfo.ID_Holder, AccDocument.D_Finalized ";
			sql = sql + "      HAVING(AccDocument.D_No = @DocumentNumber) AND(Company.C_Code = @CompanyId) AND(FinanceYear.FY_Code = @FinanceYearCode) AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") ";
			DataTable dataTable = this.ExecuteReaderSqlStr(sql, TextParameter("@DocumentNumber", DocumentNumber), TextParameter("@CompanyId", CompanyId), TextParameter("@FinanceYearCode", FinanceYearCode));
			int finalized;
			if (dataTable == null)
			{
				dataTable.Dispose();
				return false;
			}

			if (dataTable.Rows.Count == 0)
			{
				finalized = -2;
			}
			else if (dataTable.Rows.Count > 1)
			{
				finalized = -3;
			}
			else
			{
				// Convert(int, ...) in the SELECT makes this column an int, which the (int) cast
				// requires.
				finalized = (int)dataTable.Rows[0]["D_Finalized"];
			}
			dataTable.Dispose();
			return finalized >= 0 && finalized == 1;
		}

		/// <summary>
		/// Looks up one document and returns its detail-row count, with its date in DocDateString.
		/// Codes: -2 no such document, -3 several rows, for example the same number with two dates.
		/// A finalized document adds its count to -100000000: three detail rows give -99999997,
		/// none gives -100000000, both far below the small error codes.
		/// </summary>
		internal int IsDocNumberValid(int IdOfHolder, string CompanyId, string FinanceYearCode, string DocumentNumber, out string DocDateString)
		{
			string sql = " ";
			DocDateString = string.Empty;
			sql += " SELECT AccDocument.D_No, AccDocument.D_Date ,Convert(int,D_Finalized) As D_Finalized, COUNT(AccDocumentDetail.FK_Document) AS documentrowcount ";
			// RIGHT OUTER JOIN keeps documents that have no detail rows; COUNT of the detail key
			// skips the resulting NULLs, so such a document reports 0.
			sql += " FROM AccDocumentDetail RIGHT OUTER JOIN ";
			sql += "               AccDocument INNER JOIN ";
			sql += "                          HolderInfo INNER JOIN ";
			sql += "                          Company ON HolderInfo.ID_Holder = Company.ID_Holder ON AccDocument.FK_Company = Company.C_Code ON AccDocumentDetail.FK_Document = AccDocument.D_No AND ";
			sql += "                          AccDocumentDetail.FK_FinanceYear = AccDocument.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccDocument.FK_Company ";
			sql = sql + " WHERE(AccDocument.D_No = @DocumentNumber) AND(AccDocument.FK_FinanceYear = @FinanceYearCode) AND(AccDocument.FK_Company = @CompanyId) AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") ";
			sql += " GROUP BY AccDocument.D_No, AccDocument.D_Date,D_Finalized ";
			DataTable dataTable = this.ExecuteReaderSqlStr(sql, TextParameter("@DocumentNumber", DocumentNumber), TextParameter("@FinanceYearCode", FinanceYearCode), TextParameter("@CompanyId", CompanyId));
			int result;
			if (dataTable == null)
			{
				dataTable.Dispose();
				result = -1;
			}
			else if (dataTable.Rows.Count == 0)
			{
				result = -2;
			}
			else if (dataTable.Rows.Count > 1)
			{
				result = -3;
			}
			else
			{
				if ((int)dataTable.Rows[0]["D_Finalized"] == 1)
				{
					result = -100000000 + (int)dataTable.Rows[0]["documentrowcount"];
				}
				else
				{
					result = (int)dataTable.Rows[0]["documentrowcount"];
				}
				// DocDateString stays empty for every error code and is set only when exactly one
				// row matches.
				DocDateString = dataTable.Rows[0]["D_Date"].ToString();
			}
			dataTable.Dispose();
			return result;
		}

		/// <summary>
		/// Confirms that a row number exists in one document of the holder's company and year and
		/// returns that row number; -2 when absent, -3 when it appears more than once. All four
		/// identifiers go as text parameters and are converted by SQL Server.
		/// </summary>
		internal int IsRowOfDocumentValid(int IdOfHolder, string CompanyId, string FinanceYearCode, string DocumentNumber, string rowNumberOfDocument)
		{
			int result = 0;
			string sql = "";
			sql += " SELECT AccDocument.D_No, AccDocument.D_Date, AccDocumentDetail.DD_RowNo ";
			sql += "  FROM   AccDocumentDetail INNER JOIN ";
			sql += "         AccDocument INNER JOIN ";
			sql += "         HolderInfo INNER JOIN ";
			sql += "         Company ON HolderInfo.ID_Holder = Company.ID_Holder ON AccDocument.FK_Company = Company.C_Code ON AccDocumentDetail.FK_Document = AccDocument.D_No AND ";
			sql += "         AccDocumentDetail.FK_FinanceYear = AccDocument.FK_FinanceYear AND AccDocumentDetail.FK_Company = AccDocument.FK_Company ";
			sql = sql + " WHERE(AccDocument.D_No = @DocumentNumber) AND(AccDocument.FK_FinanceYear = @FinanceYearCode) AND(AccDocument.FK_Company = @CompanyId) AND(HolderInfo.ID_Holder = " + IdOfHolder.ToString() + ") AND(AccDocumentDetail.DD_RowNo = @RowNumberOfDocument) ";
			DataTable dataTable = this.ExecuteReaderSqlStr(sql, TextParameter("@DocumentNumber", DocumentNumber), TextParameter("@FinanceYearCode", FinanceYearCode), TextParameter("@CompanyId", CompanyId), TextParameter("@RowNumberOfDocument", rowNumberOfDocument));
			if (dataTable == null)
			{
				dataTable.Dispose();
				result = -1;
			}
			else if (dataTable.Rows.Count == 0)
			{
				result = -2;
			}
			else if (dataTable.Rows.Count > 1)
			{
				result = -3;
			}
			else
			{
				result = int.Parse(dataTable.Rows[0]["DD_RowNo"].ToString());
			}
			dataTable.Dispose();
			return result;
		}

		internal string IsUserNameExist(string userName)
		{
			return "OK";
		}

		internal string IsUserNameValid(string userName)
		{
			return "OK";
		}

		internal string IsEmailValid(string EmailAddress)
		{
			return "OK";
		}

		internal string IsEmailExist(string EmailAddress)
		{
			return "OK";
		}

		/// <summary>
		/// Checks whether a holder already uses the given identity as HO_Email: None means it is
		/// unused, otherwise a fixed message string is returned. The nvarchar conversion lets
		/// ExecQueryOneResult's string cast succeed, and no match returns null, which IsNullOrEmpty
		/// treats as unused.
		/// </summary>
		internal string IsHolderExist(string HolderIdentity)
		{
			string holderId = this.ExecQueryOneResult("Select Convert(nvarchar(20), [ID_Holder]) As ID_Holder from HolderInfo Where (HO_Email=@HolderIdentity) ", TextParameter("@HolderIdentity", HolderIdentity));
			if (string.IsNullOrEmpty(holderId))
			{
				return "None";
			}
			return "شناسه وارد شده تکراری است از عبارت دیگری استفاده کنید";
		}

		internal long CreateInstanceOfCookie(string CurrentSessionStr, string CurrenthttpSessionStr, string browserName)
		{
			long result = 0L;
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESION",
				Value = CurrentSessionStr,
				DbType = DbType.String
			};
			SqlParameter companyParameter = new SqlParameter
			{
				ParameterName = "@BR_COMPANY",
				Value = "Acc4Client",
				DbType = DbType.String
			};
			SqlParameter financeParameter = new SqlParameter
			{
				ParameterName = "@BR_FINANCE",
				Value = CurrenthttpSessionStr,
				DbType = DbType.String
			};
			SqlParameter p1Parameter = new SqlParameter
			{
				ParameterName = "@BR_P1",
				Value = browserName,
				DbType = DbType.String
			};
			SqlParameter p2Parameter = new SqlParameter
			{
				ParameterName = "@BR_P2",
				Value = "Acc4Client",
				DbType = DbType.String
			};
			SqlParameter p3Parameter = new SqlParameter
			{
				ParameterName = "@BR_P3",
				Value = browserName,
				DbType = DbType.String
			};
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retIdOfInstance",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int64
			};
			string procedureName = "dbo.CreateInstanceCookieManager";
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(companyParameter);
						sqlCommand.Parameters.Add(financeParameter);
						sqlCommand.Parameters.Add(p1Parameter);
						sqlCommand.Parameters.Add(p2Parameter);
						sqlCommand.Parameters.Add(p3Parameter);
						sqlCommand.Parameters.Add(resultParameter);
						result = sqlCommand.ExecuteNonQuery();
						result = long.Parse(sqlCommand.Parameters["@retIdOfInstance"].Value.ToString());
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return result;
		}

		internal int CreateCustomerInDb(string CurrentSessionStr, string P1, int P2, string P3, string E1, int E2, string E3)
		{
			int result = 0;
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESION",
				Value = CurrentSessionStr,
				DbType = DbType.String
			};
			SqlParameter p1Parameter = new SqlParameter
			{
				ParameterName = "@BR_P1",
				Value = P1,
				DbType = DbType.String
			};
			SqlParameter p2Parameter = new SqlParameter
			{
				ParameterName = "@BR_P2",
				Value = P2,
				DbType = DbType.Int32
			};
			SqlParameter p3Parameter = new SqlParameter
			{
				ParameterName = "@BR_P3",
				Value = P3,
				DbType = DbType.String
			};
			SqlParameter e1Parameter = new SqlParameter
			{
				ParameterName = "@BR_E1",
				Value = E1,
				DbType = DbType.String
			};
			SqlParameter e2Parameter = new SqlParameter
			{
				ParameterName = "@BR_E2",
				Value = E2,
				DbType = DbType.Int32
			};
			SqlParameter e3Parameter = new SqlParameter
			{
				ParameterName = "@BR_E3",
				Value = E3,
				DbType = DbType.String
			};
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retCalcObject",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int32
			};
			string procedureName = "dbo.CreateCustomerInDb";
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(p1Parameter);
						sqlCommand.Parameters.Add(p2Parameter);
						sqlCommand.Parameters.Add(p3Parameter);
						sqlCommand.Parameters.Add(e1Parameter);
						sqlCommand.Parameters.Add(e2Parameter);
						sqlCommand.Parameters.Add(e3Parameter);
						sqlCommand.Parameters.Add(resultParameter);
						result = sqlCommand.ExecuteNonQuery();
						result = int.Parse(sqlCommand.Parameters["@retCalcObject"].Value.ToString());
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return result;
		}

		internal string CreateOrChangeCompanyInDb(string CurrentSessionStr, string CompanyId, int IdHolder, string P1, string P2, string P3, string E1, string E2, string E3, string T1, string T2, string T3, string D1, int NewOrEdit, int company_will_active)
		{
			string result = "";
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESION",
				Value = CurrentSessionStr,
				DbType = DbType.String
			};
			SqlParameter companyParameter = new SqlParameter
			{
				ParameterName = "@BR_CO",
				Value = CompanyId,
				DbType = DbType.String
			};
			SqlParameter holderParameter = new SqlParameter
			{
				ParameterName = "@BR_HO",
				Value = IdHolder,
				DbType = DbType.Int32
			};
			SqlParameter p1Parameter = new SqlParameter
			{
				ParameterName = "@BR_P1",
				Value = P1,
				DbType = DbType.String
			};
			SqlParameter p2Parameter = new SqlParameter
			{
				ParameterName = "@BR_P2",
				Value = P2,
				DbType = DbType.String
			};
			SqlParameter p3Parameter = new SqlParameter
			{
				ParameterName = "@BR_P3",
				Value = P3,
				DbType = DbType.String
			};
			SqlParameter e1Parameter = new SqlParameter
			{
				ParameterName = "@BR_E1",
				Value = E1,
				DbType = DbType.String
			};
			SqlParameter e2Parameter = new SqlParameter
			{
				ParameterName = "@BR_E2",
				Value = E2,
				DbType = DbType.String
			};
			SqlParameter e3Parameter = new SqlParameter
			{
				ParameterName = "@BR_E3",
				Value = E3,
				DbType = DbType.String
			};
			SqlParameter t1Parameter = new SqlParameter
			{
				ParameterName = "@BR_T1",
				Value = T1,
				DbType = DbType.String
			};
			SqlParameter t2Parameter = new SqlParameter
			{
				ParameterName = "@BR_T2",
				Value = T2,
				DbType = DbType.String
			};
			SqlParameter t3Parameter = new SqlParameter
			{
				ParameterName = "@BR_T3",
				Value = T3,
				DbType = DbType.String
			};
			SqlParameter d1Parameter = new SqlParameter
			{
				ParameterName = "@BR_D1",
				Value = D1,
				DbType = DbType.String
			};
			SqlParameter d2Parameter = new SqlParameter
			{
				ParameterName = "@BR_D2",
				Value = NewOrEdit,
				DbType = DbType.Int32
			};
			SqlParameter d3Parameter = new SqlParameter
			{
				ParameterName = "@BR_D3",
				Value = company_will_active,
				DbType = DbType.Int32
			};
			// Output string parameters need a Size; with 100, longer text written by the procedure
			// is cut to 100 characters.
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retCalcObject",
				Direction = ParameterDirection.Output,
				DbType = DbType.String,
				Size = 100
			};
			string procedureName = "dbo.CompanyCommandInDb";
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(companyParameter);
						sqlCommand.Parameters.Add(holderParameter);
						sqlCommand.Parameters.Add(p1Parameter);
						sqlCommand.Parameters.Add(p2Parameter);
						sqlCommand.Parameters.Add(p3Parameter);
						sqlCommand.Parameters.Add(e1Parameter);
						sqlCommand.Parameters.Add(e2Parameter);
						sqlCommand.Parameters.Add(e3Parameter);
						sqlCommand.Parameters.Add(t1Parameter);
						sqlCommand.Parameters.Add(t2Parameter);
						sqlCommand.Parameters.Add(t3Parameter);
						sqlCommand.Parameters.Add(d1Parameter);
						sqlCommand.Parameters.Add(d2Parameter);
						sqlCommand.Parameters.Add(d3Parameter);
						sqlCommand.Parameters.Add(resultParameter);
						// The ExecuteNonQuery count is discarded here; a NULL output becomes an
						// empty string through DBNull's ToString.
						sqlCommand.ExecuteNonQuery();
						result = sqlCommand.Parameters["@retCalcObject"].Value.ToString();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return result;
		}

		internal int InternalSetLockedOrFreeObject(int LockedOrFreeObject, string CurrentSessionStr, string CurrentDocumentNo, string CurrentRowNo, string UserId, string CurrentCompanyId, string CurrentFinanceYear, string TableNameStr, string FieldValue1, string FieldValue2, string FieldValue3)
		{
			int result = 0;
			// A missing or zero row number becomes -1 before the call, so both mean the same to
			// the procedure. This parse runs outside the try, so a non-numeric row number throws
			// FormatException to the caller.
			if (string.IsNullOrEmpty(CurrentRowNo))
			{
				CurrentRowNo = "-1";
			}
			else if (int.Parse(CurrentRowNo) == 0)
			{
				CurrentRowNo = "-1";
			}
			// LockedOrFreeObject is passed through unchanged; its values are interpreted by the
			// procedure.
			SqlParameter lockOrUnlockParameter = new SqlParameter
			{
				ParameterName = "@BR_HAVETOLOCKORUNLOCL",
				Value = LockedOrFreeObject,
				DbType = DbType.Int32
			};
			SqlParameter userCodeParameter = new SqlParameter
			{
				ParameterName = "@BR_UCODE",
				Value = UserId,
				DbType = DbType.String
			};
			SqlParameter companyParameter = new SqlParameter
			{
				ParameterName = "@BR_COMPANY",
				Value = CurrentCompanyId,
				DbType = DbType.String
			};
			SqlParameter financeParameter = new SqlParameter
			{
				ParameterName = "@BR_FINANCE",
				Value = CurrentFinanceYear,
				DbType = DbType.String
			};
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retCalcObject",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int32
			};
			string procedureName;
			if (!string.IsNullOrEmpty(CurrentSessionStr))
			{
				procedureName = "dbo.SetLockedDocObjectDb";
			}
			else
			{
				procedureName = "dbo.SetLockedObjectDbRecord";
			}
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						// Tested the same way as the procedure name above, so the parameter set
						// always belongs to the chosen procedure.
						if (!string.IsNullOrEmpty(CurrentSessionStr))
						{
							SqlParameter documentNoParameter = new SqlParameter
							{
								ParameterName = "@BR_DOCNO",
								Value = CurrentDocumentNo,
								DbType = DbType.String
							};
							SqlParameter rowNoParameter = new SqlParameter
							{
								ParameterName = "@BR_DDROWNO",
								Value = int.Parse(CurrentRowNo),
								DbType = DbType.Int32
							};
							SqlParameter sessionParameter = new SqlParameter
							{
								ParameterName = "@BR_SESION",
								Value = CurrentSessionStr,
								DbType = DbType.String
							};
							// Each branch adds only the parameters its procedure takes: the
							// document branch leaves out table and key values, the record branch
							// leaves out document, row and session.
							sqlCommand.Parameters.Add(lockOrUnlockParameter);
							sqlCommand.Parameters.Add(sessionParameter);
							sqlCommand.Parameters.Add(companyParameter);
							sqlCommand.Parameters.Add(financeParameter);
							sqlCommand.Parameters.Add(documentNoParameter);
							sqlCommand.Parameters.Add(rowNoParameter);
							sqlCommand.Parameters.Add(userCodeParameter);
							sqlCommand.Parameters.Add(resultParameter);
						}
						else
						{
							SqlParameter tableNameParameter = new SqlParameter
							{
								ParameterName = "@TABLENAMEStr",
								Value = TableNameStr,
								DbType = DbType.String
							};
							SqlParameter field1Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr",
								Value = FieldValue1,
								DbType = DbType.String
							};
							SqlParameter field2Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr1",
								Value = FieldValue2,
								DbType = DbType.String
							};
							SqlParameter field3Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr2",
								Value = FieldValue3,
								DbType = DbType.String
							};
							sqlCommand.Parameters.Add(lockOrUnlockParameter);
							sqlCommand.Parameters.Add(companyParameter);
							sqlCommand.Parameters.Add(financeParameter);
							sqlCommand.Parameters.Add(userCodeParameter);
							sqlCommand.Parameters.Add(tableNameParameter);
							sqlCommand.Parameters.Add(field1Parameter);
							sqlCommand.Parameters.Add(field2Parameter);
							sqlCommand.Parameters.Add(field3Parameter);
							sqlCommand.Parameters.Add(resultParameter);
						}
						result = sqlCommand.ExecuteNonQuery();
						result = int.Parse(sqlCommand.Parameters["@retCalcObject"].Value.ToString());
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Reads the lock state through a scalar SQL function instead of a procedure, with the same
		/// session-based choice between document and record locks as InternalSetLockedOrFreeObject,
		/// and returns the function's value as int.
		/// </summary>
		internal int InternalIsLockedObjectOrNot(string CurrentSessionStr, string CurrentDocumentNo, string CurrentRowNo, string UserId, string CurrentCompanyId, string CurrentFinanceYear, string TableNameStr, string FieldValue1, string FieldValue2, string FieldValue3)
		{
			string lockStatus = "0";
			if (string.IsNullOrEmpty(CurrentRowNo))
			{
				CurrentRowNo = "-1";
			}
			else if (int.Parse(CurrentRowNo) == 0)
			{
				CurrentRowNo = "-1";
			}
			SqlParameter userCodeParameter = new SqlParameter
			{
				ParameterName = "@BR_UCODE",
				Value = UserId,
				DbType = DbType.String
			};
			SqlParameter companyParameter = new SqlParameter
			{
				ParameterName = "@BR_COMPANY",
				Value = CurrentCompanyId,
				DbType = DbType.String
			};
			SqlParameter financeParameter = new SqlParameter
			{
				ParameterName = "@BR_FINANCE",
				Value = CurrentFinanceYear,
				DbType = DbType.String
			};
			string commandText;
			// With CommandType.Text the placeholders in the SELECT must match the parameter names
			// exactly; this branch names the session @BR_SESIONID, not @BR_SESION as in the
			// procedure call.
			if (!string.IsNullOrEmpty(CurrentSessionStr))
			{
				commandText = "Select dbo.getStatusOfLockDocObjectDB(@BR_SESIONID,@BR_COMPANY,@BR_FINANCE,@BR_DOCNO,@BR_DDROWNO,@BR_UCODE)  As IsRowOrDocLocked ";
			}
			else
			{
				commandText = "Select dbo.getStatusOfLockObject(@BR_COMPANY,@BR_FINANCE,@BR_UCODE,@TABLENAMEStr,@InIdFieldNameStr,@InIdFieldNameStr1,@InIdFieldNameStr2)  As IsRowOrDocLocked ";
			}
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(commandText, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.Text;
						// Same test as for the command text, so the parameters added always match
						// the placeholders in the chosen SELECT.
						if (!string.IsNullOrEmpty(CurrentSessionStr))
						{
							SqlParameter documentNoParameter = new SqlParameter
							{
								ParameterName = "@BR_DOCNO",
								Value = CurrentDocumentNo,
								DbType = DbType.String
							};
							SqlParameter rowNoParameter = new SqlParameter
							{
								ParameterName = "@BR_DDROWNO",
								Value = int.Parse(CurrentRowNo),
								DbType = DbType.Int32
							};
							SqlParameter sessionParameter = new SqlParameter
							{
								ParameterName = "@BR_SESIONID",
								Value = CurrentSessionStr,
								DbType = DbType.String
							};
							sqlCommand.Parameters.Add(sessionParameter);
							sqlCommand.Parameters.Add(companyParameter);
							sqlCommand.Parameters.Add(financeParameter);
							sqlCommand.Parameters.Add(documentNoParameter);
							sqlCommand.Parameters.Add(rowNoParameter);
							sqlCommand.Parameters.Add(userCodeParameter);
						}
						else
						{
							SqlParameter tableNameParameter = new SqlParameter
							{
								ParameterName = "@TABLENAMEStr",
								Value = TableNameStr,
								DbType = DbType.String
							};
							SqlParameter field1Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr",
								Value = FieldValue1,
								DbType = DbType.String
							};
							SqlParameter field2Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr1",
								Value = FieldValue2,
								DbType = DbType.String
							};
							SqlParameter field3Parameter = new SqlParameter
							{
								ParameterName = "@InIdFieldNameStr2",
								Value = FieldValue3,
								DbType = DbType.String
							};
							sqlCommand.Parameters.Add(companyParameter);
							sqlCommand.Parameters.Add(financeParameter);
							sqlCommand.Parameters.Add(userCodeParameter);
							sqlCommand.Parameters.Add(tableNameParameter);
							sqlCommand.Parameters.Add(field1Parameter);
							sqlCommand.Parameters.Add(field2Parameter);
							sqlCommand.Parameters.Add(field3Parameter);
						}
						// The function's value must arrive as a string; NULL or any other type
						// makes the cast throw, the empty catch hides it, and lockStatus keeps 0.
						// Connection and query errors are hidden the same way.
						lockStatus = (string)sqlCommand.ExecuteScalar();
					}
					catch
					{
					}
				}
			}
			// Parsing runs after the catch, so a returned string that is not an integer throws
			// FormatException to the caller.
			return int.Parse(lockStatus);
		}

		/// <summary>
		/// Calls dbo.IsUserAuthenticatedAcc with the HTTP session value and returns the string
		/// output only when the int output is 1; any other flag, or any exception, gives the empty
		/// string. It uses a local connection, not the cnn field.
		/// </summary>
		internal string GetLastActiveSession(string CurrenthttpSession)
		{
			string result = "";
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESSION",
				Value = CurrenthttpSession,
				DbType = DbType.String
			};
			// Size 50 caps the returned session text at 50 characters.
			SqlParameter resultParameter = new SqlParameter
			{
				ParameterName = "@retResultValue",
				Direction = ParameterDirection.Output,
				DbType = DbType.String,
				Size = 50
			};
			SqlParameter intResultParameter = new SqlParameter
			{
				ParameterName = "@retIntResultValue",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int32
			};
			string cmdText = "dbo.IsUserAuthenticatedAcc";
			using (SqlConnection sqlConnection = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(cmdText, sqlConnection))
				{
					try
					{
						sqlConnection.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(resultParameter);
						sqlCommand.Parameters.Add(intResultParameter);
						sqlCommand.ExecuteNonQuery();
						// The int output acts as the flag; a NULL flag prints as empty text,
						// int.Parse throws, and the catch returns the empty string.
						if (int.Parse(sqlCommand.Parameters["@retIntResultValue"].Value.ToString()) == 1)
						{
							result = sqlCommand.Parameters["@retResultValue"].Value.ToString();
						}
						sqlConnection.Close();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
						return "";
					}
				}
			}
			return result;
		}

		internal string ExecuteAccSPWithParametersAndReturnString(string commandText, params string[] parameters)
		{
			long rowsAffected = 0L;
			string result = string.Empty;
			string outputParameterName = string.Empty;
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(commandText, this.cnn))
				{
					try
					{
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						if (parameters != null && parameters.Length > 0)
						{
							// An array whose length is not a multiple of four makes the last group
							// read past its end; the IndexOutOfRangeException lands in the outer
							// catch and nothing is executed.
							for (int i = 0; i <= parameters.Length - 1; i += 4)
							{
								// The second element is the DbType's numeric value, not its name:
								// 11 is Int32, 12 Int64, 16 String.
								SqlParameter sqlParameter = new SqlParameter
								{
									ParameterName = "@" + parameters[i],
									DbType = (DbType)int.Parse(parameters[i + 1])
								};
								// OUT must be upper case; out or Out falls through and is treated
								// as an input value.
								if (parameters[i + 2] == "OUT")
								{
									sqlParameter.Direction = ParameterDirection.Output;
									// Only the name of the last OUT group is kept, so with several
									// outputs only the last one is returned.
									outputParameterName = "@" + parameters[i];
									if (sqlParameter.DbType == DbType.String)
									{
										sqlParameter.Size = int.Parse(parameters[i + 3]);
									}
								}
								else if (parameters[i + 3] == null || parameters[i + 3].ToLower() == "null")
								{
									// The text null in any letter case, or a null array element,
									// becomes DBNull.Value.
									sqlParameter.Value = DBNull.Value;
								}
								else
								{
									// Only the types listed get a converted value; any other type,
									// such as Decimal (7) or DateTime (6), leaves Value unset. A
									// parse failure goes to the outer catch.
									switch (sqlParameter.DbType)
									{
									case DbType.String:
										sqlParameter.Value = parameters[i + 3];
										break;
									case DbType.Int32:
										sqlParameter.Value = int.Parse(parameters[i + 3]);
										break;
									case DbType.Int64:
										sqlParameter.Value = long.Parse(parameters[i + 3]);
										break;
									case DbType.Boolean:
										sqlParameter.Value = bool.Parse(parameters[i + 3]);
										break;
									case DbType.Byte:
										sqlParameter.Value = byte.Parse(parameters[i + 3]);
										break;
									case DbType.Date:
										sqlParameter.Value = DateTime.Parse(parameters[i + 3]);
										break;
									case DbType.DateTime2:
										sqlParameter.Value = DateTime.Parse(parameters[i + 3]);
										break;
									case DbType.Guid:
										sqlParameter.Value = Guid.Parse(parameters[i + 3]);
										break;
									}
								}
								if (sqlParameter == null)
								{
									throw new Exception("Not support parameter type");
								}
								sqlCommand.Parameters.Add(sqlParameter);
							}
						}
						// The inner try separates execution errors from parameter-building errors,
						// but both only print to the console and leave result empty.
						try
						{
							this.cnn.Open();
							sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
							sqlCommand.CommandType = CommandType.StoredProcedure;

							rowsAffected = sqlCommand.ExecuteNonQuery();
							if (!string.IsNullOrEmpty(outputParameterName))
							{
								result = sqlCommand.Parameters[outputParameterName].Value.ToString();
							}
							else
							{
								result = rowsAffected.ToString();
							}
						}
						catch (Exception ex)
						{
							Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
							Console.WriteLine("Lock  Message: {0}", ex.Message);
						}
					}
					catch (Exception ex2)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex2.GetType());
						Console.WriteLine("Lock  Message: {0}", ex2.Message);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same four-part string encoding as ExecuteAccSPWithParametersAndReturnString but
		/// returns the first result set as a DataTable. Output values are not read back, so OUT
		/// groups only declare parameters. Any error returns the table as it stood, usually empty.
		/// </summary>
		internal DataTable ExecuteAccStoredProcedureWithStringParameters(string commandText, params string[] parameters)
		{
			DataTable dataTable = new DataTable();
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(commandText, this.cnn))
				{
					try
					{
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						if (parameters != null && parameters.Length > 0)
						{
							for (int i = 0; i <= parameters.Length - 1; i += 4)
							{
								SqlParameter sqlParameter = new SqlParameter
								{
									ParameterName = "@" + parameters[i],
									DbType = (DbType)int.Parse(parameters[i + 1])
								};
								if (parameters[i + 2] == "OUT")
								{
									sqlParameter.Direction = ParameterDirection.Output;
									if (sqlParameter.DbType == DbType.String)
									{
										sqlParameter.Size = int.Parse(parameters[i + 3]);
									}
								}
								else if (parameters[i + 3] == null || parameters[i + 3].ToLower() == "null")
								{
									sqlParameter.Value = DBNull.Value;
								}
								else
								{
									switch (sqlParameter.DbType)
									{
									case DbType.String:
										sqlParameter.Value = parameters[i + 3];
										break;
									case DbType.Int32:
										sqlParameter.Value = int.Parse(parameters[i + 3]);
										break;
									case DbType.Int64:
										sqlParameter.Value = long.Parse(parameters[i + 3]);
										break;
									case DbType.Boolean:
										sqlParameter.Value = bool.Parse(parameters[i + 3]);
										break;
									case DbType.Byte:
										sqlParameter.Value = byte.Parse(parameters[i + 3]);
										break;
									case DbType.Date:
										sqlParameter.Value = DateTime.Parse(parameters[i + 3]);
										break;
									case DbType.DateTime2:
										sqlParameter.Value = DateTime.Parse(parameters[i + 3]);
										break;
									case DbType.Guid:
										sqlParameter.Value = Guid.Parse(parameters[i + 3]);
										break;
									}
								}
								if (sqlParameter == null)
								{
									throw new Exception("Not support parameter type");
								}
								sqlCommand.Parameters.Add(sqlParameter);
							}
						}
						// The connection opens only after all parameters are built, so a malformed
						// array fails before any round trip to the server.
						this.cnn.Open();
						using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
						{
							if (sqlDataReader.HasRows)
							{
								dataTable.Load(sqlDataReader);
							}

							if (!sqlDataReader.IsClosed)
							{
								sqlDataReader.Close();
							}
						}
						this.cnn.Close();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Runs a stored procedure with caller-built SqlParameter objects and returns its first
		/// result set. A non-SqlParameter argument throws, and the catch turns that into an empty
		/// table. Output values are written to the caller's parameter objects once the reader has
		/// been closed.
		/// </summary>
		internal DataTable ExecuteAccStoredProcedureList(string commandText, params object[] parameters)
		{
			DataTable dataTable = new DataTable();
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(commandText, this.cnn))
				{
					try
					{
						this.cnn.Open();
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						if (parameters != null && parameters.Length > 0)
						{
							for (int i = 0; i <= parameters.Length - 1; i++)
							{
								SqlParameter sqlParameter = parameters[i] as SqlParameter;
								if (sqlParameter == null)
								{
									throw new Exception("Not support parameter type");
								}
								sqlCommand.Parameters.Add(sqlParameter);
							}
						}

						using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
						{
							if (sqlDataReader.HasRows)
							{
								dataTable.Load(sqlDataReader);
							}

							if (!sqlDataReader.IsClosed)
							{
								sqlDataReader.Close();
							}
						}
						this.cnn.Close();
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return dataTable;
		}

        /// <summary>
        /// Adds, removes or replaces one link between a customer and a role, or between a
        /// permission record and a role, described by six fields split on ::BR::. Fields: action,
        /// lookup mode, customer or permission id or GUID, role id, new role id, new customer or
        /// permission id. Example: Insert::BR::Number::BR::12::BR::3::BR::0::BR::0 links customer
        /// 12 to role 3. Returns 1 on success and -1 on any failure, including fewer than six
        /// fields.
        /// </summary>
        internal int InsertUpdateDeleteMappingItems(string StringParameters, string objName)
        {
            int retResulte = 1;

            using (DataContext dc = new DataContext(connStr()))
            {
                try
                {
                    // Splitting with StringSplitOptions.None keeps empty fields, so positions stay
                    // fixed even when a field is blank.
                    string IUDDoing = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[0];
                    string customerOrPermissionIdOrGuid = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[1];
                    string CustomerGuidOrId = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[2];
                    string idForRoleMapping = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[3];
                    string newidForRoleMapping = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[4];
                    string newidForCustomerMapping = StringParameters.Split(new string[] { "::BR::" }, StringSplitOptions.None)[5];

                    // Either the mapping name or the entity name selects each of the two mapping
                    // kinds; any other objName gives -1.
                    if (objName == "Customer_CustomerRole_Mapping" || objName == "CustomerRole")
                    {
                        Customer uCustomer = new Customer();
                        // Number looks the customer up by Id, NeddToFind by CustomerGuid. Single
                        // throws when nothing matches, and the catch turns that into -1. Any other
                        // mode leaves the new, unsaved Customer with Id 0, so nothing is changed
                        // and the method still returns 1.
                        if (customerOrPermissionIdOrGuid == "Number")
                        {
                            uCustomer = dc.Customers.Single(u => u.Id == int.Parse(CustomerGuidOrId));
                        }
                        else if (customerOrPermissionIdOrGuid == "NeddToFind")
                        {
                            uCustomer = dc.Customers.Single(u => u.CustomerGuid == Guid.Parse(CustomerGuidOrId));
                        }

                        CustomerRole uCustomerRole = new CustomerRole();
                        uCustomerRole = dc.CustomerRoles.Single(u => u.Id == int.Parse(idForRoleMapping));

                        if (uCustomer != null && uCustomerRole != null && uCustomer.Id > 0 && uCustomerRole.Id > 0)
                        {
                            Customer_CustomerRole_Mapping cuCustomer_CustomerRole_Mapping = new Customer_CustomerRole_Mapping();
                            // The action is compared in lower case, so Insert, INSERT and insert
                            // act alike; an unknown action changes nothing and returns 1.
                            if (IUDDoing.ToLower() == "insert")
                            {                                
                                cuCustomer_CustomerRole_Mapping.Customer_Id = uCustomer.Id;
                                cuCustomer_CustomerRole_Mapping.CustomerRole_Id = uCustomerRole.Id;
                                dc.Customer_CustomerRole_Mappings.InsertOnSubmit(cuCustomer_CustomerRole_Mapping);
                            }
                            else if (IUDDoing.ToLower() == "delete")
                            {
                                cuCustomer_CustomerRole_Mapping = dc.Customer_CustomerRole_Mappings.Single(u => u.CustomerRole_Id == uCustomerRole.Id && u.Customer_Id == uCustomer.Id);
                                dc.Customer_CustomerRole_Mappings.DeleteOnSubmit(cuCustomer_CustomerRole_Mapping);
                            }
                            else if (IUDDoing.ToLower() == "update")
                            {
                                Customer newuCustomer = new Customer();
                                newuCustomer = dc.Customers.Single(u => u.Id == int.Parse(newidForCustomerMapping));

                                if (newuCustomer != null && newuCustomer.Id > 0)
                                {
                                    CustomerRole newuCustomerRole = new CustomerRole();
                                    newuCustomerRole = dc.CustomerRoles.Single(u => u.Id == int.Parse(newidForRoleMapping)); ;

                                    if (newuCustomerRole != null && newuCustomerRole.Id > 0)
                                    {
                                        // Update is done as two recursive calls with their own
                                        // strings and contexts: delete the old pair, then insert
                                        // the new one. Each call submits on its own, so the delete
                                        // is saved before the insert runs, and the ||
                                        // short-circuit skips the insert when the delete does not
                                        // return 1.
                                        string deletingOne = "Delete::BR::Number::BR::" + uCustomer.Id + "::BR::" + uCustomerRole.Id + "::BR::0::BR::0";
                                        string insertingOne = "Insert::BR::Number::BR::" + newuCustomer.Id + "::BR::" + newuCustomerRole.Id + "::BR::0::BR::0";

                                        if (InsertUpdateDeleteMappingItems(deletingOne, objName) != 1 || InsertUpdateDeleteMappingItems(insertingOne, objName) != 1)
                                        {
                                            retResulte = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (objName == "PermissionRecord_Role_Mapping" || objName == "PermissionRecord")
                    {
                        PermissionRecord pPermissionRecord = new PermissionRecord();
                        if (customerOrPermissionIdOrGuid == "Number")
                        {
                            // Permission records can only be found by Id; with any other mode the
                            // new, unsaved record keeps Id 0 and nothing is changed.
                            pPermissionRecord = dc.PermissionRecords.Single(u => u.Id == int.Parse(CustomerGuidOrId));
                        }

                        CustomerRole pCustomerRole = new CustomerRole();
                        pCustomerRole = dc.CustomerRoles.Single(u => u.Id == int.Parse(idForRoleMapping));

                        if (pPermissionRecord != null && pCustomerRole != null && pPermissionRecord.Id > 0 && pCustomerRole.Id > 0)
                        {
                            PermissionRecord_Role_Mapping cPermissionRecord_Role_Mapping = new PermissionRecord_Role_Mapping();
                            if (IUDDoing.ToLower() == "insert")
                            {
                                cPermissionRecord_Role_Mapping.PermissionRecord_Id = pPermissionRecord.Id;
                                cPermissionRecord_Role_Mapping.CustomerRole_Id = pCustomerRole.Id;
                                dc.PermissionRecord_Role_Mappings.InsertOnSubmit(cPermissionRecord_Role_Mapping);
                            }
                            else if (IUDDoing.ToLower() == "delete")
                            {
                                cPermissionRecord_Role_Mapping = dc.PermissionRecord_Role_Mappings.Single(u => u.CustomerRole_Id == pCustomerRole.Id && u.PermissionRecord_Id == pPermissionRecord.Id);
                                dc.PermissionRecord_Role_Mappings.DeleteOnSubmit(cPermissionRecord_Role_Mapping);
                            }
                            else if (IUDDoing.ToLower() == "update")
                            {
                                PermissionRecord newpPermissionRecord = new PermissionRecord();
                                // For permissions the sixth field carries the new permission
                                // record id, read here from newidForCustomerMapping.
                                newpPermissionRecord = dc.PermissionRecords.Single(u => u.Id == int.Parse(newidForCustomerMapping));

                                if (newpPermissionRecord != null && newpPermissionRecord.Id > 0)
                                {
                                    CustomerRole newpCustomerRole = new CustomerRole();
                                    newpCustomerRole = dc.CustomerRoles.Single(u => u.Id == int.Parse(newidForRoleMapping));

                                    if (newpCustomerRole != null && newpCustomerRole.Id > 0)
                                    {
                                        string deletingOne = "Delete::BR::Number::BR::" + pPermissionRecord.Id + "::BR::" + pCustomerRole.Id + "::BR::0::BR::0";
                                        string insertingOne = "Insert::BR::Number::BR::" + newpPermissionRecord.Id + "::BR::" + newpCustomerRole.Id + "::BR::0::BR::0";

                                        if (InsertUpdateDeleteMappingItems(deletingOne, objName) != 1 || InsertUpdateDeleteMappingItems(insertingOne, objName) != 1)
                                        {
                                            retResulte = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        retResulte = -1;
                    }

                    // Changes are submitted once, at the end, and only while the result is still
                    // 1.
                    if (retResulte == 1)
                    {
                        dc.SubmitChanges();
                    }
                }
                catch
                {
                    retResulte = -1;
                }
            }

            return retResulte;
        }

		/// <summary>
		/// Inserts one entity given as JSON: objName picks the type and table,
		/// ToListLinq.StringToClassWithJSONNet turns itemRow into that type, and SubmitChanges
		/// writes it. Returns 1 after a submit, 0 for an unknown objName with nothing written, and
		/// -1 for any exception from conversion or the database.
		/// </summary>
		internal int InsertIntoTableByLinQ(string itemRow, string objName)
		{
			int result = 1;
			using (DataContext dataContext = new DataContext(this.connStr()))
			{
				try
				{
					// objName must match a case label exactly, letter case included.
					switch (objName)
					{
					case "ScheduleTask":
						{
							ScheduleTask scheduleTask = new ScheduleTask();
							scheduleTask = ToListLinq.StringToClassWithJSONNet<ScheduleTask>(itemRow);
							dataContext.ScheduleTasks.InsertOnSubmit(scheduleTask);
							break;
						}
					case "Address":
						{
							Address address = new Address();
							address = ToListLinq.StringToClassWithJSONNet<Address>(itemRow);
							dataContext.Addresses.InsertOnSubmit(address);
							break;
						}
					case "AclRecord":
						{
							AclRecord aclRecord = new AclRecord();
							aclRecord = ToListLinq.StringToClassWithJSONNet<AclRecord>(itemRow);
							dataContext.AclRecords.InsertOnSubmit(aclRecord);
							break;
						}
					case "ActivityLog":
						{
							ActivityLog activityLog = new ActivityLog();
							activityLog = ToListLinq.StringToClassWithJSONNet<ActivityLog>(itemRow);
							dataContext.ActivityLogs.InsertOnSubmit(activityLog);
							break;
						}
					case "ActivityLogType":
						{
							ActivityLogType activityLogType = new ActivityLogType();
							activityLogType = ToListLinq.StringToClassWithJSONNet<ActivityLogType>(itemRow);
							dataContext.ActivityLogTypes.InsertOnSubmit(activityLogType);
							break;
						}
					case "AddressAttribute":
						{
							AddressAttribute addressAttribute = new AddressAttribute();
							addressAttribute = ToListLinq.StringToClassWithJSONNet<AddressAttribute>(itemRow);
							dataContext.AddressAttributes.InsertOnSubmit(addressAttribute);
							break;
						}
					case "AddressAttributeValue":
						{
							AddressAttributeValue addressAttributeValue = new AddressAttributeValue();
							addressAttributeValue = ToListLinq.StringToClassWithJSONNet<AddressAttributeValue>(itemRow);
							dataContext.AddressAttributeValues.InsertOnSubmit(addressAttributeValue);
							break;
						}
					case "Country":
						{
							Country country = new Country();
							country = ToListLinq.StringToClassWithJSONNet<Country>(itemRow);
							dataContext.Countries.InsertOnSubmit(country);
							break;
						}
					case "City":
						{
							City city = new City();
							city = ToListLinq.StringToClassWithJSONNet<City>(itemRow);
							dataContext.Cities.InsertOnSubmit(city);
							break;
						}
					case "CustomerAttribute":
						{
							CustomerAttribute customerAttribute = new CustomerAttribute();
							customerAttribute = ToListLinq.StringToClassWithJSONNet<CustomerAttribute>(itemRow);
							dataContext.CustomerAttributes.InsertOnSubmit(customerAttribute);
							break;
						}
					case "CustomerAttributeValue":
						{
							CustomerAttributeValue customerAttributeValue = new CustomerAttributeValue();
							customerAttributeValue = ToListLinq.StringToClassWithJSONNet<CustomerAttributeValue>(itemRow);
							dataContext.CustomerAttributeValues.InsertOnSubmit(customerAttributeValue);
							break;
						}
					case "CustomerInfo":
						{
							CustomerInfo customerInfo = new CustomerInfo();
							customerInfo = ToListLinq.StringToClassWithJSONNet<CustomerInfo>(itemRow);
							dataContext.CustomerInfos.InsertOnSubmit(customerInfo);
							break;
						}
					case "CustomerRole":
						{
							CustomerRole customerRole = new CustomerRole();
							customerRole = ToListLinq.StringToClassWithJSONNet<CustomerRole>(itemRow);
							dataContext.CustomerRoles.InsertOnSubmit(customerRole);
							break;
						}
					case "Customer":
						{
							Customer customer = new Customer();
							customer = ToListLinq.StringToClassWithJSONNet<Customer>(itemRow);
							dataContext.Customers.InsertOnSubmit(customer);
							break;
						}
					case "EmailAccount":
						{
							EmailAccount emailAccount = new EmailAccount();
							emailAccount = ToListLinq.StringToClassWithJSONNet<EmailAccount>(itemRow);
							dataContext.EmailAccounts.InsertOnSubmit(emailAccount);
							break;
						}
					case "ExternalAuthenticationRecord":
						{
							ExternalAuthenticationRecord externalAuthenticationRecord = new ExternalAuthenticationRecord();
							externalAuthenticationRecord = ToListLinq.StringToClassWithJSONNet<ExternalAuthenticationRecord>(itemRow);
							dataContext.ExternalAuthenticationRecords.InsertOnSubmit(externalAuthenticationRecord);
							break;
						}
					case "GenericAttribute":
						{
							GenericAttribute genericAttribute = new GenericAttribute();
							genericAttribute = ToListLinq.StringToClassWithJSONNet<GenericAttribute>(itemRow);
							dataContext.GenericAttributes.InsertOnSubmit(genericAttribute);
							break;
						}
					case "Language":
						{
							Language language = new Language();
							language = ToListLinq.StringToClassWithJSONNet<Language>(itemRow);
							dataContext.Languages.InsertOnSubmit(language);
							break;
						}
					case "LocaleStringResource":
						{
							LocaleStringResource localeStringResource = new LocaleStringResource();
							localeStringResource = ToListLinq.StringToClassWithJSONNet<LocaleStringResource>(itemRow);
							dataContext.LocaleStringResources.InsertOnSubmit(localeStringResource);
							break;
						}
					case "LocalizedProperty":
						{
							LocalizedProperty localizedProperty = new LocalizedProperty();
							localizedProperty = ToListLinq.StringToClassWithJSONNet<LocalizedProperty>(itemRow);
							dataContext.LocalizedProperties.InsertOnSubmit(localizedProperty);
							break;
						}
					case "Log":
						{
							Log log = new Log();
							log = ToListLinq.StringToClassWithJSONNet<Log>(itemRow);
							dataContext.Logs.InsertOnSubmit(log);
							break;
						}
					case "MeasureDimension":
						{
							MeasureDimension measureDimension = new MeasureDimension();
							measureDimension = ToListLinq.StringToClassWithJSONNet<MeasureDimension>(itemRow);
							dataContext.MeasureDimensions.InsertOnSubmit(measureDimension);
							break;
						}
					case "MeasureWeight":
						{
							MeasureWeight measureWeight = new MeasureWeight();
							measureWeight = ToListLinq.StringToClassWithJSONNet<MeasureWeight>(itemRow);
							dataContext.MeasureWeights.InsertOnSubmit(measureWeight);
							break;
						}
					case "MessageTemplate":
						{
							MessageTemplate messageTemplate = new MessageTemplate();
							messageTemplate = ToListLinq.StringToClassWithJSONNet<MessageTemplate>(itemRow);
							dataContext.MessageTemplates.InsertOnSubmit(messageTemplate);
							break;
						}
					case "PermissionRecord":
						{
							PermissionRecord permissionRecord = new PermissionRecord();
							permissionRecord = ToListLinq.StringToClassWithJSONNet<PermissionRecord>(itemRow);
							dataContext.PermissionRecords.InsertOnSubmit(permissionRecord);
							break;
						}
					case "Picture":
						{
							Picture picture = new Picture();
							picture = ToListLinq.StringToClassWithJSONNet<Picture>(itemRow);
							dataContext.Pictures.InsertOnSubmit(picture);
							break;
						}
					case "PollAnswer":
						{
							PollAnswer pollAnswer = new PollAnswer();
							pollAnswer = ToListLinq.StringToClassWithJSONNet<PollAnswer>(itemRow);
							dataContext.PollAnswers.InsertOnSubmit(pollAnswer);
							break;
						}
					case "Poll":
						{
							Poll poll = new Poll();
							poll = ToListLinq.StringToClassWithJSONNet<Poll>(itemRow);
							dataContext.Polls.InsertOnSubmit(poll);
							break;
						}
					case "PollVotingRecord":
						{
							PollVotingRecord pollVotingRecord = new PollVotingRecord();
							pollVotingRecord = ToListLinq.StringToClassWithJSONNet<PollVotingRecord>(itemRow);
							dataContext.PollVotingRecords.InsertOnSubmit(pollVotingRecord);
							break;
						}
					case "QueuedEmail":
						{
							QueuedEmail queuedEmail = new QueuedEmail();
							queuedEmail = ToListLinq.StringToClassWithJSONNet<QueuedEmail>(itemRow);
							dataContext.QueuedEmails.InsertOnSubmit(queuedEmail);
							break;
						}
					case "SearchTerm":
						{
							SearchTerm searchTerm = new SearchTerm();
							searchTerm = ToListLinq.StringToClassWithJSONNet<SearchTerm>(itemRow);
							dataContext.SearchTerms.InsertOnSubmit(searchTerm);
							break;
						}
					case "Setting":
						{
							Setting setting = new Setting();
							setting = ToListLinq.StringToClassWithJSONNet<Setting>(itemRow);
							dataContext.Settings.InsertOnSubmit(setting);
							break;
						}
					case "StateProvince":
						{
							StateProvince stateProvince = new StateProvince();
							stateProvince = ToListLinq.StringToClassWithJSONNet<StateProvince>(itemRow);
							dataContext.StateProvinces.InsertOnSubmit(stateProvince);
							break;
						}
					case "StoreMapping":
						{
							StoreMapping storeMapping = new StoreMapping();
							storeMapping = ToListLinq.StringToClassWithJSONNet<StoreMapping>(itemRow);
							dataContext.StoreMappings.InsertOnSubmit(storeMapping);
							break;
						}
					case "Store":
						{
							Store store = new Store();
							store = ToListLinq.StringToClassWithJSONNet<Store>(itemRow);
							dataContext.Stores.InsertOnSubmit(store);
							break;
						}
					case "Topic":
						{
							Topic topic = new Topic();
							topic = ToListLinq.StringToClassWithJSONNet<Topic>(itemRow);
							dataContext.Topics.InsertOnSubmit(topic);
							break;
						}
					case "TopicTemplate":
						{
							TopicTemplate topicTemplate = new TopicTemplate();
							topicTemplate = ToListLinq.StringToClassWithJSONNet<TopicTemplate>(itemRow);
							dataContext.TopicTemplates.InsertOnSubmit(topicTemplate);
							break;
						}
					case "UrlRecord":
						{
							UrlRecord urlRecord = new UrlRecord();
							urlRecord = ToListLinq.StringToClassWithJSONNet<UrlRecord>(itemRow);
							dataContext.UrlRecords.InsertOnSubmit(urlRecord);
							break;
						}
					default:
						result = 0;
						break;
					}
					// The default case clears result, so an unknown name never reaches
					// SubmitChanges.
					if (result == 1)
					{
						dataContext.SubmitChanges();
					}
				}
				catch (Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		internal SqlParameter ConvertStringToSqlParameter(string spstr)
		{
			SqlParameter sqlParameter = new SqlParameter();
			try
			{
				string parameterName = spstr.Split(new string[]
				{
					":BR:"
				}, StringSplitOptions.None)[0];
				string valueType = spstr.Split(new string[]
				{
					":BR:"
				}, StringSplitOptions.None)[1];
				string valueText = spstr.Split(new string[]
				{
					":BR:"
				}, StringSplitOptions.None)[2];
				string direction = spstr.Split(new string[]
				{
					":BR:"
				}, StringSplitOptions.None)[3];
				string dbTypeStr = spstr.Split(new string[]
				{
					":BR:"
				}, StringSplitOptions.None)[4];
				sqlParameter.ParameterName = parameterName;
				sqlParameter.DbType = this.ConvertStringToDbType(dbTypeStr);
				// output in any letter case makes an output parameter with no value; otherwise the
				// text null in any case becomes DBNull.
				if (direction.ToLower() == "output")
				{
					sqlParameter.Direction = ParameterDirection.Output;
				}
				else if (valueText.ToLower() == "null")
				{
					sqlParameter.Value = DBNull.Value;
				}
				else
				{
					// Only the types listed get a value; a DbType text that ConvertStringToDbType
					// maps to AnsiString, Object, Time, Xml or another unlisted type leaves Value
					// unset. Numbers and dates are parsed with the current culture.
					switch (sqlParameter.DbType)
					{
					case DbType.String:
						sqlParameter.Value = valueText;
						break;
					case DbType.Int32:
						sqlParameter.Value = int.Parse(valueText);
						break;
					case DbType.Int64:
						sqlParameter.Value = long.Parse(valueText);
						break;
					case DbType.Decimal:
						sqlParameter.Value = decimal.Parse(valueText);
						break;
					case DbType.Double:
						sqlParameter.Value = double.Parse(valueText);
						break;
					case DbType.Single:
						sqlParameter.Value = float.Parse(valueText);
						break;
					case DbType.UInt16:
						sqlParameter.Value = ushort.Parse(valueText);
						break;
					case DbType.UInt32:
						sqlParameter.Value = uint.Parse(valueText);
						break;
					case DbType.UInt64:
						sqlParameter.Value = ulong.Parse(valueText);
						break;
					case DbType.Boolean:
						sqlParameter.Value = bool.Parse(valueText);
						break;
					case DbType.Byte:
						sqlParameter.Value = byte.Parse(valueText);
						break;
					case DbType.Date:
						if (valueType.ToLower() == "object")
						{
							DateTime? dateTime = new DateTime?(DateTime.Parse(valueText));
							sqlParameter.Value = dateTime.Value;
						}
						else
						{
							sqlParameter.Value = DateTime.Parse(valueText);
						}
						break;
					case DbType.DateTime:
						if (valueType.ToLower() == "object")
						{
							DateTime? dateTime = new DateTime?(DateTime.Parse(valueText));
							sqlParameter.Value = dateTime.Value;
						}
						else
						{
							sqlParameter.Value = DateTime.Parse(valueText);
						}
						break;
					case DbType.DateTime2:
						if (valueType.ToLower() == "object")
						{
							DateTime? dateTime = new DateTime?(DateTime.Parse(valueText));
							sqlParameter.Value = dateTime.Value;
						}
						else
						{
							sqlParameter.Value = DateTime.Parse(valueText);
						}
						break;
					case DbType.Guid:
						sqlParameter.Value = Guid.Parse(valueText);
						break;
					case DbType.Int16:
						sqlParameter.Value = short.Parse(valueText);
						break;
					}
				}
			}
			catch
			{
				return null;
			}
			return sqlParameter;
		}

		/// <summary>
		/// Maps the exact, case-sensitive text DbType.Name to that DbType; anything unrecognised,
		/// including a name without the DbType. prefix, falls back to AnsiString.
		/// </summary>
		private protected DbType ConvertStringToDbType(string dbTypeStr)
		{
			DbType result = DbType.AnsiString;
			switch (dbTypeStr)
			{
			case "DbType.String":
				result = DbType.String;
				break;
			case "DbType.Int32":
				result = DbType.Int32;
				break;
			case "DbType.Int64":
				result = DbType.Int64;
				break;
			case "DbType.Boolean":
				result = DbType.Boolean;
				break;
			case "DbType.Byte":
				result = DbType.Byte;
				break;
			case "DbType.Date":
				result = DbType.Date;
				break;
			case "DbType.DateTime2":
				result = DbType.DateTime2;
				break;
			case "DbType.Guid":
				result = DbType.Guid;
				break;
			case "DbType.DateTime":
				result = DbType.DateTime;
				break;
			case "DbType.Decimal":
				result = DbType.Decimal;
				break;
			case "DbType.Double":
				result = DbType.Double;
				break;
			case "DbType.Int16":
				result = DbType.Int16;
				break;
			case "DbType.Object":
				result = DbType.Object;
				break;
			case "DbType.Single":
				result = DbType.Single;
				break;
			case "DbType.SByte":
				result = DbType.SByte;
				break;
			case "DbType.Time":
				result = DbType.Time;
				break;
			case "DbType.Xml":
				result = DbType.Xml;
				break;
			case "DbType.Binary":
				result = DbType.Binary;
				break;
			case "DbType.UInt16":
				result = DbType.UInt16;
				break;
			case "DbType.UInt32":
				result = DbType.UInt32;
				break;
			case "DbType.UInt64":
				result = DbType.UInt64;
				break;
			case "DbType.VarNumeric":
				result = DbType.VarNumeric;
				break;
			case "DbType.Currency":
				result = DbType.Currency;
				break;
			case "DbType.AnsiString":
				result = DbType.AnsiString;
				break;
			}
			return result;
		}

		/// <summary>
		/// Maps the action to one of three generic row procedures and, for ScheduleTask, builds SQL
		/// fragments from the JSON row and sends them through IntExecutStoredProcedure. An action
		/// other than insert, update or delete returns -1 before any work; an unknown objName
		/// returns 0; any exception returns -1.
		/// </summary>
		internal int InsertUpdateDeleteTablesByLinQ(string IUDDoing, string itemRow, string objName)
		{
			int result = 1;
			string commandText;
			if (IUDDoing.ToLower() == "update")
			{
				commandText = "dbo.ACCUpdateDataTableValueRow";
			}
			else if (IUDDoing.ToLower() == "delete")
			{
				commandText = "dbo.ACCDELETEDataTableValueRow";
			}
			else
			{
				if (!(IUDDoing.ToLower() == "insert"))
				{
					return -1;
				}

				commandText = "dbo.ACCINSERTTODataTableValueRow";
			}
			SqlParameter sessionParameter = new SqlParameter
			{
				ParameterName = "@BR_SESION",
				DbType = DbType.String,
				Value = "<SESSION_KEY>"
			};
			SqlParameter httpSessionParameter = new SqlParameter
			{
				ParameterName = "@BR_HSESION",
				DbType = DbType.String,
				Value = "<HSESSION_KEY>"
			};
			SqlParameter companyParameter = new SqlParameter
			{
				ParameterName = "@BR_COMPANY",
				DbType = DbType.String,
				Value = "<COMPANY_KEY>"
			};
			SqlParameter financeParameter = new SqlParameter
			{
				ParameterName = "@BR_FINANCE",
				DbType = DbType.String,
				Value = "<FINANCE_KEY>"
			};
			SqlParameter entityParameter = new SqlParameter
			{
				ParameterName = "@BR_ENTITY",
				DbType = DbType.String,
				Value = objName
			};
			SqlParameter entityStrParameter = new SqlParameter
			{
				ParameterName = "@BR_ENTITYSTR",
				DbType = DbType.String
			};
			// For delete, the entity-string parameter carries DelRowFromTable and the value
			// parameter carries the row Id.
			if (IUDDoing.ToLower() == "delete")
			{
				entityStrParameter.Value = "DelRowFromTable";
			}
			SqlParameter entityWvParameter = new SqlParameter
			{
				ParameterName = "@BR_ENTITYWV",
				DbType = DbType.String
			};
			SqlParameter rowsAffectedParameter = new SqlParameter
			{
				ParameterName = "@BRROWSEFFECTED",
				Direction = ParameterDirection.Output,
				DbType = DbType.Int32
			};
			int idFromItemRow = 0;
			using (DataContext dataContext = new DataContext(this.connStr()))
			{
				try
				{
					switch (objName)
					{
					case "ScheduleTask":
						{
							Acc4Service.Core.Domain.Tasks.ScheduleTask scheduleTask = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Tasks.ScheduleTask>(itemRow);
							if (IUDDoing.ToLower() == "update" || IUDDoing.ToLower() == "delete")
							{
								entityWvParameter.Value = scheduleTask.Id.ToString();
								if (IUDDoing.ToLower() == "update")
								{
									// For update, the entity string is a SET list followed by a
									// WHERE on Id. Text fields are wrapped as N'...' after
									// SqlTextLiteral doubles their quotes, so it's is written as
									// N'it''s'; booleans and dates come from ToListLinq.EDStr and
									// ToListLinq.DateTimeInSQl.
									string setList = string.Format("  [Name]=N'{0}',[Seconds]={1},[Type]=N'{2}',[Enabled]={3},[StopOnError]={4},[LeasedByMachineName]=N'{5}',[LeasedUntilUtc]={6},[LastStartUtc]={7},[LastEndUtc]={8},[LastSuccessUtc]={9}  Where Id={10}", new object[]
									{
										SqlTextLiteral(scheduleTask.Name),
										scheduleTask.Seconds,
										SqlTextLiteral(scheduleTask.Type),
										ToListLinq.EDStr(scheduleTask.Enabled, 0),
										ToListLinq.EDStr(scheduleTask.StopOnError, 0),
										SqlTextLiteral(scheduleTask.LeasedByMachineName),
										ToListLinq.DateTimeInSQl(scheduleTask.LeasedUntilUtc),
										ToListLinq.DateTimeInSQl(scheduleTask.LastStartUtc),
										ToListLinq.DateTimeInSQl(scheduleTask.LastEndUtc),
										ToListLinq.DateTimeInSQl(scheduleTask.LastSuccessUtc),
										scheduleTask.Id
									});
									entityStrParameter.Value = setList;
								}
							}
							else if (IUDDoing.ToLower() == "insert")
							{
								// For insert, the column list and the value list travel in
								// separate parameters in the same order, so a change to one needs
								// the same change to the other.
								string columnList = "  [Name],[Seconds],[Type],[Enabled],[StopOnError],[LeasedByMachineName],[LeasedUntilUtc],[LastStartUtc],[LastEndUtc],[LastSuccessUtc]";
								string valueList = string.Format("  N'{0}',{1},N'{2}',{3},{4},N'{5}',{6},{7},{8},{9}", new object[]
								{
									SqlTextLiteral(scheduleTask.Name),
									scheduleTask.Seconds,
									SqlTextLiteral(scheduleTask.Type),
									ToListLinq.EDStr(scheduleTask.Enabled, 0),
									ToListLinq.EDStr(scheduleTask.StopOnError, 0),
									SqlTextLiteral(scheduleTask.LeasedByMachineName),
									ToListLinq.DateTimeInSQl(scheduleTask.LeasedUntilUtc),
									ToListLinq.DateTimeInSQl(scheduleTask.LastStartUtc),
									ToListLinq.DateTimeInSQl(scheduleTask.LastEndUtc),
									ToListLinq.DateTimeInSQl(scheduleTask.LastSuccessUtc)
								});
								entityStrParameter.Value = columnList;
								entityWvParameter.Value = valueList;
							}
							// @BRROWSEFFECTED is the last parameter and an output, so
							// IntExecutStoredProcedure returns its value rather than the
							// ExecuteNonQuery count.
							result = this.IntExecutStoredProcedure(commandText, new object[]
							{
								sessionParameter,
								httpSessionParameter,
								companyParameter,
								financeParameter,
								entityParameter,
								entityStrParameter,
								entityWvParameter,
								rowsAffectedParameter
							});
							break;
						}
					case "Address":
						{
							Address address = ToListLinq.StringToClassWithJSONNet<Address>(itemRow);
							idFromItemRow = address.Id;
							dataContext.Addresses.Single((Address u) => u.Id == idFromItemRow);
							break;
						}
					case "AclRecord":
						break;
					case "ActivityLog":
						break;
					case "ActivityLogType":
						break;
					case "AddressAttribute":
						break;
					case "AddressAttributeValue":
						break;
					case "City":
						break;
					case "CustomerAttribute":
						break;
					case "CustomerAttributeValue":
						break;
					case "CustomerInfo":
						break;
					case "CustomerRole":
						break;
					case "Customer":
						break;
					case "Description":
						break;
					case "EmailAccount":
						break;
					case "ExternalAuthenticationRecord":
						break;
					case "GenericAttribute":
						break;
					case "Language":
						break;
					case "ListOfLockedObject":
						break;
					case "LocaleStringResource":
						break;
					case "LocalizedProperty":
						break;
					case "Log":
						break;
					case "MeasureDimension":
						break;
					case "MeasureWeight":
						break;
					case "MessageTemplate":
						break;
					case "PermissionRecord":
						break;
					case "Picture":
						break;
					case "PollAnswer":
						break;
					case "Poll":
						break;
					case "PollVotingRecord":
						break;
					case "QueuedEmail":
						break;
					case "SearchTerm":
						break;
					case "Setting":
						break;
					case "StateProvince":
						break;
					case "StoreMapping":
						break;
					case "Store":
						break;
					case "UrlRecord":
						break;
					default:
						result = 0;
						break;
					}
				}
				catch (Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the entity with the given key from the table chosen by objName, applies itemRow to
		/// it through ToListLinq.ConvertStringToClassByJSONNet, naming the key property, and
		/// submits. Single throws when the key matches no row or several, giving -1; an unknown
		/// objName gives 0 and no submit.
		/// </summary>
		internal int UpdateTablesByLinQ(string itemRow, string objName, int idFieldValue)
		{
			int result = 1;
			using (DataContext dataContext = new DataContext(this.connStr()))
			{
				try
				{
					switch (objName)
					{
					case "ScheduleTask":
						{
							// Single throws for zero or several matches, and the catch turns
							// either case into -1.
							ScheduleTask scheduleTask = dataContext.ScheduleTasks.Single((ScheduleTask u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<ScheduleTask>(itemRow, ref scheduleTask, "Id");
							break;
						}
					case "Address":
						{
							Address address = dataContext.Addresses.Single((Address u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Address>(itemRow, ref address, "Id");
							break;
						}
					case "AclRecord":
						{
							AclRecord aclRecord = dataContext.AclRecords.Single((AclRecord u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<AclRecord>(itemRow, ref aclRecord, "Id");
							break;
						}
					case "ActivityLog":
						{
							ActivityLog activityLog = dataContext.ActivityLogs.Single((ActivityLog u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<ActivityLog>(itemRow, ref activityLog, "Id");
							break;
						}
					case "ActivityLogType":
						{
							ActivityLogType activityLogType = dataContext.ActivityLogTypes.Single((ActivityLogType u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<ActivityLogType>(itemRow, ref activityLogType, "Id");
							break;
						}
					case "AddressAttribute":
						{
							AddressAttribute addressAttribute = dataContext.AddressAttributes.Single((AddressAttribute u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<AddressAttribute>(itemRow, ref addressAttribute, "Id");
							break;
						}
					case "AddressAttributeValue":
						{
							AddressAttributeValue addressAttributeValue = dataContext.AddressAttributeValues.Single((AddressAttributeValue u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<AddressAttributeValue>(itemRow, ref addressAttributeValue, "Id");
							break;
						}
					case "Country":
						{
							Country country = dataContext.Countries.Single((Country u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Country>(itemRow, ref country, "Id");
							break;
						}
					case "City":
						{
							City city = dataContext.Cities.Single((City u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<City>(itemRow, ref city, "Id");
							break;
						}
					case "CustomerAttribute":
						{
							CustomerAttribute customerAttribute = dataContext.CustomerAttributes.Single((CustomerAttribute u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<CustomerAttribute>(itemRow, ref customerAttribute, "Id");
							break;
						}
					case "CustomerAttributeValue":
						{
							CustomerAttributeValue customerAttributeValue = dataContext.CustomerAttributeValues.Single((CustomerAttributeValue u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<CustomerAttributeValue>(itemRow, ref customerAttributeValue, "Id");
							break;
						}
					case "CustomerInfo":
						{
							CustomerInfo customerInfo = dataContext.CustomerInfos.Single((CustomerInfo u) => u.id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<CustomerInfo>(itemRow, ref customerInfo, "Id");
							break;
						}
					case "CustomerRole":
						{
							CustomerRole customerRole = dataContext.CustomerRoles.Single((CustomerRole u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<CustomerRole>(itemRow, ref customerRole, "Id");
							break;
						}
					case "Customer":
						{
							Customer customer = dataContext.Customers.Single((Customer u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Customer>(itemRow, ref customer, "Id");
							break;
						}
					case "Description":
						{
							// Description rows are keyed by ID_Desc, so that name is passed as the
							// key property instead of Id.
							Description description = dataContext.Descriptions.Single((Description u) => u.ID_Desc == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Description>(itemRow, ref description, "ID_Desc");
							break;
						}
					case "EmailAccount":
						{
							EmailAccount emailAccount = dataContext.EmailAccounts.Single((EmailAccount u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<EmailAccount>(itemRow, ref emailAccount, "Id");
							break;
						}
					case "ExternalAuthenticationRecord":
						{
							ExternalAuthenticationRecord externalAuthenticationRecord = dataContext.ExternalAuthenticationRecords.Single((ExternalAuthenticationRecord u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<ExternalAuthenticationRecord>(itemRow, ref externalAuthenticationRecord, "Id");
							break;
						}
					case "GenericAttribute":
						{
							GenericAttribute genericAttribute = dataContext.GenericAttributes.Single((GenericAttribute u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<GenericAttribute>(itemRow, ref genericAttribute, "Id");
							break;
						}
					case "Language":
						{
							Language language = dataContext.Languages.Single((Language u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Language>(itemRow, ref language, "Id");
							break;
						}
					case "LocaleStringResource":
						{
							LocaleStringResource localeStringResource = dataContext.LocaleStringResources.Single((LocaleStringResource u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<LocaleStringResource>(itemRow, ref localeStringResource, "Id");
							break;
						}
					case "LocalizedProperty":
						{
							LocalizedProperty localizedProperty = dataContext.LocalizedProperties.Single((LocalizedProperty u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<LocalizedProperty>(itemRow, ref localizedProperty, "Id");
							break;
						}
					case "Log":
						{
							Log log = dataContext.Logs.Single((Log u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Log>(itemRow, ref log, "Id");
							break;
						}
					case "MeasureDimension":
						{
							MeasureDimension measureDimension = dataContext.MeasureDimensions.Single((MeasureDimension u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<MeasureDimension>(itemRow, ref measureDimension, "Id");
							break;
						}
					case "MeasureWeight":
						{
							MeasureWeight measureWeight = dataContext.MeasureWeights.Single((MeasureWeight u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<MeasureWeight>(itemRow, ref measureWeight, "Id");
							break;
						}
					case "MessageTemplate":
						{
							MessageTemplate messageTemplate = dataContext.MessageTemplates.Single((MessageTemplate u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<MessageTemplate>(itemRow, ref messageTemplate, "Id");
							break;
						}
					case "PermissionRecord":
						{
							PermissionRecord permissionRecord = dataContext.PermissionRecords.Single((PermissionRecord u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<PermissionRecord>(itemRow, ref permissionRecord, "Id");
							break;
						}
					case "Picture":
						{
							Picture picture = dataContext.Pictures.Single((Picture u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Picture>(itemRow, ref picture, "Id");
							break;
						}
					case "PollAnswer":
						{
							PollAnswer pollAnswer = dataContext.PollAnswers.Single((PollAnswer u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<PollAnswer>(itemRow, ref pollAnswer, "Id");
							break;
						}
					case "Poll":
						{
							Poll poll = dataContext.Polls.Single((Poll u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Poll>(itemRow, ref poll, "Id");
							break;
						}
					case "PollVotingRecord":
						{
							PollVotingRecord pollVotingRecord = dataContext.PollVotingRecords.Single((PollVotingRecord u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<PollVotingRecord>(itemRow, ref pollVotingRecord, "Id");
							break;
						}
					case "QueuedEmail":
						{
							QueuedEmail queuedEmail = dataContext.QueuedEmails.Single((QueuedEmail u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<QueuedEmail>(itemRow, ref queuedEmail, "Id");
							break;
						}
					case "SearchTerm":
						{
							SearchTerm searchTerm = dataContext.SearchTerms.Single((SearchTerm u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<SearchTerm>(itemRow, ref searchTerm, "Id");
							break;
						}
					case "Setting":
						{
							Setting setting = dataContext.Settings.Single((Setting u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Setting>(itemRow, ref setting, "Id");
							break;
						}
					case "StateProvince":
						{
							StateProvince stateProvince = dataContext.StateProvinces.Single((StateProvince u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<StateProvince>(itemRow, ref stateProvince, "Id");
							break;
						}
					case "StoreMapping":
						{
							StoreMapping storeMapping = dataContext.StoreMappings.Single((StoreMapping u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<StoreMapping>(itemRow, ref storeMapping, "Id");
							break;
						}
					case "Store":
						{
							Store store = dataContext.Stores.Single((Store u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Store>(itemRow, ref store, "Id");
							break;
						}
					case "Topic":
						{
							Topic topic = dataContext.Topics.Single((Topic u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<Topic>(itemRow, ref topic, "Id");
							break;
						}
					case "TopicTemplate":
						{
							TopicTemplate topicTemplate = dataContext.TopicTemplates.Single((TopicTemplate u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<TopicTemplate>(itemRow, ref topicTemplate, "Id");
							break;
						}
					case "UrlRecord":
						{
							UrlRecord urlRecord = dataContext.UrlRecords.Single((UrlRecord u) => u.Id == idFieldValue);
							ToListLinq.ConvertStringToClassByJSONNet<UrlRecord>(itemRow, ref urlRecord, "Id");
							break;
						}
					default:
						result = 0;
						break;
					}
					// SubmitChanges writes only what the context tracks as changed on the loaded
					// entity.
					if (result == 1)
					{
						dataContext.SubmitChanges();
					}
				}
				catch (Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes one entity: itemRow is converted into the domain type only to read its key, the
		/// row with that key is loaded from the context's table, and DeleteOnSubmit plus
		/// SubmitChanges removes it. Other JSON fields are ignored. Returns 1, 0 for an unknown
		/// objName, and -1 when conversion fails or the key matches no row or several.
		/// </summary>
		internal int DeleteFromTableByLinQ(string itemRow, string objName)
		{
			int result = 1;
			using (DataContext dataContext = new DataContext(this.connStr()))
			{
				try
				{
					switch (objName)
					{
					case "ScheduleTask":
						{
							Acc4Service.Core.Domain.Tasks.ScheduleTask scheduleTask = new Acc4Service.Core.Domain.Tasks.ScheduleTask();
						    scheduleTask = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Tasks.ScheduleTask>(itemRow);
							// The converted object supplies only the key; the entity loaded by the
							// context is the one passed to DeleteOnSubmit.
							ScheduleTask entity = dataContext.ScheduleTasks.Single((ScheduleTask u) => u.Id == scheduleTask.Id);
							dataContext.ScheduleTasks.DeleteOnSubmit(entity);
							break;
						}
					case "Address":
						{
							Acc4Service.Core.Domain.Common.Address address = new Acc4Service.Core.Domain.Common.Address();
						    address = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Common.Address>(itemRow);
							Address entity = dataContext.Addresses.Single((Address u) => u.Id == address.Id);
							dataContext.Addresses.DeleteOnSubmit(entity);
							break;
						}
					case "AclRecord":
						{
							Acc4Service.Core.Domain.Security.AclRecord aclRecord = new Acc4Service.Core.Domain.Security.AclRecord();
						    aclRecord = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Security.AclRecord>(itemRow);
							AclRecord entity = dataContext.AclRecords.Single((AclRecord u) => u.Id == aclRecord.Id);
							dataContext.AclRecords.DeleteOnSubmit(entity);
							break;
						}
					case "ActivityLog":
						{
							Acc4Service.Core.Domain.Logging.ActivityLog activityLog = new Acc4Service.Core.Domain.Logging.ActivityLog();
						    activityLog = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Logging.ActivityLog>(itemRow);
							ActivityLog entity = dataContext.ActivityLogs.Single((ActivityLog u) => u.Id == activityLog.Id);
							dataContext.ActivityLogs.DeleteOnSubmit(entity);
							break;
						}
					case "ActivityLogType":
						{
							Acc4Service.Core.Domain.Logging.ActivityLogType activityLogType = new Acc4Service.Core.Domain.Logging.ActivityLogType();
						    activityLogType = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Logging.ActivityLogType>(itemRow);
							ActivityLogType entity = dataContext.ActivityLogTypes.Single((ActivityLogType u) => u.Id == activityLogType.Id);
							dataContext.ActivityLogTypes.DeleteOnSubmit(entity);
							break;
						}
					case "AddressAttribute":
						{
							Acc4Service.Core.Domain.Common.AddressAttribute addressAttribute = new Acc4Service.Core.Domain.Common.AddressAttribute();
						    addressAttribute = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Common.AddressAttribute>(itemRow);
							AddressAttribute entity = dataContext.AddressAttributes.Single((AddressAttribute u) => u.Id == addressAttribute.Id);
							dataContext.AddressAttributes.DeleteOnSubmit(entity);
							break;
						}
					case "AddressAttributeValue":
						{
							Acc4Service.Core.Domain.Common.AddressAttributeValue addressAttributeValue = new Acc4Service.Core.Domain.Common.AddressAttributeValue();
						    addressAttributeValue = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Common.AddressAttributeValue>(itemRow);
							AddressAttributeValue entity = dataContext.AddressAttributeValues.Single((AddressAttributeValue u) => u.Id == addressAttributeValue.Id);
							dataContext.AddressAttributeValues.DeleteOnSubmit(entity);
							break;
						}
					case "Country":
						{
							Acc4Service.Core.Domain.Directory.Country country = new Acc4Service.Core.Domain.Directory.Country();
						    country = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Directory.Country>(itemRow);
							Country entity = dataContext.Countries.Single((Country u) => u.Id == country.Id);
							dataContext.Countries.DeleteOnSubmit(entity);
							break;
						}
					case "City":
						{
							Acc4Service.Core.Domain.Directory.City city = new Acc4Service.Core.Domain.Directory.City();
						    city = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Directory.City>(itemRow);
							City entity = dataContext.Cities.Single((City u) => u.Id == city.Id);
							dataContext.Cities.DeleteOnSubmit(entity);
							break;
						}
					case "CustomerAttribute":
						{
							Acc4Service.Core.Domain.Customers.CustomerAttribute customerAttribute = new Acc4Service.Core.Domain.Customers.CustomerAttribute();
						    customerAttribute = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.CustomerAttribute>(itemRow);
							CustomerAttribute entity = dataContext.CustomerAttributes.Single((CustomerAttribute u) => u.Id == customerAttribute.Id);
							dataContext.CustomerAttributes.DeleteOnSubmit(entity);
							break;
						}
					case "CustomerAttributeValue":
						{
							Acc4Service.Core.Domain.Customers.CustomerAttributeValue customerAttributeValue = new Acc4Service.Core.Domain.Customers.CustomerAttributeValue();
						    customerAttributeValue = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.CustomerAttributeValue>(itemRow);
							CustomerAttributeValue entity = dataContext.CustomerAttributeValues.Single((CustomerAttributeValue u) => u.Id == customerAttributeValue.Id);
							dataContext.CustomerAttributeValues.DeleteOnSubmit(entity);
							break;
						}
					case "CustomerInfo":
						{
							Acc4Service.Core.Domain.Customers.CustomerInfo customerInfo = new Acc4Service.Core.Domain.Customers.CustomerInfo();
						    customerInfo = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.CustomerInfo>(itemRow);
							// CustomerInfo rows are matched on the table's id column against the
							// converted object's Id.
							CustomerInfo entity = dataContext.CustomerInfos.Single((CustomerInfo u) => u.id == customerInfo.Id);
							dataContext.CustomerInfos.DeleteOnSubmit(entity);
							break;
						}
					case "CustomerRole":
						{
							Acc4Service.Core.Domain.Customers.CustomerRole customerRole = new Acc4Service.Core.Domain.Customers.CustomerRole();
						    customerRole = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.CustomerRole>(itemRow);
							CustomerRole entity = dataContext.CustomerRoles.Single((CustomerRole u) => u.Id == customerRole.Id);
							dataContext.CustomerRoles.DeleteOnSubmit(entity);
							break;
						}
					case "Customer":
						{
							Acc4Service.Core.Domain.Customers.Customer customer = new Acc4Service.Core.Domain.Customers.Customer();
						    customer = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.Customer>(itemRow);
							Customer entity = dataContext.Customers.Single((Customer u) => u.Id == customer.Id);
							dataContext.Customers.DeleteOnSubmit(entity);
							break;
						}
					case "Description":
						{
							Acc4Service.Core.Domain.AccHolder.Descriptions description = new Acc4Service.Core.Domain.AccHolder.Descriptions();
						    description = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.AccHolder.Descriptions>(itemRow);
							// Description rows are matched on ID_Desc, and the converted type here
							// is Descriptions from the AccHolder namespace.
							Description entity = dataContext.Descriptions.Single((Description u) => u.ID_Desc == description.ID_Desc);
							dataContext.Descriptions.DeleteOnSubmit(entity);
							break;
						}
					case "EmailAccount":
						{
							Acc4Service.Core.Domain.Messages.EmailAccount emailAccount = new Acc4Service.Core.Domain.Messages.EmailAccount();
						    emailAccount = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Messages.EmailAccount>(itemRow);
							EmailAccount entity = dataContext.EmailAccounts.Single((EmailAccount u) => u.Id == emailAccount.Id);
							dataContext.EmailAccounts.DeleteOnSubmit(entity);
							break;
						}
					case "ExternalAuthenticationRecord":
						{
							Acc4Service.Core.Domain.Customers.ExternalAuthenticationRecord externalAuthenticationRecord = new Acc4Service.Core.Domain.Customers.ExternalAuthenticationRecord();
						    externalAuthenticationRecord = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Customers.ExternalAuthenticationRecord>(itemRow);
							ExternalAuthenticationRecord entity = dataContext.ExternalAuthenticationRecords.Single((ExternalAuthenticationRecord u) => u.Id == externalAuthenticationRecord.Id);
							dataContext.ExternalAuthenticationRecords.DeleteOnSubmit(entity);
							break;
						}
					case "GenericAttribute":
						{
							Acc4Service.Core.Domain.Common.GenericAttribute genericAttribute = new Acc4Service.Core.Domain.Common.GenericAttribute();
						    genericAttribute = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Common.GenericAttribute>(itemRow);
							GenericAttribute entity = dataContext.GenericAttributes.Single((GenericAttribute u) => u.Id == genericAttribute.Id);
							dataContext.GenericAttributes.DeleteOnSubmit(entity);
							break;
						}
					case "Language":
						{
							Acc4Service.Core.Domain.Localization.Language language = new Acc4Service.Core.Domain.Localization.Language();
						    language = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Localization.Language>(itemRow);
							Language entity = dataContext.Languages.Single((Language u) => u.Id == language.Id);
							dataContext.Languages.DeleteOnSubmit(entity);
							break;
						}
					case "LocaleStringResource":
						{
							Acc4Service.Core.Domain.Localization.LocaleStringResource localeStringResource = new Acc4Service.Core.Domain.Localization.LocaleStringResource();
						    localeStringResource = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Localization.LocaleStringResource>(itemRow);
							LocaleStringResource entity = dataContext.LocaleStringResources.Single((LocaleStringResource u) => u.Id == localeStringResource.Id);
							dataContext.LocaleStringResources.DeleteOnSubmit(entity);
							break;
						}
					case "LocalizedProperty":
						{
							Acc4Service.Core.Domain.Localization.LocalizedProperty localizedProperty = new Acc4Service.Core.Domain.Localization.LocalizedProperty();
						    localizedProperty = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Localization.LocalizedProperty>(itemRow);
							LocalizedProperty entity = dataContext.LocalizedProperties.Single((LocalizedProperty u) => u.Id == localizedProperty.Id);
							dataContext.LocalizedProperties.DeleteOnSubmit(entity);
							break;
						}
					case "Log":
						{
							Acc4Service.Core.Domain.Logging.Log log = new Acc4Service.Core.Domain.Logging.Log();
						    log = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Logging.Log>(itemRow);
							Log entity = dataContext.Logs.Single((Log u) => u.Id == log.Id);
							dataContext.Logs.DeleteOnSubmit(entity);
							break;
						}
					case "MeasureDimension":
						{
							Acc4Service.Core.Domain.Directory.MeasureDimension measureDimension = new Acc4Service.Core.Domain.Directory.MeasureDimension();
						    measureDimension = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Directory.MeasureDimension>(itemRow);
							MeasureDimension entity = dataContext.MeasureDimensions.Single((MeasureDimension u) => u.Id == measureDimension.Id);
							dataContext.MeasureDimensions.DeleteOnSubmit(entity);
							break;
						}
					case "MeasureWeight":
						{
							Acc4Service.Core.Domain.Directory.MeasureWeight measureWeight = new Acc4Service.Core.Domain.Directory.MeasureWeight();
						    measureWeight = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Directory.MeasureWeight>(itemRow);
							MeasureWeight entity = dataContext.MeasureWeights.Single((MeasureWeight u) => u.Id == measureWeight.Id);
							dataContext.MeasureWeights.DeleteOnSubmit(entity);
							break;
						}
					case "MessageTemplate":
						{
							Acc4Service.Core.Domain.Messages.MessageTemplate messageTemplate = new Acc4Service.Core.Domain.Messages.MessageTemplate();
						    messageTemplate = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Messages.MessageTemplate>(itemRow);
							MessageTemplate entity = dataContext.MessageTemplates.Single((MessageTemplate u) => u.Id == messageTemplate.Id);
							dataContext.MessageTemplates.DeleteOnSubmit(entity);
							break;
						}
					case "PermissionRecord":
						{
							Acc4Service.Core.Domain.Security.PermissionRecord permissionRecord = new Acc4Service.Core.Domain.Security.PermissionRecord();
						    permissionRecord = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Security.PermissionRecord>(itemRow);
							PermissionRecord entity = dataContext.PermissionRecords.Single((PermissionRecord u) => u.Id == permissionRecord.Id);
							dataContext.PermissionRecords.DeleteOnSubmit(entity);
							break;
						}
					case "Picture":
						{
							Acc4Service.Core.Domain.Media.Picture picture = new Acc4Service.Core.Domain.Media.Picture();
						    picture = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Media.Picture>(itemRow);
							Picture entity = dataContext.Pictures.Single((Picture u) => u.Id == picture.Id);
							dataContext.Pictures.DeleteOnSubmit(entity);
							break;
						}
					case "PollAnswer":
						{
							Acc4Service.Core.Domain.Polls.PollAnswer pollAnswer = new Acc4Service.Core.Domain.Polls.PollAnswer();
						    pollAnswer = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Polls.PollAnswer>(itemRow);
							PollAnswer entity = dataContext.PollAnswers.Single((PollAnswer u) => u.Id == pollAnswer.Id);
							dataContext.PollAnswers.DeleteOnSubmit(entity);
							break;
						}
					case "Poll":
						{
							Acc4Service.Core.Domain.Polls.Poll poll = new Acc4Service.Core.Domain.Polls.Poll();
						    poll = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Polls.Poll>(itemRow);
							Poll entity = dataContext.Polls.Single((Poll u) => u.Id == poll.Id);
							dataContext.Polls.DeleteOnSubmit(entity);
							break;
						}
					case "PollVotingRecord":
						{
							Acc4Service.Core.Domain.Polls.PollVotingRecord pollVotingRecord = new Acc4Service.Core.Domain.Polls.PollVotingRecord();
						    pollVotingRecord = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Polls.PollVotingRecord>(itemRow);
							PollVotingRecord entity = dataContext.PollVotingRecords.Single((PollVotingRecord u) => u.Id == pollVotingRecord.Id);
							dataContext.PollVotingRecords.DeleteOnSubmit(entity);
							break;
						}
					case "QueuedEmail":
						{
							Acc4Service.Core.Domain.Messages.QueuedEmail queuedEmail = new Acc4Service.Core.Domain.Messages.QueuedEmail();
						    queuedEmail = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Messages.QueuedEmail>(itemRow);
							QueuedEmail entity = dataContext.QueuedEmails.Single((QueuedEmail u) => u.Id == queuedEmail.Id);
							dataContext.QueuedEmails.DeleteOnSubmit(entity);
							break;
						}
					case "SearchTerm":
						{
							Acc4Service.Core.Domain.Common.SearchTerm searchTerm = new Acc4Service.Core.Domain.Common.SearchTerm();
						    searchTerm = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Common.SearchTerm>(itemRow);
							SearchTerm entity = dataContext.SearchTerms.Single((SearchTerm u) => u.Id == searchTerm.Id);
							dataContext.SearchTerms.DeleteOnSubmit(entity);
							break;
						}
					case "Setting":
						{
							Acc4Service.Core.Domain.Configuration.Setting setting = new Acc4Service.Core.Domain.Configuration.Setting();
						    setting = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Configuration.Setting>(itemRow);
							Setting entity = dataContext.Settings.Single((Setting u) => u.Id == setting.Id);
							dataContext.Settings.DeleteOnSubmit(entity);
							break;
						}
					case "StateProvince":
						{
							Acc4Service.Core.Domain.Directory.StateProvince stateProvince = new Acc4Service.Core.Domain.Directory.StateProvince();
						    stateProvince = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Directory.StateProvince>(itemRow);
							StateProvince entity = dataContext.StateProvinces.Single((StateProvince u) => u.Id == stateProvince.Id);
							dataContext.StateProvinces.DeleteOnSubmit(entity);
							break;
						}
					case "StoreMapping":
						{
							Acc4Service.Core.Domain.Stores.StoreMapping storeMapping = new Acc4Service.Core.Domain.Stores.StoreMapping();
						    storeMapping = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Stores.StoreMapping>(itemRow);
							StoreMapping entity = dataContext.StoreMappings.Single((StoreMapping u) => u.Id == storeMapping.Id);
							dataContext.StoreMappings.DeleteOnSubmit(entity);
							break;
						}
					case "Store":
						{
							Acc4Service.Core.Domain.Stores.Store store = new Acc4Service.Core.Domain.Stores.Store();
						    store = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Stores.Store>(itemRow);
							Store entity = dataContext.Stores.Single((Store u) => u.Id == store.Id);
							dataContext.Stores.DeleteOnSubmit(entity);
							break;
						}
					case "Topic":
						{
							Acc4Service.Core.Domain.Topics.Topic topic = new Acc4Service.Core.Domain.Topics.Topic();
						    topic = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Topics.Topic>(itemRow);
							Topic entity = dataContext.Topics.Single((Topic u) => u.Id == topic.Id);
							dataContext.Topics.DeleteOnSubmit(entity);
							break;
						}
					case "TopicTemplate":
						{
							Acc4Service.Core.Domain.Topics.TopicTemplate topicTemplate = new Acc4Service.Core.Domain.Topics.TopicTemplate();
						    topicTemplate = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Topics.TopicTemplate>(itemRow);
							TopicTemplate entity = dataContext.TopicTemplates.Single((TopicTemplate u) => u.Id == topicTemplate.Id);
							dataContext.TopicTemplates.DeleteOnSubmit(entity);
							break;
						}
					case "UrlRecord":
						{
							Acc4Service.Core.Domain.Seo.UrlRecord urlRecord = new Acc4Service.Core.Domain.Seo.UrlRecord();
						    urlRecord = ToListLinq.StringToClassWithJSONNet<Acc4Service.Core.Domain.Seo.UrlRecord>(itemRow);
							UrlRecord entity = dataContext.UrlRecords.Single((UrlRecord u) => u.Id == urlRecord.Id);
							dataContext.UrlRecords.DeleteOnSubmit(entity);
							break;
						}
					default:
						result = 0;
						break;
					}
					if (result == 1)
					{
						dataContext.SubmitChanges();
					}
				}
				catch (Exception)
				{
					result = -1;
				}
			}
			return result;
		}

		internal DataTable ExecuteAccStoredProcedureGetDataTableValue(string queryStr, out int mrowsEffect, params string[] parameters)
		{
			DataTable dataTable = new DataTable();
			mrowsEffect = 0;
			string procedureName = "dbo.GetDataTableValueROWs";
			string sessionKey = "<SESSION_KEY>";
			using (this.cnn = new SqlConnection(this.connStr()))
			{
				using (SqlCommand sqlCommand = new SqlCommand(procedureName, this.cnn))
				{
					try
					{
						sqlCommand.CommandTimeout = sqlCommand.Connection.ConnectionTimeout;
						sqlCommand.CommandType = CommandType.StoredProcedure;
						SqlParameter sessionParameter = new SqlParameter
						{
							ParameterName = "@BR_SESION",
							DbType = DbType.String
						};
						SqlParameter companyParameter = new SqlParameter
						{
							ParameterName = "@BR_COMPANY",
							DbType = DbType.String
						};
						SqlParameter queryString0Parameter = new SqlParameter
						{
							ParameterName = "@BRQueryString0",
							DbType = DbType.String
						};
						SqlParameter queryString1Parameter = new SqlParameter
						{
							ParameterName = "@BRQueryString1",
							DbType = DbType.String
						};
						SqlParameter tableNameParameter = new SqlParameter
						{
							ParameterName = "@BRTName",
							DbType = DbType.String
						};
						SqlParameter field1NameParameter = new SqlParameter
						{
							ParameterName = "@BRIFINAME",
							DbType = DbType.String
						};
						SqlParameter field2NameParameter = new SqlParameter
						{
							ParameterName = "@BRIFIINAME",
							DbType = DbType.String
						};
						SqlParameter field3NameParameter = new SqlParameter
						{
							ParameterName = "@BRIFIIINAME",
							DbType = DbType.String
						};
						SqlParameter field1ValueParameter = new SqlParameter
						{
							ParameterName = "@BRIFIVALUE",
							DbType = DbType.String
						};
						SqlParameter field2ValueParameter = new SqlParameter
						{
							ParameterName = "@BRIFIIVALUE",
							DbType = DbType.String
						};
						SqlParameter field3ValueParameter = new SqlParameter
						{
							ParameterName = "@BRIFIIIVALUE",
							DbType = DbType.String
						};
						SqlParameter modeParameter = new SqlParameter
						{
							ParameterName = "@BRNVALUE",
							DbType = DbType.Int32
						};
						SqlParameter rowsAffectedParameter = new SqlParameter
						{
							ParameterName = "@BRROWSEFFECTED",
							Direction = ParameterDirection.Output,
							DbType = DbType.Int32
						};
						if (parameters != null && parameters.Length > 0)
						{
							if (parameters.Length >= 2 && parameters.Length <= 4)
							{
								// Two or three values: session and company from indexes 0 and 1,
								// queryStr as the first query, and a third value ignored. Four
								// values: the two queries from indexes 0 and 1, session and
								// company from 2 and 3, and queryStr as the table name. Both
								// layouts use mode -1 with empty key fields.
								if (parameters.Length == 2 || parameters.Length == 3)
								{
									sessionParameter.Value = parameters[0];
									companyParameter.Value = parameters[1];
									queryString0Parameter.Value = queryStr;
									queryString1Parameter.Value = "";
									tableNameParameter.Value = "";
								}
								else if (parameters.Length == 4)
								{
									sessionParameter.Value = parameters[2];
									companyParameter.Value = parameters[3];
									queryString0Parameter.Value = parameters[0];
									queryString1Parameter.Value = parameters[1];
									tableNameParameter.Value = queryStr;
								}
								field1NameParameter.Value = "";
								field2NameParameter.Value = "";
								field3NameParameter.Value = "";
								field1ValueParameter.Value = "";
								field2ValueParameter.Value = "";
								field3ValueParameter.Value = "";
								modeParameter.Value = -1;
							}
							else
							{
								// One value, or five and more: a full positional layout that reads
								// indexes 0 to 11, so fewer than twelve values throw
								// IndexOutOfRangeException into the catch. queryStr is not used
								// here, and index 11 must parse as int.
								sessionParameter.Value = parameters[0];
								companyParameter.Value = parameters[1];
								queryString0Parameter.Value = parameters[2];
								queryString1Parameter.Value = parameters[3];
								tableNameParameter.Value = parameters[4];
								field1NameParameter.Value = parameters[5];
								field2NameParameter.Value = parameters[6];
								field3NameParameter.Value = parameters[7];
								field1ValueParameter.Value = parameters[8];
								field2ValueParameter.Value = parameters[9];
								field3ValueParameter.Value = parameters[10];
								modeParameter.Value = int.Parse(parameters[11]);
							}
						}
						else
						{
							// No values: queryStr alone, with the built-in session value and mode
							// -2.
							sessionParameter.Value = sessionKey;
							companyParameter.Value = "";
							queryString0Parameter.Value = queryStr;
							queryString1Parameter.Value = "";
							tableNameParameter.Value = "";
							field1NameParameter.Value = "";
							field2NameParameter.Value = "";
							field3NameParameter.Value = "";
							field1ValueParameter.Value = "";
							field2ValueParameter.Value = "";
							field3ValueParameter.Value = "";
							modeParameter.Value = -2;
						}
						sqlCommand.Parameters.Add(sessionParameter);
						sqlCommand.Parameters.Add(companyParameter);
						sqlCommand.Parameters.Add(queryString0Parameter);
						sqlCommand.Parameters.Add(queryString1Parameter);
						sqlCommand.Parameters.Add(tableNameParameter);
						sqlCommand.Parameters.Add(field1NameParameter);
						sqlCommand.Parameters.Add(field2NameParameter);
						sqlCommand.Parameters.Add(field3NameParameter);
						sqlCommand.Parameters.Add(field1ValueParameter);
						sqlCommand.Parameters.Add(field2ValueParameter);
						sqlCommand.Parameters.Add(field3ValueParameter);
						sqlCommand.Parameters.Add(modeParameter);
						sqlCommand.Parameters.Add(rowsAffectedParameter);
						// The connection opens only after all thirteen parameters are attached.
						this.cnn.Open();
						using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
						{
							if (sqlDataReader.HasRows)
							{
								dataTable.Load(sqlDataReader);
							}

							if (!sqlDataReader.IsClosed)
							{
								sqlDataReader.Close();
							}
						}
						this.cnn.Close();
						// Output values of a command run through ExecuteReader are filled in only
						// after the reader is closed, which is why this is read here. A NULL
						// output prints as empty text and leaves mrowsEffect at 0.
						if (!string.IsNullOrEmpty(sqlCommand.Parameters["@BRROWSEFFECTED"].Value.ToString()))
						{
							mrowsEffect = int.Parse(sqlCommand.Parameters["@BRROWSEFFECTED"].Value.ToString());
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine("Lock Exception Type: {0}", ex.GetType());
						Console.WriteLine("Lock  Message: {0}", ex.Message);
					}
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Appends one line to a file under the web application's ~/TestFolder, creating the file
		/// if needed. The path comes from HttpContext.Current, so outside an HTTP request the
		/// lookup throws NullReferenceException.
		/// </summary>
		internal void WriteToFile(string fileName, string txtWriteContentText)
		{
			using (StreamWriter streamWriter = new StreamWriter(Path.Combine(HttpContext.Current.Server.MapPath("~/TestFolder"), fileName), true))
			{
				streamWriter.WriteLine(txtWriteContentText);
			}
		}

		/// <summary>
		/// Reads the whole file from ~/TestFolder; a missing file gives the empty string rather
		/// than an exception.
		/// </summary>
		internal string ReadFromFile(string fileName)
		{
			string result = string.Empty;
			string path = Path.Combine(HttpContext.Current.Server.MapPath("~/TestFolder"), fileName);
			if (File.Exists(path))
			{
				using (StreamReader streamReader = new StreamReader(path))
				{
					result = streamReader.ReadToEnd();
				}
			}
			return result;
		}
	}
}
