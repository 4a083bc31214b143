/*
 * Removes content and formatting from the active PowerPoint presentation: whole shapes, line, fill
 * or shadow formatting, empty text boxes, placeholders, custom layouts of the slide master, text,
 * and text-frame margins. Most methods read the active window's selection through AddInInfo.app
 * and branch on its type: selected shapes (narrowed to the selected members of a group when there
 * are any) or selected slides, where every shape on each slide is processed. The fill, shadow and
 * line entry points pass a keyword to one shared routine. Each working method except deleteMaster
 * runs inside one try block and logs the exception message with a label, so the first error ends
 * the rest of that run without notice to the user. deleteMaster ignores failures one layout at a
 * time and reports how many succeeded.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using DalraNor.Common;
using DalraNor.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;

namespace DalraNor
{
    /// <summary>
    /// Holds no fields and reads the application object again on every call, so the methods need no
    /// set-up and can be called in any order.
    /// </summary>
    class autoDelete
    {
        //内部处理方法
        //删除形状
        public void deleteShape()
        {
            // The selection is read before the try block, so an error here reaches the caller
            // rather than the log.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if(selection.Type == PpSelectionType.ppSelectionShapes || selection.Type == PpSelectionType.ppSelectionText)
                {
                    // With text selected, the shape holding the text is the one deleted.
                    ShapeRange shapeRange = selection.ShapeRange;
                    // When shapes inside a group are selected, only those members are deleted and
                    // not the whole group.
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    // Deleting shape i shifts the shapes after it down by one, so the loop walks
                    // from Count down to 1. With 3 shapes it deletes 3, then 2, then 1, and every
                    // index still points at a shape.
                    for(int i = shapeRange.Count;i >= 1; i--)
                    {
                        shapeRange[i].Delete();
                    }
                }
                else
                {
                    // Any selection that is not shapes or text is treated as slides. When no slides
                    // are in the selection, reading SlideRange throws and the error is only logged.
                    foreach (Slide slide in selection.SlideRange)
                    {
                        // Empties each selected slide completely, placeholders included, walking
                        // backwards for the same reason as above.
                        for (int i = slide.Shapes.Count; i >= 1; i--)
                        {
                            slide.Shapes[i].Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "删除形状", "错误");
            }
        }
        //删除属性
        public void deleteShapeAttr(string type)
        {
            // The type argument picks the format: "line" gives Line, "fill" gives Fill, and any
            // other string, null included, gives Shadow.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    ShapeRange shapeRange = selection.ShapeRange;
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    for (int i = 1; i <= shapeRange.Count; i++)
                    {
                        // Declared dynamic so that one variable can hold a LineFormat, FillFormat
                        // or ShadowFormat; each has Visible, and only the line format's Weight is
                        // touched.
                        dynamic thisi;
                        if (type == "line") thisi = shapeRange[i].Line;
                        else if (type == "fill") thisi = shapeRange[i].Fill;
                        else thisi = shapeRange[i].Shadow;
                        // For a group, the format read from the group itself is replaced by each
                        // member's format, so the members are changed and not the group's own
                        // format.
                        if (shapeRange[i].Type == MsoShapeType.msoGroup)
                        {
                            for (int k = 1; k <= shapeRange[i].GroupItems.Count; k++)
                            {
                                Shape childshape = shapeRange[i].GroupItems[k];
                                if (type == "line") thisi = childshape.Line;
                                else if (type == "fill") thisi = childshape.Fill;
                                else thisi = childshape.Shadow;
                                // Visible is an MsoTriState, where -1 is msoTrue and 0 is
                                // msoFalse; only formats that are currently shown are hidden, and
                                // hidden ones are left as they are.
                                if (thisi.Visible == -1)
                                {
                                    thisi.Visible = 0;
                                    // For lines the weight is also set to 0, so a hidden outline
                                    // keeps no width.
                                    if (type == "line") thisi.Weight = 0;
                                }
                            }
                        }
                        else
                        {
                            if (thisi.Visible == -1)
                            {
                                thisi.Visible = 0;
                                if (type == "line") thisi.Weight = 0;
                            }
                        }
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    // With slides selected, every shape on each slide gets the same treatment,
                    // group members included. Nothing is deleted, so walking forward is fine.
                    foreach (Slide slide in selection.SlideRange)
                    {
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            dynamic thisi;
                            if (type == "line") thisi = slide.Shapes[i].Line;
                            else if (type == "fill") thisi = slide.Shapes[i].Fill;
                            else thisi = slide.Shapes[i].Shadow;
                            if (slide.Shapes[i].Type == MsoShapeType.msoGroup)
                            {
                                for (int k = 1; k <= slide.Shapes[i].GroupItems.Count; k++)
                                {
                                    Shape childshape = slide.Shapes[i].GroupItems[k];
                                    if (type == "line") thisi = childshape.Line;
                                    else if (type == "fill") thisi = childshape.Fill;
                                    else thisi = childshape.Shadow;
                                    if (thisi.Visible == -1)
                                    {
                                        thisi.Visible = 0;
                                        if (type == "line") thisi.Weight = 0;
                                    }
                                }
                            }
                            else
                            {
                                if (thisi.Visible == -1)
                                {
                                    thisi.Visible = 0;
                                    if (type == "line") thisi.Weight = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Text selections and empty selections fall here and only show a prompt to
                    // select slides first.
                    System.Windows.Forms.MessageBox.Show("请先选中要操作的幻灯片");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "删除属性", "错误");
            }
        }
        //删除填充
        public void deleteShapeFill()
        {
            // The three wrappers differ only in the keyword they pass to deleteShapeAttr.
            deleteShapeAttr("fill");
        }
        //删除阴影
        public void deleteShapeShadow()
        {
            deleteShapeAttr("shadow");
        }
        //删除线条
        public void deleteShapeLine()
        {
            deleteShapeAttr("line");
        }
        //删除文本框
        public void deleteShapeText()
        {

            // Acts on every slide of the active presentation, whatever is selected.
            Slides slides = AddInInfo.app.ActivePresentation.Slides;
            try
            {
                foreach (Slide slide in slides)
                {
                    // Walked from the end, so deleting a shape does not skip the one after it.
                    for (int i = slide.Shapes.Count; i >= 1; i--)
                    {
                        Shape shape = slide.Shapes[i];
                        // Deletes only text boxes that report no text in both the old and the new
                        // text model. This runs over every slide of the presentation, whatever is
                        // selected.
                        if (shape.HasTextFrame == MsoTriState.msoTrue && shape.Type == MsoShapeType.msoTextBox && shape.TextFrame.HasText == MsoTriState.msoFalse && shape.TextFrame2.HasText == MsoTriState.msoFalse)
                        {
                            // Safe inside the backward loop, because the shapes that have not been
                            // visited yet keep their indexes.
                            shape.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "删除空白文本框", "错误");
            }
        }

        //删除占位符
        public void deleteShapesPlaceholders()
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            // The slide currently shown in the window; the shapes branch below uses it instead of
            // the selected shapes.
            Slide slide = AddInInfo.app.ActiveWindow.View.Slide;
            try
            {
                // With shapes selected, all placeholders on the current slide are deleted, not
                // just the selected ones.
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    // Walked backwards so that each deletion leaves the lower placeholder indexes
                    // unchanged.
                    for (int i = slide.Shapes.Placeholders.Count; i >= 1; i--)
                    {
                        slide.Shapes.Placeholders[i].Delete();
                    }
                }
                else
                {
                    // Any other selection type is read as slides; if the selection holds none, the
                    // error goes to the log.
                    foreach (Slide s in selection.SlideRange)
                    {
                        for (int i = s.Shapes.Placeholders.Count; i >= 1; i--)
                        {
                            s.Shapes.Placeholders[i].Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "删除占位符", "错误");
            }
        }

        //删除版式
        public void deleteMaster()
        {
            // Only the layouts of the presentation's SlideMaster are visited.
            var customLayouts = AddInInfo.app.ActivePresentation.SlideMaster.CustomLayouts;
            int layoutCount = 0;
            // Walked from the last layout down, so deleting layout i leaves layouts 1 to i-1 in
            // place.
            for (int i = customLayouts.Count; i >= 1; i--)
            {
                try
                {
                    // A layout that cannot be deleted, such as one still used by a slide, throws;
                    // the empty catch skips it and it is not counted. For example, 11 layouts of
                    // which 2 are in use give a count of 9.
                    AddInInfo.app.ActivePresentation.SlideMaster.CustomLayouts[i].Delete();
                    layoutCount++;
                }
                catch { }
            }
            // The message reports only successful deletions and tells the user that some items
            // failing is normal.
            System.Windows.Forms.MessageBox.Show("删除项"+ layoutCount.ToString()+"，有几项无法删除属正常现象。");
        }
        //删除文字
        public void deleteText()
        {
            // Clears the text but keeps the shapes, frames and formatting.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    ShapeRange shapeRange = selection.ShapeRange;
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    // Nothing is removed from the range, so a forward loop keeps its indexes
                    // valid.
                    for (int i = 1; i <= shapeRange.Count; i++)
                    {
                        if (shapeRange[i].Type == MsoShapeType.msoGroup)
                        {
                            // Inside a group, each member with a text frame is cleared; members
                            // without one are skipped.
                            for (int k = 1; k <= shapeRange[i].GroupItems.Count; k++)
                            {
                                if (shapeRange[i].GroupItems[k].HasTextFrame == MsoTriState.msoTrue)
                                {
                                    shapeRange[i].GroupItems[k].TextFrame.DeleteText();
                                }
                            }
                        }
                        else
                        {
                            // Shapes without a text frame, such as pictures, are passed over
                            // instead of throwing.
                            if (shapeRange[i].HasTextFrame == MsoTriState.msoTrue)
                                shapeRange[i].TextFrame.DeleteText();
                        }
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    foreach (Slide slide in selection.SlideRange)
                    {
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            if (slide.Shapes[i].Type == MsoShapeType.msoGroup)
                            {
                                for (int k = 1; k <= slide.Shapes[i].GroupItems.Count; k++)
                                {
                                    if (slide.Shapes[i].GroupItems[k].HasTextFrame == MsoTriState.msoTrue)
                                    {
                                        slide.Shapes[i].GroupItems[k].TextFrame.DeleteText();
                                    }
                                }
                            }
                            else
                            {
                                // Non-group shapes on selected slides are cleared only when they
                                // have a text frame.
                                if (slide.Shapes[i].HasTextFrame == MsoTriState.msoTrue && slide.Shapes[i].HasTextFrame == MsoTriState.msoTrue)
                                    slide.Shapes[i].TextFrame.DeleteText();
                            }
                        }
                    }
                }
                else
                {
                    // A text or empty selection only shows the prompt to select slides first.
                    System.Windows.Forms.MessageBox.Show("请先选中要操作的幻灯片");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "删除文字", "错误");
            }
        }
        //删除文本边距
        public void deleteTextMargin()
        {
            // Sets the inner margins of text frames to zero so the text sits against the shape's
            // edges.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;
                    ShapeRange shapeRange = selection.ShapeRange;
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    // Every selected shape with a text frame gets zero margins on all four sides;
                    // pictures and lines are skipped.
                    for (int i = 1; i <= shapeRange.Count; i++)
                    {
                        Shape shapei = shapeRange[i];
                        // Shapes without a text frame would fail on TextFrame2, so they are
                        // skipped before the margins are set.
                        if (shapei.HasTextFrame != MsoTriState.msoTrue)
                            continue;
                        // TextFrame2 margins are in points; setting all four to 0 removes the
                        // padding on every side.
                        shapei.TextFrame2.MarginLeft = 0;
                        shapei.TextFrame2.MarginRight = 0;
                        shapei.TextFrame2.MarginTop = 0;
                        shapei.TextFrame2.MarginBottom = 0;
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    foreach (Slide slide in selection.SlideRange)
                    {
                        // Applies to all shapes on each selected slide, with the same rule.
                        foreach (Shape shape in slide.Shapes)
                        {
                            if (shape.HasTextFrame != MsoTriState.msoTrue)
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
                    // Text and empty selections only show the prompt.
                    System.Windows.Forms.MessageBox.Show("请先选中要操作的幻灯片");
                }
            }
            catch (Exception ex)
            {
                // Margins already set before the error stay set; the remaining shapes are left
                // unchanged.
                Log.WriteLog(ex.Message, "删除文本边距", "错误");
            }
        }        
        
    }
}
