#!/usr/bin/env python3
"""
Roster upload web server stand-in: takes the place of the web server that publishes rosters, to
which 009's GarlaZaWebExportTransport uploads a zip of the roster pages (the RosterUploadURL
setting; it posts to <RosterUploadURL>/RosterWebsiteExtractor.php). It is a small HTTP server on
127.0.0.1 that keeps what it receives and publishes nothing.

    python3 roster_upload.py [--port N] [--dir FOLDER] [--stop-on-stdin-eof]

- Uploads: a POST of multipart/form-data (as WebClient.UploadFile sends a file) to
  /RosterWebsiteExtractor.php. The first file part is kept as FOLDER/<n>.zip (n = 1, 2, ... in the
  order received) and unpacked into FOLDER/<n>/, as the real server's scripts unpack it. The
  answer is "OK"; a zip that cannot be read answers "Bad zip: <reason>", any other path 404.
  FOLDER defaults to a new folder in the temp folder.
- The first line printed is
      READY http://127.0.0.1:<port> <FOLDER>
  --port 0 (the default) takes a free port. With --stop-on-stdin-eof it stops when its standard
  input is closed (a test run that started it ends).
"""
import email.parser
import email.policy
import itertools
import os
import sys
import threading
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

sys.path.append(os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
import standin  # noqa: E402

counter = itertools.count(1)
counter_lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    folder = None

    def log_message(self, fmt, *args):
        pass

    def answer(self, code, text):
        data = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length)
        if self.path.split("?")[0] != "/RosterWebsiteExtractor.php":
            self.answer(404, "Not found")
            return
        head = "Content-Type: %s\r\n\r\n" % self.headers.get("Content-Type", "")
        message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(head.encode("latin-1") + body)
        parts = [p for p in message.iter_parts() if p.get_filename()] if message.is_multipart() else []
        if not parts:
            self.answer(400, "No file")
            return
        with counter_lock:
            n = next(counter)
        zip_path = os.path.join(self.folder, "%d.zip" % n)
        with open(zip_path, "wb") as f:
            f.write(parts[0].get_payload(decode=True))
        try:
            with zipfile.ZipFile(zip_path) as z:
                z.extractall(os.path.join(self.folder, str(n)))
        except zipfile.BadZipFile as e:
            self.answer(200, "Bad zip: %s" % e)
            return
        self.answer(200, "OK")


def main():
    args = standin.arguments("Roster upload web server stand-in (HTTP, 127.0.0.1)", "folder for the uploads")
    Handler.folder = standin.folder(args, "roster-upload-")
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    standin.serve(server, "READY http://127.0.0.1:%d %s" % (server.server_address[1], Handler.folder), args.stop_on_stdin_eof)


if __name__ == "__main__":
    main()
