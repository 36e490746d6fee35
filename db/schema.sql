-- The tables that the three programs read and write, in their plainest form.
-- db/setup.sh applies this file: it drops and recreates everything in schema public of prt.
SET client_min_messages TO warning;
DROP SCHEMA public CASCADE;
CREATE SCHEMA public;

-- Statement rows written by ExtractPrtProgram; the last four columns are set by its UpdateTanggal.
CREATE TABLE prtdata (
	batch_uid uuid,
	batch_dtm timestamp,
	filename text,
	cabang text,
	product text,
	period text,
	nama text,
	norek text,
	npwp text,
	matauang text,
	tgltrans text,
	tglvaluta text,
	docno text,
	uraian1 text,
	uraian2 text,
	uraian3 text,
	uraian4 text,
	mutasi1 text,
	mutasi2 text,
	saldo text,
	rulecode text,
	ruledata1 text,
	ruledata2 text,
	ruledata3 text,
	datagroup text,
	tanggal date,
	mutasi real,
	saldoakhir real,
	saldoawal real
);

-- Classification rules, tried in rulepriority order.
CREATE TABLE prtrule (
	rulecode text NOT NULL DEFAULT '',
	ruleoperand1 text NOT NULL DEFAULT '',
	ruleoperator1 text NOT NULL DEFAULT '',
	ruledataoperator1 text NOT NULL DEFAULT '',
	ruleoperand2 text NOT NULL DEFAULT '',
	ruleoperator2 text NOT NULL DEFAULT '',
	ruledataoperator2 text NOT NULL DEFAULT '',
	ruleoperand3 text NOT NULL DEFAULT '',
	ruleoperator3 text NOT NULL DEFAULT '',
	ruledataoperator3 text NOT NULL DEFAULT '',
	product text NOT NULL DEFAULT '',
	rulepriority integer
);

-- The employee list written by ExtractXlsProgram: account numbers tki1 to dep6.
CREATE TABLE pegawai (
	nopegawai text,
	namapegawai text,
	cifno text,
	tki1 text,
	tki2 text,
	tap1 text,
	tap2 text,
	tap3 text,
	dep1 text,
	dep2 text,
	dep3 text,
	dep4 text,
	dep5 text,
	dep6 text,
	datagroup text
);
