#!/usr/bin/env python3
"""Stand-in for the Draberia Cloud API (and its EPR server) and the OneView MSP portal.

A plain HTTP server on 127.0.0.1 over a JSON data file, for the add-in (002) and the report
service (003) to run against. Standard library only. Actions change the in-memory store, not the file.

    python3 stubs/DraberiaCloud/server.py --port 8765 --data stubs/DraberiaCloud/data.json
    (--port 0 picks a free port; the first stdout line is always "listening on http://127.0.0.1:PORT")

Every /api/v1 route but the two logins needs "Authorization: Bearer <token>" (401 otherwise).
Errors are non-2xx with the body [{"error": {"code": N, "message": "..."}}].
Lists answer {"<name>": [...], "total_count": N}, paged by page_size (default: all) and start_index;
they filter by any query field of their items (group_id=a;b or repeated, machine_id, status, ...) and
by start_date/since .. end_date/until on their date field.

Cloud API
  POST /api/v1/auth/login?Email=&Password=   tokens.auth_token.token, email, display_name, feature_flags
  POST /api/v1/auth/sso/login                the same, for the sso_assertion cookie of the OneView SSO
  GET  /api/v1/user                          the token's user;  GET /api/v1/account  name, id, machines_count, product_license_info
  GET  /api/v1/{groups|policies|schedules|machines|threats|quarantine|suspicious_activity|events|jobs|exclusions|users|scan_results}
       (aliases: detections=threats, tasks=jobs, sa=incidents=suspicious_activity, scans=scan_results)
  GET|PUT|PATCH|DELETE /api/v1/{list}/{id}   an item; PUT/PATCH merge the JSON body into it
  POST /api/v1/{list}                        adds an item (exclusions: type path|extension|registry|website|md5 and a value, else 400)
  POST|GET /api/v1/machines/{id}/agent_info  {"agent_info": {...}} (404 "No agent information")
  GET  /api/v1/machines/{id}/asset_info      {"asset_info": {...}} (404 "No asset information")
  GET  /api/v1/machines/{id}/{scan_results|threats|quarantine|events|jobs|suspicious_activity}
  POST /api/v1/machines/delete {"machine_ids": [...]}     POST /api/v1/machines/move {"group_id", "machine_ids"}
  PUT  /api/v1/machines/{id} {"group_id"}    moves;  PUT /api/v1/groups/{id} {"policy_id"} sets the policy (and its machines')
  POST /api/v1/jobs {"command", "machine_ids"} (or /api/v1/jobs/{command}): scan, scan_and_remediate, reboot,
       isolate, restore_from_isolation, ... a job each, and the endpoint status changes
  POST /api/v1/quarantine/{restore|delete} {"ids"}   POST /api/v1/suspicious_activity/{remediate|close} {"ids"}
OneView portal (same server; cookies mbsid, then sso_assertion)
  POST /authentication/login {email,password}   GET /account/{email}   GET /contact/{email}   GET /customer/s/{account}
  GET  /nebula/signIn/{customer}  {"requestInfo": {"endpoint"}, "requestBody": {"SAMLResponse"}} or {}
  POST /nebula/sso/acs  (form SAMLResponse)  302 with the sso_assertion cookie
"""
import argparse, base64, copy, datetime, json, re, sys, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

NOW = lambda: datetime.datetime.now(datetime.timezone.utc).replace(microsecond=0)
ISO = lambda t: t.strftime("%Y-%m-%dT%H:%M:%SZ")
UNITS = {"d": "days", "h": "hours", "m": "minutes", "s": "seconds"}
ALIASES = {"detections": "threats", "tasks": "jobs", "sa": "suspicious_activity", "incidents": "suspicious_activity",
           "scans": "scan_results"}
LISTS = {"groups": None, "policies": "updated_at", "schedules": None, "machines": "last_seen_at", "threats": "detected_at",
         "quarantine": "quarantined_at", "suspicious_activity": "detected_at", "events": "created_at", "jobs": "created_at",
         "exclusions": "created_at", "users": "created_at", "scan_results": "started_at"}
EXCLUSION_TYPES = ("path", "extension", "registry", "website", "md5")
PAGING = {"page_size", "start_index", "start_date", "end_date", "since", "until", "sort_field", "sort_direction"}
HIDDEN = ("password", "token")

