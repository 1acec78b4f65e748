# -*- coding: utf-8 -*-
"""命令分派: CfPlugin 运行 bootstrap.run(name); 结果码经 AppDomain 数据槽 weltatra.result 传回:
0 完成, 2 取消 (缺少命令所需的输入), 1 失败。"""
import System

from weltatra.core.ask import Cancel

# 唯一的命令表: 名称, 模块, 函数, 分组, 说明 (工具面板与帮助都由此生成)。
COMMANDS = [
    ("CFToolbar", "ui.panels", "toolbar", "面板", "工具面板, 可折叠"),
    ("CFSettings", "ui.panels", "settings", "面板", "设置缺省尺寸"),
    ("CFRegister", "ui.panels", "register", "面板", "授权状态、机器码与许可证导入"),
    ("CFHelp", "ui.panels", "help", "面板", "命令说明"),
    ("CFLayerMgr", "ui.managers", "layer_manager", "面板", "图层显示、颜色与当前图层"),
    ("CFMaterialMgr", "ui.managers", "material_manager", "面板", "材质库: 添加与删除"),
    ("CFLayerStd", "core.layers", "standard", "建模", "创建标准图层"),
    ("CFAxisDraw", "building.walls", "axis_draw", "建模", "绘制轴线及编号"),
    ("CFAxisEdit", "building.walls", "axis_edit", "建模", "修改轴线编号"),
    ("CFWallDraw", "building.walls", "wall_draw", "建模", "沿路径绘制墙"),
    ("CFWallFromGrid", "building.walls", "wall_from_grid", "建模", "沿轴线生成墙"),
    ("CFWallEdit", "building.walls", "wall_edit", "建模", "修改墙厚与墙高"),
    ("CFWallOutline", "building.walls", "wall_outline", "建模", "生成墙的平面轮廓线"),
    ("CFWallJoin", "building.walls", "wall_join", "建模", "连接两段端点相接的墙"),
    ("CFOpeningDraw", "building.walls", "opening_draw", "建模", "在墙上开洞"),
    ("CFColumnDraw", "building.structure", "column_draw", "建模", "绘制柱"),
    ("CFColumnEdit", "building.structure", "column_edit", "建模", "修改柱尺寸"),
    ("CFBeamDraw", "building.structure", "beam_draw", "建模", "绘制梁"),
    ("CFBeamEdit", "building.structure", "beam_edit", "建模", "修改梁尺寸"),
    ("CFSlabDraw", "building.structure", "slab_draw", "建模", "绘制楼板"),
    ("CFSlabEdit", "building.structure", "slab_edit", "建模", "修改楼板厚度与顶标高"),
    ("CFRoofDraw", "building.structure", "roof_draw", "建模", "绘制双坡屋顶"),
    ("CFRoofEdit", "building.structure", "roof_edit", "建模", "修改屋顶坡度与檐口标高"),
    ("CFRailingDraw", "building.circulation", "railing_draw", "建模", "沿路径绘制栏杆"),
    ("CFRailingEdit", "building.circulation", "railing_edit", "建模", "修改栏杆高度与宽度"),
    ("CFStairDraw", "building.circulation", "stair_draw", "建模", "绘制直跑楼梯"),
    ("CFStairEdit", "building.circulation", "stair_edit", "建模", "修改楼梯宽度与高度"),
    ("CFCurtainDraw", "building.circulation", "curtain_draw", "建模", "绘制幕墙"),
    ("CFCurtainEdit", "building.circulation", "curtain_edit", "建模", "修改幕墙高度与竖梃间距"),
    ("CFDoorDraw", "building.openings", "door_draw", "门窗", "在墙上放门"),
    ("CFDoorEdit", "building.openings", "door_edit", "门窗", "修改门尺寸"),
    ("CFWindowDraw", "building.openings", "window_draw", "门窗", "在墙上放窗"),
    ("CFWindowEdit", "building.openings", "window_edit", "门窗", "修改窗尺寸"),
    ("CFDoorCurve", "building.openings", "door_curve", "门窗", "按墙面上的曲线放门"),
    ("CFWindowCurve", "building.openings", "window_curve", "门窗", "按墙面上的曲线放窗"),
    ("CFPrecisionWindow", "building.openings", "precision_window", "门窗", "按距离与尺寸精确放窗"),
    ("CFSchedule", "docs.documents", "schedule", "文档", "构件统计表, 可存为 CSV"),
    ("CFSpaceCreate", "docs.documents", "space_create", "文档", "创建空间及面积标注"),
    ("CFSection", "docs.documents", "section", "文档", "创建剖切面"),
    ("CFExportIFC", "docs.ifc", "export", "文档", "导出 IFC4 文件"),
    ("CFInfo", "docs.documents", "info", "文档", "查看构件信息"),
    ("CFPaint", "tools.tools", "paint", "工具", "赋材质"),
    ("CFLayerMatch", "tools.tools", "layer_match", "工具", "匹配图层"),
    ("CFRefLine", "tools.tools", "ref_line", "工具", "绘制平行参考线"),
    ("CFMoveArray", "tools.tools", "move_array", "工具", "沿向量阵列复制"),
    ("CFEdgeEdit", "tools.tools", "edge_edit", "工具", "移动楼板或空间的一条边"),
    ("CFRepair", "tools.tools", "repair", "工具", "按参数修复全部构件"),
    ("CFPurge", "tools.tools", "purge", "工具", "删除空图层"),
]


def function(entry):
    module = __import__("weltatra." + entry[1], fromlist=[entry[2]])
    return getattr(module, entry[2])


def run(name):
    code = 1
    try:
        entries = [e for e in COMMANDS if e[0] == name]
        if not entries:
            print("[WeltaTra] 未知命令: " + name)
        else:
            for entry in COMMANDS:
                function(entry)  # 载入全部模块, 各构件的生成器由此注册
            function(entries[0])()
            code = 0
    except Cancel as ex:
        if str(ex):
            print("[WeltaTra] " + str(ex))
        code = 2
    except Exception as ex:
        print("[WeltaTra] " + str(ex))
    System.AppDomain.CurrentDomain.SetData("weltatra.result", code)
