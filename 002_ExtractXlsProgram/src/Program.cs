/*
 * Reads the first worksheet of an Excel file through the Jet OLE DB provider and replaces one data
 * group's rows in the PostgreSQL table pegawai with that sheet's contents. Main takes the file
 * path and group name from the arguments, checks the file, and gets the sheet list from
 * GetSheetNames. It then clears the group with DeleteData and passes columns 1 to 14 of each data
 * row to InsertData. Both database helpers open and close their own connection from the shared
 * _cnstr, one per call. Each message Main prints is followed by a two-second pause.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Collections;
using System.Transactions;
using Npgsql;

namespace ExtractXlsProgram
{
    class Program
    {
        /// <summary>
        /// Shared by InsertData and DeleteData, which build a new connection from it on every call.
        /// </summary>
        public static string _cnstr = "Server=localhost;Port=5432;User Id=postgres;Password=YOUR_PASSWORD;Database=prt;";

	/// <summary>
	/// The arguments go to the columns in order: f01 to nopegawai, f02 to namapegawai, f03 to
	/// cifno, and f04 to f14 to tki1 through dep6. Values pass through as the reader returned them,
	/// so their database types follow the cell types.
	/// </summary>
	public static void InsertData(
            object f01, 
            object f02, 
            object f03, 
            object f04, 
            object f05, 
            object f06, 
            object f07, 
            object f08, 
            object f09, 
            object f10, 
            object f11, 
            object f12, 
            object f13, 
            object f14,
            string datagroup
        )
	{
          NpgsqlConnection conn = new NpgsqlConnection(_cnstr);
          conn.Open();
          string sql = "insert into pegawai(nopegawai,namapegawai,cifno,tki1,tki2,tap1,tap2,tap3,dep1,dep2,dep3,dep4,dep5,dep6,datagroup) ";

          sql += "values(@f01,@f02,@f03,@f04,@f05,@f06,@f07,@f08,@f09,@f10,@f11,@f12,@f13,@f14,@datagroup)";

          NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);

          cmd.Parameters.Add("@f01", f01);
          cmd.Parameters.Add("@f02", f02);
          cmd.Parameters.Add("@f03", f03);
          cmd.Parameters.Add("@f04", f04);
          cmd.Parameters.Add("@f05", f05);
          cmd.Parameters.Add("@f06", f06);
          cmd.Parameters.Add("@f07", f07);
          cmd.Parameters.Add("@f08", f08);
          cmd.Parameters.Add("@f09", f09);
          cmd.Parameters.Add("@f10", f10);
          cmd.Parameters.Add("@f11", f11);
          cmd.Parameters.Add("@f12", f12);
          cmd.Parameters.Add("@f13", f13);
          cmd.Parameters.Add("@f14", f14);
          cmd.Parameters.Add("@datagroup", datagroup);

          cmd.ExecuteNonQuery();
          conn.Close();
	}

	/// <summary>
	/// Removes every row tagged with the group, so loading the same file twice under one group does
	/// not duplicate rows.
	/// </summary>
	public static void DeleteData(string datagroup)
	{
          NpgsqlConnection conn = new NpgsqlConnection(_cnstr);
          conn.Open();
          string sql = "delete from pegawai where datagroup=@datagroup";
          NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
          cmd.Parameters.Add("@datagroup", datagroup);
          cmd.ExecuteNonQuery();
          conn.Close();
	}

	/// <summary>
	/// Returns the names of the workbook's tables with the "$" and "'" characters removed. If
	/// anything throws, it prints the error, pauses, and returns what it gathered so far, which is
	/// often an empty list; Main treats an empty list as a bad file.
	/// </summary>
	public static ArrayList GetSheetNames(string filename)
	{
          ArrayList sheetnames = new ArrayList();

          try
          {
            // HDR=No makes the first sheet row data rather than column names, and IMEX=1 asks the
            // driver to read mixed-type columns as text.
            string sourceNameSql = "Provider=Microsoft.Jet.OLEDB.4.0" +
                                    ";Data Source=" + filename +
                                    @";Extended Properties=""Excel 8.0;HDR=No;" +
                                    "IMEX=1\";";

            OleDbConnection sourceConnection = new OleDbConnection(sourceNameSql);
            sourceConnection.Open();

            // The restriction keeps only entries whose type is "TABLE"; column 2 of each schema
            // row holds the table name.
            DataTable schemaTable = sourceConnection.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new Object[] { null, null, null, "TABLE" });

            if (schemaTable.Rows.Count > 0)
            {
                foreach (DataRow dr in schemaTable.Rows)
                {
                  String sheetName = dr[2].ToString();
                  sheetName = sheetName.Replace("$", "").Replace("'", "");
                  sheetnames.Add(sheetName);
                }
            }

            sourceConnection.Close();

            return sheetnames;

          }
          catch (Exception e)
          {
            Console.WriteLine("System Error getsheetname : " + e.Message + "\r\n\r\n" + e.StackTrace);
            Thread.Sleep(2000);
          }

          return sheetnames;
        }


        static void Main(string[] args)
        {

          string file_path = "datapegawai.xls";
          string datagroup = "DEFAULT";

          // Arguments are positional: the first overrides the file path and the second overrides
          // the group, so a group cannot be given without a path.
          if (args.Length >= 1)
          {
            file_path = args[0];
          }

          if (args.Length >= 2)
          {
            datagroup = args[1];
          }

          if (!File.Exists(file_path))
          {
            Console.WriteLine("System Error : File not exist " + file_path);
            Thread.Sleep(2000);
            return;
          }

          ArrayList tsheetnames = GetSheetNames(file_path);

          if (tsheetnames.Count < 1)
          {
            Console.WriteLine("System Error : Incorrect file " + file_path);
            Thread.Sleep(2000);
            return;
          }

          // Only the first name returned is loaded; any other sheets are ignored.
          string sheetname = tsheetnames[0].ToString();

		int cnt = 0;

		// All rows of the data group are deleted before the sheet is read. The delete and every
		// insert run in one transaction, with no time limit, so a failure while reading or
		// inserting leaves the group as it was.
		TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, TimeSpan.Zero);
		DeleteData(datagroup);

          Console.WriteLine("Processing " + file_path + " sheetname is " + sheetname);

          try
          {
            string sourceSql = "Provider=Microsoft.Jet.OLEDB.4.0" +
                                    ";Data Source=" + file_path +
                                    @";Extended Properties=""Excel 8.0;HDR=No;" +
                                    "IMEX=1\";";


            OleDbConnection sourceConnection = new OleDbConnection(sourceSql);
            sourceConnection.Open();

            // The "$" stripped in GetSheetNames is added back because Jet addresses a whole
            // worksheet as [name$].
            OleDbCommand sourceCommand = new OleDbCommand("SELECT * FROM [" + sheetname + "$]", sourceConnection);

            OleDbDataReader dr = sourceCommand.ExecuteReader();

            while (dr.Read())
            {

              // Checked on every row, including the skipped ones, so a narrow sheet fails on its
              // first row. Closing here and then throwing sends control to the catch, which
              // disposes the scope without completing it.
              if (dr.FieldCount < 15)
              {
                sourceConnection.Close();
                throw new Exception("Error : Xls file field count < 15");
              }

	    cnt++;

		// The first four rows are treated as headings. For example, a sheet with 10 rows gives cnt
		// = 10, six inserts, and "rows inserted : 6".
		if (cnt <= 4)
		{
			continue;
		}

              // Column 0 is never read; the fourteen stored fields start at column 1.
              var f01 = dr.GetValue(1);
              var f02 = dr.GetValue(2);
              var f03 = dr.GetValue(3);
              var f04 = dr.GetValue(4);
              var f05 = dr.GetValue(5);
              var f06 = dr.GetValue(6);
              var f07 = dr.GetValue(7);
              var f08 = dr.GetValue(8);
              var f09 = dr.GetValue(9);
              var f10 = dr.GetValue(10);
              var f11 = dr.GetValue(11);
              var f12 = dr.GetValue(12);
              var f13 = dr.GetValue(13);
              var f14 = dr.GetValue(14);

              // Empty cells become empty strings instead of database nulls, so blank cells are
              // stored as "".
              if (f01 == DBNull.Value) f01 = "";
              if (f02 == DBNull.Value) f02 = "";
              if (f03 == DBNull.Value) f03 = "";
              if (f04 == DBNull.Value) f04 = "";
              if (f05 == DBNull.Value) f05 = "";
              if (f06 == DBNull.Value) f06 = "";
              if (f07 == DBNull.Value) f07 = "";
              if (f08 == DBNull.Value) f08 = "";
              if (f09 == DBNull.Value) f09 = "";
              if (f10 == DBNull.Value) f10 = "";
              if (f11 == DBNull.Value) f11 = "";
              if (f12 == DBNull.Value) f12 = "";
              if (f13 == DBNull.Value) f13 = "";
              if (f14 == DBNull.Value) f14 = "";

              InsertData(
                f01, 
                f02, 
                f03, 
                f04, 
                f05, 
                f06, 
                f07, 
                f08, 
                f09, 
                f10, 
                f11, 
                f12, 
                f13, 
                f14, 
                datagroup
              );

            }

            sourceConnection.Close();
            // Complete must run before Dispose for the delete and the inserts to be kept.
            scope.Complete();
            scope.Dispose();

            Console.WriteLine("rows inserted : " + (cnt - 4).ToString());

            Console.WriteLine("BYE ...");
            Thread.Sleep(2000);

          }
          catch (Exception e)
          {
            // Disposing without Complete discards the delete and any inserts made so far.
            scope.Dispose();
            Console.WriteLine("System Error : " + e.Message + "\r\n\r\n" + e.StackTrace);
            // A nonzero exit code lets a calling script detect the failure, since the message
            // alone only goes to the console.
            Environment.ExitCode = 1;
            Thread.Sleep(2000);
          }
				

        }
    }
}
