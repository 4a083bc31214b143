/*
 * Removes or clears content in the active PowerPoint presentation: selected shapes, their line,
 * fill or shadow, blank text boxes, placeholders, unused layouts, text and text margins. Most
 * methods read AddInInfo.app.ActiveWindow.Selection and branch on its type. A shape selection acts
 * on the ShapeRange, which is swapped for ChildShapeRange when items inside a group are selected.
 * A slide selection acts on every shape of each selected slide. deleteShapeFill, deleteShapeShadow
 * and deleteShapeLine all pass a type string to deleteShapeAttr, and failures inside the try
 * blocks end the work there and go to Log.WriteLog with the method and file names.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using DalraNor.Utils;
using DalraNor.Common;

namespace DalraNor
{
    /// <summary>
    /// Holds no fields; each public method is a standalone command that reads the current
    /// PowerPoint state through AddInInfo.app when it is called, so an instance can be created and
    /// its methods called in any order.
    /// </summary>
    class AutoDelete
    {
        /// <summary>
        /// Deletes the selected shapes, or the shape whose text is selected. If slides are selected
        /// instead, it deletes every shape on each of them. Any exception ends the loop, and only
        /// its message is logged.
        /// </summary>
        public void deleteShape()
        {
            // The selection is read before the try, so anything thrown while getting it reaches
            // the caller instead of the log.
            Selection pSel = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                //只要有選到shape，無論是否選到整張投影片，直接刪掉選到的shape
                if (pSel.Type == PpSelectionType.ppSelectionShapes || pSel.Type == PpSelectionType.ppSelectionText)
                {
                    ShapeRange sRange = pSel.ShapeRange;
                    // When the user has clicked into a group and picked items inside it,
                    // HasChildShapeRange is true and ChildShapeRange holds only those items, so
                    // just they are deleted and the rest of the group stays.
                    if (pSel.HasChildShapeRange)
                    {
                        sRange = pSel.ChildShapeRange;
                    }
                    // Deleting from the highest index down keeps the remaining indices valid;
                    // going upward with 3 shapes, deleting item 1 would shift the old item 2 to
                    // index 1 and the loop would then skip it.
                    for (int i = sRange.Count; i >= 1; --i)
                    {
                        sRange[i].Delete();
                    }
                }
                else
                {
                    //全部
                    foreach (Slide sld in pSel.SlideRange)
                    {
                        // Any selection type other than shapes or text takes this branch and uses
                        // SlideRange; every shape on each of those slides is deleted, again from
                        // the last index down.
                        for (int i = sld.Shapes.Count; i >= 1; --i)
                        {
                            sld.Shapes[i].Delete();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "deleteShape", "AutoDelete.cs");
            }
        }


        /// <summary>
        /// Hides the line, fill or shadow of the chosen shapes, picked by type: "Line" and "Fill"
        /// select those, and any other string selects Shadow. Only a shape selection or a slide
        /// selection is handled; anything else, such as a text cursor inside a shape, gets a
        /// message box. Shapes are changed rather than removed, so the loops can run forward.
        /// </summary>
        public void deleteShapeAttr(string type)
        {
            Selection pSel = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                // attr is dynamic so the same Visible and Transparency code works on whichever of
                // LineFormat, FillFormat or ShadowFormat was picked; the members are resolved at
                // run time.
                dynamic attr;
                if (pSel.Type == PpSelectionType.ppSelectionShapes)
                {
                    ShapeRange sRange = pSel.ShapeRange;

                    if (pSel.HasChildShapeRange)
                    {
                        sRange = pSel.ChildShapeRange;
                    }

                    for (int i = 1; i <= sRange.Count; ++i)
                    {
                        if(type == "Line")
                            attr = sRange[i].Line;
                        else if(type == "Fill")
                            attr = sRange[i].Fill;
                        else
                            attr = sRange[i].Shadow;

                        // For a group, the attribute picked for the group itself is replaced
                        // inside the loop, and each member's own line, fill or shadow is hidden
                        // instead; groups are opened only one level deep.
                        if (sRange[i].Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
                        {
                            for (int j = 1; j <= sRange[i].GroupItems.Count; ++j)
                            {
                                Shape shape = sRange[i].GroupItems[j];
                                if(type == "Line")
                                    attr = shape.Line;
                                else if (type == "Fill")
                                    attr = shape.Fill;
                                else
                                    attr = shape.Shadow;

                                // Visible is an MsoTriState where msoTrue is -1 and msoFalse is 0,
                                // so -1 means the attribute is currently shown and setting 0 hides
                                // it; attributes already hidden are left untouched.
                                if (attr.Visible == -1)
                                {
                                    attr.Visible = 0;
                                    attr.Transparency = 0;
                                }
                            }
                        }
                        else
                        {
                            if (attr.Visible == -1)
                            {
                                attr.Visible = 0;
                                if (type == "Line")
                                    attr.Transparency = 0;
                            }
                        }

                        
                    }
                }
                else
                {
                    // With slides selected, every top-level shape on each slide is handled the
                    // same way as a selected shape, including opening groups one level into
                    // GroupItems.
                    if (pSel.Type == PpSelectionType.ppSelectionSlides)
                    {
                        foreach (Slide sld in pSel.SlideRange)
                        {
                            for (int i = 1; i <= sld.Shapes.Count; ++i)
                            {
                                if (type == "Line")
                                    attr = sld.Shapes[i].Line;
                                else if (type == "Fill")
                                    attr = sld.Shapes[i].Fill;
                                else
                                    attr = sld.Shapes[i].Shadow;

                                if (sld.Shapes[i].Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
                                {
                                    for (int j = 1; j <= sld.Shapes[i].GroupItems.Count; ++j)
                                    {
                                        Shape shape = sld.Shapes[i].GroupItems[j];

                                        if (type == "Line")
                                            attr = shape.Line;
                                        else if (type == "Fill")
                                            attr = shape.Fill;
                                        else
                                            attr = shape.Shadow;

                                        if (attr.Visible == -1)
                                        {
                                            attr.Visible = 0;
                                            attr.Transparency = 0;
                                        }
                                    }
                                }
                                else if (attr.Visible == -1)
                                {
                                    attr.Visible = 0;
                                    attr.Transparency = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached for any selection that is neither shapes nor slides.
                        System.Windows.Forms.MessageBox.Show("你似乎沒有選到圖形\n無法刪除圖形外條");
                    }
                }
            }
            catch(Exception e) {
                Log.WriteLog(e.Message, "deleteShapeAttr", "AutoDelete.cs");
            }
        }

        /// <summary>
        /// These wrappers pass the fixed strings deleteShapeAttr compares against, so they must
        /// match its comparisons exactly, case included.
        /// </summary>
        public void deleteShapeFill()
        {
            deleteShapeAttr("Fill");
        }

        public void deleteShapeShadow()
        {
            // Any string other than "Line" or "Fill" reaches the Shadow case, so "Shadow" only
            // names the intent.
            deleteShapeAttr("Shadow");
        }

        public void deleteShapeLine()
        {
            deleteShapeAttr("Line");
        }

        /// <summary>
        /// Deletes the blank text boxes: walks every slide in the active presentation, not just the
        /// selection, and deletes each text box for which both the TextFrame and the TextFrame2
        /// HasText values report no text.
        /// </summary>
        public void deleteShapeText()
        {
            // The slide collection is read before the try, so a failure getting the active
            // presentation reaches the caller instead of the log.
            Slides slides = AddInInfo.app.ActivePresentation.Slides;
            try
            {
                foreach (Slide slide in slides)
                {
                    // Walked from the end, so deleting a shape does not skip the one after it.
                    for (int i = slide.Shapes.Count; i >= 1; --i)
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape shape = slide.Shapes[i];
                        // Only shapes whose Type is msoTextBox count; placeholders and autoshapes
                        // with empty text frames are left alone.
                        if (shape.HasTextFrame == Office.MsoTriState.msoTrue && shape.Type == Office.MsoShapeType.msoTextBox)
                        {
                            // A box is deleted only when both HasText values are msoFalse; if
                            // either reports text, it stays.
                            if (shape.TextFrame.HasText == Office.MsoTriState.msoFalse && shape.TextFrame2.HasText == Office.MsoTriState.msoFalse)
                                shape.Delete();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "deleteShapeText", "AutoDelete.cs");
            }
        }

        /// <summary>
        /// Removes placeholders. With shapes selected it deletes every placeholder on the slide
        /// shown in the view, not only the selected shapes; with any other selection it does the
        /// same for each slide in SlideRange.
        /// </summary>
        public void deleteShapesPlaceholders()
        {
            Selection pSel = AddInInfo.app.ActiveWindow.Selection;
            Slide sld = AddInInfo.app.ActiveWindow.View.Slide;
            try
            {
                if (pSel.Type == PpSelectionType.ppSelectionShapes)
                {
                    // Placeholders are deleted from the last index down so that removing one does
                    // not shift the next to an index already passed.
                    for (int i = sld.Shapes.Placeholders.Count; i >= 1; --i)
                    {
                        sld.Shapes.Placeholders[i].Delete();
                    }
                }
                else
                {
                    foreach (Slide tmpSld in pSel.SlideRange)
                    {
                        for (int i = tmpSld.Shapes.Placeholders.Count; i >= 1; --i)
                        {
                            tmpSld.Shapes.Placeholders[i].Delete();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "deleteShapesPlaceholders", "AutoDelete.cs");
            }
        }

        /// <summary>
        /// Tries to delete every custom layout of the presentation's SlideMaster and reports how
        /// many succeeded. Each Delete has its own try, so a layout that cannot be removed is
        /// skipped and not counted while the rest continue; for example, 11 layouts of which 3
        /// throw gives a message with 8.
        /// </summary>
        public void deleteMaster()
        {
            CustomLayouts customLayouts = AddInInfo.app.ActivePresentation.SlideMaster.CustomLayouts;
            int i, cnt = 0;
            // Walked from the last index down so a successful Delete does not shift the layouts
            // still to be tried.
            for (i = customLayouts.Count; i >= 1; --i)
            {
                try
                {
                    AddInInfo.app.ActivePresentation.SlideMaster.CustomLayouts[i].Delete();
                    cnt++;
                }
                catch
                {/*只刪除沒用到的顯示layout*/}
            }
            MessageBox.Show("已刪除" + cnt.ToString() + "個樣式配置");
        }

        /// <summary>
        /// Clears the text of the chosen shapes but keeps the shapes themselves. Groups are opened
        /// one level and each member with a text frame is cleared; shapes without a text frame are
        /// passed over. Only shape and slide selections are handled, and any other selection gets
        /// the message box.
        /// </summary>
        public void deleteText()
        {
            Selection pSel = AddInInfo.app.ActiveWindow.Selection;

            try
            {
                if (pSel.Type == PpSelectionType.ppSelectionShapes)
                {
                    ShapeRange sRange = pSel.ShapeRange;

                    if (pSel.HasChildShapeRange)
                    {
                        sRange = pSel.ChildShapeRange;
                    }

                    // A forward loop is enough here because DeleteText removes text, not shapes,
                    // so Count and the indices do not change.
                    for (int i = 1; i <= sRange.Count; ++i)
                    {
                        if(sRange[i].Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
                        {
                            for(int j = 1; j <= sRange[i].GroupItems.Count; ++j)
                            {
                                if (sRange[i].GroupItems[j].HasTextFrame == Office.MsoTriState.msoTrue)
                                    sRange[i].GroupItems[j].TextFrame.DeleteText();
                            }
                        }
                        else
                        {
                            if (sRange[i].HasTextFrame == Office.MsoTriState.msoTrue)
                                sRange[i].TextFrame.DeleteText();
                        }
                    }
                }
                else
                {
                    // With slides selected, every top-level shape on each slide is cleared, with
                    // groups opened one level as above.
                    if (pSel.Type == PpSelectionType.ppSelectionSlides)
                    {
                        foreach (Slide sld in pSel.SlideRange)
                        {
                            for (int i = 1; i <= sld.Shapes.Count; ++i)
                            {
                                if (sld.Shapes[i].Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
                                {
                                    for (int j = 1; j <= sld.Shapes[i].GroupItems.Count; ++j)
                                    {
                                        if (sld.Shapes[i].GroupItems[j].HasTextFrame == Office.MsoTriState.msoTrue)
                                            sld.Shapes[i].GroupItems[j].TextFrame.DeleteText();
                                    }
                                }
                                else
                                {
                                    if (sld.Shapes[i].HasTextFrame == Office.MsoTriState.msoTrue && sld.Shapes[i].HasTextFrame == Office.MsoTriState.msoTrue)
                                        sld.Shapes[i].TextFrame.DeleteText();
                                }
                                
                            }
                        }
                    }
                    else
                    {
                        // Reached for any selection that is neither shapes nor slides.
                        System.Windows.Forms.MessageBox.Show("你似乎沒有選到圖形\n無法刪除文字方塊");
                    }
                }
            }
            catch(Exception e)
            {
                Log.WriteLog(e.Message, "deleteText", "AutoDelete.cs");
            }
        }

        /// <summary>
        /// Sets all four text margins to zero through TextFrame2. Every shape in the range or on
        /// each slide that has a text frame is touched; pictures and lines are skipped. An
        /// exception stops the remaining shapes and is only logged.
        /// </summary>
        public void deleteTextMargin()
        {
            Selection pSel = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (pSel.Type == PpSelectionType.ppSelectionShapes)
                {
                    Slide sld = AddInInfo.app.ActiveWindow.View.Slide;
                    ShapeRange sRange = pSel.ShapeRange;

                    if (pSel.HasChildShapeRange)
                    {
                        sRange = pSel.ChildShapeRange;
                    }

                    for (int i = 1; i <= sRange.Count; ++i)
                    {
                        // Groups are not opened here, unlike in deleteText; only shapes of the
                        // range or slide that report a text frame themselves are changed.
                        Shape shape = sRange[i];
                        if (shape.HasTextFrame != Office.MsoTriState.msoTrue)
                            continue;
                        // The margins are set in points, so 0 lets the text start at the shape's
                        // edges on all four sides.
                        shape.TextFrame2.MarginLeft = 0;
                        shape.TextFrame2.MarginRight = 0;
                        shape.TextFrame2.MarginTop = 0;
                        shape.TextFrame2.MarginBottom = 0;
                    }
                }
                else
                {
                    if (pSel.Type == PpSelectionType.ppSelectionSlides)
                    {
                        foreach (Slide slide in pSel.SlideRange)
                        {
                            // foreach over Shapes is fine here because changing margins neither
                            // adds nor removes shapes.
                            foreach (Shape shape in slide.Shapes)
                            {
                                if (shape.HasTextFrame != Office.MsoTriState.msoTrue)
                                    continue;
                                shape.TextFrame2.MarginLeft = 0;
                                shape.TextFrame2.MarginRight = 0;
                                shape.TextFrame2.MarginTop = 0;
                                shape.TextFrame2.MarginBottom = 0;
                            }
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("你似乎沒有選到圖形\n無法刪除文字方塊");
                    }
                }
            }
            catch(Exception e){
                // Margins already set before the exception keep their new value; only the
                // remaining shapes are skipped.
                Log.WriteLog(e.Message, "deleteTextMargin", "AutoDelete.cs");
            }
        }
    }
}
