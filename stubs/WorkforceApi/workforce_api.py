#!/usr/bin/env python3
"""
Workforce API stand-in: takes the place of the Workforce REST API server that 003_WorkforceREST
(Workforce.REST.WorkforceApi and its 16 *RESTManager classes) talks to, a separate program that
cannot be had here. It serves, over HTTPS on 127.0.0.1, the endpoints those managers call, with
the request and reply shapes of the DTOs in 003_WorkforceREST/src/DTO.

    python3 workforce_api.py DATA.json [--port N] [--cert CERT.pem --key KEY.pem] [--stop-on-stdin-eof]

- Data: kept in memory, loaded at start from DATA.json (sample-data.json beside this file shows
  every table) and changed by the POST/PUT/DELETE calls: clocking on starts a shift (on the
  rostered detail, or on a new one when the kiosk sends no roster detail), breaks and clocking
  off fill in the actual times, a leave request is recorded (with its audit-log entry and the
  requested days on the employee's calendar), cards and fingerprints are added or removed, a
  message recipient's status is saved. Nothing is written back to the file.
- Credentials: every request must carry the headers "username" and "password" equal to the
  file's "credentials"; otherwise the answer is 403.
- Certificate: without --cert/--key a self-signed certificate for 127.0.0.1 is made with openssl
  for this run. The first line printed is
      READY https://127.0.0.1:<port> <path of the certificate (PEM)>
  so that a client can trust that certificate (Mono: `cert-sync --user <file>`) and connect.
  --port 0 (the default) takes a free port. With --stop-on-stdin-eof it stops when its standard
  input is closed (a test run that started it ends).
- Shapes: what a row holds is served as it stands, so the file must avoid what the client's
  RestSharp 105 cannot read (arrays such as SiteTargetDTO.DaysWorking: leave them out).
- Errors: an unknown resource or id answers 404 (the client then returns null); a request the
  data cannot serve (for example a leave request for an unknown employee) answers 500 with the
  reason as the body, as the client expects of its server.
"""
import argparse
import datetime
import json
import os
import re
import shutil
import signal
import ssl
import subprocess
import sys
import tempfile
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote

EMPTY = "00000000-0000-0000-0000-000000000000"


class NotFound(Exception):
    pass


# ---------------------------------------------------------------- dates

def parse_dt(text):
    """Reads the date forms the client sends: ISO, 'yyyy-MM-dd HH:mm:ss', and DateTime.ToString()
    of the invariant (MM/dd/yyyy HH:mm:ss) and en-US (M/d/yyyy h:mm:ss tt) cultures."""
    if text is None or text == "":
        return None
    text = str(text).strip()
    m = re.match(r"^(\d{4}-\d{2}-\d{2})(?:[T ](\d{1,2}:\d{2}(?::\d{2})?))?", text)
    if m:
        t = m.group(2) or "00:00:00"
        if t.count(":") == 1:
            t += ":00"
        return datetime.datetime.strptime(m.group(1) + " " + t, "%Y-%m-%d %H:%M:%S")
    for f in ("%m/%d/%Y %H:%M:%S", "%m/%d/%Y %I:%M:%S %p", "%d/%m/%Y %H:%M:%S", "%m/%d/%Y"):
        try:
            return datetime.datetime.strptime(text, f)
        except ValueError:
            pass
    raise ValueError("unreadable date: " + text)


def fmt_dt(d):
    return d.strftime("%Y-%m-%dT%H:%M:%S")


def is_set(text):
    d = parse_dt(text)
    return d is not None and d.year > 1


def same(a, b):
    return str(a or EMPTY).lower() == str(b or EMPTY).lower()


# ---------------------------------------------------------------- the data

