-- The plug-in's settings table, and one sample settings row for the gateway's stand-in
-- (stubs/PosGateway) on this machine. VAL1/FDBH: till and store ('-1' any), VAL2: merchant code,
-- VAL3: terminal code, VAL4: interface log switch ('1' on), VAL5/VAL6: cached token and its time.
CREATE TABLE IF NOT EXISTS POS_INTERFACE (
    ID        INTEGER PRIMARY KEY,
    NAME      TEXT,
    APPKEY    TEXT,
    APPSECRET TEXT,
    URL       TEXT,
    VAL1      TEXT,
    VAL2      TEXT,
    VAL3      TEXT,
    VAL4      TEXT,
    VAL5      TEXT,
    VAL6      TEXT,
    FDBH      TEXT
);

INSERT INTO POS_INTERFACE (ID, NAME, APPKEY, APPSECRET, URL, VAL1, VAL2, VAL3, VAL4, VAL5, VAL6, FDBH)
VALUES (13, 'Pos通', 'demo-app-key', 'demo-app-id', 'http://127.0.0.1:18080', '-1', '898310058120001', '10000001', '1', '', '', '-1');
