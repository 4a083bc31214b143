/*
 * Turns selected PowerPoint content into pictures, either in place on the slide or as PNG files on
 * disk. exportToPNG and exportToJPG copy each selected shape, or every shape on each selected
 * slide, through the clipboard, paste it back as a PNG or JPG picture centred where the original
 * was, and delete the original. exportByBatch leaves the slides alone and writes PNG files into a
 * folder beside the saved presentation, then opens that folder in Explorer. All three read the
 * active window's selection, show a message when nothing is selected, and send any exception
 * raised inside their try block to the crash log.
 */
using DalraNor.Common;
using DalraNor.Utils;
using System;
using System.Linq;
using System.Windows.Forms;
using Office = Microsoft.Office.Interop;
using MsoTool = Microsoft.Office.Tools.Ribbon;
using PowerPointTools = Microsoft.Office.Tools;

namespace DalraNor
{
    class Export
    {
        /// <summary>
        /// Shapes are replaced on the slide shown in the view; slides have each of their shapes
        /// replaced in turn. A selection of any other type, such as text, matches no branch and the
        /// method does nothing.
        /// </summary>
        public void exportToPNG()
        {
            // Both are read before the try block, so an error getting the window, its selection or
            // the viewed slide reaches the caller instead of the log.
            Office::PowerPoint.Selection oSelection = AddInInfo.app.ActiveWindow.Selection;
            Office::PowerPoint.Slide currSlide = AddInInfo.app.ActiveWindow.View.Slide;
            try
            {
                if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionNone)
                {
                    MessageBox.Show("請選擇您要匯出的物件！");
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    foreach (Office::PowerPoint.Shape sh in oSelection.ShapeRange)
                    {
                        sh.Copy();
                        // PasteSpecial returns a range of the pasted shapes, and index 1 is its
                        // first item because interop collections start at 1.
                        Office::PowerPoint.Shape newShape = currSlide.Shapes.PasteSpecial(Office::PowerPoint.PpPasteDataType.ppPastePNG, Microsoft.Office.Core.MsoTriState.msoFalse, string.Empty, 0, string.Empty, Microsoft.Office.Core.MsoTriState.msoFalse)[1];
                        // Scaling the height by 1 relative to the original size sets the picture
                        // to its native size, about its middle, before it is positioned.
                        newShape.ScaleHeight(1.00f, Microsoft.Office.Core.MsoTriState.msoTrue,
                                Microsoft.Office.Core.MsoScaleFrom.msoScaleFromMiddle);
                        // Centres the picture on the original's centre, because the picture's size
                        // can differ from the shape's. Example: Left 100 and Width 200 give a
                        // centre of 200, so a picture 180 wide gets Left 110.
                        newShape.Left = sh.Left + sh.Width / 2 - newShape.Width / 2;
                        newShape.Top = sh.Top + sh.Height / 2 - newShape.Height / 2;
                        // The original is removed only after its position and size have been read
                        // for the centring above.
                        sh.Delete();
                        // Adds each new picture to the selection so that, once the loop ends,
                        // every converted shape is selected.
                        newShape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
                    }
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionSlides)
                {
                    foreach (Office::PowerPoint.Slide slide in oSelection.SlideRange)
                    {
                        // Counts down so that deleting shape i never shifts indices 1 to i-1,
                        // which are still to be visited, and positions from i upward are never
                        // visited again.
                        for (int i = slide.Shapes.Count; i >= 1; i--)
                        {
                            slide.Shapes[i].Copy();
                            Office::PowerPoint.Shape newShape = slide.Shapes.PasteSpecial(Office::PowerPoint.PpPasteDataType.ppPastePNG, Microsoft.Office.Core.MsoTriState.msoFalse, string.Empty, 0, string.Empty, Microsoft.Office.Core.MsoTriState.msoFalse)[1];
                            newShape.ScaleHeight(1.00f, Microsoft.Office.Core.MsoTriState.msoTrue,
                                    Microsoft.Office.Core.MsoScaleFrom.msoScaleFromMiddle);
                            newShape.Left = slide.Shapes[i].Left + slide.Shapes[i].Width / 2 - newShape.Width / 2;
                            newShape.Top = slide.Shapes[i].Top + slide.Shapes[i].Height / 2 - newShape.Height / 2;
                            slide.Shapes[i].Delete();
                        }
                    }
                    // Shown once after all selected slides are done; an exception skips it and
                    // goes to the log.
                    MessageBox.Show("匯出所選投影片裡的所有圖形成PNG檔。若有群組化的圖形，可連續進行匯出多次。");
                }
            }
            catch (Exception ex)
            {
                // 將錯誤寫入LOG檔
                Log.WriteLog(ex.Message, "/Log/CrashLog.html", Log.LEVEL_ERROR);
            }
        }

