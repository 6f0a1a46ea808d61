#!/usr/bin/env python3
"""Stand-in for the VNG server used off Windows: a small TLS 1.2 server speaking the C-Plane
exchange that vApp2's request factories and response readers define (QUERY IP, INVITE with a
digest challenge, ACK, BYE). Accounts and tunnel data come from a JSON config (vng.json beside
this file by default). Each reply goes out in one write, as the client reads one reply per read.

    vng.py [--config FILE] [--port N] [--busy] [--delay SECONDS] [--hang-up-on-bye] [--cert PEM --key PEM]

--port 0 takes a free port; the port is printed as "listening on port N". --busy answers every
authenticated INVITE with 486. --delay waits before each reply (a slow server, to cancel during
the handshake). --hang-up-on-bye closes the connection instead of answering BYE. The certificate
is the one make-cert.sh writes under $VAPP2_STUB_DIR/vng.

Config: {"realm", "accounts": [{"user", "secret", "forbidden"?, "hardware_id"?}], "tunnel":
{"description", "address", "port", "sip_uri", "shared_key", "filters"?: [{"ipv4", "netmask",
"accept"?}]}}. With "hardware_id" the digest password is secret + hardware_id + "\\x0B", as the
client builds it when hardware authentication is on. vng.json: u1@vpn.test with secret pass1234,
banned@vpn.test (forbidden), two filters; vng-nofilters.json: the same without filters.
"""
import argparse
import hashlib
import json
import os
import re
import secrets
import socket
import ssl
import sys
import threading
import time
import urllib.parse

REASONS = {200: "OK", 403: "Forbidden", 404: "Not Found",
           407: "Proxy Authentication Required", 486: "Busy Here"}
METHODS = (b"INVITE ", b"ACK ", b"BYE ")


def md5(text):
    return hashlib.md5(text.encode("utf-8")).hexdigest()


def log(text):
    print(text, flush=True)


class Session:
    """One client connection: the nonce it was challenged with and the tag it was given."""

    def __init__(self, server, tls, peer):
        self.server, self.tls, self.peer = server, tls, peer
        self.nonce = None
        self.tag = secrets.token_hex(4)

    def run(self):
        buf = b""
        while True:
            data = self.tls.recv(65536)
            if not data:
                return
            buf += data
            while True:
                msg, buf = take_message(buf)
                if msg is None:
                    break
                reply = self.answer(msg)
                if reply is not None:
                    if self.server.delay:
                        time.sleep(self.server.delay)
                    self.tls.sendall(reply.encode("utf-8"))

    def answer(self, msg):
        if msg == "QUERY IP":
            host, port = self.peer[0], self.peer[1]
            if host == "::1":
                host = "127.0.0.1"
            elif host.startswith("::ffff:"):
                host = host[7:]
            log("<- QUERY IP")
            return "ANSWER IP:%s PORT:%d" % (host, port)
        head, _, _body = msg.partition("\r\n\r\n")
        lines = head.split("\r\n")
        method = lines[0].split(" ")[0]
        headers = {}
        for line in lines[1:]:
            name, sep, value = line.partition(":")
            if sep:
                headers[name.strip().lower()] = value.strip()
        user = sip_user(headers.get("from", ""))
        log("<- %s %s" % (method, user))
        if method == "ACK":
            return None
        if method == "BYE":
            if self.server.hang_up_on_bye:
                raise ConnectionAbortedError("hung up on BYE")
            return self.reply(200, headers)
        account = self.server.accounts.get(user)
        auth = headers.get("proxy-authorization")
        if auth is None:
            if account is not None and account.get("forbidden"):
                return self.reply(403, headers)
            self.nonce = secrets.token_hex(16)
            challenge = 'Digest realm="%s", nonce="%s", qop="auth"' % (self.server.realm, self.nonce)
            return self.reply(407, headers, extra=["Proxy-Authenticate: " + challenge])
        if account is None:
            return self.reply(404, headers)
        if not self.digest_ok(account, digest_params(auth)):
            return self.reply(407, headers)
        if self.server.busy:
            return self.reply(486, headers)
        return self.reply(200, headers, body=self.server.vnap())

    def digest_ok(self, account, p):
        """Checks the response as clsVappCPlaneF4RequestFactory.makeDigestResponse builds it."""
        password = account["secret"]
        if account.get("hardware_id"):
            password += account["hardware_id"] + "\x0b"
        name = account["user"].split("@")[0]
        if p.get("username") != name or p.get("realm") != self.server.realm or p.get("nonce") != self.nonce:
            return False
        a1 = md5("%s:%s:%s" % (name, self.server.realm, password))
        a2 = md5("INVITE:%s" % p.get("uri", ""))
        expected = md5("%s:%s:%s:%s:%s:%s" % (a1, self.nonce, p.get("nc", ""), p.get("cnonce", ""), p.get("qop", ""), a2))
        return p.get("response") == expected

    def reply(self, code, headers, extra=(), body=""):
        to = headers.get("to", "")
        if ";tag=" not in to:
            to += ";tag=" + self.tag
        lines = ["SIP/2.0 %d %s" % (code, REASONS[code])]
        for name in ("Via", "From"):
            lines.append("%s: %s" % (name, headers.get(name.lower(), "")))
        lines.append("To: " + to)
        for name in ("Call-ID", "CSeq"):
            lines.append("%s: %s" % (name, headers.get(name.lower(), "")))
        lines.extend(extra)
        if body:
            lines.append("Content-Type: application/vnap+xml")
        lines.append("Content-Length: %d" % len(body.encode("utf-8")))
        log("-> %d" % code)
        return "\r\n".join(lines) + "\r\n\r\n" + body


