#!/usr/bin/env python3
"""Stands in for the services blog2blog talks to, which can't be reached here:
LiveJournal's XML-RPC interface (/interface/xmlrpc), WordPress's MetaWeblog API (/xmlrpc.php),
Google's ClientLogin sign-in (/accounts/ClientLogin) and Blogger's GData posts feeds
(/feeds/<blog>/posts/default). Journals are kept in memory for the accounts given.

    python3 stubs/blogserver.py --port 8080 --user name:password [--user other:secret ...]
"""
import argparse
import datetime
import hashlib
import http.server
import secrets
import threading
import urllib.parse
import xml.etree.ElementTree as ET
import xmlrpc.client

ATOM = "http://www.w3.org/2005/Atom"
OPENSEARCH = "http://a9.com/-/spec/opensearchrss/1.0/"
LJ_TIME = "%Y-%m-%d %H:%M:%S"

accounts = {}       # name: password
challenges = set()  # LiveJournal challenges handed out and not used yet
tokens = {}         # ClientLogin token: account
journals = {}       # LiveJournal account: {itemid: entry}
posts = {}          # WordPress account: {postid: post}
blogs = {}          # Blogger blog: {id: entry}
counter = [0]
lock = threading.Lock()


def next_id():
    counter[0] += 1
    return counter[0]


def md5hex(text):
    return hashlib.md5(text.encode("utf-8")).hexdigest()


class Fault(Exception):
    pass


# LiveJournal

def lj_user(args):
    challenge = args.get("auth_challenge")
    user = args.get("username")
    if challenge not in challenges:
        raise Fault("Invalid password")
    challenges.discard(challenge)
    if user not in accounts or args.get("auth_response") != md5hex(challenge + md5hex(accounts[user])):
        raise Fault("Invalid password")
    return journals.setdefault(user, {})


def lj_event(itemid, e):
    event = {"itemid": itemid, "eventtime": e["eventtime"], "event": e["event"], "props": e["props"]}
    if e["subject"]:
        event["subject"] = e["subject"]
    if e["security"] != "public":
        event["security"] = e["security"]
    return event


def lj_call(method, args):
    if method == "LJ.XMLRPC.getchallenge":
        challenge = secrets.token_hex(16)
        challenges.add(challenge)
        return {"challenge": challenge, "auth_scheme": "c0"}
    args = args[0]
    journal = lj_user(args)
    now = datetime.datetime.now().strftime(LJ_TIME)
    if method == "LJ.XMLRPC.syncitems":
        changed = sorted((e["mtime"], i) for i, e in journal.items() if e["mtime"] > args.get("lastsync", ""))
        items = [{"item": "L-%d" % i, "action": journal[i]["action"], "time": t} for t, i in changed[:100]]
        return {"syncitems": items, "count": len(items), "total": len(changed)}
    if method == "LJ.XMLRPC.getevents":
        if args["selecttype"] == "syncitems":
            chosen = [i for i, e in journal.items() if e["mtime"] > args.get("lastsync", "")]
        else:
            before = args.get("beforedate", "9999")
            chosen = sorted((i for i, e in journal.items() if e["eventtime"] < before),
                            key=lambda i: journal[i]["eventtime"], reverse=True)[:args.get("howmany", 20)]
        return {"events": [lj_event(i, journal[i]) for i in chosen]}
    if method == "LJ.XMLRPC.getdaycounts":
        days = {}
        for e in journal.values():
            days[e["eventtime"][:10]] = days.get(e["eventtime"][:10], 0) + 1
        return {"daycounts": [{"date": d, "count": n} for d, n in sorted(days.items())]}
    eventtime = "%04d-%02d-%02d %02d:%02d:00" % (args["year"], args["mon"], args["day"], args["hour"], args["min"])
    if method == "LJ.XMLRPC.postevent":
        props = args.get("props", {})
        if not props.get("opt_backdated") and any(e["eventtime"] > eventtime for e in journal.values()):
            raise Fault("You have an entry which was posted at a later date than this one; "
                        "use the backdate option to post it")
        itemid = next_id()
        journal[itemid] = {"eventtime": eventtime, "event": args["event"], "subject": args.get("subject", ""),
                           "security": args.get("security", "public"), "props": props, "mtime": now, "action": "create"}
        return {"itemid": itemid}
    if method == "LJ.XMLRPC.editevent":
        itemid = int(args["itemid"])
        if itemid not in journal:
            raise Fault("Can't edit post: entry not found")
        if args["event"] == "":
            del journal[itemid]
        else:
            journal[itemid].update(eventtime=eventtime, event=args["event"], subject=args.get("subject", ""),
                                   mtime=now, action="update")
        return {"itemid": itemid}
    raise Fault("Unknown method " + method)


