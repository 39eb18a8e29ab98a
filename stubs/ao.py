#!/usr/bin/env python3
# Stand-in for the AO's server: a queue of documents for each path; GET on an empty /Pull waits 20 s
# for one.
import queue
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

queues = {path: queue.Queue() for path in ('/Edi', '/Rpc', '/Pull')}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        queues[self.path].put(self.rfile.read(int(self.headers['Content-Length'])))
        self.answer(str(queues[self.path].qsize()).encode())

    def do_GET(self):
        try:
            self.answer(queues[self.path].get(timeout=20 if self.path == '/Pull' else 0))
        except queue.Empty:
            self.answer(b'')

    def answer(self, body):
        self.send_response(200)
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
