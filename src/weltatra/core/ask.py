# -*- coding: utf-8 -*-
"""命令的输入: 取消或缺少必需输入时抛出 Cancel, bootstrap 据此返回 2。"""
import rhinoscriptsyntax as rs


class Cancel(Exception):
    pass


def _need(value, message=""):
    if value is None:
        raise Cancel(message)
    return value


def point(message):
    p = _need(rs.GetPoint(message))
    return [p[0], p[1], p[2]]


def points(message, minimum=1):
    pts = rs.GetPoints(message1=message) or []
    if len(pts) < minimum:
        raise Cancel("至少需要 %d 个点" % minimum)
    return [[p[0], p[1], p[2]] for p in pts]


def number(message, default):
    return _need(rs.GetReal(message, default))


def integer(message, default):
    return _need(rs.GetInteger(message, default))


def text(message, default):
    return _need(rs.GetString(message, default))


def pick(message):
    return _need(rs.GetObject(message))


def picks(message):
    return _need(rs.GetObjects(message))