class Store:
    def __init__(self, data):
        self.d = data
        self.lock = threading.RLock()
        for table in ("groups", "areas", "kiosks", "kiosk_configuration", "group_configuration",
                      "proxies", "uareus", "day_types", "security_users", "employees",
                      "employee_cards", "employee_areas", "employee_duties", "duty_managers",
                      "reportable_employees", "employee_break_time_setup", "break_time_setups",
                      "grace_periods", "site_targets", "roster_details", "calendars",
                      "calendar_dates", "employee_calendar", "blocked_ranges", "messages",
                      "unavailable_times", "fingerprints", "available_card_ranges",
                      "leave_requests", "leave_audit_log", "time_attendance_log"):
            data.setdefault(table, [])

    def t(self, name):
        return self.d[name]

    def find(self, table, ident, key="Id"):
        for row in self.d[table]:
            if same(row.get(key), ident):
                return row
        return None

    def get(self, table, ident, key="Id"):
        row = self.find(table, ident, key)
        if row is None:
            raise NotFound("%s %s" % (table, ident))
        return row

    # Rows as the client reads them: a roster detail carries its employee.
    def roster_detail_dto(self, rd):
        dto = {k: v for k, v in rd.items() if k != "EmployeeId"}
        emp = self.find("employees", rd.get("EmployeeId"))
        if emp is not None:
            dto["Employee"] = emp
        return dto

    def employee_of_card(self, card, group_id=None):
        for c in self.d["employee_cards"]:
            if c.get("CardNumber") == card and (group_id is None or same(c.get("GroupId"), group_id)):
                return self.find("employees", c.get("EmployeeId"))
        return None


def config_list(rows):
    return [{"Key": r["Key"], "Value": r["Value"]} for r in rows]


# ---------------------------------------------------------------- handlers
# Each takes (store, match, query, body) and returns the reply object (serialised as JSON).

def api_version(s, m, q, b):
    return s.d.get("api_version", "1.0")


def server_time_utc(s, m, q, b):
    return {"Time": datetime.datetime.utcnow().strftime("%Y-%m-%d %H:%M:%S")}


def kiosk(s, m, q, b):
    return s.get("kiosks", m["id"])


def kiosk_search(s, m, q, b):
    search = q.get("search")
    if search == "name":
        return [k for k in s.t("kiosks") if k.get("Name") == q.get("name")]
    if search == "group":
        return [k for k in s.t("kiosks") if same(k.get("GroupId"), q.get("group"))]
    return s.t("kiosks")


def kiosk_configuration(s, m, q, b):
    s.get("kiosks", m["id"])
    return config_list(r for r in s.t("kiosk_configuration") if same(r.get("KioskId"), m["id"]))


def kiosk_proxy(s, m, q, b):
    return s.get("proxies", m["id"], "KioskId")


def kiosk_uareu(s, m, q, b):
    return s.get("uareus", m["id"], "KioskId")


def kiosk_day_types(s, m, q, b):
    return s.t("day_types")


def day_type(s, m, q, b):
    return s.get("day_types", int(m["id"]))


def employee_roster_details(s, employee_id):
    return [rd for rd in s.t("roster_details") if same(rd.get("EmployeeId"), employee_id)]


def roster_summary(s, m, q, b):
    weekending = parse_dt(q.get("weekending")).date()
    scheduled = str(q.get("is_scheduled", "")).lower() == "true"
    result = []
    for rd in employee_roster_details(s, m["employee"]):
        day = parse_dt(rd.get("RosterDetailDate")).date()
        if not (weekending - datetime.timedelta(days=6) <= day <= weekending):
            continue
        times = rd.get("Scheduled" if scheduled else "Actual") or {}
        clock = times.get("Clock") or {}
        length = 0
        if is_set(clock.get("Start")) and is_set(clock.get("End")):
            length = round((parse_dt(clock["End"]) - parse_dt(clock["Start"])).total_seconds() / 3600, 2)
        duty = rd.get("ScheduledDutyCode" if scheduled else "ActualDutyCode") or {}
        result.append({
            "Area": (rd.get("Area") or {}).get("Description"),
            "Duty": duty.get("Description"),
            "Clock": clock, "Break1": times.get("Break1"), "Break2": times.get("Break2"),
            "Break3": times.get("Break3"), "ShiftLength": length, "UntilRequired": False,
            "IsActual": not scheduled, "IsApproved": rd.get("IsApproved", False),
            "RosterDetailDate": fmt_dt(parse_dt(rd.get("RosterDetailDate")))})
    return result


def roster_dates(s, m, q, b):
    days = sorted({parse_dt(rd.get("RosterDetailDate")).date() for rd in employee_roster_details(s, m["employee"])})
    return [d.strftime("%Y-%m-%d") for d in days]


def available_shifts(s, m, q, b):
    day = parse_dt(q.get("date")).date()
    return [s.roster_detail_dto(rd) for rd in employee_roster_details(s, m["employee"])
            if parse_dt(rd.get("RosterDetailDate")).date() == day
            and not is_set(((rd.get("Actual") or {}).get("Clock") or {}).get("Start"))]


