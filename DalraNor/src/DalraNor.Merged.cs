/*
 * Moves and resizes shapes and text in the active PowerPoint window through the interop
 * application object held in AddInInfo.app. Each public entry point builds a mode string from
 * StringForEncryFont fields and passes it on. The alignment calls go through toAlign to
 * verticalAlign, which sets Left, or to horizontalAlign, which sets Top. The ordering calls go to
 * orderBySize, which spreads font sizes or shape dimensions evenly between the smallest and
 * largest values it finds. Every worker reads the live selection and aligns against the slide,
 * against the first selected shape, or against every shape on the selected slides. Exceptions
 * raised inside the workers' try blocks are written to Log and not rethrown.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DalraNor.Utils;
using DalraNor.Properties;
using DalraNor.Common;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using MessageBox = System.Windows.Forms.MessageBox;
namespace DalraNor
{
    /// <summary>
    /// The class keeps no fields. Every call reads the current selection and slide size again, so
    /// the result depends on what is selected at the moment of the call.
    /// </summary>
    class align
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void toAlign(string vertical, string horizontal)
        {
            // An empty string skips that axis. Each public wrapper passes an empty string for one
            // side, so each wrapper moves shapes along one axis only.
            if (vertical != "")
            {
                // verticalAlign changes only the Left of shapes.
                verticalAlign(vertical);
            }

            if (horizontal != "")
            {
                // horizontalAlign changes only the Top of shapes.
                horizontalAlign(horizontal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void verticalToLeft()
        {
            // The mode is the left field split on down and rejoined. verticalAlign compares
            // against the same expression, so the two must stay in step.
            toAlign(string.Join("", StringForEncryFont.left.Split(StringForEncryFont.down)), "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void verticalToCenter()
        {
            // verticalAlign tests this same centre expression before it centres shapes.
            toAlign(string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToArray())), "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void verticalToRight()
        {
            // verticalAlign has no test of its own for this mode. Any string that equals neither
            // the left nor the centre mode reaches the branch that places shapes at the right
            // edge.
            toAlign(string.Concat(StringForEncryFont.right.Split(StringForEncryFont.downDown.ToCharArray())), "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void horizontalToTop()
        {
            // horizontalAlign's first test matches this same expression and sets Top to the top
            // position.
            toAlign("", string.Concat(StringForEncryFont.top.Split(StringForEncryFont.downDown.ToArray())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void horizontalToCenter()
        {
            // Built from the center field like verticalToCenter's mode. horizontalAlign compares
            // against it to centre shapes vertically.
            toAlign("", string.Concat(StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToCharArray())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void horizontalToBottom()
        {
            // Only the first piece of the split is kept here. horizontalAlign has no test for this
            // mode, so any value that matches neither top nor centre lands in the bottom branch.
            toAlign("", StringForEncryFont.bottom.Split(StringForEncryFont.downDown.ToCharArray()).First());
        }

        /// <summary>
        /// 垂直对齐
        /// </summary>
        /// <param name="vertical"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void verticalAlign(string vertical)
        {
            try
            {
                // If there is no active window this read throws, and the catch below logs it.
                var currSelection = AddInInfo.app.ActiveWindow.Selection;   //获取当前选中形状区域

                var currSlideRange = currSelection.SlideRange;
                // Read once, before the branch. Only the whole-slide loop uses it; the
                // single-shape branch reads the width again.
                float currSlideWidth = AddInInfo.app.ActivePresentation.PageSetup.SlideWidth;
                // Any other selection type, including a text selection, goes to the whole-slide
                // branch below.
                if (currSelection.Type == PpSelectionType.ppSelectionShapes)
                {
                    // Read only here: a slide selection has no shape range.
                    var currShapeRange = currSelection.ShapeRange;
                    // When shapes inside a group are selected, the child range replaces the
                    // top-level range. Those inner shapes then move instead of the whole group.
                    if (currSelection.HasChildShapeRange)
                    {
                        currShapeRange = currSelection.ChildShapeRange;
                    }
                    // 当选择的只有一个形状，对单选图形做运算
                    if (currShapeRange.Count == 1)
                    {
                        float currShapeLeft;
                        // Left 0 puts the shape at the slide's left edge.
                        if (vertical == string.Join("", StringForEncryFont.left.Split(StringForEncryFont.down)))//拼接“左对齐”
                        {
                            currShapeLeft = 0;
                        }
                        else if (vertical == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToArray())))
                        {
                            // Example: a slide 960 wide and a shape 300 wide give Left 480 - 150 =
                            // 330.
                            currShapeLeft = AddInInfo.app.ActivePresentation.PageSetup.SlideWidth / 2 - currShapeRange[1].Width / 2;
                        }
                        else
                        {
                            // Right edge. Example: a slide 960 wide and a shape 300 wide give Left
                            // 660.
                            currShapeLeft = AddInInfo.app.ActivePresentation.PageSetup.SlideWidth - currShapeRange[1].Width;
                        }
                        currShapeRange[1].Left = currShapeLeft;
                    }
                    else   // 当选择了一组的形状，去对其中形状对齐
                    {
                        float currShapeLeft;
                        // The first shape is the anchor and is never moved. Starting at 2 aligns
                        // every other selected shape to it.
                        for (int j = 2; j <= currShapeRange.Count; j++)
                        {
                            if (vertical == string.Join("", StringForEncryFont.left.Split(StringForEncryFont.down)))
                            {
                                // All left edges become equal to the anchor's.
                                currShapeLeft = currShapeRange[1].Left;
                            }
                            else if (vertical == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToArray())))
                            {
                                // The centres match. Example: an anchor with Left 100 and Width
                                // 200 has its centre at 200, so a shape 50 wide gets Left 175.
                                currShapeLeft = currShapeRange[1].Left + currShapeRange[1].Width / 2 - currShapeRange[j].Width / 2;
                            }
                            else
                            {
                                // The right edges match. Example: an anchor ending at 300 gives a
                                // shape 50 wide Left 250.
                                currShapeLeft = currShapeRange[1].Left + currShapeRange[1].Width - currShapeRange[j].Width;
                            }
                            currShapeRange[j].Left = currShapeLeft;
                        }
                    }
                }
                else  //如果没有选择图形，会对整页PPT的图形做运算
                {
                    // With no shape selection, the chosen mode (left, centre or right) is applied
                    // to every shape on each slide in the slide range.
                    foreach (Microsoft.Office.Interop.PowerPoint.Slide slide in currSlideRange)
                    {
                        // Interop collections are 1-based, so the loop runs from 1 to Count
                        // inclusive.
                        for (int j = 1; j <= slide.Shapes.Count; j++)                    //当前页的图形

                        {
                            // Example: on a slide 960 wide, a shape 200 wide centres at Left 480 -
                            // 100 = 380.
                            if (vertical == string.Join("", StringForEncryFont.left.Split(StringForEncryFont.down)))
                            {
                                slide.Shapes[j].Left = 0;
                            }
                            else if (vertical == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToArray())))
                            {
                                slide.Shapes[j].Left = currSlideWidth / 2 - slide.Shapes[j].Width / 2;
                            }
                            else
                            {
                                slide.Shapes[j].Left = currSlideWidth - slide.Shapes[j].Width;
                            }

                        }
                    }
                }



            }

            catch (Exception exc)
            {

                // Only the message is logged and the method returns normally. Shapes moved before
                // the failure keep their new positions.
                Log.WriteLog(exc.Message, StringForJson.Intelligent, HttpHelper.api);

            }


        }

        /// <summary>
        /// 水平对齐
        /// </summary>
        /// <param name="horizontal"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void horizontalAlign(string horizontal)
        {
            try
            {
                // As in verticalAlign, a failure in these reads goes to the log.
                var currSelection = AddInInfo.app.ActiveWindow.Selection;

                var currSlideRange = currSelection.SlideRange;
                // Read once and used only by the whole-slide loop below.
                float currSlideHeight = AddInInfo.app.ActivePresentation.PageSetup.SlideHeight;

                //判断选择的是shape图形，还是textbox文本框
                if (currSelection.Type == PpSelectionType.ppSelectionShapes)
                {
                    // Read only here: a slide selection has no shape range.
                    var currShapeRange = currSelection.ShapeRange;
                    if (currSelection.HasChildShapeRange)
                    {
                        currShapeRange = currSelection.ChildShapeRange;
                    }
                    // 当选择的只有一个形状，对单选图形做运算
                    if (currShapeRange.Count == 1)
                    {
                        float currShapeTop;
                        // Top 0 puts the shape at the slide's top edge.
                        if (horizontal == string.Concat(StringForEncryFont.top.Split(StringForEncryFont.downDown.ToArray())))
                        {
                            currShapeTop = 0;
                        }
                        else if (horizontal == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToCharArray())))
                        {
                            // Example: a slide 540 high and a shape 100 high give Top 270 - 50 =
                            // 220.
                            currShapeTop = AddInInfo.app.ActivePresentation.PageSetup.SlideHeight / 2 - currShapeRange[1].Height / 2;
                        }
                        else
                        {
                            // Bottom edge. Example: a slide 540 high and a shape 100 high give Top
                            // 440.
                            currShapeTop = AddInInfo.app.ActivePresentation.PageSetup.SlideHeight - currShapeRange[1].Height;
                        }
                        currShapeRange[1].Top = currShapeTop;
                    }
                    else   // 当选择了一组的形状，去对其中形状对齐
                    {
                        float currShapeTop;
                        // As in verticalAlign, the first shape is the fixed anchor and only shapes
                        // 2 to Count move.
                        for (int j = 2; j <= currShapeRange.Count; j++)
                        {
                            if (horizontal == string.Concat(StringForEncryFont.top.Split(StringForEncryFont.downDown.ToArray())))
                            {
                                currShapeTop = currShapeRange[1].Top;
                            }
                            else if (horizontal == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToCharArray())))
                            {
                                // The centres match. Example: an anchor with Top 50 and Height 100
                                // has its centre at 100, so a shape 40 high gets Top 80.
                                currShapeTop = currShapeRange[1].Top + currShapeRange[1].Height / 2 - currShapeRange[j].Height / 2;
                            }
                            else
                            {
                                // The bottom edges match. Example: an anchor ending at 150 gives a
                                // shape 40 high Top 110.
                                currShapeTop = currShapeRange[1].Top + currShapeRange[1].Height - currShapeRange[j].Height;
                            }
                            currShapeRange[j].Top = currShapeTop;
                        }
                    }

                }
                else  //如果没有选择图形，会对整页PPT的图形做运算
                {
                    float currShapeTop;
                    foreach (Microsoft.Office.Interop.PowerPoint.Slide slide in currSlideRange)
                    {
                        // Every shape on each selected slide is placed against the slide height,
                        // as in the whole-slide branch of verticalAlign.
                        for (int j = 1; j <= slide.Shapes.Count; j++)                    //当前页的图形
                        {
                            if (horizontal == string.Concat(StringForEncryFont.top.Split(StringForEncryFont.downDown.ToArray())))
                            {
                                currShapeTop = 0;
                            }
                            else if (horizontal == string.Join("", StringForEncryFont.center.Split(StringForEncryFont.upMiddle.ToCharArray())))
                            {
                                currShapeTop = currSlideHeight / 2 - slide.Shapes[j].Height / 2;
                            }
                            else
                            {
                                currShapeTop = currSlideHeight - slide.Shapes[j].Height;
                            }
                            slide.Shapes[j].Top = currShapeTop;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, and shapes already moved stay where they are.
                Log.WriteLog(e.Message, StringForJson.Intelligent, HttpHelper.api);

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ascendingOrder()
        {
            // orderBySize treats any string that differs from the descending expression as
            // ascending.
            orderBySize(string.Join("", StringForEncryFont.zhengxu.Split(StringForEncryFont.xu)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void descendingOrder()
        {
            // orderBySize rebuilds this same expression to choose the sign and the start value.
            orderBySize(string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void orderBySize(string type)
        {
            // Descending gets sign -1, so sizes start at the maximum and each later item subtracts
            // one more step.
            int sign = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? -1 : 1;  // 递增还是递减
            // This read sits outside the try, so a failure here reaches the caller instead of the
            // log.
            var currSelection = AddInInfo.app.ActiveWindow.Selection;   //获取当前选中形状区域
            try
            {
                if (currSelection.Type == PpSelectionType.ppSelectionNone)
                {
                    // With nothing selected, the user gets a prompt and nothing changes.
                    MessageBox.Show(StringForMessageBox.toSelectTextOrPictrue);
                    return;
                }


                // 如果选中的是文本框中的一段，这里是对文本内容做的排序处理
                else if (currSelection.Type == PpSelectionType.ppSelectionShapes && currSelection.ShapeRange.Count == 1 && currSelection.ShapeRange.HasTextFrame == Microsoft.Office.Core.MsoTriState.msoTrue &&
                    currSelection.ShapeRange.TextFrame.HasText == Microsoft.Office.Core.MsoTriState.msoTrue || currSelection.Type == PpSelectionType.ppSelectionText)
                {
                    // Because && binds tighter than ||, this branch runs either for a single shape
                    // that holds text or for any text selection.
                    TextRange currTextRange = currSelection.TextRange;                              //获取所选的文本对象
                    // min and max both start from the first character's size and then widen over
                    // the rest of the text.
                    float min = currTextRange.Characters(1, -1).Font.Size;        // 获取文字的大小
                    float max = currTextRange.Characters(1, -1).Font.Size;
                    // Count() counts the characters of Text, and each index is passed to
                    // Characters in turn.
                    for (int j = 2; j <= currTextRange.Text.Count(); j++)   // 遍历字体的大小
                    {
                        min = Math.Min(currTextRange.Characters(j, -1).Font.Size, min);  // 获取所选字体的大小
                        max = Math.Max(currTextRange.Characters(j, -1).Font.Size, max);
                    }
                    // Taken once the whole range is known.
                    float startFontSize = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? max : min;     // 递增时开始字体大小为最大号
                    // The message does not end the method. With min equal to max the increment is
                    // 0, so every character is set to the same size again.
                    if (min == max)
                    {
                        MessageBox.Show(StringForMessageBox.toOrder);
                    }

                    // Even step between sizes. Example: 6 characters with sizes ranging from 10 to
                    // 20 give an increment of 2, so ascending sets 10, 12, ..., 20 and descending
                    // sets 20, 18, ..., 10.
                    // A single character gets an increment of 0.
                    float increment = ((max - min) / Math.Max(currTextRange.Text.Count() - 1, 1));                                  //设置字体增量

                    // Sizes follow text order. The first character always gets the start size and
                    // the last gets the opposite extreme.
                    for (int j = 1; j <= currTextRange.Text.Count(); j++)                             //  循环设置字体大小
                    {
                        currTextRange.Characters(j, -1).Font.Size = startFontSize + increment * (j - 1) * sign;
                    }
                    return;
                }

                // 当廷子选择shape图形进行排序时
                else

                {

                    var currShapeRange = currSelection.ShapeRange;
                    if (currSelection.HasChildShapeRange)
                    {
                        currShapeRange = currSelection.ChildShapeRange;
                    }
                    // n counts the top-level shapes, or the child shapes when the selection is
                    // inside a group.
                    int n = currShapeRange.Count;

                    if (n == 1)    // 快速排序，选择当个形状对其中独立组件做 运算
                    {
                        // A single selected shape must be a group. Its items are then resized as
                        // if they had been selected one by one.
                        if (currShapeRange[1].Type == MsoShapeType.msoGroup)
                        {
                            // The extremes start from the first group item and the loop below
                            // widens them.
                            float min = currShapeRange[1].GroupItems[1].Height;
                            float max = currShapeRange[1].GroupItems[1].Height;
                            float minWidth = currShapeRange[1].GroupItems[1].Width;
                            float maxWidth = currShapeRange[1].GroupItems[1].Width;

                            // 获取组内的最大和最小高度，宽度
                            for (int i = 2; i <= currShapeRange[1].GroupItems.Count; i++)
                            {
                                float height = currShapeRange[1].GroupItems[i].Height;
                                float width = currShapeRange[1].GroupItems[i].Width;
                                min = Math.Min(height, min);
                                max = Math.Max(height, max);
                                minWidth = Math.Min(width, minWidth);
                                maxWidth = Math.Max(width, maxWidth);
                            }


                            //确认每个成员的高度和宽度的增量
                            float increment = ((max - min) / (currShapeRange[1].GroupItems.Count - 1));
                            // This is the width step; the line above computes the height step the
                            // same way. Example: 5 items with heights from 20 to 60 give a height
                            // step of 10.
                            float widthIncrement = ((maxWidth - minWidth) / (currShapeRange[1].GroupItems.Count - 1));

                            // As for several shapes, descending starts from the maximum and
                            // subtracts.
                            float currHeight = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? max : min;
                            // The width starts at the same end as the height, so both dimensions
                            // grow, or both shrink, together along the item order.
                            float currWidth = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? maxWidth : minWidth;

                            // 等比例放大高度和宽度
                            for (int j = 1; j <= currShapeRange[1].GroupItems.Count; j++)
                            {
                                float oldHeight = currShapeRange[1].GroupItems[j].Height;
                                // Item j gets start + step × (j - 1) × sign, in GroupItems order
                                // and not in order of original size.
                                currShapeRange[1].GroupItems[j].Height = currHeight + increment * (j - 1) * sign;
                                // Moving Top by half the height change keeps the item's vertical
                                // centre fixed. Example: height 40 to 60 with Top 100 gives Top
                                // 90.
                                currShapeRange[1].GroupItems[j].Top = currShapeRange[1].GroupItems[j].Top - (currShapeRange[1].GroupItems[j].Height - oldHeight) / 2;
                                float oldWidth = currShapeRange[1].GroupItems[j].Width;
                                currShapeRange[1].GroupItems[j].Width = currWidth + widthIncrement * (j - 1) * sign;
                                // The same half-change shift on Left keeps the horizontal centre
                                // fixed while the width changes.
                                currShapeRange[1].GroupItems[j].Left = currShapeRange[1].GroupItems[j].Left - (currShapeRange[1].GroupItems[j].Width - oldWidth) / 2;
                            }
                            return;
                        }
                        else
                        {
                            // A single shape that is not a group cannot be ordered, so the user
                            // gets a message and nothing changes.
                            MessageBox.Show(StringForMessageBox.toChooseGroup);
                            return;
                        }
                    }
                    else if (n >= 2)  // 快速排序，批量选择shape图形，执行排序算法
                    {
                        // Several shapes are handled like group items, but over the selection
                        // itself, in selection order.
                        float min = currShapeRange[1].Height;
                        float max = currShapeRange[1].Height;
                        float minWidth = currShapeRange[1].Width;
                        float maxWidth = currShapeRange[1].Width;
                        for (int i = 2; i <= n; i++)
                        {
                            float height = currShapeRange[i].Height;
                            float width = currShapeRange[i].Width;
                            min = Math.Min(height, min);
                            max = Math.Max(height, max);
                            minWidth = Math.Min(width, minWidth);
                            maxWidth = Math.Max(width, maxWidth);
                        }
                        // Example: three shapes with heights 30, 90 and 60 give a step of 30.
                        // Ascending then sets heights 30, 60 and 90 on shapes 1, 2 and 3 in
                        // selection order.
                        float increment = ((max - min) / (n - 1));//计算高度增量值
                        float widthIncrement = ((maxWidth - minWidth) / (n - 1));
                        float currHeight = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? max : min;//若是递增则应用最大高度，递减则应用最小高度
                        float currWidth = type == string.Join("", StringForEncryFont.daoxu.Split(StringForEncryFont.d.ToArray())) ? maxWidth : minWidth;
                        for (int i = 1; i <= n; i++)
                        {
                            float oldHeight = currShapeRange[i].Height;
                            currShapeRange[i].Height = currHeight + increment * (i - 1) * sign;
                            // The shape is shifted by half its height change, so its vertical
                            // centre stays in place.
                            currShapeRange[i].Top = currShapeRange[i].Top - (currShapeRange[i].Height - oldHeight) / 2;
                            float oldWidth = currShapeRange[i].Width;
                            currShapeRange[i].Width = currWidth + widthIncrement * (i - 1) * sign;
                            currShapeRange[i].Left = currShapeRange[i].Left - (currShapeRange[i].Width - oldWidth) / 2;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Resizing stops at the failing shape. Shapes already changed keep their new
                // sizes, and the message goes to the log.
                Log.WriteLog(e.Message, StringForJson.Intelligent, HttpHelper.api);
            }

        }
    }
}
