# -*- coding: utf-8 -*-
"""门窗: CFDoorDraw, CFDoorEdit, CFWindowDraw, CFWindowEdit, CFDoorCurve, CFWindowCurve,
CFPrecisionWindow。门窗参数记其墙与位置, 墙上同 id 的洞口随门窗一起改变。"""
import System
import rhinoscriptsyntax as rs

from weltatra.building import walls
from weltatra.core import ask, config, element, geom
from weltatra.core.element import builder

LEAF = {"door": 50.0, "window": 20.0}


def leaf(p, thickness):
    """洞口中的门扇或窗扇, 居于墙的中线上。"""
    wall = element.find(p["wall"])
    if not wall:
        raise ValueError("找不到门窗所在的墙 " + p["wall"])
    path = wall[2]["path"]
    i, u = geom.locate(path, p["at"])
    d = geom.flat(path[i], path[i + 1])[0]
    c0 = geom.add(path[i], geom.mul(d, u - p["width"] / 2.0))
    c1 = geom.add(path[i], geom.mul(d, u + p["width"] / 2.0))
    return [geom.solid(geom.band(c0, c1, thickness / 2.0), p["sill"], p["sill"] + p["height"])]


@builder("door")
def door_shapes(p):
    return leaf(p, LEAF["door"])


@builder("window")
def window_shapes(p):
    return leaf(p, LEAF["window"])


def _opening(did, p):
    return {"id": did, "at": p["at"], "width": p["width"], "height": p["height"], "sill": p["sill"]}


def place(kind, eid, wall, at, width, height, sill):
    did = str(System.Guid.NewGuid())
    p = {"wall": eid, "at": at, "width": width, "height": height, "sill": sill}
    walls.set_opening(eid, wall, _opening(did, p))
    element.draw(kind, p, did)


def door_draw():
    eid, wall, at = walls.pick_place()
    cfg = config.load()
    place("door", eid, wall, at, cfg["door_width"], cfg["door_height"], 0.0)


def window_draw():
    eid, wall, at = walls.pick_place()
    cfg = config.load()
    place("window", eid, wall, at, cfg["window_width"], cfg["window_height"], cfg["window_sill"])


def _edit(kind, fields):
    did, p = element.edit(kind, fields)
    wall = element.find(p["wall"])
    walls.set_opening(wall[0], wall[2], _opening(did, p))


def door_edit():
    _edit("door", [("width", "门宽"), ("height", "门高")])


def window_edit():
    _edit("window", [("width", "窗宽"), ("height", "窗高"), ("sill", "窗台高")])


def _by_curve(kind):
    eid, k, wall = element.pick(["wall"])
    curve = ask.pick("选择墙面上的曲线")
    if not rs.IsCurve(curve):
        raise ask.Cancel("所选对象不是曲线")
    pts = [[q[0], q[1], q[2]] for q in rs.CurvePoints(curve)]
    along = [geom.project(wall["path"], q) for q in pts]
    ups = [q[2] - wall["path"][0][2] for q in pts]
    place(kind, eid, wall, (min(along) + max(along)) / 2.0, max(along) - min(along), max(ups) - min(ups), min(ups))


def door_curve():
    _by_curve("door")


def window_curve():
    _by_curve("window")


def precision_window():
    eid, k, wall = element.pick(["wall"])
    total = geom.path_length(wall["path"])
    start = ask.number("窗边距墙起点的距离", 0.0)
    if not 0 <= start <= total:
        raise ask.Cancel("距离超出墙长 %g" % total)
    cfg = config.load()
    width = ask.number("窗宽", cfg["window_width"])
    height = ask.number("窗高", cfg["window_height"])
    sill = ask.number("窗台高", cfg["window_sill"])
    place("window", eid, wall, start + width / 2.0, width, height, sill)