def current_shift(s, m, q, b):
    for rd in employee_roster_details(s, m["employee"]):
        clock = (rd.get("Actual") or {}).get("Clock") or {}
        if is_set(clock.get("Start")) and not is_set(clock.get("End")):
            return s.roster_detail_dto(rd)
    raise NotFound("no shift being worked")


def group_configuration(s, m, q, b):
    return config_list(r for r in s.t("group_configuration")
                       if same(r.get("GroupId"), m["group"]) and r.get("Name") == m["name"])


def area(s, m, q, b):
    return s.get("areas", m["id"])


def areas_of_kind(kind, key):
    def handler(s, m, q, b):
        return [a for a in s.t("areas") if a.get("Kind") == kind and same(a.get(key), m["id"])]
    return handler


def break_time_setups(s, m, q, b):
    return s.t("break_time_setups")


def employee_break_time_setup(s, m, q, b):
    link = s.get("employee_break_time_setup", m["employee"], "EmployeeId")
    return s.get("break_time_setups", link["BreakTimeSetupId"])


def leave_requests(s, m, q, b):
    emp = s.find("employees", m["employee"])
    if emp is None:
        raise Exception("Employee %s does not exist." % m["employee"])
    for req in b:
        start, end = parse_dt(req.get("FromDateTime")), parse_dt(req.get("ToDateTime"))
        site = ((emp.get("DefaultArea") or {}).get("SiteId"))
        for blocked in s.t("blocked_ranges"):
            if same(blocked.get("SiteId"), site) and parse_dt(blocked["StartDate"]) <= end \
                    and start <= parse_dt(blocked["EndDate"]):
                return {"IsError": True, "ErrorCode": 1,
                        "Message": "Leave cannot be requested between %s and %s." % (
                            blocked["StartDate"], blocked["EndDate"])}
    now = datetime.datetime.now()
    for req in b:
        req = dict(req)
        if same(req.get("Id"), EMPTY):
            req["Id"] = str(uuid.uuid4())
        req["EmployeeId"] = emp["Id"]
        s.t("leave_requests").append(req)
        start, end = parse_dt(req.get("FromDateTime")), parse_dt(req.get("ToDateTime"))
        s.t("leave_audit_log").append({
            "Id": str(uuid.uuid4()), "GroupId": req.get("GroupId") or emp.get("GroupId"),
            "Employee": {"Id": emp["Id"], "FirstName": emp.get("FirstName"), "LastName": emp.get("LastName")},
            "DayType": req.get("DayType"), "RequestType": 6 if req.get("IsCancellation") else 5,
            "FromDateTime": fmt_dt(start), "ToDateTime": fmt_dt(end), "RequestedDateTime": fmt_dt(now),
            "Comment": req.get("RequestReason"), "User": None})
        day = start.date()
        while day <= end.date():
            s.t("employee_calendar").append({
                "EmployeeId": emp["Id"], "CalendarDate": day.strftime("%Y-%m-%d"),
                "UserComments": req.get("RequestReason"), "Status": 0, "IsRequested": True,
                "IsCancelled": bool(req.get("IsCancellation")), "ApprovedBy": EMPTY,
                "NotAvailable": {"DayType": req.get("DayType"), "IsFullDay": True}})
            day += datetime.timedelta(days=1)
    return {"IsError": False, "ErrorCode": 0, "Message": "Leave request recorded."}


def in_range(value, q):
    d = parse_dt(value)
    start, end = parse_dt(q.get("startDate")), parse_dt(q.get("endDate"))
    return (start is None or d >= start) and (end is None or d <= end)


def leave_audit_log(s, m, q, b):
    return [a for a in s.t("leave_audit_log") if same(a["Employee"]["Id"], m["employee"])
            and (in_range(a["FromDateTime"], q) or in_range(a["RequestedDateTime"], q))]


def blocked_request_dates(s, m, q, b):
    emp = s.get("employees", m["employee"])
    site = (emp.get("DefaultArea") or {}).get("SiteId")
    start, end = parse_dt(q.get("startDate")), parse_dt(q.get("endDate"))
    return [r for r in s.t("blocked_ranges") if same(r.get("SiteId"), site)
            and parse_dt(r["StartDate"]) <= end and start <= parse_dt(r["EndDate"])]


