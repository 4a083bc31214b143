/*
 * A WPF window that gathers five on/off choices and a slide range, then passes them to subscribers
 * when a submit button is clicked. The choices live in a nested view model that serves as the
 * window's DataContext, so the XAML controls bound to it update it directly. Subscribers register
 * through the OnSubmit event, and the click handler calls them with the view model and the range
 * data.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// Interaction logic for DeleteShapeForm.xaml
    /// </summary>
    public partial class DeleteShapeForm : Window
    {

        /// <summary>
        /// Holds one bound flag per option; each setter returns early when the value is unchanged,
        /// so Notify runs only on a real change.
        /// </summary>
        public class ViewModel : BaseViewModel
        {
            private bool _shape;
            public bool shape
            {
                get { return this._shape; }
                set
                {
                    if (value == this._shape)
                        return;
                    this._shape = value; this.Notify(() => this.shape);
                }
            }

            private bool _fill;
            public bool fill
            {
                get { return this._fill; }
                set
                {
                    if (value == this._fill)
                        return;
                    this._fill = value; this.Notify(() => this.fill);
                }
            }

            private bool _text;
            public bool text
            {
                get { return this._text; }
                set
                {
                    if (value == this._text)
                        return;
                    this._text = value; this.Notify(() => this.text);
                }
            }

            private bool _threeD;
            public bool threeD
            {
                get { return this._threeD; }
                set
                {
                    if (value == this._threeD)
                        return;
                    this._threeD = value; this.Notify(() => this.threeD);
                }
            }

            private bool _shadow;
            public bool shadow
            {
                get { return this._shadow; }
                set
                {
                    if (value == this._shadow)
                        return;
                    this._shadow = value; this.Notify(() => this.shadow);
                }
            }
        }
    

        /// <summary>
        /// The same instance is the DataContext and is passed to submit handlers, so handlers read
        /// exactly what the bound controls set.
        /// </summary>
        public ViewModel viewModel;
        private Action<ViewModel, SlideRangeData> _onsubmit;
        public DeleteShapeForm() : base()
        {
            // Created before InitializeComponent, and assigned as DataContext afterward.
            this.viewModel = new ViewModel();
            this.InitializeComponent();
            this.DataContext = this.viewModel;
        }
        /// <summary>
        /// Custom accessors store handlers in _onsubmit, which the click handler invokes directly
        /// rather than through the event.
        /// </summary>
        public event Action<ViewModel, SlideRangeData> OnSubmit
        {
            add { this._onsubmit += value; }
            remove { this._onsubmit -= value; }
        }

        private void _onSubmitButtons_Click(object sender, RoutedEventArgs e)
        {
            // Range data is read at click time, so handlers get the range selected at that moment.
            var data = this.slideRange.getData();
            this._onsubmit(this.viewModel, data);
        }
    }
}