STORE, LOCK = {}, threading.RLock()
SESSIONS, ASSERTIONS = {}, {}  # OneView mbsid -> email;  sso assertion -> cloud user email


class Error(Exception):
    def __init__(self, code, message):
        super().__init__(message)
        self.code = code


def expand(value, now):
    """Turns "$now-3d" (and "$now+2h", "$now-20m", "...:local") into a UTC ISO time, recursively."""
    if isinstance(value, dict):
        return {k: expand(v, now) for k, v in value.items()}
    if isinstance(value, list):
        return [expand(v, now) for v in value]
    m = isinstance(value, str) and re.fullmatch(r"\$now(?:([+-])(\d+)([dhms]))?(:local)?", value)
    if not m:
        return value
    t = now
    if m.group(1):
        delta = datetime.timedelta(**{UNITS[m.group(3)]: int(m.group(2))})
        t = now + delta if m.group(1) == "+" else now - delta
    return ISO(t)[:-1] if m.group(4) else ISO(t)


def load(path):
    with open(path, encoding="utf-8") as f:
        data = expand(json.load(f), NOW())
    catalog = data.pop("plugin_catalog", {})
    for m in data.get("machines", []):
        m["plugins"] = [copy.deepcopy(catalog[p]) if isinstance(p, str) else p for p in m.get("plugins", [])]
    data.pop("_comment", None)
    STORE.clear()
    STORE.update(data)


def parse_time(text):
    text = text.strip().replace(" ", "T")
    if re.fullmatch(r"\d{4}-\d{2}-\d{2}", text):
        text += "T00:00:00"
    t = datetime.datetime.fromisoformat(text.replace("Z", "+00:00"))
    return t if t.tzinfo else t.replace(tzinfo=datetime.timezone.utc)


def public(item):
    return {k: v for k, v in item.items() if k not in HIDDEN}


def field(item, name):
    for part in name.split("."):
        item = item.get(part) if isinstance(item, dict) else None
    return item


def as_text(v):
    return json.dumps(v) if isinstance(v, bool) or v is None else str(v)


def texts(v):
    return {as_text(x).lower() for x in v} if isinstance(v, list) else {as_text(v).lower()}


def listing(name, items, q):
    """Filters, sorts and pages a list as the cloud does."""
    date_field = LISTS.get(name)
    for key, values in q.items():
        if key in PAGING or not items or field(items[0], key) is None and key not in items[0]:
            continue
        wanted = {w.lower() for v in values for w in re.split("[,;]", v) if w != ""}
        items = [i for i in items if texts(field(i, key)) & wanted]
    start = q.get("start_date", q.get("since", [None]))[0]
    end = q.get("end_date", q.get("until", [None]))[0]
    try:
        if date_field and start:
            items = [i for i in items if i.get(date_field) and parse_time(i[date_field]) >= parse_time(start)]
        if date_field and end:
            items = [i for i in items if i.get(date_field) and parse_time(i[date_field]) <= parse_time(end)]
    except ValueError:
        raise Error(400, "Invalid date")
    if "sort_field" in q:
        key = q["sort_field"][0]
        items = sorted(items, key=lambda i: as_text(field(i, key)), reverse=q.get("sort_direction", ["asc"])[0].lower() == "desc")
    total = len(items)
    try:
        start_index = int(q.get("start_index", ["0"])[0] or 0)
        size = int(q["page_size"][0]) if q.get("page_size", [""])[0] else None
    except ValueError:
        raise Error(400, "page_size and start_index must be numbers")
    items = items[start_index:] if size is None else items[start_index:start_index + size]
    return {name: [public(i) for i in items], "total_count": total}


def coll(name):
    name = ALIASES.get(name, name)
    if name not in LISTS:
        raise Error(404, "Not found: " + name)
    return name


def find(name, item_id, what=None):
    for item in STORE[name]:
        if item.get("id") == item_id:
            return item
    raise Error(404, "%s not found: %s" % (what or name, item_id))


def ids_of(body, *keys):
    if isinstance(body, list):
        return [str(i) for i in body]
    for key in keys + ("ids",):
        if isinstance(body, dict) and isinstance(body.get(key), list):
            return [str(i) for i in body[key]]
    raise Error(400, "The body needs " + (keys[0] if keys else "ids") + ": a list of ids")


