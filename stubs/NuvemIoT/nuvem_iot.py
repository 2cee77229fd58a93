# Stand-in for the IoT cloud that 006's ConectorIoT sends the scales' messages to (MGV6.INI IoT_UrlNuvem).
# Listens on 127.0.0.1:<port>, appends each POST as a line "path<TAB>body" to <file>, answers 204 (HTTP/1.1, Content-Length: 0).
# Usage: python3 nuvem_iot.py <port> <file>
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Nuvem(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        corpo = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        with open(sys.argv[2], "a", encoding="utf-8") as arquivo:
            arquivo.write(self.path + "\t" + corpo + "\n")
        self.send_response(204)
        self.send_header("Content-Length", "0")
        self.end_headers()


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Nuvem).serve_forever()
