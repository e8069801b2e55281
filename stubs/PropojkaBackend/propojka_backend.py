#!/usr/bin/env python3
"""Stands in for QuataVik's vendor back end (ApiCore: the Propojka request queue and its
completion endpoints), which can't be had. Binds 127.0.0.1 only.

The PropojkaRequest queue is held in memory:
  POST /standin/requests              {"IdPropojkaRequest": guid, "CommandData": {...}}  queues a request
  GET  /standin/requests/<guid>       the request as the agent left it (device, completion body)
  POST /api/Propojka/GetPropojkaRequestAndSetDeviceId  {"IdPropojkaRequest", "IdDevice"}
       -> {"commandDataBase64": base64(JSON of CommandData)}, records the device
  POST /api/<...>/PropojkaRequest/Complete[<Command>]  the agent's result -> true
  POST /standin/profiles              [ExternalDataProfile, ...]  the device's external data profiles
  GET  /api/Propojka/GetExternalDataProfiles[AWS]?idDevice=  -> those profiles (their S3 keys
       encrypted to the certificate the device reported, if it did)
  POST /standin/clients               [{"IdClient": guid, "Identifiers": {"<typeCode>": "<value>"}}]
  POST /api/Devices/DryRunPropojkaPairing  {"pairing", "files"} -> each file's pairing outcome
       against the clients (the pairing policy's candidate rules, by priority, read from the
       file's metadata envelope)
  GET  /api/PropojkaRequest/GetCompanyApiAuth  -> {"bt", "rt"}: tokens of the company's API account
  POST /standin/terminal-scripts      {"<name>": "<text>", ...}  the terminal scripts
  GET  /api/ExternalTools/TerminalScripts  -> a ZIP of those scripts
  GET  /ExternalApps/Devices/<file>.xml   the settings files in ExternalApps/Devices beside this file
  POST /standin/sign-batches          {"IdBatch": guid, "Documents": [{"IdOwner", "DataType", "PdfBase64"}]}
       queues one signature request per document of the batch
  GET  /standin/sign-batches/<guid>   the batch's requests (State) and the files uploaded for them
  POST /api/DocumentSign/GetRequests|PDFBytes|DocInfo|SetRequestState|SaveSettings and
  PUT  /api/Gallery/Upload|FileSystemTag  the PDF signing link's calls on those requests
  POST /standin/submissions          {"IdRequest", "IdOwner", "DataBase64"}  an e-Podani (CSSZ) submission or an
       e-prescription to sign
  GET  /standin/submissions/<guid>    the submission with the status and signed data the agent sent
  POST /api/CSSZePodaniSign|PrescriptionSign|EpoukazSign/ReadData|UpdateRequest|SaveSettings  the e-Podani, prescription and e-poukaz links' calls
  POST /standin/pos                  {"IdRequest", "Commands": [CommandHolder, ...]}  a fiscal (POS) request and its
       device command script
  GET  /standin/pos/<guid>            the request with the status updates the agent sent
  POST /api/POS/GetRequestData|UpdateRequest  the fiscal link's calls
  POST /api/PaymentTerminal/UpdateRequest  the card payment link's status updates (on a request queued the same way)
  POST /standin/users                 [{"Email", "Password"}]  the accounts that may sign in
  POST /api/User/AuthByCredentials    {"Email", "Password"} -> {"BearerToken", "RefreshToken", "BearerExpiration"}
       for a known account (an unsigned token naming the user and this back end), else 401
  POST /api/JsAuth?idUser=            "<idUser>" with a bearer token (a link's) -> {"Success", "Data": {"BearerToken",
       "RefreshToken", "BearerExpiration"}}: a token for that user, 401 when the token sent names another user
  POST /standin/global-settings       {...}  the global settings (default: updates off, no metadata cap)
  GET  /api/Propojka/GetGlobalSettings  -> those settings
  POST /standin/device-settings       {...}  the Settings every device gets (default: service on, syncing)
  POST /api/Propojka/GetSetCreateDeviceSettings  {"IdDevice", "PublicCert", "Version", "Name", ...}
       records (or updates) the device for the signed-in user in this back end's company -> its device settings
  GET  /standin/devices/<guid>        the device as the agent last reported it
  GET  /api/Devices/GetPropojkaDeviceProfiles|GetPropojkaDeviceProfile?idDevice=  -> the device's
       external data profiles (those of /standin/profiles), one with the storage endpoint for the single one;
       with ?idEquipment= the profile of that id
  POST /api/Devices/SavePropojkaDeviceProfile  a profile (by IdExternalDataProfile) saved over the stored one, keys kept;
       one not stored (the external data profile window's Create: no IdExternalDataProfile, its new id in IdDevice)
       is added, owned by the device IdExternalDataDeviceKey names
  POST /api/Propojka/InsertExternalDataRequest  a file the agent uploaded (profile, object key, metadata envelope):
       kept, and paired to a client by its profile's pairing policy; a metadata document over the global settings'
       MaxFileMetadataJsonBytes -> 413 {"codeType": "FILE_METADATA_TOO_LARGE"}, an unknown profile -> 404
  GET  /standin/external-data         the files inserted so far, with their pairing outcome
(the agent's calls come under /api/, in any case). Agent calls must carry the user: a bearer token, or on
loopback the agent's user-id header (401 otherwise). Unknown requests and paths get 404.

Usage: python3 propojka_backend.py PORT   (prints "listening PORT" once it accepts connections)
"""
import base64
import io
import json
import os
import re
import sys
import time
import uuid
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