def groups_view():
    counts = {}
    for m in STORE["machines"]:
        counts[m["group_id"]] = counts.get(m["group_id"], 0) + 1
    for g in STORE["groups"]:
        g["machines_count"] = counts.get(g["id"], 0)


def user_view(user):
    return {"id": user["id"], "email": user["email"], "display_name": user["display_name"], "role": user.get("role"),
            "feature_flags": user.get("feature_flags", []), "account_id": STORE["account"]["id"]}


def login_body(user):
    body = user_view(user)
    body["tokens"] = {"auth_token": {"token": user["token"], "expires_at": ISO(NOW() + datetime.timedelta(days=1))}}
    return body


def error_body(code, message):
    return [{"error": {"code": code, "message": message}}]


# ---- cloud handlers: (handler, match, query, body) -> (status, json) or (status, json, headers)

def h_login(h, m, q, body):
    b = body if isinstance(body, dict) else {}
    email = (q.get("Email") or q.get("email") or [b.get("email") or b.get("Email") or ""])[0]
    password = (q.get("Password") or q.get("password") or [b.get("password") or b.get("Password") or ""])[0]
    for user in STORE["users"]:
        if user["email"].lower() == email.lower() and user["password"] == password:
            return 200, login_body(user)
    return 401, error_body(401, "Invalid email or password")


def h_sso_login(h, m, q, body):
    email = ASSERTIONS.get(h.cookies().get("sso_assertion", ""))
    user = next((u for u in STORE["users"] if u["email"] == email), None)
    if not user:
        return 401, error_body(401, "Invalid SSO assertion")
    return 200, login_body(user)


def h_user(h, m, q, body):
    return 200, user_view(h.user)


def h_account(h, m, q, body):
    return 200, dict(STORE["account"], machines_count=len(STORE["machines"]))


def h_list(h, m, q, body):
    name = coll(m["coll"])
    if name == "groups":
        groups_view()
    return 200, listing(m["coll"], STORE[name], q)


def h_get(h, m, q, body):
    name = coll(m["coll"])
    if name == "groups":
        groups_view()
    return 200, public(find(name, m["id"]))


def h_create(h, m, q, body):
    name = coll(m["coll"])
    if name == "jobs":
        return h_jobs(h, m, q, body)
    if not isinstance(body, dict):
        raise Error(400, "The body must be a JSON object")
    if name == "exclusions":
        kind, value = str(body.get("type", "")).lower(), str(body.get("value", "")).strip()
        if kind not in EXCLUSION_TYPES:
            raise Error(400, "Unknown exclusion type '%s' (expected %s)" % (kind, ", ".join(EXCLUSION_TYPES)))
        if not value:
            raise Error(400, "The exclusion has no value")
        if any(x["type"] == kind and x["value"].lower() == value.lower() for x in STORE[name]):
            raise Error(409, "The exclusion already exists: %s %s" % (kind, value))
        body = dict(body, type=kind, value=value, description=body.get("description", ""))
    prefix = STORE[name][0]["id"].split("-")[0] if STORE[name] else name[:1]
    item = dict({"id": body.get("id") or prefix + "-" + uuid.uuid4().hex[:8]}, **body, created_at=ISO(NOW()))
    STORE[name].append(item)
    return 201, public(item)


def h_update(h, m, q, body):
    name = coll(m["coll"])
    item = find(name, m["id"])
    if not isinstance(body, dict):
        raise Error(400, "The body must be a JSON object")
    if name == "machines" and "group_id" in body:
        move([item["id"]], body["group_id"])
    if name == "groups" and "policy_id" in body:
        policy = find("policies", body["policy_id"], "Policy")
        body = dict(body, policy_name=policy["name"])
        for machine in STORE["machines"]:
            if machine["group_id"] == item["id"]:
                machine.update(policy_id=policy["id"], policy_name=policy["name"])
    if name == "schedules" and "group_ids" in body:
        for gid in ids_of(body, "group_ids"):
            find("groups", gid, "Group")
    item.update({k: v for k, v in body.items() if k != "id"})
    if "updated_at" in item:
        item["updated_at"] = ISO(NOW())
    if name == "groups":
        groups_view()
    return 200, public(item)


def h_delete(h, m, q, body):
    name = coll(m["coll"])
    item = find(name, m["id"])
    STORE[name].remove(item)
    return 200, {"deleted": [item["id"]]}


