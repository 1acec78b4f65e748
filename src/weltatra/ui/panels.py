# -*- coding: utf-8 -*-
"""面板: CFToolbar, CFSettings, CFRegister, CFHelp。"""
import clr

import rhinoscriptsyntax as rs

from weltatra.boot import bootstrap
from weltatra.core import config
from weltatra.ui import forms
from weltatra.ui.forms import add, handler  # forms 先引用 WinForms 程序集
from System.Windows.Forms import Button, Clipboard, FlowDirection, Label, ScrollBars, TextBox

DIMENSIONS = [
    ("wall_thickness", "墙厚"), ("wall_height", "墙高"), ("column_width", "柱宽"), ("column_depth", "柱深"),
    ("column_height", "柱高"), ("beam_width", "梁宽"), ("beam_depth", "梁高"), ("beam_top", "梁顶标高"),
    ("slab_thickness", "板厚"), ("slab_top", "板顶标高"), ("roof_base", "屋顶檐口标高"), ("roof_slope", "屋顶坡度"),
    ("railing_height", "栏杆高"), ("railing_width", "栏杆宽"), ("stair_width", "梯宽"), ("stair_height", "梯高"),
    ("stair_riser", "踏步高"), ("curtain_height", "幕墙高"), ("curtain_spacing", "竖梃间距"), ("door_width", "门宽"),
    ("door_height", "门高"), ("window_width", "窗宽"), ("window_height", "窗高"), ("window_sill", "窗台高"),
    ("opening_width", "洞口宽"), ("opening_height", "洞口高"), ("opening_sill", "洞口底高"),
]


def _groups():
    names = []
    for entry in bootstrap.COMMANDS:
        if entry[3] not in names:
            names.append(entry[3])
    return [(g, [e for e in bootstrap.COMMANDS if e[3] == g]) for g in names]


def toolbar():
    def fill(form, panel):
        toggle = add(panel, Button(), "toggle")
        body = add(panel, forms.column(), "commands")
        for group, entries in _groups():
            add(body, Label(), "group_" + group, group)
            for start in range(0, len(entries), 6):
                row = add(body, forms.column(), "row_%s_%d" % (group, start))
                row.FlowDirection = FlowDirection.LeftToRight
                for entry in entries[start:start + 6]:
                    button = add(row, Button(), entry[0], entry[0])
                    button.Click += handler(lambda name=entry[0]: rs.Command("_" + name))

        def apply(collapsed):
            body.Visible = not collapsed
            toggle.Text = "展开 WeltaTra" if collapsed else "折叠"

        def flip():
            collapsed = body.Visible
            config.set("panel_collapsed", collapsed)
            apply(collapsed)

        toggle.Click += handler(flip)
        apply(config.get("panel_collapsed"))
    forms.show("toolbar", "工具", fill)


def settings():
    def fill(form, panel):
        boxes, cfg = [], config.load()
        for key, label in DIMENSIONS:
            row = add(panel, forms.column(), "row_" + key)
            row.FlowDirection = FlowDirection.LeftToRight
            caption = add(row, Label(), "label_" + key, label + (" (度)" if key == "roof_slope" else " (mm)"))
            caption.AutoSize = False
            caption.Width = 130
            boxes.append((key, label, add(row, TextBox(), key, "%g" % cfg[key])))
        status = add(panel, Label(), "status")

        def save():
            values = []
            for key, label, box in boxes:
                try:
                    values.append((key, float(box.Text)))
                except ValueError:
                    status.Text = "%s 不是数字: %s, 未保存" % (label, box.Text)
                    print("[WeltaTra] " + status.Text)
                    return
            config.update(dict(values))
            print("[WeltaTra] 设置已保存")
            form.Close()
        add(panel, Button(), "ok", "确定").Click += handler(save)
    forms.show("settings", "设置", fill)


def register():
    clr.AddReference("WeltaTra")
    from WeltaTra.Licensing import LicenseManager

    def fill(form, panel):
        status = LicenseManager.GetStatus()
        state = add(panel, Label(), "state", status.Message)
        code = add(panel, TextBox(), "machine", status.MachineCode)
        code.ReadOnly = True
        code.Width = 320
        add(panel, Button(), "copy", "复制机器码").Click += handler(lambda: Clipboard.SetText(code.Text))
        message = add(panel, Label(), "message")

        def import_license():
            path = rs.OpenFileName("选择许可证文件", "许可证 (*.cfalic)|*.cfalic")
            if path:
                result = LicenseManager.ImportLicense(path)
                message.Text = result.Message
                state.Text = result.Status.Message
                print("[WeltaTra] " + result.Message)
        add(panel, Button(), "import", "导入许可证...").Click += handler(import_license)
    forms.show("register", "授权", fill)


def help():
    def fill(form, panel):
        lines = []
        for group, entries in _groups():
            lines += ["[%s]" % group] + ["  %-18s %s" % (e[0], e[4]) for e in entries] + [""]
        text = add(panel, TextBox(), "text", "\r\n".join(lines))
        text.Multiline = text.ReadOnly = True
        text.TabStop = False
        text.ScrollBars = ScrollBars.Vertical
        text.AutoSize = False
        text.Width, text.Height = 480, 480
    forms.show("help", "帮助", fill)