REQUESTS = {}
PROFILES = []
CLIENTS = []
SCRIPTS = {}
SIGN_REQUESTS = []
SUBMISSIONS = {}
POS = {}
USERS = {}
DOCUMENTS = {}
FILES = {}
API_ACCOUNT = str(uuid.uuid4())
COMPANY = str(uuid.uuid4())
GLOBAL_SETTINGS = {"UpdateEnabled": False, "UpdateUrl": ""}
DEVICE_SETTINGS = {"IsServiceEnabled": True, "IsSyncActive": True}
DEVICES = {}
EXTERNAL_DATA = []
HERE = os.path.dirname(os.path.abspath(__file__))


def b64url(data):
    return base64.urlsafe_b64encode(data).decode("ascii").rstrip("=")


def selector_values(selector, envelope):
    """The values a rule's selector reads from a file's metadata envelope (as the agent's filters do)."""
    extractors = envelope.get("sourceExtractors") or {}
    candidates = extractors.get("identifierCandidates") or {}
    metadata = extractors.get("metadata") or {}
    kind = selector.get("kind")
    keys = {"identifierCandidate": (candidates, selector.get("field") or ""),
            "dicomTag": (candidates, "dicom." + str(selector.get("keyword"))),
            "filename": (metadata, "filepath.fileName"),
            "folder": (metadata, "filepath.parentFolderName"),
            "path": (metadata, "filepath.fullPath"),
            "filesystemField": (metadata, "filepath." + str(selector.get("field")))}
    if kind not in keys:
        return []
    source, key = keys[kind]
    raw = source.get(key)
    values = raw if isinstance(raw, list) else [raw]
    found = []
    for value in values:
        if value is None or isinstance(value, (dict, list)) or not str(value).strip():
            continue
        extract = selector.get("extract") or {}
        pattern = extract.get("pattern") or ""
        if pattern:
            match = re.search(re.sub(r"\(\?<(?![=!])", "(?P<", pattern), str(value))
            group = extract.get("value")
            if not match or (group and match.group(group) is None):
                continue
            value = match.group(group) if group else match.group(0)
        if str(value) not in found:
            found.append(str(value))
    return found


