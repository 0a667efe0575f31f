#!/usr/bin/env python3
"""Stand-in for the three web services that CurrencyX calls by fixed URLs.

It listens on 127.0.0.1 as an HTTP proxy; the program reaches it through
`http_proxy`, so the URLs in the code stay as they are. It answers:
  http://hq.sinajs.cn/list=A,B     the quote service: one line a symbol,
      var hq_str_SYM="time,0,0,0,0,0,0,0,PRICE,SYM";  PRICE from the rates file,
      read on each request; var hq_str_SYM=""; for a symbol without a rate.
  http://updates.example/View?...  the update service: the version-info file.
  http://www.google.com/ig/api?    the connectivity check: 200, empty body.
Anything else: 404.

Usage: server.py [--port N] [--rates FILE] [--version-info FILE]
It prints the port it listens on as its first line (port 0 takes a free one).
"""
import argparse
import os
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))


def read_rates(path):
    rates = {}
    with open(path, encoding="utf-8") as f:
        for line in f:
            if "=" in line:
                sym, price = line.split("=", 1)
                rates[sym.strip().upper()] = price.strip()
    return rates


def quotes(symbols, rates):
    now = time.strftime("%H:%M:%S")
    lines = []
    for sym in symbols:
        price = rates.get(sym.upper())
        fields = ",".join([now] + ["0"] * 7 + [price, sym]) if price else ""
        lines.append('var hq_str_%s="%s";\n' % (sym, fields))
    return "".join(lines)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.hostname == "hq.sinajs.cn" and url.path.startswith("/list="):
            symbols = [s for s in url.path[6:].split(",") if s]
            body = quotes(symbols, read_rates(self.server.rates))
        elif url.hostname == "updates.example" and url.path == "/View":
            with open(self.server.version_info, encoding="utf-8") as f:
                body = f.read()
        elif url.hostname == "www.google.com" and url.path == "/ig/api":
            body = ""
        else:
            self.send_error(404)
            return
        data = body.encode("iso-8859-1")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--rates", default=os.path.join(HERE, "rates.txt"))
    parser.add_argument("--version-info", default=os.path.join(HERE, "version-info.txt"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.rates = args.rates
    server.version_info = args.version_info
    print(server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
