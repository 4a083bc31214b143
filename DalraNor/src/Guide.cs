/*
 * Places PowerPoint's presentation-wide guides: centre lines, thirds, and safe-area lines computed
 * from a list of percentage entries. Positions are worked out as fractions of the slide's width or
 * height through GetPageSize and added to the collection returned by GetGuides. Each public add or
 * delete method first calls CheckEnableGuide, and addGuides reaches it through DeleteGuide.
 * addGuides clears every existing guide before adding, so each call replaces the whole set.
 */
using static DalraNor.WpfControl.GuideForm;
using System;
using System.Collections.Generic;
using System.Linq;
using Office = Microsoft.Office.Interop;
using DalraNor.Utils;
using System.Windows.Controls;

namespace DalraNor
{
    class Guide
    {
        public void addGuides(List<Data> datas, bool centerLine)
        {
            DeleteGuide();
            if (centerLine)
            {
                AddHorizontalGuide();
                AddVerticalGuide();
            }

            // The first four entries are read by position, so datas needs at least four items;
            // with fewer, an ArgumentOutOfRangeException leaves the method after the old guides
            // are already deleted.
            float TARGET_WIDTH = Convert.ToSingle(datas[0].Counts);
            float TARGET_HEIGHT = Convert.ToSingle(datas[1].Counts);

            // Since these are 100 minus entries 2 and 3, the later expression 100 - MARGIN_BOTTOM
            // is just entry 3 again.
            float MARGIN_RIGHT = 100 - Convert.ToSingle(datas[2].Counts);
            float MARGIN_BOTTOM = 100 - Convert.ToSingle(datas[3].Counts);

            List<GuideInfo> guides = new List<GuideInfo>();

            foreach (Data data in datas)
            {
                float count = Convert.ToSingle(data.Counts);
                Office.PowerPoint.PpGuideOrientation type = Office.PowerPoint.PpGuideOrientation.ppHorizontalGuide;

                // An entry with a zero count adds nothing, including the two static entries whose
                // position does not come from their own count.
                if (count != 0)
                {
                    // A name not listed here keeps its own count and becomes a horizontal guide.
                    switch (data.Name)
                    {
                        // This entry yields two vertical guides, one here at 100 - count and one
                        // after the switch at count, e.g. 10 gives lines at 90% and 10% of the
                        // width.
                        case "快速安全區-右":
                            type = Office.PowerPoint.PpGuideOrientation.ppVerticalGuide;
                            guides.Add(new GuideInfo() { scale = 100 - count, orientation = type });
                            break;
                        case "快速安全區-下":
                            // With entries 2 and 3 at 5 and 8, a count of 10 puts this guide at
                            // 100 - 10 - 8 - 5 = 77; with entries 0 and 1 at 10 and 20, the second
                            // guide after the switch lands at 10 + 10 + 20 = 40.
                            guides.Add(new GuideInfo() { scale = 100 - count - (100 - MARGIN_BOTTOM) - (100 - MARGIN_RIGHT), orientation = type });
                            count = count + TARGET_WIDTH + TARGET_HEIGHT;
                            break;
                        case "快速安全區-寬":
                            count = count + TARGET_HEIGHT;
                            break;
                        case "快速安全區-長":
                            break;
                        case "靜態安全區-下":
                            // Equals 100 - entry 2 - entry 3, e.g. 100 - 5 - 8 = 87, whatever this
                            // entry's own count is.
                            count = MARGIN_RIGHT - (100 - MARGIN_BOTTOM);
                            break;
                        case "靜態安全區-右":
                            type = Office.PowerPoint.PpGuideOrientation.ppVerticalGuide;
                            // A vertical guide at 100 - entry 2, e.g. 95 when entry 2 is 5.
                            count = MARGIN_RIGHT;
                            break;
                    }

                    // Guides default to horizontal; only the right entries are vertical.
                    guides.Add(new GuideInfo() { scale = count, orientation = type });
                }
            }

            foreach (GuideInfo guide in guides)
            {
                // Exactly 0 or 100 would sit on a slide edge and is skipped; any other value, even
                // one outside 0 to 100, is added.
                if (guide.scale != 0 && guide.scale != 100)
                {
                    float scale;
                    if (guide.orientation == Office::PowerPoint.PpGuideOrientation.ppVerticalGuide)
                    {
                        // With isScale false the size is multiplied, so a 10% vertical guide on a
                        // 960-point-wide slide goes at 96 points.
                        scale = GetPageWidth(guide.scale / 100, false);
                    }
                    else
                    {
                        scale = GetPageHeight(guide.scale / 100, false);
                    }

                    GetGuides().Add(guide.orientation, scale);
                }
            }
        }

        /// <summary>
        /// A pending guide whose scale is a percentage of the slide's width for vertical guides or
        /// its height for horizontal ones, turned into points only when it is added.
        /// </summary>
        private class GuideInfo
        {
            public float scale;
            public Office::PowerPoint.PpGuideOrientation orientation;

        }

        /// <summary>
        /// The built-in control is run only when it does not report itself as pressed, so calling
        /// this again does not toggle it back.
        /// </summary>
        public void CheckEnableGuide()
        {
            if (AddInInfo.app.CommandBars.GetPressedMso("RulerGuidesDialog") == false)
            {
                AddInInfo.app.CommandBars.ExecuteMso("RulerGuidesDialog");
            }
        }

        /// <summary>
        /// With isScale true, size is divided by scale, giving 1/scale of it (2 gives half, 3 a
        /// third); with false, it is multiplied by a fraction. A scale of 0 with isScale true
        /// yields float infinity, not an exception.
        /// </summary>
        public float GetPageSize(float size, float scale, bool isScale)
        {
            if (isScale)
            {
                return size / scale;
            }
            else
            {
                return size * scale;
            }

        }

        /// <summary>
        /// With the defaults this returns the full slide height.
        /// </summary>
        public float GetPageHeight(float scale = 1, bool isScale = true) {
            return GetPageSize(AddInInfo.app.ActivePresentation.PageSetup.SlideHeight, scale, isScale);
        }

        public float GetPageWidth(float scale = 1, bool isScale = true) {
            return GetPageSize(AddInInfo.app.ActivePresentation.PageSetup.SlideWidth, scale, isScale);
        }

        public Office::PowerPoint.Guides GetGuides() {
            return AddInInfo.app.ActivePresentation.Guides;
        }

        public void AddVerticalGuide()
        {
            CheckEnableGuide();
            // GetPageWidth(2) is half the slide width, so this is the vertical centre line.
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppVerticalGuide, GetPageWidth(2));
        }

        public void AddHorizontalGuide()
        {
            CheckEnableGuide();
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppHorizontalGuide, GetPageHeight(2));
        }

        public void DeleteGuide() {
            CheckEnableGuide();
            // Reverse buffers every guide before the first Delete, so removing guides does not
            // disturb the enumeration.
            foreach (Office::PowerPoint.Guide guide in GetGuides().Cast<Office::PowerPoint.Guide>().Reverse()) {
                guide.Delete();
            }
        }

        public void TrisectionVerticalGuide() {
            CheckEnableGuide();
            // A third of the width; guides at one and two thirds split the slide into three
            // columns, e.g. 320 and 640 on a 960-point slide.
            float width = GetPageWidth(3);
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppVerticalGuide, width);
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppVerticalGuide, width * 2);
        }

        public void TrisectionHorizontalGuide()
        {
            CheckEnableGuide();
            float height = GetPageHeight(3);
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppHorizontalGuide, height);
            GetGuides().Add(Office::PowerPoint.PpGuideOrientation.ppHorizontalGuide, height * 2);
        }
    }
}