def remove(name, ids):
    found = [i for i in STORE[name] if i.get("id") in ids]
    for item in found:
        STORE[name].remove(item)
    done = [i["id"] for i in found]
    return done, [i for i in ids if i not in done]


def move(ids, group_id):
    group = find("groups", group_id, "Group")
    moved = [mc for mc in STORE["machines"] if mc["id"] in ids]
    for mc in moved:
        mc.update(group_id=group["id"], group_name=group["name"], policy_id=group.get("policy_id"),
                  policy_name=group.get("policy_name"), updated_at=ISO(NOW()))
    return [mc["id"] for mc in moved]


def h_action(h, m, q, body):
    name, act = coll(m["coll"]), m["act"]
    if name == "jobs":
        return h_jobs(h, {"cmd": act}, q, body)
    if name == "machines" and act == "delete":
        done, missing = remove("machines", ids_of(body, "machine_ids"))
        return 200, {"deleted": done, "not_found": missing}
    if name == "machines" and act == "move":
        ids = ids_of(body, "machine_ids")
        done = move(ids, str((body or {}).get("group_id", "")))
        return 200, {"moved": done, "not_found": [i for i in ids if i not in done]}
    if name == "quarantine" and act in ("restore", "delete"):
        done, missing = remove("quarantine", ids_of(body, "quarantine_ids"))
        return 200, {("restored" if act == "restore" else "deleted"): done, "not_found": missing}
    if name == "suspicious_activity" and act in ("remediate", "close"):
        ids = ids_of(body, "incident_ids")
        found = [s for s in STORE[name] if s["id"] in ids]
        for s in found:
            s["status"] = act + "d"
        done = [s["id"] for s in found]
        return 200, {act + "d": done, "not_found": [i for i in ids if i not in done]}
    raise Error(404, "Not found: POST /api/v1/%s/%s" % (m["coll"], act))


JOB_EFFECTS = [  # command words -> endpoint status changes
    (("remediate",), {"remediation_required": False, "scan_needed": False}),
    (("scan",), {"scan_needed": False}),
    (("reboot", "restart"), {"reboot_required": False}),
    (("restore", "unisolate", "unlock", "release", "deisolate"), {"isolation": False}),
    (("isolate",), {"isolation": True}),
]


def h_jobs(h, m, q, body):
    b = body if isinstance(body, dict) else {}
    command = str(m.get("cmd") or b.get("command") or b.get("type") or b.get("action") or "").lower().replace("-", "_").replace(" ", "_")
    if not command:
        raise Error(400, "The job has no command")
    ids = ids_of(body, "machine_ids")
    if not ids:
        raise Error(400, "The job has no machine_ids")
    now, jobs = ISO(NOW()), []
    effect = next((e for words, e in JOB_EFFECTS if any(w in command for w in words)), {})
    for machine in [mc for mc in STORE["machines"] if mc["id"] in ids]:
        for key, value in effect.items():
            machine["status"][key]["status"] = value
            if key == "scan_needed":
                machine["status"][key].update(last_scanned_at=now, job_state=0)
        machine["updated_at"] = now
        job = {"id": "j-" + uuid.uuid4().hex[:8], "machine_id": machine["id"], "machine_name": machine["name"],
               "group_id": machine["group_id"], "command": command, "status": "completed" if effect else "pending",
               "issued_by": h.user["email"], "created_at": now, "updated_at": now}
        STORE["jobs"].append(job)
        jobs.append(job)
    found = [j["machine_id"] for j in jobs]
    return 201, {"jobs": jobs, "total_count": len(jobs), "not_found": [i for i in ids if i not in found]}


def h_agent_info(h, m, q, body):
    machine = find("machines", m["id"], "Machine")
    info = STORE["agent_info"].get(machine["id"])
    if info is None:
        raise Error(404, "No agent information for machine " + machine["id"])
    return 200, {"agent_info": dict({"machine_id": machine["id"], "os_info": {"os_platform": machine["os_platform"],
              "os_release_name": machine["os_release_name"]}}, **info, plugins=machine["plugins"])}


def h_asset_info(h, m, q, body):
    machine = find("machines", m["id"], "Machine")
    info = STORE["asset_info"].get(machine["id"])
    if info is None:
        raise Error(404, "No asset information for machine " + machine["id"])
    return 200, {"asset_info": info}


