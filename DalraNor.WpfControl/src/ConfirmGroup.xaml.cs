using System;
using System.Windows;
using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// ConfirmGroup.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmGroup : UserControl
    {
        // Registering a custom routed event using the "bubble" routing strategy.

        public static readonly RoutedEvent SelectColorEvent =
            EventManager.RegisterRoutedEvent(
                "SelectColor",
                RoutingStrategy.Bubble,
                typeof(EventHandler<SelectColorEventArgs>),
                typeof(ColorGroup));

        // Provides CLR accessors for the event,
        // enabling XAML support (specifically event attributes).

        public event RoutedEventHandler SelectColor
        {
            // The handler is stored under SelectColorEvent, so it runs when that event bubbles up
            // from this control or any child.
            add { AddHandler(SelectColorEvent, value); }
            remove { RemoveHandler(SelectColorEvent, value); }
        }


        // Defines a custom RoutedEventArgs class, to create a custom
        // routed event.

        class SelectColorEventArgs : RoutedEventArgs
        {
            private string _color;

            /// <summary>
            /// The colour starts out null until SetColor is called.
            /// </summary>
            public SelectColorEventArgs(RoutedEvent routedEvent, object source)
                : base(routedEvent, source) { }

            public string GetColor()
            {
                return _color;
            }

            public void SetColor(string color)
            {
                _color = color;
            }
        }


        /// <summary>
        /// This attribute is placed on the constructor. It has no effect at run time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001")]

        public ConfirmGroup()
        {
            InitializeComponent();
        }

        public void Btn_click()
        {

        }
    }
}
