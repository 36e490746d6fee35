/*
 * Reads fixed-width .prt1 report files from a folder, cuts account header fields and transaction
 * lines out by column position, and inserts one prtdata row per transaction or opening balance
 * under a chosen data group. Main gathers each file's header block and the data lines of every
 * page, then passes them to LoadToDatabase, which joins multi-line transactions and tags each
 * record with the first matching rule from PrtRuleList. Rules are read once from the prtrule table
 * and evaluated by PrtRule, which tests up to three description lines and can cut a value out of
 * each. The data group's rows are deleted before a run, and after all files are loaded
 * UpdateTanggal turns the stored text dates and amounts into typed columns.
 */
using System;
using System.Collections;
using System.IO;
using System.Data;
using Npgsql;

namespace ExtractPrtProgram
{

	class Program
	{
		/// <summary>
		/// Connection settings used by every method here and also by PrtRuleList.Load through
		/// Program._cnstr.
		/// </summary>
		public static string _cnstr = "Server=localhost;Port=5432;User Id=postgres;Password=YOUR_PASSWORD;Database=prt;";
		/// <summary>
		/// Twenty-five named placeholders; each insert path in LoadToDatabase clears the parameters
		/// and adds all of them again before executing.
		/// </summary>
		static string _insert_qry = @"
			INSERT INTO prtdata(
			            batch_uid, batch_dtm, filename, cabang, product, period, 
			            nama, norek, npwp, matauang, tgltrans, tglvaluta, docno, uraian1, 
			            uraian2, uraian3, uraian4, mutasi1, mutasi2, saldo, rulecode, ruledata1, ruledata2, ruledata3
			            ,datagroup
			            )
			    VALUES (
			            @batch_uid, @batch_dtm, @filename, @cabang, @product, @period, 
			            @nama, @norek, @npwp, @matauang, @tgltrans, @tglvaluta, @docno, @uraian1, 
			            @uraian2, @uraian3, @uraian4, @mutasi1, @mutasi2, @saldo, @rulecode, @ruledata1, @ruledata2, @ruledata3
			            ,@datagroup
			            );

