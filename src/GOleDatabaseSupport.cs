using System;
using System.Data;
using System.Data.OleDb;

namespace Telvovio.WsDms.Common
{
	/// <summary>
	/// Class supports connect to database and addressing commands to database
	/// </summary>
	internal class GOleDatabaseSupport
	{
		/// <summary>
		/// Selects the session script run after connect and the extra SQL issued around each
		/// transaction boundary.
		/// </summary>
		public enum DatabaseTypeEnum
		{
			NotDefined,
			MSSql,
			Oracle,
			Informix
		}
		/// <summary>
		/// Passed as a parameter value to send a typed DBNull, since a null parameter is rejected.
		/// </summary>
		public enum EmptyParam
		{
			PDateTime,
			PDecimal,
			PInt16,
			PInt32,
			PString
		}

		private bool bConnected;
		private OleDbConnection oConnection;
		private OleDbTransaction oTransaction;
		private OleDbDataReader oDataReader;
		private OleDbDataAdapter oDataAdapter;
		private OleDbCommand oDbCommand;
		private DatabaseTypeEnum moCurrentDBType;

		/// <summary>
		/// Fixes sort, date format and decimal separator so text dates and numbers round-trip in
		/// one known format.
		/// </summary>
		private static string msOracleConnectCmd="alter session set nls_sort=binary nls_date_format='YYYY-MM-DD HH24:MI:SS' nls_numeric_characters = '.,'";
        private static string msInformixConnectCmd="SET LOCK MODE TO WAIT 70";

        private static string msMSSQLConnectCmd = "SET TRANSACTION ISOLATION LEVEL READ COMMITTED;set implicit_transactions off;SET NOCOUNT OFF;SET LOCK_TIMEOUT 20000;SET CURSOR_CLOSE_ON_COMMIT OFF;SET ANSI_NULL_DFLT_ON ON;SET ANSI_NULLS ON;SET ANSI_PADDING ON;SET ANSI_WARNINGS ON;SET ARITHABORT OFF;SET CONCAT_NULL_YIELDS_NULL ON;SET NUMERIC_ROUNDABORT OFF;SET QUOTED_IDENTIFIER OFF;SET DATEFIRST 1;SET XACT_ABORT OFF;SET LANGUAGE Czech;SET DATEFORMAT ymd;";

        /// <summary>
        /// Informix lock mode is reapplied after every commit or rollback.
        /// </summary>
        private static string msInformixCommitCmd = "SET LOCK MODE TO WAIT 70";

		/// <summary>
		/// Default constructor
		/// </summary>
		public GOleDatabaseSupport()
		{			
		}

		/// <summary>
		/// Trace message
		/// </summary>
		/// <param name="s">message</param>		
		private void TraceLn(string s)
		{
		}
		
		/// <summary>
		/// Trace and throw exception with message
		/// </summary>
		/// <param name="s">message</param>		
		private void TraceAndException(string s)
		{
			TraceLn(s);
			throw new Exception(s);
		}

		/// <summary>
		/// Run SQL script after connect to database
		/// </summary>
		private void RunScriptAfterConnect()
		{	
			// Session setup errors are ignored; the connection stays usable with server defaults.
			try
			{				
				string sSQLCommand=null;
				if (moCurrentDBType==DatabaseTypeEnum.Oracle)
				{
					sSQLCommand=msOracleConnectCmd;
				}
				if (moCurrentDBType==DatabaseTypeEnum.Informix)
				{
					sSQLCommand=msInformixConnectCmd;
				}
				if (moCurrentDBType==DatabaseTypeEnum.MSSql)
				{
					sSQLCommand=msMSSQLConnectCmd;
				}
                if (sSQLCommand != null)
                {
                    UpdateDb(sSQLCommand, null);
                }
			}
			catch
			{
			}
		}
		private void RunScriptAfterEndOfTrans()
		{	
			try
			{				
				string sSQLCommand=null;				
				if (moCurrentDBType==DatabaseTypeEnum.Informix)
				{
					sSQLCommand=msInformixCommitCmd;
				}				
                if (sSQLCommand != null)
                {
                    UpdateDb(sSQLCommand, null);
                }
			}
			catch
			{
			}
		}

