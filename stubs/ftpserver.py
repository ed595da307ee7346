#!/usr/bin/python3
"""Stand-in for the two upload servers (internal and customer FTP servers): Debian's pyftpdlib
serving one folder on 127.0.0.1. Any user name and password logs in with full write rights.
With a certificate file it requires TLS (explicit AUTH TLS) on control and data connections.

usage: /usr/bin/python3 ftpserver.py FOLDER PORT [CERTFILE]"""
import logging
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler, TLS_FTPHandler
from pyftpdlib.log import config_logging
from pyftpdlib.servers import FTPServer


class AnyUserAuthorizer(DummyAuthorizer):
    def __init__(self, folder):
        super().__init__()
        self.folder = folder

    def validate_authentication(self, username, password, handler):
        pass

    def has_user(self, username):
        return True

    def get_home_dir(self, username):
        return self.folder

    def has_perm(self, username, perm, path=None):
        return True

    def get_perms(self, username):
        return "elradfmwMT"

    def get_msg_login(self, username):
        return "Welcome."

    def get_msg_quit(self, username):
        return "Goodbye."


folder, port = sys.argv[1], int(sys.argv[2])
handler = FTPHandler
if len(sys.argv) > 3:
    handler = TLS_FTPHandler
    handler.certfile = sys.argv[3]
    handler.tls_control_required = True
    handler.tls_data_required = True
handler.authorizer = AnyUserAuthorizer(folder)
config_logging(level=logging.WARNING)
FTPServer(("127.0.0.1", port), handler).serve_forever()
