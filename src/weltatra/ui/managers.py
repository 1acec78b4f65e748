# -*- coding: utf-8 -*-
"""管理面板: CFLayerMgr (图层显示、颜色、当前图层), CFMaterialMgr (配置中的材质库, CFPaint 使用)。"""
import rhinoscriptsyntax as rs

from weltatra.core import config
from weltatra.ui import forms
from weltatra.ui.forms import add, handler  # forms 先引用 WinForms 程序集
from System.Windows.Forms import Button, Label, ListBox, ListView, ListViewItem, TextBox, View


def layer_manager():
    def fill(form, panel):
        layers = add(panel, ListView(), "layers")
        layers.View = View.Details
        layers.CheckBoxes = layers.FullRowSelect = True
        layers.AutoSize = False
        layers.Width, layers.Height = 320, 320
        layers.Columns.Add("图层", 180)
        layers.Columns.Add("颜色", 110)
        for name in rs.LayerNames():
            color = rs.LayerColor(name)
            item = ListViewItem(name)
            item.Checked = rs.LayerVisible(name)
            item.UseItemStyleForSubItems = False
            item.SubItems.Add("%d,%d,%d" % (color.R, color.G, color.B)).BackColor = color
            layers.Items.Add(item)
        status = add(panel, Label(), "status", "当前图层: " + rs.CurrentLayer())

        def visible(sender, args):
            rs.LayerVisible(args.Item.Text, args.Item.Checked)
        layers.ItemChecked += visible

        def current():
            if layers.SelectedItems.Count:
                rs.CurrentLayer(layers.SelectedItems[0].Text)
                status.Text = "当前图层: " + rs.CurrentLayer()
        add(panel, Button(), "current", "设为当前图层").Click += handler(current)
    forms.show("layers", "图层", fill)


def material_manager():
    def fill(form, panel):
        materials = add(panel, ListBox(), "materials")
        materials.AutoSize = False
        materials.Width, materials.Height = 240, 160
        add(panel, Label(), "name_label", "名称")
        name = add(panel, TextBox(), "name")
        add(panel, Label(), "color_label", "颜色 R,G,B")
        color = add(panel, TextBox(), "color")
        status = add(panel, Label(), "status")

        def show():
            materials.Items.Clear()
            for key, rgb in sorted(config.get("materials").items()):
                materials.Items.Add("%s  %d,%d,%d" % (key, rgb[0], rgb[1], rgb[2]))

        def add_material():
            try:
                rgb = [int(v) for v in color.Text.split(",")]
                if len(rgb) != 3 or not all(0 <= v <= 255 for v in rgb) or not name.Text.strip():
                    raise ValueError()
            except ValueError:
                status.Text = "请填写名称和 0-255 的 R,G,B"
                return
            library = config.get("materials")
            library[name.Text.strip()] = rgb
            config.set("materials", library)
            status.Text = "已添加 " + name.Text.strip()
            show()

        def remove_material():
            if materials.SelectedIndex >= 0:
                library = config.get("materials")
                key = sorted(library)[materials.SelectedIndex]
                del library[key]
                config.set("materials", library)
                status.Text = "已删除 " + key
                show()
        add(panel, Button(), "add", "添加").Click += handler(add_material)
        add(panel, Button(), "remove", "删除").Click += handler(remove_material)
        show()
    forms.show("materials", "材质", fill)
