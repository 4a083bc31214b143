using System.Collections.Generic;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// The slides a tool works on, as chosen in a SlideRange control: the current slide, all
    /// slides, or the pages in slidePages (1-based, either order); hideSlide includes hidden slides.
    /// </summary>
    public class SlideRangeData
    {
        public bool currentSlide;
        public bool allSlide;
        public bool slideOrder;
        public bool hideSlide;
        public List<SlidePage> slidePages = new List<SlidePage>();

        public class SlidePage
        {
            public int startPage;
            public int endPage;
        }
    }
}