# WordPress (MetaWeblog)

def wp_call(method, args):
    # each call names the blog or post first (blogger.deletePost: an application key, then the post)
    user, password = args[2:4] if method == "blogger.deletePost" else args[1:3]
    if accounts.get(user) != password:
        raise Fault("Bad login/pass combination.")
    blog = posts.setdefault(user, {})
    if method == "metaWeblog.getRecentPosts":
        newest = sorted(blog.values(), key=lambda p: p["dateCreated"], reverse=True)
        return newest[:args[3]] if args[3] > 0 else newest
    if method == "metaWeblog.newPost":
        post = dict(args[3], postid=str(next_id()))
        post.setdefault("dateCreated", datetime.datetime.now().replace(microsecond=0))
        blog[post["postid"]] = post
        return post["postid"]
    if method in ("metaWeblog.editPost", "metaWeblog.getPost", "blogger.deletePost"):
        postid = args[1] if method == "blogger.deletePost" else args[0]
        if postid not in blog:
            raise Fault("Invalid post ID.")
        if method == "metaWeblog.getPost":
            return blog[postid]
        if method == "blogger.deletePost":
            del blog[postid]
        else:
            blog[postid].update(args[3])
        return True
    if method == "metaWeblog.getCategories":
        names = sorted({c for p in blog.values() for c in p.get("categories", [])})
        return [{"description": c, "title": c} for c in names]
    if method == "blogger.getUsersBlogs":
        return [{"url": "/", "blogid": user, "blogName": user}]
    if method == "blogger.getUserInfo":
        return {"userid": user, "nickname": user, "url": "/", "email": user, "firstname": user, "lastname": ""}
    raise Fault("Unknown method " + method)


# Blogger (GData Atom feeds)

def atom_entry(href, e):
    entry = ET.Element("{%s}entry" % ATOM)
    ET.SubElement(entry, "{%s}id" % ATOM).text = href
    ET.SubElement(entry, "{%s}published" % ATOM).text = e["published"]
    ET.SubElement(entry, "{%s}updated" % ATOM).text = e["updated"]
    for term in e["categories"]:
        ET.SubElement(entry, "{%s}category" % ATOM, scheme="http://www.blogger.com/atom/ns#", term=term)
    ET.SubElement(entry, "{%s}title" % ATOM, type="text").text = e["title"]
    ET.SubElement(entry, "{%s}content" % ATOM, type="html").text = e["content"]
    ET.SubElement(entry, "{%s}link" % ATOM, rel="edit", type="application/atom+xml", href=href)
    return entry