def employee_calendar(s, m, q, b):
    year, month = int(q["year"]), int(q["month"])
    result = []
    for c in s.t("employee_calendar"):
        d = parse_dt(c["CalendarDate"])
        if same(c.get("EmployeeId"), m["employee"]) and d.year == year and d.month == month:
            result.append(c)
    return result


def calendar_dates(s, m, q, b):
    s.get("calendars", m["id"])
    return [c for c in s.t("calendar_dates") if same(c.get("CalendarId"), m["id"]) and in_range(c["CalendarDate"], q)]


def set_unavailable_times(s, m, q, b):
    rows = s.t("unavailable_times")
    rows[:] = [r for r in rows if not (same(r.get("EmployeeId"), m["employee"]) and int(r.get("DayOfWeek")) == int(m["day"]))]
    for r in b:
        rows.append({"EmployeeId": m["employee"], "DayOfWeek": int(m["day"]),
                     "StartTime": r.get("StartTime"), "EndTime": r.get("EndTime")})
    return None


def unavailable_times(s, m, q, b):
    return [r for r in s.t("unavailable_times") if same(r.get("EmployeeId"), m["employee"])]


def recipient_of(message, employee_id):
    for r in message.get("Recipients") or []:
        if same(r.get("Id"), employee_id):
            return r
    return None


def message_recipient(s, m, q, b):
    r = recipient_of(s.get("messages", m["message"]), m["employee"])
    if r is None:
        raise NotFound("recipient")
    return r


def employee_messages(s, m, q, b):
    result = []
    for msg in s.t("messages"):
        r = recipient_of(msg, m["employee"])
        if r is None or (q.get("groupId") and not same(msg.get("GroupId"), q["groupId"])):
            continue
        if q.get("search") == "unread" and int(r.get("Status", 0)) != 0:
            continue
        result.append(msg)
    return result


def save_recipient(s, m, q, b):
    r = recipient_of(s.get("messages", m["message"]), m["employee"])
    if r is None:
        raise NotFound("recipient")
    for k in ("Status", "LastActionDate", "IgnoredCount", "Description"):
        if k in b:
            r[k] = b[k]
    return None


def employee_duties(s, m, q, b):
    return [d["Duty"] for d in s.t("employee_duties") if same(d.get("EmployeeId"), m["employee"])
            and int(d.get("ReferenceType", q.get("referenceType", 0))) == int(q.get("referenceType", 0))]


def add_employee_card(s, m, q, b):
    s.get("employees", m["employee"])
    card = unquote(m["card"])
    if s.employee_of_card(card, m["group"]) is None:
        s.t("employee_cards").append({"EmployeeId": m["employee"], "GroupId": m["group"], "CardNumber": card})
    return None


def card_dto(s, c):
    emp = s.find("employees", c.get("EmployeeId")) or {}
    return {"EmployeeId": c.get("EmployeeId"), "CardNumber": c.get("CardNumber"),
            "EmployeeName": ("%s %s" % (emp.get("FirstName", ""), emp.get("LastName", ""))).strip()}


def employee_card(s, m, q, b):
    card = unquote(m["card"])
    for c in s.t("employee_cards"):
        if c.get("CardNumber") == card and same(c.get("GroupId"), m["group"]):
            return card_dto(s, c)
    raise NotFound("card")


def employee_cards(s, m, q, b):
    return [card_dto(s, c) for c in s.t("employee_cards") if same(c.get("GroupId"), m["group"])]


def available_cards(s, m, q, b):
    return [{"Description": r["Description"]} for r in s.t("available_card_ranges") if same(r.get("GroupId"), m["group"])]


def employee_areas(s, m, q, b):
    return [s.get("areas", ea["AreaId"]) for ea in s.t("employee_areas") if same(ea.get("EmployeeId"), m["employee"])]


def employee(s, m, q, b):
    # An unknown employee is answered with an empty one (Id empty), which the client reads as none.
    return s.find("employees", m["employee"]) or {"Id": EMPTY}


def group_employees(s, m, q, b):
    if q.get("search") == "card":
        emp = s.employee_of_card(q.get("cardNumber"), m["group"])
        if emp is None:
            raise NotFound("card")
        return emp
    result = [e for e in s.t("employees") if same(e.get("GroupId"), m["group"])]
    if q.get("siteId"):
        result = [e for e in result if same((e.get("DefaultArea") or {}).get("SiteId"), q["siteId"])]
    return result


def employee_search(s, m, q, b):
    emp = s.employee_of_card(q.get("cardNumber"))
    if emp is None:
        raise NotFound("card")
    return emp


