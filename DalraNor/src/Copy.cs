using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DalraNor.Utils;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using PowerPointShape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace DalraNor
{
    class Copy
    {
        public string[] matrixShapes = new string[] { };
        public string matrixShapeRange = "";

        private List<ShapeRange> ringShapes = new List<ShapeRange>();
        private ShapeRange prevRange;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearMatrix()
        {
            matrixShapes = new string[] { };
            matrixShapeRange = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyMatrix(List<DalraNor.WpfControl.MartixCopyForm.Data> dataList, ShapeRange range)
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;

            try
            {
                if (selection.Type == PpSelectionType.ppSelectionNone)
                {
                    System.Windows.Forms.MessageBox.Show("정상적인 메트릭스 카피를 위해서 오브젝트를 선택 후 명령어를 실행 하시기 바랍니다.");
                    return;
                }

                Slide activeSlide = AddInInfo.app.ActiveWindow.View.Slide;
                // The previous grid is deleted only when the first selected shape has the name
                // recorded by the last run. Any other selection keeps the old copies on the slide.
                if ((matrixShapeRange == range[1].Name))
                {
                    try
                    {
                        // A delete failure, for example when one of the names no longer exists, is
                        // ignored so that a new grid can still be built.
                        activeSlide.Shapes.Range(matrixShapes).Delete();
                    }
                    catch (Exception)
                    {

                    }
                }


                // Counts are parsed as double and then truncated, so "3.7" becomes 3. Text that
                // does not parse throws, and here that happens outside the try.
                int col = (int)double.Parse(dataList[0].Counts); //열 개수
                int row = (int)double.Parse(dataList[1].Counts); //행 개수
                int xgap = (int)double.Parse(dataList[2].Counts); //오브젝트간 가로
                int ygap = (int)double.Parse(dataList[3].Counts);//오브젝트간 세로

                matrixShapes = new string[] { };
                // The array is sized before the loops fill it, one grid per source object, so zero
                // columns or rows give an empty array and no copies.
                matrixShapes = new string[col * row * range.Count];
                matrixShapeRange = range[1].Name;
                for (int v = 1; v <= range.Count; v++)
                {
                    PowerPointShape obj = range[v];
                    for (int i = 1; i <= row; i++)
                    {
                        for (int j = 1; j <= col; j++)
                        {
                            PowerPointShape shape = obj.Duplicate()[1];

                            // Row offsets start at zero, so the first row of copies shares the
                            // source's Top. With height 50 and gap 10, row 3 sits at Top+120.
                            shape.Top = obj.Top + (obj.Height * (i - 1)) + (ygap * (i - 1));
                            // Column offsets start at j rather than j-1, so the first copy sits
                            // one width plus one gap to the right of the source and the source
                            // itself stays as column zero. With width 100 and gap 10, j=1 gives
                            // Left+110 and j=2 gives Left+220.
                            shape.Left = obj.Left + (obj.Width * (j)) + (xgap * j);
                            // The index is row-major within each source object's grid, so every
                            // copy's name is kept for the next run to delete.
                            matrixShapes[((v - 1) * col * row) + ((i - 1) * col) + (j - 1)] = shape.Name;
                        }
                    }
                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyRing(List<DalraNor.WpfControl.RingCopyForm.Data> dataList, ShapeRange range)
        {

            int num = (int)double.Parse(dataList[0].Counts);
            int num2 = (int)double.Parse(dataList[1].Counts);

            try
            {
                // A range with a different first shape starts a fresh list (Id can only be read
                // from a single shape). Copies made from the old range are forgotten without being
                // deleted.
                if (range[1].Id != prevRange?[1].Id)
                {
                    prevRange = range;
                    ringShapes.Clear();
                }

                // The copies from the previous ring are deleted before the new ring is drawn, so
                // repeated runs replace the ring rather than stack rings. A copy the user already
                // deleted is skipped, as matrix copy does, so a new ring can still be drawn.
                foreach(ShapeRange r in ringShapes)
                {
                    try
                    {
                        r.Delete();
                    }
                    catch (Exception)
                    {

                    }
                }
                ringShapes.Clear();
                // Each selected shape gets its own ring around its own centre.
                for (int q = 1; q <= range.Count; q++)
                {
                    PowerPointShape shapeRange = range[q];
                    PowerPointShape shapeRange2 = range[q];

                    // num3 is the ring radius and num4 is half the copy's width. Both use the same
                    // shape, so the Asin argument is always 1 and num5 is 180. That makes the
                    // fallback count 2 when num is zero or less.
                    float num3 = shapeRange.Width / 2f + (float)num2;
                    float num4 = shapeRange2.Width / 2f + (float)num2;
                    double num5 = Math.Asin((num4 / num3)) * 360.0 / 3.141592653589793;
                    double num6 = (double)((num > 0) ? num : ((int)(360.0 / num5)));
                    // num7 is the angular step in degrees. For example, num=8 gives 45°.
                    double num7 = 360.0 / num6;


                    // The centre is the range's Left and Top shifted by the radius on both axes.
                    float num8 = shapeRange.Left + num3;
                    float num9 = shapeRange.Top + num3;

                    // The loop runs num6 times: the given count, or the fallback when it is zero
                    // or less.
                    for (int i = 0; i < num6; i++)
                    {

                        ShapeRange shapeRange3 = shapeRange2.Duplicate();

                        double num10 = i * num7;

                        // Angles are measured clockwise from the top. Each quadrant folds the
                        // angle back into 0–90° so that tan gives a positive ratio. dy=r/√(tan²+1)
                        // and dx=dy·tan then place the copy's centre on the circle. For example,
                        // at 45° with r=100, dx=dy≈70.7.
                        if (num10 >= 0.0 && num10 < 90.0)
                        {
                            num10 = i * num7;
                            double num11 = Math.Tan((num10 * 3.141592653589793) / 180.0);
                            double num12 = num3 / Math.Sqrt(num11 * num11 + 1.0);
                            double num13 = num12 * num11;
                            shapeRange3.Left = (float)(num8 + num13 - (double)num4);
                            shapeRange3.Top = (float)(num9 - num12 - (double)num4);
                        }
                        else if (num10 == 90.0)
                        {
                            shapeRange3.Left = num8 + num3 - num4;
                            shapeRange3.Top = num9 - num4;
                        }
                        else if (num10 < 180.0)
                        {
                            num10 = 180.0 - i * num7;
                            double num14 = Math.Tan((num10 * 3.141592653589793) / 180.0);
                            double num15 = num3 / Math.Sqrt(num14 * num14 + 1.0);
                            double num16 = num15 * num14;
                            shapeRange3.Left = (float)(num8 + num16 - (double)num4);
                            shapeRange3.Top = (float)(num9 + num15 - (double)num4);
                        }
                        else if (num10 == 180.0)
                        {
                            shapeRange3.Left = num8 - num4;
                            shapeRange3.Top = num9 + num3 - num4;

                        }
                        else if (num10 < 270.0)
                        {
                            num10 = i * num7 - 180.0;
                            double num17 = Math.Tan((num10 * 3.141592653589793) / 180.0);
                            double num18 = num3 / Math.Sqrt(num17 * num17 + 1.0);
                            double num19 = num18 * num17;
                            shapeRange3.Left = (float)(num8 - num19 - (double)num4);
                            shapeRange3.Top = (float)(num9 + num18 - (double)num4);
                        }
                        else if (num10 == 270.0)
                        {
                            shapeRange3.Left = num8 - num3 - num4;
                            shapeRange3.Top = num9 - num4;
                        }
                        else if (num10 < 360.0)
                        {
                            num10 = 360.0 - i * num7;
                            double num20 = Math.Tan((num10 * 3.141592653589793) / 180.0);
                            double num21 = num3 / Math.Sqrt(num20 * num20 + 1.0);
                            double num22 = num21 * num20;
                            shapeRange3.Left = (float)(num8 - (double)num22 - (double)num4);
                            shapeRange3.Top = (float)(num9 - num21 - (double)num4);
                        }
                        else if (num10 == 360.0)
                        {
                            shapeRange3.Left = num8 - num4;
                            shapeRange3.Top = num9 - num3 - num4;
                        }

                        if(!ringShapes.Contains(shapeRange3))
                        {
                            ringShapes.Add(shapeRange3);
                        }

                    }


                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyPath()
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;

            try
            {
                if (selection.Type != PpSelectionType.ppSelectionShapes)
                {
                    MessageBox.Show("정상적인 메트릭스 카피를 위해서 오브젝트를 선택 후 명령어를 실행 하시기 바랍니다.");
                }
                else
                {
                    ShapeRange shapeRange = selection.ShapeRange;
                    // When shapes are selected inside a group, the child selection is used
                    // instead.
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    int count = shapeRange.Count;
                    if (count >= 2)
                    {
                        // Only the first path's type is checked. The last selected shape is the
                        // object that gets copied, not a path.
                        if (shapeRange[1].Type == MsoShapeType.msoAutoShape || shapeRange[1].Type == MsoShapeType.msoFreeform)
                        {
                            string[] array = new string[count - 1];
                            for (int j = 1; j < count; ++j)
                            {
                                PowerPointShape Shape = shapeRange[j];
                                if (Shape.Type == MsoShapeType.msoAutoShape)
                                {
                                    // Inserting a corner node and then deleting node 2 makes the
                                    // autoshape expose editable nodes, which turns it into a
                                    // freeform. This changes the shape on the slide.
                                    Shape.Nodes.Insert(1, MsoSegmentType.msoSegmentLine, MsoEditingType.msoEditingCorner, 0, 0, 0, 0, 0, 0);
                                    Shape.Nodes.Delete(2);
                                }

                                ShapeNodes shapeNodes = Shape.Nodes;
                                List<float> list = new List<float>();
                                List<float> list2 = new List<float>();

                                int num = shapeNodes.Count;
                                for (int k = 1; k <= num; ++k)
                                {
                                    float num2 = Shape.Nodes[k].Points[1, 1];
                                    float num3 = Shape.Nodes[k].Points[1, 2];

                                    // One copy of the last shape is centred on each node. Only the
                                    // first coordinate pair of each node's points is used.
                                    PowerPointShape item = shapeRange[count].Duplicate()[1];
                                    item.Left = num2 - item.Width / 2;
                                    item.Top = num3 - item.Height / 2;
                                }

                                array[j - 1] = Shape.Name;
                            }

                            Slide activeSlide = AddInInfo.app.ActiveWindow.View.Slide;
                            // At the end the paths are reselected, not the copies.
                            activeSlide.Shapes.Range(array).Select(Microsoft.Office.Core.MsoTriState.msoTrue);
                            return;
                        }
                    }

                    MessageBox.Show("정상적인 메트릭스 카피를 위해서 오브젝트를 선택 후 명령어를 실행 하시기 바랍니다.");
                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }

    }
}
