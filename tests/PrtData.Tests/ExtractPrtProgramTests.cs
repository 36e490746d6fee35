using System.IO;
using System.Linq;
using ExtractPrtProgram;
using Xunit;
using static PrtData.Tests.TestSupport;

namespace PrtData.Tests
{
	public class ExtractPrtProgramTests
	{
		const string Rows = @"select cabang, product, period, nama, norek, npwp, matauang, tgltrans, tglvaluta, docno,
			uraian1, uraian2, uraian3, uraian4, mutasi1, mutasi2, saldo, rulecode, ruledata1, ruledata2, ruledata3,
			tanggal::text, mutasi, saldoakhir, saldoawal from prtdata where datagroup=@p0 order by tanggal nulls first";

		[Fact]
		public void LoadsStatementFilesIntoTheGroupAndReplacesItOnARerun()
		{
			string folder = StatementFolder();

			for (int run = 0; run < 2; run++)
			{
				Assert.Contains("Done.", Run("001_ExtractPrtProgram", "ExtractPrtProgram.exe", folder, "T001"));
				var rows = Query(Rows, "T001");
				Assert.Equal(4, rows.Count);
				Assert.Equal(new[] { "KCU JAKARTA", "TAPLUS PEGAWAI", "01/01/2020 - 29/02/2020", "BUDI SANTOSO", "0123456789", "12.345.678.9", "IDR",
					"", "", "", "SALDO AWAL", "", "", "", "", "", "10,000.00", "?", "", "", "", null, "0", "10000", "10000" }, rows[0]);
				Assert.Equal(new[] { "05/01/2020", "05/01/2020", "DOC001", "SETORAN PT MAJU", "TRF DARI PT MAJU", "GAJI JANUARI", "",
					"1,500.00", "K", "11,500.00", "SETORANPERUSAHAAN", "PT MAJU", "PT MAJU", "", "2020-01-05", "1500", "11500", "10000" }, rows[1].Skip(7));
				Assert.Equal(new[] { "10/01/2020", "10/01/2020", "DOC002", "SETORAN TUNAI", "", "", "",
					"500.00", "K", "12,000.00", "?", "", "", "", "2020-01-10", "500", "12000", "11500" }, rows[2].Skip(7));
				Assert.Equal(new[] { "03/02/2020", "04/02/2020", "DOC003", "BIAYA ADM BULANAN", "", "", "",
					"2,500.00", "D", "9,500.00", "BIAYA", "BIAYA", "", "", "2020-02-03", "-2500", "9500", "12000" }, rows[3].Skip(7));
			}
		}

		[Fact]
		public void AnOpeningBalanceLineThatEndsBeforeColumn104GetsABalanceOfZero()
		{
			string file = Path.Combine(StatementFolder(), "rekening.prt1");
			File.WriteAllLines(file, File.ReadAllLines(file).Select(ln => ln.Contains("SALDO AWAL") ? Line(43, "SALDO AWAL").PadRight(102) : ln));

			Assert.Contains("Done.", Run("001_ExtractPrtProgram", "ExtractPrtProgram.exe", Path.GetDirectoryName(file), "T001SALDO"));
			Assert.Equal(new[] { "SALDO AWAL", "0", "0", "0" }, Query("select uraian1, saldo, saldoakhir, saldoawal from prtdata where datagroup=@p0 and tgltrans=''", "T001SALDO").Single());
		}

		[Fact]
		public void AnEmptyFolderLeavesTheGroupAlone()
		{
			Execute("delete from prtdata where datagroup='T001EMPTY'; insert into prtdata(datagroup) values('T001EMPTY')");

			Assert.Contains("No Files at", Run("001_ExtractPrtProgram", "ExtractPrtProgram.exe", NewFolder(), "T001EMPTY"));
			Assert.Single(Query("select 1 from prtdata where datagroup=@p0", "T001EMPTY"));
		}

