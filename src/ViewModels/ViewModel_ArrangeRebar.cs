/*
 * Backs a WPF dialog inside Revit where the user picks one of twelve rebar categories, edits rows
 * of parameters for it, and keeps dropdown histories of earlier entries per field. Init must
 * follow the constructor. It stores the UIApplication, loads saved state from the document's
 * ProjectInformation through ConfigHelper or builds one checked row per category, then runs
 * ListBoxSelectionChangedCommand. That command points the shared DataGridItemSource at the chosen
 * category's collection and sets column and button visibility. Add, delete, copy, OK and draw all
 * act on that current collection; OK and draw validate the checked row and hide the window, and
 * closing it saves everything to the document inside a transaction.
 */
using BGYCommon;
using Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ViewModels
{
    /// <summary>
    /// BindableBase from Prism supplies RaisePropertyChanged. Every setter in this class passes its
    /// property name as a literal string, so renaming a property without changing that string
    /// leaves WPF bindings listening for a name that is never raised, and the view stops refreshing
    /// for that property.
    /// </summary>
    public class ViewModel_ArrangeRebar : BindableBase
    {
        #region 属性

        /// <summary>
        /// Set once in the constructor from the view that owns this view model. The close-button
        /// command closes it, which raises Closed and saves the config. OKCommand only hides it,
        /// which does not raise Closed.
        /// </summary>
        Window window = null;
        /// <summary>
        /// Stays null until Init runs. SaveConfig reads app.ActiveUIDocument.Document, and
        /// SaveConfig runs from the window's Closed handler, so Init has to be called before the
        /// window can be closed.
        /// </summary>
        Autodesk.Revit.UI.UIApplication app = null;

        /// <summary>
        /// 配置文件实例
        /// </summary>
        private Model_ArrangeRebarStorageData config;

        /// <summary>
        /// 用于暂存当前dataGrid数据
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource;
        /// <summary>
        /// dataGrid数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource
        {
            // Holds a reference to one of the twelve per-category collections, chosen by
            // ListBoxSelectionChangedCommand. It stays null until Init runs that command. Because
            // the same collection object is assigned, rows added, removed or copied through it
            // land in the category collection that SaveConfig later stores.
            get { return dataGridItemSource; }
            set
            {
                // Raises the change notification even when the same collection is assigned again,
                // so the grid rebinds every time a category is chosen.
                dataGridItemSource = value;
                RaisePropertyChanged("DataGridItemSource");
            }
        }

        /// <summary>
        /// 贯通筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_GTJ;
        /// <summary>
        /// 贯通筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_GTJ
        {
            // This and the other eleven DataGridItemSource_* collections are each filled by Init,
            // either from the stored config or with one default row whose IsCheck is true. Each
            // one is shown only while its matching label is selected in the list.
            get { return dataGridItemSource_GTJ; }
            set
            {
                dataGridItemSource_GTJ = value;
                RaisePropertyChanged("DataGridItemSource_GTJ");
            }
        }

        /// <summary>
        /// 温度或抗裂筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_WDHKLJ;
        /// <summary>
        /// 温度或抗裂筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_WDHKLJ
        {
            get { return dataGridItemSource_WDHKLJ; }
            set
            {
                dataGridItemSource_WDHKLJ = value;
                RaisePropertyChanged("DataGridItemSource_WDHKLJ");
            }
        }

        /// <summary>
        /// 中间支座筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_ZJZZJ;
        /// <summary>
        /// 中间支座筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_ZJZZJ
        {
            get { return dataGridItemSource_ZJZZJ; }
            set
            {
                dataGridItemSource_ZJZZJ = value;
                RaisePropertyChanged("DataGridItemSource_ZJZZJ");
            }
        }

        /// <summary>
        /// 端支座筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_DZZJ;
        /// <summary>
        /// 端支座筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_DZZJ
        {
            // The default row that Init builds for this collection, and for
            // DataGridItemSource_YSJ, also gets ExtendDirection from the extendDirection field.
            // The other ten default rows leave ExtendDirection unset.
            get { return dataGridItemSource_DZZJ; }
            set
            {
                dataGridItemSource_DZZJ = value;
                RaisePropertyChanged("DataGridItemSource_DZZJ");
            }
        }

        /// <summary>
        /// 跨板支座筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_KBZZJ;
        /// <summary>
        /// 跨板支座筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_KBZZJ
        {
            get { return dataGridItemSource_KBZZJ; }
            set
            {
                dataGridItemSource_KBZZJ = value;
                RaisePropertyChanged("DataGridItemSource_KBZZJ");
            }
        }

        /// <summary>
        /// 延伸筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_YSJ;
        /// <summary>
        /// 延伸筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_YSJ
        {
            get { return dataGridItemSource_YSJ; }
            set
            {
                dataGridItemSource_YSJ = value;
                RaisePropertyChanged("DataGridItemSource_YSJ");
            }
        }

        /// <summary>
        /// 放射筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_FSJ;
        /// <summary>
        /// 放射筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_FSJ
        {
            get { return dataGridItemSource_FSJ; }
            set
            {
                dataGridItemSource_FSJ = value;
                RaisePropertyChanged("DataGridItemSource_FSJ");
            }
        }

        /// <summary>
        /// 矩形洞口补强筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_JXDKBQJ;
        /// <summary>
        /// 矩形洞口补强筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_JXDKBQJ
        {
            get { return dataGridItemSource_JXDKBQJ; }
            set
            {
                dataGridItemSource_JXDKBQJ = value;
                RaisePropertyChanged("DataGridItemSource_JXDKBQJ");
            }
        }

        /// <summary>
        /// 圆形洞口补强筋数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_YXDKBQJ;
        /// <summary>
        /// 圆形洞口补强筋数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_YXDKBQJ
        {
            get { return dataGridItemSource_YXDKBQJ; }
            set
            {
                dataGridItemSource_YXDKBQJ = value;
                RaisePropertyChanged("DataGridItemSource_YXDKBQJ");
            }
        }

        /// <summary>
        /// 墙底加强筋
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_QDJQJ;
        /// <summary>
        /// 墙底加强筋
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_QDJQJ
        {
            get { return dataGridItemSource_QDJQJ; }
            set
            {
                dataGridItemSource_QDJQJ = value;
                RaisePropertyChanged("DataGridItemSource_QDJQJ");
            }
        }

        /// <summary>
        /// 中间支座筋-弧形支座数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_ZJZZJ_HXZZ;
        /// <summary>
        /// 中间支座筋-弧形支座数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_ZJZZJ_HXZZ
        {
            get { return dataGridItemSource_ZJZZJ_HXZZ; }
            set
            {
                dataGridItemSource_ZJZZJ_HXZZ = value;
                RaisePropertyChanged("DataGridItemSource_ZJZZJ_HXZZ");
            }
        }

        /// <summary>
        /// 端支座筋-弧形支座数据集合
        /// </summary>
        private ObservableCollection<Model_ArrangeRebar> dataGridItemSource_DZZJ_HXZZ;
        /// <summary>
        /// 端支座筋-弧形支座数据源
        /// </summary>
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_DZZJ_HXZZ
        {
            get { return dataGridItemSource_DZZJ_HXZZ; }
            set
            {
                dataGridItemSource_DZZJ_HXZZ = value;
                RaisePropertyChanged("DataGridItemSource_DZZJ_HXZZ");
            }
        }

        /// <summary>
        /// 选中的数据
        /// </summary>
        private Model_ArrangeRebar dataGridSelectedItem;
        /// <summary>
        /// 选中的数据
        /// </summary>
        public Model_ArrangeRebar DataGridSelectedItem
        {
            // Follows the grid's current selection, which can differ from the row whose IsCheck is
            // true. CheckBoxCommand and EditableComboBoxButtonClickCommand read and write this
            // item directly. OKCommand validates the checked row instead.
            get { return dataGridSelectedItem; }
            set
            {
                dataGridSelectedItem = value;
                RaisePropertyChanged("DataGridSelectedItem");
            }
        }

        /// <summary>
        /// 用于界面显示按钮说明
        /// </summary>
        private string illustrate;
        /// <summary>
        /// 用于界面显示按钮说明
        /// </summary>
        public string Illustrate
        {
            // Set to a different explanatory text for each category in
            // ListBoxSelectionChangedCommand. Several categories share the same text about lengths
            // being in mm.
            get { return illustrate; }
            set
            {
                illustrate = value;
                RaisePropertyChanged("Illustrate");
            }
        }

        /// <summary>
        /// ListBox选中项
        /// </summary>
        private string listBoxSelectedItem;
        /// <summary>
        /// ListBox选中项
        /// </summary>
        public string ListBoxSelectedItem
        {
            // Compared as a plain string against the Chinese category labels in
            // ListBoxSelectionChangedCommand, OKCommand and DrawCommand. Setting it does not
            // switch the grid by itself; ListBoxSelectionChangedCommand has to run afterwards,
            // which is why Init calls it explicitly. It is persisted by SaveConfig, so the dialog
            // reopens on the last chosen category.
            get { return listBoxSelectedItem; }
            set
            {
                listBoxSelectedItem = value;
                RaisePropertyChanged("ListBoxSelectedItem");
            }
        }

        /// <summary>
        /// ListBox项集合
        /// </summary>
        private ObservableCollection<string> rebarTypes;
        /// <summary>
        /// ListBox项集合
        /// </summary>
        public ObservableCollection<string> RebarTypes
        {
            // Rebuilt by every Init call with the same twelve labels in a fixed order, and not
            // written to the config. Each label must match a case string in the category switches,
            // or that entry turns into a selection with no columns or buttons.
            get { return rebarTypes; }
            set
            {
                rebarTypes = value;
                RaisePropertyChanged("RebarTypes");
            }
        }

        /// <summary>
        /// Public backing field of the property below. The constructor assigns through the
        /// property, so the change notification fires. Writing this field directly would skip
        /// RaisePropertyChanged.
        /// </summary>
        public WindowBtnCommand _WindowBtnCommand;
        public WindowBtnCommand WindowBtnCommand
        {
            get { return _WindowBtnCommand; }
            set
            {
                _WindowBtnCommand = value;
                RaisePropertyChanged("WindowBtnCommand");
            }
        }

        /// <summary>
        /// 控制贯通筋列显示
        /// </summary>
        private Visibility gTJ_Visibility;
        /// <summary>
        /// 控制贯通筋列显示
        /// </summary>
        public Visibility GTJ_Visibility
        {
            // The twelve *_Visibility column properties starting here are first set to Collapsed
            // by CollapsedAllColumn. ListBoxSelectionChangedCommand then sets only the one
            // matching the chosen label back to Visible.
            get { return gTJ_Visibility; }
            set
            {
                gTJ_Visibility = value;
                RaisePropertyChanged("GTJ_Visibility");
            }
        }

        /// <summary>
        /// 控制温度或抗裂筋列显示
        /// </summary>
        private Visibility wDHKLJ_Visibility;
        /// <summary>
        /// 控制温度或抗裂筋列显示
        /// </summary>
        public Visibility WDHKLJ_Visibility
        {
            get { return wDHKLJ_Visibility; }
            set
            {
                wDHKLJ_Visibility = value;
                RaisePropertyChanged("WDHKLJ_Visibility");
            }
        }

        /// <summary>
        /// 控制中间支座筋列显示
        /// </summary>
        private Visibility zJZZJ_Visibility;
        /// <summary>
        /// 控制中间支座筋列显示
        /// </summary>
        public Visibility ZJZZJ_Visibility
        {
            get { return zJZZJ_Visibility; }
            set
            {
                zJZZJ_Visibility = value;
                RaisePropertyChanged("ZJZZJ_Visibility");
            }
        }

        /// <summary>
        /// 控制端支座筋列显示
        /// </summary>
        private Visibility dZZJ_Visibility;
        /// <summary>
        /// 控制端支座筋列显示
        /// </summary>
        public Visibility DZZJ_Visibility
        {
            get { return dZZJ_Visibility; }
            set
            {
                dZZJ_Visibility = value;
                RaisePropertyChanged("DZZJ_Visibility");
            }
        }

        /// <summary>
        /// 控制跨板支座筋列显示
        /// </summary>
        private Visibility kBZZJ_Visibility;
        /// <summary>
        /// 控制跨板支座筋列显示
        /// </summary>
        public Visibility KBZZJ_Visibility
        {
            get { return kBZZJ_Visibility; }
            set
            {
                kBZZJ_Visibility = value;
                RaisePropertyChanged("KBZZJ_Visibility");
            }
        }

        /// <summary>
        /// 控制延伸筋列显示
        /// </summary>
        private Visibility ySJ_Visibility;
        /// <summary>
        /// 控制延伸筋列显示
        /// </summary>
        public Visibility YSJ_Visibility
        {
            get { return ySJ_Visibility; }
            set
            {
                ySJ_Visibility = value;
                RaisePropertyChanged("YSJ_Visibility");
            }
        }

        /// <summary>
        /// 控制放射筋列显示
        /// </summary>
        private Visibility fSJ_Visibility;
        /// <summary>
        /// 控制放射筋列显示
        /// </summary>
        public Visibility FSJ_Visibility
        {
            get { return fSJ_Visibility; }
            set
            {
                fSJ_Visibility = value;
                RaisePropertyChanged("FSJ_Visibility");
            }
        }

        /// <summary>
        /// 控制矩形洞口补强筋显示
        /// </summary>
        private Visibility jXDKBQJ_Visibility;
        /// <summary>
        /// 控制矩形洞口补强筋显示
        /// </summary>
        public Visibility JXDKBQJ_Visibility
        {
            get { return jXDKBQJ_Visibility; }
            set
            {
                jXDKBQJ_Visibility = value;
                RaisePropertyChanged("JXDKBQJ_Visibility");
            }
        }

        /// <summary>
        /// 控制圆形洞口补强筋显示
        /// </summary>
        private Visibility yXDKBQJ_Visibility;
        /// <summary>
        /// 控制圆形洞口补强筋显示
        /// </summary>
        public Visibility YXDKBQJ_Visibility
        {
            get { return yXDKBQJ_Visibility; }
            set
            {
                yXDKBQJ_Visibility = value;
                RaisePropertyChanged("YXDKBQJ_Visibility");
            }
        }

        /// <summary>
        /// 控制墙底加强筋
        /// </summary>
        private Visibility qDJQJ_Visibility;
        /// <summary>
        /// 控制墙底加强筋
        /// </summary>
        public Visibility QDJQJ_Visibility
        {
            get { return qDJQJ_Visibility; }
            set
            {
                qDJQJ_Visibility = value;
                RaisePropertyChanged("QDJQJ_Visibility");
            }
        }

        /// <summary>
        /// 控制中间支座筋-弧形支座数据列显示
        /// </summary>
        private Visibility zJZZJ_HXZZ_Visibility;
        /// <summary>
        /// 控制中间支座筋-弧形支座数据列显示
        /// </summary>
        public Visibility ZJZZJ_HXZZ_Visibility
        {
            get { return zJZZJ_HXZZ_Visibility; }
            set
            {
                zJZZJ_HXZZ_Visibility = value;
                RaisePropertyChanged("ZJZZJ_HXZZ_Visibility");
            }
        }

        /// <summary>
        /// 控制端支座筋-弧形支座数据列显示
        /// </summary>
        private Visibility dZZJ_HXZZ_Visibility;
        /// <summary>
        /// 控制端支座筋-弧形支座数据列显示
        /// </summary>
        public Visibility DZZJ_HXZZ_Visibility
        {
            get { return dZZJ_HXZZ_Visibility; }
            set
            {
                dZZJ_HXZZ_Visibility = value;
                RaisePropertyChanged("DZZJ_HXZZ_Visibility");
            }
        }

        /// <summary>
        /// 控制布置钢筋按钮显示
        /// </summary>
        private Visibility xBBZ_Visibility;
        /// <summary>
        /// 控制布置钢筋按钮显示
        /// </summary>
        public Visibility XBBZ_Visibility
        {
            // The six button visibilities are reset by CollapsedAllButton and then turned on per
            // category. XBBZ is for "贯通筋" and "温度或抗裂筋". HZPJFW is for "中间支座筋", "端支座筋", "跨板支座筋" and
            // "延伸筋". HZGJ is for "跨板支座筋", "放射筋" and "墙底加强筋". SQDK and HZDK are for the two opening
            // categories, and BZGJ is for the two "-弧形支座" categories.
            get { return xBBZ_Visibility; }
            set
            {
                xBBZ_Visibility = value;
                RaisePropertyChanged("XBBZ_Visibility");
            }
        }

        /// <summary>
        /// 控制绘制钢筋按钮显示
        /// </summary>
        private Visibility hZGJ_Visibility;
        /// <summary>
        /// 控制绘制钢筋按钮显示
        /// </summary>
        public Visibility HZGJ_Visibility
        {
            get { return hZGJ_Visibility; }
            set
            {
                hZGJ_Visibility = value;
                RaisePropertyChanged("HZGJ_Visibility");
            }
        }

        /// <summary>
        /// 控制绘制配筋范围按钮显示
        /// </summary>
        private Visibility hZPJFW_Visibility;
        /// <summary>
        /// 控制绘制配筋范围按钮显示
        /// </summary>
        public Visibility HZPJFW_Visibility
        {
            get { return hZPJFW_Visibility; }
            set
            {
                hZPJFW_Visibility = value;
                RaisePropertyChanged("HZPJFW_Visibility");
            }
        }

        /// <summary>
        /// 控制拾取洞口按钮显示
        /// </summary>
        private Visibility sQDK_Visibility;
        /// <summary>
        /// 控制拾取洞口按钮显示
        /// </summary>
        public Visibility SQDK_Visibility
        {
            get { return sQDK_Visibility; }
            set
            {
                sQDK_Visibility = value;
                RaisePropertyChanged("SQDK_Visibility");
            }
        }

        /// <summary>
        /// 控制绘制洞口按钮显示
        /// </summary>
        private Visibility hZDK_Visibility;
        /// <summary>
        /// 控制绘制洞口按钮显示
        /// </summary>
        public Visibility HZDK_Visibility
        {
            get { return hZDK_Visibility; }
            set
            {
                hZDK_Visibility = value;
                RaisePropertyChanged("HZDK_Visibility");
            }
        }

        /// <summary>
        /// 控制绘制弧形支座按钮显示
        /// </summary>
        private Visibility bZGJ_Visibility;
        /// <summary>
        /// 控制绘制弧形支座按钮
        /// </summary>
        public Visibility BZGJ_Visibility
        {
            // Turned Visible only for "中间支座筋-弧形支座" and "端支座筋-弧形支座" in
            // ListBoxSelectionChangedCommand.
            get { return bZGJ_Visibility; }
            set
            {
                bZGJ_Visibility = value;
                RaisePropertyChanged("BZGJ_Visibility");
            }
        }

        /// <summary>
        /// These eighteen string lists hold the dropdown history of each editable combo box.
        /// LostFocusCommand puts new text at index 0, EditableComboBoxButtonClickCommand removes
        /// entries but refuses to remove the last one, and SaveConfig persists all of them. The
        /// combo box's Tag string decides which list a box uses.
        /// </summary>
        private ObservableCollection<string> xUpThroughRebars;
        private ObservableCollection<string> yUpThroughRebars;
        private ObservableCollection<string> xDownThroughRebars;
        private ObservableCollection<string> yDownThroughRebars;
        private ObservableCollection<string> xDirectionBoardSurfaces;
        private ObservableCollection<string> yDirectionBoardSurfaces;
        private ObservableCollection<string> reinforcingBarss;
        private ObservableCollection<string> leftLengths;
        private ObservableCollection<string> rightLengths;
        /// <summary>
        /// ExtendedLengths1, 2 and 3 are separate histories for the tags "支座筋长度", "延伸长度" and
        /// "放射段长度". When an entry is deleted from any of the three, the row property that gets
        /// cleared and refilled is the same ExtendedLength.
        /// </summary>
        private ObservableCollection<string> extendedLengths1;
        private ObservableCollection<string> extendedLengths2;
        private ObservableCollection<string> extendedLengths3;
        private ObservableCollection<string> anchorLengths;
        private ObservableCollection<string> stiffeners;
        private ObservableCollection<string> obliqueStiffeners;
        private ObservableCollection<string> ringStiffeners;
        private ObservableCollection<string> obliqueStiffenerLengths;
        private ObservableCollection<string> anchorIntoPlateLengths;

        public ObservableCollection<string> XUpThroughRebars
        {
            get { return xUpThroughRebars; }
            set
            {
                xUpThroughRebars = value;
                RaisePropertyChanged("XUpThroughRebars");
            }
        }

        public ObservableCollection<string> YUpThroughRebars
        {
            get { return yUpThroughRebars; }
            set
            {
                yUpThroughRebars = value;
                RaisePropertyChanged("YUpThroughRebars");
            }
        }

        public ObservableCollection<string> XDownThroughRebars
        {
            get { return xDownThroughRebars; }
            set
            {
                xDownThroughRebars = value;
                RaisePropertyChanged("XDownThroughRebars");
            }
        }

        public ObservableCollection<string> YDownThroughRebars
        {
            get { return yDownThroughRebars; }
            set
            {
                yDownThroughRebars = value;
                RaisePropertyChanged("YDownThroughRebars");
            }
        }

        public ObservableCollection<string> XDirectionBoardSurfaces
        {
            get { return xDirectionBoardSurfaces; }
            set
            {
                xDirectionBoardSurfaces = value;
                RaisePropertyChanged("XDirectionBoardSurfaces");
            }
        }

        public ObservableCollection<string> YDirectionBoardSurfaces
        {
            get { return yDirectionBoardSurfaces; }
            set
            {
                yDirectionBoardSurfaces = value;
                RaisePropertyChanged("YDirectionBoardSurfaces");
            }
        }

        /// <summary>
        /// History for the tag "配筋". Its delete handler updates the row's ReinforcingBars property,
        /// which OKCommand requires for most support, extension, radial and wall-bottom categories.
        /// </summary>
        public ObservableCollection<string> ReinforcingBarss
        {
            get { return reinforcingBarss; }
            set
            {
                reinforcingBarss = value;
                RaisePropertyChanged("ReinforcingBarss");
            }
        }

        public ObservableCollection<string> LeftLengths
        {
            get { return leftLengths; }
            set
            {
                leftLengths = value;
                RaisePropertyChanged("LeftLengths");
            }
        }

        public ObservableCollection<string> RightLengths
        {
            get { return rightLengths; }
            set
            {
                rightLengths = value;
                RaisePropertyChanged("RightLengths");
            }
        }

        public ObservableCollection<string> ExtendedLengths1
        {
            get { return extendedLengths1; }
            set
            {
                extendedLengths1 = value;
                RaisePropertyChanged("ExtendedLengths1");
            }
        }

        public ObservableCollection<string> ExtendedLengths2
        {
            get { return extendedLengths2; }
            set
            {
                extendedLengths2 = value;
                RaisePropertyChanged("ExtendedLengths2");
            }
        }

        public ObservableCollection<string> ExtendedLengths3
        {
            get { return extendedLengths3; }
            set
            {
                extendedLengths3 = value;
                RaisePropertyChanged("ExtendedLengths3");
            }
        }

        public ObservableCollection<string> AnchorLengths
        {
            get { return anchorLengths; }
            set
            {
                anchorLengths = value;
                RaisePropertyChanged("AnchorLengths");
            }
        }

        public ObservableCollection<string> Stiffeners
        {
            get { return stiffeners; }
            set
            {
                stiffeners = value;
                RaisePropertyChanged("Stiffeners");
            }
        }

        public ObservableCollection<string> ObliqueStiffeners
        {
            get { return obliqueStiffeners; }
            set
            {
                obliqueStiffeners = value;
                RaisePropertyChanged("ObliqueStiffeners");
            }
        }

        public ObservableCollection<string> RingStiffeners
        {
            get { return ringStiffeners; }
            set
            {
                ringStiffeners = value;
                RaisePropertyChanged("RingStiffeners");
            }
        }

        public ObservableCollection<string> ObliqueStiffenerLengths
        {
            get { return obliqueStiffenerLengths; }
            set
            {
                obliqueStiffenerLengths = value;
                RaisePropertyChanged("ObliqueStiffenerLengths");
            }
        }

        public ObservableCollection<string> AnchorIntoPlateLengths
        {
            get { return anchorIntoPlateLengths; }
            set
            {
                anchorIntoPlateLengths = value;
                RaisePropertyChanged("AnchorIntoPlateLengths");
            }
        }

        #endregion


        /// <summary>
        /// The view must be a Window, since it is stored in the window field. Field initializers,
        /// including extendDirection, have already run before this body, but no data is loaded
        /// here; DataGridItemSource and the history lists stay null until Init.
        /// </summary>
        public ViewModel_ArrangeRebar(WindowsBaseView view)
        {
            window = view;
            WindowBtnCommand = new WindowBtnCommand()
            {
                DoAction = (param) =>
                {
                    // Sets DialogResult to true before closing, so a caller of ShowDialog sees
                    // true on this path. WPF throws if DialogResult is set on a window that was
                    // not opened with ShowDialog.
                    window.DialogResult = true;
                    window.Close();
                }
            };

            // Subscribing here means that closing by this command and closing by any other route
            // both end in SaveConfig.
            window.Closed += Window_Closed;
        }

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after the window has closed. It saves the view model's current collections and
            // the selected category into the document.
            SaveConfig();
        }

        /// <summary>
        /// 初始化操作
        /// </summary>
        /// <param name="app"></param>
        public void Init(Autodesk.Revit.UI.UIApplication app)
        {
            // Kept for SaveConfig, which needs the active document again when the window closes.
            this.app = app;

            // Reads stored data from the ProjectInformation element of the active document. When
            // this yields null, the else branch below builds a fresh default state.
            config = ConfigHelper.GetConfig<Model_ArrangeRebarStorageData>(app.ActiveUIDocument.Document.ProjectInformation);

            //配筋类型数据源
            RebarTypes = new ObservableCollection<string>()
            {
                "贯通筋",
                "温度或抗裂筋",
                "中间支座筋",
                "端支座筋",
                "跨板支座筋",
                "延伸筋",
                "放射筋",
                "矩形洞口补强筋",
                "圆形洞口补强筋",
                "墙底加强筋",
                "中间支座筋-弧形支座",
                "端支座筋-弧形支座",
            };

            if (config != null)
            {
                // Restores the last chosen category. The grid switch still happens only when
                // ListBoxSelectionChangedCommand runs at the end of Init.
                ListBoxSelectedItem = config.ListBoxSelectedItem;

                XUpThroughRebars = config.XUpThroughRebars;
                YUpThroughRebars = config.YUpThroughRebars;
                XDownThroughRebars = config.XDownThroughRebars;
                YDownThroughRebars = config.YDownThroughRebars;
                XDirectionBoardSurfaces = config.XDirectionBoardSurfaces;
                YDirectionBoardSurfaces = config.YDirectionBoardSurfaces;
                ReinforcingBarss = config.ReinforcingBarss;
                LeftLengths = config.LeftLengths;
                RightLengths = config.RightLengths;
                ExtendedLengths1 = config.ExtendedLengths1;
                ExtendedLengths2 = config.ExtendedLengths2;
                ExtendedLengths3 = config.ExtendedLengths3;
                AnchorLengths = config.AnchorLengths;
                Stiffeners = config.Stiffeners;
                ObliqueStiffeners = config.ObliqueStiffeners;
                RingStiffeners = config.RingStiffeners;
                ObliqueStiffenerLengths = config.ObliqueStiffenerLengths;
                AnchorIntoPlateLengths = config.AnchorIntoPlateLengths;

                DataGridItemSource_GTJ = config.DataGridItemSource_GTJ;
                DataGridItemSource_WDHKLJ = config.DataGridItemSource_WDHKLJ;
                DataGridItemSource_ZJZZJ = config.DataGridItemSource_ZJZZJ;
                DataGridItemSource_DZZJ = config.DataGridItemSource_DZZJ;
                DataGridItemSource_KBZZJ = config.DataGridItemSource_KBZZJ;
                DataGridItemSource_YSJ = config.DataGridItemSource_YSJ;
                DataGridItemSource_FSJ = config.DataGridItemSource_FSJ;
                DataGridItemSource_JXDKBQJ = config.DataGridItemSource_JXDKBQJ;
                DataGridItemSource_YXDKBQJ = config.DataGridItemSource_YXDKBQJ;
                DataGridItemSource_QDJQJ = config.DataGridItemSource_QDJQJ;
                DataGridItemSource_ZJZZJ_HXZZ = config.DataGridItemSource_ZJZZJ_HXZZ;
                DataGridItemSource_DZZJ_HXZZ = config.DataGridItemSource_DZZJ_HXZZ;
            }
            else
            {
                // With no saved config, the dialog opens on the first category in RebarTypes.
                ListBoxSelectedItem = "贯通筋";

                //数据集合
                XUpThroughRebars = new ObservableCollection<string>();
                YUpThroughRebars = new ObservableCollection<string>();
                XDownThroughRebars = new ObservableCollection<string>();
                YDownThroughRebars = new ObservableCollection<string>();
                XDirectionBoardSurfaces = new ObservableCollection<string>();
                YDirectionBoardSurfaces = new ObservableCollection<string>();
                ReinforcingBarss = new ObservableCollection<string>();
                LeftLengths = new ObservableCollection<string>();
                RightLengths = new ObservableCollection<string>();
                ExtendedLengths1 = new ObservableCollection<string>();
                ExtendedLengths2 = new ObservableCollection<string>();
                ExtendedLengths3 = new ObservableCollection<string>();
                AnchorLengths = new ObservableCollection<string>();
                Stiffeners = new ObservableCollection<string>();
                ObliqueStiffeners = new ObservableCollection<string>();
                RingStiffeners = new ObservableCollection<string>();
                ObliqueStiffenerLengths = new ObservableCollection<string>();
                AnchorIntoPlateLengths = new ObservableCollection<string>();

                // Each category starts with a single row whose IsCheck is true. That way
                // OKCommand, DeleteDataCommand and CopyDataCommand find a checked row the first
                // time the dialog opens.
                DataGridItemSource_GTJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_WDHKLJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_ZJZZJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_DZZJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        // extendDirection is declared at the end of the class, but as a field
                        // initializer it is already "右(上)" when Init runs, so the default row gets
                        // that value.
                        IsCheck = true,
                        ExtendDirection = extendDirection,
                    }
                };
                DataGridItemSource_KBZZJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_YSJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        // This is the second of the two default rows given an ExtendDirection;
                        // AddDataCommand later applies the same value to every added row, whatever
                        // the category.
                        IsCheck = true,
                        ExtendDirection = extendDirection,
                    }
                };
                DataGridItemSource_FSJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_JXDKBQJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_YXDKBQJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_QDJQJ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_ZJZZJ_HXZZ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
                DataGridItemSource_DZZJ_HXZZ = new ObservableCollection<Model_ArrangeRebar>()
                {
                    new Model_ArrangeRebar(){
                        IsCheck = true
                    }
                };
            }

            // Executed by hand so DataGridItemSource, the visibilities and Illustrate match the
            // restored or default category. Without it, DataGridItemSource would stay null and
            // every grid command would have no collection to act on.
            ListBoxSelectionChangedCommand.Execute(null);
        }

        /// <summary>
        /// 隐藏所有列
        /// </summary>
        private void CollapsedAllColumn()
        {
            // Sets all twelve column visibilities to Collapsed so that the later switch only needs
            // to turn one on. Each setter raises its notification even if the value was already
            // Collapsed.
            GTJ_Visibility = Visibility.Collapsed;
            WDHKLJ_Visibility = Visibility.Collapsed;
            ZJZZJ_Visibility = Visibility.Collapsed;
            DZZJ_Visibility = Visibility.Collapsed;
            KBZZJ_Visibility = Visibility.Collapsed;
            YSJ_Visibility = Visibility.Collapsed;
            FSJ_Visibility = Visibility.Collapsed;
            JXDKBQJ_Visibility = Visibility.Collapsed;
            YXDKBQJ_Visibility = Visibility.Collapsed;
            QDJQJ_Visibility = Visibility.Collapsed;
            ZJZZJ_HXZZ_Visibility = Visibility.Collapsed;
            DZZJ_HXZZ_Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 隐藏所有按钮
        /// </summary>
        private void CollapsedAllButton()
        {
            // Hides all six action buttons before the category switch turns on the ones for the
            // chosen category.
            XBBZ_Visibility = Visibility.Collapsed;
            HZGJ_Visibility = Visibility.Collapsed;
            HZPJFW_Visibility = Visibility.Collapsed;
            SQDK_Visibility = Visibility.Collapsed;
            HZDK_Visibility = Visibility.Collapsed;
            BZGJ_Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 保存配置文件数据
        /// </summary>
        private void SaveConfig()
        {
            // Covers the case where Init found no stored config, so the first close of the dialog
            // creates the stored record.
            if (config == null)
            {
                config = new Model_ArrangeRebarStorageData();
            }

            // Copies the selected category and every history and row collection from the view
            // model into the config object. The copy is only written to the document by the
            // SetConfig call further down.
            config.ListBoxSelectedItem = ListBoxSelectedItem;

            config.XUpThroughRebars = XUpThroughRebars;
            config.YUpThroughRebars = YUpThroughRebars;
            config.XDownThroughRebars = XDownThroughRebars;
            config.YDownThroughRebars = YDownThroughRebars;
            config.XDirectionBoardSurfaces = XDirectionBoardSurfaces;
            config.YDirectionBoardSurfaces = YDirectionBoardSurfaces;
            config.ReinforcingBarss = ReinforcingBarss;
            config.LeftLengths = LeftLengths;
            config.RightLengths = RightLengths;
            config.ExtendedLengths1 = ExtendedLengths1;
            config.ExtendedLengths2 = ExtendedLengths2;
            config.ExtendedLengths3 = ExtendedLengths3;
            config.AnchorLengths = AnchorLengths;
            config.Stiffeners = Stiffeners;
            config.ObliqueStiffeners = ObliqueStiffeners;
            config.RingStiffeners = RingStiffeners;
            config.ObliqueStiffenerLengths = ObliqueStiffenerLengths;
            config.AnchorIntoPlateLengths = AnchorIntoPlateLengths;

            config.DataGridItemSource_GTJ = DataGridItemSource_GTJ;
            config.DataGridItemSource_WDHKLJ = DataGridItemSource_WDHKLJ;
            config.DataGridItemSource_ZJZZJ = DataGridItemSource_ZJZZJ;
            config.DataGridItemSource_DZZJ = DataGridItemSource_DZZJ;
            config.DataGridItemSource_KBZZJ = DataGridItemSource_KBZZJ;
            config.DataGridItemSource_YSJ = DataGridItemSource_YSJ;
            config.DataGridItemSource_FSJ = DataGridItemSource_FSJ;
            config.DataGridItemSource_JXDKBQJ = DataGridItemSource_JXDKBQJ;
            config.DataGridItemSource_YXDKBQJ = DataGridItemSource_YXDKBQJ;
            config.DataGridItemSource_QDJQJ = DataGridItemSource_QDJQJ;
            config.DataGridItemSource_ZJZZJ_HXZZ = DataGridItemSource_ZJZZJ_HXZZ;
            config.DataGridItemSource_DZZJ_HXZZ = DataGridItemSource_DZZJ_HXZZ;

            // Revit only accepts document changes inside an open transaction, so SetConfig runs
            // between TransStart and TransEnd. This relies on app having been set by Init.
            SysTransaction.TransStart(app.ActiveUIDocument.Document, "保存数据");
            ConfigHelper.SetConfig(app.ActiveUIDocument.Document.ProjectInformation, config);
            SysTransaction.TransEnd();
        }


        /// <summary>
        /// CheckBox单选事件
        /// </summary>
        public ICommand CheckBoxCommand
        {
            // This getter, like the other command getters in the class, builds a new
            // DelegateCommand on every read. Code that calls Execute, such as Init and
            // DrawCommand, always gets a fresh command over the current state.
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    // Makes the grid's checkboxes behave like radio buttons. When the selected row
                    // has just been checked, every other row is unchecked. Unchecking a row
                    // changes nothing else, so it is possible to end with no checked row. For
                    // example, with A checked and B unchecked, checking B leaves only B checked.
                    // This relies on DataGridSelectedItem being the row whose box was clicked.
                    if (DataGridSelectedItem.IsCheck == true)
                    {
                        // Only item properties change inside the loop, not the collection itself,
                        // so enumerating DataGridItemSource does not fail here.
                        foreach (Model_ArrangeRebar item in DataGridItemSource)
                        {
                            if (item.Equals(DataGridSelectedItem) == false) //解决CheckBox多选问题
                            {
                                item.IsCheck = false;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 添加数据按钮事件
        /// </summary>
        public ICommand AddDataCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    // Unchecks the first checked row, if there is one, then appends a new checked
                    // row. For example, [A*, B] becomes [A, B, New*], so the new row becomes the
                    // one OKCommand validates.
                    var itemSelected = DataGridItemSource.FirstOrDefault(f => f.IsCheck == true);
                    if (itemSelected != null)
                    {
                        itemSelected.IsCheck = false;
                    }
                    DataGridItemSource.Add(new Model_ArrangeRebar()
                    {
                        IsCheck = true,
                        ExtendDirection = extendDirection,
                    });
                });
            }
        }

        /// <summary>
        /// 删除数据按钮事件
        /// </summary>
        public ICommand DeleteDataCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    // Removes the first checked row and then checks the first remaining row. For
                    // example, [A, B*, C] becomes [A*, C]. If nothing is checked, nothing is
                    // removed. Deleting the only row leaves an empty collection, and OKCommand
                    // then returns without doing anything.
                    var itemSelected = DataGridItemSource.FirstOrDefault(f => f.IsCheck == true);

                    if (itemSelected != null)
                    {
                        DataGridItemSource.Remove(itemSelected);

                        if (DataGridItemSource.Count != 0)
                        {
                            // FirstOrDefault cannot return null here, because the count was just
                            // checked to be non-zero.
                            DataGridItemSource.FirstOrDefault().IsCheck = true;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 复制数据按钮事件
        /// </summary>
        public ICommand CopyDataCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    // Does nothing when no row is checked. Otherwise it duplicates the checked row
                    // through Model_ArrangeRebar's copying constructor, appends the copy at the
                    // end and moves the check mark onto it. For example, [A*] becomes [A, A'*].
                    var itemSelected = DataGridItemSource.FirstOrDefault(f => f.IsCheck == true);

                    if (itemSelected != null)
                    {
                        itemSelected.IsCheck = false;

                        Model_ArrangeRebar data = new Model_ArrangeRebar(itemSelected);
                        data.IsCheck = true;

                        DataGridItemSource.Add(data);
                    }
                });
            }
        }

        /// <summary>
        /// OK按钮事件
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Validates the checked row, not DataGridSelectedItem. With no checked row it
                    // returns silently and the window stays open.
                    var itemSelected = DataGridItemSource.FirstOrDefault(f => f.IsCheck == true);

                    if (itemSelected == null) return;

                    //更多属性校验
                    switch (ListBoxSelectedItem)
                    {
                        case "贯通筋":
                            if (string.IsNullOrEmpty(itemSelected.XDownThroughRebar) == true ||
                                string.IsNullOrEmpty(itemSelected.YDownThroughRebar) == true)
                            {
                                new Dialog("“X向下部贯通筋”和“Y向下部贯通筋”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "温度或抗裂筋":

                            break;
                        case "中间支座筋":
                        case "中间支座筋-弧形支座":
                            if (string.IsNullOrEmpty(itemSelected.ReinforcingBars) == true ||
                                string.IsNullOrEmpty(itemSelected.LeftLength) == true ||
                                string.IsNullOrEmpty(itemSelected.RightLength) == true)
                            {
                                new Dialog("“钢筋信息”、“左挑长度”和“右挑长度”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "端支座筋":
                        case "端支座筋-弧形支座":
                            if (string.IsNullOrEmpty(itemSelected.ReinforcingBars) == true ||
                                string.IsNullOrEmpty(itemSelected.ExtendedLength) == true)
                            {
                                new Dialog("“钢筋信息”和“支座筋长度”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "跨板支座筋":
                            if (string.IsNullOrEmpty(itemSelected.ReinforcingBars) == true)
                            {
                                new Dialog("“钢筋信息”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            // Fails only when both lengths are empty. For example, LeftLength
                            // "1500" with RightLength "" passes, and both empty fails.
                            if (string.IsNullOrEmpty(itemSelected.LeftLength) == true &&
                                string.IsNullOrEmpty(itemSelected.RightLength) == true)
                            {
                                new Dialog("“左挑长度”和“右挑长度”不能同时为空，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "延伸筋":
                            if (string.IsNullOrEmpty(itemSelected.ReinforcingBars) == true ||
                                string.IsNullOrEmpty(itemSelected.ExtendedLength) == true)
                            {
                                new Dialog("“钢筋信息”和“延伸长度”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "放射筋":
                        case "墙底加强筋":
                            if (string.IsNullOrEmpty(itemSelected.ReinforcingBars) == true)
                            {
                                new Dialog("“钢筋信息”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "矩形洞口补强筋":
                            if (string.IsNullOrEmpty(itemSelected.Stiffener) == true)
                            {
                                new Dialog("“每侧加强筋”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                        case "圆形洞口补强筋":
                            if (string.IsNullOrEmpty(itemSelected.Stiffener) == true ||
                                string.IsNullOrEmpty(itemSelected.RingStiffener) == true)
                            {
                                new Dialog("“每侧加强筋”和“环形加强筋”为必填项，请输入。", "提示").ShowDialog();
                                return;
                            }
                            break;
                    }

                    // For every category except "放射筋" and the two opening categories, each length
                    // field that is not empty must parse as a double. An empty field passes.
                    // Parsing uses the current culture, so "1200" passes and "1200mm" fails.
                    if (ListBoxSelectedItem != "放射筋" && ListBoxSelectedItem != "矩形洞口补强筋" && ListBoxSelectedItem != "圆形洞口补强筋")
                    {
                        if ((string.IsNullOrEmpty(itemSelected.LeftLength) == false && double.TryParse(itemSelected.LeftLength, out _) == false) ||
                            (string.IsNullOrEmpty(itemSelected.RightLength) == false && double.TryParse(itemSelected.RightLength, out _) == false) ||
                            (string.IsNullOrEmpty(itemSelected.ExtendedLength) == false && double.TryParse(itemSelected.ExtendedLength, out _) == false) ||
                            (string.IsNullOrEmpty(itemSelected.AnchorLength) == false && double.TryParse(itemSelected.AnchorLength, out _) == false) ||
                            (string.IsNullOrEmpty(itemSelected.ObliqueStiffenerLength) == false && double.TryParse(itemSelected.ObliqueStiffenerLength, out _) == false) ||
                            (string.IsNullOrEmpty(itemSelected.AnchorIntoPlateLength) == false && double.TryParse(itemSelected.AnchorIntoPlateLength, out _) == false))
                        {

                            new Dialog("长度参数中存在非数字字符，请重新输入。", "提示").ShowDialog();
                            return;
                        }
                    }

                    // Hiding does not raise Closed, so SaveConfig is not called on this path. The
                    // window object and this view model remain alive for whatever code follows the
                    // dialog.
                    window.Hide();
                });
            }
        }

        /// <summary>
        /// ListBox选项更改事件
        /// </summary>
        public ICommand ListBoxSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Resetting all columns and buttons first means a label that matches no case
                    // below leaves everything collapsed. DataGridItemSource then keeps pointing at
                    // the previously chosen collection.
                    CollapsedAllColumn();
                    CollapsedAllButton();

                    switch (ListBoxSelectedItem)
                    {
                        case "贯通筋":
                            // Each case follows the same three steps. It points the grid at that
                            // category's collection, shows its one column set and its buttons, and
                            // sets the help text.
                            DataGridItemSource = DataGridItemSource_GTJ;
                            GTJ_Visibility = Visibility.Visible;
                            XBBZ_Visibility = Visibility.Visible;
                            Illustrate = "说明：长度设置项的单位均为mm。";
                            break;

                        case "温度或抗裂筋":
                            DataGridItemSource = DataGridItemSource_WDHKLJ;
                            WDHKLJ_Visibility = Visibility.Visible;
                            XBBZ_Visibility = Visibility.Visible;
                            Illustrate = "说明：长度设置项的单位均为mm。";
                            break;

                        case "中间支座筋":
                            DataGridItemSource = DataGridItemSource_ZJZZJ;
                            ZJZZJ_Visibility = Visibility.Visible;
                            HZPJFW_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制配筋范围由配筋范围起点到终点，弯钩朝向布筋范围终点方向。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "端支座筋":
                            DataGridItemSource = DataGridItemSource_DZZJ;
                            DZZJ_Visibility = Visibility.Visible;
                            HZPJFW_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制配筋范围由配筋范围起点到终点，弯钩朝向布筋范围终点方向。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "跨板支座筋":
                            DataGridItemSource = DataGridItemSource_KBZZJ;
                            KBZZJ_Visibility = Visibility.Visible;
                            HZGJ_Visibility = Visibility.Visible;
                            HZPJFW_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制钢筋由跨板支座筋起点到终点，绘制配筋范围由配筋范围起点到终点，弯钩朝向配筋范围终点。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "延伸筋":
                            DataGridItemSource = DataGridItemSource_YSJ;
                            YSJ_Visibility = Visibility.Visible;
                            HZPJFW_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制钢筋由延伸筋起点到终点，绘制配筋范围由配筋范围起点到终点，弯钩朝向配筋范围终点。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "放射筋":
                            DataGridItemSource = DataGridItemSource_FSJ;
                            FSJ_Visibility = Visibility.Visible;
                            HZGJ_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制钢筋由放射筋起点到终点。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "矩形洞口补强筋":
                            DataGridItemSource = DataGridItemSource_JXDKBQJ;
                            JXDKBQJ_Visibility = Visibility.Visible;
                            SQDK_Visibility = Visibility.Visible;
                            HZDK_Visibility = Visibility.Visible;
                            Illustrate = "说明：拾取洞口,将钢筋信息写入拾取的洞口族中；绘制洞口,根据绘制的洞口位置，生成钢筋族，当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "圆形洞口补强筋":
                            DataGridItemSource = DataGridItemSource_YXDKBQJ;
                            YXDKBQJ_Visibility = Visibility.Visible;
                            SQDK_Visibility = Visibility.Visible;
                            HZDK_Visibility = Visibility.Visible;
                            Illustrate = "说明：拾取洞口,将钢筋信息写入拾取的洞口族中；绘制洞口,根据绘制的洞口位置，生成钢筋族，当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "墙底加强筋":
                            DataGridItemSource = DataGridItemSource_QDJQJ;
                            QDJQJ_Visibility = Visibility.Visible;
                            HZGJ_Visibility = Visibility.Visible;
                            Illustrate = "说明：绘制钢筋由墙底加强筋起点到终点。当前绘制完成后程序自动完成当前操作，并进入下一步绘制命令。";
                            break;

                        case "中间支座筋-弧形支座":
                            DataGridItemSource = DataGridItemSource_ZJZZJ_HXZZ;
                            ZJZZJ_HXZZ_Visibility = Visibility.Visible;
                            BZGJ_Visibility = Visibility.Visible;
                            Illustrate = "说明：长度设置项的单位均为mm。";
                            break;

                        case "端支座筋-弧形支座":
                            DataGridItemSource = DataGridItemSource_DZZJ_HXZZ;
                            DZZJ_HXZZ_Visibility = Visibility.Visible;
                            BZGJ_Visibility = Visibility.Visible;
                            Illustrate = "说明：长度设置项的单位均为mm。";
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// 数据输入框CombBox失去焦点事件
        /// </summary>
        public ICommand LostFocusCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    // Called when an editable combo box loses focus; obj must be that
                    // EditableComboBox. Its Tag names which history list to update. Non-empty text
                    // that is not already present, using exact case-sensitive string comparison,
                    // is inserted at index 0. For example, ["1500"] plus "1200" becomes ["1200",
                    // "1500"], while typing "1500" again leaves the order unchanged.
                    EditableComboBox combBox = obj as EditableComboBox;

                    // Tag must be set on every such combo box, and its text must match one of the
                    // case labels exactly. An unmatched tag falls through the switch and nothing
                    // is recorded.
                    string dataSource = combBox.Tag.ToString();
                    string textBoxText = combBox.Text;
                    switch (dataSource)
                    {
                        case "X向上部贯通筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (XUpThroughRebars.Contains(textBoxText) == false)
                                {
                                    XUpThroughRebars.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "Y向上部贯通筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (YUpThroughRebars.Contains(textBoxText) == false)
                                {
                                    YUpThroughRebars.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "X向下部贯通筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (XDownThroughRebars.Contains(textBoxText) == false)
                                {
                                    XDownThroughRebars.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "Y向下部贯通筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (YDownThroughRebars.Contains(textBoxText) == false)
                                {
                                    YDownThroughRebars.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "X向板面温度筋或抗裂筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (XDirectionBoardSurfaces.Contains(textBoxText) == false)
                                {
                                    XDirectionBoardSurfaces.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "Y向板面温度筋或抗裂筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (YDirectionBoardSurfaces.Contains(textBoxText) == false)
                                {
                                    YDirectionBoardSurfaces.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "配筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ReinforcingBarss.Contains(textBoxText) == false)
                                {
                                    ReinforcingBarss.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "左端伸出支座长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (LeftLengths.Contains(textBoxText) == false)
                                {
                                    LeftLengths.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "右端伸出支座长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (RightLengths.Contains(textBoxText) == false)
                                {
                                    RightLengths.Insert(0, textBoxText);
                                }
                            }
                            break;
                        // "支座筋长度" feeds ExtendedLengths1, while "延伸长度" and "放射段长度" below feed
                        // ExtendedLengths2 and ExtendedLengths3.
                        case "支座筋长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ExtendedLengths1.Contains(textBoxText) == false)
                                {
                                    ExtendedLengths1.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "延伸长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ExtendedLengths2.Contains(textBoxText) == false)
                                {
                                    ExtendedLengths2.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "放射段长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ExtendedLengths3.Contains(textBoxText) == false)
                                {
                                    ExtendedLengths3.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "锚固段长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (AnchorLengths.Contains(textBoxText) == false)
                                {
                                    AnchorLengths.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "每侧加强筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (Stiffeners.Contains(textBoxText) == false)
                                {
                                    Stiffeners.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "斜向加强筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ObliqueStiffeners.Contains(textBoxText) == false)
                                {
                                    ObliqueStiffeners.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "环形加强筋":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (RingStiffeners.Contains(textBoxText) == false)
                                {
                                    RingStiffeners.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "斜向加强筋长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (ObliqueStiffenerLengths.Contains(textBoxText) == false)
                                {
                                    ObliqueStiffenerLengths.Insert(0, textBoxText);
                                }
                            }
                            break;
                        case "锚入板长度":
                            if (string.IsNullOrEmpty(textBoxText) == false)
                            {
                                if (AnchorIntoPlateLengths.Contains(textBoxText) == false)
                                {
                                    AnchorIntoPlateLengths.Insert(0, textBoxText);
                                }
                            }
                            break;
                    }

                });
            }
        }

        /// <summary>
        /// 数据输入框CombBox删除按钮单击事件
        /// </summary>
        public ICommand EditableComboBoxButtonClickCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {

                    // obj is the delete button inside a dropdown entry, and its Tag names the
                    // history list. The loop walks up the visual tree from the button to the
                    // enclosing ComboBoxItem and returns silently if the root is reached first.
                    DependencyObject button = obj as DependencyObject;
                    string tag = (button as Button).Tag.ToString();
                    while (!(button is ComboBoxItem))
                    {
                        button = VisualTreeHelper.GetParent(button);
                        if (button == null) return;
                    }

                    ComboBoxItem item = button as ComboBoxItem;
                    // The entry's content text is the string that will be removed from the
                    // matching history list.
                    string content = item.Content.ToString();
                    switch (tag)
                    {
                        case "X向上部贯通筋":
                            // Each case refuses to delete while its list has exactly one entry, so
                            // a non-empty history never becomes empty through this command. The
                            // count is checked before looking at which entry was clicked.
                            if (XUpThroughRebars.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                // Only when DataGridSelectedItem currently holds the removed text
                                // is its field emptied before Remove and then set to the list's
                                // new first entry. For example, with ["1500", "1200"] and
                                // LeftLength "1200", deleting "1200" leaves ["1500"] and
                                // LeftLength "1500". A row holding another value keeps it.
                                bool isSelected = DataGridSelectedItem.XUpThroughRebar == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.XUpThroughRebar = "";
                                }

                                XUpThroughRebars.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.XUpThroughRebar = XUpThroughRebars.FirstOrDefault();
                                }
                            }
                            break;
                        case "Y向上部贯通筋":
                            if (YUpThroughRebars.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.YUpThroughRebar == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.YUpThroughRebar = "";
                                }

                                YUpThroughRebars.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.YUpThroughRebar = YUpThroughRebars.FirstOrDefault();
                                }
                            }
                            break;
                        case "X向下部贯通筋":
                            if (XDownThroughRebars.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.XDownThroughRebar == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.XDownThroughRebar = "";
                                }

                                XDownThroughRebars.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.XDownThroughRebar = XDownThroughRebars.FirstOrDefault();
                                }
                            }
                            break;
                        case "Y向下部贯通筋":
                            if (YDownThroughRebars.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.YDownThroughRebar == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.YDownThroughRebar = "";
                                }

                                YDownThroughRebars.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.YDownThroughRebar = YDownThroughRebars.FirstOrDefault();
                                }
                            }
                            break;
                        case "X向板面温度筋或抗裂筋":
                            if (XDirectionBoardSurfaces.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.XDirectionBoardSurface == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.XDirectionBoardSurface = "";
                                }

                                XDirectionBoardSurfaces.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.XDirectionBoardSurface = XDirectionBoardSurfaces.FirstOrDefault();
                                }
                            }
                            break;
                        case "Y向板面温度筋或抗裂筋":
                            if (YDirectionBoardSurfaces.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.YDirectionBoardSurface == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.YDirectionBoardSurface = "";
                                }

                                YDirectionBoardSurfaces.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.YDirectionBoardSurface = YDirectionBoardSurfaces.FirstOrDefault();
                                }
                            }
                            break;
                        case "配筋":
                            if (ReinforcingBarss.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.ReinforcingBars == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ReinforcingBars = "";
                                }

                                ReinforcingBarss.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ReinforcingBars = ReinforcingBarss.FirstOrDefault();
                                }
                            }
                            break;
                        case "左端伸出支座长度":
                            if (LeftLengths.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.LeftLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.LeftLength = "";
                                }

                                LeftLengths.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.LeftLength = LeftLengths.FirstOrDefault();
                                }
                            }
                            break;
                        case "右端伸出支座长度":
                            if (RightLengths.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.RightLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.RightLength = "";
                                }

                                RightLengths.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.RightLength = RightLengths.FirstOrDefault();
                                }
                            }
                            break;
                        case "支座筋长度":
                            if (ExtendedLengths1.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                // The three length histories, "支座筋长度", "延伸长度" and "放射段长度", all
                                // compare against and refill the same ExtendedLength property of
                                // the selected row.
                                bool isSelected = DataGridSelectedItem.ExtendedLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = "";
                                }

                                ExtendedLengths1.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = ExtendedLengths1.FirstOrDefault();
                                }
                            }
                            break;
                        case "延伸长度":
                            if (ExtendedLengths2.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.ExtendedLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = "";
                                }

                                ExtendedLengths2.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = ExtendedLengths2.FirstOrDefault();
                                }
                            }
                            break;
                        case "放射段长度":
                            if (ExtendedLengths3.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.ExtendedLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = "";
                                }

                                ExtendedLengths3.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ExtendedLength = ExtendedLengths3.FirstOrDefault();
                                }
                            }
                            break;
                        case "锚固段长度":
                            if (AnchorLengths.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.AnchorLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.AnchorLength = "";
                                }

                                AnchorLengths.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.AnchorLength = AnchorLengths.FirstOrDefault();
                                }
                            }
                            break;
                        case "每侧加强筋":
                            if (Stiffeners.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.Stiffener == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.Stiffener = "";
                                }

                                Stiffeners.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.Stiffener = Stiffeners.FirstOrDefault();
                                }
                            }
                            break;
                        case "斜向加强筋":
                            if (ObliqueStiffeners.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.ObliqueStiffener == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ObliqueStiffener = "";
                                }

                                ObliqueStiffeners.Remove(content);
                                
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ObliqueStiffener = ObliqueStiffeners.FirstOrDefault();
                                }
                            }
                            break;
                        case "环形加强筋":
                            if (RingStiffeners.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.RingStiffener == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.RingStiffener = "";
                                }

                                RingStiffeners.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.RingStiffener = RingStiffeners.FirstOrDefault();
                                }
                            }
                            break;
                        case "斜向加强筋长度":
                            if (ObliqueStiffenerLengths.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.ObliqueStiffenerLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.ObliqueStiffenerLength = "";
                                }

                                ObliqueStiffenerLengths.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.ObliqueStiffenerLength = ObliqueStiffenerLengths.FirstOrDefault();
                                }
                            }
                            break;
                        case "锚入板长度":
                            if (AnchorIntoPlateLengths.Count == 1)
                            {
                                new Dialog("不允许删除最后一个配置项目！", "提示").ShowDialog();
                                return;
                            }
                            else
                            {
                                bool isSelected = DataGridSelectedItem.AnchorIntoPlateLength == content;
                                if (isSelected)
                                {
                                    DataGridSelectedItem.AnchorIntoPlateLength = "";
                                }

                                AnchorIntoPlateLengths.Remove(content);

                                if (isSelected)
                                {
                                    DataGridSelectedItem.AnchorIntoPlateLength = AnchorIntoPlateLengths.FirstOrDefault();
                                }
                            }
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Public flag that DrawCommand sets to true for four categories. Nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool isFirstButton = false;


        public Autodesk.Revit.DB.ModelCurve drawLine1 = null;
        public Autodesk.Revit.DB.ModelCurve drawLine2 = null;

        /// <summary>
        /// 绘制按钮单击事件
        /// </summary>
        public ICommand DrawCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Sets isFirstButton for "跨板支座筋", "延伸筋" and the two opening categories before
                    // validating. The flag therefore stays true even when the validation in
                    // OKCommand rejects the row and the window stays open.
                    if (ListBoxSelectedItem == "跨板支座筋" || ListBoxSelectedItem == "延伸筋" || ListBoxSelectedItem == "矩形洞口补强筋" || ListBoxSelectedItem == "圆形洞口补强筋")
                    {
                        isFirstButton = true;
                    }

                    // Reuses the full OK validation, so a successful draw click ends, like OK,
                    // with the window hidden rather than closed.
                    OKCommand.Execute(null);
                });
            }
        }
        /// <summary>
        /// 扩展方向
        /// </summary>
        private string extendDirection = "右(上)";
    }
}
