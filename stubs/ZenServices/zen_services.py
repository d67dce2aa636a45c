#!/usr/bin/env python3
"""
Zen services stand-in: takes the place of Zen Global's web services that 009 posts to: the SMS
service (SmsZenGlobalTransport, the Zen.Sms.Url setting) and the upload service of the weekly
status (ZenHttpSender, the Zen.Upload.Url setting). It is a small HTTP server on 127.0.0.1 that
keeps what it receives and sends nothing on.

    python3 zen_services.py [--port N] [--dir FOLDER] [--stop-on-stdin-eof]

- Requests: a POST of form fields (application/x-www-form-urlencoded) to any path. Each is kept
  as FOLDER/<n>.json (n = 1, 2, ... in the order received): {"path", "user" and "password"
  (those of the Basic Authorization header), "fields" (name -> value)}. FOLDER defaults to a new folder in
  the temp folder.
- Answers: Command=RequestData with dataType=SENDSMS (an SMS; its dataUnit is
  "time|mobile|text|first name|last name|...") and Command=CommitFileAndProcess (a file; its
  Data field is kept besides as FOLDER/files/<file>) answer "0 OK", as Zen does on success;
  any other request answers "1 Unknown command" (a failure to the SMS transport).
- The first line printed is
      READY http://127.0.0.1:<port> <FOLDER>
  --port 0 (the default) takes a free port. With --stop-on-stdin-eof it stops when its standard
  input is closed (a test run that started it ends).
"""
import base64
import itertools
import json
import os
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl

sys.path.append(os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
import standin  # noqa: E402

counter = itertools.count(1)
counter_lock = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    folder = None

    def log_message(self, fmt, *args):
        pass

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("latin-1")
        fields = dict(parse_qsl(body, keep_blank_values=True, encoding="latin-1"))
        user = password = ""
        auth = self.headers.get("Authorization") or ""
        if auth.startswith("Basic "):
            user, _, password = base64.b64decode(auth[6:]).decode("latin-1").partition(":")
        with counter_lock:
            n = next(counter)
        path = os.path.join(self.folder, "%d.json" % n)
        with open(path + ".part", "w", encoding="utf-8") as f:
            json.dump({"path": self.path, "user": user, "password": password, "fields": fields}, f, indent=1)
        os.replace(path + ".part", path)

        command = fields.get("Command", "")
        if command == "RequestData" and fields.get("dataType") == "SENDSMS":
            answer = "0 OK"
        elif command == "CommitFileAndProcess":
            files = os.path.join(self.folder, "files")
            os.makedirs(files, exist_ok=True)
            with open(os.path.join(files, os.path.basename(fields.get("file") or str(n))), "w",
                      encoding="latin-1", newline="") as f:
                f.write(fields.get("Data", ""))
            answer = "0 OK"
        else:
            answer = "1 Unknown command"
        data = answer.encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    args = standin.arguments("Zen SMS and upload services stand-in (HTTP, 127.0.0.1)", "folder for what is received")
    Handler.folder = standin.folder(args, "zen-services-")
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    standin.serve(server, "READY http://127.0.0.1:%d %s" % (server.server_address[1], Handler.folder), args.stop_on_stdin_eof)


if __name__ == "__main__":
    main()
