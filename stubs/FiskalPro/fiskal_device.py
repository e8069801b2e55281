#!/usr/bin/env python3
"""Stands in for the FiskalPro fiscal device (a cash register's fiscal printer on TCP), which can't
be had here. Binds 127.0.0.1 only.

Frames from the agent: 0x01 0x01, a big-endian 16-bit length, the command text (code page 1250),
an XOR check byte over the text. Each reply is a big-endian 16-bit length and its data:
  a frame whose check byte does not match  -> NAK (0x15)
  FRINFO                                   -> the device info, one value a line; lines 7-10 are the
                                              VAT rates of slots 1-4
  any other command                        -> ACK (0x06)
Every accepted command is appended, one a line, to the journal file (the device's electronic
journal), so what was printed can be read back.

Usage: python3 fiskal_device.py PORT JOURNAL_FILE
"""
import socketserver
import sys

VAT_RATES = ("21.00", "12.00", "0.00", "0.00")
DEVICE_INFO = ["FiskalPro stand-in", "SN 0001", "FW 1.0", "CZ", "CZK", "DIC CZ00000000"] + list(VAT_RATES)


def reply(data):
    return len(data).to_bytes(2, "big") + data


class Device(socketserver.BaseRequestHandler):
    def handle(self):
        pending = b""
        while True:
            chunk = self.request.recv(65536)
            if not chunk:
                return
            pending += chunk
            while len(pending) >= 5 and pending[:2] == b"\x01\x01":
                length = int.from_bytes(pending[2:4], "big")
                if len(pending) < length + 5:
                    break
                text, check, pending = pending[4:4 + length], pending[4 + length], pending[length + 5:]
                lrc = 0
                for byte in text:
                    lrc ^= byte
                if lrc != check:
                    self.request.sendall(reply(b"\x15"))
                    continue
                command = text.decode("cp1250", errors="replace")
                with open(self.server.journal, "a", encoding="utf-8") as journal:
                    journal.write(command + "\n")
                if command == "FRINFO":
                    self.request.sendall(reply("\n".join(DEVICE_INFO).encode("cp1250")))
                else:
                    self.request.sendall(reply(b"\x06"))


def main():
    server = socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Device)
    server.journal = sys.argv[2]
    print("listening %s" % sys.argv[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
