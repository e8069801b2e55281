#!/usr/bin/env python3
"""Stands in for QuataVik's vendor back end (ApiCore: the Propojka request queue and its
completion endpoints), which can't be had. Binds 127.0.0.1 only.

The PropojkaRequest queue is held in memory:
  POST /standin/requests              {"IdPropojkaRequest": guid, "CommandData": {...}}  queues a request
  GET  /standin/requests/<guid>       the request as the agent left it (device, completion body)
  POST /api/Propojka/GetPropojkaRequestAndSetDeviceId  {"IdPropojkaRequest", "IdDevice"}
       -> {"commandDataBase64": base64(JSON of CommandData)}, records the device
  POST /api/Propojka/PropojkaRequest/Complete<Command>  the agent's result -> true
(the agent's calls come under /api/). Agent calls must carry the user: a bearer token, or on
loopback the agent's user-id header (401 otherwise). Unknown requests and paths get 404.

Usage: python3 propojka_backend.py PORT   (prints "listening PORT" once it accepts connections)
"""
import base64
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

REQUESTS = {}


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

    def do_GET(self):
        path = self.path.split("?", 1)[0].rstrip("/")
        if path.startswith("/standin/requests/"):
            key = path.rsplit("/", 1)[1].lower()
            if key in REQUESTS:
                return self._send(200, REQUESTS[key])
        self._send(404, {"message": "not found"})

    def do_POST(self):
        path = self.path.split("?", 1)[0].rstrip("/")
        if path.startswith("/api/"):
            path = path[len("/api"):]
        body = self._body()
        if path == "/standin/requests":
            key = str(body["IdPropojkaRequest"]).lower()
            REQUESTS[key] = {"IdPropojkaRequest": key, "CommandData": body.get("CommandData") or {},
                             "IdDevice": None, "Completion": None, "CompletedAt": None}
            return self._send(200, REQUESTS[key])
        if not self._authorized():
            return self._send(401, {"message": "bearer token required"})
        key = str(body.get("IdPropojkaRequest", "")).lower()
        request = REQUESTS.get(key)
        if path == "/Propojka/GetPropojkaRequestAndSetDeviceId":
            if request is None:
                return self._send(404, {"message": "unknown PropojkaRequest"})
            request["IdDevice"] = body.get("IdDevice")
            data = json.dumps(request["CommandData"]).encode("utf-8")
            return self._send(200, {"commandDataBase64": base64.b64encode(data).decode("ascii")})
        if path.startswith("/Propojka/PropojkaRequest/Complete"):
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