def sealed(profile, id_device):
    """The profile as the device gets it: its S3 keys encrypted to the certificate the device
    reported (RSA-OAEP, SHA-256); unchanged for a device that reported none."""
    pem = (DEVICES.get(str(id_device).lower()) or {}).get("PublicCert")
    if not pem:
        return profile
    from cryptography import x509
    from cryptography.hazmat.primitives import hashes
    from cryptography.hazmat.primitives.asymmetric import padding
    key = x509.load_pem_x509_certificate(pem.encode("ascii")).public_key()
    oaep = padding.OAEP(mgf=padding.MGF1(hashes.SHA256()), algorithm=hashes.SHA256(), label=None)
    return {**profile, **{name: base64.b64encode(key.encrypt(str(profile[name]).encode("utf-8"), oaep)).decode("ascii")
                          for name in ("AccessKey", "SecretKey") if profile.get(name)}}


SUBMISSION_ROUTES = tuple("/%s/%s" % (c, a) for c in ("CSSZePodaniSign", "PrescriptionSign", "EpoukazSign") for a in ("ReadData", "UpdateRequest", "SaveSettings"))
SIGN_ROUTES = ("/DocumentSign/GetRequests", "/DocumentSign/PDFBytes", "/DocumentSign/DocInfo", "/DocumentSign/SetRequestState",
               "/DocumentSign/SaveSettings", "/Gallery/Upload", "/Gallery/FileSystemTag")


def field(obj, name):
    """A member of a request body, its name in any case (as an ASP.NET Core back end binds them)."""
    return next((value for key, value in (obj or {}).items() if key.lower() == name.lower()), None)