def take_message(buf):
    """Splits one request off the byte stream: (text, rest), or (None, buf) when incomplete."""
    while True:
        buf = buf.lstrip(b"\r\n")
        if buf.startswith(b"QUERY IP"):
            return "QUERY IP", buf[8:]
        if not buf or buf.startswith(METHODS) or b"\r\n" not in buf:
            break
        buf = buf.split(b"\r\n", 1)[1]  # data inserted before a request (DummyDataForRequest)
    end = buf.find(b"\r\n\r\n")
    if end < 0:
        return None, buf
    m = re.search(rb"\r\ncontent-length:\s*(\d+)", buf[:end], re.IGNORECASE)
    total = end + 4 + (int(m.group(1)) if m else 0)
    if len(buf) < total:
        return None, buf
    return buf[:total].decode("utf-8"), buf[total:]


def sip_user(value):
    m = re.search(r"<sips?:([^>;]+)>", value)
    return m.group(1) if m else ""


def digest_params(value):
    value = re.sub(r"^\s*Digest\s+", "", value, flags=re.IGNORECASE)
    return {k: v1 or v2 for k, v1, v2 in re.findall(r'(\w+)=(?:"([^"]*)"|([^,\s]*))', value)}


class Server:
    def __init__(self, config, busy, delay, hang_up_on_bye=False):
        self.realm = config["realm"]
        self.accounts = {a["user"]: a for a in config["accounts"]}
        self.tunnel = config["tunnel"]
        self.busy, self.delay, self.hang_up_on_bye = busy, delay, hang_up_on_bye

    def vnap(self):
        t = self.tunnel
        filters = "".join(
            "<Filter><Layer3><IPv4>%s</IPv4><Netmask>%s</Netmask>%s</Layer3></Filter>"
            % (f["ipv4"], f["netmask"], "<Accept>%s</Accept>" % f["accept"] if f.get("accept") else "")
            for f in t.get("filters", []))
        return ('<?xml version="1.0" encoding="UTF-8"?>\r\n<VNAP><Node><VNCInfo><Tunnel>'
                "<Cug><Description>%s</Description></Cug>"
                "<DstVNS><IPv4>%s</IPv4><Port>%d</Port><SIPURI>%s</SIPURI></DstVNS>"
                "<Auth><ID>%s</ID><Key>%s</Key></Auth>"
                "<Crypt><SharedKey>%s</SharedKey></Crypt>"
                "</Tunnel>%s</VNCInfo></Node></VNAP>\r\n") % (
            urllib.parse.quote(t["description"]), t["address"], t["port"], t["sip_uri"],
            "vpn" + secrets.token_hex(4), secrets.token_hex(12), t["shared_key"], filters)


def serve(sock, context, server):
    while True:
        conn, peer = sock.accept()
        threading.Thread(target=handle, args=(conn, peer, context, server), daemon=True).start()


def handle(conn, peer, context, server):
    try:
        conn.settimeout(60)
        with context.wrap_socket(conn, server_side=True) as tls:
            Session(server, tls, peer).run()
    except (OSError, ssl.SSLError, UnicodeDecodeError) as e:
        log("connection %s: %s" % (peer[0], e))
    finally:
        conn.close()


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    state = os.path.join(os.environ.get("VAPP2_STUB_DIR") or os.path.expanduser("~/.vapp2-stubs"), "vng")
    ap = argparse.ArgumentParser(description="VNG stand-in")
    ap.add_argument("--config", default=os.path.join(here, "vng.json"))
    ap.add_argument("--port", type=int, default=5061)
    ap.add_argument("--busy", action="store_true")
    ap.add_argument("--delay", type=float, default=0)
    ap.add_argument("--hang-up-on-bye", action="store_true")
    ap.add_argument("--cert", default=os.path.join(state, "localhost.pem"))
    ap.add_argument("--key", default=os.path.join(state, "localhost.key"))
    args = ap.parse_args()
    with open(args.config) as f:
        server = Server(json.load(f), args.busy, args.delay, args.hang_up_on_bye)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.minimum_version = ssl.TLSVersion.TLSv1_2
    context.load_cert_chain(args.cert, args.key)

    port, socks = args.port, []
    for family, addr in ((socket.AF_INET, "127.0.0.1"), (socket.AF_INET6, "::1")):
        try:
            s = socket.socket(family, socket.SOCK_STREAM)
            s.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
            if family == socket.AF_INET6:
                s.setsockopt(socket.IPPROTO_IPV6, socket.IPV6_V6ONLY, 1)
            s.bind((addr, port))
            s.listen(16)
        except OSError as e:
            if family == socket.AF_INET:
                raise
            log("no IPv6: %s" % e)
            continue
        port = s.getsockname()[1]
        socks.append(s)
    for s in socks[1:]:
        threading.Thread(target=serve, args=(s, context, server), daemon=True).start()
    log("listening on port %d%s" % (port, " (busy)" if args.busy else ""))
    try:
        serve(socks[0], context, server)
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
