# -*- coding: utf-8 -*-
"""文档: CFSchedule, CFSpaceCreate, CFSection, CFInfo。长度 m, 面积 m²。"""
import json

import System
import rhinoscriptsyntax as rs

from weltatra.core import ask, config, element, geom, layers
from weltatra.core.element import builder

LINEAR = ("wall", "beam", "railing", "curtain")
AREAL = ("slab", "space")


def fmt(value):
    return ("%.2f" % value).rstrip("0").rstrip(".")


def length_of(p):
    """沿路径或起终点的长度 (mm), 无此二者时为 None。"""
    path = p.get("path") or ("start" in p and [p["start"], p["end"]])
    return geom.path_length(path) if path else None


@builder("space")
def space_shapes(p):
    o = p["outline"]
    label = "%s %s m²" % (p["name"], fmt(geom.area(o) / 1e6))
    return [("polyline", o + [o[0]]), ("text", label, geom.centre(o))]


def space_create():
    outline = ask.points("空间边界点, 回车结束", 3)
    element.draw("space", {"outline": outline, "name": ask.text("空间名称", "房间")})


@builder("section")
def section_shapes(p):
    return [("clip", p["start"], p["end"], p["height"]), ("text", p["label"], p["start"])]


def section():
    a = ask.point("剖切线起点")
    b = ask.point("剖切线终点")
    n = len([1 for item in element.elements() if item[1] == "section"]) + 1
    element.draw("section", {"start": a, "end": b, "height": config.get("wall_height"), "label": "剖面 %d" % n})


def schedule():
    rows, sizes = {}, {}
    for eid, kind, p in element.elements():
        row = rows.setdefault(kind, [0, 0.0, 0.0])
        row[0] += 1
        if kind in LINEAR:
            row[1] += length_of(p) / 1000.0
        if kind in AREAL:
            row[2] += geom.area(p["outline"]) / 1e6
        if kind in ("door", "window"):
            size = (layers.name(kind), "%s x %s" % (fmt(p["width"]), fmt(p["height"])))
            sizes[size] = sizes.get(size, 0) + 1
    lines = ["类型,数量,长度(m),面积(m²)"]
    for kind in sorted(rows):
        count, length, area = rows[kind]
        lines.append("%s,%d,%s,%s" % (layers.name(kind), count, fmt(length) if kind in LINEAR else "",
                                      fmt(area) if kind in AREAL else ""))
    lines += ["%s %s,%d,," % (name, size, n) for (name, size), n in sorted(sizes.items())]
    print("[WeltaTra] 构件统计:\n" + "\n".join(lines))
    path = rs.SaveFileName("保存统计表 (CSV)", "CSV (*.csv)|*.csv")
    if path:
        System.IO.File.WriteAllText(path, "\n".join(lines) + "\n", System.Text.UTF8Encoding(True))
        print("[WeltaTra] 统计表已保存: " + path)


def info():
    item = element.read(ask.pick("选择对象"))
    if not item:
        raise ask.Cancel("所选对象不是 WeltaTra 构件")
    eid, kind, p = item
    print("[WeltaTra] %s (%s) id %s" % (layers.name(kind), kind, eid))
    print("[WeltaTra] 参数: " + json.dumps(p))
    figures, length = [], length_of(p)
    if length is not None:
        figures.append("长度 %s m" % fmt(length / 1000.0))
    if kind in AREAL:
        figures.append("面积 %s m²" % fmt(geom.area(p["outline"]) / 1e6))
    volume = geom.volume(element.BUILDERS[kind](p))
    if volume:
        figures.append("体积 %s m³" % fmt(volume / 1e9))
    if figures:
        print("[WeltaTra] " + ", ".join(figures))