class Handler(http.server.BaseHTTPRequestHandler):
    def answer(self, status, body, content_type="text/xml"):
        data = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length", 0)))

    def feed(self):
        """The blog's entries and the feed's address, or None after a refusal."""
        parts = urllib.parse.urlsplit(self.path).path.strip("/").split("/")
        if len(parts) < 4 or parts[0] != "feeds" or parts[2:4] != ["posts", "default"]:
            self.answer(404, "Not found", "text/plain")
            return None
        if self.headers.get("Authorization", "").replace("GoogleLogin auth=", "") not in tokens:
            self.answer(401, "Token invalid", "text/plain")
            return None
        return blogs.setdefault(parts[1], {}), "http://%s/feeds/%s/posts/default" % (self.headers["Host"], parts[1]), parts[4:]

    def do_POST(self):
        path = urllib.parse.urlsplit(self.path).path
        with lock:
            if path in ("/interface/xmlrpc", "/xmlrpc.php"):
                args, method = xmlrpc.client.loads(self.body(), use_builtin_types=True)
                try:
                    result = (lj_call if path == "/interface/xmlrpc" else wp_call)(method, args)
                    reply = xmlrpc.client.dumps((result,), methodresponse=True)
                except Fault as fault:
                    reply = xmlrpc.client.dumps(xmlrpc.client.Fault(1, str(fault)))
                return self.answer(200, reply)
            if path == "/accounts/ClientLogin":
                form = urllib.parse.parse_qs(self.body().decode("utf-8"))
                user = form.get("Email", [""])[0]
                if user not in accounts or accounts[user] != form.get("Passwd", [""])[0]:
                    return self.answer(403, "Error=BadAuthentication\n", "text/plain")
                token = secrets.token_hex(16)
                tokens[token] = user
                return self.answer(200, "SID=%s\nLSID=%s\nAuth=%s\n" % (token, token, token), "text/plain")
            found = self.feed()
            if found is None:
                return
            blog, url, _ = found
            try:
                posted = ET.fromstring(self.body())
            except ET.ParseError as error:
                return self.answer(400, "Bad entry: %s" % error, "text/plain")
            now = datetime.datetime.now(datetime.timezone.utc).isoformat(timespec="seconds")
            entry = {"title": posted.findtext("{%s}title" % ATOM, ""), "content": posted.findtext("{%s}content" % ATOM, ""),
                     "published": posted.findtext("{%s}published" % ATOM) or now, "updated": now,
                     "categories": [c.get("term") for c in posted.findall("{%s}category" % ATOM)]}
            itemid = str(next_id())
            blog[itemid] = entry
            self.answer(201, ET.tostring(atom_entry(url + "/" + itemid, entry)), "application/atom+xml")

    def do_GET(self):
        with lock:
            found = self.feed()
            if found is None:
                return
            blog, url, _ = found
            query = urllib.parse.parse_qs(urllib.parse.urlsplit(self.path).query)
            start = int(query.get("start-index", ["1"])[0])
            count = int(query.get("max-results", ["25"])[0])
            feed = ET.Element("{%s}feed" % ATOM)
            ET.SubElement(feed, "{%s}id" % ATOM).text = url
            ET.SubElement(feed, "{%s}title" % ATOM).text = url
            ET.SubElement(feed, "{%s}updated" % ATOM).text = datetime.datetime.now(datetime.timezone.utc).isoformat()
            ET.SubElement(feed, "{%s}totalResults" % OPENSEARCH).text = str(len(blog))
            ET.SubElement(feed, "{%s}startIndex" % OPENSEARCH).text = str(start)
            ET.SubElement(feed, "{%s}itemsPerPage" % OPENSEARCH).text = str(count)
            for itemid in list(blog)[start - 1:start - 1 + count]:
                feed.append(atom_entry(url + "/" + itemid, blog[itemid]))
            self.answer(200, ET.tostring(feed), "application/atom+xml")

    def do_DELETE(self):
        with lock:
            found = self.feed()
            if found is None:
                return
            blog, _, rest = found
            if not rest or blog.pop(rest[0], None) is None:
                return self.answer(404, "Not found", "text/plain")
            self.answer(200, "", "text/plain")

    def log_message(self, format, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--user", action="append", default=[], help="name:password, repeatable")
    options = parser.parse_args()
    for user in options.user:
        name, password = user.split(":", 1)
        accounts[name] = password
    ET.register_namespace("", ATOM)
    ET.register_namespace("openSearch", OPENSEARCH)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", options.port), Handler)
    print("blogserver listening on 127.0.0.1:%d" % options.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
