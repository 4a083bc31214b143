/*
 * Hosts a WPF layout control inside a WinForms task pane and turns its button names into
 * PowerPoint shape operations. execFunc receives a name from the control's OnClick event and calls
 * one handler. Most handlers forward to helper objects for alignment, guides, copying and export,
 * rotate shapes directly, or open a modeless dialog. PowerPoint's selection-change event feeds
 * App_WindowSelectionChange, which stores the current shape or text selection in the shared
 * selection field and dims buttons that need more shapes than are selected. Each dialog is held in
 * its own field as a single instance: a second click activates it, and its Closed handler clears
 * the field so the next click builds a new one.
 */
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using Microsoft.Office.Core;
using System.Runtime.InteropServices.ComTypes;
using DalraNor.Common;
using DalraNor.Utils;
using DalraNor.WpfControl;
using DalraNor.WpfControl.Theme;
using Microsoft.VisualBasic;
using static Microsoft.Office.Core.MsoAutoShapeType;
using static Microsoft.Office.Core.MsoFlipCmd;
using static Microsoft.Office.Core.MsoShapeType;
using static Microsoft.Office.Core.MsoTriState;
using static Microsoft.Office.Interop.PowerPoint.PpSelectionType;

namespace DalraNor
{
    public partial class DesignTaskPane : UserControl
    {
        /// <summary>
        /// PowerPoint application object; rotate and layout_parseSVG in this class read the
        /// selection through AddInInfo.app instead.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Application app;
        /// <summary>
        /// Open dialog instance, or null when none is open; the Closed handler set in
        /// layout_selectShape_Click resets it.
        /// </summary>
        public SeleteShapeForm seleteShapeForm;
        public ColorPickerForm colorPicker;
        public ColorReplaceForm colorReplace;
        public DeleteShapeForm deleteShapeForm;
        public MartixCopyForm martixCopy;
        public RingCopyForm ringCopyForm;
        public GuideForm guideForm;

        /// <summary>
        /// Helper objects created once per pane and reused by every click, so any state they keep
        /// between calls lasts as long as the pane.
        /// </summary>
        Align alignClass = new Align();
        AutoDelete autoDelete = new AutoDelete();
        Selete selete = new Selete();
        Guide guide = new Guide();
        Copy copy = new Copy();
        Export exportClass = new Export();

        public ToolTip toolTip = new ToolTip();
        /// <summary>
        /// Last shape or text selection seen by App_WindowSelectionChange; null when nothing or
        /// only slides are selected. Dialog handlers test it before acting.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Selection selection;
        /// <summary>
        /// Callbacks registered by the setItem overloads that take an action or a count; each one
        /// refreshes one button's enabled state from the current selection.
        /// </summary>
        public System.Collections.Generic.List<Action> selectActions = new System.Collections.Generic.List<Action>();

        public DesignTaskPane()
        {
            InitializeComponent();
        }

        private void layoutTaskPane_Load(object sender, EventArgs e)
        {
            // Wires every button of the hosted WPF control to execFunc, which dispatches on the
            // button name.
            this.layoutUserControl1.OnClick += execFunc;
        }

        public void dockPositionChanged(object sender, EventArgs e)
        {
            // Docking at the top lays the buttons out in a row; every other position, including
            // bottom and floating, gives a column.
            var dockPosition = (sender as CustomTaskPane).DockPosition;
            var orientation = dockPosition == MsoCTPDockPosition.msoCTPDockPositionTop ? "Horizontal" : "Vertical";
            this.layoutUserControl1.Orientation = orientation;
        }

