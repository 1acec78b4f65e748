# -*- coding: utf-8 -*-
"""结构: CFColumnDraw/Edit, CFBeamDraw/Edit, CFSlabDraw/Edit, CFRoofDraw/Edit。"""
import math

from weltatra.core import ask, config, element, geom
from weltatra.core.element import builder


def _plan(p):
    return [p[0], p[1], 0.0]


@builder("column")
def column_shapes(p):
    x, y, z = p["center"]
    w, d = p["width"] / 2.0, p["depth"] / 2.0
    profile = [[x - w, y - d, z], [x + w, y - d, z], [x + w, y + d, z], [x - w, y + d, z]]
    return [geom.solid(profile, 0.0, p["height"])]


def column_draw():
    cfg = config.load()
    for c in ask.points("柱中心点, 回车结束", 1):
        element.draw("column", {"center": c, "width": cfg["column_width"],
                                "depth": cfg["column_depth"], "height": cfg["column_height"]})


def column_edit():
    element.edit("column", [("width", "柱宽"), ("depth", "柱深"), ("height", "柱高")])


@builder("beam")
def beam_shapes(p):
    profile = geom.band(_plan(p["start"]), _plan(p["end"]), p["width"] / 2.0)
    return [geom.solid(profile, p["top"] - p["depth"], p["top"])]


def beam_draw():
    a = ask.point("梁起点")
    b = ask.point("梁终点")
    cfg = config.load()
    element.draw("beam", {"start": a, "end": b, "width": cfg["beam_width"],
                          "depth": cfg["beam_depth"], "top": cfg["beam_top"]})


def beam_edit():
    element.edit("beam", [("width", "梁宽"), ("depth", "梁高"), ("top", "梁顶标高")])


@builder("slab")
def slab_shapes(p):
    return [geom.solid([_plan(q) for q in p["outline"]], p["top"] - p["thickness"], p["top"])]


def slab_draw():
    outline = ask.points("楼板轮廓点, 回车结束", 3)
    cfg = config.load()
    element.draw("slab", {"outline": outline, "thickness": cfg["slab_thickness"], "top": cfg["slab_top"]})


def slab_edit():
    element.edit("slab", [("thickness", "板厚"), ("top", "板顶标高")])


@builder("roof")
def roof_shapes(p):
    """双坡屋顶: 屋脊沿长边, 檐口在 base, 脊高 = 短边一半 x tan(坡度)。"""
    (x0, x1), (y0, y1) = sorted([p["corner1"][0], p["corner2"][0]]), sorted([p["corner1"][1], p["corner2"][1]])
    z, slope = p["base"], math.tan(math.radians(p["slope"]))
    if x1 - x0 >= y1 - y0:
        gable = [[x0, y0, z], [x0, y1, z], [x0, (y0 + y1) / 2.0, z + (y1 - y0) / 2.0 * slope]]
        return [geom.prism(gable, [x1 - x0, 0.0, 0.0])]
    gable = [[x0, y0, z], [x1, y0, z], [(x0 + x1) / 2.0, y0, z + (x1 - x0) / 2.0 * slope]]
    return [geom.prism(gable, [0.0, y1 - y0, 0.0])]


def roof_draw():
    a = ask.point("屋顶一角")
    b = ask.point("对角")
    cfg = config.load()
    element.draw("roof", {"corner1": a, "corner2": b, "slope": cfg["roof_slope"], "base": cfg["roof_base"]})


def roof_edit():
    element.edit("roof", [("slope", "坡度 (度)"), ("base", "檐口标高")])
