using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Npgsql;
using Xunit;

// The tests share database prt and table prtrule, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrtData.Tests
{
	/// <summary>
	/// Database access, the built programs and scratch folders for the tests.
	/// </summary>
	static class TestSupport
	{
		public const string ConnectionString = "Server=localhost;Port=5432;User Id=postgres;Password=YOUR_PASSWORD;Database=prt;";

		/// <summary>
		/// Runs one statement whose values are passed as @p0, @p1 and so on.
		/// </summary>
		public static void Execute(string sql, params object[] values)
		{
			Query(sql, values);
		}

		/// <summary>
		/// Returns the rows of a query, each value as text.
		/// </summary>
		public static List<string[]> Query(string sql, params object[] values)
		{
			List<string[]> rows = new List<string[]>();
			using (NpgsqlConnection cn = new NpgsqlConnection(ConnectionString))
			{
				cn.Open();
				NpgsqlCommand cmd = new NpgsqlCommand(sql, cn);
				for (int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("p" + i, values[i]);
				using (NpgsqlDataReader dr = cmd.ExecuteReader())
					while (dr.Read())
						rows.Add(Enumerable.Range(0, dr.FieldCount).Select(i => dr.IsDBNull(i) ? null : dr.GetValue(i).ToString()).ToArray());
			}
			return rows;
		}

		/// <summary>
		/// Replaces every rule in prtrule; each rule is rulecode, rulepriority, then its slots as
		/// operand, operator and data operator, three at a time.
		/// </summary>
		public static void SetRules(params object[][] rules)
		{
			Execute("delete from prtrule");
			foreach (object[] rule in rules)
				Execute(@"insert into prtrule(rulecode, rulepriority, ruleoperand1, ruleoperator1, ruledataoperator1,
					ruleoperand2, ruleoperator2, ruledataoperator2) values(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
					rule.Concat(Enumerable.Repeat<object>("", 8 - rule.Length)).ToArray());
		}

		/// <summary>
		/// The solution's folder; the tests run from tests/PrtData.Tests/bin/CONFIGURATION/net48.
		/// </summary>
		static DirectoryInfo Output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
		static string Root = Output.Parent.Parent.Parent.Parent.Parent.FullName;

		/// <summary>
		/// A file of the tests' data folder.
		/// </summary>
		public static string Data(string name)
		{
			return Path.Combine(Root, "tests", "PrtData.Tests", "data", name);
		}

		/// <summary>
		/// Runs a built program of the solution with mono, as a user does, with standard input
		/// closed, and returns what it printed.
		/// </summary>
		public static string Run(string part, string program, params string[] args)
		{
			string exe = Path.Combine(Root, part, "bin", Output.Parent.Name, Output.Name, program);
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			using (Process process = Process.Start(start))
			{
				process.StandardInput.Close();
				string printed = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000), program + " did not end");
				return printed;
			}
		}

		/// <summary>
		/// Lays out a line of a statement print file: pairs of a column and the text from it on.
		/// </summary>
		public static string Line(params object[] columnsAndTexts)
		{
			string line = "";
			for (int i = 0; i < columnsAndTexts.Length; i += 2)
				line = line.PadRight((int)columnsAndTexts[i]) + columnsAndTexts[i + 1];
			return line;
		}

		/// <summary>
		/// Puts two rules in prtrule, a company deposit and a fee, and writes a folder with one .prt1
		/// statement file of account 0123456789 over January and February 2020, on two pages.
		/// </summary>
		public static string StatementFolder()
		{
			SetRules(new object[] { "SETORANPERUSAHAAN", 1, "SETORAN", "STARTWITH", "AFTER", "DARI", "CONTAIN", "AFTER" },
				new object[] { "BIAYA", 2, "ADM", "CONTAIN", "BEFORE" });
			string[][] pages =
			{
				new[]
				{
					Line(43, "SALDO AWAL", 104, "10,000.00"),
					Line(0, "05/01/2020", 14, "05/01/2020", 29, "DOC001", 43, "SETORAN PT MAJU", 80, "1,500.00", 103, "K", 104, "11,500.00"),
					Line(43, "TRF DARI PT MAJU"),
					Line(43, "GAJI JANUARI"),
					Line(0, "10/01/2020", 14, "10/01/2020", 29, "DOC002", 43, "SETORAN TUNAI", 80, "500.00", 103, "K", 104, "12,000.00"),
					Line(80, "S.E & O"),
				},
				new[]
				{
					Line(0, "03/02/2020", 14, "04/02/2020", 29, "DOC003", 43, "BIAYA ADM BULANAN", 80, "2,500.00", 103, "D", 104, "9,500.00"),
					Line(0, "JUMLAH", 80, "4,500.00"),
					Line(80, "S.E & O"),
				},
			};
			List<string> lines = new List<string>();
			foreach (string[] page in pages)
			{
				lines.Add(Line(0, "      CABANG  :", 17, "KCU JAKARTA", 94, "TAPLUS PEGAWAI".PadRight(28)));
				lines.Add("");
				lines.Add(Line(0, "LAPORAN REKENING", 73, "01/01/2020 - 29/02/2020".PadRight(26)));
				lines.Add("");
				lines.Add(Line(0, "BUDI SANTOSO", 60, "NO. REKENING :", 75, "0123456789"));
				lines.Add(Line(0, "JL. MERDEKA 1", 60, "NPWP        :", 75, "12.345.678.9"));
				lines.Add(Line(0, "JAKARTA", 60, "MATA UANG   :", 75, "IDR"));
				lines.Add("TGL TRANS     TGL VALUTA     NO DOK        URAIAN");
				lines.Add(new string('-', 120));
				lines.AddRange(Enumerable.Repeat("", 5));
				lines.AddRange(page);
			}
			string folder = NewFolder();
			File.WriteAllLines(Path.Combine(folder, "rekening.prt1"), lines);
			return folder;
		}

		/// <summary>
		/// A new empty folder under the system's temporary folder.
		/// </summary>
		public static string NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "prt-test-" + Guid.NewGuid().ToString("N"))).FullName;
		}
	}
}
