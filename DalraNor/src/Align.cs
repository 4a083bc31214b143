/*
 * Moves and resizes shapes in the active PowerPoint window. toAlign sends each axis to its own
 * method: verticalAlign only sets Left and horizontalAlign only sets Top. When several shapes are
 * selected, the first one is the anchor and stays put. When one shape is selected, the slide is
 * the reference. When there is no shape range, every shape on the selected slides is placed
 * against the slide. orderBySize spreads font sizes or shape sizes in even steps by index order,
 * up or down, and both paths catch errors and write them to the log instead of raising them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using DalraNor.Utils;
using DalraNor.Common;

namespace DalraNor
{
    class Align
    {
        /// <summary>
        /// An empty string skips that axis, so one call can set Left, Top or both. A null argument
        /// is not empty, so it reaches the align method and falls to its last case, which aligns
        /// the right or bottom edge.
        /// </summary>
        public void toAlign(string vertical,string horizontal)
        {
            if (vertical!="")
            {
                verticalAlign(vertical);
            }
            if (horizontal != "")
            {
                horizontalAlign(horizontal);
            }
        }
        /// <summary>
        /// Each wrapper passes its word on one axis only. verticalToLeft and verticalToRight set
        /// Left, and verticalToCenter centres Top through horizontalAlign. horizontalToTop and
        /// horizontalToBottom set Top, and horizontalToCenter centres Left through verticalAlign.
        /// </summary>
        public void verticalToLeft() { toAlign("left", ""); }
        public void verticalToCenter() { toAlign("", "center"); }
        public void verticalToRight() { toAlign("right", ""); }
        public void horizontalToTop() { toAlign("","top"); }
        public void horizontalToCenter() { toAlign("center", ""); }
        public void horizontalToBottom() { toAlign("", "bottom"); }

        /// <summary>
        /// Sets only Left. "left" and "center" must match exactly, and any other value aligns right
        /// edges. The work runs inside the callback given to ShapesTraverse.getSelectShapeRange,
        /// which supplies the range, and hasChild is not read here.
        /// </summary>
        void verticalAlign(string vertical)
        {
            try
            {
                ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) =>
                {
                    ShapeRange ranges = shapeRange;
                    // Only the no-range branch uses currentSlide and slideWidth; the single-shape
                    // branch reads the slide width again itself.
                    SlideRange currentSlide = AddInInfo.app.ActiveWindow.Selection.SlideRange;
                    float slideWidth = AddInInfo.app.ActivePresentation.PageSetup.SlideWidth;
                    

                    if (ranges != null)
                    {
                        float restLeft;
                        // A single shape is placed against the slide. For example, a slide width
                        // of 960 and a shape width of 200 give a Left of 0, 380 or 760 for left,
                        // center and right. The return then skips the anchor loop.
                        if (ranges.Count == 1)  // 只有一个shape
                        {
                            if (vertical == "left") { restLeft = 0; }
                            else if (vertical == "center") { restLeft = (AddInInfo.app.ActivePresentation.PageSetup.SlideWidth / 2 - ranges[1].Width / 2); }
                            else { restLeft = (AddInInfo.app.ActivePresentation.PageSetup.SlideWidth - ranges[1].Width); }
                            ranges[1].Left = restLeft;
                            return;
                        }
                        // Index 1 is the anchor and never moves, and each later shape matches its
                        // left edge, centre or right edge. With an anchor at Left 100 and Width
                        // 300 and a shape of width 100, center gives 100 + 150 - 50 = 200 and
                        // right gives 100 + 300 - 100 = 300.
                        for (int i = 2; i <= ranges.Count; i++)
                        {
                            if (vertical == "left") { restLeft = ranges[1].Left; }
                            else if (vertical == "center") { restLeft = ranges[1].Left + ranges[1].Width / 2 - ranges[i].Width / 2; }
                            else { restLeft = ranges[1].Left + ranges[1].Width - ranges[i].Width; }
                            ranges[i].Left = restLeft;
                        }
                    }
                    else  //应用于所选幻灯片
                    {
                        // With no shape range, every shape on every selected slide is placed
                        // against the slide edges, the same way as a single selected shape.
                        foreach (Slide slide in currentSlide)
                        {
                            for (int i = 1; i <= slide.Shapes.Count; i++)
                            {
                                float restLeft;
                                if (vertical == "left") { restLeft = 0; }
                                else if (vertical == "center") { restLeft = slideWidth / 2 - slide.Shapes[i].Width / 2; }
                                else { restLeft = slideWidth - slide.Shapes[i].Width; }
                                slide.Shapes[i].Left = restLeft;
                            }
                        }
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // Any exception from the traversal or the PowerPoint calls is logged and
                // swallowed, so shapes moved before the failure stay moved.
                Log.WriteLog(ex.Message, "垂直对齐", "警告");
            }
        }

        /// <summary>
        /// Works like verticalAlign but on Top and Height. "top" and "center" must match exactly,
        /// and anything else aligns bottoms. For a single shape, a slide height of 540 and a shape
        /// height of 100 give a Top of 0, 220 or 440.
        /// </summary>
        void horizontalAlign(string horizontal)
        {
            try
            {
                ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) =>
                {
                    ShapeRange ranges = shapeRange;
                    SlideRange currentSlide = AddInInfo.app.ActiveWindow.Selection.SlideRange;
                    float slideHeight = AddInInfo.app.ActivePresentation.PageSetup.SlideHeight;


                    if (ranges != null)
                    {
                        float restTop;
                        if (ranges.Count == 1)  // 只有一个shape
                        {
                            if (horizontal == "top") { restTop = 0; }
                            else if (horizontal == "center") { restTop = (AddInInfo.app.ActivePresentation.PageSetup.SlideHeight / 2 - ranges[1].Height / 2); }
                            else { restTop = (AddInInfo.app.ActivePresentation.PageSetup.SlideHeight - ranges[1].Height); }
                            ranges[1].Top = restTop;
                            return;
                        }
                        // Shape 1 is again the anchor. With an anchor at Top 50 and Height 200 and
                        // a shape of height 80, center gives 50 + 100 - 40 = 110 and bottom gives
                        // 50 + 200 - 80 = 170.
                        for (int i = 2; i <= ranges.Count; i++)
                        {
                            if (horizontal == "top") { restTop = ranges[1].Top; }
                            else if (horizontal == "center") { restTop = ranges[1].Top + ranges[1].Height / 2 - ranges[i].Height / 2; }
                            else { restTop = ranges[1].Top + ranges[1].Height - ranges[i].Height; }
                            ranges[i].Top = restTop;
                        }
                    }
                    else  //应用于所选幻灯片
                    {
                        foreach (Slide slide in currentSlide)
                        {
                            for (int i = 1; i <= slide.Shapes.Count; i++)
                            {
                                float restTop;
                                if (horizontal == "top") { restTop = 0; }
                                else if (horizontal == "center") { restTop = slideHeight / 2 - slide.Shapes[i].Height / 2; }
                                else { restTop = slideHeight - slide.Shapes[i].Height; }
                                slide.Shapes[i].Top = restTop;
                            }
                        }
                    }
                }, null);
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "水平对齐", "警告");
            }
        }

        // 按照大小排序
        public void ascendingOrder()
        {
            orderBySize("yasc");
        }
        public void descendingOrder()
        {
            orderBySize("ydesc");
        }

        void orderBySize(string type)
        {
            // sign flips the step so that "ydesc" counts down from the maximum; any string other
            // than "ydesc" grades upward from the minimum.
            float sign = type == "ydesc" ? -1 : 1;
            var sl = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (sl.Type == PpSelectionType.ppSelectionNone)
                {
                    MessageBox.Show("请选择一个或多个元素");
                }
                else if (((sl.Type == PpSelectionType.ppSelectionShapes) && (sl.ShapeRange.Count == 1)
                    && (sl.ShapeRange.HasTextFrame == MsoTriState.msoTrue) && (sl.ShapeRange.TextFrame.HasText == MsoTriState.msoTrue))
                    || (sl.Type == PpSelectionType.ppSelectionText)) // 选中一段文本
                {
                    // The text path is taken for a text selection, or for exactly one selected
                    // shape that holds text. Sizes are then read and written by character index
                    // within the selection.
                    var selection = sl.TextRange;
                    var max = selection.Characters(1, -1).Font.Size;
                    var min = selection.Characters(1, -1).Font.Size;
                    float start_size;
                    float upstep;

                    // Text.Count() is the number of chars in the selected string, and it bounds
                    // both this scan and the assignment loop below.
                    for (int j = 2; j <= selection.Text.Count(); j++)
                    {
                        var thisSize = selection.Characters(j, -1).Font.Size;

                        min = Math.Min(thisSize, min);
                        max = Math.Max(thisSize, max);
                    }
                    start_size = type == "ydesc" ? max : min;
                    // Equal sizes only show a message and execution continues: the step is 0, so
                    // every character is rewritten with the same size.
                    if (min == max)
                    {
                        MessageBox.Show("所框选的字号大小一致");
                    }
                    // The step spreads the range evenly over the characters. Sizes 10 to 20 over 6
                    // characters give a step of 2, so ascending gives 10, 12, 14, 16, 18, 20. A
                    // single character gets a step of 0.
                    upstep = (max - min) / Math.Max(selection.Text.Count() - 1, 1);
                    // Descending starts at the maximum with a sign of -1, so sizes 10 to 20 over 6
                    // characters become 20, 18, 16, 14, 12, 10. Sizes follow position, not each
                    // character's original size.
                    for (int j = 1; j <= selection.Text.Count(); j++)
                    {
                        selection.Characters(j, -1).Font.Size = start_size + upstep * (j - 1) * sign;
                    }
                }
                else // 选中多个图形
                {
                    var shapeRange = sl.ShapeRange;

                    // When shapes inside a group are selected, the child range replaces the outer
                    // selection, so those members are graded instead of the group.
                    if (sl.HasChildShapeRange)
                        shapeRange = sl.ChildShapeRange;
                    var shapeRangeCount = shapeRange.Count;

                    // A single shape can only be graded if it is a group, and any other single
                    // shape gets the prompt. A count of 0 matches neither branch, so nothing
                    // changes.
                    if (shapeRangeCount == 1)
                    {
                        // A lone group has its members graded by index, from the start size
                        // and in the direction of sign, as several shapes are below.
                        if (shapeRange[1].Type == MsoShapeType.msoGroup)
                        {
                            // Height and width extremes are tracked separately, so each dimension
                            // gets its own step.
                            float minh = shapeRange[1].GroupItems[1].Height;//min y
                            float maxh = shapeRange[1].GroupItems[1].Height;//max y
                            float minw = shapeRange[1].GroupItems[1].Width;//min x
                            float maxw = shapeRange[1].GroupItems[1].Width;//max x 

                            for (int i = 2; i <= shapeRange[1].GroupItems.Count; i++)
                            {
                                float thisH = shapeRange[1].GroupItems[i].Height;
                                float thisW = shapeRange[1].GroupItems[i].Width;

                                minh = Math.Min(thisH, minh);
                                maxh = Math.Max(thisH, maxh);
                                minw = Math.Min(thisW, minw);
                                maxw = Math.Max(thisW, maxw);
                            }

                            // The divisor is the item count minus one, so the last item lands
                            // exactly on the opposite extreme.
                            float upstep_h = (maxh - minh) / (shapeRange[1].GroupItems.Count - 1);
                            float upstep_w = (maxw - minw) / (shapeRange[1].GroupItems.Count - 1);
                            float start_sizeh = type == "ydesc" ? maxh : minh;
                            float start_sizew = type == "ydesc" ? maxw : minw;

                            for (int i = 1; i <= shapeRange[1].GroupItems.Count; i++)
                            {
                                // Top moves by half the height change, which keeps the vertical
                                // centre in place. For example, Top 100 with height 80 becoming 40
                                // gives Top = 100 - (40 - 80) / 2 = 120, and the centre stays at
                                // 140. Width and Left follow the same rule.
                                float origh = shapeRange[1].GroupItems[i].Height;
                                shapeRange[1].GroupItems[i].Height = (start_sizeh + upstep_h * (i - 1) * sign);
                                shapeRange[1].GroupItems[i].Top = shapeRange[1].GroupItems[i].Top - (shapeRange[1].GroupItems[i].Height - origh) / 2;
                                // origw is read after the new height is set, so the Left
                                // correction uses whatever width the shape has at that point.
                                float origw = shapeRange[1].GroupItems[i].Width;
                                shapeRange[1].GroupItems[i].Width = (start_sizew + upstep_w * (i - 1) * sign);
                                shapeRange[1].GroupItems[i].Left = shapeRange[1].GroupItems[i].Left - (shapeRange[1].GroupItems[i].Width - origw) / 2;
                            }
                        }
                        else
                        {
                            MessageBox.Show("请选择一个或多个元素");
                        }
                    }
                    else if (shapeRangeCount >= 2)
                    {
                        // This is the same grading as for a group, applied to the selected shapes
                        // in range order. For example, heights of 30, 90 and 60 sorted ascending
                        // become 30, 60 and 90 for shapes 1, 2 and 3.
                        float minh = shapeRange[1].Height;
                        float maxh = shapeRange[1].Height;
                        float minw = shapeRange[1].Width;
                        float maxw = shapeRange[1].Width;

                        for (int i = 2; i <= shapeRangeCount; i++)/*for循环是用来决定前景的大小，min=*** max=***
                        ***是指最大或者最小数值，循环的结果是this的数值大于max，或者小于min，this数值就被赋值成为max或者min*/
                        {
                            float thisH = shapeRange[i].Height;
                            float thisW = shapeRange[i].Width;

                            minh = Math.Min(thisH, minh);
                            maxh = Math.Max(thisH, maxh);
                            minw = Math.Min(thisW, minw);
                            maxw = Math.Max(thisW, maxw);
                        }

                        float upstep_h = (maxh - minh) / (shapeRangeCount - 1);//这四行进行计算，公式：（max-min）/（数量-1）
                        float upstep_w = (maxw - minw) / (shapeRangeCount - 1);
                        float start_sizeh = type == "ydesc" ? maxh : minh;
                        float start_sizew = type == "ydesc" ? maxw : minw;

                        for (int i = 1; i <= shapeRangeCount; i++)
                        {
                            float origh = shapeRange[i].Height;
                            shapeRange[i].Height = (start_sizeh + upstep_h * (i - 1) * sign);
                            shapeRange[i].Top = shapeRange[i].Top - (shapeRange[i].Height - origh) / 2;

                            float origw = shapeRange[i].Width;
                            shapeRange[i].Width = (start_sizew + upstep_w * (i - 1) * sign);
                            shapeRange[i].Left = shapeRange[i].Left - (shapeRange[i].Width - origw) / 2;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and sizes already changed stay changed.
                Log.WriteLog(ex.Message, "等差间距", "警告");
            }
        }
    }
}