				";
		/// <summary>
		/// Static field initializers run in textual order, so _cnstr is already set when the
		/// PrtRuleList constructor reads it; moving this line above _cnstr would break the rule
		/// load. Rules are loaded once, before any file is processed.
		/// </summary>
		static PrtRuleList _Rules = new PrtRuleList();
		/// <summary>
		/// Removes every prtdata row of the data group, so a rerun with the same group replaces its
		/// rows instead of adding to them, then runs VACUUM to reclaim the space as a separate
		/// command.
		/// </summary>
		static void DeleteDataGroup(string datagroup)
		{
			NpgsqlConnection cn = new NpgsqlConnection(_cnstr);
			cn.Open();
			NpgsqlCommand cmd = new NpgsqlCommand(@"delete from prtdata where datagroup=@datagroup",cn);
			cmd.Parameters.Add("@datagroup",datagroup);
			cmd.ExecuteNonQuery();
			cmd.CommandText=@"vacuum";
			// VACUUM takes no parameters, so the datagroup parameter is removed first.
			cmd.Parameters.Clear();
			cmd.ExecuteNonQuery();

			cn.Close();

		}
		/// <summary>
		/// Turns one file's lines into prtdata rows. A line with a date in columns 0-9 starts a
		/// transaction, and up to three undated lines after it add description text. A transaction
		/// is buffered in the v_ variables and inserted only when the next dated line or the end of
		/// the data arrives. An opening balance line is inserted at once.
		/// </summary>
		static void LoadToDatabase(Guid batch_uid,DateTime batch_dtm,string filename,
							 ArrayList headers,ArrayList data,ArrayList datacek,string datagroup)
		{
			// headers[0] is the line that starts with the CABANG label, so the branch is columns
			// 17-93 and the product is 94-121. Fewer than seven header lines, or a line shorter
			// than its start column, makes the indexer or Substring throw. Main's catch then
			// reports the error and stops the run.
			string v_cabang = headers[0].ToString().Substring(17,77).Trim();
			string v_product = headers[0].ToString().Substring(94,28).Trim();
			string v_period = headers[2].ToString().Substring(73,26).Trim();
			string v_nama = headers[4].ToString().Substring(0,60).Trim();
			string v_norek = headers[4].ToString().Substring(75).Trim();
			string v_npwp = headers[5].ToString().Substring(75).Trim();
			string v_matauang = headers[6].ToString().Substring(75).Trim();

			// State of the transaction being assembled; an empty v_tgltrans means none is pending
			// yet.
			string v_tgltrans="";
			string v_tglvaluta="";
			string v_docno="";
			string v_uraian1 = "";
			string v_uraian2 = "";
			string v_uraian3 = "";
			string v_uraian4 = "";
			string v_mutasi1 = "";
			string v_mutasi2 = "";
			string v_saldo = "";
			// aline counts the lines of the current transaction: 1 is the dated line, 2-4 are
			// continuation lines, and any later line is ignored.
			int aline=0;
			

			#region load_data
			NpgsqlConnection cn = new NpgsqlConnection(_cnstr);
			cn.Open();
			NpgsqlCommand cmd = new NpgsqlCommand(_insert_qry,cn);
			foreach (string ln in data)
				if (ln.Trim().StartsWith("SALDO AWAL"))
				{
					// An opening balance line longer than 100 characters has its description in
					// columns 43-79, a shorter one its whole tail. Only a line that reaches column 104
					// carries an amount from there; any other gets a balance of "0".
					string uraian1 = ln.Length>100 ? ln.Substring(43,37).Trim() : ln.Substring(43).Trim();
					string p_saldo = ln.Length>104 ? ln.Substring(104).Trim() : "0";
					cmd.Parameters.Clear();
					cmd.Parameters.Add("@batch_uid",batch_uid);
					cmd.Parameters.Add("@batch_dtm",batch_dtm);
					cmd.Parameters.Add("@filename",filename);
					cmd.Parameters.Add("@cabang",v_cabang);
					cmd.Parameters.Add("@product",v_product);
					cmd.Parameters.Add("@period",v_period);
					cmd.Parameters.Add("@nama",v_nama);
					cmd.Parameters.Add("@norek",v_norek);
					cmd.Parameters.Add("@npwp",v_npwp);
					cmd.Parameters.Add("@matauang",v_matauang);
					cmd.Parameters.Add("@tgltrans","");
					cmd.Parameters.Add("@tglvaluta","");
					cmd.Parameters.Add("@docno","");
					cmd.Parameters.Add("@uraian1",uraian1);
					cmd.Parameters.Add("@uraian2","");
					cmd.Parameters.Add("@uraian3","");
					cmd.Parameters.Add("@uraian4","");
					cmd.Parameters.Add("@mutasi1","");
					cmd.Parameters.Add("@mutasi2","");
					cmd.Parameters.Add("@saldo",p_saldo);
					cmd.Parameters.Add("@datagroup",datagroup);

					// A record that matches no rule is stored with rule code "?" and empty rule
					// data. An opening balance is tested on its description alone.
					string rx_rulecode="?";
					string rx_ruledata1="";
					string rx_ruledata2="";
					string rx_ruledata3="";
					PrtRule rx = _Rules.ProcessRule(uraian1,"","",out rx_ruledata1,out rx_ruledata2,out rx_ruledata3,v_product);
					if (rx!=null)
						rx_rulecode = rx.RuleCode;
					cmd.Parameters.Add("@rulecode",rx_rulecode);
					cmd.Parameters.Add("@ruledata1",rx_ruledata1);
					cmd.Parameters.Add("@ruledata2",rx_ruledata2);
					cmd.Parameters.Add("@ruledata3",rx_ruledata3);
					
					cmd.ExecuteNonQuery();
				}
				else
				{
					// Every line that is not an opening balance needs at least 41 characters, or
					// Substring throws. Dates stay as text here and are cast by UpdateTanggal.
					string p_tgltrans = ln.Substring(0,10).Trim();
					string p_tglvaluta = ln.Substring(14,10).Trim();
					string p_docno = ln.Substring(29,12).Trim();


					// A non-empty date column starts a new transaction; a line without one
					// continues the pending transaction.
					if (p_tgltrans.Length>0)
					{
						// save previous data to database 
						if (v_tgltrans.Length>0)
						{
							// load into database 
							cmd.Parameters.Clear();
							cmd.Parameters.Add("@batch_uid",batch_uid);
							cmd.Parameters.Add("@batch_dtm",batch_dtm);
							cmd.Parameters.Add("@filename",filename);
							cmd.Parameters.Add("@cabang",v_cabang);
							cmd.Parameters.Add("@product",v_product);
							cmd.Parameters.Add("@period",v_period);
							cmd.Parameters.Add("@nama",v_nama);
							cmd.Parameters.Add("@norek",v_norek);
							cmd.Parameters.Add("@npwp",v_npwp);
							cmd.Parameters.Add("@matauang",v_matauang);
							cmd.Parameters.Add("@tgltrans",v_tgltrans);
							cmd.Parameters.Add("@tglvaluta",v_tglvaluta);
							cmd.Parameters.Add("@docno",v_docno);
							cmd.Parameters.Add("@uraian1",v_uraian1);
							cmd.Parameters.Add("@uraian2",v_uraian2);
							cmd.Parameters.Add("@uraian3",v_uraian3);
							cmd.Parameters.Add("@uraian4",v_uraian4);
							cmd.Parameters.Add("@mutasi1",v_mutasi1);
							cmd.Parameters.Add("@mutasi2",v_mutasi2);
							cmd.Parameters.Add("@saldo",v_saldo);

							string rx_rulecode="?";
							string rx_ruledata1="";
							string rx_ruledata2="";
							string rx_ruledata3="";
							PrtRule rx = _Rules.ProcessRule(v_uraian1,v_uraian2,v_uraian3,out rx_ruledata1,out rx_ruledata2,out rx_ruledata3,v_product);
							if (rx!=null)
								rx_rulecode = rx.RuleCode;
							cmd.Parameters.Add("@rulecode",rx_rulecode);
							cmd.Parameters.Add("@ruledata1",rx_ruledata1);
							cmd.Parameters.Add("@ruledata2",rx_ruledata2);
							cmd.Parameters.Add("@ruledata3",rx_ruledata3);
							cmd.Parameters.Add("@datagroup",datagroup);
							cmd.ExecuteNonQuery();
						}
						// aline is reset to 0 and raised to 1 just below, so the dated line itself
						// fills the first-line fields.
						aline=0;

						v_tgltrans = p_tgltrans;
						v_tglvaluta = p_tglvaluta;
						v_docno = p_docno;
						v_uraian1 = "";
						v_uraian2 = "";
						v_uraian3 = "";
						v_uraian4 = "";
						v_mutasi1 = "";
						v_mutasi2 = "";
						v_saldo = "";

					}

					// Undated lines before the first dated line also advance aline and fill v_
					// fields, but the reset at the next dated line drops them without an insert.
					aline++;

					if (aline==1)
					{
						// The first line needs at least 104 characters. It holds the description
						// in 43-79, the amount in 80-100, the flag at 103 that UpdateTanggal reads
						// as D or K, and the balance from 104 on.
						v_uraian1 = ln.Substring(43,37).Trim();
						v_mutasi1 = ln.Substring(80,21).Trim();
						v_mutasi2 = ln.Substring(103,1).Trim();
						v_saldo = ln.Substring(104).Trim();
					}
					else if (aline==2)
					{
						// Continuation lines keep everything from column 43 to the end.
						v_uraian2 = ln.Substring(43).Trim();
					}
					else if (aline==3)
					{
						v_uraian3 = ln.Substring(43).Trim();
					}
					else if (aline==4)
					{
						v_uraian4 = ln.Substring(43).Trim();
					}
				}

			// save the last part of the file data
			if (v_tgltrans.Length>0)
			{
				// load into database 
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@batch_uid",batch_uid);
				cmd.Parameters.Add("@batch_dtm",batch_dtm);
				cmd.Parameters.Add("@filename",filename);
				cmd.Parameters.Add("@cabang",v_cabang);
				cmd.Parameters.Add("@product",v_product);
				cmd.Parameters.Add("@period",v_period);
				cmd.Parameters.Add("@nama",v_nama);
				cmd.Parameters.Add("@norek",v_norek);
				cmd.Parameters.Add("@npwp",v_npwp);
				cmd.Parameters.Add("@matauang",v_matauang);
				cmd.Parameters.Add("@tgltrans",v_tgltrans);
				cmd.Parameters.Add("@tglvaluta",v_tglvaluta);
				cmd.Parameters.Add("@docno",v_docno);
				cmd.Parameters.Add("@uraian1",v_uraian1);
				cmd.Parameters.Add("@uraian2",v_uraian2);
				cmd.Parameters.Add("@uraian3",v_uraian3);
				cmd.Parameters.Add("@uraian4",v_uraian4);
				cmd.Parameters.Add("@mutasi1",v_mutasi1);
				cmd.Parameters.Add("@mutasi2",v_mutasi2);
				cmd.Parameters.Add("@saldo",v_saldo);

				string rx_rulecode="?";
				string rx_ruledata1="";
				string rx_ruledata2="";
				string rx_ruledata3="";
				PrtRule rx = _Rules.ProcessRule(v_uraian1,v_uraian2,v_uraian3,out rx_ruledata1,out rx_ruledata2,out rx_ruledata3,v_product);
				if (rx!=null)
					rx_rulecode = rx.RuleCode;
				cmd.Parameters.Add("@rulecode",rx_rulecode);
				cmd.Parameters.Add("@ruledata1",rx_ruledata1);
				cmd.Parameters.Add("@ruledata2",rx_ruledata2);
				cmd.Parameters.Add("@ruledata3",rx_ruledata3);
				cmd.Parameters.Add("@datagroup",datagroup);
				cmd.ExecuteNonQuery();
			}

			cn.Close();

			#endregion

		}
		/// <summary>
		/// Fills typed columns for the whole data group in one command, once all files are loaded.
		/// European date style makes text dates parse day before month, and an empty tgltrans gives
		/// a NULL tanggal. Commas are stripped as thousands separators. For example, mutasi1
		/// "1,500.00" with flag D gives mutasi -1500, and a saldo of "10,000.00" gives saldoakhir
		/// 10000. Flags other than K or D give 0.
		/// </summary>
		static void UpdateTanggal(string datagroup)
		{
			string qry = "set datestyle to 'EUROPEAN,ISO'; update prtdata set tanggal=case when length(tgltrans)>0 then cast(tgltrans as date) else null end where datagroup=@datagroup;";
			qry += " update prtdata set mutasi= case when mutasi2='K' then cast(replace(mutasi1,',','') as real) when mutasi2='D' then -1 * cast(replace(mutasi1,',','') as real) else 0 end,saldoakhir=cast(replace(saldo,',','') as real) where datagroup=@datagroup;";
			// Must follow the second statement, because it reads the mutasi and saldoakhir set
			// there; with the example above, saldoawal is 10000 - (-1500) = 11500.
			qry += " update prtdata set saldoawal=saldoakhir-mutasi where datagroup=@datagroup;";
			NpgsqlConnection cn = new NpgsqlConnection(_cnstr);
			cn.Open();
			NpgsqlCommand cmd = new NpgsqlCommand(qry,cn);
			cmd.Parameters.Add("@datagroup",datagroup);
			cmd.ExecuteNonQuery();

			cn.Close();

		}
		/// <summary>
		/// Takes the folder to scan (default: the current one) and the data group name (default
		/// DEFAULT). The group is cleared before any file is read and outside the try, so a
		/// database error there is not caught below.
		/// </summary>
		public static void Main(string[] args)
		{
			Console.WriteLine("Extract Prt Files Program");

			string dir = ".";
			if (args.Length>=1)
				dir = args[0];

			// Searches only the top level of the folder.
			string[] files = Directory.GetFiles(dir,"*.prt1");
				
			if (files.Length==0)
			{
				Console.WriteLine("No Files at "+dir+". Press any key to continue . . . ");
				Console.ReadKey(true);
			}
			else
			{
			
				Console.WriteLine("Found "+files.Length.ToString()+" files at "+dir+".");

				string datagroup = "DEFAULT";
				if (args.Length>=2)
					datagroup = args[1];

				DeleteDataGroup(datagroup);

				Console.WriteLine("Datagroup is "+datagroup+".");

				// One batch id and timestamp are shared by every row from every file in this run.
				Guid batch_uid = Guid.NewGuid();
				DateTime batch_dtm = DateTime.Now;

				Console.WriteLine("Batch ID is "+batch_uid.ToString()+".");

				try
				{
					
					foreach (string f in files)
					{

						Console.WriteLine("processing : "+ f);

						string[] lines = File.ReadAllLines(f);

						// scanning header and find data rule position

						ArrayList data_header = new ArrayList();
						ArrayList data = new ArrayList();
						ArrayList datacek = new ArrayList();

						// First pass: the header is the first line starting with the CABANG label
						// plus the nine lines after it. LoadToDatabase's headers[0..6] are
						// therefore that line and the six that follow.
						int aline = 0;
						foreach (string ln in lines) 
						{
							if (aline==0)	// scan until find begin line
							{
								if (ln.StartsWith("      CABANG  :"))
								{
									aline=1;
									data_header.Add(ln);
								}
							}
							else
							{
								aline++;
								if (aline>10)
									break;
								else
									data_header.Add(ln);
							}
						}


						// scanning for NEW data rule position
						aline=0;
						int max_data_row = 40;
						foreach (string ln in lines) 
						{
							if (aline==0)	// scan until find begin line
							{
								if (ln.StartsWith("      CABANG  :"))
								{
									aline=1;
								}
							}
							else
							{


								if (ln.StartsWith("      CABANG  :"))
								{
									aline=1;
									max_data_row--;
								}
								else
								{
									aline++;
									if (aline>=15 && aline<=(15+max_data_row))
									{
										// Empty lines are skipped but still counted in aline, so
										// positions within the page stay fixed.
										if (ln.Length == 0)
											continue;
						
										// Lines beginning at column 0 with JUMLAH or SALDO go to
										// datacek. An indented SALDO AWAL line falls through to
										// data, and LoadToDatabase trims before its own check.
										if (ln.StartsWith("JUMLAH") ||
											ln.StartsWith("SALDO"))
										{
											datacek.Add(ln);
										}
										else
										{
											// Two footer lines, recognised by long indented
											// prefixes, are dropped.
											if (ln.StartsWith("                                                                                S.E & O") ||
												ln.StartsWith("                                                                 PT. QUAREVEL"))
												continue;
											data.Add(ln);
										}
							
									}

								}
							}
						}


						LoadToDatabase(batch_uid,batch_dtm,f,
							data_header,data,datacek,datagroup);

					}

					// Runs once after all files, over the whole data group.
					UpdateTanggal(datagroup);

					Console.Write("Done. Press any key to continue . . . ");
					Console.ReadKey(true);
				}
				catch (Exception ex)
				{
					// Any exception from reading or loading ends the run. Rows inserted for
					// earlier files stay in the table, since the inserts are not grouped in a
					// transaction.
					Console.WriteLine("System Error : "+ex.Message+"\r\n\r\n"+ex.StackTrace);
					Console.Write("Press any key to continue . . . ");
					Console.ReadKey(true);
				}
			}
			

		}
	}