		/// <summary>
		/// Create new OleDbParameter by object type
		/// </summary>
		/// <param name="o">parameter object</param>
		/// <returns>new OleDbParameter</returns>
		private OleDbParameter CreateOleDbParam(object o)
		{
			// Nulls are rejected; use an EmptyParam value to pass a database NULL of a given type.
			if (o == null) throw new ArgumentNullException("Parameter is null");

			OleDbParameter param = new OleDbParameter();
			if (o is System.DateTime)
			{
				param.OleDbType = OleDbType.DBTimeStamp;
				param.Value = o;
			}
			else if (o is decimal)
			{
				param.OleDbType = OleDbType.Decimal;
				param.Value = o;
			}
			else if (o is Int16)
			{
				param.OleDbType = OleDbType.SmallInt;
				param.Value = o;
			}
			else if (o is Int32)
			{
				param.OleDbType = OleDbType.Integer;
				param.Value = o;
			}
			else if (o is string)
			{
				param.OleDbType = OleDbType.VarChar;
				param.Value = o;
			}
			else if (o is GOleDatabaseSupport.EmptyParam)
			{
				GOleDatabaseSupport.EmptyParam emptyParam = (GOleDatabaseSupport.EmptyParam) o;
				if (emptyParam == EmptyParam.PDateTime)
				{
					param.OleDbType = OleDbType.DBTimeStamp;
				}
				else if (emptyParam == EmptyParam.PDecimal)
				{
					param.OleDbType = OleDbType.Decimal;
				}
				else if (emptyParam == EmptyParam.PInt16)
				{
					param.OleDbType = OleDbType.SmallInt;
				}
				else if (emptyParam == EmptyParam.PInt32)
				{
					param.OleDbType = OleDbType.Integer;
				}
				else if (emptyParam == EmptyParam.PString)
				{
					param.OleDbType = OleDbType.VarChar;
				}
				else
				{
					throw new Exception("Unknown [OleDbConnector.EmptyParam] type");
				}
				param.Value = DBNull.Value;
			}
			else throw new Exception("Unknown parameter type["+o.GetType().Name+"] [Supported types : DateTime, Decimal, SmallInt, Integer, String, GOleDatabaseSupport.EmptyParam]");
			
			return param;			
		}
		
		/// <summary>
		/// Set input paramters to command
		/// </summary>
		/// <param name="inparams">array of paramters</param>
		private void DefineInputParameters(object[] inparams)
		{
			// Parameters are cleared on every call because one command object is reused for all
			// statements.
			oDbCommand.Parameters.Clear();
			if (inparams != null && inparams.Length != 0)
			{
				// OLE DB text parameters are positional, so array order must match the placeholder
				// order in the SQL.
				foreach (object o in inparams)
				{					
					OleDbParameter param = CreateOleDbParam(o);
					oDbCommand.Parameters.Add(param);
				}
			}
		}

		/// <summary>
		/// Close data reader
		/// </summary>
		private void CloseDataReader()
		{
			if (oDataReader != null)
			{
				oDataReader.Close();
				oDataReader = null;
			}
		}

		/// <summary>
		/// Connect to database
		/// </summary>
		/// <param name="aDBType">type of database</param>
		/// <param name="connectstring">connect string</param>
		/// <returns>true is connected, false otherwise</returns>
		public bool Connect(DatabaseTypeEnum aDBType, string connectstring)
		{
			// Reconnecting first disconnects, which commits any open transaction of the previous
			// connection.
			TraceLn("OleDbConnector.Connect ["+aDBType.ToString()+"] ["+connectstring+"]");

			if (bConnected) Disconnect();
			
			moCurrentDBType=aDBType;
			oConnection = new OleDbConnection(connectstring);
			
            try
            {
                oConnection.Open();
                oDbCommand = new OleDbCommand();
                oDbCommand.CommandTimeout=100;

                oDbCommand.Connection = oConnection;
                oDataAdapter = new OleDbDataAdapter();

                oDataReader = null;

                // Set before the first UpdateDb, which throws when not connected.
                bConnected = true;
                // For SQL Server an explicit BEGIN TRANSACTION is sent in addition to the ADO.NET
                // transaction; Commit and Rollback mirror this pairing.
                if (moCurrentDBType == DatabaseTypeEnum.MSSql)
                {
                    UpdateDb("BEGIN TRANSACTION;", null);
                }
                // The object always holds an open transaction while connected; work is only
                // persisted by Commit or Disconnect.
                oTransaction = oConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                RunScriptAfterConnect();
            }
            catch (Exception ex)
            {
                // Any failure leaves bConnected false and is reported only through the return
                // value.
                TraceLn("Exception in method [Connect] " + ex.Message);
                // Closes what was opened before the failure while bConnected is still set.
                Disconnect();
                bConnected = false;
            }
			return bConnected;
		}

