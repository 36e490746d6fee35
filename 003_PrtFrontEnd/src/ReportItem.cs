/*
 * ReportItem is a read-only row type filled only by the static List method, which runs one query
 * joining the pegawai table to reportdata for a given data group and turns each result row into an
 * item. Because the join matches on any of eleven account columns, an employee with several
 * matching accounts yields one item per account. An employee with no match still yields one item,
 * with empty or zero report fields. Items come back in an untyped ArrayList in reader order, so
 * callers must cast each element.
 */
using System;
using Npgsql;

namespace PrtFrontEnd
{
	public class ReportItem
	{
		//ekstra
		private string _NoRek="";
		private string _Product="";
		private string _Nama="";
		private string _Site="";
		private string _NIP="";
		private string _Period="";
		private string _NamaBulan="";
		private int _Bulan=0;
		private int _ProductSeq=0;
		private string _Alamat="";
		private string _Terbilang="";
		private double _TotalSaldoAkhir=0;
		private double _ProductSaldoAkhir=0;
		private double _ProductSaldoAwal=0;
		
		private double _SaldoAwal=0;
		private double _SaldoAkhir=0;
		private double _SetoranPerusahaan=0;
		private double _SetoranKaryawan=0;
		private double _Biaya=0;
		private double _Pencairan=0;
		private double _Penempatan=0;

		public int ProductSeq
		{
			get{return _ProductSeq;}
		}
		public int Bulan
		{
			get{return _Bulan;}
		}
		public string Alamat
		{
			get{return _Alamat;}
		}
		public string Terbilang
		{
			get{return _Terbilang;}
		}
		public string Site
		{
			get{return _Site;}
		}
		public string Period
		{
			get{return _Period;}
		}
		public string NamaBulan
		{
			get{return _NamaBulan;}
		}
		public string NIP
		{
			get{return _NIP;}
		}
		public string Nama
		{
			get{return _Nama;}
		}
		public string NoRek
		{
			get{return _NoRek;}
		}
		public string Product
		{
			get{return _Product;}
		}
		public double SaldoAwal
		{
			get{return _SaldoAwal;}
		}
		public double SaldoAkhir
		{
			get{return _SaldoAkhir;}
		}
		public double Biaya
		{
			get{return _Biaya;}
		}
		public double SetoranKaryawan
		{
			get{return _SetoranKaryawan;}
		}
		public double SetoranPerusahaan
		{
			get{return _SetoranPerusahaan;}
		}
		public double Pencairan
		{
			get{return _Pencairan;}
		}
		public double Penempatan
		{
			get{return _Penempatan;}
		}
		public double TotalSaldoAkhir
		{
			get{return _TotalSaldoAkhir;}
		}
		public double ProductSaldoAkhir
		{
			get{return _ProductSaldoAkhir;}
		}
		public double ProductSaldoAwal
		{
			get{return _ProductSaldoAwal;}
		}
		static string _RptQry=@"
            SELECT a.nopegawai, a.namapegawai, a.cifno
            ,b.product,b.period,b.nama,b.norek,b.bulan,b.namabulan,b.saldoawal,b.setoranperusahaan
            ,b.setorankaryawan,b.biaya,b.pencairan,b.penempatan
            ,b.saldoakhir,b.productsaldoawal,b.productsaldoakhir,a.totalsaldoakhir
            FROM pegawai a
            left join reportdata b on b.datagroup=a.datagroup and (
	            b.norek=a.tki1 or b.norek=a.tki2 or 
	            b.norek=a.tap1 or b.norek=a.tap2 or b.norek=a.tap3 or
	            b.norek=a.dep1 or b.norek=a.dep2 or b.norek=a.dep3 or
	            b.norek=a.dep4 or b.norek=a.dep5 or b.norek=a.dep6
	            )
            where a.datagroup=@datagroup
            ";
		
		/// <summary>
		/// Every ordinal read below follows the select list order of _RptQry, so adding, removing
		/// or reordering a selected column means updating each index here.
		/// </summary>
		public static System.Collections.ArrayList List(string datagroup)
		{

			System.Collections.ArrayList _List=new System.Collections.ArrayList();
			NpgsqlConnection _Conn=DB.GetCn();
			NpgsqlCommand _Cmd=new NpgsqlCommand(_RptQry,_Conn);
			_Cmd.Parameters.Add("@datagroup",datagroup);

			NpgsqlDataReader _Rdr=_Cmd.ExecuteReader();
			while (_Rdr.Read())
			{
				// A new item is built per reader row, so duplicates in the join produce duplicate
				// items.
				ReportItem _Item=new ReportItem();
                
				//in sequence
				_Item._NIP=_Rdr.GetString(0);
				_Item._Nama=_Rdr.GetString(1);
				_Item._Site=_Rdr.GetString(2);
				// The left join leaves the columns below null for an employee with no report data;
				// those read as "" and 0.
				_Item._Product=_Rdr.IsDBNull(3) ? "" : _Rdr.GetString(3);
				_Item._Period=_Rdr.IsDBNull(4) ? "" : _Rdr.GetString(4);
				_Item._NoRek=_Rdr.IsDBNull(6) ? "" : _Rdr.GetString(6);
				_Item._Bulan=_Rdr.IsDBNull(7) ? 0 : _Rdr.GetInt32(7);
				_Item._NamaBulan=_Rdr.IsDBNull(8) ? "" : _Rdr.GetString(8);
				_Item._SaldoAwal=_Rdr.IsDBNull(9) ? 0 : _Rdr.GetDouble(9);
				_Item._SetoranPerusahaan=_Rdr.IsDBNull(10) ? 0 : _Rdr.GetDouble(10);
				_Item._SetoranKaryawan=_Rdr.IsDBNull(11) ? 0 : _Rdr.GetDouble(11);
				_Item._Biaya=_Rdr.IsDBNull(12) ? 0 : _Rdr.GetDouble(12);
				_Item._Pencairan=_Rdr.IsDBNull(13) ? 0 : _Rdr.GetDouble(13);
				_Item._Penempatan=_Rdr.IsDBNull(14) ? 0 : _Rdr.GetDouble(14);
				_Item._SaldoAkhir=_Rdr.IsDBNull(15) ? 0 : _Rdr.GetDouble(15);
				_Item._ProductSaldoAwal=_Rdr.IsDBNull(16) ? 0 : _Rdr.GetDouble(16);
				_Item._ProductSaldoAkhir=_Rdr.IsDBNull(17) ? 0 : _Rdr.GetDouble(17);
				// This value comes from the pegawai side of the join rather than from the matched
				// report row.
				_Item._TotalSaldoAkhir=_Rdr.GetDouble(18);
				
				//additional process
				_Item._Terbilang="";
				// The sequence comes from a prefix match on the product name. For example,
				// "DEPOSITO 12 BULAN" gives 3, "BNI TAPENAS ..." gives 2, and anything else,
				// including the empty product of an unmatched employee, stays 1.
				_Item._ProductSeq=1;
				if (_Item._Product.StartsWith("BNI TAPENAS")) _Item._ProductSeq=2;
				if (_Item._Product.StartsWith("DEPOSITO")) _Item._ProductSeq=3;

				_List.Add(_Item);               
			}
			// The reader is closed before the connection that it reads from.
			_Rdr.Close();
			_Conn.Close();

			return _List;

		}		
	}
}