	/// <summary>
	/// One classification rule: an optional product prefix plus three conditions, one per
	/// description line. Each condition has an operand text, a match operator and an optional
	/// extraction mode.
	/// </summary>
	public class PrtRule
	{
		private string _RuleCode = "";
		private string _RuleOperand1 = "";
		private string _RuleOperator1 = "";
		private string _RuleDataOperator1 = "";

		private string _RuleOperand2 = "";
		private string _RuleOperator2 = "";
		private string _RuleDataOperator2 = "";

		private string _RuleOperand3 = "";
		private string _RuleOperator3 = "";
		private string _RuleDataOperator3 = "";

		private string _Product = "";

		public string RuleCode
		{
			get {return _RuleCode;}
			set {_RuleCode = value;}
		}

		public string RuleOperand1
		{
			get {return _RuleOperand1;}
			set {_RuleOperand1 = value;}
		}

		public string RuleOperator1
		{
			get {return _RuleOperator1;}
			set {_RuleOperator1 = value;}
		}

		public string RuleDataOperator1
		{
			get {return _RuleDataOperator1;}
			set {_RuleDataOperator1 = value;}
		}

		public string RuleOperand2
		{
			get {return _RuleOperand2;}
			set {_RuleOperand2 = value;}
		}

		public string RuleOperator2
		{
			get {return _RuleOperator2;}
			set {_RuleOperator2 = value;}
		}

