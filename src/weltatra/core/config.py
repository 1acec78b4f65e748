# -*- coding: utf-8 -*-
"""设置: %APPDATA%\\WeltaTra\\config.json (APPDATA 规则与 C# 相同), 未保存的键取缺省值。"""
import json

import System
from System.IO import Directory, File, Path

DEFAULTS = {
    "wall_thickness": 200.0, "wall_height": 3000.0,
    "column_width": 400.0, "column_depth": 400.0, "column_height": 3000.0,
    "beam_width": 200.0, "beam_depth": 500.0, "beam_top": 3000.0,
    "slab_thickness": 120.0, "slab_top": 0.0,
    "roof_base": 3000.0, "roof_slope": 30.0,
    "railing_height": 1100.0, "railing_width": 50.0,
    "stair_width": 1200.0, "stair_height": 3000.0, "stair_riser": 150.0,
    "curtain_height": 3000.0, "curtain_spacing": 1500.0,
    "door_width": 900.0, "door_height": 2100.0,
    "window_width": 1500.0, "window_height": 1500.0, "window_sill": 900.0,
    "opening_width": 1000.0, "opening_height": 2100.0, "opening_sill": 0.0,
    "panel_collapsed": False,
    "materials": {"混凝土": [192, 192, 192], "砖": [178, 34, 34], "玻璃": [173, 216, 230],
                  "木材": [160, 110, 60], "钢": [112, 128, 144]},
}


def _path():
    base = System.Environment.GetEnvironmentVariable("APPDATA")
    if not base:
        base = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)
    return Path.Combine(Path.Combine(base, "WeltaTra"), "config.json")


def load():
    data = json.loads(json.dumps(DEFAULTS))
    if File.Exists(_path()):
        try:
            data.update(json.loads(File.ReadAllText(_path())))
        except ValueError as ex:
            print("[WeltaTra] 设置文件无法读取, 使用缺省值: " + str(ex))
    return data


def get(key):
    return load()[key]


def set(key, value):
    update({key: value})


def update(values):
    """一次写入多个键。"""
    data = load()
    data.update(values)
    Directory.CreateDirectory(Path.GetDirectoryName(_path()))
    File.WriteAllText(_path(), json.dumps(data))
