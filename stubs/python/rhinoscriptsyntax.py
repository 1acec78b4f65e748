# -*- coding: utf-8 -*-
# Stand-in for Rhino's rhinoscriptsyntax: only the functions WeltaTra calls, over the in-memory
# document of the RhinoCommon stand-in. Prompts take their answers from the command line: a point
# is x,y or x,y,z, an object its id, an empty answer or _Enter ends a list or takes the default,
# _Cancel cancels. Extrusions, caps, copies and clipping planes are recorded, not computed.
import System
import Rhino
from Rhino.DocObjects import Layer, RhinoObject
from Rhino.Geometry import Point3d
import scriptcontext


def _pt(p):
    return Point3d(p[0], p[1], p[2])


def _obj(object_id):
    for obj in scriptcontext.doc.Objects:
        if str(obj.Id) == str(object_id):
            return obj


def _add(kind, points, text=None, vector=None):
    obj = RhinoObject()
    obj.Kind = kind
    obj.Layer = scriptcontext.doc.CurrentLayer
    for p in points:
        obj.Points.Add(_pt(p))
    obj.Text = text
    if vector is not None:
        obj.Vector = _pt(vector)
    scriptcontext.doc.Objects.Add(obj)
    return obj.Id


def _color(color):
    if isinstance(color, System.Drawing.Color):
        return color
    return System.Drawing.Color.FromArgb(int(color[0]), int(color[1]), int(color[2]))


def _layer(name):
    for layer in scriptcontext.doc.Layers:
        if layer.Name == name:
            return layer


def AddLine(start, end):
    return _add("line", [start, end])


def AddPolyline(points, replace_id=None):
    return _add("polyline", points)


def AddText(text, point_or_plane, height=1.0, font=None, font_style=0, justification=None):
    return _add("text", [point_or_plane], text)


def ExtrudeCurveStraight(curve_id, start_point, end_point):
    s, e = _pt(start_point), _pt(end_point)
    return _add("surface", _obj(curve_id).Points, vector=(e.X - s.X, e.Y - s.Y, e.Z - s.Z))


def CapPlanarHoles(surface_id):
    _obj(surface_id).Kind = "solid"
    return True


def PlaneFromFrame(origin, x_axis, y_axis):
    return (origin, x_axis, y_axis)


def AddClippingPlane(plane, u_magnitude, v_magnitude, views=None):
    o, x, y = [_pt(p) for p in plane]
    corner = lambda u, v: (o.X + x.X * u + y.X * v, o.Y + x.Y * u + y.Y * v, o.Z + x.Z * u + y.Z * v)
    return _add("clippingplane", [corner(0, 0), corner(u_magnitude, 0), corner(u_magnitude, v_magnitude), corner(0, v_magnitude)])


def CopyObject(object_id, translation=None):
    src = _obj(object_id)
    t = _pt(translation or (0, 0, 0))
    copy = _obj(_add(src.Kind, [(p.X + t.X, p.Y + t.Y, p.Z + t.Z) for p in src.Points], src.Text, src.Vector))
    copy.Layer, copy.Color, copy.MaterialIndex = src.Layer, src.Color, src.MaterialIndex
    for pair in src.UserText:
        copy.UserText[pair.Key] = pair.Value
    return copy.Id


def DeleteObject(object_id):
    return scriptcontext.doc.Objects.Remove(_obj(object_id))


def DeleteObjects(object_ids):
    return len([i for i in list(object_ids) if DeleteObject(i)])


def AllObjects():
    return [obj.Id for obj in scriptcontext.doc.Objects]


def IsCurve(object_id):
    return _obj(object_id).Kind in ("line", "polyline")


def CurvePoints(curve_id):
    return list(_obj(curve_id).Points)


def SetUserText(object_id, key, value=None, attach_to_geometry=False):
    _obj(object_id).UserText[key] = value
    return True


def GetUserText(object_id, key=None, attached_to_geometry=False):
    texts = _obj(object_id).UserText
    return texts[key] if texts.ContainsKey(key) else None


def ObjectLayer(object_id, layer=None):
    obj = _obj(object_id)
    old = obj.Layer
    if layer is not None:
        obj.Layer = layer
    return old


def ObjectColor(object_ids, color=None):
    ids = object_ids if isinstance(object_ids, list) else [object_ids]
    old = _obj(ids[0]).Color
    if color is not None:
        for i in ids:
            _obj(i).Color = _color(color)
    return old


