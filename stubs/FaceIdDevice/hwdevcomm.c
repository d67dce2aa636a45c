/*
 * FaceID time clock stand-in: takes the place of the vendor's time-clock library (HwDevComm.dll,
 * export HwDev_Execute) and of the FaceID device behind it, neither of which can run here. It is
 * a plain shared library, built by the Makefile beside this file into bin/libHwDevComm.so, that
 * Mono loads from beside Workforce.Alvoto.dll through its
 * <dllmap dll="HwDevComm.dll" target="libHwDevComm.so"/> (010's App.config).
 *
 * HwDev_Execute takes the plain-text commands that Workforce.Alvoto.FaceID.CommandBuilder writes
 * (GetDeviceInfo(), GetRecord(start_time="..." end_time="..."), SetEmployee(id="..." ...), ...)
 * and answers each as ResponseParser reads it: Name(result="success" key="value" ...) or
 * Name(result="fail" reason="..."). It returns 0 whenever the device answered, also with a fail
 * reply, and -1 when it cannot be reached (no ip_address in the device info, state file not
 * usable).
 *
 * The device's state (device info, employees, work codes, work statuses, daylight saving, clock
 * records) lives in a text file named by the environment variable HWDEV_STATE_FILE (default
 * ./hwdev-state.txt), one entry per line in the device's own key="value" form, e.g.
 *     device edition="FaceID stand-in 1.0" language="enu" volume="mid" clock_offset="0" ...
 *     employee id="3" name="bob" calid="0" card_num="" authority="0" check_type="face" ...
 *     workcode id="1" name="Clock On"
 *     record time="2024-05-06 08:59:00" id="3" workcode="1" status="0"
 * A run puts clock records into the device by appending "record ..." lines. The file is read and
 * written under an exclusive lock on every call, so the state persists between calls and
 * processes. One device answers at every IP address.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <time.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/file.h>
#include <sys/stat.h>

typedef int (*CallBack)(unsigned long long nTotal, unsigned long long nDone);

typedef struct { char *key, *val; } Pair;
typedef struct { char *kind; int n; Pair *p; } Entry;
typedef struct { int n; Entry *e; } State;
typedef struct { char *s; size_t len, cap; } Buf;

static void put(Buf *b, const char *fmt, ...)
{
    va_list ap;
    for (;;) {
        va_start(ap, fmt);
        int n = vsnprintf(b->s + b->len, b->cap - b->len, fmt, ap);
        va_end(ap);
        if (b->s && (size_t)n < b->cap - b->len) { b->len += n; return; }
        b->cap = (b->cap + n + 1) * 2;
        b->s = realloc(b->s, b->cap);
    }
}

static const char *get(const Entry *e, const char *key)
{
    for (int i = 0; i < e->n; i++)
        if (strcmp(e->p[i].key, key) == 0) return e->p[i].val;
    return NULL;
}

static void add(Entry *e, const char *key, const char *val)
{
    e->p = realloc(e->p, (e->n + 1) * sizeof(Pair));
    e->p[e->n].key = strdup(key);
    e->p[e->n].val = strdup(val);
    e->n++;
}

static void set(Entry *e, const char *key, const char *val)
{
    for (int i = 0; i < e->n; i++)
        if (strcmp(e->p[i].key, key) == 0) { free(e->p[i].val); e->p[i].val = strdup(val); return; }
    add(e, key, val);
}

static void free_entry(Entry *e)
{
    for (int i = 0; i < e->n; i++) { free(e->p[i].key); free(e->p[i].val); }
    free(e->p); free(e->kind);
    e->p = NULL; e->n = 0; e->kind = NULL;
}

/* Reads key="value" pairs (separated by blanks or nothing) from s into e. */
static void parse_pairs(const char *s, size_t len, Entry *e)
{
    const char *end = s + len;
    while (s < end) {
        while (s < end && (*s == ' ' || *s == '\t' || *s == '\r' || *s == '\n')) s++;
        const char *k = s;
        while (s < end && *s != '=') s++;
        if (s + 1 >= end || s[1] != '"') return;
        const char *v = s + 2, *q = memchr(v, '"', end - v);
        if (!q) return;
        char *key = strndup(k, s - k), *val = strndup(v, q - v);
        add(e, key, val);
        free(key); free(val);
        s = q + 1;
    }
}

static Entry *append(State *st, const char *kind)
{
    st->e = realloc(st->e, (st->n + 1) * sizeof(Entry));
    Entry *e = &st->e[st->n++];
    e->kind = strdup(kind); e->n = 0; e->p = NULL;
    return e;
}

static void remove_at(State *st, int i)
{
    free_entry(&st->e[i]);
    memmove(&st->e[i], &st->e[i + 1], (st->n - i - 1) * sizeof(Entry));
    st->n--;
}

