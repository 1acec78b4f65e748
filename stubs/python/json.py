# -*- coding: utf-8 -*-
# Stand-in for the json module of the Python library that Rhino ships (the IronPython package
# used here has no library): dumps and loads, as WeltaTra calls them.
import re

_TOKEN = re.compile(r'\s*(?:([\[\]{}:,])|"((?:[^"\\]|\\.)*)"|(-?\d+(?:\.\d+)?(?:[eE][-+]?\d+)?)|(true|false|null))')
_ESCAPES = {"n": "\n", "t": "\t", "r": "\r", "b": "\b", "f": "\f"}


def dumps(obj):
    if obj is None or obj is True or obj is False:
        return {None: "null", True: "true", False: "false"}[obj]
    if isinstance(obj, (int, float)):
        return repr(obj)
    if isinstance(obj, str):
        text = obj.replace("\\", "\\\\").replace('"', '\\"')
        return '"' + re.sub(r"[\x00-\x1f]", lambda m: "\\u%04x" % ord(m.group()), text) + '"'
    if isinstance(obj, dict):
        return "{" + ", ".join(dumps(str(k)) + ": " + dumps(obj[k]) for k in sorted(obj)) + "}"
    return "[" + ", ".join(dumps(v) for v in obj) + "]"


def _unescape(text):
    def one(m):
        c = m.group(1)
        return chr(int(c[1:], 16)) if len(c) > 1 else _ESCAPES.get(c, c)
    return re.sub(r"\\(u[0-9a-fA-F]{4}|.)", one, text)


def loads(text):
    pos = [0]

    def token():
        m = _TOKEN.match(text, pos[0])
        if not m or m.end() == pos[0]:
            raise ValueError("JSON 格式错误, 位置 %d" % pos[0])
        pos[0] = m.end()
        return m

    def value(m):
        punct, string, number, word = m.groups()
        if string is not None:
            return _unescape(string)
        if number is not None:
            return float(number) if re.search("[.eE]", number) else int(number)
        if word is not None:
            return {"true": True, "false": False, "null": None}[word]
        close = {"[": "]", "{": "}"}.get(punct)
        if close is None:
            raise ValueError("JSON 格式错误, 位置 %d" % pos[0])
        out = [] if close == "]" else {}
        m = token()
        while m.group(1) != close:
            if close == "]":
                out.append(value(m))
            else:
                key = value(m)
                token()
                out[key] = value(token())
            m = token()
            if m.group(1) == ",":
                m = token()
        return out

    result = value(token())
    if text[pos[0]:].strip():
        raise ValueError("JSON 之后还有多余内容")
    return result