def AddMaterialToObject(object_id):
    scriptcontext.doc.Materials.Add("")
    _obj(object_id).MaterialIndex = scriptcontext.doc.Materials.Count - 1
    return _obj(object_id).MaterialIndex


def MaterialName(material_index, name=None):
    old = scriptcontext.doc.Materials[material_index]
    if name is not None:
        scriptcontext.doc.Materials[material_index] = name
    return old


def AddLayer(name=None, color=None, visible=True, locked=False, parent=None):
    if _layer(name) is None:
        layer = Layer()
        layer.Name = name
        if color is not None:
            layer.Color = _color(color)
        layer.Visible = visible
        scriptcontext.doc.Layers.Add(layer)
    return name


def IsLayer(layer):
    return _layer(layer) is not None


def LayerNames(sort=False):
    return [layer.Name for layer in scriptcontext.doc.Layers]


def LayerColor(layer, color=None):
    old = _layer(layer).Color
    if color is not None:
        _layer(layer).Color = _color(color)
    return old


def LayerVisible(layer, visible=None, forcevisible_or_donotpersist=False):
    old = _layer(layer).Visible
    if visible is not None:
        _layer(layer).Visible = visible
    return old


def CurrentLayer(layer=None):
    old = scriptcontext.doc.CurrentLayer
    if layer is not None:
        scriptcontext.doc.CurrentLayer = layer
    return old


def IsLayerEmpty(layer):
    return not [obj for obj in scriptcontext.doc.Objects if obj.Layer == layer]


def DeleteLayer(layer):
    if layer == scriptcontext.doc.CurrentLayer or not IsLayerEmpty(layer):
        return False
    return scriptcontext.doc.Layers.Remove(_layer(layer))


def Command(commandString, echo=True):
    return Rhino.RhinoApp.RunScript(commandString, echo)


def _answer(message):
    Rhino.RhinoApp.WriteLine((message or "") + ":")
    word = Rhino.RhinoApp.NextInput()
    if word is None or word.lower() == "_cancel":
        return None
    return "" if word.lower() == "_enter" else word


def _ask(message, parse, default=None):
    """None when cancelled, the default on Enter, else the parsed answer; asks again when it
    can't be read."""
    while True:
        word = _answer(message)
        if not word:
            return default if word == "" else None
        try:
            return parse(word)
        except Exception:
            Rhino.RhinoApp.WriteLine("无效输入: " + word)


def _parse_point(word):
    xyz = [float(v) for v in word.split(",")]
    if len(xyz) not in (2, 3):
        raise ValueError(word)
    return Point3d(xyz[0], xyz[1], xyz[2] if len(xyz) == 3 else 0.0)


def _parse_object(word):
    if _obj(word) is None:
        raise ValueError(word)
    return _obj(word).Id


def _ask_many(message, parse, maximum=None):
    answers = []
    while not maximum or len(answers) < maximum:
        word = _answer(message)
        if word is None:
            return None
        if word == "":
            break
        try:
            answers.append(parse(word))
        except Exception:
            Rhino.RhinoApp.WriteLine("无效输入: " + word)
    return answers


def GetPoint(message=None, base_point=None, distance=None, in_plane=False):
    return _ask(message, _parse_point)


def GetPoints(draw_lines=False, in_plane=False, message1=None, message2=None, max_points=None, base_point=None):
    return _ask_many(message1, _parse_point, max_points)


def GetObject(message=None, filter=0, preselect=False, select=False, custom_filter=None, subobjects=False):
    return _ask(message, _parse_object)


def GetObjects(message=None, filter=0, group=True, preselect=False, select=False, objects=None, minimum_count=1, maximum_count=0, custom_filter=None):
    return _ask_many(message, _parse_object, maximum_count) or None


def GetReal(message="Number", number=None, minimum=None, maximum=None):
    return _ask(message, float, number)


def GetInteger(message=None, number=None, minimum=None, maximum=None):
    return _ask(message, int, number)


def GetString(message=None, defaultString=None, strings=None):
    return _ask(message, str, defaultString)


def OpenFileName(title=None, filter=None, folder=None, filename=None, extension=None):
    return _ask(title, str)


def SaveFileName(title=None, filter=None, folder=None, filename=None, extension=None):
    return _ask(title, str)
