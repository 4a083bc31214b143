/*
 * A WPF window that lists five fixed shape attributes as checkable items and forwards its three
 * button clicks to subscribers through events. The constructor builds the view model before
 * loading the XAML, binds it as DataContext, then computes hasChecked once. Each checkbox toggle
 * recomputes hasChecked from the whole list. Select hands subscribers a copy of every item,
 * checked or not, while the other two buttons raise parameterless events. isSelect changes only
 * through setIsSelect.
 */
using DalraNor.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// SeleteShapeForm.xaml 的交互逻辑
    /// </summary>
    public partial class SeleteShapeForm : Window
    {
        #region 事件
        public event Action<List<Data>> OnSelect;
        public event Action OnReverse;
        public event Action UnChecked;
        #endregion
        #region 属性
        /// <summary>
        /// Set in the constructor and used as the DataContext; assigning a new instance later does
        /// not rebind the window.
        /// </summary>
        public ViewModel viewModel { get; set; }
        #endregion

        public SeleteShapeForm()
        {
            viewModel = new ViewModel();
            InitializeComponent();
            this.DataContext = viewModel;
            // All items start unchecked, so this yields false.
            CheckSelected();
        }

        private void CheckSelected()
        {
            // True when at least one item is checked; an empty list gives false.
            viewModel.hasChecked = viewModel.dataList.Any(d => d.isChecked);
        }

        /// <summary>
        /// 供外部调用
        /// </summary>
        /// <param name="value"></param>
        public void setIsSelect(bool value)
        {
            viewModel.isSelect = value;
        }

        private void select_btn_Click(object sender, RoutedEventArgs e)
        {
            // Passes a new list holding every item with its isChecked flag, so the subscriber must
            // filter the checked ones itself.
            OnSelect(viewModel.dataList.ToList());
        }

        private void un_select_btn_Click(object sender, RoutedEventArgs e)
        {
            UnChecked();
        }

        private void reverse_select_btn_Click(object sender, RoutedEventArgs e)
        {
            OnReverse();
        }

        private void checkbox_CheckedOrUnchecked(object sender, RoutedEventArgs e)
        {
            CheckSelected();
        }

        #region 内部类
        public class ViewModel : BaseViewModel
        {
            private bool _isSelect;
            public bool isSelect
            {
                get { return _isSelect; }
                set
                {
                    // Returning early on an equal value keeps bindings from receiving redundant
                    // PropertyChanged notifications; the other setters follow the same rule.
                    if (_isSelect == value) return;
                    _isSelect = value;
                    OnPropertyChanged(nameof(isSelect));
                }
            }

            private bool _hasChecked;
            public bool hasChecked
            {
                get { return _hasChecked; }
                set
                {
                    if (_hasChecked == value) return;
                    _hasChecked = value;
                    OnPropertyChanged(nameof(hasChecked));
                }
            }

            private ObservableCollection<Data> _dataList;
            public ObservableCollection<Data> dataList
            {
                get { return _dataList; }
                set
                {
                    if (_dataList == value) return;
                    _dataList = value;
                    OnPropertyChanged(nameof(dataList));
                }
            }

            public ViewModel()
            {
                // One entry per DataType member, in the enum's order; the string is the text each
                // checkbox shows.
                dataList = new ObservableCollection<Data>()
                {
                    new Data("数值大小",DataType.Size),
                    new Data("形状（几何图形）",DataType.Shape),
                    new Data("渐变",DataType.Gradient),
                    new Data("填色",DataType.FillColor),
                    new Data("填充方式",DataType.FillType),

                };
            }
        }
        public class Data : BaseViewModel
        {
            private string _content;
            public string content
            {
                get { return _content; }
                set
                {
                    // The static string.Equals also accepts null on either side, so the first
                    // assignment from the constructor works while _content is still null.
                    if (string.Equals(_content, value)) return;
                    _content = value;
                    OnPropertyChanged(nameof(content));
                }
            }

            private DataType _type;
            public DataType type
            {
                get { return _type; }
                set
                {
                    if (_type == value) return;
                    _type = value;
                    OnPropertyChanged(nameof(type));
                }
            }

            private bool _isChecked;
            public bool isChecked
            {
                get { return _isChecked; }
                set
                {
                    if (_isChecked == value) return;
                    _isChecked = value;
                    OnPropertyChanged(nameof(isChecked));
                }
            }

            public Data(string content, DataType type)
            {
                this.content = content;
                this.type = type;
                // _isChecked already defaults to false, so this assignment raises no notification.
                this.isChecked = false;
            }
        }
        public enum DataType
        {
            Size,
            Shape,
            Gradient,
            FillColor,
            FillType
        }
        #endregion
    }
}
