#!/usr/bin/env python3
"""Stand-in for the add-in's outside services, on 127.0.0.1 (port: first argument, 8765 by default).

/wp-json/serial/validation?serial_number=...  the licence validation service; it always refuses.
/define?word=WORD  the dictionary: the word's WordNet senses (`wn WORD -over`, Debian's wordnet)
                   as [{"partOfSpeech": ..., "definition": ...}], 404 for a word WordNet lacks.
"""
import json
import re
import subprocess
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse


def senses(word):
    out = subprocess.run(["wn", word, "-over"], capture_output=True, text=True).stdout
    found, part = [], None
    for line in out.splitlines():
        heading = re.match(r"Overview of (\w+) ", line)
        if heading:
            part = heading.group(1)
        sense = re.match(r"\d+\. (?:\(\d+\) )?.*? -- \((.*)\)$", line)
        if sense and part:
            found.append({"partOfSpeech": part, "definition": sense.group(1)})
    return found


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = parse_qs(url.query)
        if url.path == "/wp-json/serial/validation":
            self.answer(200, {"status": 0, "message": "invalid"})
        elif url.path == "/define" and query.get("word"):
            found = senses(query["word"][0].strip())
            self.answer(200 if found else 404, found)
        else:
            self.answer(404, {})

    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