		public string RuleDataOperator2
		{
			get {return _RuleDataOperator2;}
			set {_RuleDataOperator2 = value;}
		}

		public string RuleOperand3
		{
			get {return _RuleOperand3;}
			set {_RuleOperand3 = value;}
		}

		public string RuleOperator3
		{
			get {return _RuleOperator3;}
			set {_RuleOperator3 = value;}
		}

		public string RuleDataOperator3
		{
			get {return _RuleDataOperator3;}
			set {_RuleDataOperator3 = value;}
		}

		public string Product
		{
			get {return _Product;}
			set {_Product = value;}
		}


		/// <summary>
		/// Column order must match the SELECT in PrtRuleList.Load. GetString throws on a NULL
		/// column, so unused rule parts must be stored as empty strings.
		/// </summary>
		public void FillByDr(NpgsqlDataReader dr)
		{
			this._RuleCode  = dr.GetString(0);
			this._RuleOperand1  = dr.GetString(1);
			this._RuleOperator1  = dr.GetString(2);
			this._RuleDataOperator1  = dr.GetString(3);
			this._RuleOperand2  = dr.GetString(4);
			this._RuleOperator2  = dr.GetString(5);
			this._RuleDataOperator2  = dr.GetString(6);
			this._RuleOperand3  = dr.GetString(7);
			this._RuleOperator3  = dr.GetString(8);
			this._RuleDataOperator3  = dr.GetString(9);
			this._Product = dr.GetString(10);
		}

