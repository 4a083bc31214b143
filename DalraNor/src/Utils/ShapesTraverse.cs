/*
 * Walks the shapes of a slide range, or the members of one group shape, collecting each visited
 * shape into an array and recursing into nested groups. The constructors fix the starting point,
 * falling back to the shapes of the active window's selected slide range. Run stores an optional
 * callback and starts Traverse; for a group, the callback's return value decides whether the walk
 * enters it.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections.Generic;

namespace DalraNor.Utils
{
    /// <summary>
    /// Walks shapes from last to first and descends into groups; a single shape given to the
    /// constructor is walked through its GroupItems.
    /// </summary>
    public class ShapesTraverse
    {
        Shapes shapes;
        Shape shape;
        public event Action StartEvent;
        public event Action EndEvent;
        /// <summary>
        /// 设置默认的shapes
        /// </summary>
        void setDefaultShapes()
        {
            var selection = AddInInfo.app.ActiveWindow.Selection;
            shapes = selection.SlideRange.Shapes;
        }
        public ShapesTraverse()
        {
            setDefaultShapes();
        }
        public ShapesTraverse(Shape shape)
        {
            if (shape == null)
            {
                setDefaultShapes();
                return;
            }
            this.shape = shape;
        }
        public ShapesTraverse(Shapes shapes = null)
        {
            if (shapes == null)
            {
                setDefaultShapes();
                return;
            }
            this.shapes = shapes;
        }

        /// <summary>
        /// Kept between calls, so the parameterless Run reuses the callback from an earlier Run
        /// overload; while it is null every group is entered.
        /// </summary>
        Func<Shape, bool, bool> callback;

        public Shape[] Run(Action<Shape, bool> action)
        {
            // Wrapping the void action to return true means every group is entered.
            callback = (shape, isGroup) =>
            {
                action(shape, isGroup);
                return true;
            };
            return Run();
        }
        public Shape[] Run(Func<Shape, bool, bool> action)
        {
            callback = action;
            return Run();
        }
        /// <summary>
        /// 运行
        /// </summary>
        /// <returns></returns>
        public Shape[] Run()
        {
            dynamic shapeList = shapes;
            if (shape != null)
            {
                shapeList = shape;
            }
            return Traverse(shapeList);
        }

        Shape[] Traverse(dynamic shapeList)
        {
            var result = new List<Shape>();
            // Both events fire on every Traverse call, including recursive ones, so nested groups
            // raise them more than once.
            StartEvent?.Invoke();
            try
            {
                if (shapeList != null)
                {
                    // Anything that is not a Shapes collection is a group shape, whose members are
                    // its GroupItems; a group shape is passed here when recursing.
                    if (!(shapeList is Shapes))
                    {
                        shapeList = shapeList.GroupItems;
                    }
                    // Office collections are 1-based, so indices run from Count down to 1; Count 3
                    // visits 3, 2, 1.
                    for (int i = shapeList.Count; i > 0; i--)
                    {
                        var shape = (Shape)shapeList[i];
                        // Added before the callback runs, so a group the callback declines still
                        // appears in the result; only its members are left out.
                        result.Add(shape);

                        var isGroup = shape.Type == MsoShapeType.msoGroup;
                        var enterGroup = callback != null ? callback(shape, isGroup) : true;
                        if (isGroup && enterGroup)
                        {
                            // Nested results follow their group directly, giving depth-first
                            // order.
                            result.AddRange(Traverse(shape));
                        }
                    }
                }
            }
            catch
            {

            }
            // Any exception ends the walk at this level silently; the shapes gathered so far are
            // returned and EndEvent still fires.
            EndEvent?.Invoke();

            return result.ToArray();
        }

        /// <summary>
        /// 获取选中的形状
        /// </summary>
        /// <param name="action"></param>
        /// <param name="noSelectAction"></param>
        public static void getSelectShapeRange(Action<ShapeRange, bool> action, Action noSelectAction = null)
        {
            Selection selection = AddInInfo.app.ActiveWindow.Selection;
            try
            {
                ShapeRange selectShapeRange = selection.ShapeRange;
                // When shapes inside a group are selected, the child range replaces the top-level
                // one and action receives true.
                if (selection.HasChildShapeRange)
                {
                    selectShapeRange = selection.ChildShapeRange;
                }
                action(selectShapeRange, selection.HasChildShapeRange);
            }
            catch
            {
                // An exception from reading the selection or from action itself lands here, so
                // noSelectAction may run after action has started.
                if (noSelectAction != null)
                {
                    noSelectAction();
                }
            }
        }
    }
}
