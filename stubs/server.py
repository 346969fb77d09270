#!/usr/bin/env python3
"""Stand-in for the servers and sites the program talks to, answering every host as one local HTTP proxy
(http_proxy / https_proxy point at it; https through CONNECT with a certificate made at start).

- task servers (any host): GET .../ClientSpider/get* hands out the tasks queued for that host, path and type;
  POST .../ClientSpider/finish* keeps each reported result (form field result, JSON).
- update server: .../application/checkTBKCLientVersion answers needUpdate against latest_version; no answer without one.
- help copy: .../TXMZonghengController/helpCopy answers isOk for the sids in help_sids.
- s.taobao.com/search, s.m.taobao.com/h5, acs.m.taobao.com mobile search API, mobile.yangkeduo.com search and
  goods pages: all search the catalogue (stubs/catalogue.json) by keyword, pageSize items a page.
Control, on any host: POST /_stub/tasks/<path>[?type=N] (JSON array), GET /_stub/results/<path>, POST /_stub/config
(JSON: latest_version, help_sids, files {path: text}, catalogue, overload), GET /_stub/requests, POST /_stub/reset.
Usage: server.py PORT
"""
import hashlib, html, json, os, secrets, ssl, subprocess, sys, tempfile, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from socketserver import _SocketWriter
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
lock = threading.Lock()
state = {}


def reset():
    with open(os.path.join(HERE, "catalogue.json"), encoding="utf-8") as f:
        catalogue = json.load(f)
    state.clear()
    state.update(tasks={}, results={}, requests=[], tokens=set(),
                 config={"latest_version": None, "help_sids": [], "files": {}, "catalogue": catalogue, "overload": False})


