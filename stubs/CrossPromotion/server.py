#!/usr/bin/env python3
"""Stand-in for the cross-promotion server (http://cross.example/...) that UICrossPromotion asks.

It runs on this machine as an HTTP proxy, so the game reaches it through the standard proxy
setting: HTTP_PROXY=http://127.0.0.1:PORT. It answers two requests and refuses every other:
  GET http://cross.example/ExtNotify/ExtNotify.aspx?os=..&id=..&country=..&screen=..
      the list: {"notilistcnt": 1, "notilist": [{"id": "<app to open>", "url": "<banner image, without .png>"}]}
  GET http://cross.example/banner/<screen>.png
      the banner image, a 480x800 PNG.
Usage: python3 stubs/CrossPromotion/server.py [PORT]   (default 8765)
"""
import json
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HOST = "cross.example"
PROMOTED_APP = "com.example.othergame"


def png(width, height, rgb):
    """A PNG of one colour."""
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    rows = b"".join(b"\x00" + bytes(rgb) * width for _ in range(height))
    return (b"\x89PNG\r\n\x1a\n"
            + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows))
            + chunk(b"IEND", b""))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        if host != HOST:
            return self.send_error(404, "not a cross-promotion request")
        if url.path == "/ExtNotify/ExtNotify.aspx":
            query = parse_qs(url.query)
            screen = query.get("screen", ["col"])[0]
            body = json.dumps({
                "notilistcnt": 1,
                "notilist": [{"id": PROMOTED_APP, "url": "http://%s/banner/%s" % (HOST, screen)}],
            }).encode()
            return self.answer("application/json", body)
        if url.path.startswith("/banner/") and url.path.endswith(".png"):
            return self.answer("image/png", png(480, 800, (200, 40, 40)))
        self.send_error(404)

    def answer(self, kind, body):
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        sys.stderr.write("[cross-promotion server] " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    sys.stderr.write("[cross-promotion server] listening on 127.0.0.1:%d\n" % port)
    sys.stderr.flush()
    server.serve_forever()
