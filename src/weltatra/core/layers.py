# -*- coding: utf-8 -*-
"""标准图层: 每种构件一个, 各有颜色, 需要时创建。"""
import rhinoscriptsyntax as rs

STANDARD = [
    ("轴网", "axis", (255, 0, 0)), ("墙", "wall", (128, 128, 128)), ("柱", "column", (96, 96, 96)),
    ("梁", "beam", (0, 128, 255)), ("楼板", "slab", (160, 160, 160)), ("屋顶", "roof", (165, 42, 42)),
    ("栏杆", "railing", (255, 128, 0)), ("楼梯", "stair", (128, 0, 255)), ("幕墙", "curtain", (0, 191, 255)),
    ("门", "door", (139, 69, 19)), ("窗", "window", (0, 160, 160)), ("空间", "space", (0, 200, 0)),
    ("参考线", "refline", (255, 0, 255)), ("剖面", "section", (255, 200, 0)),
]


def name(kind):
    return [n for n, k, c in STANDARD if k == kind][0]


def ensure(kind):
    for n, k, color in STANDARD:
        if k == kind and not rs.IsLayer(n):
            rs.AddLayer(n, color)
    return name(kind)


def standard():
    """CFLayerStd: 创建缺少的标准图层, 已有的恢复标准颜色。"""
    made = 0
    for n, k, color in STANDARD:
        if rs.IsLayer(n):
            rs.LayerColor(n, color)
        else:
            rs.AddLayer(n, color)
            made += 1
    print("[WeltaTra] 已创建 %d 个标准图层" % made)
