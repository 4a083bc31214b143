// A plain stand-in for the shared Office object model (namespace Microsoft.Office.Core) that the
// PowerPoint stand-in uses: only the members this project calls, under the names and values of
// Microsoft's documentation. It is not Microsoft's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateMixed = -2, msoTriStateToggle = -3 }

    public enum MsoShapeType
    {
        msoShapeTypeMixed = -2, msoAutoShape = 1, msoCallout = 2, msoChart = 3, msoComment = 4, msoFreeform = 5,
        msoGroup = 6, msoEmbeddedOLEObject = 7, msoFormControl = 8, msoLine = 9, msoLinkedOLEObject = 10,
        msoLinkedPicture = 11, msoOLEControlObject = 12, msoPicture = 13, msoPlaceholder = 14, msoTextEffect = 15,
        msoMedia = 16, msoTextBox = 17, msoScriptAnchor = 18, msoTable = 19, msoCanvas = 20, msoDiagram = 21,
        msoInk = 22, msoInkComment = 23, msoSmartArt = 24, msoSlicer = 25, msoWebVideo = 26, msoContentApp = 27,
        msoGraphic = 28, msoLinkedGraphic = 29, mso3DModel = 30, msoLinked3DModel = 31
    }

    public enum MsoAutoShapeType { msoShapeMixed = -2, msoShapeRectangle = 1, msoShapeRoundedRectangle = 5, msoShapeOval = 9, msoShapeNotPrimitive = 138 }

    public enum MsoFlipCmd { msoFlipHorizontal = 0, msoFlipVertical = 1 }

    public enum MsoZOrderCmd { msoBringToFront = 0, msoSendToBack = 1, msoBringForward = 2, msoSendBackward = 3, msoBringInFrontOfText = 4, msoSendBehindText = 5 }

    public enum MsoScaleFrom { msoScaleFromTopLeft = 0, msoScaleFromMiddle = 1, msoScaleFromBottomRight = 2 }

    public enum MsoFillType { msoFillMixed = -2, msoFillSolid = 1, msoFillPatterned = 2, msoFillGradient = 3, msoFillTextured = 4, msoFillBackground = 5, msoFillPicture = 6 }

    public enum MsoGradientColorType { msoGradientColorMixed = -2, msoGradientOneColor = 1, msoGradientTwoColors = 2, msoGradientPresetColors = 3, msoGradientMultiColor = 4 }

    public enum MsoSegmentType { msoSegmentLine = 0, msoSegmentCurve = 1 }

    public enum MsoEditingType { msoEditingAuto = 0, msoEditingCorner = 1, msoEditingSmooth = 2, msoEditingSymmetric = 3 }

    public enum MsoTextOrientation { msoTextOrientationMixed = -2, msoTextOrientationHorizontal = 1, msoTextOrientationUpward = 2, msoTextOrientationDownward = 3, msoTextOrientationVerticalFarEast = 4, msoTextOrientationVertical = 5, msoTextOrientationHorizontalRotatedFarEast = 6 }

    public enum MsoCTPDockPosition { msoCTPDockPositionLeft = 0, msoCTPDockPositionTop = 1, msoCTPDockPositionRight = 2, msoCTPDockPositionBottom = 3, msoCTPDockPositionFloating = 4 }

    public enum MsoCTPDockPositionRestrict { msoCTPDockPositionRestrictNone = 0, msoCTPDockPositionRestrictNoChange = 1, msoCTPDockPositionRestrictNoHorizontal = 2, msoCTPDockPositionRestrictNoVertical = 3 }

    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    /// <summary>The host's commands. PowerPoint's renderer and dialogs are not rebuilt: ExecuteMso
    /// records the command (Trace) and flips the pressed state that GetPressedMso reports.</summary>
    public class CommandBars
    {
        private readonly HashSet<string> pressed = new HashSet<string>();

        public void ExecuteMso(string idMso)
        {
            Trace.WriteLine("ExecuteMso " + idMso, "PowerPoint");
            if (!pressed.Remove(idMso)) pressed.Add(idMso);
        }

        public bool GetPressedMso(string idMso) => pressed.Contains(idMso);
    }

    public class COMAddIn
    {
        public string ProgId { get; internal set; }
        public bool Connect { get; set; }
    }

    /// <summary>The COM add-ins registered with the host; this host has none besides the one it loads.</summary>
    public class COMAddIns : IEnumerable
    {
        internal readonly List<COMAddIn> items = new List<COMAddIn>();
        public int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A shape's text as the shared Office text object sees it.</summary>
    public class TextRange2
    {
        private readonly Microsoft.Office.Interop.PowerPoint.TextRange range;
        internal TextRange2(Microsoft.Office.Interop.PowerPoint.TextRange range) { this.range = range; }

        public string Text { get => range.Text; set => range.Text = value; }
    }
}
