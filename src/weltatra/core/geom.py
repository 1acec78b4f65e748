# -*- coding: utf-8 -*-
"""点为 [x, y, z] (毫米); 形体为数据, 由 element 画出, 由 IFC 导出写出:
("prism", 闭合轮廓, 拉伸向量) ("line", [a, b]) ("polyline", 点) ("text", 文字, 点) ("clip", a, b, 高)。"""
import math


def add(a, b):
    return [a[0] + b[0], a[1] + b[1], a[2] + b[2]]


def sub(a, b):
    return [a[0] - b[0], a[1] - b[1], a[2] - b[2]]


def mul(a, k):
    return [a[0] * k, a[1] * k, a[2] * k]


def dot(a, b):
    return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]


def cross(a, b):
    return [a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0]]


def length(v):
    return math.sqrt(dot(v, v))


def unit(v):
    n = length(v)
    return mul(v, 1.0 / n) if n else [0.0, 0.0, 0.0]


def flat(a, b):
    """a 到 b 的平面方向 (单位向量) 及其左法线。"""
    d = unit([b[0] - a[0], b[1] - a[1], 0.0])
    return d, [-d[1], d[0], 0.0]


def path_length(path):
    return sum(length(sub(path[i + 1], path[i])) for i in range(len(path) - 1))


def locate(path, s):
    """路径上距起点 s 处所在的段 (i, 段内距离); 每段含起点不含终点, 末端归最后一段。"""
    start = 0.0
    for i in range(len(path) - 1):
        seg = length(sub(path[i + 1], path[i]))
        if s < start + seg or i == len(path) - 2:
            return i, s - start
        start += seg


def offsets(path, half):
    """路径两侧相距 half 的线的顶点, 转角处斜接: (左侧点, 右侧点)。"""
    lefts, rights = [], []
    for i, p in enumerate(path):
        normals = [flat(path[j], path[j + 1])[1] for j in (i - 1, i) if 0 <= j < len(path) - 1]
        m = unit(add(normals[0], normals[-1]))
        k = half / (dot(m, normals[0]) or 1.0)
        lefts.append(add(p, mul(m, k)))
        rights.append(sub(p, mul(m, k)))
    return lefts, rights


def closest(path, p):
    """(p 到路径的最近距离, 最近点距路径起点的长度)。"""
    best, start = None, 0.0
    for i in range(len(path) - 1):
        a, b = path[i], path[i + 1]
        seg = length(sub(b, a))
        u = max(0.0, min(seg, dot(sub(p, a), unit(sub(b, a)))))
        gap = length(sub(p, add(a, mul(unit(sub(b, a)), u))))
        if best is None or gap < best[0]:
            best = (gap, start + u)
        start += seg
    return best


def project(path, p):
    """p 在路径上最近点距路径起点的长度。"""
    return closest(path, p)[1]


def area_vector(poly):
    total = [0.0, 0.0, 0.0]
    for i in range(len(poly)):
        total = add(total, cross(poly[i], poly[(i + 1) % len(poly)]))
    return mul(total, 0.5)


def area(poly):
    """平面多边形的面积 (mm²)。"""
    return length(area_vector(poly))


def centre(poly):
    return mul([sum(p[k] for p in poly) for k in range(3)], 1.0 / len(poly))


def prism(profile, vector):
    return ("prism", profile, vector)


def solid(profile, z0, z1):
    """平面轮廓在其高度上 z0 至 z1 的竖直体。"""
    return prism([[p[0], p[1], p[2] + z0] for p in profile], [0.0, 0.0, z1 - z0])


def band(a, b, half):
    """a-b 中线两侧各 half 宽的矩形轮廓。"""
    n = flat(a, b)[1]
    return [add(a, mul(n, half)), add(b, mul(n, half)), sub(b, mul(n, half)), sub(a, mul(n, half))]


def volume(shapes):
    return sum(abs(dot(area_vector(s[1]), s[2])) for s in shapes if s[0] == "prism")