		/// <summary>
		/// Returns true only when the product filter and all three conditions pass. A rule with a
		/// Product value applies only to records whose product begins with it. An operator other
		/// than empty, IGNORE, STARTWITH or CONTAIN never passes.
		/// </summary>
		public bool ProcessRule(string data1,string data2,string data3,
							out string ruledata1,out string ruledata2,out string ruledata3,
							string product)
		{

			if (this.Product.Length>0)
				if (!product.StartsWith(this._Product))
				{
					ruledata1="";
					ruledata2="";
					ruledata3="";
					return false;
				}

			bool result = false;
			bool r1=false;
			bool r2=false;
			bool r3=false;

			// Outputs are filled as each condition passes, so a rule that fails later can still
			// leave text here; PrtRuleList.ProcessRule copies them only on a full match.
			ruledata1 = "";
			ruledata2 = "";
			ruledata3 = "";

			int offset=0;

			// An empty or IGNORE operator leaves this line unchecked and its rule data empty.
			if (RuleOperator1.Length==0 || RuleOperator1=="IGNORE")
				r1=true;
			else
				switch (this.RuleOperator1)
				{
					case "STARTWITH" :
						if (!data1.StartsWith(this.RuleOperand1))
							break;
						r1=true;

						switch (RuleDataOperator1)
						{ 
							// AFTER takes the trimmed text after the first occurrence of the
							// operand: operand "REF" on "REF 12345" gives "12345". BEFORE takes
							// the text in front of it, which is empty when the operand is at
							// position 0.
							case "AFTER" :
								offset=data1.IndexOf(this.RuleOperand1);
								offset = offset + RuleOperand1.Length;
								ruledata1 = data1.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data1.IndexOf(this.RuleOperand1);
								ruledata1 = data1.Substring(0,offset).Trim();
								break;
						}

						break;
					case "CONTAIN" :
						if (!data1.Contains(this.RuleOperand1))
							break;

						r1=true;

						switch (RuleDataOperator1)
						{ 
							case "AFTER" :
								// Only the first occurrence counts: operand "X" in "AXBX" gives
								// "BX" with AFTER and "A" with BEFORE.
								offset=data1.IndexOf(this.RuleOperand1);
								offset = offset + RuleOperand1.Length;
								ruledata1 = data1.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data1.IndexOf(this.RuleOperand1);
								ruledata1 = data1.Substring(0,offset).Trim();
								break;
						}

						break;
				}

			// Same checks on data2. Opening balances pass empty text here, so any STARTWITH or
			// CONTAIN with a non-empty operand fails for them.
			if (RuleOperator2.Length==0 || RuleOperator2=="IGNORE")
				r2=true;
			else
				switch (this.RuleOperator2)
				{
					case "STARTWITH" :
						if (!data2.StartsWith(this.RuleOperand2))
							break;

						r2=true;

						switch (RuleDataOperator2)
						{ 
							case "AFTER" :
								offset=data2.IndexOf(this.RuleOperand2);
								offset = offset + RuleOperand2.Length;
								ruledata2 = data2.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data2.IndexOf(this.RuleOperand2);
								ruledata2 = data2.Substring(0,offset).Trim();
								break;
						}

						break;
					case "CONTAIN" :
						if (!data2.Contains(this.RuleOperand2))
							break;

						r2=true;

						switch (RuleDataOperator2)
						{ 
							case "AFTER" :
								offset=data2.IndexOf(this.RuleOperand2);
								offset = offset + RuleOperand2.Length;
								ruledata2 = data2.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data2.IndexOf(this.RuleOperand2);
								ruledata2 = data2.Substring(0,offset).Trim();
								break;
						}

						break;
				}


			// Same checks on data3, the third description line.
			if (RuleOperator3.Length==0 || RuleOperator3=="IGNORE")
				r3=true;
			else
				switch (this.RuleOperator3)
				{
					case "STARTWITH" :
						if (!data3.StartsWith(this.RuleOperand3))
							break;

						r3=true;

						switch (RuleDataOperator3)
						{ 
							case "AFTER" :
								offset=data3.IndexOf(this.RuleOperand3);
								offset = offset + RuleOperand3.Length;
								ruledata3 = data3.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data3.IndexOf(this.RuleOperand3);
								ruledata3 = data3.Substring(0,offset).Trim();
								break;
						}
						break;
					case "CONTAIN" :
						if (!data3.Contains(this.RuleOperand3))
							break;

						r3=true;

						switch (RuleDataOperator3)
						{ 
							case "AFTER" :
								offset=data3.IndexOf(this.RuleOperand3);
								offset = offset + RuleOperand3.Length;
								ruledata3 = data3.Substring(offset).Trim();
								break;
							case "BEFORE" :
								offset=data3.IndexOf(this.RuleOperand3);
								ruledata3 = data3.Substring(0,offset).Trim();
								break;
						}

						break;
				}

			result=(r1 && r2 && r3);

			return result;

		}
	}


