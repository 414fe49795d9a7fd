#!/usr/bin/env python3
"""Stand-in for the Torlevik licence servers, both always refusing.

- The socket licence server that LicenseGuard.CheckConnection / ReadLicenseResponse talk to (LoadTask.cs):
  every message ("PROBE", or an encrypted licence request) gets the answer "NO", the server's refusal: the guard
  shows "TORLEVIK_SQL absent du SQL Server" and no licence is ever granted.
- The SOAP licence web service (ServiceTorlevik: TestLicence, GetCertif, UpdateUnikey, LogUpdate, LogBug, ...):
  every call gets a SOAP fault "Licence refused", which the proxy raises as a SoapException that its callers catch.

Usage: licence_server.py TCP_PORT [HTTP_PORT]   (listens on 127.0.0.1 only)
The program reaches it through its settings: the dossier parameter that LicenseGuard.serverAddress is read from
holds "127.0.0.1/TCP_PORT"; the web service proxy's URL setting holds "http://127.0.0.1:HTTP_PORT/".
"""
import http.server
import socketserver
import sys
import threading

FAULT = (b'<?xml version="1.0" encoding="utf-8"?>'
         b'<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body><soap:Fault>'
         b'<faultcode>soap:Server</faultcode><faultstring>Licence refused</faultstring>'
         b'</soap:Fault></soap:Body></soap:Envelope>')


class Refuse(socketserver.BaseRequestHandler):
    def handle(self):
        while self.request.recv(1024):
            self.request.sendall(b"NO")


class RefuseSoap(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.send_response(500)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(FAULT)))
        self.end_headers()
        self.wfile.write(FAULT)

    def log_message(self, *args):
        pass


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    if len(sys.argv) > 2:
        soap = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), RefuseSoap)
        threading.Thread(target=soap.serve_forever, daemon=True).start()
    Server(("127.0.0.1", int(sys.argv[1])), Refuse).serve_forever()
