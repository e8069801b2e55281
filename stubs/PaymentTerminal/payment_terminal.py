#!/usr/bin/env python3
"""Stands in for the card payment terminal (Ingenico on the POS link protocol over TCP), which can't
be had here. Binds 127.0.0.1 only.

Packets are STX, a header, the data, ETX. Header: "B0" (or "B1"), "01", the terminal id (8), the
date and time (yyMMddHHmmss), "0000", the data length (4 hex digits) and its CRC-16/XMODEM (4 hex
digits; "A5A5" marks a confirmation, which carries no data). The data is fields, each a 0x1C, an
identifier letter and the value ("T00" a sale, "B8900" the amount in hundredths, ...).
  a request whose CRC does not match its data   -> no answer
  a sale (T00), reversal (T10) or info (T95)    -> approved: R000, the transaction number (F), the
                                                   amount (B) and the message (g)
  any other transaction                         -> R000 and the message
  a confirmation                                -> nothing (the journal notes it)
Each request and its answer are appended to the journal file, one line each.

Usage: python3 payment_terminal.py PORT JOURNAL_FILE
"""
import socketserver
import sys
import time

TERMINAL_ID = "STANDIN1"
FS = "\x1c"


def crc16(data):
    crc = 0
    for byte in data:
        crc ^= byte << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else crc << 1
            crc &= 0xFFFF
    return crc


def packet(fields):
    data = "".join(FS + field for field in fields).encode("latin-1")
    header = "B001%-8s%s0000%04X%04X" % (TERMINAL_ID, time.strftime("%y%m%d%H%M%S"), len(data), crc16(data))
    return b"\x02" + header.encode("ascii") + data + b"\x03"


class Terminal(socketserver.BaseRequestHandler):
    def journal(self, line):
        with open(self.server.journal, "a", encoding="utf-8") as journal:
            journal.write(line + "\n")

    def handle(self):
        pending = b""
        while True:
            chunk = self.request.recv(65536)
            if not chunk:
                return
            pending += chunk
            while b"\x03" in pending:
                raw, pending = pending.split(b"\x03", 1)
                text = raw.lstrip(b"\x02").decode("latin-1")
                if len(text) < 36:
                    continue
                checksum, data = text[32:36], text[36:]
                if checksum == "A5A5":
                    self.journal("confirm")
                    continue
                if "%04X" % crc16(data.encode("latin-1")) != checksum:
                    self.journal("bad crc")
                    continue
                fields = [field for field in data.split(FS) if field]
                self.journal(" ".join(fields))
                transaction = next((f[1:] for f in fields if f[0] == "T"), "")
                answer = ["T" + transaction, "R000", "gSCHVALENO"]
                if transaction in ("00", "10", "95"):
                    self.server.number += 1
                    answer += ["F%06d" % self.server.number] + [f for f in fields if f[0] == "B"]
                self.journal(" ".join(answer))
                self.request.sendall(packet(answer))


def main():
    server = socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Terminal)
    server.journal = sys.argv[2]
    server.number = 0
    print("listening %s" % sys.argv[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
