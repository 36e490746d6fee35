-- The tables that the three programs read and write, in their plainest form.
-- db/setup.sh applies this file: it drops and recreates everything in schema public of prt.
SET client_min_messages TO warning;
DROP SCHEMA public CASCADE;
CREATE SCHEMA public;

-- The data groups that the front end offers; DEFAULT is the group both loaders use when none is given.
CREATE TABLE prtdatagroup (
	datagroup text PRIMARY KEY
);
INSERT INTO prtdatagroup(datagroup) VALUES ('DEFAULT');

-- Statement rows written by ExtractPrtProgram, id in load order; the last four columns are set by
-- its UpdateTanggal.
CREATE TABLE prtdata (
	id serial,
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

-- The employee list written by ExtractXlsProgram (through view pegawai): account numbers tki1 to dep6.
CREATE TABLE datapegawai (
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

-- The report of each account by month: one row for each datagroup, product, period, nama, norek
-- and month of the prtdata rows that have a tanggal. saldoawal is that of the month's first row,
-- saldoakhir that of its last (by tanggal, then id); the next five columns sum mutasi over the
-- month's rows of one rulecode each; productsaldoawal and productsaldoakhir are the same two
-- balances over all the account's months in the group.
CREATE VIEW reportdata AS
SELECT m.datagroup, m.product, m.period, m.nama, m.norek,
	CAST(extract(month FROM m.bulanawal) AS integer) AS bulan,
	(ARRAY['JANUARI', 'FEBRUARI', 'MARET', 'APRIL', 'MEI', 'JUNI', 'JULI', 'AGUSTUS', 'SEPTEMBER',
		'OKTOBER', 'NOVEMBER', 'DESEMBER'])[extract(month FROM m.bulanawal)] AS namabulan,
	m.saldoawal, m.saldoakhir, m.setoranperusahaan, m.setorankaryawan, m.biaya, m.pencairan, m.penempatan,
	first_value(m.saldoawal) OVER account AS productsaldoawal,
	last_value(m.saldoakhir) OVER account AS productsaldoakhir
FROM (
	SELECT datagroup, product, period, nama, norek, date_trunc('month', tanggal) AS bulanawal,
		CAST((array_agg(saldoawal ORDER BY tanggal, id))[1] AS double precision) AS saldoawal,
		CAST((array_agg(saldoakhir ORDER BY tanggal DESC, id DESC))[1] AS double precision) AS saldoakhir,
		sum(CASE WHEN rulecode = 'SETORANPERUSAHAAN' THEN CAST(mutasi AS double precision) ELSE 0 END) AS setoranperusahaan,
		sum(CASE WHEN rulecode = 'SETORANKARYAWAN' THEN CAST(mutasi AS double precision) ELSE 0 END) AS setorankaryawan,
		sum(CASE WHEN rulecode = 'BIAYA' THEN CAST(mutasi AS double precision) ELSE 0 END) AS biaya,
		sum(CASE WHEN rulecode = 'PENCAIRAN' THEN CAST(mutasi AS double precision) ELSE 0 END) AS pencairan,
		sum(CASE WHEN rulecode = 'PENEMPATAN' THEN CAST(mutasi AS double precision) ELSE 0 END) AS penempatan
	FROM prtdata
	WHERE tanggal IS NOT NULL
	GROUP BY datagroup, product, period, nama, norek, date_trunc('month', tanggal)
) m
WINDOW account AS (PARTITION BY m.datagroup, m.norek ORDER BY m.bulanawal
	ROWS BETWEEN UNBOUNDED PRECEDING AND UNBOUNDED FOLLOWING);

-- The employees with totalsaldoakhir, the sum of productsaldoakhir over their distinct accounts in
-- the same group (0 where none). ExtractXlsProgram inserts and deletes through this view.
CREATE VIEW pegawai AS
SELECT p.*,
	coalesce((SELECT sum(a.productsaldoakhir) FROM (
		SELECT DISTINCT r.norek, r.productsaldoakhir FROM reportdata r
		WHERE r.datagroup = p.datagroup
			AND r.norek IN (p.tki1, p.tki2, p.tap1, p.tap2, p.tap3, p.dep1, p.dep2, p.dep3, p.dep4, p.dep5, p.dep6)
	) a), 0) AS totalsaldoakhir
FROM datapegawai p;
