# -*- coding: utf-8 -*-
"""构件模型: 每个构件是一个或多个文档对象 (部件), 带用户文本 weltatra.id / weltatra.kind /
weltatra.params (重建所需的全部 JSON)。每种构件一个生成器, 由参数得出形体。"""
import json

import System
import rhinoscriptsyntax as rs

from weltatra.core import ask, geom, layers

ID, KIND, PARAMS = "weltatra.id", "weltatra.kind", "weltatra.params"
BUILDERS = {}


def builder(kind):
    def register(function):
        BUILDERS[kind] = function
        return function
    return register


def _draw(shape):
    if shape[0] == "prism":
        curve = rs.AddPolyline(shape[1] + [shape[1][0]])
        surface = rs.ExtrudeCurveStraight(curve, [0, 0, 0], shape[2])
        rs.CapPlanarHoles(surface)
        rs.DeleteObject(curve)
        return surface
    if shape[0] == "line":
        return rs.AddLine(shape[1][0], shape[1][1])
    if shape[0] == "polyline":
        return rs.AddPolyline(shape[1])
    if shape[0] == "text":
        return rs.AddText(shape[1], shape[2], 300)
    a, b = shape[1], shape[2]
    plane = rs.PlaneFromFrame(a, geom.unit(geom.sub(b, a)), [0, 0, 1])
    return rs.AddClippingPlane(plane, geom.length(geom.sub(b, a)), shape[3])


def build(kind, params, eid=None):
    """画出构件的部件并标记, 放在其标准图层上; 返回构件 id。"""
    eid = eid or str(System.Guid.NewGuid())
    layer = layers.ensure(kind)
    text = json.dumps(params)
    for part in [_draw(s) for s in BUILDERS[kind](params)]:
        rs.ObjectLayer(part, layer)
        rs.SetUserText(part, ID, eid)
        rs.SetUserText(part, KIND, kind)
        rs.SetUserText(part, PARAMS, text)
    return eid


def read(obj):
    """(id, kind, params); 不是构件时为 None, 参数无法读取时抛出 ValueError。"""
    eid = rs.GetUserText(obj, ID)
    if not eid:
        return None
    return eid, rs.GetUserText(obj, KIND), json.loads(rs.GetUserText(obj, PARAMS) or "")


def parts(eid):
    return [o for o in rs.AllObjects() if rs.GetUserText(o, ID) == eid]


def elements():
    """文档中每个参数可读的构件 (id, kind, params), 按文档顺序。"""
    found = {}
    for obj in rs.AllObjects():
        try:
            item = read(obj)
        except ValueError:
            continue
        if item and item[0] not in found:
            found[item[0]] = item
            yield item


def find(eid):
    for obj in parts(eid):
        try:
            return read(obj)
        except ValueError:
            continue
    return None


def rebuild(eid, kind, params):
    rs.DeleteObjects(parts(eid))
    build(kind, params, eid)


def pick(kinds, message=None):
    names = "/".join(layers.name(k) for k in kinds)
    item = read(ask.pick(message or "选择" + names))
    if not item or item[1] not in kinds:
        raise ask.Cancel("所选对象不是" + names)
    return item


def draw(kind, params, eid=None):
    eid = build(kind, params, eid)
    print("[WeltaTra] 已创建%s %s" % (layers.name(kind), eid))
    return eid


def edit(kind, fields):
    """选一个该种构件, 逐项询问尺寸 (当前值为缺省), 在同一 id 下重建。"""
    eid, kind, params = pick([kind])
    for key, label in fields:
        params[key] = ask.number(label, params[key])
    rebuild(eid, kind, params)
    print("[WeltaTra] 已更新%s %s" % (layers.name(kind), eid))
    return eid, params
