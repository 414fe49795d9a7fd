-- Stand-in for a dossier database as the Torlevik ERP engine makes it (the engine is not available: see Main.cs).
-- The engine's tables that the starter and the engine stand-in read, before the starter's own schema batch
-- (DatabaseSetup.RunSchemaUpdate) adds its tables, columns and parameter defaults on opening; with plain sample data.
-- start.sh creates the sample dossier from it, the tests' Dossier helper each test dossier.

-- The dossier's licence identification and modules, read when the dossier is registered and opened.
CREATE TABLE _Dossier (Customer char(10), Appl char(5), Titulaire varchar(60), Remarque varchar(60), Licences text, Percent varchar(8), Modules text, ConvertProforma int, Synchro int)
INSERT INTO _Dossier (Customer, Appl, Titulaire, Remarque, Licences, Percent, Modules, ConvertProforma, Synchro) VALUES ('', '', 'Exemple SA', '', '', '', '', 0, 0)
CREATE TABLE _Modules (Module varchar(10) PRIMARY KEY, Actif bit DEFAULT 1)
INSERT INTO _Modules (Module, Actif) VALUES ('GES', 1)
INSERT INTO _Modules (Module, Actif) VALUES ('CPT', 1)
CREATE TABLE _Params (Cle varchar(30) PRIMARY KEY, Valeur text NULL)
INSERT INTO _Params (Cle, Valeur) VALUES ('NOMDOSSIER', 'Exemple SA')

