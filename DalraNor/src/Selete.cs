/*
 * Selects shapes or slides in the active PowerPoint window based on the current selection. Most
 * methods take the first shape of the selection (or of the child selection inside a group) as a
 * reference, then scan the slide or group for items that match on size, type, fill or position
 * parity. Matches are gathered as names, or as slide indices for slides, and passed to
 * Range(...).Select. Several entry points first check the selection type and show a resource-based
 * message when it doesn't fit. Any COM exception is caught and logged under the method's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using DalraNor.Utils;
using DalraNor.Common;
using System.Resources;

namespace DalraNor
{
    /// <summary>
    /// Stateless helper. Every method reads the live selection from AddInInfo.app.ActiveWindow, so
    /// each call acts on whatever the user has selected at that moment.
    /// </summary>
    class Selete
    {
        /// <summary>
        /// 安全的获取当前选区内的图形范围，并对图形进行处理
        /// </summary>
        /// <param name="action">处理函数</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void safeShapeRange(Action<Shape, bool> action)
        {
            // Selection is read on each call and not cached, because the user can change it
            // between ribbon actions.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            ShapeRange shapes = selection.ShapeRange;
            if (shapes != null)
            {
                // When shapes inside a group are selected, ChildShapeRange holds the actual inner
                // shapes. The top-level ShapeRange would give the whole group instead.
                if (selection.HasChildShapeRange)
                {
                    shapes = selection.ChildShapeRange;
                }
                // COM collections are 1-based, so index 1 is the first selected shape. The
                // callback also gets HasChildShapeRange so it can scan the parent group rather
                // than the slide.
                Shape shape = shapes[1];
                action(shape, selection.HasChildShapeRange);
            }
        }
        /// <summary>
        /// 批量选择图形
        /// </summary>
        /// <param name="shapes"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void selectShapes(List<Shape> shapes)
        {
            // Shapes are selected by name because Shapes.Range takes an array of names. The names
            // are resolved against the current selection's SlideRange.
            List<String> names = new List<String>();
            foreach (var shape in shapes)
            {
                names.Add(shape.Name);
            }
            AddInInfo.app.ActiveWindow.Selection.SlideRange.Shapes.Range(names.ToArray()).Select(MsoTriState.msoTrue);
        }
        /// <summary>
        ///  反向选择
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void reverse()
        {
            safeShapeRange((shape, hasChild) =>
            {
                var list = new List<Shape>();
                // A null parent stands for the top level of the slide, and a group stands for that
                // group's members. The same value is passed to ShapesTraverse to set the traversal
                // scope.
                var parent = hasChild ? shape.ParentGroup : null;
                // 反向选择图形
                new ShapesTraverse(parent).Run((item, isGroup) =>
                {
                    // Only the single reference shape is skipped, compared by object reference, so
                    // every other traversed item is gathered. For example, with A selected among
                    // A, B and C, the result is B and C.
                    if (!ReferenceEquals(item, shape))
                    {
                        list.Add(item);
                    }
                    return false;
                });
                selectShapes(list);
            });
        }

        /// <summary>
        /// 按属性选择
        /// </summary>
        /// <param name="size">大小</param>
        /// <param name="shape">形状</param>
        /// <param name="gradient">渐变颜色</param>
        /// <param name="fillColor">填充颜色</param>
        /// <param name="fillType">填充类型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void select(bool size, bool shape, bool gradient, bool fillColor, bool fillType)
        {
            safeShapeRange((first, hasChild) =>
            {
                // The reference shape is placed first in the list, so it stays selected along with
                // its matches.
                var list = new List<Shape>() { first };
                var parent = hasChild ? first.ParentGroup : null;
                new ShapesTraverse(parent).Run((item, isGroup) =>
                {
                    // The reference shape is already in the list. Skipping it here keeps it from
                    // being added twice.
                    if (ReferenceEquals(item, first))
                    {
                        return false;
                    }
                    // Each enabled criterion is checked in turn, and the first mismatch returns
                    // false right away. If no flag is set, result stays false, so nothing besides
                    // the reference shape gets selected.
                    Func<bool> compareFunc = () =>
                    {
                        bool result = false;
                        if (size)
                        {
                            result = item.Width == first.Width && item.Height == first.Height;
                            if (!result) { return result; }
                        }
                        if (shape)
                        {
                            result = item.Type == first.Type;
                            if (!result) { return result; }
                        }
                        if (gradient)
                        {
                            // A gradient comparison also turns on the fore-color check. The flag
                            // is captured by the closure, so once set it stays true for every
                            // later item in this traversal.
                            fillColor = true;
                            result = item.Fill.GradientColorType == first.Fill.GradientColorType;
                            if (!result) { return result; }
                        }
                        if (fillColor)
                        {
                            result = item.Fill.ForeColor.RGB == first.Fill.ForeColor.RGB;
                            if (!result) { return result; }
                        }
                        // Fill type is the last criterion, so its result decides the outcome when
                        // all earlier enabled checks have passed.
                        if (fillType)
                        {
                            result = item.Fill.Type == first.Fill.Type;
                            return result;
                        }
                        return result;
                    };
                    // The callback always returns false whether or not the item matched. Matching
                    // only affects the list.
                    if (compareFunc()) { list.Add(item); }
                    return false;
                });
                selectShapes(list);
            });
        }
        /// <summary>
        /// 按尺寸进行选择
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderBySize()
        {
            // Passes the resource value stored under OrderBySizeValue. The private overload
            // compares its argument against that same resource key to pick the size branch.
            orderByType(ResourceRead.ResourceValue("OrderBySizeValue"));
        }

        /// <summary>
        /// 按类型进行选择
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderByType()
        {
            // Any value other than OrderBySizeValue makes the private overload compare by shape
            // Type.
            orderByType(ResourceRead.ResourceValue("OrderByTypeValue"));
        }
        /// <summary>
        /// 按尺寸或类型选择
        /// </summary>
        /// <param name="type"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void orderByType(string type)
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                // Works only on a shape selection. For any other kind of selection, a message is
                // built from resource strings naming the criterion, and nothing is selected.
                if (selection.Type != PpSelectionType.ppSelectionShapes)
                {
                    String sizeStr;
                    // The message's middle part depends on which mode the public wrapper
                    // requested.
                    if (type == ResourceRead.ResourceValue("OrderBySizeValue"))
                    {
                        sizeStr = ResourceRead.ResourceValue("Settings_ansShapeSize");
                    }
                    else
                    {
                        sizeStr = ResourceRead.ResourceValue("Settings_ansShapeType");
                    }
                    System.Windows.Forms.MessageBox.Show(ResourceRead.ResourceValue("orderByBadSelection_Allone") + sizeStr + ResourceRead.ResourceValue("orderByBadSelectionBack"));
                }
                else
                {
                    // The slide comes from the window's view, so the later scan covers only that
                    // slide's top-level shapes, even when the reference shape is inside a group.
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

                    ShapeRange shapes = selection.ShapeRange;

                    if (selection.HasChildShapeRange)
                    {
                        shapes = selection.ChildShapeRange;
                    }
                    Shape shape = shapes[1];

                    //检查是否有同名对象，有则重命名
                    for (int i = 1; i <= slide.Shapes.Count; i++)
                    {
                        // Any other shape that shares the reference shape's name but has a
                        // different Id is renamed by appending a resource suffix and its loop
                        // index. This way each name collected below refers to one shape when it is
                        // passed to Shapes.Range.
                        Shape sh = slide.Shapes[i];
                        if (sh.Name == shape.Name && sh.Id != shape.Id)
                        {
                            sh.Name = sh.Name + ResourceRead.ResourceValue("orderByBadSelectionBack") + i.ToString();
                        }
                    }

                    List<String> list = new List<String>();

                    // The reference shape itself matches its own size and type, so it is always
                    // part of the selection.
                    foreach (Shape item in slide.Shapes)
                    {
                        bool matches;
                        if (type == ResourceRead.ResourceValue("OrderBySizeValue"))
                        {
                            // Size is compared by exact float equality, so shapes that differ by a
                            // fraction of a point don't match.
                            matches = item.Height == shape.Height && item.Width == shape.Width;
                        }
                        else
                        {
                            matches = item.Type == shape.Type;
                        }
                        if (matches)
                        {
                            list.Add(item.Name);
                        }
                    }
                    // Replaces the selection with every collected name.
                    slide.Shapes.Range(list.ToArray()).Select(MsoTriState.msoTrue);
                }
            }
            catch (Exception ex)
            {
                // Errors from COM calls, such as a Range call that fails, are written to the log
                // and not rethrown.
                Log.WriteLog(ex.Message, "orderByType", ResourceRead.ResourceValue("CustomTitle"));
            }
        }

        /// <summary>
        /// 按填充颜色选择
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderByFillColor()
        {
            // Color mode passes the value stored under OrderByFillColorValue. The private method
            // checks for that value to decide between color and type matching.
            orderByFillType(ResourceRead.ResourceValue("OrderByFillColorValue"));
        }

        /// <summary>
        /// 按填充类型选择
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderByFillType()
        {
            // Passes the resource value stored under OrderByTypeValue. Any value other than
            // OrderByFillColorValue selects fill-type matching in the private method.
            orderByFillType(ResourceRead.ResourceValue("OrderByTypeValue"));
        }

        /// <summary>
        /// 按填充颜色或填充类型选择
        /// </summary>
        /// <param name="type"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void orderByFillType(string type)
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (selection.Type != PpSelectionType.ppSelectionShapes)
                {
                    String sizeStr1;
                    if (type == ResourceRead.ResourceValue("OrderByFillColorValue"))
                    {
                        sizeStr1 = ResourceRead.ResourceValue("Settings_ansFillColor");
                    }
                    else
                    {
                        sizeStr1 = ResourceRead.ResourceValue("Settings_ansShapeType");
                    }
                    System.Windows.Forms.MessageBox.Show(ResourceRead.ResourceValue("orderByNotShapes_Allone") + sizeStr1 + ResourceRead.ResourceValue("orderByBadSelectionBack"));
                }
                else
                {
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

                    ShapeRange shapes = selection.ShapeRange;

                    if (selection.HasChildShapeRange)
                    {
                        shapes = selection.ChildShapeRange;
                    }
                    Shape shape = shapes[1];

                    bool compareType;
                    // Checks whether the reference shape can act as a reference. Color mode needs
                    // a solid fill, and type mode needs any fill type except msoFillMixed.
                    if (type == ResourceRead.ResourceValue("OrderByFillColorValue"))
                    {
                        compareType= shape.Fill.Type == MsoFillType.msoFillSolid;
                    }
                    else
                    {
                        // msoFillMixed is the value a fill reports when it has no single type, so
                        // it can't serve as a comparison value.
                        compareType = !(shape.Fill.Type == MsoFillType.msoFillMixed);
                    }

                    if (compareType)
                    {
                        //检查是否有同名对象，有则重命名
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            // Same renaming step as in orderByType. It gives duplicate names a
                            // distinct suffix before the name-based Range call.
                            Shape sh = slide.Shapes[i];
                            if (sh.Name == shape.Name && sh.Id != shape.Id)
                            {
                                sh.Name = sh.Name + ResourceRead.ResourceValue("orderByBadSelectionBack") + i.ToString();
                            }
                        }

                        List<String> list = new List<String>();

                        foreach (Shape item in slide.Shapes)
                        {
                            bool matches;
                            if (type == ResourceRead.ResourceValue("OrderByFillColorValue"))
                            {
                                // Color mode requires the shape Type, the fill Type and the
                                // foreground RGB value to all be equal. For example, a rectangle
                                // with a solid fill of the same RGB matches, while an oval with
                                // the same fill does not.
                                matches = item.Type == shape.Type && item.Fill.Type == shape.Fill.Type && item.Fill.ForeColor.RGB == shape.Fill.ForeColor.RGB;
                            }
                            else
                            {
                                // Type mode drops the color check, so any shape of the same Type
                                // and fill Type matches whatever its color.
                                matches = item.Type == shape.Type && item.Fill.Type == shape.Fill.Type;
                            }
                            if (matches)
                            {
                                list.Add(item.Name);
                            }
                        }
                        slide.Shapes.Range(list.ToArray()).Select(MsoTriState.msoTrue);
                    }
                    else
                    {
                        // This message is reached when the reference shape has no usable fill
                        // type, so it uses the SelectedGroup and orderByBadSelectionForGroup
                        // resource strings instead of the bad-selection ones.
                        String sizeStr;
                        if (type == ResourceRead.ResourceValue("OrderByFillColorValue"))
                        {
                            sizeStr = ResourceRead.ResourceValue("Settings_ansFillColor");
                        }
                        else
                        {
                            sizeStr = ResourceRead.ResourceValue("Settings_ansShapeType");
                        }
                        System.Windows.Forms.MessageBox.Show(ResourceRead.ResourceValue("SelectedGroup") + sizeStr + ResourceRead.ResourceValue("orderByBadSelectionForGroup"));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "oriderByFillType", ResourceRead.ResourceValue("CustomTitle"));
            }

        }

        /// <summary>
        /// 按ID选择
        /// </summary>
        /// <param name="id"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderById(int id)
        {
            // Only the current slide's top-level shapes are scanned, so a shape nested inside a
            // group is never found by Id.
            Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

            List<String> list = new List<String>();
            try
            {
                foreach (Shape item in slide.Shapes)
                {
                    if (item.Id == id)
                    {
                        list.Add(item.Name);
                    }
                }
                // Shape Ids are unique within a slide, so at most one name is collected here.
                slide.Shapes.Range(list.ToArray()).Select(MsoTriState.msoTrue);
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "orderById", ResourceRead.ResourceValue("CustomTitle"));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void orderReverse()
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                // Inverts the selection. For shapes, the result is every sibling (in the group or
                // on the slide) not currently selected. For slides, it is every slide index not
                // selected.
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

                    ShapeRange shapes = selection.ShapeRange;

                    List<String> selectionList = new List<string>();
                    List<String> shapesList = new List<string>();
                    // Within a group, the complement is taken over the parent group's GroupItems,
                    // so shapes outside the group are not included.
                    if (selection.HasChildShapeRange)
                    {
                        shapes = selection.ChildShapeRange;
                        foreach (Shape item in shapes)
                        {
                            selectionList.Add(item.Name);
                        }
                        // The parent group of the first selected child stands for all selected
                        // children, which lie in the same group.
                        foreach (Shape item in shapes[1].ParentGroup.GroupItems)
                        {
                            shapesList.Add(item.Name);
                        }
                        // Each selected name is removed from the full list. List.Remove removes
                        // only the first occurrence of a name.
                        for (int i = 0; i < selectionList.Count(); i++)
                        {
                            if (shapesList.Contains(selectionList[i])) shapesList.Remove(selectionList[i]);
                        }
                    }
                    else
                    {
                        foreach (Shape item in shapes)
                        {
                            selectionList.Add(item.Name);
                        }

                        // Example: slide shapes A, B, C and D with B and D selected leaves A and
                        // C, which become the new selection.
                        foreach (Shape item in slide.Shapes)
                        {
                            shapesList.Add(item.Name);
                        }
                        for (int i = 0; i < selectionList.Count(); i++)
                        {
                            if (shapesList.Contains(selectionList[i])) shapesList.Remove(selectionList[i]);
                        }

                    }
                    // If everything was selected, the complement is empty and the current
                    // selection is left unchanged.
                    if (shapesList.Count() != 0)
                    {
                        slide.Shapes.Range(shapesList.ToArray()).Select(MsoTriState.msoTrue);
                    }
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides) // 幻灯片选择
                {
                    // The same set difference is done on slide indices across the whole
                    // presentation.
                    Slides slides = AddInInfo.app.ActivePresentation.Slides;
                    SlideRange slideRange = selection.SlideRange;
                    List<int> selectionList = new List<int>();
                    List<int> shapesList = new List<int>();

                    // Example: five slides with slides 2 and 3 selected gives the list 1, 4, 5.
                    foreach (Slide item in slideRange)
                    {
                        selectionList.Add(item.SlideIndex);
                    }

                    foreach (Slide item in slides)
                    {
                        shapesList.Add(item.SlideIndex);
                    }
                    // Slide indices are unique, so a single Remove per selected index is enough.
                    for (int i = 0; i < selectionList.Count(); i++)
                    {
                        if (shapesList.Contains(selectionList[i])) shapesList.Remove(selectionList[i]);
                    }

                    if (shapesList.Count() != 0)

                    {

                        // Slides.Range with an int array selects by slide index.
                        slides.Range(shapesList.ToArray()).Select();
                    }
                }
                else
                {
                    // Any selection that is neither shapes nor slides only shows the resource
                    // message stored under the SelectedR= key.
                    MessageBox.Show(ResourceRead.ResourceValue("SelectedR="));
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "orderReverse", ResourceRead.ResourceValue("CustomTitle"));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void oddOrder()
        {
            // Selects every other item, taking the parity of the first selected item's position as
            // the one to keep.
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                if (selection.Type == PpSelectionType.ppSelectionShapes)
                {
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

                    List<String> shapesList = new List<string>();
                    ShapeRange shapes = selection.ShapeRange;
                    int oddNumber = 0;
                    if (selection.HasChildShapeRange)
                    {
                        shapes = selection.ChildShapeRange;
                        // Parity is taken from the first child's ZOrderPosition. For example,
                        // position 3 gives 1, so the group items at odd positions 1, 3, 5 and so
                        // on are collected.
                        oddNumber = shapes[1].ZOrderPosition % 2;
                        // The loop runs over the parent group's GroupItems using 1-based indices,
                        // the same as the COM collection.
                        for (int i = 1; i <= shapes[1].ParentGroup.GroupItems.Count; i++)
                        {
                            if (shapes[1].ParentGroup.GroupItems[i].ZOrderPosition % 2 == oddNumber)
                            {
                                shapesList.Add(shapes[1].ParentGroup.GroupItems[i].Name);
                            }
                        }
                    }
                    else
                    {
                        // For a top-level selection, parity comes from the first selected shape.
                        // Selecting a shape at position 4 gives 0, so shapes at positions 2, 4, 6
                        // and so on are chosen.
                        oddNumber = shapes[1].ZOrderPosition % 2;
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            if (slide.Shapes[i].ZOrderPosition % 2 == oddNumber)
                            {
                                shapesList.Add(slide.Shapes[i].Name);
                            }
                        }
                    }
                    slide.Shapes.Range(shapesList.ToArray()).Select(MsoTriState.msoTrue);
                }
                else if (selection.Type == PpSelectionType.ppSelectionSlides) // 幻灯片选择
                {
                    Slides slides = AddInInfo.app.ActivePresentation.Slides;
                    List<int> shapesList = new List<int>();

                    // For slides, the parity of the first selected slide's SlideIndex decides.
                    // Selecting slide 2 leads to slides 2, 4 and 6 being selected.
                    int oddNumber = selection.SlideRange[1].SlideIndex % 2;
                    for (int i = 1; i <= slides.Count; i++)
                    {
                        if (slides[i].SlideIndex % 2 == oddNumber)
                        {
                            shapesList.Add(slides[i].SlideIndex);
                        }
                    }
                    // All slides whose index has the same parity are selected, including the first
                    // selected slide itself.
                    slides.Range(shapesList.ToArray()).Select();
                }
                else
                {
                    // Any other selection type reaches this branch. It repeats the shape logic,
                    // but with a fixed parity when there is no child range.
                    Slide slide = AddInInfo.app.ActiveWindow.View.Slide;

                    List<String> shapesList = new List<string>();
                    ShapeRange shapes = selection.ShapeRange;
                    int oddNumber = 0;
                    if (selection.HasChildShapeRange)
                    {
                        shapes = selection.ChildShapeRange;
                        oddNumber = shapes[1].ZOrderPosition % 2;
                        for (int i = 1; i <= shapes[1].ParentGroup.GroupItems.Count; i++)
                        {
                            if (shapes[1].ParentGroup.GroupItems[i].ZOrderPosition % 2 == oddNumber)
                            {
                                shapesList.Add(shapes[1].ParentGroup.GroupItems[i].Name);
                            }
                        }
                    }
                    else
                    {
                        // Without a child range there is no reference shape here, so shapes at odd
                        // ZOrderPosition values (1, 3, 5 and so on) are always picked.
                        for (int i = 1; i <= slide.Shapes.Count; i++)
                        {
                            if (slide.Shapes[i].ZOrderPosition % 2 == 1) // 如果是奇数
                            {
                                shapesList.Add(slide.Shapes[i].Name);
                            }
                        }
                    }
                    // The collected names are selected on the current slide, including names of
                    // shapes inside a group.
                    slide.Shapes.Range(shapesList.ToArray()).Select(MsoTriState.msoTrue);
                }
            }
            catch (Exception ex)
            {
                // Failures from any branch, such as reading a ShapeRange that doesn't exist, are
                // logged under oddOrder instead of being shown to the user.
                Log.WriteLog(ex.Message, "oddOrder", ResourceRead.ResourceValue("CustomTitle"));
            }
        }
    }
}