/* Removes every entry of a kind, keeping those whose key has the value keep (when keep is set). */
static void remove_kind(State *st, const char *kind, const char *key, const char *keep)
{
    for (int i = st->n - 1; i >= 0; i--)
        if (strcmp(st->e[i].kind, kind) == 0) {
            const char *v = key ? get(&st->e[i], key) : NULL;
            if (!(keep && v && strcmp(v, keep) == 0)) remove_at(st, i);
        }
}

static Entry *find(State *st, const char *kind, const char *id)
{
    for (int i = 0; i < st->n; i++) {
        const char *v = get(&st->e[i], "id");
        if (strcmp(st->e[i].kind, kind) == 0 && v && id && strcmp(v, id) == 0) return &st->e[i];
    }
    return NULL;
}

static int count(State *st, const char *kind)
{
    int n = 0;
    for (int i = 0; i < st->n; i++) n += strcmp(st->e[i].kind, kind) == 0;
    return n;
}

static void default_work_status(State *st)
{
    Entry *e = append(st, "workstatus"); add(e, "id", "1"); add(e, "name", "Check In");
    e = append(st, "workstatus"); add(e, "id", "2"); add(e, "name", "Check Out");
}

static void default_state(State *st)
{
    Entry *d = append(st, "device");
    add(d, "edition", "FaceID stand-in 1.0"); add(d, "language", "enu"); add(d, "memory_alarm", "90");
    add(d, "employee_max", "1000"); add(d, "record_max", "100000"); add(d, "volume", "mid");
    add(d, "gateway", "192.168.1.1"); add(d, "netmask", "255.255.255.0");
    add(d, "mac", "00:0A:F5:00:00:01"); add(d, "door", "Wiegand26"); add(d, "clock_offset", "0");
    default_work_status(st);
    Entry *l = append(st, "daylight"); add(l, "support", "0"); add(l, "start_time", "10-1 2"); add(l, "end_time", "4-1 3");
}

static Entry *device_entry(State *st)
{
    for (int i = 0; i < st->n; i++)
        if (strcmp(st->e[i].kind, "device") == 0) return &st->e[i];
    default_state(st);
    return device_entry(st);
}

static void load(State *st, const char *text)
{
    const char *line = text;
    while (*line) {
        const char *nl = strchr(line, '\n');
        size_t len = nl ? (size_t)(nl - line) : strlen(line);
        size_t k = 0;
        while (k < len && line[k] != ' ' && line[k] != '\r') k++;
        if (k > 0 && line[0] != '#') {
            char *kind = strndup(line, k);
            Entry *e = append(st, kind);
            free(kind);
            parse_pairs(line + k, len - k, e);
        }
        line += len + (nl ? 1 : 0);
    }
}

static void write_entry(Buf *b, const Entry *e, int from)
{
    for (int i = from; i < e->n; i++) put(b, " %s=\"%s\"", e->p[i].key, e->p[i].val);
}

static time_t device_time(State *st)
{
    return time(NULL) + atol(get(device_entry(st), "clock_offset") ?: "0");
}

static void reply_list(Buf *r, State *st, const char *kind)
{
    for (int i = 0; i < st->n; i++)
        if (strcmp(st->e[i].kind, kind) == 0) write_entry(r, &st->e[i], 0);
}

