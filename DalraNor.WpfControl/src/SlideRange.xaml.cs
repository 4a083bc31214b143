using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Lets the user choose the slides a tool works on.
    /// </summary>
    public partial class SlideRange : UserControl
    {
        public SlideRange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the choice. The page list is read as comma-separated pages or ranges, e.g.
        /// "1-3,5" gives 1-3 and 5-5; a part that is no number or range is skipped.
        /// </summary>
        public SlideRangeData getData()
        {
            var data = new SlideRangeData
            {
                currentSlide = currentSlide.IsChecked == true,
                allSlide = allSlide.IsChecked == true,
                slideOrder = slideOrder.IsChecked == true,
                hideSlide = hideSlide.IsChecked == true
            };
            foreach (string part in slidePages.Text.Split(',', '，'))
            {
                string[] ends = part.Split('-');
                int start, end;
                if (ends.Length <= 2 && int.TryParse(ends[0].Trim(), out start) && int.TryParse(ends[ends.Length - 1].Trim(), out end))
                {
                    data.slidePages.Add(new SlideRangeData.SlidePage { startPage = start, endPage = end });
                }
            }
            return data;
        }
    }
}
