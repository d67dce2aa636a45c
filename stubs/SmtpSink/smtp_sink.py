#!/usr/bin/env python3
"""
SMTP sink stand-in: takes the place of the site's SMTP server (the SMTPServer/SMTPPort settings)
that 009's SmtpTransport and SMSEmailGatewayTransport (through SmtpFactory) send rosters to. It
is a plain SMTP server on 127.0.0.1 that accepts every message and delivers none: each message
is kept as a file where a run can read it.

    python3 smtp_sink.py [--port N] [--dir FOLDER] [--stop-on-stdin-eof]

- Messages: FOLDER/<n>.eml (n = 1, 2, ... in the order received), the message as the client sent
  it (dot-stuffing undone), preceded by two lines with the envelope:
      X-Sink-Mail-From: <sender>
      X-Sink-Rcpt-To: <recipient>, <recipient>
  FOLDER defaults to a new folder in the temp folder.
- Speaks EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, VRFY and QUIT; it offers no STARTTLS and no
  AUTH, so the settings must leave EmailUseSSL off and SMTPUsername empty.
- The first line printed is
      READY 127.0.0.1:<port> <FOLDER>
  --port 0 (the default) takes a free port. With --stop-on-stdin-eof it stops when its standard
  input is closed (a test run that started it ends).
"""
import itertools
import os
import socketserver
import sys
import threading

sys.path.append(os.path.dirname(os.path.dirname(os.path.abspath(__file__))))
import standin  # noqa: E402

counter = itertools.count(1)
counter_lock = threading.Lock()


class Handler(socketserver.StreamRequestHandler):
    folder = None

    def reply(self, line):
        self.wfile.write((line + "\r\n").encode("ascii"))
        self.wfile.flush()

    def handle(self):
        sender, recipients = None, []
        self.reply("220 127.0.0.1 SMTP sink ready")
        while True:
            raw = self.rfile.readline()
            if not raw:
                return
            line = raw.decode("latin-1").rstrip("\r\n")
            verb = line[:4].upper()
            if verb in ("EHLO", "HELO"):
                self.reply("250 127.0.0.1")
            elif verb == "MAIL":
                sender, recipients = line.split(":", 1)[1].strip(), []
                self.reply("250 OK")
            elif verb == "RCPT":
                recipients.append(line.split(":", 1)[1].strip())
                self.reply("250 OK")
            elif verb == "DATA":
                if sender is None or not recipients:
                    self.reply("503 MAIL and RCPT first")
                    continue
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                body = []
                while True:
                    raw = self.rfile.readline()
                    if not raw or raw.rstrip(b"\r\n") == b".":
                        break
                    body.append(raw[1:] if raw.startswith(b"..") else raw)
                with counter_lock:
                    n = next(counter)
                head = "X-Sink-Mail-From: %s\r\nX-Sink-Rcpt-To: %s\r\n" % (sender, ", ".join(recipients))
                path = os.path.join(self.folder, "%d.eml" % n)
                with open(path + ".part", "wb") as f:
                    f.write(head.encode("latin-1") + b"".join(body))
                os.replace(path + ".part", path)
                sender, recipients = None, []
                self.reply("250 OK kept as %d.eml" % n)
            elif verb == "RSET":
                sender, recipients = None, []
                self.reply("250 OK")
            elif verb == "NOOP":
                self.reply("250 OK")
            elif verb == "VRFY":
                self.reply("252 Cannot verify")
            elif verb == "QUIT":
                self.reply("221 Bye")
                return
            else:
                self.reply("502 Command not implemented")


class Server(socketserver.ThreadingTCPServer):
    daemon_threads = True
    allow_reuse_address = True


def main():
    args = standin.arguments("SMTP sink (127.0.0.1)", "folder for the messages")
    Handler.folder = standin.folder(args, "smtp-sink-")
    server = Server(("127.0.0.1", args.port), Handler)
    standin.serve(server, "READY 127.0.0.1:%d %s" % (server.server_address[1], Handler.folder), args.stop_on_stdin_eof)


if __name__ == "__main__":
    main()