		/// <summary>
		/// Disconnect from database
		/// </summary>
		public void Disconnect()
		{
			TraceLn("OleDbConnector.Disconnect");
			
			if (bConnected)
			{
				if (oDataReader!=null)
				{
					if (!oDataReader.IsClosed)
					{
						oDataReader.Close();
					}
					oDataReader = null;
				}				
				if (oTransaction!=null)
				{
					// Disconnect commits, not rolls back, pending work.
					oTransaction.Commit();
					oTransaction=null;
				}
				if (oDataAdapter != null)
				{					
					oDataAdapter = null;
				}
				if (oDbCommand != null)
				{
					oDbCommand.Dispose();
					oDbCommand = null;
				}
				if (oConnection != null)
				{
					if (oConnection.State == ConnectionState.Open)
					{
						oConnection.Close();
					}
					oConnection.Dispose();
					oConnection = null;
				}
			}
			bConnected = false;
		}

		/// <summary>
		/// Finish current transaction and start new
		/// </summary>
		public void Commit()
		{
			TraceLn("OleDbConnector.Commit");

			if (!bConnected) TraceAndException("OleDbConnector.Commit - no connection");

			// An open reader must be closed before another command runs on the same connection.
			CloseDataReader();
            if (moCurrentDBType == DatabaseTypeEnum.MSSql)
            {
                UpdateDb("COMMIT TRANSACTION;", null);
            }
			oTransaction.Commit();
            if (moCurrentDBType == DatabaseTypeEnum.MSSql)
            {
                UpdateDb("BEGIN TRANSACTION;", null);
            }
			// A new transaction is started at once so later statements always have one to enlist
			// in.
			oTransaction=oConnection.BeginTransaction(IsolationLevel.ReadCommitted);			
			RunScriptAfterEndOfTrans();
		}

		/// <summary>
		/// Rollback current transaction and start new
		/// </summary>
		public void Rollback()
		{
			TraceLn("OleDbConnector.Rollback");

			if (!bConnected) TraceAndException("OleDbConnector.Rollback - no connection");

			CloseDataReader();
			// The provider's rollback ends every level of the SQL Server transaction, the explicit
			// BEGIN TRANSACTION's too, so the server-side rollback is only sent if a level is left.
			oTransaction.Rollback();
            if (moCurrentDBType == DatabaseTypeEnum.MSSql)
            {
                UpdateDb("IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION;", null);
            }
            if (moCurrentDBType == DatabaseTypeEnum.MSSql)
            {
                UpdateDb("BEGIN TRANSACTION;", null);
            }
			oTransaction=oConnection.BeginTransaction(IsolationLevel.ReadCommitted);
			RunScriptAfterEndOfTrans();
		}

		/// <summary>
		/// Get only first row from executed query
		/// </summary>
		/// <param name="SQLSelect">SQL query</param>
		/// <param name="inputparams">input parameters for query</param>
		/// <param name="outputparams">output parameters for query</param>
		/// <returns>true is read, false otherwise</returns>
		public bool SelectFirst(string SQLSelect, object[] inputparams, out object[] outputparams)
		{
			TraceLn("OleDbConnector.SelectFirst : "+SQLSelect);

			if (!bConnected) TraceAndException("OleDbConnector.SelectFirst - no connection");
            
			CloseDataReader();
		
			DefineInputParameters(inputparams);
			oDbCommand.CommandType = CommandType.Text;
			oDbCommand.CommandText = SQLSelect;			
			oDbCommand.Transaction = oTransaction;
            // The reader stays open for SelectNext until the next command or Disconnect closes it.
            oDataReader = oDbCommand.ExecuteReader();
			return SelectNext(out outputparams);
		}
		
