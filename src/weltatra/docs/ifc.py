# -*- coding: utf-8 -*-
"""CFExportIFC: IFC4 STEP 文件; 每个构件一个 IFC 实体, 其体由构件生成器得出, 写为 IfcExtrudedAreaSolid。"""
import System
import rhinoscriptsyntax as rs

from weltatra.core import ask, element, geom

ENTITIES = {"wall": "IfcWall", "column": "IfcColumn", "beam": "IfcBeam", "slab": "IfcSlab", "roof": "IfcRoof",
            "railing": "IfcRailing", "stair": "IfcStair", "curtain": "IfcCurtainWall", "door": "IfcDoor",
            "window": "IfcWindow", "space": "IfcSpace"}
# 各实体在 ObjectPlacement, Representation 之后的属性个数 (均为 $)。
TAIL = {"IfcDoor": 6, "IfcWindow": 6, "IfcSpace": 4}
_GUID_CHARS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$"


def _guid():
    """IFC 的 22 位 GlobalId (GUID 的 128 位按 6 位一字)。"""
    n = int(System.Guid.NewGuid().ToString("N"), 16)
    return "'" + "".join(_GUID_CHARS[(n >> (6 * i)) & 63] for i in range(21, -1, -1)) + "'"


def _num(v):
    return ("%.4f" % v).rstrip("0")


def _text(s):
    return "'" + "".join(c if 32 <= ord(c) < 127 and c not in "'\\" else "\\X2\\%04X\\X0\\" % ord(c) for c in s) + "'"


class Writer(object):
    def __init__(self):
        self.lines = []

    def add(self, entity, *args):
        self.lines.append("#%d=%s(%s);" % (len(self.lines) + 1, entity, ",".join(args)))
        return "#%d" % len(self.lines)

    def point(self, p):
        return self.add("IFCCARTESIANPOINT", "(" + ",".join(_num(v) for v in p) + ")")

    def direction(self, v):
        return self.add("IFCDIRECTION", "(" + ",".join(_num(c) for c in v) + ")")

    def placement(self, origin, z=None, x=None):
        args = [self.point(origin)] + ([self.direction(z), self.direction(x)] if z else ["$", "$"])
        return self.add("IFCAXIS2PLACEMENT3D", *args)

    def solid(self, profile, vector):
        """轮廓所在平面为局部 XY (X 沿第一条边), 沿局部 Z 拉伸向量之长。"""
        z = geom.unit(vector)
        x = geom.unit(geom.sub(profile[1], profile[0]))
        y = geom.cross(z, x)
        local = [[geom.dot(geom.sub(p, profile[0]), x), geom.dot(geom.sub(p, profile[0]), y)] for p in profile]
        curve = self.add("IFCPOLYLINE", "(" + ",".join(self.point(p) for p in local + local[:1]) + ")")
        area = self.add("IFCARBITRARYCLOSEDPROFILEDEF", ".AREA.", "$", curve)
        return self.add("IFCEXTRUDEDAREASOLID", area, self.placement(profile[0], z, x),
                        self.direction([0, 0, 1]), _num(geom.length(vector)))


def export():
    path = rs.SaveFileName("导出 IFC 文件", "IFC (*.ifc)|*.ifc")
    if not path:
        raise ask.Cancel()
    w = Writer()
    origin = w.placement([0, 0, 0])
    context = w.add("IFCGEOMETRICREPRESENTATIONCONTEXT", "$", "'Model'", "3", "1.E-05", origin, "$")
    units = w.add("IFCUNITASSIGNMENT", "(" + w.add("IFCSIUNIT", "*", ".LENGTHUNIT.", ".MILLI.", ".METRE.") + ")")
    project = w.add("IFCPROJECT", _guid(), "$", "'WeltaTra'", "$", "$", "$", "$", "(" + context + ")", units)
    local = w.add("IFCLOCALPLACEMENT", "$", origin)
    site = w.add("IFCSITE", _guid(), "$", "'Site'", "$", "$", local, "$", "$", ".ELEMENT.", *["$"] * 5)
    building = w.add("IFCBUILDING", _guid(), "$", "'Building'", "$", "$", local, "$", "$", ".ELEMENT.", "$", "$", "$")
    storey = w.add("IFCBUILDINGSTOREY", _guid(), "$", "'Storey'", "$", "$", local, "$", "$", ".ELEMENT.", "0.")
    for whole, part in ((project, site), (site, building), (building, storey)):
        w.add("IFCRELAGGREGATES", _guid(), "$", "$", "$", whole, "(" + part + ")")
    products = []
    for eid, kind, p in element.elements():
        if kind not in ENTITIES:
            continue
        solids = [w.solid(s[1], s[2]) for s in element.BUILDERS[kind](p) if s[0] == "prism"]
        shape = "$"
        if solids:
            rep = w.add("IFCSHAPEREPRESENTATION", context, "'Body'", "'SweptSolid'", "(" + ",".join(solids) + ")")
            shape = w.add("IFCPRODUCTDEFINITIONSHAPE", "$", "$", "(" + rep + ")")
        entity = ENTITIES[kind]
        products.append(w.add(entity.upper(), _guid(), "$", _text(eid), "$", "$", local, shape,
                              *["$"] * TAIL.get(entity, 2)))
    w.add("IFCRELCONTAINEDINSPATIALSTRUCTURE", _guid(), "$", "$", "$", "(" + ",".join(products) + ")", storey)
    header = ["ISO-10303-21;", "HEADER;", "FILE_DESCRIPTION(('ViewDefinition [DesignTransferView]'),'2;1');",
              "FILE_NAME(%s,'%s',(''),(''),'WeltaTra','WeltaTra','');" % (
                  _text(System.IO.Path.GetFileName(path)), System.DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss")),
              "FILE_SCHEMA(('IFC4'));", "ENDSEC;", "DATA;"]
    System.IO.File.WriteAllText(path, "\n".join(header + w.lines + ["ENDSEC;", "END-ISO-10303-21;"]) + "\n")
    print("[WeltaTra] 已导出 %d 个构件到 %s" % (len(products), path))