def fingerprints_of(s, employee_id):
    return [f for f in s.t("fingerprints") if same(f.get("EmployeeId"), employee_id)]


def put_fingerprint(s, m, q, b):
    s.get("employees", m["employee"])
    rows = s.t("fingerprints")
    rows[:] = [f for f in rows if not (same(f.get("EmployeeId"), m["employee"]) and int(f["FingerId"]) == int(m["finger"]))]
    row = dict(b)
    row["EmployeeId"] = m["employee"]
    row["FingerId"] = int(m["finger"])
    if same(row.get("Id"), EMPTY):
        row["Id"] = str(uuid.uuid4())
    rows.append(row)
    return None


def delete_fingerprint(s, m, q, b):
    rows = s.t("fingerprints")
    rows[:] = [f for f in rows if not (same(f.get("EmployeeId"), m["employee"]) and int(f["FingerId"]) == int(m["finger"]))]
    return None


def enrolled_fingerprints(s, m, q, b):
    mask = 0
    for f in fingerprints_of(s, m["employee"]):
        mask |= int(f.get("FingerMask") or 0) or (1 << int(f["FingerId"]))
    return {"Mask": mask}


def fingerprints(s, m, q, b):
    return [{k: v for k, v in f.items() if k != "EmployeeId"} for f in fingerprints_of(s, m["employee"])]


def grace_periods(s, m, q, b):
    if "referenceNumber" in q:
        return s.get("grace_periods", q["referenceNumber"], "ReferenceId")
    return s.t("grace_periods")


def roster_details_on_day(s, m, q, b):
    day = parse_dt(q.get("date")).date()
    first = day - datetime.timedelta(days=int(q.get("daysPrior", 0)))
    return [s.roster_detail_dto(rd) for rd in employee_roster_details(s, q.get("employeeId"))
            if first <= parse_dt(rd.get("RosterDetailDate")).date() <= day]


def security_user(s, m, q, b):
    return s.get("security_users", m["id"])


def reportable_employees(s, m, q, b):
    return [s.get("employees", r["EmployeeId"]) for r in s.t("reportable_employees") if same(r.get("UserId"), m["id"])]


def duty_managers(s, m, q, b):
    return [s.get("security_users", d["UserId"]) for d in s.t("duty_managers") if same(d.get("EmployeeId"), m["employee"])]


def security_users(s, m, q, b):
    return s.t("security_users")


def employee_site_target(s, m, q, b):
    emp = s.get("employees", m["employee"])
    return s.get("site_targets", (emp.get("DefaultArea") or {}).get("SiteId"), "AreaId")


def area_site_target(s, m, q, b):
    return s.get("site_targets", m["id"], "AreaId")


# ---- time and attendance

def log_activity(s, rd, b, activity):
    s.t("time_attendance_log").append({"RosterDetailId": rd["Id"], "Activity": activity, "Request": b})


def start_shift(s, m, q, b):
    rd = s.find("roster_details", m["id"])
    if rd is None:
        # No rostered shift: clocking on starts a new one for the employee in the kiosk's area.
        emp = s.get("employees", b.get("EmployeeId"))
        when = parse_dt(b.get("ActivityTime"))
        area_row = s.find("areas", b.get("AreaId")) or emp.get("DefaultArea")
        rd = {"Id": str(uuid.uuid4()), "RosterId": EMPTY, "EmployeeId": emp["Id"], "Area": area_row,
              "RosterDetailDate": when.strftime("%Y-%m-%d"), "IsApproved": False, "IsWorked": False,
              "Status": 0, "Actual": {}, "Scheduled": {}}
        s.t("roster_details").append(rd)
    actual = rd.setdefault("Actual", {}) or {}
    rd["Actual"] = actual
    actual["Clock"] = {"Start": b.get("ActivityTime"), "End": None, "IsPaid": True}
    rd["IsWorked"] = True
    log_activity(s, rd, b, "clock_on")
    return None


def actual_of(s, ident):
    rd = s.get("roster_details", ident)
    if not is_set(((rd.get("Actual") or {}).get("Clock") or {}).get("Start")):
        raise Exception("The shift has not been clocked on.")
    return rd, rd["Actual"]


def end_shift(s, m, q, b):
    rd, actual = actual_of(s, m["id"])
    actual["Clock"]["End"] = b.get("ActivityTime")
    log_activity(s, rd, b, "clock_off")
    return None


