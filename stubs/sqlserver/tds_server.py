"""Small stand-in for SQL Server, used because no SQL Server runs here.

It speaks just enough TDS 7.4 for System.Data.SqlClient under Mono
(PRELOGIN, LOGIN7, SQL batch, sp_executesql RPC) and runs the statements
in SQLite.

Usage: python3 tds_server.py PORT DBFILE
"""
import datetime
import socketserver
import sqlite3
import struct
import sys

DBFILE = None

# TDS packet types
BATCH, RPC, REPLY, ATTENTION, LOGIN7, PRELOGIN = 1, 3, 4, 6, 16, 18
# tokens
DONE, DONEPROC, ERROR, ENVCHANGE, LOGINACK = 0xFD, 0xFE, 0xAA, 0xE3, 0xAD
DONE_ERROR, DONE_ATTN, DONE_COUNT = 0x02, 0x20, 0x10


def recv_exact(sock, n):
    """Read exactly n bytes; None if the peer closed the connection."""
    buf = b''
    while len(buf) < n:
        part = sock.recv(n - len(buf))
        if not part:
            return None
        buf += part
    return buf


def read_message(sock):
    """Collect packets up to end-of-message; return (type, payload) or None."""
    kind, data = None, b''
    while True:
        head = recv_exact(sock, 8)
        if head is None:
            return None
        ptype, status, length = struct.unpack('>BBH', head[:4])
        body = recv_exact(sock, length - 8)
        if body is None:
            return None
        kind = ptype if kind is None else kind
        data += body
        if status & 0x01:
            return kind, data


def send_message(sock, payload, size):
    """Send payload as type-4 packets of at most `size` bytes each."""
    chunk = size - 8
    parts = [payload[i:i + chunk] for i in range(0, len(payload), chunk)] or [b'']
    for n, part in enumerate(parts):
        last = 0x01 if n == len(parts) - 1 else 0x00
        head = struct.pack('>BBHHBB', REPLY, last, len(part) + 8, 51, (n + 1) % 256, 0)
        sock.sendall(head + part)


def ucs2(text):
    return text.encode('utf-16-le')


