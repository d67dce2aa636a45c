#!/usr/bin/env python3
"""
Xero API stand-in: takes the place of Xero's Payroll (AU) API (https://api.xero.com/payroll.xro/1.0/...)
that 009's Xero export and import (Services/PayrollInterfaces/Xero, XeroManager) and 011's Xero
screens talk to. The DevDefined.OAuth/XeroApi stand-ins send their requests here when the
environment variable XERO_API_URL (or the appSetting XeroApiUrl) holds this service's address.
It serves plain HTTP on 127.0.0.1 and keeps what it is sent in memory; nothing is written to disk.

    python3 xero_api.py [--port N] [--stop-on-stdin-eof]

- POST /payroll.xro/1.0/<Endpoint> with the form field "xml" (as XeroManager.XeroRequest sends it):
  the document's items (the children of its root when they are named as the root less its "s",
  as in <Timesheets><Timesheet>...; else the root itself, as one item) are kept under <Endpoint>. An item without its id element
  (<Timesheet> -> <TimesheetID>) is given a new one; an item whose id is already kept replaces it.
  The answer is <Response><Id/><Status>OK</Status><ProviderName/><DateTimeUTC/><Endpoint>the
  items as kept</Endpoint></Response>.
- GET /payroll.xro/1.0/<Endpoint>[?where=...]: every kept item of the endpoint, under <Endpoint>,
  filtered by a Xero "where" of clauses joined with AND: Field=="text", Field==Guid("id"),
  Field==DateTime(y, m, d) (compares the date part), Field==true/false ("=" is taken as "==").
- GET /payroll.xro/1.0/<Endpoint>/<id>: the kept item with that id, under <Endpoint> (directly
  under <Response> when the endpoint is named as its items are, as Payslip is).
- Errors answer as Xero does, with an <ApiException> (ErrorNumber, Type, Message): 400 for a
  document or "where" it cannot read, 404 for an unknown id. A request without an OAuth
  Authorization header carrying oauth_consumer_key and oauth_token is refused with 401
  (oauth_problem=token_rejected).
- The user's authorisation (OAuth 1.0, as the XeroApi session asks for it): GET /oauth/RequestToken
  gives a request token ("oauth_token=...&oauth_token_secret=..."); GET /oauth/Authorize?oauth_token=
  (the page the user opens) allows it at once and shows its verification code; GET
  /oauth/AccessToken?oauth_verifier=<code>, signed with the allowed request token, gives an access
  token, and refuses a wrong code with 401 (oauth_problem=permission_denied).
- The first line printed is "READY http://127.0.0.1:<port>". --port 0 (the default) takes a free
  port. With --stop-on-stdin-eof it stops when its standard input is closed (the test run that
  started it has ended).
"""
import argparse
import datetime
import re
import sys
import threading
import uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

PREFIX = "/payroll.xro/1.0/"

store = {}          # endpoint name -> list of kept items (Elements)
request_tokens = {} # request token -> its verification code once the user has allowed it (else None)
lock = threading.Lock()


class ApiError(Exception):
    def __init__(self, status, number, kind, message):
        Exception.__init__(self, message)
        self.status, self.number, self.kind = status, number, kind


def item_id(item):
    node = item.find(item.tag + "ID")
    return None if node is None or not (node.text or "").strip() else node.text.strip().lower()


def keep(endpoint, document):
    """Keeps the items of a posted document; returns them as kept."""
    plural = len(document) and all(child.tag + "s" == document.tag for child in document)
    items = list(document) if plural else [document]
    kept = store.setdefault(endpoint, [])
    for item in items:
        if item_id(item) is None:
            node = item.find(item.tag + "ID")
            if node is None:
                node = ET.Element(item.tag + "ID")
                item.insert(0, node)
            node.text = str(uuid.uuid4())
        kept[:] = [old for old in kept if not (old.tag == item.tag and item_id(old) == item_id(item))]
        kept.append(item)
    return items


CLAUSE = re.compile(r'^\s*(\w+)\s*==?\s*(.+?)\s*$')


def matches(item, clause):
    found = CLAUSE.match(clause)
    if not found:
        raise ApiError(400, 16, "QueryParseException", "Cannot read the where clause '%s'" % clause)
    field, value = found.groups()
    node = item.find(field)
    text = "" if node is None or node.text is None else node.text.strip()
    date = re.match(r'^DateTime\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)$', value)
    if date:
        return text[:10] == "%04d-%02d-%02d" % tuple(int(part) for part in date.groups())
    guid = re.match(r'^Guid\(\s*"([^"]*)"\s*\)$', value)
    if guid:
        return text.lower() == guid.group(1).lower()
    if value.startswith('"') and value.endswith('"') and len(value) >= 2:
        return text.lower() == value[1:-1].lower()
    if value.lower() in ("true", "false"):
        return text.lower() == value.lower()
    raise ApiError(400, 16, "QueryParseException", "Cannot read the value '%s'" % value)


