/*
 * Shared base for editing windows. It builds Save, Cancel, Check and SelectionChanged commands
 * that forward to virtual handlers, and exposes a filtered view over the project's client list.
 * Setting FilterText re-runs the filter, and ValidateModel runs data-annotation checks and reports
 * the first error. Derived classes override only the handlers they need, and Cancel closes the
 * window by default.
 */
using Common.Models.Client;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// 基础ViewModel
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        public ObservableCollection<object> ObjectList;

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CheckCommand { get; }
        public ICommand SelectionChangedCommand { get; }
        public CollectionViewSource ClientList { get; set; }

        /// <summary>
        /// The setter stores the text before refreshing, so the filter lambda reads the new value;
        /// it raises no property-change notification.
        /// </summary>
        public string FilterText
        {
            get => filterText;

            set
            {
                filterText = value;
                ClientList.View.Refresh();
            }
        }

        private string filterText = string.Empty;

        #region 方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public BaseViewModel()
        {
            SaveCommand = new RelayCommand<Window>(OnSaveCommand);
            CancelCommand = new RelayCommand<Window>(OnCancelCommand);
            CheckCommand = new RelayCommand<ClientModel>(OnCheckCommand);
            SelectionChangedCommand = new RelayCommand<object>(OnSelectionChangedCommand);

            // The source is the project's shared client list, so changes made there show up in
            // this view.
            ClientList = new CollectionViewSource
            {
                Source = ProjectManager.Instance.Project.ClientList
            };

            // Derived classes react to view changes by overriding View_CollectionChanged rather
            // than subscribing themselves.
            ClientList.View.CollectionChanged += View_CollectionChanged;

            ClientList.View.Filter = item =>
            {
                var client = item as ClientModel;

                // Memo is stored Base64-encoded and is decoded for every item on each refresh so
                // that its plain text can be searched.
                var memo = Common.Helper.FromBase64(client.Memo);

                return client.Type == Common.Models.Client.ClientModel.ClientType.Client && (client.IP.Contains(FilterText) || client.MacAddress.Contains(FilterText) || memo.Contains(FilterText)); // 搜索IP、MAC地址和备注
            };
        }

        /// <summary>
        /// 是否可以保存（模型验证）
        /// </summary>
        public bool ValidateModel(object _model)
        {
            var results = new List<ValidationResult>();
            var validationContext = new ValidationContext(_model);

            // Passing true validates all properties, not just the required ones. Only the first
            // error message is shown, and false is returned only when at least one result exists.
            if (!Validator.TryValidateObject(_model, validationContext, results, true) && results.Count > 0)
            {
                MessageBox.Show(results[0].ErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 当视图模型的集合发生变化
        /// </summary>
        public virtual void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// ObectList上数据改变
        /// </summary>
        public virtual void OnSelectionChangedCommand(object obj)
        {
        }

        /// <summary>
        /// 选择是否显示
        /// </summary>
        public virtual void OnCheckCommand(ClientModel model)
        {
        }

        /// <summary>
        /// 取消
        /// </summary>
        public virtual void OnCancelCommand(Window window)
        {
            window.Close();
        }
        /// <summary>
        /// 保存
        /// </summary>
        public virtual void OnSaveCommand(Window window)
        {
        }

        #endregion
    }
}
