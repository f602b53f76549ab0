-- The Munsoft database's MUNPRO views, for MUNSOFT through the Oracle stand-in.
SET client_min_messages = warning;
DROP SCHEMA IF EXISTS munpro CASCADE;
CREATE SCHEMA munpro;
CREATE TABLE munpro.actuals (fin_year varchar(4), fiscal varchar(4), project varchar(20), func varchar(20), account varchar(20), funding varchar(20), costing varchar(20), regional varchar(20), amount numeric(18,2));
CREATE TABLE munpro.budget (fin_year varchar(4), fiscal varchar(4), project varchar(20), func varchar(20), account varchar(20), funding varchar(20), costing varchar(20), regional varchar(20), amount numeric(18,2));
INSERT INTO munpro.actuals VALUES
 ('2021', 'M01', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 100),
 ('2021', 'M03', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 40),
 ('2021', 'M03', 'P2', 'F1', 'IA1', 'FD1', 'C1', 'R1', 15),
 ('2020', 'M03', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 999);
INSERT INTO munpro.budget VALUES
 ('2021', 'AM05', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 500),
 ('2020', 'AM05', 'P1', 'F1', 'IA1', 'FD1', 'C1', 'R1', 888);
CREATE VIEW munpro.nat_acts_1 AS SELECT fin_year, fiscal, project AS nt_project, func AS nt_function, account AS nt_account, funding AS nt_funding, costing AS nt_costing, regional AS nt_regional, amount AS nat_acts FROM munpro.actuals;
CREATE VIEW munpro.orig_budget_brk AS SELECT fin_year, fiscal, project AS ag_project, func AS ag_cost_cent, account AS ag_account, funding AS ag_funding, costing AS ag_costing, regional AS ag_regional, amount AS orig_budget FROM munpro.budget;
