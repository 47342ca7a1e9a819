# Stand-in for the download server: serves one file at one path to one user with HTTP Basic.
# Usage: python3 download_server.py [file] [port] [path] [user] [password]
import base64, http.server, os, sys

args = sys.argv[1:] + [None] * 5
FILE = args[0] or os.path.join(os.path.dirname(__file__), "installer/bin/Debug/net48/installer.exe")
PORT = int(args[1] or 18642)
PATH = args[2] or "/setup.exe"
AUTH = "Basic " + base64.b64encode(f"{args[3] or 'setup'}:{args[4] or 'secret12'}".encode()).decode()


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.headers.get("Authorization") != AUTH:
            self.send_response(401)
            self.send_header("WWW-Authenticate", 'Basic realm="setup"')
            self.send_header("Content-Length", "0")
            self.end_headers()
        elif self.path != PATH:
            self.send_error(404)
        else:
            with open(FILE, "rb") as f:
                data = f.read()
            self.send_response(200)
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)


http.server.ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