	/// <summary>
	/// Rules in ascending rulepriority order; that order decides which rule wins when several
	/// match.
	/// </summary>
	public class PrtRuleList : ArrayList
	{
		public PrtRuleList() : base()
		{
			Load();
		}

		/// <summary>
		/// Replaces the list's contents with every prtrule row, each mapped by FillByDr.
		/// </summary>
		public void Load()
		{
			this.Clear();

			NpgsqlConnection cn = new NpgsqlConnection(Program._cnstr);
			cn.Open();
			NpgsqlCommand cmd = new NpgsqlCommand(@"SELECT rulecode, ruleoperand1, ruleoperator1, ruledataoperator1, ruleoperand2, ruleoperator2, ruledataoperator2, ruleoperand3, ruleoperator3, ruledataoperator3, product FROM prtrule order by rulepriority",cn);
			NpgsqlDataReader dr = cmd.ExecuteReader();
			while (dr.Read())
			{
				PrtRule rx = new PrtRule();
				rx.FillByDr(dr);
				this.Add(rx);
			}
			dr.Close();
			cn.Close();

		}


		/// <summary>
		/// Tries the rules in list order and returns the first that matches, along with its
		/// extracted texts. When none matches, it returns null and three empty strings.
		/// </summary>
		public PrtRule ProcessRule(string data1,string data2,string data3,
							out string ruledata1,out string ruledata2,out string ruledata3,
							string product)
		{

			PrtRule result=null;

			string s_ruledata1 ="";
			string s_ruledata2 ="";
			string s_ruledata3 ="";

			ruledata1="";
			ruledata2="";
			ruledata3="";

			foreach (PrtRule rx in this)
				if (rx.ProcessRule(data1,data2,data3,out s_ruledata1,out s_ruledata2,out s_ruledata3,product))
				{
					result=rx;
					ruledata1=s_ruledata1;
					ruledata2=s_ruledata2;
					ruledata3=s_ruledata3;
					break;
				}

			return result;
		}
	}
}