/* Answers one command; returns 1 when the state changed. Fail replies go through *reason. */
static int execute(State *st, const char *name, Entry *a, const char *ip, Buf *r, const char **reason)
{
    const char *id = get(a, "id");
    Entry *e;

    if (strcmp(name, "GetDeviceInfo") == 0) {
        char t[32];
        time_t now = device_time(st);
        strftime(t, sizeof t, "%Y-%m-%d %H:%M:%S", localtime(&now));
        Entry *d = device_entry(st);
        put(r, " time=\"%s\" edition=\"%s\" language=\"%s\" memory_alarm=\"%s\" employee_total=\"%d\""
               " employee_max=\"%s\" record_total=\"%d\" record_max=\"%s\" volume=\"%s\" ip=\"%s\""
               " gateway=\"%s\" netmask=\"%s\" mac=\"%s\" door=\"%s\"",
            t, get(d, "edition"), get(d, "language"), get(d, "memory_alarm"), count(st, "employee"),
            get(d, "employee_max"), count(st, "record"), get(d, "record_max"), get(d, "volume"), ip,
            get(d, "gateway"), get(d, "netmask"), get(d, "mac"), get(d, "door"));
        return 0;
    }
    if (strcmp(name, "SetDeviceInfo") == 0) {
        struct tm tm = {0};
        const char *t = get(a, "time");
        if (!t || !strptime(t, "%Y-%m-%d %H:%M:%S", &tm)) { *reason = "time is missing or invalid"; return 0; }
        tm.tm_isdst = -1;
        char off[32];
        snprintf(off, sizeof off, "%ld", (long)(mktime(&tm) - time(NULL)));
        set(device_entry(st), "clock_offset", off);
        return 1;
    }
    if (strcmp(name, "GetEmployeeID") == 0) {
        for (int i = 0; i < st->n; i++)
            if (strcmp(st->e[i].kind, "employee") == 0) put(r, " id=\"%s\"", get(&st->e[i], "id"));
        return 0;
    }
    if (strcmp(name, "GetEmployee") == 0) {
        if (!(e = find(st, "employee", id))) { *reason = "employee not found"; return 0; }
        write_entry(r, e, 0);
        return 0;
    }
    if (strcmp(name, "SetEmployee") == 0) {
        if (!id || !*id) { *reason = "id is missing"; return 0; }
        if ((e = find(st, "employee", id))) remove_at(st, e - st->e);
        e = append(st, "employee");
        for (int i = 0; i < a->n; i++) add(e, a->p[i].key, a->p[i].val);
        return 1;
    }
    if (strcmp(name, "DeleteEmployee") == 0) {
        if (!(e = find(st, "employee", id))) { *reason = "employee not found"; return 0; }
        remove_at(st, e - st->e);
        return 1;
    }
    if (strcmp(name, "DeleteAllEmployee") == 0) { remove_kind(st, "employee", NULL, NULL); return 1; }
    if (strcmp(name, "SetNameTable") == 0) {
        for (int i = 0; i < a->n; i++) {
            if (!(e = find(st, "employee", a->p[i].key))) { e = append(st, "employee"); add(e, "id", a->p[i].key); }
            set(e, "name", a->p[i].val);
        }
        return 1;
    }
    if (strcmp(name, "GetRecord") == 0) {
        const char *from = get(a, "start_time"), *to = get(a, "end_time");
        for (int i = 0; i < st->n; i++) {
            Entry *rec = &st->e[i];
            const char *t = get(rec, "time"), *who = get(rec, "id");
            if (strcmp(rec->kind, "record") != 0 || !t) continue;
            if ((from && strcmp(t, from) < 0) || (to && strcmp(t, to) > 0)) continue;
            Entry *emp = find(st, "employee", who);
            const char *nm = get(rec, "name") ?: (emp ? get(emp, "name") : NULL) ?: "";
            put(r, " time=\"%s\" id=\"%s\" name=\"%s\" workcode=\"%s\" status=\"%s\"",
                t, who ?: "0", nm, get(rec, "workcode") ?: "0", get(rec, "status") ?: "0");
        }
        return 0;
    }
    if (strcmp(name, "DeleteAllRecord") == 0) { remove_kind(st, "record", NULL, NULL); return 1; }
    if (strcmp(name, "InitDevice") == 0 || strcmp(name, "InitDeviceAdmin") == 0) {
        int admin = strcmp(name, "InitDeviceAdmin") == 0;
        remove_kind(st, "record", NULL, NULL);
        remove_kind(st, "employee", "authority", admin ? "255" : NULL);
        if (!admin) {
            remove_kind(st, "device", NULL, NULL); remove_kind(st, "workcode", NULL, NULL);
            remove_kind(st, "workstatus", NULL, NULL); remove_kind(st, "daylight", NULL, NULL);
            default_state(st);
        }
        return 1;
    }
    int status = strcmp(name, "GetWorkStatus") == 0 || strcmp(name, "SetWorkStatus") == 0 || strcmp(name, "ClearWorkStatus") == 0;
    const char *kind = status ? "workstatus" : "workcode";
    if (strcmp(name, "GetWorkStatus") == 0 || strcmp(name, "GetWorkCode") == 0) {
        if (!id) { reply_list(r, st, kind); return 0; }
        if (!(e = find(st, kind, id))) { *reason = "id not found"; return 0; }
        write_entry(r, e, 0);
        return 0;
    }
    if (strcmp(name, "SetWorkStatus") == 0 || strcmp(name, "SetWorkCode") == 0) {
        for (int i = 0; i < a->n; i++)
            if (status && (strcmp(a->p[i].key, "1") == 0 || strcmp(a->p[i].key, "2") == 0)) { *reason = "work status 1 and 2 cannot be changed"; return 0; }
        for (int i = 0; i < a->n; i++) {
            if (!(e = find(st, kind, a->p[i].key))) { e = append(st, kind); add(e, "id", a->p[i].key); }
            set(e, "name", a->p[i].val);
        }
        return 1;
    }
    if (strcmp(name, "ClearWorkStatus") == 0 || strcmp(name, "ClearWorkCode") == 0) {
        remove_kind(st, kind, NULL, NULL);
        if (status) default_work_status(st);
        return 1;
    }
    if (strcmp(name, "GetDayLight") == 0 || strcmp(name, "SetDayLight") == 0) {
        e = NULL;
        for (int i = 0; i < st->n; i++) if (strcmp(st->e[i].kind, "daylight") == 0) e = &st->e[i];
        if (!e) { device_entry(st); e = append(st, "daylight"); add(e, "support", "0"); }
        if (name[0] == 'S') {
            for (int i = 0; i < a->n; i++) set(e, a->p[i].key, a->p[i].val);
            return 1;
        }
        if (strcmp(get(e, "support") ?: "0", "1") != 0) { *reason = "Daylight Save Time Close"; return 0; }
        write_entry(r, e, 0);
        return 0;
    }
    *reason = "unknown command";
    return 0;
}