		/// <summary>
		/// Get next row from select
		/// </summary>
		/// <param name="outputparams">output parameters of result</param>
		/// <returns>true is read, false otherwise</returns>
		public bool SelectNext(out object[] outputparams)
		{
			TraceLn("OleDbConnector.SelectNext");

			if (!bConnected) TraceAndException("OleDbConnector.SelectNext - no connection");

            
			// Calling this before any SelectFirst throws, because oDataReader is null.
			if (oDataReader.Read())
			{				
				if (oDataReader.FieldCount>0)
				{
					outputparams = new object[oDataReader.FieldCount];
					oDataReader.GetValues(outputparams);					
					return true;
				}
				else
				{
					outputparams = null;
					return false;
				}
			}
			else
			{
				outputparams = null;
				return false;
			}
		}

		/// <summary>
		/// Read first rows from result as string
		/// </summary>
		/// <param name="SQLSelect">SQL query</param>
		/// <param name="inputparams">input parameters for query</param>
		/// <param name="defaultvalue">default value</param>
		/// <returns>string value</returns>
		public string SelectStr(string SQLSelect, object[] inputparams, string defaultvalue)
		{
			// Returns defaultvalue when there is no row or the first column is NULL; a non-string
			// value throws on the cast.
			string rslt=defaultvalue;
			object[] outputparams=null;
			if (SelectFirst(SQLSelect, inputparams, out outputparams) && outputparams.Length>0)
			{
				if (outputparams[0] is System.DBNull)
				{
					rslt=defaultvalue;
				}
				else
				{
					rslt=(string) outputparams[0];
				}
			}
			return rslt;
		}
  
		/// <summary>
		/// Read first rows from result as int
		/// </summary>
		/// <param name="SQLSelect">SQL query</param>
		/// <param name="inputparams">input parameters for query</param>
		/// <param name="defaultvalue">default value</param>
		/// <returns>int value</returns>
		public int SelectInt(string SQLSelect, object[] inputparams, int defaultvalue)
		{
			int rslt=defaultvalue;
			object[] outputparams;
			if (SelectFirst(SQLSelect, inputparams, out outputparams) && outputparams.Length>0)
			{
				if (outputparams[0] is System.DBNull)
				{
					rslt=defaultvalue;
				}
				else
				{
					// The cast is an unboxing, so a column not returned as Int32 (e.g. decimal or
					// Int16) throws.
					rslt=(int) outputparams[0];
				}
			}
			return rslt;
		}

		/// <summary>
		/// Return data as DataTable
		/// </summary>
		/// <param name="SQLSelect">SQL query</param>
		/// <param name="inputparams">input parameters for query</param>
		/// <param name="DataTableName">name of result table</param>
		/// <returns>DataTable</returns>
		public DataTable SelectDataTable(string SQLSelect, object[] inputparams, string DataTableName)
		{
			TraceLn("OleDbConnector.SelectDataTable : "+SQLSelect);

			if (!bConnected) TraceAndException("OleDbConnector.SelectDataTable - no connection");

			DataTable result = new DataTable(DataTableName);

			CloseDataReader();
	
			oDbCommand.CommandType = CommandType.Text;
			oDbCommand.CommandText = SQLSelect;						
			oDbCommand.Transaction = oTransaction;
			DefineInputParameters(inputparams);
			oDataAdapter.SelectCommand = oDbCommand;
			oDataAdapter.Fill(result);
			return result;
		}
		
		/// <summary>
		/// Execute SQL command without resultset
		/// </summary>
		/// <param name="sSQLCommand">SQL command</param>
		/// <param name="inputparams">input parameters</param>
		/// <returns>Number of changed row</returns>
		public int UpdateDb(string sSQLCommand, object[] inputparams)
		{
			TraceLn("OleDbConnector.UpdateDb : "+sSQLCommand);

			if (!bConnected) TraceAndException("OleDbConnector.UpdateDb - no connection");
												
			CloseDataReader();

			DefineInputParameters(inputparams);
			oDbCommand.CommandType = CommandType.Text;
			oDbCommand.CommandText = sSQLCommand;
			oDbCommand.Transaction = oTransaction;
			return oDbCommand.ExecuteNonQuery();
		}
		public bool Connected
		{
			get 
			{
				return this.bConnected;
			}
		}
	}
}
