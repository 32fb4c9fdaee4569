#!/usr/bin/env python3
# Stand-in for the reputation website, which cannot be reached here: a small HTTP server on
# 127.0.0.1 serving the members list ordered by reputation (pages/leaders.html) and each
# member's page (pages/members/<id>.html, chosen by the mid in the request; 404 when absent).
# Usage: python3 repsite.py [port]   (default 8765; ReputationLib's SiteUrl http://127.0.0.1:8765/)
import os
import sys
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, parse_qs

PAGES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "pages")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        page = None
        if url.path == "/script/Membership/Profiles.aspx":
            page = os.path.join(PAGES, "leaders.html")
        elif url.path == "/script/Membership/View.aspx":
            mid = parse_qs(url.query).get("mid", [""])[0]
            if mid.isdigit():
                page = os.path.join(PAGES, "members", mid + ".html")
        if page is None or not os.path.isfile(page):
            self.send_error(404)
            return
        with open(page, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
