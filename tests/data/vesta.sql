-- Vesta's mSCOA string views, for VESTA through the SQL Server stand-in.
SET client_min_messages = warning;
DROP TABLE IF EXISTS mscoa_strings CASCADE;
CREATE TABLE mscoa_strings (demarcationcode varchar(10), year int, type varchar(4), project varchar(20), function varchar(20), item varchar(20), fund varchar(20), cost varchar(20), region varchar(20), amount numeric(18,2));
INSERT INTO mscoa_strings VALUES
 ('WC011', 2021, 'M05', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 120.50),
 ('WC011', 2021, 'M06', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 30),
 ('WC011', 2020, 'M12', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 77),
 ('WC011', 2019, 'M12', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 5);
CREATE VIEW view_mscoastrings_nat_accts AS SELECT * FROM mscoa_strings;