        /// <summary>
        /// Dims toolbar images whose counts value is a minimum number of selected shapes. Images
        /// with counts 0 are left alone. Example: counts 2 with one shape selected gives opacity
        /// 0.5; with three selected it gives 1.
        /// </summary>
        void execAction()
        {
            foreach (var item in this.layoutUserControl1.viewModel.dataList)
            {
                foreach (var i in item.images)
                {
                    if (i.counts != 0)
                    {
                        // Reading ShapeRange can throw for some selection types; the caller wraps
                        // this method in a try block for that reason.
                        if (this.selection != null && this.selection.ShapeRange.Count >= i.counts)
                        {
                            i.opacity = 1;
                        }
                        else
                        {
                            i.opacity = 0.5;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each test is a separate if rather than else-if, but the names are all distinct, so at
        /// most one handler runs; an unknown name does nothing. The button names do not always
        /// match the handler they call (for example layout_orderMergeFormat runs the left-align
        /// handler), so change this table and the WPF button names together.
        /// </summary>
        public void execFunc(string name)
        {
            if (name == "layout_orderMergeFormat")
            {
                align_horizontalToLeft_Click();
            }

            if (name == "layout_orderMergeOutLine")
            {
                align_horizontalToCenter_Click();
            }
            if (name == "layout_orderMergeClipping")
            {
                align_horizontalToRight_Click();
            }
            if (name == "layout_orderMergeMerge")
            {
                align_horizontalToTop_Click();
            }
            if (name == "layout_orderMergeMerge_Split")
            {
                align_verticalToBottom_Click();
            }
            if (name == "align_horizontalToCenterVertically")
            {
                align_verticalToCenter_Click();
            }
            if (name == "align_bigger")
            {
                align_bigger_Click();
            }
            if (name == "align_smaller")
            {
                align_smaller_Click();
            }
            if (name == "layout_tree")
            {
                layout_tree_Click();
            }
            if (name == "layout_selectShape")
            {
                layout_selectShape_Click();
            }
            if (name == "layout_colorReplace")
            {
                layout_colorReplace_Click();
            }
            if (name == "layout_colorPicker")
            {
                layout_colorPicker_Click();
            }
            if (name == "layout_deleteShapes")
            {
                layout_deleteShapes_Click();
            }
            if (name == "layout_drawLineHorizontal")
            {
                guide.AddHorizontalGuide();
            }
            if (name == "layout_drawLineVertical")
            {
                guide.AddVerticalGuide();
            }
            if (name == "layout_verticalTrisection")
            {
                guide.TrisectionHorizontalGuide();
            }
            if (name == "layout_popTrisection")
            {
                guide.TrisectionVerticalGuide();
            }
            if (name == "line_form")
            {
                line_form_Click();
            }
            if (name == "layout_removeLines")
            {
                guide.DeleteGuide();
            }
            if (name == "rotate_vertical")
            {
                rotate_vertical_Click();
            }
            if (name == "rotate_horizontal")
            {
                rotate_horizontal_Click();
            }
            if (name == "rotate_left")
            {
                rotate_left_Click();
            }
            if (name == "rotate_right")
            {
                rotate_right_Click();
            }
            if (name == "layout_exportToPNG")
            {
                layout_exportToPNG_Click();
            }
            if (name == "layout_exportToJPG")
            {
                layout_exportToJPG_Click();
            }
            if (name == "layout_parseSVG")
            {
                layout_parseSVG_Click();
            }
            if (name == "copy_matrix")
            {
                copy_matrix_Click();
            }
            if (name == "copy_ring")
            {
                copy_ring_Click();
            }
        }

        /// <summary>
        /// Selection types other than the four listed leave the stored selection unchanged.
        /// </summary>
        public void App_WindowSelectionChange(Microsoft.Office.Interop.PowerPoint.Selection sel)
        {
            switch (sel.Type)
            {
                case ppSelectionNone:
                case ppSelectionSlides:
                    this.selection = null;
                    break;
                case ppSelectionShapes:
                case ppSelectionText:
                    this.selection = sel;
                    break;
            }
            if (this.seleteShapeForm != null)
            {
                // Lets an open select-shape dialog reflect whether shapes are selected.
                this.seleteShapeForm.setIsSelect(this.selection != null);
            }
            if (this.colorPicker != null && this.selection != null)
            {
                ShapesTraverse.getSelectShapeRange((shape, _) =>
                {
                });
            }

            // Any exception from refreshing button opacity is discarded so the PowerPoint event
            // handler never throws.
            try
            {
                execAction();
            }
            catch { }
        }

        /// <summary>
        /// Loads the image for a PictureBox, sets an optional tooltip, and adds a light-gray hover
        /// highlight with 2-pixel padding.
        /// </summary>
        public void setItem(PictureBox item, string tip = null)
        {
            item.Image = Tools.getImage(item);
            if (!string.IsNullOrEmpty(tip))
            {
                this.toolTip.SetToolTip(item, tip);
            }
            item.MouseEnter += (sender, e) =>
            {
                item.BackColor = Color.LightGray;
            };

            item.MouseLeave += (sender, e) =>
            {
                item.BackColor = Color.White;
            };
            item.Padding = new Padding(2);
        }

        /// <summary>
        /// The two-argument call below resolves to the first overload, because that candidate needs
        /// no default values.
        /// </summary>
        public void setItem(PictureBox item, string tip = null, Action action = null)
        {
            setItem(item, tip);
            if (action != null)
            {
                this.selectActions.Add(action);
            }
        }

        /// <summary>
        /// When count is positive, registers a check that enables the item and shows its image at
        /// full opacity only while at least count shapes are selected; otherwise it is disabled at
        /// 0.4 opacity. A count of 0 or less adds no check.
        /// </summary>
        public void setItem(PictureBox item, string tip=null, int count = 0)
        {
            setItem(item, tip);
            if (count > 0)
            {
                this.selectActions.Add(() => {
                    if (this.selection != null && this.selection.ShapeRange.Count >= count)
                    {
                        item.Image = Tools.SetImageOpacity(Tools.getImage(item), 1);
                        item.Enabled = true;
                    }
                    else
                    {
                        item.Image = Tools.SetImageOpacity(Tools.getImage(item), 0.4f);
                        item.Enabled = false;
                    }
                });
            }
        }

        public void layout_controlPoint_Click()
        {
        }

        public void layout_tree_Click()
        {
            // Passes the tree task pane to Tools.Trigger with a null second argument.
            Tools.Trigger(Globals.ThisAddIn.treeTaskPane, null);
        }

        public void layout_selectShape_Click()
        {
            if (seleteShapeForm != null)
            {
                seleteShapeForm.Activate();
                return;
            }
            seleteShapeForm = new SeleteShapeForm();
            WindowManager.setOwner(seleteShapeForm);
            // Turns the dialog's checkbox list into five flags for the similar-shape search; items
            // of any other type are ignored, and if a type appears twice the last item wins.
            seleteShapeForm.OnSelect += (dataList) =>
            {
                if (selection == null)
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                }
                bool size = false, shape = false, gradient = false, fillColor = false, fillType = false;
                foreach(var item in dataList)
                {
                    switch (item.type)
                    {
                        case SeleteShapeForm.DataType.Size:
                            size = item.isChecked;
                            break;
                        case SeleteShapeForm.DataType.Shape:
                            shape = item.isChecked;
                            break;
                        case SeleteShapeForm.DataType.Gradient:
                            gradient = item.isChecked;
                            break;
                        case SeleteShapeForm.DataType.FillColor:
                            fillColor = item.isChecked;
                            break;
                        case SeleteShapeForm.DataType.FillType:
                            fillType = item.isChecked;
                            break;
                    }
                }
                this.selete.select(size, shape, gradient, fillColor, fillType);
            };
            seleteShapeForm.UnChecked += () =>
            {
                if (selection == null)
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                }
                selection?.Unselect();
            };
            seleteShapeForm.OnReverse += () =>
            {
                if (selection == null)
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                }
                selete.reverse();
            };
            // A dialog opened while shapes are already selected starts in its selected state;
            // later changes arrive through App_WindowSelectionChange.
            if (this.selection != null)
            {
                seleteShapeForm.setIsSelect(true);
            }
            seleteShapeForm.Show();
            // Clearing the field on close is what lets the next click create a fresh dialog
            // instead of activating a closed one.
            seleteShapeForm.Closed += (s, e) =>
            {
                seleteShapeForm = null;
            };
        }

        public void layout_colorPicker_Click()
        {
            if (colorPicker != null)
            {
                colorPicker.Activate();
                return;
            }
            colorPicker = new ColorPickerForm();
            WindowManager.setOwner(colorPicker);
            // checkboxs is indexed by position: 0 sets the outline, 1 the fill, 2 the shadow
            // colour.
            colorPicker.OnChange += (hex, checkboxs) =>
            {
                if (selection == null)
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                }
                // ColorTranslator.ToOle packs the colour as 0x00BBGGRR, the order Office RGB
                // properties expect; for example #FF0000 becomes 255.
                var oleColor = ColorTranslator.ToOle(ColorTranslator.FromHtml(hex));
                ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) => {
                    foreach (Microsoft.Office.Interop.PowerPoint.Shape shape in shapeRange)
                    {
                        if (checkboxs[0])
                        {
                            // Outline and shadow are made visible before being recoloured so the
                            // new colour shows; the fill colour is set without touching fill
                            // visibility.
                            shape.Line.Visible = msoTrue;
                            shape.Line.ForeColor.RGB = oleColor;
                        }
                        if (checkboxs[1])
                        {
                            shape.Fill.ForeColor.RGB = oleColor;
                        }
                        if (checkboxs[2])
                        {
                            shape.Shadow.Visible = msoTrue;
                            shape.Shadow.ForeColor.RGB = oleColor;
                        }
                    }
                });
            };
            colorPicker.Show();
            colorPicker.Closed += (s, e) =>
            {
                colorPicker = null;
            };
        }
        public void layout_colorReplace_Click()
        {
            if (colorReplace != null)
            {
                colorReplace.Activate();
                return;
            }
            colorReplace = new ColorReplaceForm();
            WindowManager.setOwner(colorReplace);
            
            colorReplace.OnSubmit += (viewModel, slideRangData) =>
            {
                // Replaces one exact colour with another in fill, whole-text font, outline and
                // shadow on every shape the traversal visits on the given slides.
                Action<List<Microsoft.Office.Interop.PowerPoint.Slide>> callback = (slides) =>
                {
                    var oldColor = ColorTranslator.ToOle(ColorTranslator.FromHtml(viewModel.primaryColor));
                    var newColor = ColorTranslator.ToOle(ColorTranslator.FromHtml(viewModel.newColor));
                    // Equal colours mean nothing would change, so the slide walk is skipped.
                    if (oldColor == newColor)
                    {
                        return;
                    }
                    foreach (var slide in slides)
                    {
                        new ShapesTraverse(slide.Shapes).Run((shape, hasChild) => {
                            // A shape whose colour properties throw skips its remaining checks,
                            // and the walk moves on to the next shape.
                            try
                            {
                                // A mixed fill has no single foreground colour to compare, so it
                                // is skipped.
                                if (shape.Fill.Type != Microsoft.Office.Core.MsoFillType.msoFillMixed && shape.Fill.ForeColor.RGB == oldColor)
                                {
                                    shape.Fill.ForeColor.RGB = newColor;
                                }
                                if (shape.HasTextFrame == msoTrue && shape.TextFrame.HasText == msoTrue)
                                {
                                    var textRange = shape.TextFrame.TextRange;
                                    // Compares the colour of the whole text range, so text whose
                                    // runs use different colours may not match.
                                    if (textRange.Font.Color.RGB == oldColor)
                                    {
                                        textRange.Font.Color.RGB = newColor;
                                    }
                                }
                                if (shape.Line.ForeColor.RGB == oldColor)
                                {
                                    shape.Line.ForeColor.RGB = newColor;
                                }
                                if (shape.Shadow.ForeColor.RGB == oldColor)
                                {
                                    shape.Shadow.ForeColor.RGB = newColor;
                                }
                            }
                            catch { }
                            
                        });
                    }
                };
                // The range options are checked in order: current slide first, then all slides,
                // then a page list. If none is set, nothing is changed. getSlides gets false for
                // the current slide and true for all slides, plus the hidden-slide option.
                if (slideRangData.currentSlide)
                {
                    var slides = Tools.getSlides(false, slideRangData.hideSlide);
                    callback(slides);
                    return;
                }
                if (slideRangData.allSlide)
                {
                    var slides = Tools.getSlides(true, slideRangData.hideSlide);
                    callback(slides);
                    return;
                }
                if (slideRangData.slideOrder)
                {
                    var slides = Tools.getSlides(slideRangData.slidePages, slideRangData.hideSlide);
                    callback(slides);
                }
            };
            colorReplace.Show();
            colorReplace.Closed += (s, e) =>
            {
                colorReplace = null;
            };
        }
        public void layout_automaticSetFont_Click()
        {
        }
        public void layout_automaticSetParagraph_Click()
        {
        }
        public void align_horizontalToLeft_Click()
        {
            // Forwards to the Align helper's verticalToLeft.
            this.alignClass.verticalToLeft();
        }
        public void align_verticalToCenter_Click()
        {
            this.alignClass.verticalToCenter();
        }
        public void align_horizontalToRight_Click()
        {
            this.alignClass.verticalToRight();
        }
        public void align_horizontalToTop_Click()
        {
            this.alignClass.horizontalToTop();
        }
        public void align_horizontalToCenter_Click()
        {
            alignClass.horizontalToCenter();
        }
        public void align_verticalToBottom_Click()
        {
            this.alignClass.horizontalToBottom();
        }
        public void align_bigger_Click()
        {
            // Forwards to the Align helper's ascendingOrder.
            this.alignClass.ascendingOrder();
        }

