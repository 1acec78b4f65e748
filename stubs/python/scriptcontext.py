# -*- coding: utf-8 -*-
# Stand-in for Rhino's scriptcontext: the active document of the RhinoCommon stand-in.
import Rhino

doc = Rhino.RhinoDoc.ActiveDoc
