/*
 * Registers a batch of Rhino commands, each of which only forwards its own name to a single shared
 * entry point, CfPlugin.Run. Every class derives from Rhino.Commands.Command, carries a fixed Guid
 * attribute and reports its command-line name through EnglishName. When Rhino invokes RunCommand,
 * the class passes that same name as a string literal to CfPlugin.Run and returns the Result it
 * gets back. None of these classes holds state or depends on any other, so what a command actually
 * does is decided entirely by how CfPlugin.Run handles its string.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace WeltaTra
{
    /// <summary>
    /// RhinoCommon takes this command's Id from the type GUID set by this attribute. The value must
    /// stay the same between builds and must differ from the GUID of every other command. The first
    /// group of every GUID in this file is different, so no two classes here share an Id.
    /// </summary>
    [System.Runtime.InteropServices.Guid("D01292A3-B575-5034-8E26-69D009811DE7")]
    public class Command_CFToolbar : Rhino.Commands.Command
    {
        /// <summary>
        /// EnglishName is the name typed at Rhino's command line and must be unique among loaded
        /// commands. Because LocalName is not overridden, RhinoCommon shows this same name in
        /// localized Rhino too.
        /// </summary>
        public override string EnglishName => "CFToolbar";
        /// <summary>
        /// Rhino calls RunCommand each time the command is started. The expression body hands back
        /// CfPlugin.Run's Result unchanged, so any Success, Cancel or Failure that Rhino or a
        /// calling script sees comes from that call. An exception thrown inside Run is not caught
        /// here and reaches Rhino.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFToolbar");
    }

    [System.Runtime.InteropServices.Guid("DFDBFCF2-E6F4-5B49-99BE-765D17465C32")]
    public class Command_CFSettings : Rhino.Commands.Command
    {
        /// <summary>
        /// The returned name is written as a separate literal from the string passed to
        /// CfPlugin.Run on the next lines. Renaming this command therefore means editing both
        /// literals, or the command line and the dispatch key will no longer agree.
        /// </summary>
        public override string EnglishName => "CFSettings";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSettings");
    }

    /// <summary>
    /// Like every class in this file, this one is public and non-abstract and has only the implicit
    /// parameterless constructor. That lets RhinoCommon find and create it when the plugin assembly
    /// loads, without any explicit registration list.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3CE4D579-FB9E-5D4A-83DF-D240CB1F5BAB")]
    public class Command_CFRegister : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRegister";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRegister");
    }

    [System.Runtime.InteropServices.Guid("F7F28755-E3A0-549B-BF06-F1CE0CA433A4")]
    public class Command_CFLayerStd : Rhino.Commands.Command
    {
        public override string EnglishName => "CFLayerStd";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFLayerStd");
    }

    [System.Runtime.InteropServices.Guid("DF1C0739-8651-5FFE-AD71-B2C6CE3EDDCF")]
    public class Command_CFHelp : Rhino.Commands.Command
    {
        /// <summary>
        /// The command name contains only letters, which satisfies Rhino's rule that command names
        /// have no spaces or punctuation. A new command added here should follow the same form.
        /// </summary>
        public override string EnglishName => "CFHelp";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFHelp");
    }

    [System.Runtime.InteropServices.Guid("214790D8-9315-561A-A944-EDD61120B16B")]
    public class Command_CFAxisDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFAxisDraw";
        /// <summary>
        /// The Draw and Edit classes for one element, such as CFAxisDraw and CFAxisEdit, share no
        /// code and differ only in their GUID and key string. Any split between creating and
        /// modifying that element happens inside CfPlugin.Run.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFAxisDraw");
    }

    [System.Runtime.InteropServices.Guid("4AB4841D-68ED-59AB-9112-103F650D3212")]
    public class Command_CFAxisEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFAxisEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFAxisEdit");
    }

    [System.Runtime.InteropServices.Guid("727B0F88-2A40-5A01-A4E6-DE0837BF3787")]
    public class Command_CFWallDraw : Rhino.Commands.Command
    {
        /// <summary>
        /// Adding a command means copying this three-member pattern with a fresh GUID and a new
        /// name. If CfPlugin.Run does not recognise the new string, the command still appears in
        /// Rhino and its outcome depends on what Run returns.
        /// </summary>
        public override string EnglishName => "CFWallDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWallDraw");
    }

    [System.Runtime.InteropServices.Guid("D7212C4E-7538-5135-888D-A9C19A50CC34")]
    public class Command_CFWallFromGrid : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWallFromGrid";
        /// <summary>
        /// The key "CFWallFromGrid" is passed exactly as written. Shortening or re-casing the
        /// EnglishName without changing this string would leave the two out of step.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWallFromGrid");
    }

    [System.Runtime.InteropServices.Guid("128BB490-5C4E-582C-A85D-BEC1ECA5BDA9")]
    public class Command_CFWallEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWallEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWallEdit");
    }

    [System.Runtime.InteropServices.Guid("2A0A55E6-4AED-5864-B666-9AECAD62C6A1")]
    public class Command_CFWallOutline : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWallOutline";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWallOutline");
    }

    /// <summary>
    /// The GUID here is unrelated to the command's name. Changing the name alone keeps the same Id,
    /// and changing only the GUID makes Rhino treat the class as a different command.
    /// </summary>
    [System.Runtime.InteropServices.Guid("28DA1C9D-275D-51CE-A7DC-48A0F2707C1B")]
    public class Command_CFWallJoin : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWallJoin";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWallJoin");
    }

    [System.Runtime.InteropServices.Guid("32D48DB0-E46F-510B-B4E4-7CD17D0BD4E0")]
    public class Command_CFOpeningDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFOpeningDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFOpeningDraw");
    }

    [System.Runtime.InteropServices.Guid("6A3BD132-0447-5A82-9DC6-18FDD56CAB74")]
    public class Command_CFColumnDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFColumnDraw";
        /// <summary>
        /// This forward carries no arguments besides the key, so whatever input the command needs
        /// must be gathered within CfPlugin.Run.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFColumnDraw");
    }

    [System.Runtime.InteropServices.Guid("A9C0F837-A935-554F-BAF2-E9D2F99F3A0F")]
    public class Command_CFColumnEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFColumnEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFColumnEdit");
    }

    [System.Runtime.InteropServices.Guid("3C9103C0-1F36-5E9E-A028-85E0AC0D4F00")]
    public class Command_CFBeamDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFBeamDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFBeamDraw");
    }

    [System.Runtime.InteropServices.Guid("BD78DD81-D231-5F9F-BB70-21231CE3FEC6")]
    public class Command_CFBeamEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFBeamEdit";
        /// <summary>
        /// The Result from Run is returned even when it is not Success. Rhino relies on that value
        /// to decide whether the command finished normally, so this wrapper must not replace it.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFBeamEdit");
    }

    [System.Runtime.InteropServices.Guid("7581D661-E0DB-5E75-B7D3-E26EBDF20A10")]
    public class Command_CFSlabDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFSlabDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSlabDraw");
    }

    [System.Runtime.InteropServices.Guid("18064839-CA9D-5F28-A787-4D0392D860C2")]
    public class Command_CFSlabEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFSlabEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSlabEdit");
    }

    [System.Runtime.InteropServices.Guid("9A05E4AB-29E2-5242-8249-1549025CF997")]
    public class Command_CFRoofDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRoofDraw";
        /// <summary>
        /// As elsewhere in the file, the literal must remain identical to EnglishName. The pairing
        /// is kept by convention only, and nothing checks it at compile time.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRoofDraw");
    }

    [System.Runtime.InteropServices.Guid("B7B31C81-3A77-5F10-883B-790C1E05626F")]
    public class Command_CFRoofEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRoofEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRoofEdit");
    }

    [System.Runtime.InteropServices.Guid("EB121E87-25EC-5014-9E09-56428DB86EEE")]
    public class Command_CFRailingDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRailingDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRailingDraw");
    }

    [System.Runtime.InteropServices.Guid("A53657E2-0E6D-5D06-871A-DB9C15F73649")]
    public class Command_CFRailingEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRailingEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRailingEdit");
    }

    /// <summary>
    /// This GUID is fixed, and toolbar buttons or aliases may reach the command by its Id or its
    /// name. Keeping both stable across releases keeps existing references working.
    /// </summary>
    [System.Runtime.InteropServices.Guid("02A1E421-B272-51C4-8F89-74D7F97C4EA0")]
    public class Command_CFStairDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFStairDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFStairDraw");
    }

    [System.Runtime.InteropServices.Guid("34C04AD4-6A3A-508C-92D6-89BAA9C0F239")]
    public class Command_CFStairEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFStairEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFStairEdit");
    }

    [System.Runtime.InteropServices.Guid("71F99CEA-E71E-5D04-A7D4-69F2876D7A82")]
    public class Command_CFCurtainDraw : Rhino.Commands.Command
    {
        /// <summary>
        /// The name literal is the whole interface to CfPlugin.Run. There is no enum or shared
        /// constant, so a typo here compiles cleanly and only shows up at run time.
        /// </summary>
        public override string EnglishName => "CFCurtainDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFCurtainDraw");
    }

    [System.Runtime.InteropServices.Guid("2528E1D0-7C16-5EE3-8C4E-E1F7022AE01C")]
    public class Command_CFCurtainEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFCurtainEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFCurtainEdit");
    }

    [System.Runtime.InteropServices.Guid("EE3AA4FB-5BFE-51FB-824C-BA582853E674")]
    public class Command_CFDoorDraw : Rhino.Commands.Command
    {
        public override string EnglishName => "CFDoorDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFDoorDraw");
    }

    [System.Runtime.InteropServices.Guid("2CEEF6D5-815F-5E0B-8EC3-1E021E613D65")]
    public class Command_CFDoorEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFDoorEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFDoorEdit");
    }

    [System.Runtime.InteropServices.Guid("DCE74753-0307-5C68-A8C8-8182E914DEDB")]
    public class Command_CFWindowDraw : Rhino.Commands.Command
    {
        /// <summary>
        /// Window and door commands come in Draw, Edit and Curve variants, each with its own class
        /// and key. Removing one class removes only that command and leaves the others untouched.
        /// </summary>
        public override string EnglishName => "CFWindowDraw";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWindowDraw");
    }

    [System.Runtime.InteropServices.Guid("ED9E0E2B-F5F3-5A8F-B0DC-FA246DF40A87")]
    public class Command_CFWindowEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWindowEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWindowEdit");
    }

    [System.Runtime.InteropServices.Guid("21CC78BC-9639-51E8-B979-C81A4E2AD729")]
    public class Command_CFDoorCurve : Rhino.Commands.Command
    {
        public override string EnglishName => "CFDoorCurve";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFDoorCurve");
    }

    [System.Runtime.InteropServices.Guid("9F80F1B4-E197-5155-8E62-86AD0E79D13A")]
    public class Command_CFWindowCurve : Rhino.Commands.Command
    {
        public override string EnglishName => "CFWindowCurve";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFWindowCurve");
    }

    /// <summary>
    /// Each class carries a distinct GUID, so none of them may be copied without generating a new
    /// one, or RhinoCommon would see two commands with the same Id.
    /// </summary>
    [System.Runtime.InteropServices.Guid("C3DDCE5F-1C00-5FF4-9A55-F43D8EB7C5F0")]
    public class Command_CFPrecisionWindow : Rhino.Commands.Command
    {
        public override string EnglishName => "CFPrecisionWindow";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFPrecisionWindow");
    }

    [System.Runtime.InteropServices.Guid("1AAA74A6-5003-57B2-9926-22AEB1D30320")]
    public class Command_CFSchedule : Rhino.Commands.Command
    {
        public override string EnglishName => "CFSchedule";
        /// <summary>
        /// The command name "CFSchedule" is also the dispatch key. A change to either one must be
        /// applied to the other.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSchedule");
    }

    [System.Runtime.InteropServices.Guid("694527F8-CBC7-5C67-BF2F-6C8AE5D6A975")]
    public class Command_CFSpaceCreate : Rhino.Commands.Command
    {
        public override string EnglishName => "CFSpaceCreate";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSpaceCreate");
    }

    [System.Runtime.InteropServices.Guid("1E1F4664-C444-5439-AD06-0272320BBDB4")]
    public class Command_CFSection : Rhino.Commands.Command
    {
        public override string EnglishName => "CFSection";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFSection");
    }

    [System.Runtime.InteropServices.Guid("06275CA6-479A-527A-8E5A-E31950EFA6E1")]
    public class Command_CFExportIFC : Rhino.Commands.Command
    {
        public override string EnglishName => "CFExportIFC";
        /// <summary>
        /// The key "CFExportIFC" is passed with its upper-case suffix exactly as written, matching
        /// EnglishName on the line above.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFExportIFC");
    }

    [System.Runtime.InteropServices.Guid("1030DB7D-92B2-5647-82C9-D3733EE62051")]
    public class Command_CFPaint : Rhino.Commands.Command
    {
        public override string EnglishName => "CFPaint";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFPaint");
    }

    [System.Runtime.InteropServices.Guid("5E2E0DC0-970F-5D7C-BD40-B4A4308CF1FE")]
    public class Command_CFLayerMatch : Rhino.Commands.Command
    {
        public override string EnglishName => "CFLayerMatch";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFLayerMatch");
    }

    [System.Runtime.InteropServices.Guid("BBF84EDB-E8FB-5094-8AE3-2521EB31B950")]
    public class Command_CFRefLine : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRefLine";
        /// <summary>
        /// RunCommand is an expression-bodied override, so the class keeps no fields and never
        /// needs cleanup between runs.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRefLine");
    }

    [System.Runtime.InteropServices.Guid("61E38A08-FA1A-558B-8476-701F509CC78F")]
    public class Command_CFMoveArray : Rhino.Commands.Command
    {
        public override string EnglishName => "CFMoveArray";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFMoveArray");
    }

    [System.Runtime.InteropServices.Guid("BB9496FF-847D-5446-894F-8F906D9C7813")]
    public class Command_CFEdgeEdit : Rhino.Commands.Command
    {
        public override string EnglishName => "CFEdgeEdit";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFEdgeEdit");
    }

    [System.Runtime.InteropServices.Guid("36854B54-A6BD-5807-B73D-0550E640439B")]
    public class Command_CFLayerMgr : Rhino.Commands.Command
    {
        public override string EnglishName => "CFLayerMgr";
        /// <summary>
        /// Because every command goes through the same static call, the order of the classes in
        /// this file does not affect behaviour. They can be rearranged freely as long as each GUID
        /// and name pair stays together.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFLayerMgr");
    }

    [System.Runtime.InteropServices.Guid("FAB10753-9241-5515-9AF0-BBD08DECD179")]
    public class Command_CFMaterialMgr : Rhino.Commands.Command
    {
        public override string EnglishName => "CFMaterialMgr";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFMaterialMgr");
    }

    [System.Runtime.InteropServices.Guid("AE1AFF62-3D44-5979-94E4-398532170960")]
    public class Command_CFInfo : Rhino.Commands.Command
    {
        public override string EnglishName => "CFInfo";
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFInfo");
    }

    [System.Runtime.InteropServices.Guid("29BE8372-74B4-5086-974D-C47BEDA0A40E")]
    public class Command_CFRepair : Rhino.Commands.Command
    {
        public override string EnglishName => "CFRepair";
        /// <summary>
        /// The Result here, like every other, comes straight from CfPlugin.Run with the key
        /// "CFRepair". This class adds no checks before or after the call.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFRepair");
    }

    [System.Runtime.InteropServices.Guid("5E991942-6151-54C0-AE78-EDECD1EE57AD")]
    public class Command_CFPurge : Rhino.Commands.Command
    {
        public override string EnglishName => "CFPurge";
        /// <summary>
        /// The final command follows the same contract as the rest. The literal "CFPurge" must
        /// match EnglishName, and the Result is passed back to Rhino untouched.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
            => CfPlugin.Run("CFPurge");
    }
}
