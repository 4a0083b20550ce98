-- Schema of the program's local SQLite database (Data/Alritec.db), created from this file when
-- the database file is missing (Alritec.Framework.Dao.BaseDAOSQLite). Tables and columns are
-- those the program's visible SQL and its column reads name.

-- Notices scrolled in the main window's status bar (FormMain.LoadNotices: ggxx, kssj, jssj, dqrq).
CREATE TABLE IF NOT EXISTS rz_fwy_gg_org (
    id      INTEGER PRIMARY KEY AUTOINCREMENT,
    ggxx    TEXT NOT NULL DEFAULT '',
    kssj    TEXT NOT NULL DEFAULT '',
    jssj    TEXT NOT NULL DEFAULT '',
    dqrq    TEXT NOT NULL DEFAULT ''
);

-- Bulletins listed by PubNotice when no notice table is handed to it (dates as yyyyMMdd text).
CREATE TABLE IF NOT EXISTS tb_Bulletin (
    YYYYMMDD        TEXT NOT NULL DEFAULT '',
    bulletintitle   TEXT NOT NULL DEFAULT '',
    bulletincontent TEXT NOT NULL DEFAULT '',
    bulletintime    TEXT NOT NULL DEFAULT '',
    begintime       TEXT NOT NULL DEFAULT '',
    endtime         TEXT NOT NULL DEFAULT '',
    terseContent    TEXT NOT NULL DEFAULT ''
);

-- Invoice kinds imported from the tax server (InvoiceImportService: fpzldm, zt, yzt, zhxgsj by
-- fplx and fpqlb).
CREATE TABLE IF NOT EXISTS yhp_impfpzl (
    fplx    TEXT NOT NULL,
    fpqlb   INTEGER NOT NULL,
    fpzldm  TEXT NOT NULL DEFAULT '',
    zt      TEXT NOT NULL DEFAULT '',
    yzt     TEXT NOT NULL DEFAULT '',
    zhxgsj  TEXT NOT NULL DEFAULT '',
    PRIMARY KEY (fplx, fpqlb)
);

-- Encrypted user keys (InvoiceHandler: ID, us_key).
CREATE TABLE IF NOT EXISTS userkeys (
    ID      TEXT PRIMARY KEY,
    us_key  TEXT NOT NULL DEFAULT ''
);
