#!/usr/bin/env python3
# Stand-in for the licence activation server: refuses every activation request and prints the form it got. Usage: activation_server.py [port]
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        print(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8"), flush=True)
        self.do_GET()

    def do_GET(self):
        body = "Codul de activare nu este valid.".encode("utf-8")
        self.send_response(403)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8471), Refuse).serve_forever()