def search(keyword, page):
    """The catalogue's items whose title holds keyword, on 1-based page; and the page count."""
    cat = state["config"]["catalogue"]
    size = cat["pageSize"]
    items = [i for i in cat["items"] if keyword.lower() in i["raw_title"].lower()]
    return items[(page - 1) * size:page * size], max(1, -(-len(items) // size))


def version(v):
    return [int(x) for x in v.split(".") if x.isdigit()]


PC_PAGE = """<html><head><meta charset="utf-8"><script>g_page_config = %s;</script></head>
<body><div id="list"></div><div id="pager"></div><script>
function render() {
  var d = g_page_config, html = '';
  d.mods.itemlist.data.auctions.forEach(function (a) { html += '<div class="item"><img src="' + a.pic_url + '">' + a.raw_title + '</div>'; });
  document.getElementById('list').innerHTML = html;
  var p = d.mods.pager.data;
  document.getElementById('pager').innerHTML = p.currentPage < p.totalPage ? '<a class="J_Ajax" title="下一页" href="javascript:;">下一页</a>' : '';
  var next = document.querySelector('a.J_Ajax');
  if (next) next.onclick = function () {
    fetch('/search?ajax=true&q=' + encodeURIComponent(d.q) + '&s=' + p.currentPage * p.pageSize)
      .then(function (r) { return r.json(); }).then(function (c) { g_page_config = c; render(); });
  };
}
render();
</script></body></html>"""


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    scheme = "http"

    def log_message(self, *args):
        pass

    def do_CONNECT(self):
        self.send_response(200, "Connection Established")
        self.end_headers()
        self.connection = context.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb")
        self.wfile = _SocketWriter(self.connection)
        self.scheme = "https"

    def do_GET(self):
        self.handle_any(b"")

    def do_POST(self):
        self.handle_any(self.rfile.read(int(self.headers.get("Content-Length") or 0)))

    def reply(self, body, status=200, content_type="text/plain; charset=utf-8", headers=()):
        data = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        for h in headers:
            self.send_header(*h)
        self.end_headers()
        self.wfile.write(data)

    def reply_json(self, obj):
        self.reply(json.dumps(obj, ensure_ascii=False), content_type="application/json; charset=utf-8")

    def handle_any(self, body):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        path = url.path
        query = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        with lock:
            if not path.startswith("/_stub/"):
                state["requests"].append(f"{self.scheme}://{host}{self.path if self.scheme == 'https' else path}")
            try:
                self.route(host, path, query, body)
            except (ValueError, KeyError) as e:
                self.reply(str(e), 400)

    def route(self, host, path, query, body):
        config = state["config"]
        queue = path + (f'?type={query["type"]}' if "type" in query else "")  # one queue per path and task type
        if path.startswith("/_stub/tasks/"):
            state["tasks"].setdefault((host, queue[12:]), []).extend(json.loads(body))
            return self.reply_json({"isOk": True})
        if path.startswith("/_stub/results/"):
            return self.reply_json(state["results"].get((host, path[14:]), []))
        if path == "/_stub/config":
            config.update(json.loads(body))
            return self.reply_json({"isOk": True})
        if path == "/_stub/requests":
            return self.reply_json(state["requests"])
        if path == "/_stub/reset":
            reset()
            return self.reply_json({"isOk": True})
        if path in config["files"]:
            return self.reply(config["files"][path], content_type="text/html; charset=utf-8")
        if "/ClientSpider/get" in path:
            tasks = state["tasks"].pop((host, queue), [])
            return self.reply_json({"isOk": True, "res": tasks})
        if "/ClientSpider/finish" in path:
            result = parse_qs(body.decode("utf-8"))["result"][0]
            state["results"].setdefault((host, path), []).append(json.loads(result))
            return self.reply_json({"isOk": True})
        if path.endswith("/application/checkTBKCLientVersion") and config["latest_version"]:
            return self.reply_json({"needUpdate": version(query["version"]) < version(config["latest_version"])})
        if path.endswith("/TXMZonghengController/helpCopy"):
            return self.reply_json({"isOk": query.get("sid") in config["help_sids"]})
        if host == "s.taobao.com" and path == "/search":
            return self.taobao_pc(query)
        if host == "s.m.taobao.com" and path == "/h5":
            token = secrets.token_hex(16)
            state["tokens"].add(token)
            return self.reply("<html><body>h5 search</body></html>", content_type="text/html; charset=utf-8",
                              headers=[("Set-Cookie", f"_m_h5_tk={token}_{secrets.randbelow(10 ** 13)}; Domain=.taobao.com; Path=/")])
        if host == "acs.m.taobao.com" and path == "/h5/mtop.taobao.wsearch.h5search/1.0/":
            return self.taobao_api(query)
        if host == "mobile.yangkeduo.com" and path == "/search_result.html":
            items, _ = search(query.get("search_key", ""), 1)
            goods = "".join(f'<li class="goods" data-goods-id="{html.escape(i["nid"])}" data-ad="{i["p4p"]}">'
                            f'<a href="/goods.html?goods_id={html.escape(i["nid"])}">{html.escape(i["raw_title"])}</a></li>' for i in items)
            return self.reply(f'<html><body><ul>{goods}</ul></body></html>', content_type="text/html; charset=utf-8")
        if host == "mobile.yangkeduo.com" and path == "/goods.html":
            for i in config["catalogue"]["items"]:
                if i["nid"] == query.get("goods_id"):
                    return self.reply(f'<html><body><h1>{html.escape(i["raw_title"])}</h1><span class="price">{i["view_price"]}</span></body></html>',
                                      content_type="text/html; charset=utf-8")
        self.reply("not found", 404)

    def taobao_pc(self, query):
        size = state["config"]["catalogue"]["pageSize"]
        page = int(query.get("s") or 0) // size + 1
        items, total = search(query.get("q", ""), page)
        config = {"q": query.get("q", ""), "mods": {"itemlist": {"data": {"auctions": items}},
                                                    "pager": {"data": {"currentPage": page, "totalPage": total, "pageSize": size}}}}
        if query.get("ajax") == "true":
            return self.reply_json(config)
        self.reply(PC_PAGE % json.dumps(config, ensure_ascii=False), content_type="text/html; charset=utf-8")

    def taobao_api(self, query):
        cookies = dict(c.strip().split("=", 1) for c in self.headers.get("Cookie", "").split(";") if "=" in c)
        token = cookies.get("_m_h5_tk", "").split("_")[0]
        sign = hashlib.md5(f'{token}&{query["t"]}&{query["appKey"]}&{query["data"]}'.encode("utf-8")).hexdigest()
        if state["config"]["overload"]:
            answer = {"ret": ["FAIL_SYS_TRAFFIC_LIMIT::哎哟喂,被挤爆啦,请稍后重试"], "data": {}}
        elif token not in state["tokens"] or sign != query["sign"]:
            answer = {"ret": ["FAIL_SYS_ILLEGAL_ACCESS::非法请求"], "data": {}}
        else:
            data = json.loads(query["data"])
            items, total = search(data["q"], int(data["page"]))
            answer = {"ret": ["SUCCESS::调用成功"], "data": {"totalPage": str(total), "listItem": [
                {"item_id": i["nid"], "isP4p": i["p4p"] == 1, "nick": i["nick"], "name": i["raw_title"],
                 "pic_path": i["pic_url"], "price": i["view_price"]} for i in items]}}
        self.reply("mtopjsonp1(" + json.dumps(answer, ensure_ascii=False) + ")")


if __name__ == "__main__":
    certdir = tempfile.mkdtemp()
    cert, key = os.path.join(certdir, "cert.pem"), os.path.join(certdir, "key.pem")
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2", "-subj", "/CN=stubs",
                    "-keyout", key, "-out", cert], check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    reset()
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.handle_error = lambda request, address: None  # chromium's own hosts refuse the stand-in certificate
    server.serve_forever()
