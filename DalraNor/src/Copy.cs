/*
 * Duplicates selected PowerPoint shapes in three layouts: a grid of copies beside each source, a
 * ring of copies around each source, and copies of one marker shape centred on every node of other
 * paths. The grid and ring methods read their numbers as strings from form data lists. They also
 * keep the names or ranges of the copies they made, so a repeat run on the same first source
 * deletes the previous copies first. clearMatrix drops the grid record, and path copy keeps no
 * state. Failures inside each method's try block are written to the log rather than rethrown.
 */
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
        /// <summary>
        /// Names of the copies from the last grid run, in row-major order per source; the next run
        /// on the same first source deletes them by name.
        /// </summary>
        public string[] matrixShapes = new string[] { };
        /// <summary>
        /// Name of the first source shape of the last grid run, or empty when no grid is recorded.
        /// </summary>
        public string matrixShapeRange = "";

        /// <summary>
        /// Ranges returned by each Duplicate in the last ring run, one per copy, deleted at the
        /// start of the next run.
        /// </summary>
        private List<ShapeRange> ringShapes = new List<ShapeRange>();
        /// <summary>
        /// Range that started the current ring list; null before the first run, which the
        /// null-conditional comparison turns into a mismatch.
        /// </summary>
        private ShapeRange prevRange;

        /// <summary>
        /// Forgets the recorded grid without deleting its shapes, so the next copyMatrix run leaves
        /// the old copies on the slide.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearMatrix()
        {
            matrixShapes = new string[] { };
            matrixShapeRange = "";
        }

        /// <summary>
        /// Reads column count, row count and horizontal and vertical gaps from the first four
        /// entries of dataList, then builds one grid of copies per shape in range. Each value is
        /// parsed as a double and truncated, so "3.7" gives 3.
        /// </summary>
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
                // Only a rerun whose first source has the recorded name removes the old grid; a
                // different source leaves the old copies in place. A delete failure is ignored so
                // the new grid is still drawn.
                if ((matrixShapeRange == range[1].Name))
                {
                    try
                    {
                        activeSlide.Shapes.Range(matrixShapes).Delete();
                    }
                    catch (Exception)
                    {

                    }
                }


                int col = (int)double.Parse(dataList[0].Counts); //열 개수
                int row = (int)double.Parse(dataList[1].Counts); //행 개수
                int xgap = (int)double.Parse(dataList[2].Counts); //오브젝트간 가로
                int ygap = (int)double.Parse(dataList[3].Counts);//오브젝트간 세로

                matrixShapes = new string[] { };
                // The array is sized before the loops fill it, one grid per source object, so zero
                // columns or rows give an empty array and no copies.
                matrixShapes = new string[col * row * range.Count];
                matrixShapeRange = range[1].Name;
                // v, i and j count from 1 like PowerPoint collections, while the name array index
                // counts from 0.
                for (int v = 1; v <= range.Count; v++)
                {
                    PowerPointShape source = range[v];
                    for (int i = 1; i <= row; i++)
                    {
                        for (int j = 1; j <= col; j++)
                        {
                            PowerPointShape shape = source.Duplicate()[1];

                            // Row i sits (Height + ygap)·(i − 1) below the source, so row 1 shares
                            // the source's top.
                            shape.Top = source.Top + (source.Height * (i - 1)) + (ygap * (i - 1));
                            // Column j is shifted by j whole steps, so even the first column lies
                            // to the right of the source: Width 100 and xgap 10 put column 1 at
                            // Left + 110 and column 2 at Left + 220.
                            shape.Left = source.Left + (source.Width * (j)) + (xgap * j);
                            // The index is row-major within each source object's grid, so every
                            // copy's name is kept for the next run to delete.
                            matrixShapes[((v - 1) * col * row) + ((i - 1) * col) + (j - 1)] = shape.Name;
                        }
                    }
                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }

        /// <summary>
        /// Reads the copy count and distance from dataList, truncating each parsed double; a parse
        /// error is thrown to the caller, as these lines stand before the try block. Then replaces
        /// the previous ring with a new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyRing(List<DalraNor.WpfControl.RingCopyForm.Data> dataList, ShapeRange range)
        {

            int count = (int)double.Parse(dataList[0].Counts);
            int distance = (int)double.Parse(dataList[1].Counts);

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
                    PowerPointShape shape = range[q];

                    // radius is the ring radius and copyRadius is the copy's own radius. Both use
                    // the same shape, so the Asin argument is always 1 and copyAngle is 180. That
                    // makes the fallback count 2 when count is zero or less.
                    float radius = shape.Width / 2f + distance;
                    float copyRadius = shape.Width / 2f + distance;
                    double copyAngle = Math.Asin((copyRadius / radius)) * 360.0 / Math.PI;
                    double copies = (count > 0) ? count : ((int)(360.0 / copyAngle));
                    // step is the angular step in degrees. For example, count=8 gives 45°.
                    double step = 360.0 / copies;


                    // The centre is radius to the right of and below the shape's top-left corner,
                    // and every copy is placed relative to it.
                    float centerX = shape.Left + radius;
                    float centerY = shape.Top + radius;

                    // The loop runs copies times: the given count, or the fallback when it is zero
                    // or less.
                    for (int i = 0; i < copies; i++)
                    {

                        ShapeRange copy = shape.Duplicate();

                        double angle = i * step;

                        // Angles run clockwise from the top of the ring. In this quarter dy =
                        // radius·cos(angle) and dx = radius·sin(angle), placing the copy up and
                        // right. With count 8 and radius 60, i = 1 gives angle 45, tan 1, and dx =
                        // dy ≈ 42.4.
                        if (angle >= 0.0 && angle < 90.0)
                        {
                            angle = i * step;
                            double tan = Math.Tan((angle * Math.PI) / 180.0);
                            double dy = radius / Math.Sqrt(tan * tan + 1.0);
                            double dx = dy * tan;
                            copy.Left = (float)(centerX + dx - copyRadius);
                            copy.Top = (float)(centerY - dy - copyRadius);
                        }
                        else if (angle == 90.0)
                        {
                            // Exact quarter angles are handled apart because tan is unbounded at
                            // 90 and 270; here the copy sits radius to the right of the centre.
                            // Count 4 gives step 90 and lands on these branches exactly.
                            copy.Left = centerX + radius - copyRadius;
                            copy.Top = centerY - copyRadius;
                        }
                        else if (angle < 180.0)
                        {
                            // Mirrored about the horizontal axis: the angle is measured up from
                            // the bottom and dy is added, placing the copy down and right. For
                            // 120° the angle becomes 60 and dy is radius/2.
                            angle = 180.0 - i * step;
                            double tan = Math.Tan((angle * Math.PI) / 180.0);
                            double dy = radius / Math.Sqrt(tan * tan + 1.0);
                            double dx = dy * tan;
                            copy.Left = (float)(centerX + dx - copyRadius);
                            copy.Top = (float)(centerY + dy - copyRadius);
                        }
                        else if (angle == 180.0)
                        {
                            // At 180 the copy sits straight below the centre.
                            copy.Left = centerX - copyRadius;
                            copy.Top = centerY + radius - copyRadius;

                        }
                        else if (angle < 270.0)
                        {
                            // Measured from the bottom going left, so dx is subtracted and dy
                            // added.
                            angle = i * step - 180.0;
                            double tan = Math.Tan((angle * Math.PI) / 180.0);
                            double dy = radius / Math.Sqrt(tan * tan + 1.0);
                            double dx = dy * tan;
                            copy.Left = (float)(centerX - dx - copyRadius);
                            copy.Top = (float)(centerY + dy - copyRadius);
                        }
                        else if (angle == 270.0)
                        {
                            // At 270 the copy sits radius to the left of the centre.
                            copy.Left = centerX - radius - copyRadius;
                            copy.Top = centerY - copyRadius;
                        }
                        else if (angle < 360.0)
                        {
                            // The last quarter measures back from the top, moving the copy up and
                            // left.
                            angle = 360.0 - i * step;
                            double tan = Math.Tan((angle * Math.PI) / 180.0);
                            double dy = radius / Math.Sqrt(tan * tan + 1.0);
                            double dx = dy * tan;
                            copy.Left = (float)(centerX - dx - copyRadius);
                            copy.Top = (float)(centerY - dy - copyRadius);
                        }
                        else if (angle == 360.0)
                        {
                            // With i below copies, angle stays under 360 in exact arithmetic; this
                            // position is the same top point as angle 0.
                            copy.Left = centerX - copyRadius;
                            copy.Top = centerY - radius - copyRadius;
                        }

                        // Each copy's range is recorded so the next run on the same first shape
                        // can delete it.
                        if(!ringShapes.Contains(copy))
                        {
                            ringShapes.Add(copy);
                        }

                    }


                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }


        /// <summary>
        /// Takes the selected shapes, or the child shapes when the selection is inside a group, and
        /// treats the last one as a marker: a duplicate of it is centred on every node of each
        /// other shape. Two paths with 4 and 5 nodes plus a dot give 9 dots. Only the first shape's
        /// type is checked; an error from a later one is logged after the copies already made.
        /// </summary>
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
                    if (selection.HasChildShapeRange)
                    {
                        shapeRange = selection.ChildShapeRange;
                    }
                    int count = shapeRange.Count;
                    if (count >= 2)
                    {
                        if (shapeRange[1].Type == MsoShapeType.msoAutoShape || shapeRange[1].Type == MsoShapeType.msoFreeform)
                        {
                            string[] pathNames = new string[count - 1];
                            for (int j = 1; j < count; ++j)
                            {
                                PowerPointShape path = shapeRange[j];
                                if (path.Type == MsoShapeType.msoAutoShape)
                                {
                                    // The inserted node becomes node 2 and is deleted at once, so
                                    // the node list ends as it began; the round trip only passes
                                    // the autoshape through node editing before its nodes are
                                    // read.
                                    path.Nodes.Insert(1, MsoSegmentType.msoSegmentLine, MsoEditingType.msoEditingCorner, 0, 0, 0, 0, 0, 0);
                                    path.Nodes.Delete(2);
                                }

                                ShapeNodes shapeNodes = path.Nodes;

                                int nodeCount = shapeNodes.Count;
                                for (int k = 1; k <= nodeCount; ++k)
                                {
                                    // Points is a 1-based array whose first row holds the node's x
                                    // and y on the slide.
                                    float x = path.Nodes[k].Points[1, 1];
                                    float y = path.Nodes[k].Points[1, 2];

                                    PowerPointShape item = shapeRange[count].Duplicate()[1];
                                    // Offsetting by half the marker's size centres it on the node.
                                    item.Left = x - item.Width / 2;
                                    item.Top = y - item.Height / 2;
                                }

                                pathNames[j - 1] = path.Name;
                            }

                            Slide activeSlide = AddInInfo.app.ActiveWindow.View.Slide;
                            // The paths, not the new markers, end up selected.
                            activeSlide.Shapes.Range(pathNames).Select(Microsoft.Office.Core.MsoTriState.msoTrue);
                            return;
                        }
                    }

                    // Reached when fewer than two shapes are selected or the first is neither an
                    // autoshape nor a freeform.
                    MessageBox.Show("정상적인 메트릭스 카피를 위해서 오브젝트를 선택 후 명령어를 실행 하시기 바랍니다.");
                }
            }
            catch (Exception e) { Common.Log.WriteLog(e.Message, this.GetType().Namespace, MethodBase.GetCurrentMethod().Name); }
        }

    }
}