def b_varchar(text):
    """String with a 1-byte length in characters."""
    raw = ucs2(text)
    return bytes([len(raw) // 2]) + raw


def token(tok, body):
    """Token with a 2-byte length prefix."""
    return bytes([tok]) + struct.pack('<H', len(body)) + body


def done(tok, status, count=-1):
    """DONE / DONEPROC; the count is only flagged when it is known."""
    if count >= 0:
        status |= DONE_COUNT
    return struct.pack('<BHHQ', tok, status, 0, max(count, 0))


def error(msg, proc=''):
    """ERROR token, severity 16, so the client raises SqlException."""
    raw = ucs2(msg)
    body = (struct.pack('<iBBH', 50000, 1, 16, len(raw) // 2) + raw
            + b_varchar('tds_server') + b_varchar(proc) + struct.pack('<i', 1))
    return token(ERROR, body)


def prelogin_reply():
    """VERSION, ENCRYPTION = not supported, INSTOPT, MARS off."""
    opts = [(0, bytes([12, 0, 7, 0xD0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]
    head, body, start = b'', b'', 5 * len(opts) + 1
    for tok, val in opts:
        head += struct.pack('>BHH', tok, start + len(body), len(val))
        body += val
    return head + b'\xFF' + body


def login_reply(data):
    """Accept any login; return (packet size, reply tokens)."""
    size = struct.unpack_from('<I', data, 8)[0] or 4096
    size = min(max(size, 512), 32767)
    ib, cch = struct.unpack_from('<HH', data, 68)
    dbname = data[ib:ib + 2 * cch].decode('utf-16-le') or 'master'
    reply = token(ENVCHANGE, b'\x01' + b_varchar(dbname) + b_varchar('master'))
    reply += token(ENVCHANGE, b'\x07' + b'\x05\x09\x04\xD0\x00\x34' + b'\x00')
    reply += token(ENVCHANGE, b'\x04' + b_varchar(str(size)) + b_varchar('4096'))
    prog = b_varchar('tds_server')
    reply += token(LOGINACK, b'\x01' + b'\x74\x00\x00\x04' + prog + bytes([12, 0, 7, 0xD0]))
    return size, reply + done(DONE, 0)


def skip_all_headers(data):
    """Offset just past the ALL_HEADERS block."""
    return struct.unpack_from('<I', data, 0)[0]


def read_plp(d, p):
    """PLP value (nvarchar(max) etc.): 8-byte total, then chunks up to a 0 chunk."""
    total = struct.unpack_from('<Q', d, p)[0]
    p += 8
    if total == 0xFFFFFFFFFFFFFFFF:
        return None, p
    raw = b''
    while True:
        n = struct.unpack_from('<I', d, p)[0]
        p += 4
        if n == 0:
            return raw, p
        raw += d[p:p + n]
        p += n


def to_datetime(raw):
    """DATETIME: days since 1900-01-01, then 1/300 s since midnight."""
    days, ticks = struct.unpack('<iI', raw)
    value = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
    return value.strftime('%Y-%m-%d %H:%M:%S.') + '%03d' % (value.microsecond // 1000)


def read_value(d, p):
    """Decode TYPE_INFO and value at offset p; return (python value, new offset)."""
    t = d[p]
    p += 1
    if t == 0xE7:  # NVARCHAR: max length, collation, value
        maxlen = struct.unpack_from('<H', d, p)[0]
        p += 7
        if maxlen == 0xFFFF:
            raw, p = read_plp(d, p)
        else:
            n = struct.unpack_from('<H', d, p)[0]
            raw, p = (None, p + 2) if n == 0xFFFF else (d[p + 2:p + 2 + n], p + 2 + n)
        return (None if raw is None else raw.decode('utf-16-le')), p
    if t in (0x68, 0x26, 0x6F):  # BITN INTN DATETIMEN: max length, length, value
        n = d[p + 1]
        raw, p = d[p + 2:p + 2 + n], p + 2 + n
        if n == 0:
            return None, p
        if t == 0x68:
            return 1 if raw[0] else 0, p
        if t == 0x26:
            return int.from_bytes(raw, 'little', signed=True), p
        return to_datetime(raw), p
    raise ValueError('tds_server: unsupported parameter type 0x%02X' % t)


def parse_rpc(d):
    """Return (proc name, list of (param name, value)) of an RPC request."""
    p = skip_all_headers(d)
    n = struct.unpack_from('<H', d, p)[0]
    if n == 0xFFFF:
        proc_id = struct.unpack_from('<H', d, p + 2)[0]
        proc, p = ('sp_executesql' if proc_id == 10 else 'proc id %d' % proc_id), p + 4
    else:
        proc, p = d[p + 2:p + 2 + 2 * n].decode('utf-16-le'), p + 2 + 2 * n
    p += 2  # option flags
    params = []
    while p < len(d) and d[p] != 0xFF:  # 0xFF would start a further RPC
        n = d[p]
        name = d[p + 1:p + 1 + 2 * n].decode('utf-16-le')
        value, p = read_value(d, p + 2 + 2 * n)  # skip the status byte
        params.append((name, value))
    return proc, params


def execute(db, sql, params):
    """Run sql in SQLite, return the affected row count (-1 if none)."""
    cur = db.cursor()
    try:
        cur.execute(sql, params)
    except (sqlite3.ProgrammingError, sqlite3.Warning) as e:
        if 'one statement' not in str(e):
            raise
        cur.executescript(sql)  # a batch of several statements
        return -1
    return cur.rowcount


def run_batch(db, data):
    """SQL batch: UCS-2 text after ALL_HEADERS."""
    sql = data[skip_all_headers(data):].decode('utf-16-le')
    try:
        return done(DONE, 0, execute(db, sql, {}))
    except Exception as e:
        return error(str(e)) + done(DONE, DONE_ERROR)


def run_rpc(db, data):
    """sp_executesql: @stmt, @params, then the values, bound by name."""
    proc = 'sp_executesql'
    try:
        proc, params = parse_rpc(data)
        if proc.lower().split('.')[-1] != 'sp_executesql':
            raise ValueError('tds_server: only sp_executesql is supported, not %s' % proc)
        sql = params[0][1]
        values = {name.lstrip('@'): value for name, value in params[2:]}
        return done(DONEPROC, 0, execute(db, sql, values))
    except Exception as e:
        return error(str(e), proc) + done(DONEPROC, DONE_ERROR)


class Handler(socketserver.BaseRequestHandler):
    """One client connection, with its own SQLite connection."""

    def handle(self):
        db = sqlite3.connect(DBFILE, isolation_level=None, timeout=30)
        size = 4096
        try:
            while True:
                msg = read_message(self.request)
                if msg is None:
                    break
                kind, data = msg
                if kind == PRELOGIN:
                    reply = prelogin_reply()
                elif kind == LOGIN7:
                    size, reply = login_reply(data)
                elif kind == BATCH:
                    reply = run_batch(db, data)
                elif kind == RPC:
                    reply = run_rpc(db, data)
                elif kind == ATTENTION:
                    reply = done(DONE, DONE_ATTN)
                else:
                    reply = error('tds_server: unsupported packet type %d' % kind) + done(DONE, DONE_ERROR)
                send_message(self.request, reply, size)
        except ConnectionError:
            pass
        finally:
            db.close()


def main():
    global DBFILE
    if len(sys.argv) != 3:
        sys.exit('usage: python3 tds_server.py PORT DBFILE')
    port, DBFILE = int(sys.argv[1]), sys.argv[2]
    sqlite3.connect(DBFILE).close()  # create the file if missing
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    with socketserver.ThreadingTCPServer(('127.0.0.1', port), Handler) as server:
        server.serve_forever()


if __name__ == '__main__':
    main()
