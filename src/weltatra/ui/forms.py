# -*- coding: utf-8 -*-
"""面板的共用部分: 非模态窗口, 每种面板同时只开一个。"""
import clr

clr.AddReference("System.Windows.Forms")
clr.AddReference("System.Drawing")
from System.Windows.Forms import AutoSizeMode, FlowDirection, FlowLayoutPanel, Form

_open = {}


def show(key, title, fill):
    """关掉同种的旧面板, 新建一个, 由 fill(form, panel) 填入控件后显示。"""
    old = _open.get(key)
    if old is not None and not old.IsDisposed:
        old.Close()
    form = Form()
    form.Text = "WeltaTra " + title
    form.AutoSize = True
    form.AutoSizeMode = AutoSizeMode.GrowAndShrink
    panel = column()
    form.Controls.Add(panel)
    fill(form, panel)
    _open[key] = form
    form.Show()
    return form


def column():
    panel = FlowLayoutPanel()
    panel.FlowDirection = FlowDirection.TopDown
    panel.WrapContents = False
    panel.AutoSize = True
    return panel


def add(panel, control, name, text=""):
    control.Name = name
    control.Text = text
    control.AutoSize = True
    panel.Controls.Add(control)
    return control


def handler(function):
    """控件事件在命令之外运行, 错误只打印。"""
    def run(sender, args):
        try:
            function()
        except Exception as ex:
            print("[WeltaTra] " + str(ex))
    return run
