#!/usr/bin/env python3
"""Stand-in for the licence registration server that the program's Registration screen asks for a
registration by client id and key (GET <Registration.Url>/index.php/registrations/verify?ClientId=..&Key=..).
It never issues a registration: every request is refused with "ERR;INVALIDKEY".

Usage: registration.py [--port N]   (N = 0 picks a free port; prints "READY http://127.0.0.1:<port>")
"""
import argparse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        body = b"ERR;INVALIDKEY"
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    server = ThreadingHTTPServer(("127.0.0.1", parser.parse_args().port), Handler)
    print("READY http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
