// Stand-in for the parts of System.Data.OleDb that ExtractXlsProgram calls, in place of the Jet
// OLE DB provider, which exists on Windows only. It reads Excel 97-2003 workbooks through
// ExcelDataReader as Jet does for "Excel 8.0;HDR=No;IMEX=1": every row is data from the sheet's
// first row on, a column holding more than one type of value in its first 8 rows comes back as
// text, and an empty cell is DBNull.Value.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace System.Data.OleDb
{
	/// <summary>
	/// Schema tables that GetOleDbSchemaTable can return.
	/// </summary>
	internal static class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("5b1c2f3a-8d4e-4f60-9a7b-1c2d3e4f5a6b");
	}

	/// <summary>
	/// A workbook named by the Data Source of the connection string; Open reads all its sheets.
	/// </summary>
	internal class OleDbConnection
	{
		private string _FileName;
		private Dictionary<string, OleDbDataReader> _Sheets;

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			_FileName = builder["Data Source"].ToString();
		}

		public void Open()
		{
			_Sheets = new Dictionary<string, OleDbDataReader>();
			using (FileStream stream = File.OpenRead(_FileName))
			using (IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream))
			{
				do
				{
					List<object[]> rows = new List<object[]>();
					while (reader.Read())
						rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) ?? DBNull.Value).ToArray());
					_Sheets[reader.Name] = new OleDbDataReader(rows, reader.FieldCount);
				}
				while (reader.NextResult());
			}
		}

		public void Close()
		{
			_Sheets = null;
		}

		/// <summary>
		/// Lists the sheets as tables, in name order, each as Name$ in column TABLE_NAME (quoted
		/// 'Name$' when the name has a space).
		/// </summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			DataTable table = new DataTable();
			foreach (string column in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" })
				table.Columns.Add(column);
			foreach (string name in _Sheets.Keys.OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
				table.Rows.Add(null, null, name.Contains(" ") ? "'" + name + "$'" : name + "$", "TABLE");
			return table;
		}

		/// <summary>
		/// The rows of one sheet, named as in SELECT * FROM [Name$].
		/// </summary>
		public OleDbDataReader ReadSheet(string table)
		{
			return _Sheets[table.Trim('\'').TrimEnd('$')];
		}
	}

	/// <summary>
	/// A SELECT * FROM [Name$] query of one sheet.
	/// </summary>
	internal class OleDbCommand
	{
		private string _CommandText;
		private OleDbConnection _Connection;

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			_CommandText = commandText;
			_Connection = connection;
		}

		public OleDbDataReader ExecuteReader()
		{
			int start = _CommandText.IndexOf('[') + 1;
			return _Connection.ReadSheet(_CommandText.Substring(start, _CommandText.IndexOf(']') - start));
		}
	}

	/// <summary>
	/// Reads the rows of a sheet, FieldCount values each.
	/// </summary>
	internal class OleDbDataReader
	{
		private const int TypeGuessRows = 8;
		private List<object[]> _Rows;
		private int _Row = -1;

		public OleDbDataReader(List<object[]> rows, int fieldCount)
		{
			_Rows = rows;
			FieldCount = fieldCount;
			for (int column = 0; column < fieldCount; column++)
			{
				IEnumerable<Type> types = rows.Take(TypeGuessRows).Select(r => r[column]).Where(v => v != DBNull.Value).Select(v => v.GetType());
				if (types.Distinct().Count() > 1)
					foreach (object[] row in rows.Where(r => r[column] != DBNull.Value))
						row[column] = Convert.ToString(row[column], CultureInfo.InvariantCulture);
			}
		}

		public int FieldCount { get; private set; }

		public bool Read()
		{
			_Row++;
			return _Row < _Rows.Count;
		}

		public object GetValue(int ordinal)
		{
			return _Rows[_Row][ordinal];
		}
	}
}