def h_machine_list(h, m, q, body):
    find("machines", m["id"], "Machine")
    name = coll(m["sub"])
    return 200, listing(m["sub"], [i for i in STORE[name] if i.get("machine_id") == m["id"]], q)


# ---- OneView portal

def h_ov_login(h, m, q, body):
    b = body if isinstance(body, dict) else {}
    user = next((u for u in STORE["oneview"]["users"] if u["email"].lower() == str(b.get("email", "")).lower()
                 and u["password"] == b.get("password")), None)
    if not user:
        return 401, {"__meta": {"isAuth": False}, "message": "Invalid email or password"}
    sid = uuid.uuid4().hex
    SESSIONS[sid] = user["email"]
    return 200, {"__meta": {"isAuth": True}, "email": user["email"]}, [
        ("Set-Cookie", "mbsid=%s; Path=/; HttpOnly" % sid), ("Set-Cookie", "AWSALB=%s; Path=/" % uuid.uuid4().hex)]


def ov_user(h):
    email = SESSIONS.get(h.cookies().get("mbsid", ""))
    return next((u for u in STORE["oneview"]["users"] if u["email"] == email), None)


def ov_sites(user):
    if "Administrator" in user["roles"]:
        return [c for c in STORE["oneview"]["customers"] if c["account_id"] == user["account_id"]]
    return user["customers"]


def h_ov_account(h, m, q, body):
    user = ov_user(h)
    if not user or user["email"].lower() != unquote(m["email"]).lower():
        return 200, {"__meta": {"isAuth": False}}
    return 200, {"id": user["account_id"], "email": user["email"]}


def h_ov_contact(h, m, q, body):
    user = ov_user(h)
    if not user:
        return 401, {"__meta": {"isAuth": False}}
    sites = [{"id": c["id"], "company_name": c["company_name"]} for c in user["customers"]]
    return 200, {"contact": {"email": user["email"], "roles": user["roles"], "customers": sites}}


def h_ov_customers(h, m, q, body):
    user = ov_user(h)
    if not user or user["account_id"] != m["acc"]:
        return 401, {"__meta": {"isAuth": False}}
    return 200, {"customers": [{"id": c["id"], "company_name": c["company_name"]} for c in ov_sites(user)]}


def h_ov_saml(h, m, q, body):
    user = ov_user(h)
    site = next((c for c in STORE["oneview"]["customers"] if c["id"] == m["cid"]), None) if user else None
    if not site or site["id"] not in [c["id"] for c in ov_sites(user)]:
        return 200, {}
    saml = base64.b64encode(json.dumps({"site": site["id"], "user": site["nebula_user"], "n": uuid.uuid4().hex}).encode()).decode()
    host = h.headers.get("Host", "127.0.0.1:%d" % h.server.server_port)
    return 200, {"requestInfo": {"endpoint": "http://%s/nebula/sso/acs" % host}, "requestBody": {"SAMLResponse": saml}}


def h_ov_acs(h, m, q, body):
    try:
        saml = json.loads(base64.b64decode((body or {}).get("SAMLResponse", "")))
    except (ValueError, AttributeError):
        return 400, error_body(400, "Invalid SAMLResponse")
    assertion = uuid.uuid4().hex
    ASSERTIONS[assertion] = saml["user"]
    return 302, {}, [("Location", "/"), ("Set-Cookie", "sso_assertion=%s; Path=/" % assertion)]


