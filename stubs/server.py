#!/usr/bin/env python3
"""Stand-in for the maker's web servers, which can't be had here.

It serves, on 127.0.0.1 (port 80, or the port given as the first argument):
  /youtubeTrailer/?title=...&year=...      the trailer search of TrailerSearcher: two lines, the video id and the
                                           trailer's title, looked up in trailers.tsv; nothing when no entry matches
  /android/checkversion.php?ver=...&p=...  the update check of HtmlUtil.GetOnlineVersion: a small XHTML page whose
                                           <strong class="version"> holds the newest version of product p in versions.tsv
  any other path                           the file of this folder of that name, as it is
A POST with the same form fields as the query gets the same answer; a request that accepts gzip gets it gzip-compressed.
/etc/hosts points trailers.example and www.syrotor.net at 127.0.0.1.
"""
import gzip
import os
import re
import sys
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
# the characters that TrailerSearcher strips from a title before it asks
STRIPPED = re.compile(r"(#|-|\.|:|\(|\)|(\[.*?\])|\[|\]|_)")


def rows(name):
    with open(os.path.join(HERE, name), encoding="utf-8") as f:
        return [line.rstrip("\n").split("\t") for line in f.readlines()[1:] if line.strip()]


def normalized(title):
    return " ".join(STRIPPED.sub("", title).lower().split())


def trailer(fields):
    title = normalized(fields.get("title", [""])[0])
    year = fields.get("year", [""])[0].strip()
    for name, released, video_id, trailer_title in rows("trailers.tsv"):
        if title and normalized(name) == title and released == year:
            return "%s\n%s\n" % (video_id, trailer_title)
    return ""


def version_key(version):
    return [int(part) if part.isdigit() else part for part in version.split(".")]


def newest_version(fields):
    product = fields.get("p", [""])[0]
    versions = [version for name, version in rows("versions.tsv") if name == product]
    newest = max(versions, key=version_key) if versions else ""
    return ('<?xml version="1.0" encoding="utf-8"?>\n<html xmlns="http://www.w3.org/1999/xhtml"><body>'
            '<p><strong>Newest version</strong>: <strong class="version">%s</strong></p></body></html>\n' % newest)


class Handler(BaseHTTPRequestHandler):
    def answer(self, fields):
        path = urllib.parse.urlsplit(self.path).path
        if path.rstrip("/") == "/youtubeTrailer":
            body, kind = trailer(fields).encode("utf-8"), "text/plain"
        elif path == "/android/checkversion.php":
            body, kind = newest_version(fields).encode("utf-8"), "application/xhtml+xml"
        else:
            file = os.path.join(HERE, os.path.basename(urllib.parse.unquote(path)))
            if not os.path.isfile(file):
                self.send_error(404)
                return
            with open(file, "rb") as f:
                body, kind = f.read(), "application/octet-stream"
        self.send_response(200)
        self.send_header("Content-Type", kind)
        if "gzip" in self.headers.get("Accept-Encoding", ""):
            body = gzip.compress(body)
            self.send_header("Content-Encoding", "gzip")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        self.answer(urllib.parse.parse_qs(urllib.parse.urlsplit(self.path).query))

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        fields = urllib.parse.parse_qs(urllib.parse.urlsplit(self.path).query)
        fields.update(urllib.parse.parse_qs(self.rfile.read(length).decode("utf-8")))
        self.answer(fields)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 80
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
