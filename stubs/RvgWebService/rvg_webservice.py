#!/usr/bin/env python3
"""Stands in for the web service of the imaging (RVG) software that the device link hands the
patient to, which can't be had here. Binds 127.0.0.1 only.

  POST /<any path>   the patient data the agent sends (the link's query, URL-escaped as the body);
                     appended to the journal file as "<path> <decoded data>", answered 200 "OK"
  anything else      404

Usage: python3 rvg_webservice.py PORT JOURNAL_FILE
"""
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def log_message(self, fmt, *args):
        sys.stderr.write("rvg-webservice: " + (fmt % args) + "\n")

    def _send(self, status, text):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8")
        with open(self.server.journal, "a", encoding="utf-8") as journal:
            journal.write("%s %s\n" % (self.path, urllib.parse.unquote(body)))
        self._send(200, "OK")

    def do_GET(self):
        self._send(404, "not found")


def main():
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.journal = sys.argv[2]
    print("listening %s" % sys.argv[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