ID = r"(?P<id>[^/]+)"
ROUTES = [(method, re.compile(pattern + "$"), handler, auth) for method, pattern, handler, auth in [
    ("POST", r"/api/v1/auth/login", h_login, False),
    ("POST", r"/api/v1/auth/sso/login", h_sso_login, False),
    ("POST", r"/authentication/login", h_ov_login, False),
    ("GET", r"/account/(?P<email>[^/]+)", h_ov_account, False),
    ("GET", r"/contact/(?P<email>[^/]+)", h_ov_contact, False),
    ("GET", r"/customer/s/(?P<acc>[^/]+)", h_ov_customers, False),
    ("GET", r"/nebula/signIn/(?P<cid>[^/]+)", h_ov_saml, False),
    ("POST", r"/nebula/sso/acs", h_ov_acs, False),
    ("GET", r"/api/v1/user", h_user, True),
    ("GET", r"/api/v1/account", h_account, True),
    ("GET|POST", r"/api/v1/machines/" + ID + "/agent_info", h_agent_info, True),
    ("GET", r"/api/v1/machines/" + ID + "/asset_info", h_asset_info, True),
    ("GET", r"/api/v1/machines/" + ID + "/(?P<sub>\w+)", h_machine_list, True),
    ("POST", r"/api/v1/jobs", h_jobs, True),
    ("POST", r"/api/v1/(?P<coll>\w+)/(?P<act>delete|move|restore|remediate|close)", h_action, True),
    ("POST", r"/api/v1/jobs/(?P<cmd>\w+)", h_jobs, True),
    ("POST", r"/api/v1/(?P<coll>\w+)/(?P<sub>[^/]+)/(?P<act>delete|restore|close)", lambda h, m, q, b: h_action(
        h, {"coll": m["coll"], "act": m["act"]}, q, [m["sub"]]), True),
    ("GET", r"/api/v1/(?P<coll>\w+)", h_list, True),
    ("POST", r"/api/v1/(?P<coll>\w+)", h_create, True),
    ("GET", r"/api/v1/(?P<coll>\w+)/" + ID, h_get, True),
    ("PUT|PATCH", r"/api/v1/(?P<coll>\w+)/" + ID, h_update, True),
    ("DELETE", r"/api/v1/(?P<coll>\w+)/" + ID, h_delete, True),
]]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "DraberiaCloudStandIn/1.0"

    def cookies(self):
        jar = {}
        for header in self.headers.get_all("Cookie") or []:
            for part in header.split(";"):
                if "=" in part:
                    k, v = part.strip().split("=", 1)
                    jar[k] = v
        return jar

    def read_body(self):
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            raw = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                if size == 0:
                    self.rfile.readline()
                    break
                raw += self.rfile.read(size)
                self.rfile.readline()
        else:
            raw = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        text = raw.decode("utf-8", "replace").strip()
        if not text:
            return None
        if "x-www-form-urlencoded" in self.headers.get("Content-Type", ""):
            return {k: v[0] for k, v in parse_qs(text, keep_blank_values=True).items()}
        try:
            return json.loads(text)
        except ValueError:
            raise Error(400, "The body is not JSON")

    def handle_one(self):
        path = self.path
        if "?" not in path and "&" in path:  # a query glued on with & alone ("/api/v1/machines&page_size=...")
            path = path.replace("&", "?", 1)
        url = urlsplit(path)
        route_path = url.path.rstrip("/") or "/"
        q = parse_qs(url.query, keep_blank_values=True)
        extra = []
        try:
            body = self.read_body()
            allowed = False
            for methods, pattern, handler, auth in ROUTES:
                m = pattern.match(route_path)
                if not m:
                    continue
                allowed = True
                if self.command not in methods.split("|"):
                    continue
                if auth:
                    token = self.headers.get("Authorization", "")
                    token = token[7:].strip() if token.lower().startswith("bearer ") else token.strip()
                    self.user = next((u for u in STORE["users"] if token and u["token"] == token), None)
                    if not self.user:
                        raise Error(401, "Unauthorized: a missing or invalid token")
                with LOCK:
                    result = handler(self, m.groupdict(), q, body)
                status, payload = result[0], result[1]
                extra = result[2] if len(result) > 2 else []
                break
            else:
                raise Error(405 if allowed else 404, ("Method not allowed: " if allowed else "Not found: ") + self.command + " " + url.path)
        except Error as e:
            status, payload = e.code, error_body(e.code, str(e))
        except Exception as e:  # a bug here still answers
            status, payload = 500, error_body(500, "%s: %s" % (type(e).__name__, e))
        data = json.dumps(payload).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.send_header("Connection", "close")  # one request per connection: nothing is left open
        for k, v in extra:
            self.send_header(k, v)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)

    do_GET = do_POST = do_PUT = do_PATCH = do_DELETE = handle_one

    def log_message(self, fmt, *args):
        sys.stderr.write("%s %s\n" % (self.log_date_time_string(), fmt % args))


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the Draberia Cloud API and the OneView portal")
    parser.add_argument("--port", type=int, default=8765, help="0 picks a free port")
    parser.add_argument("--data", default=__file__.rsplit("/", 1)[0] + "/data.json" if "/" in __file__ else "data.json")
    args = parser.parse_args()
    load(args.data)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    print("listening on http://127.0.0.1:%d" % server.server_port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