-- The cash safe and the accounting set-up (the regeneration of the dossier's objects reads them).
CREATE TABLE _Safe (id_Safe int, DateClotureMensuel datetime)
INSERT INTO _Safe (id_Safe, DateClotureMensuel) VALUES (1, NULL)
CREATE TABLE _Cpta (TypeCpta int, RefCpta varchar(10), CoterieCfg int)

-- The engine's parameters: PTYPE 'P' = Globals.Params, 'I' = Globals.ParamIdentif, 'POS' = Globals.ParamPos.
-- destinationDir (the backups' folder) is set where the dossier's folder is known (start.sh, the tests).
CREATE TABLE PARAMETRES (PTYPE varchar(5), PKEY varchar(30), PVALUE text)
INSERT INTO PARAMETRES VALUES ('P', 'TITRE', 'Torlevik - Exemple SA')
INSERT INTO PARAMETRES VALUES ('P', 'NOMSOCIETE', 'Exemple SA')
INSERT INTO PARAMETRES VALUES ('P', 'SOCIETE', 'EXEMPLE')
INSERT INTO PARAMETRES VALUES ('P', 'PAYS', 'BE')
INSERT INTO PARAMETRES VALUES ('P', 'PathIMAGELOGO', '')
INSERT INTO PARAMETRES VALUES ('P', 'JRNFILTRE', '')
INSERT INTO PARAMETRES VALUES ('P', 'JRNMENU', '0')
INSERT INTO PARAMETRES VALUES ('P', 'JRNREGUL', '')
INSERT INTO PARAMETRES VALUES ('P', 'BANQUE', '')
INSERT INTO PARAMETRES VALUES ('P', 'SITE', '')
INSERT INTO PARAMETRES VALUES ('P', 'REAPPRO', '')
INSERT INTO PARAMETRES VALUES ('P', 'POSTELOCAL', '')
INSERT INTO PARAMETRES VALUES ('P', 'LICSERVER', '')
INSERT INTO PARAMETRES VALUES ('P', 'NOTIFPORT', '')
INSERT INTO PARAMETRES VALUES ('P', 'SMTPUSER', '')
INSERT INTO PARAMETRES VALUES ('P', 'SMTPPASS', '')
INSERT INTO PARAMETRES VALUES ('P', 'destinationDir', '')
INSERT INTO PARAMETRES VALUES ('P', 'BACKUPDIR', '')
INSERT INTO PARAMETRES VALUES ('P', 'SQLTIMEOUT', '60')
INSERT INTO PARAMETRES VALUES ('I', 'IDENTIF', '')
GO
-- The procedure the starter runs when the engine leaves the dossier.
CREATE PROCEDURE sp_LaunchExit AS SELECT 1 AS Launched
GO

-- The users (Globals.CurrentUser at login): their code (IDUTILIS, and Id, Usr, cu as the starter reads it), name,
-- language (FRA, NED, ENG), rights (bit, 1 = granted: GesCom ... RhOk; No* = refused, NoRib: may not customise the
-- ribbon), menus (MenuGescom/MenuCpta/MenuExt, the ribbon layouts they keep), plug-ins (PREFERENC) and widgets.
CREATE TABLE UTILISA (IDUTILIS char(10) PRIMARY KEY, Id char(10), Usr varchar(20), cu char(10), NOMUTIL varchar(60), MotPasse varchar(60),
Langue char(3), Actif bit DEFAULT 1, Login varchar(60), Mail varchar(120), IDENTMED varchar(20) DEFAULT '', ORDRE bit DEFAULT 0,
COMPTABLE bit DEFAULT 0, IS_EXTERNE bit DEFAULT 0, Restreint bit DEFAULT 0, Journaux varchar(200) DEFAULT '', MenuGescom text DEFAULT '',
MenuCpta text DEFAULT '', MenuExt text DEFAULT '', PREFERENC text DEFAULT '', widgets text DEFAULT '', actioninprogress bit DEFAULT 0,
GesCom bit DEFAULT 1, Compta bit DEFAULT 1, IsAdmin bit DEFAULT 0, Extras bit DEFAULT 0, Ventes bit DEFAULT 1, Achats bit DEFAULT 1,
Crm bit DEFAULT 1, CrmHist bit DEFAULT 1, HistJrnl1 bit DEFAULT 1, HistJrnl2 bit DEFAULT 1, HistJrnl3 bit DEFAULT 1, HistJrnl4 bit DEFAULT 1,
Jrnl1_OK bit DEFAULT 1, Jrnl2_OK bit DEFAULT 1, Jrnl3_OK bit DEFAULT 1, Jrnl4_OK bit DEFAULT 1, Transfer bit DEFAULT 1,
Transf1 bit DEFAULT 1, Transf2 bit DEFAULT 1, Transf3 bit DEFAULT 1, Invent1 bit DEFAULT 1, Invent2 bit DEFAULT 1, Paiement bit DEFAULT 1,
Etiquet bit DEFAULT 1, GescomOk bit DEFAULT 1, ComptaOk bit DEFAULT 1, CrmOk bit DEFAULT 1, DirOk bit DEFAULT 1, GtaOk bit DEFAULT 1,
GpOk bit DEFAULT 1, PrintOk bit DEFAULT 1, RhOk bit DEFAULT 1, NoRib bit DEFAULT 0, NoAnal bit DEFAULT 0, NoBanq bit DEFAULT 0,
NoCais bit DEFAULT 0, NoComm bit DEFAULT 0, NoCompta bit DEFAULT 0, NoCompte bit DEFAULT 0, NoData bit DEFAULT 0, NoDecl bit DEFAULT 0,
NoDevis bit DEFAULT 0, NoDrawer bit DEFAULT 0, NoEchEmit bit DEFAULT 0, NoEchRecep bit DEFAULT 0, NoEnc bit DEFAULT 0, NoEncL bit DEFAULT 0,
NoExport bit DEFAULT 0, NoFactL bit DEFAULT 0, NoFiltr bit DEFAULT 0, NoImport bit DEFAULT 0, NoInvent bit DEFAULT 0, NoLettre bit DEFAULT 0,
NoLivCd bit DEFAULT 0, NoLivr bit DEFAULT 0, NoMoment bit DEFAULT 0, NoOpFact bit DEFAULT 0, NoOper bit DEFAULT 0, NoPoste bit DEFAULT 0,
NoPrint bit DEFAULT 0, NoRapCs bit DEFAULT 0, NoRapDoc bit DEFAULT 0, NoRapStat bit DEFAULT 0, NoRapStk bit DEFAULT 0, NoRapVte bit DEFAULT 0,
NoReappr bit DEFAULT 0, NoTransf bit DEFAULT 0, Tva bit DEFAULT 0)
INSERT INTO UTILISA (IDUTILIS, Id, Usr, cu, NOMUTIL, Langue, COMPTABLE, IsAdmin, Extras) VALUES ('ADMIN', 'ADMIN', 'ADMIN', 'ADMIN', 'Administrateur', 'FRA', 1, 1, 1)
-- The widgets that the starter saves for each user (cu) when a session ends; the engine's login reads them back.
CREATE TABLE cu (cu char(10) PRIMARY KEY, widgets text DEFAULT '')
INSERT INTO cu (cu) VALUES ('ADMIN')

-- The users' reminders (the engine's PIM): due at CR_ASK_AT for the user MYIDENT, about the contact REPONDANT_IDENT;
-- PIMID tells the kind (2 appointment, 3 task).
CREATE TABLE RAPPELS (Id int, MYIDENT char(10), REPONDANT_IDENT char(10), CR_ASK_AT datetime, DOCNAME varchar(60), INFOS_DQ text, PIMID int)
INSERT INTO RAPPELS VALUES (1, 'ADMIN', 'C0001', '2026-01-05 09:00', 'Rappeler Dupont pour son offre', 'Offre du 5 janvier', 3)

-- Sales and purchase documents (headers Pieds, lines Lignes) and accounting entries.
CREATE TABLE PiedsV (Id int, DateDoc datetime, Journal char(10), Type int, Total decimal(18,2))
CREATE TABLE LignesV (Id int, DateDoc datetime, Qte decimal(18,3), PrixUnit decimal(18,4), Montant decimal(18,2))
CREATE TABLE PiedsA (Id int, DateDoc datetime, Journal char(10), Type int, Total decimal(18,2))
CREATE TABLE LignesA (Id int, DateDoc datetime, Qte decimal(18,3), PrixUnit decimal(18,4), Montant decimal(18,2))
INSERT INTO PiedsV VALUES (3, '2026-01-05', 'VEN', 1, 121)
INSERT INTO LignesV VALUES (3, '2026-01-05', 2, 60.5, 121)
INSERT INTO PiedsA VALUES (1, '2026-01-06', 'ACH', 1, 60.5)
INSERT INTO LignesA VALUES (1, '2026-01-06', 1, 60.5, 60.5)
CREATE TABLE Ecritures (Journal char(10), Numero int, DateDoc datetime, Compte varchar(20), Libelle varchar(60), Debit decimal(18,2), Credit decimal(18,2), Montant decimal(18,2), Type int, Exercice int)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('VEN', 1, '2026-01-05', 'C0001', 'Dupont', 121, 0)
INSERT INTO Ecritures (Journal, Numero, DateDoc, Compte, Libelle, Debit, Credit) VALUES ('ACH', 2, '2026-01-06', 'F0001', 'Martin', 0, 60.5)

-- Time tracking (the hosted program's timers): products, reportings, and the procedure that keeps a stopped timer
-- in Activities (Trimmer.SaveTiming names it and its parameters).
CREATE TABLE Products (F_PRO char(10), F_NAM varchar(60))
CREATE TABLE Reportings (F_PRO char(10), F_NAM varchar(60))
CREATE TABLE Activities (member_id char(10), product_id char(10), reporting_id char(10), act_start datetime, act_end datetime, act_pausetime char(5), opercomment char(200))
INSERT INTO Products VALUES ('P1', 'Torlevik ERP')
INSERT INTO Reportings VALUES ('R1', 'Support')
GO
CREATE PROCEDURE ready4SavePause @member_id char(10), @product_id char(10), @reporting_id char(10), @act_start datetime, @act_end datetime, @act_pausetime char(5), @opercomment char(200)
AS INSERT INTO Activities VALUES (@member_id, @product_id, @reporting_id, @act_start, @act_end, @act_pausetime, @opercomment)
GO

-- The columns of a table, listed (the copies of a table between dossiers read the source's list).
CREATE FUNCTION dbo.ColumnList(@Table varchar(128)) RETURNS varchar(4000) AS BEGIN RETURN (SELECT STRING_AGG(COLUMN_NAME, ', ') FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @Table) END
GO
