# -*- coding: utf-8 -*-
"""轴网与墙: CFAxisDraw, CFAxisEdit, CFWallDraw, CFWallFromGrid, CFWallEdit, CFWallOutline,
CFWallJoin, CFOpeningDraw。墙的洞口 (门窗的洞口带其 id) 存在墙的参数中。"""
import rhinoscriptsyntax as rs

from weltatra.core import ask, config, element, geom
from weltatra.core.element import builder


@builder("axis")
def axis_shapes(p):
    a, b = p["start"], p["end"]
    return [("line", [a, b]), ("text", p["label"], geom.add(b, geom.mul(geom.unit(geom.sub(b, a)), 500)))]


def axis_draw():
    a = ask.point("轴线起点")
    b = ask.point("轴线终点")
    used = [p["label"] for e, k, p in element.elements() if k == "axis"]
    n = 1
    while str(n) in used:
        n += 1
    element.draw("axis", {"start": a, "end": b, "label": ask.text("轴线编号", str(n))})


def axis_edit():
    eid, kind, p = element.pick(["axis"])
    p["label"] = ask.text("新编号", p["label"])
    element.rebuild(eid, kind, p)
    print("[WeltaTra] 轴线编号改为 " + p["label"])


def pieces(path, thickness, height, openings):
    """沿路径居中的墙身: 每段一个体, 转角斜接; 洞口处断开, 洞口上下留墙。"""
    lefts, rights = geom.offsets(path, thickness / 2.0)
    shapes, start = [], 0.0
    for i in range(len(path) - 1):
        a = path[i]
        seg = geom.length(geom.sub(path[i + 1], a))
        d, n = geom.flat(a, path[i + 1])
        cuts = [(o["at"] - start - o["width"] / 2.0, o["at"] - start + o["width"] / 2.0, o)
                for o in openings if geom.locate(path, o["at"])[0] == i]
        marks = sorted(set([0.0, seg] + [max(0.0, min(seg, u)) for c in cuts for u in c[:2]]))

        def side(u, ends, k):
            if u in (0.0, seg):
                return ends[i if u == 0.0 else i + 1]
            return geom.add(geom.add(a, geom.mul(d, u)), geom.mul(n, k))

        for u0, u1 in zip(marks, marks[1:]):
            half = thickness / 2.0
            profile = [side(u0, lefts, half), side(u1, lefts, half), side(u1, rights, -half), side(u0, rights, -half)]
            ranges = [(0.0, height)]
            for c0, c1, o in cuts:
                if c0 <= u0 and u1 <= c1:
                    ranges = [(0.0, o["sill"]), (o["sill"] + o["height"], height)]
            shapes += [geom.solid(profile, z0, z1) for z0, z1 in ranges if z1 > z0]
        start += seg
    return shapes


@builder("wall")
def wall_shapes(p):
    return pieces(p["path"], p["thickness"], p["height"], p["openings"])


def new_wall(path):
    cfg = config.load()
    return element.draw("wall", {"path": path, "thickness": cfg["wall_thickness"],
                                 "height": cfg["wall_height"], "openings": []})


def wall_draw():
    new_wall(ask.points("墙路径上的点, 回车结束", 2))


def picked(kind, message):
    """所选对象所属的该种构件, 每个一次, 按选择顺序。"""
    found = []
    for obj in ask.picks(message):
        item = element.read(obj)
        if item and item[1] == kind and item[0] not in [f[0] for f in found]:
            found.append(item)
    return found


def wall_from_grid():
    for eid, kind, p in picked("axis", "选择轴线, 回车结束"):
        new_wall([p["start"], p["end"]])


def wall_edit():
    element.edit("wall", [("thickness", "墙厚"), ("height", "墙高")])


def outline(p):
    lefts, rights = geom.offsets(p["path"], p["thickness"] / 2.0)
    return lefts + rights[::-1] + [lefts[0]]


def wall_outline():
    walls = picked("wall", "选择墙, 回车结束")
    for eid, kind, p in walls:
        rs.AddPolyline(outline(p))
    print("[WeltaTra] 已生成 %d 条墙轮廓线" % len(walls))


def set_opening(eid, p, opening):
    """把洞口放进墙的参数 (带 id 的替换同 id 的旧洞口) 并重建墙。"""
    p["openings"] = [o for o in p["openings"] if not opening.get("id") or o.get("id") != opening["id"]] + [opening]
    element.rebuild(eid, "wall", p)


def pick_place():
    eid, kind, p = element.pick(["wall"])
    return eid, p, geom.project(p["path"], ask.point("墙上的位置"))


def opening_draw():
    eid, p, at = pick_place()
    cfg = config.load()
    set_opening(eid, p, {"at": at, "width": cfg["opening_width"],
                         "height": cfg["opening_height"], "sill": cfg["opening_sill"]})
    print("[WeltaTra] 已在墙上开洞")


def wall_join():
    e1, kind, p1 = element.pick(["wall"], "选择第一段墙")
    e2, kind, p2 = element.pick(["wall"], "选择第二段墙")
    a, b = p1["path"], p2["path"]
    la, lb = geom.path_length(a), geom.path_length(b)
    oa, ob = p1["openings"], p2["openings"]
    flipped = [dict(o, at=lb - o["at"]) for o in ob]

    def shift(openings, by):
        return [dict(o, at=o["at"] + by) for o in openings]

    def same(p, q):
        return geom.length(geom.sub(p, q)) < 1e-6

    if e1 == e2:
        raise ask.Cancel("请选择两段不同的墙")
    if same(a[-1], b[0]):
        path, openings = a + b[1:], oa + shift(ob, la)
    elif same(a[-1], b[-1]):
        path, openings = a + b[::-1][1:], oa + shift(flipped, la)
    elif same(a[0], b[-1]):
        path, openings = b + a[1:], shift(oa, lb) + ob
    elif same(a[0], b[0]):
        path, openings = b[::-1] + a[1:], shift(oa, lb) + flipped
    else:
        raise ask.Cancel("两段墙没有公共端点, 无法连接")
    rs.DeleteObjects(element.parts(e2))
    p1["path"], p1["openings"] = path, openings
    element.rebuild(e1, "wall", p1)
    for o in openings:
        item = o.get("id") and element.find(o["id"])
        if item:
            item[2].update(wall=e1, at=o["at"])
            element.rebuild(item[0], item[1], item[2])
    print("[WeltaTra] 已连接为一段墙 " + e1)