		/// <summary>
		/// Sets one slot of the rule and tests "SETORAN PT MAJU" in that slot alone; returns whether
		/// the rule matched and the rule data that the slot pulled out.
		/// </summary>
		static (bool, string) MatchSlot(int slot, string operand, string ruleOperator, string dataOperator)
		{
			PrtRule rule = new PrtRule();
			typeof(PrtRule).GetProperty("RuleOperand" + slot).SetValue(rule, operand);
			typeof(PrtRule).GetProperty("RuleOperator" + slot).SetValue(rule, ruleOperator);
			typeof(PrtRule).GetProperty("RuleDataOperator" + slot).SetValue(rule, dataOperator);
			string[] data = { "", "", "" };
			data[slot - 1] = "SETORAN PT MAJU";
			string[] ruledata = new string[3];
			bool matched = rule.ProcessRule(data[0], data[1], data[2], out ruledata[0], out ruledata[1], out ruledata[2], "TAPLUS PEGAWAI");
			return (matched, ruledata[slot - 1]);
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		public void EachSlotMatchesByItsOperatorAndPullsOutRuleData(int slot)
		{
			Assert.Equal((true, "PT MAJU"), MatchSlot(slot, "SETORAN", "STARTWITH", "AFTER"));
			Assert.Equal((true, ""), MatchSlot(slot, "SETORAN", "STARTWITH", "BEFORE"));
			Assert.Equal((false, ""), MatchSlot(slot, "PT", "STARTWITH", "AFTER"));
			Assert.Equal((true, "MAJU"), MatchSlot(slot, "PT", "CONTAIN", "AFTER"));
			Assert.Equal((true, "SETORAN"), MatchSlot(slot, "PT", "CONTAIN", "BEFORE"));
			Assert.Equal((true, ""), MatchSlot(slot, "PT", "CONTAIN", ""));
			Assert.Equal((false, ""), MatchSlot(slot, "GAJI", "CONTAIN", "AFTER"));
			Assert.Equal((true, ""), MatchSlot(slot, "GAJI", "IGNORE", "AFTER"));
			Assert.Equal((true, ""), MatchSlot(slot, "GAJI", "", ""));
			Assert.Equal((false, ""), MatchSlot(slot, "SETORAN", "EQUALS", "AFTER"));
		}

		[Fact]
		public void AProductPrefixLimitsTheRuleAndEverySlotMustPass()
		{
			PrtRule rule = new PrtRule { Product = "TAPLUS", RuleOperand1 = "SETORAN", RuleOperator1 = "STARTWITH", RuleDataOperator1 = "AFTER" };
			string d1, d2, d3;

			Assert.True(rule.ProcessRule("SETORAN PT MAJU", "", "", out d1, out d2, out d3, "TAPLUS PEGAWAI"));
			Assert.Equal("PT MAJU", d1);
			Assert.False(rule.ProcessRule("SETORAN PT MAJU", "", "", out d1, out d2, out d3, "DEPOSITO"));
			Assert.Equal("", d1);
			rule.RuleOperand3 = "GAJI";
			rule.RuleOperator3 = "CONTAIN";
			Assert.False(rule.ProcessRule("SETORAN PT MAJU", "", "BONUS", out d1, out d2, out d3, "TAPLUS PEGAWAI"));
		}

		[Fact]
		public void TheRuleListTakesTheFirstMatchByPriorityAndNullWhenNoneMatches()
		{
			SetRules(new object[] { "LATER", 2, "SETORAN", "STARTWITH", "AFTER" },
				new object[] { "FIRST", 1, "PT", "CONTAIN", "BEFORE" },
				new object[] { "LAST", 3, "SETORAN", "STARTWITH", "" });
			PrtRuleList rules = new PrtRuleList();
			string d1, d2, d3;

			Assert.Equal("FIRST", rules.ProcessRule("SETORAN PT MAJU", "", "", out d1, out d2, out d3, "TAPLUS PEGAWAI").RuleCode);
			Assert.Equal("SETORAN", d1);
			Assert.Equal("LATER", rules.ProcessRule("SETORAN BUNGA", "", "", out d1, out d2, out d3, "TAPLUS PEGAWAI").RuleCode);
			Assert.Equal("BUNGA", d1);
			Assert.Null(rules.ProcessRule("BIAYA ADM", "", "", out d1, out d2, out d3, "TAPLUS PEGAWAI"));
			Assert.Equal(new[] { "", "", "" }, new[] { d1, d2, d3 });
		}
	}
}
