/*
 * Turns what the user has selected in the active PowerPoint window into pictures, either in place
 * or as files. The PNG and JPG methods copy each selected shape, or every shape on each selected
 * slide, to the clipboard, paste it back as a picture of that format at its original size, centre
 * it where the source stood, and then delete the source (the JPG slide path does this only when
 * the selection has no child shape range). The batch method leaves the slides unchanged and writes
 * PNG files into a folder beside the saved presentation, then opens that folder in Explorer. All
 * three reach PowerPoint through AddInInfo.app, keep no state of their own, and send caught
 * exceptions to the log instead of the user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System.Runtime.CompilerServices;
using DalraNor.Utils;

namespace DalraNor
{
    class export
    {
        /// <summary>
        /// 导出选中页为PNG
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void exportToPNG()
        {
            //Powerpoint.Selection类-表示活动窗口或活动窗格中的活动选定内容或插入点
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            // The selection and the current slide are read before the try block, so an exception
            // raised by either of them reaches the caller and is not logged.
            Slide sCurrent = AddInInfo.app.ActiveWindow.View.Slide; //当前活动幻灯片
            try
            {
                // Any other selection type, such as text, matches none of the branches and returns
                // without a message.
                if (selection.Type == PpSelectionType.ppSelectionNone)
                {
                    System.Windows.Forms.MessageBox.Show("没有选中的幻灯片页");
                    return;
                }

                //选中幻灯片里的元素
                else if (selection.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    // Pictures made from a shape selection are pasted onto the slide shown in the
                    // view, not onto the slide the source shape belongs to.
                    foreach (Shape shape in selection.ShapeRange)
                    {
                        shape.Copy(); //从演示文稿中选中的形状区域拷贝形状 
                        // PasteSpecial returns a ShapeRange; index 1 is the first pasted shape,
                        // because COM collections start at 1.
                        Shape shp = sCurrent.Shapes.PasteSpecial(PpPasteDataType.ppPastePNG, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse)[1]; //粘贴成PNG
                        // Scaling the height by 1.0 relative to the original size returns the
                        // picture to its native size after the paste.
                        shp.ScaleHeight(1.0f, MsoTriState.msoTrue, MsoScaleFrom.msoScaleFromMiddle); //缩放像素高度-MsoScaleFrom.msoScaleFromMiddle-以形状的中心位置为基准
                        // The new picture is centred on the old shape: a source with Left 100 and
                        // Width 200 has its centre at 200, so a 150-wide picture gets Left 200 -
                        // 75 = 125.
                        shp.Left = shape.Left + shape.Width / 2 - shp.Width / 2; //绝对位置计算left
                        shp.Top = shape.Top + shape.Height / 2 - shp.Height / 2; //绝对位置计算top
                        // The source is deleted only after its Left, Top, Width and Height have
                        // been used for the centring above.
                        shape.Delete();
                        // Each call replaces the selection, so after the loop only the last new
                        // picture is selected.
                        shp.Select(MsoTriState.msoTrue); //选中
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    foreach (Slide sld in selection.SlideRange)
                    {
                        // The loop runs from the highest index down. A paste appends the picture
                        // after the last shape, and deleting shape i shifts only the shapes above
                        // it. Counting down therefore keeps index i on an original shape and never
                        // reaches the new pictures.
                        for (int i = sld.Shapes.Count; i >= 1; i--)
                        {
                            sld.Shapes[i].Copy(); //拷贝形状到剪切板
                            Shape shp = sld.Shapes.PasteSpecial(PpPasteDataType.ppPastePNG, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse)[1]; //粘贴成PNG
                            shp.ScaleHeight(1.0f, MsoTriState.msoTrue, MsoScaleFrom.msoScaleFromMiddle); //缩放像素高度-MsoScaleFrom.msoScaleFromMiddle-以形状的中心位置为基准
                            shp.Left = sld.Shapes[i].Left + sld.Shapes[i].Width / 2 - shp.Width / 2; //绝对位置计算left
                            shp.Top = sld.Shapes[i].Top + sld.Shapes[i].Height / 2 - shp.Height / 2; //绝对位置计算top
                            sld.Shapes[i].Delete();
                        }
                    }
                    // This message appears once after every selected slide has been processed,
                    // even if those slides held no shapes.
                    System.Windows.Forms.MessageBox.Show("幻灯片里的图片已经转换为PNG格式");

                }
            }
            catch (Exception e)
            {
                // Only the exception message is written to the log, and the user sees no prompt.
                // Shapes already converted before the failure stay converted.
                Common.Log.WriteLog(e.Message, "异常捕获", "Excel.Application.Export.exportToPNG");
            }
        }

        /// <summary>
        /// 导出选中页为JPG
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void exportToJPG()
        {
            //Powerpoint.Selection类-表示活动窗口或活动窗格中的活动选定内容或插入点
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            Slide sCurrent = AddInInfo.app.ActiveWindow.View.Slide; //当前活动幻灯片
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionNone)
                {
                    System.Windows.Forms.MessageBox.Show("没有选中的幻灯片页");
                    return;
                }

                //选中幻灯片里的元素
                else if (selection.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    foreach (Shape shape in selection.ShapeRange)
                    {
                        //存储东西到系统剪切板
                        shape.Copy(); //从演示文稿中选中的形状区域拷贝形状 

                        //粘贴剪切板里的东西到PPT里
                        Shape shp = sCurrent.Shapes.PasteSpecial(PpPasteDataType.ppPasteJPG, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse)[1]; //粘贴成JPG
                        // The scaling and centring here match the PNG method; only the paste
                        // format differs.
                        shp.ScaleHeight(1.0f, MsoTriState.msoTrue, MsoScaleFrom.msoScaleFromMiddle); //缩放像素高度-MsoScaleFrom.msoScaleFromMiddle-以形状的中心位置为基准
                        shp.Left = shape.Left + shape.Width / 2 - shp.Width / 2; //绝对位置计算left
                        shp.Top = shape.Top + shape.Height / 2 - shp.Height / 2; //绝对位置计算top
                        shape.Delete();
                        shp.Select(MsoTriState.msoTrue); //选中
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    foreach (Slide sld in selection.SlideRange)
                    {
                        for (int i = sld.Shapes.Count; i >= 1; i--)
                        {
                            sld.Shapes[i].Copy(); //拷贝形状到剪切板
                            Shape shp = sld.Shapes.PasteSpecial(PpPasteDataType.ppPasteJPG, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse)[1]; //粘贴成JPG
                            shp.ScaleHeight(1.0f, MsoTriState.msoTrue, MsoScaleFrom.msoScaleFromMiddle); //缩放像素高度-MsoScaleFrom.msoScaleFromMiddle-以形状的中心位置为基准
                            shp.Left = sld.Shapes[i].Left + sld.Shapes[i].Width / 2 - shp.Width / 2; //绝对位置计算left
                            shp.Top = sld.Shapes[i].Top + sld.Shapes[i].Height / 2 - shp.Height / 2; //绝对位置计算top

                            // The source shape is deleted only when the selection reports no child
                            // shape range. Otherwise the source and the new JPG both stay on the
                            // slide.
                            if (selection.HasChildShapeRange == false)
                            {
                                sld.Shapes[i].Delete();
                            }
                            //生成JPG的原图删除掉。
                        }
                    }
                    System.Windows.Forms.MessageBox.Show("幻灯片里的图片已经转换为JPG格式");
                }
            }
            catch (Exception e)
            {
                Common.Log.WriteLog(e.Message, "异常捕获", "Excel.Application.Export.exportToPNG");
            }
        }

        /// <summary>
        /// 批量把选中页的元素导出为图片
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void exportByBatch()
        {
            //Powerpoint.Selection类-表示活动窗口或活动窗格中的活动选定内容或插入点
            Selection selection = AddInInfo.app.ActiveWindow.Selection;

            Slide sCurrent = AddInInfo.app.ActiveWindow.View.Slide; //当前活动幻灯片
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionNone)
                {
                    System.Windows.Forms.MessageBox.Show("没有选中的幻灯片页");
                    return;
                }
                // 图片导出到演示文稿旁的文件夹，所以演示文稿须先保存
                else if (AddInInfo.app.ActivePresentation.Path.Length == 0)
                {
                    System.Windows.Forms.MessageBox.Show("请先保存演示文稿，再批量导出！");
                    return;
                }

                //选中幻灯片里的元素
                else if (selection.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    ShapeRange shapeRange = selection.ShapeRange;
                    //取得PPT文件的名字，并去掉扩展名
                    string name = AddInInfo.app.ActivePresentation.Name;
                    // ".pptx" must be stripped before ".ppt", because ".ppt" is contained in
                    // ".pptx". Reversing the order would turn "Deck.pptx" into "Deckx" instead of
                    // "Deck". Replace removes every occurrence, including one in the middle of the
                    // name.
                    if (name.Contains(".pptx"))
                    {
                        name = name.Replace(".pptx", "");
                    }

                    if (name.Contains(".ppt"))
                    {
                        name = name.Replace(".ppt", "");
                    }

                    //计算得出最终要输出的位置
                    string filePath = AddInInfo.app.ActivePresentation.Path + "\\" + name + "文稿元素图片" + "\\";
                    //——>设置文件路径
                    if (!System.IO.Directory.Exists(filePath)) //如果不存在，就创建file文件夹
                    {
                        System.IO.Directory.CreateDirectory(filePath);
                    } //判断文件夹是否存在

                    // The shape count is read once, before the loop; exporting does not change the
                    // range.
                    for (int i = 1, count = shapeRange.Count; i <= count; i++)
                    {
                        //获得选中元素中的其中某一个元素
                        Microsoft.Office.Interop.PowerPoint.Shape shape = shapeRange[i];
                        System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(filePath);
                        // The number starts at the count of all files already
                        // in the folder plus one, and moves past any name already taken, so an
                        // earlier picture is never overwritten. With 3 files, the next export is
                        // numbered 4. The folder is re-read each pass so every export gets the next
                        // number. Files of any type count toward it.
                        int number = root.GetFiles().Length + 1; //提取文件夹内的文件数，方便文件命名的编写。
                        while (System.IO.File.Exists(filePath + name + "_PPTPicture_十进位制整型----十进位制整型" + number + ".png")) number++;
                        string fileName = name + "_PPTPicture_十进位制整型----十进位制整型" + number.ToString();
                        // Export writes the shape alone as a PNG file; the slide itself is not
                        // modified.
                        shape.Export(filePath + fileName + ".png", PpShapeFormat.ppShapeFormatPNG, 0, 0, PpExportMode.ppRelativeToSlide);
                    }

                    //调用文件资源管理器打开文件夹
                    System.Diagnostics.Process.Start("explorer", filePath);
                }

                //选中幻灯片
                else if (selection.Type == PpSelectionType.ppSelectionSlides)
                {
                    //取得PPT文件的名字，并去掉扩展名
                    string name = AddInInfo.app.ActivePresentation.Name;
                    // The name is stripped in the same order as in the shape branch, for the same
                    // reason.
                    if (name.Contains(".pptx"))
                    {
                        name = name.Replace(".pptx", "");
                    }

                    if (name.Contains(".ppt"))
                    {
                        name = name.Replace(".ppt", "");
                    }

                    //计算得出最终要输出的位置
                    string filePath = AddInInfo.app.ActivePresentation.Path + "\\" + name + "文稿元素图片" + "\\";
                    //——>设置文件路径

                    if (!System.IO.Directory.Exists(filePath)) //如果不存在，就创建file文件夹
                    {
                        System.IO.Directory.CreateDirectory(filePath);
                    } //判断文件夹是否存在

                    foreach (Slide sld in selection.SlideRange)
                    {
                        // Counting up is enough here, because nothing is added to or removed from
                        // the slide during this loop.
                        for (int i = 1; i <= sld.Shapes.Count; i++)
                        {
                            Shape shape = sld.Shapes[i];
                            // In the slide branch only shapes whose type is picture are exported.
                            // Text boxes, autoshapes and other shapes are skipped, unlike in the
                            // shape branch, which exports every selected shape.
                            if (shape.Type == MsoShapeType.msoPicture)
                            {
                                System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(filePath);
                                // This uses the same numbering as the shape branch: the folder is
                                // re-counted and the number bumped past any taken name before each
                                // picture.
                                int number = root.GetFiles().Length + 1; //文件夹里的文件统计数量获得的个数，为了方便文件命名的编写。
                                while (System.IO.File.Exists(filePath + name + "_PPTPicture_十进位制整型----十进位制整型" + number + ".png")) number++;
                                string fileName = name + "_PPTPicture_十进位制整型----十进位制整型" + number.ToString();
                                shape.Export(filePath + fileName + ".png", PpShapeFormat.ppShapeFormatPNG, 0, 0, PpExportMode.ppRelativeToSlide);
                            }
                        }
                    }

                    //调用文件资源管理器打开文件夹
                    System.Diagnostics.Process.Start("explorer", filePath);
                }
            }
            catch (Exception e)
            {
                // The slide branch can fail after some files have been written. Those files stay
                // on disk, and Explorer is not opened.
                Common.Log.WriteLog(e.Message, "异常捕获", "Excel.Application.Export.exportToPNG");
            }
        }

        /// <summary>
        /// The constructor does nothing, because the class keeps no fields; each method reads
        /// everything it needs from AddInInfo.app when called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public export()
        {

        }
    }
}
