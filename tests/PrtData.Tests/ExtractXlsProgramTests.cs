using System.IO;
using Xunit;
using static PrtData.Tests.TestSupport;

namespace PrtData.Tests
{
	public class ExtractXlsProgramTests
	{
		const string Rows = @"select nopegawai, namapegawai, cifno, tki1, tki2, tap1, tap2, tap3, dep1, dep2, dep3, dep4, dep5, dep6
			from pegawai where datagroup=@p0 order by nopegawai";

		[Fact]
		public void LoadsTheEmployeeListIntoTheGroupAndReplacesItOnARerun()
		{
			for (int run = 0; run < 2; run++)
			{
				string printed = Run("002_ExtractXlsProgram", "ExtractXlsProgram.exe", Data("employees.xls"), "T002");
				Assert.Contains("sheetname is Data Pegawai", printed);
				Assert.Contains("rows inserted : 3", printed);
				var rows = Query(Rows, "T002");
				Assert.Equal(3, rows.Count);
				Assert.Equal(new[] { "10001", "BUDI SANTOSO", "CIF001", "0123456789", "0123456790", "T01", "T02", "T03", "D01", "D02", "D03", "D04", "D05", "D06" }, rows[0]);
				Assert.Equal(new[] { "10002", "SITI AMINAH", "CIF002", "0223456789", "", "T11", "T12", "T13", "D11", "D12", "D13", "D14", "D15", "D16" }, rows[1]);
				Assert.Equal("AGUS SALIM", rows[2][1]);
			}
		}

		[Fact]
		public void AMissingFileOrANarrowSheetIsReportedAndLeavesTheGroupAlone()
		{
			Run("002_ExtractXlsProgram", "ExtractXlsProgram.exe", Data("employees.xls"), "T002ERR");
			Assert.Contains("System Error : File not exist", Run("002_ExtractXlsProgram", "ExtractXlsProgram.exe", Path.Combine(NewFolder(), "datapegawai.xls"), "T002ERR"));
			Assert.Contains("Error : Xls file field count < 15", Run("002_ExtractXlsProgram", "ExtractXlsProgram.exe", Data("narrow.xls"), "T002ERR"));
			Assert.Equal(3, Query("select 1 from pegawai where datagroup=@p0", "T002ERR").Count);
		}
	}
}
