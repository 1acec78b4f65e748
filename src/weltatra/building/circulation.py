# -*- coding: utf-8 -*-
"""栏杆、楼梯、幕墙: CFRailingDraw/Edit, CFStairDraw/Edit, CFCurtainDraw/Edit。"""
import math

from weltatra.building import walls
from weltatra.core import ask, config, element, geom
from weltatra.core.element import builder

GLASS, MULLION_WIDTH, MULLION_DEPTH = 20.0, 50.0, 150.0


@builder("railing")
def railing_shapes(p):
    return walls.pieces(p["path"], p["width"], p["height"], [])


def railing_draw():
    path = ask.points("栏杆路径上的点, 回车结束", 2)
    cfg = config.load()
    element.draw("railing", {"path": path, "width": cfg["railing_width"], "height": cfg["railing_height"]})


def railing_edit():
    element.edit("railing", [("height", "栏杆高"), ("width", "栏杆宽")])


@builder("stair")
def stair_shapes(p):
    """直跑楼梯: n = round(高 / 踏步高) 级, 每级深 run/n, 比上一级高 高/n。"""
    a, b = p["start"], p["end"]
    d = geom.flat(a, b)[0]
    run = geom.dot(geom.sub(b, a), d)
    n = max(1, int(math.floor(p["height"] / p["riser"] + 0.5)))
    return [geom.solid(geom.band(geom.add(a, geom.mul(d, run * i / n)), geom.add(a, geom.mul(d, run * (i + 1) / n)),
                                 p["width"] / 2.0), 0.0, p["height"] * (i + 1) / n) for i in range(n)]


def stair_draw():
    a = ask.point("梯段起点")
    b = ask.point("梯段终点")
    cfg = config.load()
    element.draw("stair", {"start": a, "end": b, "width": cfg["stair_width"],
                           "height": cfg["stair_height"], "riser": cfg["stair_riser"]})


def stair_edit():
    element.edit("stair", [("width", "梯宽"), ("height", "梯高")])


@builder("curtain")
def curtain_shapes(p):
    """幕墙: 沿线的玻璃板, 两端及每隔 spacing 一根竖梃。"""
    a, b, h = p["start"], p["end"], p["height"]
    d = geom.flat(a, b)[0]
    run = geom.dot(geom.sub(b, a), d)
    marks = [k * p["spacing"] for k in range(int(math.ceil(run / p["spacing"] - 1e-9)))] + [run]
    shapes = [geom.solid(geom.band(a, geom.add(a, geom.mul(d, run)), GLASS / 2.0), 0.0, h)]
    for u in marks:
        c0 = geom.add(a, geom.mul(d, u - MULLION_WIDTH / 2.0))
        c1 = geom.add(a, geom.mul(d, u + MULLION_WIDTH / 2.0))
        shapes.append(geom.solid(geom.band(c0, c1, MULLION_DEPTH / 2.0), 0.0, h))
    return shapes


def curtain_draw():
    a = ask.point("幕墙起点")
    b = ask.point("幕墙终点")
    cfg = config.load()
    element.draw("curtain", {"start": a, "end": b, "height": cfg["curtain_height"], "spacing": cfg["curtain_spacing"]})


def curtain_edit():
    element.edit("curtain", [("height", "幕墙高"), ("spacing", "竖梃间距")])
