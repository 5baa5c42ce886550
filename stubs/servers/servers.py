#!/usr/bin/python3
"""Stand-ins for the servers the product names, all on this machine (run by setup.sh):
  - licence server (HTTP, port 80, /api/license/): always refuses, with a message in the body;
  - FTPS update and error-report sites (explicit TLS on port 21, TLS required on control and data);
  - SMTP (port 587, STARTTLS and AUTH), storing each mail as a file.
Usage: servers.py STATE_DIR  (STATE_DIR holds tls/server.pem and gets ftp/ and mail/)."""
import os, ssl, sys, threading, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import SMTP, AuthResult
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer

state = sys.argv[1]
pem = os.path.join(state, "tls", "server.pem")

# The users and passwords of the product's settings (its .config files), each with its own folder.
FTP_USERS = {
    "updates": ("localupdateuser", "localupdateuserpassword", "elr"),
    "errors-updater": ("<error-ftp-user>", "<error-ftp-password>", "elw"),
    "errors-reporter": ("erroruser", "<ERROR_FTP_PASSWORD>", "elw"),
}
SMTP_USER, SMTP_PASSWORD = b"SMTP_USERNAME", b"SMTP_PASSWORD"
REFUSAL = "This license is not valid. The license server refuses it."


class LicenseHandler(BaseHTTPRequestHandler):
    def refuse(self):
        length = int(self.headers.get("Content-Length") or 0)
        if length:
            self.rfile.read(length)
        body = REFUSAL.encode()
        self.send_response(403 if self.path.startswith("/api/license/") else 404)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = refuse


class MailStore:
    async def handle_DATA(self, server, session, envelope):
        name = os.path.join(state, "mail", "%d-%d.eml" % (time.time() * 1000, os.getpid()))
        with open(name, "wb") as f:
            f.write(envelope.original_content or envelope.content)
        return "250 Message accepted"


def authenticate(server, session, envelope, mechanism, auth_data):
    ok = auth_data.login == SMTP_USER and auth_data.password == SMTP_PASSWORD
    return AuthResult(success=ok)


class MailController(Controller):
    def factory(self):
        tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        tls.minimum_version = ssl.TLSVersion.TLSv1  # Mono's SmtpClient speaks TLS 1.0
        tls.set_ciphers("DEFAULT:@SECLEVEL=0")
        tls.load_cert_chain(pem)
        return SMTP(self.handler, hostname="smtp.gmail.com", tls_context=tls, require_starttls=True,
                    authenticator=authenticate, auth_required=True, auth_require_tls=True)


def main():
    authorizer = DummyAuthorizer()
    for folder, (user, password, perm) in FTP_USERS.items():
        home = os.path.join(state, "ftp", folder)
        os.makedirs(home, exist_ok=True)
        authorizer.add_user(user, password, home, perm=perm)
        print("FTPS user %s: %s" % (user, home), flush=True)
    os.makedirs(os.path.join(state, "mail"), exist_ok=True)
    print("mail: %s" % os.path.join(state, "mail"), flush=True)

    http = ThreadingHTTPServer(("0.0.0.0", 80), LicenseHandler)
    threading.Thread(target=http.serve_forever, daemon=True).start()

    MailController(MailStore(), hostname="0.0.0.0", port=587).start()

    TLS_FTPHandler.certfile = pem
    TLS_FTPHandler.tls_control_required = True
    TLS_FTPHandler.tls_data_required = True
    TLS_FTPHandler.authorizer = authorizer
    FTPServer(("0.0.0.0", 21), TLS_FTPHandler).serve_forever()


main()
