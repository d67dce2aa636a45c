"""The start that the stand-in servers under stubs/ share: their command line (--port, --dir,
--stop-on-stdin-eof), the folder that keeps what they receive, the READY line they print first, and
the stop when a test run closes their standard input."""
import argparse
import os
import sys
import tempfile
import threading


def arguments(description, dir_help):
    ap = argparse.ArgumentParser(description=description)
    ap.add_argument("--port", type=int, default=0, help="port (0: a free one)")
    ap.add_argument("--dir", help=dir_help + " (default: a new temp folder)")
    ap.add_argument("--stop-on-stdin-eof", action="store_true",
                    help="stop when standard input is closed (when started by a test run)")
    return ap.parse_args()


def folder(args, prefix):
    path = args.dir or tempfile.mkdtemp(prefix=prefix)
    os.makedirs(path, exist_ok=True)
    return path


def serve(server, ready, stop_on_stdin_eof):
    print(ready, flush=True)
    if stop_on_stdin_eof:
        def watch():
            sys.stdin.read()
            server.shutdown()
        threading.Thread(target=watch, daemon=True).start()
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