        public void align_smaller_Click()
        {
            this.alignClass.descendingOrder();
        }
        public void layout_deleteShapes_Click()
        {
            if (deleteShapeForm != null)
            {
                deleteShapeForm.Activate();
                return;
            }
            deleteShapeForm = new DeleteShapeForm();
            WindowManager.setOwner(deleteShapeForm);
            deleteShapeForm.Show();
            // The handler is attached after Show; it only runs once the user submits, so the order
            // does not lose events.
            deleteShapeForm.OnSubmit += (vm, slideRangeData) =>
            {
                // Clears shadows, fills and text, or deletes auto-shapes, on each chosen slide
                // according to the dialog's flags.
                Action<List<Microsoft.Office.Interop.PowerPoint.Slide>> callback = (slides) =>
                {
                    // One try block covers every slide, so an exception on one slide stops the
                    // rest of the slides from being processed.
                    try
                    {
                        foreach (var slide in slides)
                        {
                            var textList = new List<Microsoft.Office.Interop.PowerPoint.Shape>();
                            var shapeList = new List<Microsoft.Office.Interop.PowerPoint.Shape>();
                            new ShapesTraverse(slide.Shapes).Run((shape, hasChild) =>
                            {
                                // Shadows and fills are hidden only when shapes are not being
                                // deleted, and on any shape type the traversal reaches, not only
                                // auto-shapes.
                                if (!vm.shape && vm.shadow && shape.Shadow.Visible != msoFalse)
                                {
                                    shape.Shadow.Visible = msoFalse;
                                }
                                if (!vm.shape && vm.fill && shape.Fill.Visible != msoFalse)
                                {
                                    shape.Fill.Visible = msoFalse;
                                }
                                // Pictures and other shapes without a text frame have no text to clear.
                                if (vm.text && shape.HasTextFrame == msoTrue)
                                {
                                    if (shape.TextFrame.HasText == msoTrue || shape.TextFrame2.HasText == msoTrue)
                                    {
                                        textList.Add(shape);
                                    }
                                }
                                // Only shapes of type msoAutoShape are deleted; pictures, text
                                // boxes and groups stay.
                                if (vm.shape && shape.Type == msoAutoShape)
                                {
                                    shapeList.Add(shape);
                                }
                            });
                            // Text clearing and deletion are collected during the walk and run
                            // afterwards, so the traversal does not run over shapes removed
                            // mid-walk.
                            foreach (var text in textList)
                            {
                                // Text is cleared through both TextFrame and TextFrame2.
                                text.TextFrame.DeleteText();
                                text.TextFrame2.DeleteText();
                            }
                            foreach (var shape in shapeList)
                            {
                                shape.Delete();
                            }
                        }
                    }
                    catch { }
                };
                // Same range order as colour replace: current slide, then all slides, then a page
                // list.
                if (slideRangeData.currentSlide)
                {
                    var slides = Tools.getSlides(false, slideRangeData.hideSlide);
                    callback(slides);
                    return;
                }
                if (slideRangeData.allSlide)
                {
                    var slides = Tools.getSlides(true, slideRangeData.hideSlide);
                    callback(slides);
                    return;
                }
                if (slideRangeData.slideOrder)
                {
                    
                    var slides = Tools.getSlides(slideRangeData.slidePages, slideRangeData.hideSlide);
                    callback(slides);
                }
            };
            deleteShapeForm.Closed += (s, e) => {
                deleteShapeForm = null;
            };
        }
        public void delete_border_Click()
        {
            // Forwards to the AutoDelete helper's deleteShapeLine.
            this.autoDelete.deleteShapeLine();
        }
        public void delete_master_Click()
        {
            this.autoDelete.deleteMaster();
        }
        /// <summary>
        /// type levelFlip flips horizontally and verticalFlip flips vertically, with angle ignored;
        /// any other type adds angle to each shape's rotation. It reads the live PowerPoint
        /// selection rather than the stored selection field.
        /// </summary>
        public void rotate(string type, int angle)
        {
            var selection = DalraNor.Utils.AddInInfo.app.ActiveWindow.Selection;
            // Slides selected in the thumbnail pane have no shape range either.
            if (selection.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionNone
                || selection.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionSlides)
            {
                MessageBox.Show("请先选择需要操作的图形！");
                return;
            }
            var shapes = selection.ShapeRange;
            // Shapes selected inside a group come back as a child range, so those are rotated
            // instead of the whole group.
            if (selection.HasChildShapeRange)
            {
                shapes = selection.ChildShapeRange;
            }
            // Office collections are 1-based, so the index runs from 1 to Count inclusive.
            for (int i = 1, len = shapes.Count; i <= len; i++)
            {
                if (type == "levelFlip")
                {
                    shapes[i].Flip(MsoFlipCmd.msoFlipHorizontal);
                }
                else if (type == "verticalFlip")
                {
                    shapes[i].Flip(MsoFlipCmd.msoFlipVertical);
                }
                else
                {
                    // The sum is truncated to an int and wrapped once into range. Example: 300 +
                    // 90 = 390 becomes 30; 30 - 90 = -60 becomes 300. A result of exactly 360 is
                    // kept.
                    int rotationAngle = (int)(shapes[i].Rotation + angle);
                    if (rotationAngle > 360)
                    {
                        rotationAngle = rotationAngle - 360;
                    }
                    else if (rotationAngle < 0)
                    {
                        rotationAngle = rotationAngle + 360;
                    }
                    shapes[i].Rotation = rotationAngle;
                }
            }
        }
        public void rotate_left_Click()
        {
            this.rotate("left", -90);
        }
        public void rotate_right_Click()
        {
            this.rotate("right", 90);
        }