def start_break(s, m, q, b):
    rd, actual = actual_of(s, m["id"])
    for n in ("Break1", "Break2", "Break3"):
        if not actual.get(n) or not is_set(actual[n].get("Start")):
            actual[n] = {"Start": b.get("ActivityTime"), "End": None, "IsPaid": bool(b.get("IsBreakPaid"))}
            log_activity(s, rd, b, "break_start")
            return None
    raise Exception("No break left to start.")


def end_break(s, m, q, b):
    rd, actual = actual_of(s, m["id"])
    for n in ("Break1", "Break2", "Break3"):
        br = actual.get(n)
        if br and is_set(br.get("Start")) and not is_set(br.get("End")):
            br["End"] = b.get("ActivityTime")
            log_activity(s, rd, b, "break_end")
            return None
    raise Exception("No break has been started.")


def manual_break(s, m, q, b):
    rd = s.get("roster_details", m["id"])
    actual = rd.get("Actual") or {}
    rd["Actual"] = actual
    actual["Break%d" % int(m["n"])] = b.get("Break")
    log_activity(s, rd, b, "manual_break")
    return None


ROUTES = [(method, re.compile("^" + pattern.replace("{", "(?P<").replace("}", ">[^/]+)") + "$"), fn)
          for method, pattern, fn in [
    ("GET", "api_version", api_version),
    ("GET", "server_time_utc", server_time_utc),
    ("GET", "kiosks", kiosk_search),
    ("GET", "kiosks/{id}", kiosk),
    ("GET", "kiosks/{id}/configuration", kiosk_configuration),
    ("GET", "kiosks/{id}/proxy", kiosk_proxy),
    ("GET", "kiosks/{id}/uareu", kiosk_uareu),
    ("GET", "kiosks/{id}/day_types", kiosk_day_types),
    ("GET", "kiosks/{kiosk}/employees/{employee}/roster_summary", roster_summary),
    ("GET", "kiosks/{kiosk}/employees/{employee}/roster_dates", roster_dates),
    ("GET", "kiosks/{kiosk}/employees/{employee}/available_shifts", available_shifts),
    ("GET", "day_types/{id}", day_type),
    ("GET", "groups/{group}/configuration/{name}", group_configuration),
    ("GET", "groups/{id}/sites", areas_of_kind("site", "GroupId")),
    ("GET", "sites/{id}/departments", areas_of_kind("department", "SiteId")),
    ("GET", "sites/{id}/areas", areas_of_kind("area", "SiteId")),
    ("GET", "areas/{id}", area),
    ("GET", "areas/{id}/sitetarget", area_site_target),
    ("GET", "break_time_setup", break_time_setups),
    ("GET", "grace_periods", grace_periods),
    ("GET", "roster_details", roster_details_on_day),
    ("POST", "roster_details/{id}/clock_on", start_shift),
    ("POST", "roster_details/{id}/clock_off", end_shift),
    ("POST", "roster_details/{id}/break_start", start_break),
    ("POST", "roster_details/{id}/break_end", end_break),
    ("POST", "roster_details/{id}/breaks/{n}", manual_break),
    ("GET", "secusers", security_users),
    ("GET", "secusers/{id}", security_user),
    ("GET", "secusers/{id}/reportable_employees", reportable_employees),
    ("GET", "duty_managers/{employee}", duty_managers),
    ("GET", "groups/{group}/employees", group_employees),
    ("PUT", "groups/{group}/employees/{employee}/cards/{card}", add_employee_card),
    ("GET", "groups/{group}/employee_cards", employee_cards),
    ("GET", "groups/{group}/employee_cards/available", available_cards),
    ("GET", "groups/{group}/employee_cards/{card}", employee_card),
    ("GET", "employees/search", employee_search),
    ("GET", "employees/{employee}", employee),
    ("GET", "employees/{employee}/areas", employee_areas),
    ("GET", "employees/{employee}/duties", employee_duties),
    ("GET", "employees/{employee}/break_time_setup", employee_break_time_setup),
    ("GET", "employees/{employee}/currentshift", current_shift),
    ("GET", "employees/{employee}/sitetarget", employee_site_target),
    ("POST", "employees/{employee}/leave_requests", leave_requests),
    ("GET", "employees/{employee}/leave_audit_log", leave_audit_log),
    ("GET", "employees/{employee}/blocked_request_dates", blocked_request_dates),
    ("GET", "employees/{employee}/calendar", employee_calendar),
    ("GET", "employees/{employee}/unavailable_times", unavailable_times),
    ("PUT", "employees/{employee}/unavailable_times/{day}", set_unavailable_times),
    ("GET", "employees/{employee}/messages", employee_messages),
    ("GET", "employees/{employee}/messages/{message}/recipient", message_recipient),
    ("PUT", "employees/{employee}/messages/{message}/recipient", save_recipient),
    ("GET", "employees/{employee}/fingerprints", fingerprints),
    ("PUT", "employees/{employee}/fingerprints/{finger}", put_fingerprint),
    ("DELETE", "employees/{employee}/fingerprints/{finger}", delete_fingerprint),
    ("GET", "employees/{employee}/enrolled_fingerprints", enrolled_fingerprints),
    ("GET", "calendars/{id}/dates", calendar_dates),
]]