static __thread char *last_reply;

static int answer(char **pRecvBuf, unsigned int *pRecvLen, Buf *b, int rc)
{
    free(last_reply);
    last_reply = b->s;
    *pRecvBuf = last_reply;
    *pRecvLen = (unsigned int)b->len;
    return rc;
}

int HwDev_Execute(const char *pDevInfoBuf, int nDevInfoLen, const char *pSendBuf, int nSendLen,
                  char **pRecvBuf, unsigned int *pRecvLen, CallBack pFuncTotalDone)
{
    Buf r = {0};
    put(&r, "%s", "");
    (void)nDevInfoLen; (void)nSendLen;

    Entry dev = {0};
    const char *lb = pDevInfoBuf ? strchr(pDevInfoBuf, '(') : NULL;
    if (lb) parse_pairs(lb + 1, strcspn(lb + 1, ")"), &dev);
    const char *ip = get(&dev, "ip_address");
    if (!ip || !*ip) {
        put(&r, "Return(result=\"fail\" reason=\"no device address\")");
        free_entry(&dev);
        return answer(pRecvBuf, pRecvLen, &r, -1);
    }

    const char *path = getenv("HWDEV_STATE_FILE");
    if (!path || !*path) path = "hwdev-state.txt";
    int fd = open(path, O_RDWR | O_CREAT, 0644);
    if (fd < 0 || flock(fd, LOCK_EX) != 0) {
        put(&r, "Return(result=\"fail\" reason=\"device not reachable\")");
        if (fd >= 0) close(fd);
        free_entry(&dev);
        return answer(pRecvBuf, pRecvLen, &r, -1);
    }
    Buf text = {0};
    put(&text, "%s", "");
    char chunk[4096];
    ssize_t got;
    while ((got = read(fd, chunk, sizeof chunk)) > 0) put(&text, "%.*s", (int)got, chunk);

    State st = {0};
    load(&st, text.s);
    int created = st.n;
    device_entry(&st);
    created = st.n != created;

    const char *cmd = pSendBuf ? pSendBuf : "";
    const char *lp = strchr(cmd, '('), *rp = strrchr(cmd, ')');
    size_t nl = lp ? (size_t)(lp - cmd) : strlen(cmd);
    while (nl > 0 && cmd[nl - 1] == ' ') nl--;
    char *name = strndup(cmd, nl);
    Entry args = {0};
    if (lp && rp && rp > lp) parse_pairs(lp + 1, rp - lp - 1, &args);

    const char *reason = NULL;
    Buf body = {0};
    put(&body, "%s", "");
    int changed = execute(&st, name, &args, ip, &body, &reason);
    if (reason)
        put(&r, "%s(result=\"fail\" reason=\"%s\")", name, reason);
    else
        put(&r, "%s(result=\"success\"%s)", name, body.s);

    if (changed || created) {
        Buf out = {0};
        put(&out, "# FaceID time clock stand-in state (stubs/FaceIdDevice)\n");
        for (int i = 0; i < st.n; i++) {
            put(&out, "%s", st.e[i].kind);
            write_entry(&out, &st.e[i], 0);
            put(&out, "\n");
        }
        if (ftruncate(fd, 0) != 0 || pwrite(fd, out.s, out.len, 0) != (ssize_t)out.len)
            reason = "state not saved";
        free(out.s);
    }
    close(fd);

    if (pFuncTotalDone) pFuncTotalDone(1, 1);

    for (int i = 0; i < st.n; i++) free_entry(&st.e[i]);
    free(st.e); free(text.s); free(body.s); free(name);
    free_entry(&args); free_entry(&dev);
    return answer(pRecvBuf, pRecvLen, &r, 0);
}