        public void rotate_vertical_Click()
        {
            // Passes levelFlip, so this button flips horizontally; the 180 is unused for flips.
            this.rotate("levelFlip", 180);
        }

        public void rotate_horizontal_Click()
        {
            // Passes verticalFlip, so this button flips vertically.
            this.rotate("verticalFlip", 180);
        }

        public void copy_matrix_Click()
        {
            if (martixCopy != null)
            {
                martixCopy.Activate();
                return;
            }
            martixCopy = new MartixCopyForm();
            WindowManager.setOwner(martixCopy);
            // Each change re-runs matrix copying on the selected shapes; the second delegate only
            // shows the prompt to select shapes.
            martixCopy.OnChange += (dataList) =>
            {
                ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) =>
                {
                    copy.copyMatrix(dataList, shapeRange);
                }, () =>
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                });
            };
            martixCopy.Show();
            martixCopy.Closed += (s, e) =>
            {
                martixCopy = null;
                // Closing the dialog also calls clearMatrix on the shared Copy helper after
                // clearing the field.
                copy.clearMatrix();
            };
        }
        public void copy_ring_Click()
        {
            if (ringCopyForm != null)
            {
                ringCopyForm.Activate();
                return;
            }
            ringCopyForm = new RingCopyForm();
            WindowManager.setOwner(ringCopyForm);
            // Same pattern as matrix copy, using copyRing; closing this dialog does not call
            // clearMatrix.
            ringCopyForm.OnChange += (dataList) =>
            {
                ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) =>
                {
                    copy.copyRing(dataList, shapeRange);
                }, () =>
                {
                    MessageBox.Show("请先选择页面内的图形");
                    return;
                });
            };
            ringCopyForm.Show();
            ringCopyForm.Closed += (s, e) =>
            {
                ringCopyForm = null;
            };
        }
        public void copy_path_Click()
        {
            // Forwards to the Copy helper's copyPath.
            copy.copyPath();
        }

        public void line_form_Click()
        {
            if (guideForm != null)
            {
                guideForm.Activate();
                return;
            }
            guideForm = new GuideForm();
            WindowManager.setOwner(guideForm);
            guideForm.Show();
            guideForm.OnChange += () =>
            {
                var vm = guideForm.viewModel;
                if (vm.guideIndex > -1)
                {
                    // An index equal to Count is pulled back to the last entry. Example: three
                    // entries with index 3 gives index 2. Negative indexes add nothing.
                    if (vm.guideIndex == vm.DataList.Count)
                    {
                        vm.guideIndex = vm.DataList.Count - 1;
                    }
                    // Each DataList entry is expected to hold a List of GuideForm.Data; the
                    // selected list is drawn with the centre-line option.
                    var guides = (List<GuideForm.Data>)vm.DataList[vm.guideIndex];
                    guide.addGuides(guides, vm.centerLine);
                }
            };
            guideForm.Closed += (s, e) =>
            {
                guideForm = null;
            };
        }

        public void layout_exportToPNG_Click()
        {
            // Forwards to the Export helper's exportToPNG.
            this.exportClass.exportToPNG();
        }
        public void layout_exportToJPG_Click()
        {
            this.exportClass.exportToJPG();
        }

        private void layout_parseSVG_Click()
        {
            var selection = DalraNor.Utils.AddInInfo.app.ActiveWindow.Selection;
            try
            {
                // Only a plain shape selection is accepted here; a text selection also gets the
                // prompt.
                if (selection.Type != PpSelectionType.ppSelectionShapes)
                {
                    MessageBox.Show("请先选择图形！");
                }
                else
                {
                    // Runs PowerPoint's built-in ShapeParseSVG command on the selection.
                    DalraNor.Utils.AddInInfo.app.CommandBars.ExecuteMso("ShapeParseSVG");
                }
            }
            catch (Exception ex)
            {
                // Failures from the built-in command are written to the log instead of shown to
                // the user.
                Log.WriteLog(ex.Message, "RallevikLayout:CommandBars.ExecuteMso(\"ShapeParseSVG\")", "layout_parseSVG_Click");
            }

        }
        public void batchExport_Click()
        {
            // Forwards to the Export helper's exportByBatch.
            this.exportClass.exportByBatch();
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.layoutUserControl1 = new DalraNor.WpfControl.LayoutUserControl();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(309, 762);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.layoutUserControl1;
            // 
            // DesignTaskPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(0, 600);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.elementHost1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(145, 0);
            this.Name = "DesignTaskPane";
            this.Size = new System.Drawing.Size(309, 762);
            this.Load += new System.EventHandler(this.layoutTaskPane_Load);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Designer container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        /// <summary>
        /// WPF control hosted by elementHost1; it provides the button click event and the view
        /// model that execAction reads.
        /// </summary>
        private LayoutUserControl layoutUserControl1;
    }
}
