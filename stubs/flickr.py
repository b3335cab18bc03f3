#!/usr/bin/env python3
"""Stand-in for the server of the game's keys file and for the photo search (not their code).

Usage: python3 stubs/flickr.py PORT FOLDER, then start the game with http_proxy=http://127.0.0.1:PORT.
As that proxy, on 127.0.0.1, it answers from the files in FOLDER:
  http://files.example/files/NAME                    the file FOLDER/NAME (ballsAppKeys.txt: the API key)
  http://api.flickr.com/services/rest/?method=flickr.photos.search&api_key=KEY&tags=TAG
                                                     the photos in FOLDER/TAG/, for a key listed in
                                                     FOLDER/api_keys.txt; else stat="fail"
  http://farmF.staticflickr.com/SERVER/ID_SECRET.jpg  the photo's file (SERVER is its folder)"""
import glob
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import quoteattr

FOLDER = sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host, path = url.hostname or "", url.path
        if host == "files.example" and path.startswith("/files/"):
            self.file(os.path.join(FOLDER, os.path.basename(path)))
        elif host == "api.flickr.com" and path == "/services/rest/":
            self.search(parse_qs(url.query))
        elif host.endswith(".staticflickr.com") and path.count("/") == 2:
            server, name = path[1:].split("/")
            found = glob.glob(os.path.join(FOLDER, os.path.basename(server), glob.escape(name.rsplit("_", 1)[0]) + ".*"))
            self.file(found[0] if found else "")
        else:
            self.answer(404, b"not found")

    def search(self, query):
        keys_file = os.path.join(FOLDER, "api_keys.txt")
        keys = open(keys_file).read().split() if os.path.isfile(keys_file) else []
        if query.get("api_key", [""])[0] not in keys:
            body = '<rsp stat="fail"><err code="100" msg="Invalid API Key"/></rsp>'
        else:
            tag = os.path.basename(query.get("tags", [""])[0])
            folder = os.path.join(FOLDER, tag)
            ids = sorted(os.path.splitext(n)[0] for n in os.listdir(folder)) if tag and os.path.isdir(folder) else []
            photos = "".join('<photo id=%s secret="0" server=%s farm="1" title=%s/>' % (quoteattr(i), quoteattr(tag), quoteattr(i)) for i in ids)
            body = '<rsp stat="ok"><photos page="1" pages="1" perpage="%d" total="%d">%s</photos></rsp>' % (len(ids), len(ids), photos)
        self.answer(200, body.encode(), "text/xml")

    def file(self, path):
        if os.path.isfile(path):
            with open(path, "rb") as f:
                self.answer(200, f.read())
        else:
            self.answer(404, b"not found")

    def answer(self, code, body, kind="application/octet-stream"):
        self.send_response(code)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