        /// <summary>
        /// Follows the same flow as exportToPNG but pastes JPG pictures, and in the slides branch
        /// it deletes the originals only under the condition checked below.
        /// </summary>
        public void exportToJPG()
        {
            Office::PowerPoint.Selection oSelection = AddInInfo.app.ActiveWindow.Selection;
            Office::PowerPoint.Slide currSlide = AddInInfo.app.ActiveWindow.View.Slide;
            try
            {
                if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionNone)
                {
                    MessageBox.Show("請選擇您要匯出的物件！");
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    foreach (Office::PowerPoint.Shape sh in oSelection.ShapeRange)
                    {
                        sh.Copy();
                        Office::PowerPoint.Shape newShape = currSlide.Shapes.PasteSpecial(Office::PowerPoint.PpPasteDataType.ppPasteJPG, Microsoft.Office.Core.MsoTriState.msoFalse, string.Empty, 0, string.Empty, Microsoft.Office.Core.MsoTriState.msoFalse)[1];
                        newShape.ScaleHeight(1.00f, Microsoft.Office.Core.MsoTriState.msoTrue,
                                Microsoft.Office.Core.MsoScaleFrom.msoScaleFromMiddle);
                        newShape.Left = sh.Left + sh.Width / 2 - newShape.Width / 2;
                        newShape.Top = sh.Top + sh.Height / 2 - newShape.Height / 2;
                        sh.Delete();
                        // Adds the picture to the selection, as in exportToPNG.
                        newShape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
                    }
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionSlides)
                {
                    foreach (Office::PowerPoint.Slide slide in oSelection.SlideRange)
                    {
                        for (int i = slide.Shapes.Count; i >= 1; i--)
                        {
                            slide.Shapes[i].Copy();
                            Office::PowerPoint.Shape newShape = slide.Shapes.PasteSpecial(Office::PowerPoint.PpPasteDataType.ppPasteJPG, Microsoft.Office.Core.MsoTriState.msoFalse, string.Empty, 0, string.Empty, Microsoft.Office.Core.MsoTriState.msoFalse)[1];
                            newShape.ScaleHeight(1.00f, Microsoft.Office.Core.MsoTriState.msoTrue,
                                    Microsoft.Office.Core.MsoScaleFrom.msoScaleFromMiddle);
                            newShape.Left = slide.Shapes[i].Left + slide.Shapes[i].Width / 2 - newShape.Width / 2;
                            newShape.Top = slide.Shapes[i].Top + slide.Shapes[i].Height / 2 - newShape.Height / 2;
                            // HasChildShapeRange describes the window's selection, not shape i, so
                            // one result applies to every shape on every selected slide: either
                            // all originals are deleted or all are kept beside their JPG copies.
                            if (!oSelection.HasChildShapeRange)
                            {
                                slide.Shapes[i].Delete();
                            }                            
                        }
                    }
                    MessageBox.Show("匯出所選投影片裡的所有圖形成JPG檔。若有群組化的圖形，可連續進行匯出多次。");
                }
            }
            catch (Exception ex)
            {
                // 將錯誤寫入LOG檔
                Log.WriteLog(ex.Message, "/Log/CrashLog.html", Log.LEVEL_ERROR);
            }
        }

        /// <summary>
        /// With shapes selected, each selected shape is written; with slides selected, only picture
        /// shapes on those slides are. Files land in a folder named after the presentation, e.g.
        /// Report.pptx gives a Report folder beside it holding Report_N.png files.
        /// </summary>
        public void exportByBatch()
        {
            Office::PowerPoint.Selection oSelection = AddInInfo.app.ActiveWindow.Selection;
            Office::PowerPoint.Slide currSlide = AddInInfo.app.ActiveWindow.View.Slide;
            try
            {
                if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionNone)
                {
                    MessageBox.Show("請選擇您要匯出的物件！");
                }
                // The pictures go into a folder beside the presentation, so it must have been saved.
                else if (AddInInfo.app.ActivePresentation.Path.Length == 0)
                {
                    MessageBox.Show("請先儲存簡報，再批次匯出！");
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    Office::PowerPoint.ShapeRange shapeRange = oSelection.ShapeRange;

                    String presentationName = AddInInfo.app.ActivePresentation.Name;
                    // ".pptx" is checked first, so "a.pptx" does not become "ax".
                    if (presentationName.Contains(".pptx"))
                    {
                        presentationName = presentationName.Replace(".pptx", "");
                    }
                    // This runs even after the .pptx step, so a.ppt.pptx becomes a. Both checks
                    // are case-sensitive, so Report.PPTX keeps its extension in the folder and
                    // file names.
                    if (presentationName.Contains(".ppt"))
                    {
                        presentationName = presentationName.Replace(".ppt", "");
                    }

                    // CreateDirectory runs only when the folder is missing, so files from earlier
                    // exports stay in place.
                    string savePath = AddInInfo.app.ActivePresentation.Path + "\\" + presentationName + "\\";
                    if (!System.IO.Directory.Exists(savePath))
                    {
                        System.IO.Directory.CreateDirectory(savePath);
                    }

                    // Interop ranges are 1-based, so the loop runs from 1 to count inclusive.
                    int count = shapeRange.Count;
                    for (int i = 1; i <= count; i++)
                    {
                        Office::PowerPoint.Shape shape = shapeRange[i];

                        System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(savePath);
                        // The number starts at the count of files already in the folder plus one,
                        // and moves past any name already taken,
                        // so an earlier picture is never overwritten. With 3 files present the next
                        // file is _4, and the folder is read again before every export.
                        int number = root.GetFiles().Length + 1;
                        while (System.IO.File.Exists(savePath + presentationName + '_' + number + ".png")) number++;
                        String fileName = presentationName + '_' + number.ToString();

                        // Export writes the file straight from the shape; the shape itself stays
                        // on the slide.
                        shape.Export(savePath + fileName + ".png", Office::PowerPoint.PpShapeFormat.ppShapeFormatPNG,
                                0, 0, Office::PowerPoint.PpExportMode.ppRelativeToSlide);
                    }

                    // Opens the folder only after every file is written; an exception earlier
                    // skips it.
                    System.Diagnostics.Process.Start("explorer.exe", savePath);
                }
                else if (oSelection.Type == Office::PowerPoint.PpSelectionType.ppSelectionSlides)
                {
                    String presentationName = AddInInfo.app.ActivePresentation.Name;
                    if (presentationName.Contains(".pptx"))
                    {
                        presentationName = presentationName.Replace(".pptx", "");
                    }
                    if (presentationName.Contains(".ppt"))
                    {
                        presentationName = presentationName.Replace(".ppt", "");
                    }

                    String savePath = AddInInfo.app.ActivePresentation.Path + "\\" + presentationName + "\\";
                    if (!System.IO.Directory.Exists(savePath))
                    {
                        System.IO.Directory.CreateDirectory(savePath);
                    }

                    foreach (Office::PowerPoint.Slide slide in oSelection.SlideRange)
                    {
                        // Shapes.Count is read again on each pass, but nothing is added or removed
                        // here, so it stays fixed.
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            Office::PowerPoint.Shape shape = slide.Shapes[i];

                            // Only pictures are written in this branch, unlike the shapes branch,
                            // which writes any selected shape.
                            if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPicture)
                            {
                                System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(savePath);
                                // GetFiles counts every file in the folder, not only this
                                // presentation's PNGs, so unrelated files also raise the starting
                                // number before the while loop skips names in use.
                                int number = root.GetFiles().Length + 1;
                                while (System.IO.File.Exists(savePath + presentationName + '_' + number + ".png")) number++;
                                String fileName = presentationName + '_' + number.ToString();

                                shape.Export(savePath + fileName + ".png", Office::PowerPoint.PpShapeFormat.ppShapeFormatPNG,
                                        0, 0, Office::PowerPoint.PpExportMode.ppRelativeToSlide);
                            }
                        }
                    }

                    // Opens the folder once all selected slides are done.
                    System.Diagnostics.Process.Start("explorer.exe", savePath);
                }
            }
            catch (Exception ex)
            {
                // 將錯誤寫入LOG檔
                Log.WriteLog(ex.Message, "/Log/CrashLog.html", Log.LEVEL_ERROR);
            }
        }
    }
}
