-- Tables of the host framework's stand-in (stubs/CommonService): the interface log and the O2O payments.
CREATE TABLE IF NOT EXISTS INTERFACE_LOG (
    ID          INTEGER PRIMARY KEY AUTOINCREMENT,
    STOREID     TEXT,
    ORDERNO     TEXT,
    INTERFACEID TEXT,
    NAME        TEXT,
    REQUEST     TEXT,
    RESPONSE    TEXT,
    MEMO1       TEXT,
    MEMO2       TEXT,
    STATUS      INTEGER,
    TAG         TEXT,
    CREATETIME  TEXT
);

CREATE TABLE IF NOT EXISTS POS_O2OPAY (
    GUID           TEXT PRIMARY KEY,
    ORDERNO        TEXT,
    PAYCODE        TEXT,
    POSID          TEXT,
    PAYTYPE        TEXT,
    RECEIPTNO      TEXT,
    APPTYPE        TEXT,
    BUYERCODE      TEXT,
    ACTTOTALFEE    INTEGER,
    COUPONFEE      INTEGER,
    COUPONFEE_SHOP INTEGER,
    TRANSACTIONID  TEXT,
    OUTTRADENO     TEXT,
    OUTREFUNDNO    TEXT,
    PARAM1         TEXT,
    CREATETIME     TEXT
);