def dry_run(body):
    rules = [r for r in ((field(body, "pairing") or {}).get("rules") or [])
             if r.get("kind") != "filter" and r.get("selector")]
    rules.sort(key=lambda r: r.get("priority") or 0)
    results = []
    summary = {"total": 0, "paired": 0, "notFound": 0, "ambiguous": 0}
    for item in field(body, "files") or []:
        envelope = field(item, "fileMetadataEnvelope") or {}
        result = {"displayName": field(item, "displayName"), "outcome": "notFound", "idClient": None,
                  "ruleId": None, "priority": None, "rules": []}
        for rule in rules:
            type_code = (rule.get("target") or {}).get("typeCode")
            values = selector_values(rule["selector"], envelope)
            ids = sorted({c["IdClient"] for c in CLIENTS for code, known in (c.get("Identifiers") or {}).items()
                          if known in values and (not type_code or code == type_code)})
            state = "noValue" if not values else "matched" if len(ids) == 1 else "ambiguous" if ids else "notFound"
            result["rules"].append({"ruleId": rule.get("ruleId"), "priority": rule.get("priority"),
                                    "value": values[0] if values else None, "values": values,
                                    "state": state, "matched": state == "matched"})
            if result["outcome"] == "notFound" and state in ("matched", "ambiguous"):
                result["outcome"] = "paired" if state == "matched" else "ambiguous"
                if state == "matched":
                    result.update(idClient=ids[0], ruleId=rule.get("ruleId"), priority=rule.get("priority"))
        summary["total"] += 1
        summary[result["outcome"]] += 1
        results.append(result)
    return {"results": results, "summary": summary}


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        sys.stderr.write("propojka-backend: " + (fmt % args) + "\n")

    def _send(self, status, body):
        data = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def _body(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        return json.loads(raw) if raw.strip() else {}

    def _authorized(self):
        # A loopback back end gets the agent's local-debug credentials: the signed-in user's id
        # in a header (a remote one gets the bearer token).
        auth = self.headers.get("Authorization") or ""
        bearer = auth.lower().startswith("bearer ") and len(auth) > len("bearer ")
        return bearer or bool((self.headers.get("idTorterexUser") or "").strip())

    def _send_file(self, path, data=None, content_type="application/xml"):
        if data is None:
            with open(path, "rb") as handle:
                data = handle.read()
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        path = self.path.split("?", 1)[0].rstrip("/")
        if path.startswith("/ExternalApps/Devices/"):
            local = os.path.join(HERE, "ExternalApps", "Devices", os.path.basename(path))
            if os.path.isfile(local):
                return self._send_file(local)
            return self._send(404, {"message": "not found"})
        if path.startswith("/api/"):
            if not self._authorized():
                return self._send(401, {"message": "bearer token required"})
            path = path[len("/api"):]
            device = (re.search(r"idDevice=([^&]+)", self.path) or [None, None])[1]
            for profile in PROFILES if device else []:
                profile.setdefault("IdDevice", device)  # the device that fetches them owns them
            if path in ("/Propojka/GetExternalDataProfiles", "/Propojka/GetExternalDataProfilesAWS"):
                return self._send(200, [sealed(p, device) for p in PROFILES])
            if path == "/ExternalTools/TerminalScripts":
                archive = io.BytesIO()
                with zipfile.ZipFile(archive, "w") as scripts:
                    for name, text in SCRIPTS.items():
                        scripts.writestr(name, text)
                return self._send_file(None, archive.getvalue(), "application/zip")
            if path == "/Propojka/GetGlobalSettings":
                return self._send(200, GLOBAL_SETTINGS)
            if path in ("/Devices/GetPropojkaDeviceProfiles", "/Devices/GetPropojkaDeviceProfile"):
                profiles = [{**p, "IdDevice": device} for p in PROFILES]
                equipment = (re.search(r"idEquipment=([^&]+)", self.path) or [None, None])[1]
                if equipment:
                    return self._send(200, next((p for p in PROFILES if str(p.get("IdExternalDataProfile")).lower() == equipment.lower()), None))
                if path.endswith("s"):
                    return self._send(200, profiles)
                return self._send(200, next((p for p in profiles if p.get("StorageEndpoint")), profiles[0] if profiles else None))
            if path == "/PropojkaRequest/GetCompanyApiAuth":
                return self._send(200, {"bt": self._token(API_ACCOUNT, int(time.time()) + 3600), "rt": "refresh-" + API_ACCOUNT})
        if path.startswith("/standin/devices/"):
            device = DEVICES.get(path.rsplit("/", 1)[1].lower())
            return self._send(200 if device else 404, device or {"message": "unknown device"})
        if path.startswith("/standin/pos/"):
            request = POS.get(path.rsplit("/", 1)[1].lower())
            return self._send(200 if request else 404, request or {"message": "unknown request"})
        if path.startswith("/standin/submissions/"):
            submission = SUBMISSIONS.get(path.rsplit("/", 1)[1].lower())
            return self._send(200 if submission else 404, submission or {"message": "unknown submission"})
        if path.startswith("/standin/sign-batches/"):
            return self._send(200, self._batch(path.rsplit("/", 1)[1]))
        if path == "/standin/external-data":
            return self._send(200, EXTERNAL_DATA)
        if path.startswith("/standin/requests/"):
            key = path.rsplit("/", 1)[1].lower()
            if key in REQUESTS:
                return self._send(200, REQUESTS[key])
        self._send(404, {"message": "not found"})

    do_PUT = lambda self: self.do_POST()

    def _token(self, user_id, expires):
        """An unsigned bearer token naming the user and this back end (its audience)."""
        claims = {"UserId": user_id, "aud": "http://%s/" % (self.headers.get("Host") or "127.0.0.1"), "exp": expires}
        return b64url(b'{"alg":"none"}') + "." + b64url(json.dumps(claims).encode("utf-8")) + ".sig"

    def _user(self):
        """The signed-in user: the loopback user-id header, else the bearer token's UserId."""
        user = (self.headers.get("idTorterexUser") or "").strip()
        if user:
            return user
        try:
            payload = (self.headers.get("Authorization") or "").split(" ", 1)[1].split(".")[1]
            return json.loads(base64.urlsafe_b64decode(payload + "=" * (-len(payload) % 4))).get("UserId")
        except (IndexError, ValueError):
            return None

    def _device(self, body):
        """The device the agent reports, kept with the user and company it belongs to, and its settings."""
        key = str(field(body, "IdDevice")).lower()
        device = DEVICES.setdefault(key, {"IdDevice": key, "IdCompany": COMPANY,
                                          "DateCreated": time.strftime("%Y-%m-%dT%H:%M:%S")})
        device.update({k: field(body, k) for k in ("PublicCert", "Version", "Name", "DeviceInfoJson") if field(body, k) is not None})
        if field(body, "AuditSnapshotJson") is not None:
            device["AuditSnapshotJson"] = field(body, "AuditSnapshotJson")
        device.update(IdUser=self._user() or str(uuid.UUID(int=0)), LogLevel="Info", LogLevelOverridesJson="{}", Settings=dict(DEVICE_SETTINGS))
        return device

    @staticmethod
    def _batch(id_batch):
        requests = [r for r in SIGN_REQUESTS if r["IdBatch"] == str(id_batch).lower()]
        files = [f for f in FILES.values() if f["IdMaster"] in [r["IdDocument"] for r in requests]]
        return {"Requests": requests, "Files": files}

    def _sign(self, path, body):
        """The signing link's calls: its batch's requests, each document's bytes and info, the
        signed file's upload (kept with its tags) and each request's final state."""
        if path == "/DocumentSign/GetRequests":
            batch = str(field(body, "IdBatch")).lower()
            return self._send(200, [r for r in SIGN_REQUESTS if r["IdBatch"] == batch and r["State"] == "OPEN"])
        if path in ("/DocumentSign/PDFBytes", "/DocumentSign/DocInfo"):
            document = DOCUMENTS.get(str(field(body, "IdDocument")))
            if document is None:
                return self._send(404, {"ExceptionMessage": "unknown document"})
            if path == "/DocumentSign/PDFBytes":
                return self._send(200, document["Content"])
            return self._send(200, {"DateCreated": document["DateCreated"], "DataType": document["DataType"]})
        if path == "/DocumentSign/SetRequestState":
            request = next((r for r in SIGN_REQUESTS if r["IdRequest"] == str(field(body, "IdRequest"))), None)
            if request is None:
                return self._send(404, {"ExceptionMessage": "unknown request"})
            request["State"] = field(body, "State")
            return self._send(200, True)
        if path == "/Gallery/Upload":
            id_file = str(uuid.uuid4())
            FILES[id_file] = {"IdFile": id_file, "Tags": [], **{k: field(body, k) for k in
                              ("IdOwner", "IdMaster", "DataType", "Filename", "MimeType", "Content", "LockReport")}}
            return self._send(200, id_file)
        if path == "/Gallery/FileSystemTag":
            stored = FILES.get(str(field(body, "IdFile")))
            if stored is None:
                return self._send(404, {"ExceptionMessage": "unknown file"})
            stored["Tags"].append(field(body, "TagCode"))
            return self._send(200, True)
        return self._send(200, True)  # DocumentSign/SaveSettings: the signer's settings are not kept

    def _submission(self, path, body):
        """The e-Podani, prescription and e-poukaz links' calls: the submission's data to sign, then its status
        and the signature (e-Podani) or signed document (prescription)."""
        if path.endswith("/SaveSettings"):
            return self._send(200, True)  # the signer's settings are not kept
        key = str(field(body, "idCSSZePodaniRequest") or field(body, "IdPrescriptionRequest") or field(body, "IdEpoukazRequest") or field(body, "idRequest")).lower()
        submission = SUBMISSIONS.get(key)
        if submission is None:
            return self._send(404, {"ExceptionMessage": "unknown request"})
        if path == "/CSSZePodaniSign/ReadData":
            return self._send(200, {"idRequest": key, "idOwner": submission["IdOwner"], "created": submission["Created"],
                                    "nempriBase64": submission["DataBase64"]})
        if path in ("/PrescriptionSign/ReadData", "/EpoukazSign/ReadData"):
            return self._send(200, {"IdRequest": key, "IdOwner": submission["IdOwner"], "IdMedicalPrescription": str(uuid.uuid4()),
                                    "Created": submission["Created"], "SourceXml": submission["DataBase64"]})
        submission.update(StatusCode=field(body, "statusCode"), Signed=field(body, "signatureBase64") or field(body, "OutputXml"))
        return self._send(200, True)

    def do_POST(self):
        path = self.path.split("?", 1)[0].rstrip("/")
        if path.lower().startswith("/api/"):
            path = path[len("/api"):]
        # Routes match in any case, as on the ASP.NET Core back end.
        path = next((route for route in ("/Propojka/GetPropojkaRequestAndSetDeviceId", "/Devices/DryRunPropojkaPairing",
                                          "/Propojka/GetSetCreateDeviceSettings", "/Devices/SavePropojkaDeviceProfile",
                                          "/Propojka/InsertExternalDataRequest")
                     + SIGN_ROUTES + SUBMISSION_ROUTES + ("/POS/GetRequestData", "/POS/UpdateRequest", "/PaymentTerminal/UpdateRequest") if route.lower() == path.lower()), path)
        body = self._body()
        if path == "/standin/requests":
            key = str(body["IdPropojkaRequest"]).lower()
            REQUESTS[key] = {"IdPropojkaRequest": key, "CommandData": body.get("CommandData") or {},
                             "IdDevice": None, "Completion": None, "CompletedAt": None}
            return self._send(200, REQUESTS[key])
        if path == "/standin/profiles":
            PROFILES[:] = body
            return self._send(200, PROFILES)
        if path in ("/standin/global-settings", "/standin/device-settings"):
            settings = GLOBAL_SETTINGS if path == "/standin/global-settings" else DEVICE_SETTINGS
            settings.clear()
            settings.update(body)
            return self._send(200, settings)
        if path == "/standin/terminal-scripts":
            SCRIPTS.clear()
            SCRIPTS.update(body)
            return self._send(200, sorted(SCRIPTS))
        if path == "/standin/clients":
            CLIENTS[:] = body
            return self._send(200, CLIENTS)
        if path == "/standin/users":
            USERS.clear()
            USERS.update({str(field(u, "Email")).lower(): {"Password": field(u, "Password"), "UserId": str(uuid.uuid4())} for u in body})
            return self._send(200, sorted(USERS))
        if path.lower() == "/user/authbycredentials":
            user = USERS.get(str(field(body, "Email") or "").lower())
            if user is None or user["Password"] != field(body, "Password"):
                return self._send(401, {"message": "Invalid e-mail or password."})
            expires = int(time.time()) + 3600
            return self._send(200, {"BearerToken": self._token(user["UserId"], expires), "RefreshToken": "refresh-" + user["UserId"],
                                    "BearerExpiration": time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime(expires))})
        if path == "/standin/pos":
            key = str(body["IdRequest"]).lower()
            POS[key] = {"IdRequest": key, "IdInvoice": body.get("IdInvoice"), "Commands": body.get("Commands") or [], "Updates": []}
            return self._send(200, POS[key])
        if path == "/standin/submissions":
            key = str(body["IdRequest"]).lower()
            SUBMISSIONS[key] = {"IdRequest": key, "IdOwner": body.get("IdOwner"), "Created": time.strftime("%Y-%m-%dT%H:%M:%S"),
                                "DataBase64": body.get("DataBase64"), "StatusCode": "NEW", "Signed": None}
            return self._send(200, SUBMISSIONS[key])
        if path == "/standin/sign-batches":
            for document in body.get("Documents") or []:
                id_document = str(uuid.uuid4())
                DOCUMENTS[id_document] = {"Content": document["PdfBase64"], "DataType": document.get("DataType") or "REPORT",
                                          "DateCreated": time.strftime("%Y-%m-%dT%H:%M:%S")}
                SIGN_REQUESTS.append({"IdRequest": str(uuid.uuid4()), "IdOwner": document["IdOwner"], "IdCompany": str(uuid.uuid4()),
                                      "IdBatch": str(body["IdBatch"]).lower(), "Expiration": "2099-01-01T00:00:00",
                                      "SignatureDate": time.strftime("%Y-%m-%dT%H:%M:%S"), "IdDocument": id_document, "State": "OPEN"})
            return self._send(200, self._batch(body["IdBatch"]))
        if not self._authorized():
            return self._send(401, {"message": "bearer token required"})
        if path in SIGN_ROUTES:
            return self._sign(path, body)
        if path in SUBMISSION_ROUTES:
            return self._submission(path, body)
        if path in ("/POS/GetRequestData", "/POS/UpdateRequest", "/PaymentTerminal/UpdateRequest"):
            request = POS.get(str(field(body, "IdRequest")).lower())
            if request is None:
                return self._send(404, {"ExceptionMessage": "unknown request"})
            if path == "/POS/GetRequestData":
                return self._send(200, {k: request[k] for k in ("IdRequest", "IdInvoice", "Commands")})
            request["Updates"].append(body)
            return self._send(200, {"Status": True, "Timeout": False})
        if path.lower() == "/jsauth":
            user = str(body if isinstance(body, str) else "") or (re.search(r"idUser=([^&]+)", self.path) or [None, ""])[1]
            if str(self._user() or user).lower() != user.lower():
                return self._send(401, {"message": "the token is not the user's"})
            expires = int(time.time()) + 3600
            return self._send(200, {"Success": True, "Data": {"BearerToken": self._token(user, expires), "RefreshToken": "refresh-" + user,
                                                              "BearerExpiration": time.strftime("%Y-%m-%dT%H:%M:%SZ", time.gmtime(expires))}})
        key = str(body.get("IdPropojkaRequest", "")).lower()
        request = REQUESTS.get(key)
        if path == "/Propojka/GetPropojkaRequestAndSetDeviceId":
            if request is None:
                return self._send(404, {"message": "unknown PropojkaRequest"})
            request["IdDevice"] = body.get("IdDevice")
            data = json.dumps(request["CommandData"]).encode("utf-8")
            return self._send(200, {"commandDataBase64": base64.b64encode(data).decode("ascii")})
        if path == "/Devices/SavePropojkaDeviceProfile":
            key = str(field(body, "IdExternalDataProfile") or field(body, "IdDevice")).lower()
            stored = next((p for p in PROFILES if str(p.get("IdExternalDataProfile")).lower() == key), None)
            if stored is None:
                stored = {"IdExternalDataProfile": key, "IdDevice": field(body, "IdExternalDataDeviceKey")}
                PROFILES.append(stored)
            stored.update({k: v for k, v in body.items() if k not in ("AccessKey", "SecretKey", "IdDevice", "IdExternalDataProfile")})
            return self._send(200, True)
        if path == "/Propojka/InsertExternalDataRequest":
            profile = next((p for p in PROFILES if str(p.get("IdExternalDataProfile")).lower() == str(field(body, "IdExternalDataProfile")).lower()), None)
            if profile is None:
                return self._send(404, {"message": "unknown profile"})
            metadata = field(body, "FileMetadataJson") or ""
            cap = GLOBAL_SETTINGS.get("MaxFileMetadataJsonBytes")
            if cap and len(metadata.encode("utf-8")) > cap:
                return self._send(413, {"codeType": "FILE_METADATA_TOO_LARGE", "message": "the file metadata is over %d bytes" % cap})
            envelope = json.loads(metadata) if metadata else {}  # the file's metadata envelope, as the agent composed it
            paired = dry_run({"pairing": profile.get("Pairing"), "files": [{"displayName": field(body, "FileName"), "fileMetadataEnvelope": envelope}]})["results"][0]
            EXTERNAL_DATA.append({**body, "IdExternalData": str(uuid.uuid4()), "Outcome": paired["outcome"], "IdClient": paired["idClient"]})
            return self._send(200, EXTERNAL_DATA[-1]["IdExternalData"])
        if path == "/Propojka/GetSetCreateDeviceSettings":
            return self._send(200, self._device(body))
        if path == "/Devices/DryRunPropojkaPairing":
            return self._send(200, dry_run(body))
        if "/propojkarequest/complete" in path.lower():
            if request is None:
                return self._send(404, {"message": "unknown PropojkaRequest"})
            request["Completion"] = body
            request["CompletedAt"] = path.rsplit("/", 1)[1]
            return self._send(200, True)
        self._send(404, {"message": "not found"})


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 5090
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("listening %d" % port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
