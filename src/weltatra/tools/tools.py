# -*- coding: utf-8 -*-
"""工具: CFPaint, CFLayerMatch, CFRefLine, CFMoveArray, CFEdgeEdit, CFRepair, CFPurge。"""
import System
import rhinoscriptsyntax as rs

from weltatra.core import ask, config, element, geom
from weltatra.core.element import builder


def paint():
    objs = ask.picks("选择要赋材质的对象, 回车结束")
    library = config.get("materials")
    name = ask.text("材质名称 (" + ", ".join(sorted(library)) + ")", sorted(library)[0])
    if name not in library:
        raise ask.Cancel("材质库中没有 " + name)
    for obj in objs:
        rs.ObjectColor(obj, library[name])
        rs.MaterialName(rs.AddMaterialToObject(obj), name)
    print("[WeltaTra] %d 个对象已赋材质 %s" % (len(objs), name))


def layer_match():
    layer = rs.ObjectLayer(ask.pick("选择源对象"))
    targets = ask.picks("选择目标对象, 回车结束")
    for obj in targets:
        rs.ObjectLayer(obj, layer)
    print("[WeltaTra] %d 个对象移到图层 %s" % (len(targets), layer))


@builder("refline")
def refline_shapes(p):
    return [("line", [p["start"], p["end"]])]


def ref_line():
    a = ask.point("起点")
    b = ask.point("终点")
    shift = geom.mul(geom.flat(a, b)[1], ask.number("偏移距离 (正值向左)", 0.0))
    element.draw("refline", {"start": geom.add(a, shift), "end": geom.add(b, shift)})


def _moved(value, vector):
    """参数中的每个点 (三个数的列表) 移动 vector。"""
    if isinstance(value, dict):
        return dict((k, _moved(v, vector)) for k, v in value.items())
    if isinstance(value, list):
        if len(value) == 3 and all(isinstance(v, (int, float)) for v in value):
            return geom.add(value, vector)
        return [_moved(v, vector) for v in value]
    return value


def _copy(item, vector):
    """构件移动 vector 后的副本, 新 id; 墙上的门窗随墙复制。"""
    eid, kind, p = item
    p = _moved(p, vector)
    links = []
    for o in p.get("openings", []):
        door = o.get("id") and element.find(o["id"])
        if door:
            o["id"] = str(System.Guid.NewGuid())
            links.append((door, o["id"]))
    copy = element.build(kind, p)
    for door, did in links:
        element.build(door[1], dict(door[2], wall=copy), did)


def move_array():
    objs = ask.picks("选择要阵列的对象, 回车结束")
    base = ask.point("基点")
    vector = geom.sub(ask.point("目标点"), base)
    count = ask.integer("份数", 1)
    done = set()
    for obj in objs:
        item = element.read(obj)
        if item and (item[0] in done or item[1] in ("door", "window")):
            continue  # 门窗随其墙复制
        for i in range(1, count + 1):
            if item:
                _copy(item, geom.mul(vector, i))
            else:
                rs.CopyObject(obj, geom.mul(vector, i))
        if item:
            done.add(item[0])
    print("[WeltaTra] 已复制 %d 份" % count)


def edge_edit():
    eid, kind, p = element.pick(["slab", "space"])
    o = p["outline"]
    near = ask.point("靠近要移动的边的点")
    distance = ask.number("移动距离 (正值向外)", 0.0)
    i = min(range(len(o)), key=lambda k: geom.closest([o[k], o[(k + 1) % len(o)]], near)[0])
    a, b = o[i], o[(i + 1) % len(o)]
    outward = geom.mul(geom.flat(a, b)[1], -1 if geom.area_vector(o)[2] > 0 else 1)
    o[i], o[(i + 1) % len(o)] = geom.add(a, geom.mul(outward, distance)), geom.add(b, geom.mul(outward, distance))
    element.rebuild(eid, kind, p)
    print("[WeltaTra] 第 %d 条边已移动 %g" % (i + 1, distance))


def repair():
    found, bad = {}, []
    for obj in rs.AllObjects():
        try:
            item = element.read(obj)
        except ValueError:
            bad.append(str(obj))
            continue
        if item:
            found[item[0]] = item
    for item in found.values():
        element.rebuild(*item)
    for obj in bad:
        print("[WeltaTra] 参数无法读取: " + obj)
    print("[WeltaTra] 已重建 %d 个构件, %d 个对象参数无法读取" % (len(found), len(bad)))


def purge():
    current = rs.CurrentLayer()
    empty = [n for n in rs.LayerNames() if n != current and rs.IsLayerEmpty(n)]
    for name in empty:
        rs.DeleteLayer(name)
    print("[WeltaTra] 已删除 %d 个空图层" % len(empty))
