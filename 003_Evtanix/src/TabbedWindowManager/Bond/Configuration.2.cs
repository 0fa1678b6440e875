using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Evtanix.TabbedWindowManager.Bond
{
    [System.CodeDom.Compiler.GeneratedCode("gbc", "0.4.0.1")]
    [global::Bond.Schema]
    public class Configuration : INotifyPropertyChanged
    {
        protected Configuration(string fullName, string name)
        {
            this.AutoUpdate = true;
            this.ShowTray = true;
            this.MaxTabWidth = ((ushort)(200));
            this.ShowTabIcons = true;
            this.AutoHideSingleTabs = true;
            this.AutoHideFlippedTabs = true;
            this.AllowTabOrdering = true;
            this.DoubleClickToRenameTab = true;
            this.MiddleClickToCloseTab = true;
            this.ShowTabToolTips = true;
            this.ActiveTabOpacity = ((byte)(191));
            this.InactiveTabOpacity = ((byte)(63));
            this.HoverTabOpacity = ((byte)(255));
            this.DragDropTabOpacity = ((byte)(255));
            this.DragDropPreviewOpacity = ((byte)(128));
            this.DragDropPreviewSize = ((ushort)(300));
            this.TabColorMode = Evtanix.TabbedWindowManager.Bond.TabColorMode.Application;
            this.CustomTabColor = ((uint)(36095));
            this.EnableHotKeys = true;
            this.HotKeySelectPreviousTab = "Ctrl+Win+PgUp";
            this.HotKeySelectNextTab = "Ctrl+Win+PgDown";
            this.HotKeySelectFirstTab = "Ctrl+Win+Home";
            this.HotKeySelectLastTab = "Ctrl+Win+End";
            this.HotKeyCloseCurrentTab = "Ctrl+Win+W";
            this.HotKeyCloseOtherTabs = "Ctrl+Win+Alt+W";
            this.HotKeyCloseAllTabs = "Shift+Ctrl+Win+W";
            this.HotKeyRenameCurrentTab = "Win+F2";
            this.HotKeyMoveTabLeft = "Ctrl+Win+Alt+PgUp";
            this.HotKeyMoveTabRight = "Ctrl+Win+Alt+PgDown";
            this.SelectTabOnDragOver = true;
            this.HotKeyCreateTab = "Ctrl+Win+T";
            this.ShowCreateTabButton = true;
            this.HideCreateTabButtonForHeterogeneousGroups = true;
            this.HideCreateTabButtonForSingleTabs = false;
            this.ShowCloseTabButton = false;
            this.ShowTabPreviews = true;
            this.HotKeyUngroupCurrentTab = "Ctrl+Win+-";
            this.HotKeyUngroupTabs = "Shift+Ctrl+Win+-";
            this.HotKeyExtractCurrentApplication = "Ctrl+Win+/";
            this.HotKeySplitByApplications = "Shift+Ctrl+Win+/";
            this.HotKeyAddUngroupedByApplication = "Ctrl+Win++";
            this.HotKeyAddAllByApplication = "Shift+Ctrl+Win++";
            this.HotKeyCloseCurrentApplication = "Shift+Ctrl+Win+Alt+W";
            this.Groups = new System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.Group>();
            this.Whitelist = new System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.WindowFilter>();
            this.Blacklist = new System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.WindowFilter>();
            this.HotKeyMoveToDefaultPosition = "Ctrl+Win+I";
            this.HotKeyMoveAllToDefaultPosition = "Shift+Ctrl+Win+I";
            this.HotKeySortByNothing = "";
            this.HotKeySortByCreationTime = "";
            this.HotKeySortByGroupingTime = "";
            this.HotKeySortByProcessName = "";
            this.HotKeySortByTitle = "";
            this.HotKeySortByFilter = "";
            this.HotKeySortAscending = "";
            this.HotKeySortDescending = "";
            this.CustomInactiveTabColor = ((uint)(16777215));
        }

        [global::Bond.Id(1)]
        public bool AutoUpdate
        {
            get { return _AutoUpdate; }
            set
            {
                if (_AutoUpdate == value)  return;
                _AutoUpdate = value;
                OnPropertyChanged("AutoUpdate");
            }
        }
        [global::Bond.Id(2)]
        public bool ShowTray
        {
            get { return _ShowTray; }
            set
            {
                if (_ShowTray == value)  return;
                _ShowTray = value;
                OnPropertyChanged("ShowTray");
            }
        }
        [global::Bond.Id(3)]
        public ushort MaxTabWidth
        {
            get { return _MaxTabWidth; }
            set
            {
                if (_MaxTabWidth == value)  return;
                _MaxTabWidth = value;
                OnPropertyChanged("MaxTabWidth");
            }
        }
        [global::Bond.Id(4)]
        public bool ShowTabIcons
        {
            get { return _ShowTabIcons; }
            set
            {
                if (_ShowTabIcons == value)  return;
                _ShowTabIcons = value;
                OnPropertyChanged("ShowTabIcons");
            }
        }
        [global::Bond.Id(5)]
        public bool AutoHideSingleTabs
        {
            get { return _AutoHideSingleTabs; }
            set
            {
                if (_AutoHideSingleTabs == value)  return;
                _AutoHideSingleTabs = value;
                OnPropertyChanged("AutoHideSingleTabs");
            }
        }
        [global::Bond.Id(6)]
        public bool AutoHideFlippedTabs
        {
            get { return _AutoHideFlippedTabs; }
            set
            {
                if (_AutoHideFlippedTabs == value)  return;
                _AutoHideFlippedTabs = value;
                OnPropertyChanged("AutoHideFlippedTabs");
            }
        }
        [global::Bond.Id(7)]
        public bool AllowTabOrdering
        {
            get { return _AllowTabOrdering; }
            set
            {
                if (_AllowTabOrdering == value)  return;
                _AllowTabOrdering = value;
                OnPropertyChanged("AllowTabOrdering");
            }
        }
        [global::Bond.Id(8)]
        public bool DoubleClickToRenameTab
        {
            get { return _DoubleClickToRenameTab; }
            set
            {
                if (_DoubleClickToRenameTab == value)  return;
                _DoubleClickToRenameTab = value;
                OnPropertyChanged("DoubleClickToRenameTab");
            }
        }
        [global::Bond.Id(9)]
        public bool MiddleClickToCloseTab
        {
            get { return _MiddleClickToCloseTab; }
            set
            {
                if (_MiddleClickToCloseTab == value)  return;
                _MiddleClickToCloseTab = value;
                OnPropertyChanged("MiddleClickToCloseTab");
            }
        }
        [global::Bond.Id(10)]
        public bool ShowTabToolTips
        {
            get { return _ShowTabToolTips; }
            set
            {
                if (_ShowTabToolTips == value)  return;
                _ShowTabToolTips = value;
                OnPropertyChanged("ShowTabToolTips");
            }
        }
        [global::Bond.Id(11)]
        public byte ActiveTabOpacity
        {
            get { return _ActiveTabOpacity; }
            set
            {
                if (_ActiveTabOpacity == value)  return;
                _ActiveTabOpacity = value;
                OnPropertyChanged("ActiveTabOpacity");
            }
        }
        [global::Bond.Id(12)]
        public byte InactiveTabOpacity
        {
            get { return _InactiveTabOpacity; }
            set
            {
                if (_InactiveTabOpacity == value)  return;
                _InactiveTabOpacity = value;
                OnPropertyChanged("InactiveTabOpacity");
            }
        }
        [global::Bond.Id(13)]
        public byte HoverTabOpacity
        {
            get { return _HoverTabOpacity; }
            set
            {
                if (_HoverTabOpacity == value)  return;
                _HoverTabOpacity = value;
                OnPropertyChanged("HoverTabOpacity");
            }
        }
        [global::Bond.Id(14)]
        public byte DragDropTabOpacity
        {
            get { return _DragDropTabOpacity; }
            set
            {
                if (_DragDropTabOpacity == value)  return;
                _DragDropTabOpacity = value;
                OnPropertyChanged("DragDropTabOpacity");
            }
        }
        [global::Bond.Id(15)]
        public byte DragDropPreviewOpacity
        {
            get { return _DragDropPreviewOpacity; }
            set
            {
                if (_DragDropPreviewOpacity == value)  return;
                _DragDropPreviewOpacity = value;
                OnPropertyChanged("DragDropPreviewOpacity");
            }
        }
        [global::Bond.Id(16)]
        public ushort DragDropPreviewSize
        {
            get { return _DragDropPreviewSize; }
            set
            {
                if (_DragDropPreviewSize == value)  return;
                _DragDropPreviewSize = value;
                OnPropertyChanged("DragDropPreviewSize");
            }
        }
        [global::Bond.Id(20)]
        public TabColorMode TabColorMode
        {
            get { return _TabColorMode; }
            set
            {
                if (_TabColorMode == value)  return;
                _TabColorMode = value;
                OnPropertyChanged("TabColorMode");
            }
        }
        [global::Bond.Id(21)]
        public uint CustomTabColor
        {
            get { return _CustomTabColor; }
            set
            {
                if (_CustomTabColor == value)  return;
                _CustomTabColor = value;
                OnPropertyChanged("CustomTabColor");
            }
        }
        [global::Bond.Id(22)]
        public bool EnableHotKeys
        {
            get { return _EnableHotKeys; }
            set
            {
                if (_EnableHotKeys == value)  return;
                _EnableHotKeys = value;
                OnPropertyChanged("EnableHotKeys");
            }
        }
        [global::Bond.Id(23)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectPreviousTab
        {
            get { return _HotKeySelectPreviousTab; }
            set
            {
                if (string.Equals(_HotKeySelectPreviousTab, value, StringComparison.Ordinal))  return;
                _HotKeySelectPreviousTab = value;
                OnPropertyChanged("HotKeySelectPreviousTab");
            }
        }
        [global::Bond.Id(24)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectNextTab
        {
            get { return _HotKeySelectNextTab; }
            set
            {
                if (string.Equals(_HotKeySelectNextTab, value, StringComparison.Ordinal))  return;
                _HotKeySelectNextTab = value;
                OnPropertyChanged("HotKeySelectNextTab");
            }
        }
        [global::Bond.Id(25)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectFirstTab
        {
            get { return _HotKeySelectFirstTab; }
            set
            {
                if (string.Equals(_HotKeySelectFirstTab, value, StringComparison.Ordinal))  return;
                _HotKeySelectFirstTab = value;
                OnPropertyChanged("HotKeySelectFirstTab");
            }
        }
        [global::Bond.Id(26)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectLastTab
        {
            get { return _HotKeySelectLastTab; }
            set
            {
                if (string.Equals(_HotKeySelectLastTab, value, StringComparison.Ordinal))  return;
                _HotKeySelectLastTab = value;
                OnPropertyChanged("HotKeySelectLastTab");
            }
        }
        [global::Bond.Id(27)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseCurrentTab
        {
            get { return _HotKeyCloseCurrentTab; }
            set
            {
                if (string.Equals(_HotKeyCloseCurrentTab, value, StringComparison.Ordinal))  return;
                _HotKeyCloseCurrentTab = value;
                OnPropertyChanged("HotKeyCloseCurrentTab");
            }
        }
        [global::Bond.Id(28)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseOtherTabs
        {
            get { return _HotKeyCloseOtherTabs; }
            set
            {
                if (string.Equals(_HotKeyCloseOtherTabs, value, StringComparison.Ordinal))  return;
                _HotKeyCloseOtherTabs = value;
                OnPropertyChanged("HotKeyCloseOtherTabs");
            }
        }
        [global::Bond.Id(29)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseAllTabs
        {
            get { return _HotKeyCloseAllTabs; }
            set
            {
                if (string.Equals(_HotKeyCloseAllTabs, value, StringComparison.Ordinal))  return;
                _HotKeyCloseAllTabs = value;
                OnPropertyChanged("HotKeyCloseAllTabs");
            }
        }
        [global::Bond.Id(30)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyRenameCurrentTab
        {
            get { return _HotKeyRenameCurrentTab; }
            set
            {
                if (string.Equals(_HotKeyRenameCurrentTab, value, StringComparison.Ordinal))  return;
                _HotKeyRenameCurrentTab = value;
                OnPropertyChanged("HotKeyRenameCurrentTab");
            }
        }
        [global::Bond.Id(31)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveTabLeft
        {
            get { return _HotKeyMoveTabLeft; }
            set
            {
                if (string.Equals(_HotKeyMoveTabLeft, value, StringComparison.Ordinal))  return;
                _HotKeyMoveTabLeft = value;
                OnPropertyChanged("HotKeyMoveTabLeft");
            }
        }
        [global::Bond.Id(32)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveTabRight
        {
            get { return _HotKeyMoveTabRight; }
            set
            {
                if (string.Equals(_HotKeyMoveTabRight, value, StringComparison.Ordinal))  return;
                _HotKeyMoveTabRight = value;
                OnPropertyChanged("HotKeyMoveTabRight");
            }
        }
        [global::Bond.Id(33)]
        public bool SelectTabOnDragOver
        {
            get { return _SelectTabOnDragOver; }
            set
            {
                if (_SelectTabOnDragOver == value)  return;
                _SelectTabOnDragOver = value;
                OnPropertyChanged("SelectTabOnDragOver");
            }
        }
        [global::Bond.Id(34)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCreateTab
        {
            get { return _HotKeyCreateTab; }
            set
            {
                if (string.Equals(_HotKeyCreateTab, value, StringComparison.Ordinal))  return;
                _HotKeyCreateTab = value;
                OnPropertyChanged("HotKeyCreateTab");
            }
        }
        [global::Bond.Id(35)]
        public bool ShowCreateTabButton
        {
            get { return _ShowCreateTabButton; }
            set
            {
                if (_ShowCreateTabButton == value)  return;
                _ShowCreateTabButton = value;
                OnPropertyChanged("ShowCreateTabButton");
            }
        }
        [global::Bond.Id(36)]
        public bool HideCreateTabButtonForHeterogeneousGroups
        {
            get { return _HideCreateTabButtonForHeterogeneousGroups; }
            set
            {
                if (_HideCreateTabButtonForHeterogeneousGroups == value)  return;
                _HideCreateTabButtonForHeterogeneousGroups = value;
                OnPropertyChanged("HideCreateTabButtonForHeterogeneousGroups");
            }
        }
        [global::Bond.Id(37)]
        public bool HideCreateTabButtonForSingleTabs
        {
            get { return _HideCreateTabButtonForSingleTabs; }
            set
            {
                if (_HideCreateTabButtonForSingleTabs == value)  return;
                _HideCreateTabButtonForSingleTabs = value;
                OnPropertyChanged("HideCreateTabButtonForSingleTabs");
            }
        }
        [global::Bond.Id(38)]
        public bool ShowCloseTabButton
        {
            get { return _ShowCloseTabButton; }
            set
            {
                if (_ShowCloseTabButton == value)  return;
                _ShowCloseTabButton = value;
                OnPropertyChanged("ShowCloseTabButton");
            }
        }
        [global::Bond.Id(39)]
        public bool ShowTabPreviews
        {
            get { return _ShowTabPreviews; }
            set
            {
                if (_ShowTabPreviews == value)  return;
                _ShowTabPreviews = value;
                OnPropertyChanged("ShowTabPreviews");
            }
        }
        [global::Bond.Id(40)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyUngroupCurrentTab
        {
            get { return _HotKeyUngroupCurrentTab; }
            set
            {
                if (string.Equals(_HotKeyUngroupCurrentTab, value, StringComparison.Ordinal))  return;
                _HotKeyUngroupCurrentTab = value;
                OnPropertyChanged("HotKeyUngroupCurrentTab");
            }
        }
        [global::Bond.Id(41)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyUngroupTabs
        {
            get { return _HotKeyUngroupTabs; }
            set
            {
                if (string.Equals(_HotKeyUngroupTabs, value, StringComparison.Ordinal))  return;
                _HotKeyUngroupTabs = value;
                OnPropertyChanged("HotKeyUngroupTabs");
            }
        }
        [global::Bond.Id(42)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyExtractCurrentApplication
        {
            get { return _HotKeyExtractCurrentApplication; }
            set
            {
                if (string.Equals(_HotKeyExtractCurrentApplication, value, StringComparison.Ordinal))  return;
                _HotKeyExtractCurrentApplication = value;
                OnPropertyChanged("HotKeyExtractCurrentApplication");
            }
        }
        [global::Bond.Id(43)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySplitByApplications
        {
            get { return _HotKeySplitByApplications; }
            set
            {
                if (string.Equals(_HotKeySplitByApplications, value, StringComparison.Ordinal))  return;
                _HotKeySplitByApplications = value;
                OnPropertyChanged("HotKeySplitByApplications");
            }
        }
        [global::Bond.Id(44)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyAddUngroupedByApplication
        {
            get { return _HotKeyAddUngroupedByApplication; }
            set
            {
                if (string.Equals(_HotKeyAddUngroupedByApplication, value, StringComparison.Ordinal))  return;
                _HotKeyAddUngroupedByApplication = value;
                OnPropertyChanged("HotKeyAddUngroupedByApplication");
            }
        }
        [global::Bond.Id(45)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyAddAllByApplication
        {
            get { return _HotKeyAddAllByApplication; }
            set
            {
                if (string.Equals(_HotKeyAddAllByApplication, value, StringComparison.Ordinal))  return;
                _HotKeyAddAllByApplication = value;
                OnPropertyChanged("HotKeyAddAllByApplication");
            }
        }
        [global::Bond.Id(46)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseCurrentApplication
        {
            get { return _HotKeyCloseCurrentApplication; }
            set
            {
                if (string.Equals(_HotKeyCloseCurrentApplication, value, StringComparison.Ordinal))  return;
                _HotKeyCloseCurrentApplication = value;
                OnPropertyChanged("HotKeyCloseCurrentApplication");
            }
        }
        [global::Bond.Id(47)]
        public System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.Group> Groups
        {
            get { return _Groups; }
            set
            {
                if (object.ReferenceEquals(_Groups, value))  return;
                _Groups = value;
                OnPropertyChanged("Groups");
            }
        }
        [global::Bond.Id(48)]
        public System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.WindowFilter> Whitelist
        {
            get { return _Whitelist; }
            set
            {
                if (object.ReferenceEquals(_Whitelist, value))  return;
                _Whitelist = value;
                OnPropertyChanged("Whitelist");
            }
        }
        [global::Bond.Id(49)]
        public System.Collections.ObjectModel.ObservableCollection<Evtanix.TabbedWindowManager.Bond.WindowFilter> Blacklist
        {
            get { return _Blacklist; }
            set
            {
                if (object.ReferenceEquals(_Blacklist, value))  return;
                _Blacklist = value;
                OnPropertyChanged("Blacklist");
            }
        }
        [global::Bond.Id(50)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveToDefaultPosition
        {
            get { return _HotKeyMoveToDefaultPosition; }
            set
            {
                if (string.Equals(_HotKeyMoveToDefaultPosition, value, StringComparison.Ordinal))  return;
                _HotKeyMoveToDefaultPosition = value;
                OnPropertyChanged("HotKeyMoveToDefaultPosition");
            }
        }
        [global::Bond.Id(51)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveAllToDefaultPosition
        {
            get { return _HotKeyMoveAllToDefaultPosition; }
            set
            {
                if (string.Equals(_HotKeyMoveAllToDefaultPosition, value, StringComparison.Ordinal))  return;
                _HotKeyMoveAllToDefaultPosition = value;
                OnPropertyChanged("HotKeyMoveAllToDefaultPosition");
            }
        }
        [global::Bond.Id(52)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByNothing
        {
            get { return _HotKeySortByNothing; }
            set
            {
                if (string.Equals(_HotKeySortByNothing, value, StringComparison.Ordinal))  return;
                _HotKeySortByNothing = value;
                OnPropertyChanged("HotKeySortByNothing");
            }
        }
        [global::Bond.Id(53)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByCreationTime
        {
            get { return _HotKeySortByCreationTime; }
            set
            {
                if (string.Equals(_HotKeySortByCreationTime, value, StringComparison.Ordinal))  return;
                _HotKeySortByCreationTime = value;
                OnPropertyChanged("HotKeySortByCreationTime");
            }
        }
        [global::Bond.Id(54)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByGroupingTime
        {
            get { return _HotKeySortByGroupingTime; }
            set
            {
                if (string.Equals(_HotKeySortByGroupingTime, value, StringComparison.Ordinal))  return;
                _HotKeySortByGroupingTime = value;
                OnPropertyChanged("HotKeySortByGroupingTime");
            }
        }
        [global::Bond.Id(55)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByProcessName
        {
            get { return _HotKeySortByProcessName; }
            set
            {
                if (string.Equals(_HotKeySortByProcessName, value, StringComparison.Ordinal))  return;
                _HotKeySortByProcessName = value;
                OnPropertyChanged("HotKeySortByProcessName");
            }
        }
        [global::Bond.Id(56)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByTitle
        {
            get { return _HotKeySortByTitle; }
            set
            {
                if (string.Equals(_HotKeySortByTitle, value, StringComparison.Ordinal))  return;
                _HotKeySortByTitle = value;
                OnPropertyChanged("HotKeySortByTitle");
            }
        }
        [global::Bond.Id(57)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByFilter
        {
            get { return _HotKeySortByFilter; }
            set
            {
                if (string.Equals(_HotKeySortByFilter, value, StringComparison.Ordinal))  return;
                _HotKeySortByFilter = value;
                OnPropertyChanged("HotKeySortByFilter");
            }
        }
        [global::Bond.Id(58)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortAscending
        {
            get { return _HotKeySortAscending; }
            set
            {
                if (string.Equals(_HotKeySortAscending, value, StringComparison.Ordinal))  return;
                _HotKeySortAscending = value;
                OnPropertyChanged("HotKeySortAscending");
            }
        }
        [global::Bond.Id(59)]
        [global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortDescending
        {
            get { return _HotKeySortDescending; }
            set
            {
                if (string.Equals(_HotKeySortDescending, value, StringComparison.Ordinal))  return;
                _HotKeySortDescending = value;
                OnPropertyChanged("HotKeySortDescending");
            }
        }
        [global::Bond.Id(60)]
        public uint CustomInactiveTabColor
        {
            get { return _CustomInactiveTabColor; }
            set
            {
                if (_CustomInactiveTabColor == value)  return;
                _CustomInactiveTabColor = value;
                OnPropertyChanged("CustomInactiveTabColor");
            }
        }

        [global::System.NonSerialized]
        PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler orig, latest;
                do
                {
                    orig = _PropertyChanged;
                    latest = (PropertyChangedEventHandler)global::System.Delegate.Combine(orig, value);
                }
                while (global::System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, latest, orig) != orig);
            }
            remove
            {
                PropertyChangedEventHandler orig, latest;
                do
                {
                    orig = _PropertyChanged;
                    latest = (PropertyChangedEventHandler)global::System.Delegate.Remove(orig, value);
                }
                while (global::System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, latest, orig) != orig);
            }
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = _PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        bool _AutoUpdate;
        bool _ShowTray;
        ushort _MaxTabWidth;
        bool _ShowTabIcons;
        bool _AutoHideSingleTabs;
        bool _AutoHideFlippedTabs;
        bool _AllowTabOrdering;
        bool _DoubleClickToRenameTab;
        bool _MiddleClickToCloseTab;
        bool _ShowTabToolTips;
        byte _ActiveTabOpacity;
        byte _InactiveTabOpacity;
        byte _HoverTabOpacity;
        byte _DragDropTabOpacity;
        byte _DragDropPreviewOpacity;
        ushort _DragDropPreviewSize;
        TabColorMode _TabColorMode;
        uint _CustomTabColor;
        bool _EnableHotKeys;
        string _HotKeySelectPreviousTab;
        string _HotKeySelectNextTab;
        string _HotKeySelectFirstTab;
        string _HotKeySelectLastTab;
        string _HotKeyCloseCurrentTab;
        string _HotKeyCloseOtherTabs;
        string _HotKeyCloseAllTabs;
        string _HotKeyRenameCurrentTab;
        string _HotKeyMoveTabLeft;
        string _HotKeyMoveTabRight;
        bool _SelectTabOnDragOver;
        string _HotKeyCreateTab;
        bool _ShowCreateTabButton;
        bool _HideCreateTabButtonForHeterogeneousGroups;
        bool _HideCreateTabButtonForSingleTabs;
        bool _ShowCloseTabButton;
        bool _ShowTabPreviews;
        string _HotKeyUngroupCurrentTab;
        string _HotKeyUngroupTabs;
        string _HotKeyExtractCurrentApplication;
        string _HotKeySplitByApplications;
        string _HotKeyAddUngroupedByApplication;
        string _HotKeyAddAllByApplication;
        string _HotKeyCloseCurrentApplication;
        global::System.Collections.ObjectModel.ObservableCollection<global::Evtanix.TabbedWindowManager.Bond.Group> _Groups;
        global::System.Collections.ObjectModel.ObservableCollection<global::Evtanix.TabbedWindowManager.Bond.WindowFilter> _Whitelist;
        global::System.Collections.ObjectModel.ObservableCollection<global::Evtanix.TabbedWindowManager.Bond.WindowFilter> _Blacklist;
        string _HotKeyMoveToDefaultPosition;
        string _HotKeyMoveAllToDefaultPosition;
        string _HotKeySortByNothing;
        string _HotKeySortByCreationTime;
        string _HotKeySortByGroupingTime;
        string _HotKeySortByProcessName;
        string _HotKeySortByTitle;
        string _HotKeySortByFilter;
        string _HotKeySortAscending;
        string _HotKeySortDescending;
        uint _CustomInactiveTabColor;

        public Configuration() : this("Evtanix.TabbedWindowManager.Bond.Configuration", "Configuration") {}
    }
}