def response(endpoint, items):
    root = ET.Element("Response")
    ET.SubElement(root, "Id").text = str(uuid.uuid4())
    ET.SubElement(root, "Status").text = "OK"
    ET.SubElement(root, "ProviderName").text = "WorkforceManagement"
    ET.SubElement(root, "DateTimeUTC").text = datetime.datetime.now(datetime.timezone.utc).strftime("%Y-%m-%dT%H:%M:%S")
    if len(items) == 1 and items[0].tag == endpoint:
        root.append(items[0])
    else:
        holder = ET.SubElement(root, endpoint)
        holder.extend(items)
    return ET.tostring(root, encoding="utf-8")


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *args):
        pass

    def answer(self, status, body, kind="text/xml; charset=utf-8"):
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def authorise(self, address, authorization):
        """The /oauth/ addresses: request token, the user's authorisation page, access token."""
        query = parse_qs(address.query)
        token = re.search(r'oauth_token="([^"]*)"', authorization)
        token = unquote(token.group(1)) if token else ""
        with lock:
            if address.path == "/oauth/RequestToken":
                token = uuid.uuid4().hex
                request_tokens[token] = None
                answer = "oauth_token=%s&oauth_token_secret=%s&oauth_callback_confirmed=true" % (token, uuid.uuid4().hex)
            elif address.path == "/oauth/Authorize" and query.get("oauth_token", [""])[0] in request_tokens:
                token = query["oauth_token"][0]
                request_tokens[token] = request_tokens[token] or "%06d" % (uuid.uuid4().int % 1000000)
                page = "<html><body><p>Access allowed: %s</p><p>Verification code: <b>%s</b></p></body></html>" % (
                    ", ".join(query.get("scope", [])), request_tokens[token])
                self.answer(200, page.encode("utf-8"), "text/html; charset=utf-8")
                return
            elif address.path == "/oauth/AccessToken" and request_tokens.get(token) is not None \
                    and request_tokens[token] == query.get("oauth_verifier", [""])[0]:
                del request_tokens[token]
                answer = "oauth_token=%s&oauth_token_secret=%s" % (uuid.uuid4().hex, uuid.uuid4().hex)
            else:
                self.answer(401, b"oauth_problem=permission_denied", "text/plain; charset=utf-8")
                return
        self.answer(200, answer.encode("utf-8"), "text/plain; charset=utf-8")

    def handle_request(self, method):
        try:
            length = int(self.headers.get("Content-Length") or 0)
            body = self.rfile.read(length).decode("utf-8") if length else ""
            authorization = self.headers.get("Authorization") or ""
            if self.path.startswith("/oauth/"):
                self.authorise(urlsplit(self.path), authorization)
                return
            if not re.search(r'oauth_consumer_key="[^"]+"', authorization) or not re.search(r'oauth_token="[^"]+"', authorization):
                self.answer(401, b"oauth_problem=token_rejected&oauth_problem_advice=Token%20not%20given",
                            "text/plain; charset=utf-8")
                return
            address = urlsplit(self.path)
            if not address.path.startswith(PREFIX):
                raise ApiError(404, 404, "NotFoundException", "The resource you're looking for cannot be found")
            parts = [unquote(part) for part in address.path[len(PREFIX):].split("/") if part]
            if not parts:
                raise ApiError(404, 404, "NotFoundException", "The resource you're looking for cannot be found")
            endpoint = parts[0]
            with lock:
                if method == "POST":
                    texts = parse_qs(body, keep_blank_values=True).get("xml")
                    try:
                        document = ET.fromstring(texts[0])
                    except (TypeError, ET.ParseError):
                        raise ApiError(400, 10, "ValidationException", "A validation exception occurred: no readable xml")
                    items = keep(endpoint, document)
                elif len(parts) > 1:
                    items = [item for item in store.get(endpoint, []) if item_id(item) == parts[1].lower()]
                    if not items:
                        raise ApiError(404, 404, "NotFoundException", "The resource you're looking for cannot be found")
                else:
                    items = list(store.get(endpoint, []))
                    where = parse_qs(address.query).get("where")
                    if where:
                        clauses = re.split(r'\s+AND\s+', where[0], flags=re.IGNORECASE)
                        items = [item for item in items if all(matches(item, clause) for clause in clauses)]
                self.answer(200, response(endpoint, items))
        except ApiError as error:
            root = ET.Element("ApiException")
            ET.SubElement(root, "ErrorNumber").text = str(error.number)
            ET.SubElement(root, "Type").text = error.kind
            ET.SubElement(root, "Message").text = str(error)
            self.answer(error.status, ET.tostring(root, encoding="utf-8"))

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")


def main():
    parser = argparse.ArgumentParser(description="Xero Payroll API stand-in")
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--stop-on-stdin-eof", action="store_true")
    options = parser.parse_args()

    server = ThreadingHTTPServer(("127.0.0.1", options.port), Handler)
    server.daemon_threads = True
    print("READY http://127.0.0.1:%d" % server.server_address[1], flush=True)
    if options.stop_on_stdin_eof:
        threading.Thread(target=server.serve_forever, daemon=True).start()
        sys.stdin.read()
        server.shutdown()
    else:
        server.serve_forever()


if __name__ == "__main__":
    main()