class Handler(BaseHTTPRequestHandler):
    store = None
    credentials = None
    protocol_version = "HTTP/1.1"

    def reply(self, status, body, content_type="application/json"):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def handle_any(self, method):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        if (self.headers.get("username"), self.headers.get("password")) != self.credentials:
            return self.reply(403, "Username/Password not accepted.", "text/plain")
        parts = urlsplit(self.path)
        path = parts.path.strip("/")
        query = {k: v[-1] for k, v in parse_qs(parts.query, keep_blank_values=True).items()}
        for m_, rx, fn in ROUTES:
            match = rx.match(path)
            if m_ == method and match:
                try:
                    body = json.loads(raw.decode("utf-8")) if raw.strip() else None
                    with self.store.lock:
                        result = fn(self.store, {k: unquote(v) for k, v in match.groupdict().items()}, query, body)
                        text = json.dumps(result)
                    return self.reply(200, text)
                except NotFound as e:
                    return self.reply(404, json.dumps("Not found: %s" % e))
                except Exception as e:  # the server's own failure: 500 with the reason as the body
                    return self.reply(500, str(e), "text/plain")
        return self.reply(404, json.dumps("No such resource: %s %s" % (method, path)))

    def do_GET(self):
        self.handle_any("GET")

    def do_POST(self):
        self.handle_any("POST")

    def do_PUT(self):
        self.handle_any("PUT")

    def do_DELETE(self):
        self.handle_any("DELETE")

    def log_message(self, fmt, *args):
        if os.environ.get("WORKFORCE_API_LOG"):
            sys.stderr.write("%s - %s\n" % (self.address_string(), fmt % args))


def make_certificate(directory):
    # Mono (BTLS) checks an address given as host name against the DNS names of the certificate,
    # so 127.0.0.1 is also named as a DNS name.
    cert, key = os.path.join(directory, "cert.pem"), os.path.join(directory, "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-sha256", "-days", "2",
                    "-keyout", key, "-out", cert, "-subj", "/CN=127.0.0.1",
                    "-addext", "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost",
                    "-addext", "basicConstraints=critical,CA:TRUE"],
                   check=True, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
    return cert, key


def main():
    ap = argparse.ArgumentParser(description="Workforce API stand-in (HTTPS, 127.0.0.1)")
    ap.add_argument("data", help="JSON file with the server's data")
    ap.add_argument("--port", type=int, default=0, help="port (0: a free one)")
    ap.add_argument("--cert", help="certificate (PEM); made for this run when not given")
    ap.add_argument("--key", help="private key (PEM) of --cert")
    ap.add_argument("--stop-on-stdin-eof", action="store_true",
                    help="stop when standard input is closed (when started by a test run)")
    args = ap.parse_args()

    with open(args.data, encoding="utf-8") as f:
        data = json.load(f)
    cred = data.get("credentials") or {}
    Handler.store = Store(data)
    Handler.credentials = (cred.get("username", ""), cred.get("password", ""))

    cert, key, made = args.cert, args.key, None
    if not cert:
        made = tempfile.mkdtemp(prefix="workforce-api-")
        cert, key = make_certificate(made)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)

    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("READY https://127.0.0.1:%d %s" % (server.server_address[1], cert), flush=True)
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    if args.stop_on_stdin_eof:
        def watch():
            sys.stdin.read()
            server.shutdown()
        threading.Thread(target=watch, daemon=True).start()
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        if made:
            shutil.rmtree(made, ignore_errors=True)


if __name__ == "__main__":
    main()
