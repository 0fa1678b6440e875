using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Evtanix.TabbedWindowManager.Bond {
    [global::Bond.Schema]
    [GeneratedCode("gbc", "0.12.1.0")]
    public class Configuration : INotifyPropertyChanged {
        ///<summary>Initialize all fields with their default values</summary>
        public Configuration() : this("Evtanix.TabbedWindowManager.Bond.Configuration", "Configuration") {
        }

        protected Configuration(string fullName, string name) {
            AutoUpdate = true;
            ShowTray = true;
            MaxTabWidth = 200;
            ShowTabIcons = true;
            AutoHideSingleTabs = true;
            AutoHideFlippedTabs = true;
            AllowTabOrdering = true;
            DoubleClickToRenameTab = true;
            MiddleClickToCloseTab = true;
            ShowTabToolTips = true;
            ActiveTabOpacity = 191;
            InactiveTabOpacity = 63;
            HoverTabOpacity = 255;
            DragDropTabOpacity = 255;
            DragDropPreviewOpacity = 128;
            DragDropPreviewSize = 300;
            TabColorMode = TabColorMode.Application;
            CustomTabColor = 36095;
            EnableHotKeys = true;
            HotKeySelectPreviousTab = "Ctrl+Win+PgUp";
            HotKeySelectNextTab = "Ctrl+Win+PgDown";
            HotKeySelectFirstTab = "Ctrl+Win+Home";
            HotKeySelectLastTab = "Ctrl+Win+End";
            HotKeyCloseCurrentTab = "Ctrl+Win+W";
            HotKeyCloseOtherTabs = "Ctrl+Win+Alt+W";
            HotKeyCloseAllTabs = "Shift+Ctrl+Win+W";
            HotKeyRenameCurrentTab = "Win+F2";
            HotKeyMoveTabLeft = "Ctrl+Win+Alt+PgUp";
            HotKeyMoveTabRight = "Ctrl+Win+Alt+PgDown";
            SelectTabOnDragOver = true;
            HotKeyCreateTab = "Ctrl+Win+T";
            ShowCreateTabButton = true;
            HideCreateTabButtonForHeterogeneousGroups = true;
            HideCreateTabButtonForSingleTabs = false;
            ShowCloseTabButton = false;
            ShowTabPreviews = true;
            HotKeyUngroupCurrentTab = "Ctrl+Win+-";
            HotKeyUngroupTabs = "Shift+Ctrl+Win+-";
            HotKeyExtractCurrentApplication = "Ctrl+Win+/";
            HotKeySplitByApplications = "Shift+Ctrl+Win+/";
            HotKeyAddUngroupedByApplication = "Ctrl+Win++";
            HotKeyAddAllByApplication = "Shift+Ctrl+Win++";
            HotKeyCloseCurrentApplication = "Shift+Ctrl+Win+Alt+W";
            Groups = new ObservableCollection<Group>();
            Whitelist = new ObservableCollection<WindowFilter>();
            Blacklist = new ObservableCollection<WindowFilter>();
            HotKeyMoveToDefaultPosition = "Ctrl+Win+I";
            HotKeyMoveAllToDefaultPosition = "Shift+Ctrl+Win+I";
            HotKeySortByNothing = "";
            HotKeySortByCreationTime = "";
            HotKeySortByGroupingTime = "";
            HotKeySortByProcessName = "";
            HotKeySortByTitle = "";
            HotKeySortByFilter = "";
            HotKeySortAscending = "";
            HotKeySortDescending = "";
            CustomInactiveTabColor = 16777215;
            AutoFlipObstructedTabs = true;
        }

        bool _autoUpdate;
        ///<summary>Automatically download and install new versions of the application</summary>
        [global::Bond.Id(1)]
        public bool AutoUpdate {
            get { return _autoUpdate; }
            set {
                if (_autoUpdate == value) return;
                _autoUpdate = value;
                OnPropertyChanged("AutoUpdate");
            }
        }

        bool _showTray;
        ///<summary>Show icon in notification area</summary>
        [global::Bond.Id(2)]
        public bool ShowTray {
            get { return _showTray; }
            set {
                if (_showTray == value) return;
                _showTray = value;
                OnPropertyChanged("ShowTray");
            }
        }

        ushort _maxTabWidth;
        ///<summary>Maximum width of tabs</summary>
        [global::Bond.Id(3)]
        public ushort MaxTabWidth {
            get { return _maxTabWidth; }
            set {
                if (_maxTabWidth == value) return;
                _maxTabWidth = value;
                OnPropertyChanged("MaxTabWidth");
            }
        }

        bool _showTabIcons;
        ///<summary>Show application icons in tabs</summary>
        [global::Bond.Id(4)]
        public bool ShowTabIcons {
            get { return _showTabIcons; }
            set {
                if (_showTabIcons == value) return;
                _showTabIcons = value;
                OnPropertyChanged("ShowTabIcons");
            }
        }

        bool _autoHideSingleTabs;
        ///<summary>Automatically hide tabs when a group contains a single window</summary>
        [global::Bond.Id(5)]
        public bool AutoHideSingleTabs {
            get { return _autoHideSingleTabs; }
            set {
                if (_autoHideSingleTabs == value) return;
                _autoHideSingleTabs = value;
                OnPropertyChanged("AutoHideSingleTabs");
            }
        }

        bool _autoHideFlippedTabs;
        ///<summary>Automatically hide tabs when a group is towards the back</summary>
        [global::Bond.Id(6)]
        public bool AutoHideFlippedTabs {
            get { return _autoHideFlippedTabs; }
            set {
                if (_autoHideFlippedTabs == value) return;
                _autoHideFlippedTabs = value;
                OnPropertyChanged("AutoHideFlippedTabs");
            }
        }

        bool _allowTabOrdering;
        ///<summary>Allow the manual reordering of tabs by left-click dragging</summary>
        [global::Bond.Id(7)]
        public bool AllowTabOrdering {
            get { return _allowTabOrdering; }
            set {
                if (_allowTabOrdering == value) return;
                _allowTabOrdering = value;
                OnPropertyChanged("AllowTabOrdering");
            }
        }

        bool _doubleClickToRenameTab;
        ///<summary>Allow renaming tabs by double-clicking them</summary>
        [global::Bond.Id(8)]
        public bool DoubleClickToRenameTab {
            get { return _doubleClickToRenameTab; }
            set {
                if (_doubleClickToRenameTab == value) return;
                _doubleClickToRenameTab = value;
                OnPropertyChanged("DoubleClickToRenameTab");
            }
        }

        bool _middleClickToCloseTab;
        ///<summary>Allow closing tabs by middle-clicking on them</summary>
        [global::Bond.Id(9)]
        public bool MiddleClickToCloseTab {
            get { return _middleClickToCloseTab; }
            set {
                if (_middleClickToCloseTab == value) return;
                _middleClickToCloseTab = value;
                OnPropertyChanged("MiddleClickToCloseTab");
            }
        }

        bool _showTabToolTips;
        ///<summary>Toggle tab tool-tips on hover</summary>
        [global::Bond.Id(10)]
        public bool ShowTabToolTips {
            get { return _showTabToolTips; }
            set {
                if (_showTabToolTips == value) return;
                _showTabToolTips = value;
                OnPropertyChanged("ShowTabToolTips");
            }
        }

        byte _activeTabOpacity;
        ///<summary>Opacity of the currently selected tab</summary>
        [global::Bond.Id(11)]
        public byte ActiveTabOpacity {
            get { return _activeTabOpacity; }
            set {
                if (_activeTabOpacity == value) return;
                _activeTabOpacity = value;
                OnPropertyChanged("ActiveTabOpacity");
            }
        }

        byte _inactiveTabOpacity;
        ///<summary>Opacity of the other tabs</summary>
        [global::Bond.Id(12)]
        public byte InactiveTabOpacity {
            get { return _inactiveTabOpacity; }
            set {
                if (_inactiveTabOpacity == value) return;
                _inactiveTabOpacity = value;
                OnPropertyChanged("InactiveTabOpacity");
            }
        }

        byte _hoverTabOpacity;
        ///<summary>Opacity of hovered tabs</summary>
        [global::Bond.Id(13)]
        public byte HoverTabOpacity {
            get { return _hoverTabOpacity; }
            set {
                if (_hoverTabOpacity == value) return;
                _hoverTabOpacity = value;
                OnPropertyChanged("HoverTabOpacity");
            }
        }

        byte _dragDropTabOpacity;
        ///<summary>Opacity of the tab during drag/drop operations</summary>
        [global::Bond.Id(14)]
        public byte DragDropTabOpacity {
            get { return _dragDropTabOpacity; }
            set {
                if (_dragDropTabOpacity == value) return;
                _dragDropTabOpacity = value;
                OnPropertyChanged("DragDropTabOpacity");
            }
        }

        byte _dragDropPreviewOpacity;
        ///<summary>Opacity of the preview of the tab during drag/drop operations</summary>
        [global::Bond.Id(15)]
        public byte DragDropPreviewOpacity {
            get { return _dragDropPreviewOpacity; }
            set {
                if (_dragDropPreviewOpacity == value) return;
                _dragDropPreviewOpacity = value;
                OnPropertyChanged("DragDropPreviewOpacity");
            }
        }

        ushort _dragDropPreviewSize;
        ///<summary>Size of the preview of the tab while it's being dragged</summary>
        [global::Bond.Id(16)]
        public ushort DragDropPreviewSize {
            get { return _dragDropPreviewSize; }
            set {
                if (_dragDropPreviewSize == value) return;
                _dragDropPreviewSize = value;
                OnPropertyChanged("DragDropPreviewSize");
            }
        }

        TabColorMode _tabColorMode;
        ///<summary>Colored tab strip mode</summary>
        [global::Bond.Id(20)]
        public TabColorMode TabColorMode {
            get { return _tabColorMode; }
            set {
                if (_tabColorMode == value) return;
                _tabColorMode = value;
                OnPropertyChanged("TabColorMode");
            }
        }

        uint _customTabColor;
        ///<summary>Custom color to use for the tabs</summary>
        [global::Bond.Id(21)]
        public uint CustomTabColor {
            get { return _customTabColor; }
            set {
                if (_customTabColor == value) return;
                _customTabColor = value;
                OnPropertyChanged("CustomTabColor");
            }
        }

        bool _enableHotKeys;
        ///<summary>Enable hot keys</summary>
        [global::Bond.Id(22)]
        public bool EnableHotKeys {
            get { return _enableHotKeys; }
            set {
                if (_enableHotKeys == value) return;
                _enableHotKeys = value;
                OnPropertyChanged("EnableHotKeys");
            }
        }

        string _hotKeySelectPreviousTab;
        ///<summary>Select the previous tab in a group</summary>
        [global::Bond.Id(23), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectPreviousTab {
            get { return _hotKeySelectPreviousTab; }
            set {
                if (string.Equals(_hotKeySelectPreviousTab, value)) return;
                _hotKeySelectPreviousTab = value;
                OnPropertyChanged("HotKeySelectPreviousTab");
            }
        }

        string _hotKeySelectNextTab;
        ///<summary>Select the next tab in a group</summary>
        [global::Bond.Id(24), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectNextTab {
            get { return _hotKeySelectNextTab; }
            set {
                if (string.Equals(_hotKeySelectNextTab, value)) return;
                _hotKeySelectNextTab = value;
                OnPropertyChanged("HotKeySelectNextTab");
            }
        }

        string _hotKeySelectFirstTab;
        ///<summary>Select the first tab in a group</summary>
        [global::Bond.Id(25), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectFirstTab {
            get { return _hotKeySelectFirstTab; }
            set {
                if (string.Equals(_hotKeySelectFirstTab, value)) return;
                _hotKeySelectFirstTab = value;
                OnPropertyChanged("HotKeySelectFirstTab");
            }
        }

        string _hotKeySelectLastTab;
        ///<summary>Select the last tab in a group</summary>
        [global::Bond.Id(26), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySelectLastTab {
            get { return _hotKeySelectLastTab; }
            set {
                if (string.Equals(_hotKeySelectLastTab, value)) return;
                _hotKeySelectLastTab = value;
                OnPropertyChanged("HotKeySelectLastTab");
            }
        }

        string _hotKeyCloseCurrentTab;
        ///<summary>Close the current tab in a group</summary>
        [global::Bond.Id(27), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseCurrentTab {
            get { return _hotKeyCloseCurrentTab; }
            set {
                if (string.Equals(_hotKeyCloseCurrentTab, value)) return;
                _hotKeyCloseCurrentTab = value;
                OnPropertyChanged("HotKeyCloseCurrentTab");
            }
        }

        string _hotKeyCloseOtherTabs;
        ///<summary>Close the other tabs in a group</summary>
        [global::Bond.Id(28), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseOtherTabs {
            get { return _hotKeyCloseOtherTabs; }
            set {
                if (string.Equals(_hotKeyCloseOtherTabs, value)) return;
                _hotKeyCloseOtherTabs = value;
                OnPropertyChanged("HotKeyCloseOtherTabs");
            }
        }

        string _hotKeyCloseAllTabs;
        ///<summary>Close all tabs in a group</summary>
        [global::Bond.Id(29), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseAllTabs {
            get { return _hotKeyCloseAllTabs; }
            set {
                if (string.Equals(_hotKeyCloseAllTabs, value)) return;
                _hotKeyCloseAllTabs = value;
                OnPropertyChanged("HotKeyCloseAllTabs");
            }
        }

        string _hotKeyRenameCurrentTab;
        ///<summary>Rename the current tab in a group</summary>
        [global::Bond.Id(30), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyRenameCurrentTab {
            get { return _hotKeyRenameCurrentTab; }
            set {
                if (string.Equals(_hotKeyRenameCurrentTab, value)) return;
                _hotKeyRenameCurrentTab = value;
                OnPropertyChanged("HotKeyRenameCurrentTab");
            }
        }

        string _hotKeyMoveTabLeft;
        ///<summary>Move the tab to the left in a group</summary>
        [global::Bond.Id(31), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveTabLeft {
            get { return _hotKeyMoveTabLeft; }
            set {
                if (string.Equals(_hotKeyMoveTabLeft, value)) return;
                _hotKeyMoveTabLeft = value;
                OnPropertyChanged("HotKeyMoveTabLeft");
            }
        }

        string _hotKeyMoveTabRight;
        ///<summary>Move the tab to the right in a group</summary>
        [global::Bond.Id(32), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveTabRight {
            get { return _hotKeyMoveTabRight; }
            set {
                if (string.Equals(_hotKeyMoveTabRight, value)) return;
                _hotKeyMoveTabRight = value;
                OnPropertyChanged("HotKeyMoveTabRight");
            }
        }

        bool _selectTabOnDragOver;
        ///<summary>Select tabs while dragging an application over them (instead of dragging a tab)</summary>
        [global::Bond.Id(33)]
        public bool SelectTabOnDragOver {
            get { return _selectTabOnDragOver; }
            set {
                if (_selectTabOnDragOver == value) return;
                _selectTabOnDragOver = value;
                OnPropertyChanged("SelectTabOnDragOver");
            }
        }

        string _hotKeyCreateTab;
        ///<summary>Create a new group - A tab is created if a group exists for the application</summary>
        [global::Bond.Id(34), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCreateTab {
            get { return _hotKeyCreateTab; }
            set {
                if (string.Equals(_hotKeyCreateTab, value)) return;
                _hotKeyCreateTab = value;
                OnPropertyChanged("HotKeyCreateTab");
            }
        }

        bool _showCreateTabButton;
        ///<summary>Show the button to create a new group</summary>
        [global::Bond.Id(35)]
        public bool ShowCreateTabButton {
            get { return _showCreateTabButton; }
            set {
                if (_showCreateTabButton == value) return;
                _showCreateTabButton = value;
                OnPropertyChanged("ShowCreateTabButton");
            }
        }

        bool _hideCreateTabButtonForHeterogeneousGroups;
        ///<summary>Hide the new group button for heterogeneous groups</summary>
        [global::Bond.Id(36)]
        public bool HideCreateTabButtonForHeterogeneousGroups {
            get { return _hideCreateTabButtonForHeterogeneousGroups; }
            set {
                if (_hideCreateTabButtonForHeterogeneousGroups == value) return;
                _hideCreateTabButtonForHeterogeneousGroups = value;
                OnPropertyChanged("HideCreateTabButtonForHeterogeneousGroups");
            }
        }

        bool _hideCreateTabButtonForSingleTabs;
        ///<summary>Hide the new group button for groups with a single tab</summary>
        [global::Bond.Id(37)]
        public bool HideCreateTabButtonForSingleTabs {
            get { return _hideCreateTabButtonForSingleTabs; }
            set {
                if (_hideCreateTabButtonForSingleTabs == value) return;
                _hideCreateTabButtonForSingleTabs = value;
                OnPropertyChanged("HideCreateTabButtonForSingleTabs");
            }
        }

        bool _showCloseTabButton;
        ///<summary>Show a button to close the selected tab</summary>
        [global::Bond.Id(38)]
        public bool ShowCloseTabButton {
            get { return _showCloseTabButton; }
            set {
                if (_showCloseTabButton == value) return;
                _showCloseTabButton = value;
                OnPropertyChanged("ShowCloseTabButton");
            }
        }

        bool _showTabPreviews;
        ///<summary>Show window previews in tooltips instead of application icons</summary>
        [global::Bond.Id(39)]
        public bool ShowTabPreviews {
            get { return _showTabPreviews; }
            set {
                if (_showTabPreviews == value) return;
                _showTabPreviews = value;
                OnPropertyChanged("ShowTabPreviews");
            }
        }

        string _hotKeyUngroupCurrentTab;
        ///<summary>Destroy the selected tab</summary>
        [global::Bond.Id(40), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyUngroupCurrentTab {
            get { return _hotKeyUngroupCurrentTab; }
            set {
                if (string.Equals(_hotKeyUngroupCurrentTab, value)) return;
                _hotKeyUngroupCurrentTab = value;
                OnPropertyChanged("HotKeyUngroupCurrentTab");
            }
        }

        string _hotKeyUngroupTabs;
        ///<summary>Destroy all tabs, leaving them hidden but grouped</summary>
        [global::Bond.Id(41), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyUngroupTabs {
            get { return _hotKeyUngroupTabs; }
            set {
                if (string.Equals(_hotKeyUngroupTabs, value)) return;
                _hotKeyUngroupTabs = value;
                OnPropertyChanged("HotKeyUngroupTabs");
            }
        }

        string _hotKeyExtractCurrentApplication;
        ///<summary>Move the application from the current group to a new group</summary>
        [global::Bond.Id(42), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyExtractCurrentApplication {
            get { return _hotKeyExtractCurrentApplication; }
            set {
                if (string.Equals(_hotKeyExtractCurrentApplication, value)) return;
                _hotKeyExtractCurrentApplication = value;
                OnPropertyChanged("HotKeyExtractCurrentApplication");
            }
        }

        string _hotKeySplitByApplications;
        ///<summary>Move all other applications to separate groups</summary>
        [global::Bond.Id(43), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySplitByApplications {
            get { return _hotKeySplitByApplications; }
            set {
                if (string.Equals(_hotKeySplitByApplications, value)) return;
                _hotKeySplitByApplications = value;
                OnPropertyChanged("HotKeySplitByApplications");
            }
        }

        string _hotKeyAddUngroupedByApplication;
        ///<summary>Create a new group with ungrouped windows (hidden groups)</summary>
        [global::Bond.Id(44), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyAddUngroupedByApplication {
            get { return _hotKeyAddUngroupedByApplication; }
            set {
                if (string.Equals(_hotKeyAddUngroupedByApplication, value)) return;
                _hotKeyAddUngroupedByApplication = value;
                OnPropertyChanged("HotKeyAddUngroupedByApplication");
            }
        }

        string _hotKeyAddAllByApplication;
        ///<summary>Move all windows with the same application to the current group</summary>
        [global::Bond.Id(45), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyAddAllByApplication {
            get { return _hotKeyAddAllByApplication; }
            set {
                if (string.Equals(_hotKeyAddAllByApplication, value)) return;
                _hotKeyAddAllByApplication = value;
                OnPropertyChanged("HotKeyAddAllByApplication");
            }
        }

        string _hotKeyCloseCurrentApplication;
        ///<summary>Close all windows of the selected tab's application</summary>
        [global::Bond.Id(46), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyCloseCurrentApplication {
            get { return _hotKeyCloseCurrentApplication; }
            set {
                if (string.Equals(_hotKeyCloseCurrentApplication, value)) return;
                _hotKeyCloseCurrentApplication = value;
                OnPropertyChanged("HotKeyCloseCurrentApplication");
            }
        }

        ObservableCollection<Group> _groups;
        ///<summary>Initial Groups</summary>
        [global::Bond.Id(47)]
        public ObservableCollection<Group> Groups {
            get { return _groups; }
            set {
                if (object.ReferenceEquals(_groups, value)) return;
                _groups = value;
                OnPropertyChanged("Groups");
            }
        }

        ObservableCollection<WindowFilter> _whitelist;
        ///<summary>Windows matching these filters will always be managed by Evtanix.TabbedWindowManager</summary>
        [global::Bond.Id(48)]
        public ObservableCollection<WindowFilter> Whitelist {
            get { return _whitelist; }
            set {
                if (object.ReferenceEquals(_whitelist, value)) return;
                _whitelist = value;
                OnPropertyChanged("Whitelist");
            }
        }

        ObservableCollection<WindowFilter> _blacklist;
        ///<summary>Windows matching these filters will not be managed by Evtanix.TabbedWindowManager</summary>
        [global::Bond.Id(49)]
        public ObservableCollection<WindowFilter> Blacklist {
            get { return _blacklist; }
            set {
                if (object.ReferenceEquals(_blacklist, value)) return;
                _blacklist = value;
                OnPropertyChanged("Blacklist");
            }
        }

        string _hotKeyMoveToDefaultPosition;
        ///<summary>Move the current group back to its configured position and size</summary>
        [global::Bond.Id(50), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveToDefaultPosition {
            get { return _hotKeyMoveToDefaultPosition; }
            set {
                if (string.Equals(_hotKeyMoveToDefaultPosition, value)) return;
                _hotKeyMoveToDefaultPosition = value;
                OnPropertyChanged("HotKeyMoveToDefaultPosition");
            }
        }

        string _hotKeyMoveAllToDefaultPosition;
        ///<summary>Move all group back to their configured positions and sizes</summary>
        [global::Bond.Id(51), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeyMoveAllToDefaultPosition {
            get { return _hotKeyMoveAllToDefaultPosition; }
            set {
                if (string.Equals(_hotKeyMoveAllToDefaultPosition, value)) return;
                _hotKeyMoveAllToDefaultPosition = value;
                OnPropertyChanged("HotKeyMoveAllToDefaultPosition");
            }
        }

        string _hotKeySortByNothing;
        ///<summary>Sort tabs in original order</summary>
        [global::Bond.Id(52), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByNothing {
            get { return _hotKeySortByNothing; }
            set {
                if (string.Equals(_hotKeySortByNothing, value)) return;
                _hotKeySortByNothing = value;
                OnPropertyChanged("HotKeySortByNothing");
            }
        }

        string _hotKeySortByCreationTime;
        ///<summary>Sort tabs by creation time</summary>
        [global::Bond.Id(53), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByCreationTime {
            get { return _hotKeySortByCreationTime; }
            set {
                if (string.Equals(_hotKeySortByCreationTime, value)) return;
                _hotKeySortByCreationTime = value;
                OnPropertyChanged("HotKeySortByCreationTime");
            }
        }

        string _hotKeySortByGroupingTime;
        ///<summary>Sort tabs by grouping time</summary>
        [global::Bond.Id(54), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByGroupingTime {
            get { return _hotKeySortByGroupingTime; }
            set {
                if (string.Equals(_hotKeySortByGroupingTime, value)) return;
                _hotKeySortByGroupingTime = value;
                OnPropertyChanged("HotKeySortByGroupingTime");
            }
        }

        string _hotKeySortByProcessName;
        ///<summary>Sort tabs by process name</summary>
        [global::Bond.Id(55), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByProcessName {
            get { return _hotKeySortByProcessName; }
            set {
                if (string.Equals(_hotKeySortByProcessName, value)) return;
                _hotKeySortByProcessName = value;
                OnPropertyChanged("HotKeySortByProcessName");
            }
        }

        string _hotKeySortByTitle;
        ///<summary>Sort tabs by title</summary>
        [global::Bond.Id(56), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByTitle {
            get { return _hotKeySortByTitle; }
            set {
                if (string.Equals(_hotKeySortByTitle, value)) return;
                _hotKeySortByTitle = value;
                OnPropertyChanged("HotKeySortByTitle");
            }
        }

        string _hotKeySortByFilter;
        ///<summary>Sort tabs by filter</summary>
        [global::Bond.Id(57), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortByFilter {
            get { return _hotKeySortByFilter; }
            set {
                if (string.Equals(_hotKeySortByFilter, value)) return;
                _hotKeySortByFilter = value;
                OnPropertyChanged("HotKeySortByFilter");
            }
        }

        string _hotKeySortAscending;
        ///<summary>Sort tabs in ascending order</summary>
        [global::Bond.Id(58), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortAscending {
            get { return _hotKeySortAscending; }
            set {
                if (string.Equals(_hotKeySortAscending, value)) return;
                _hotKeySortAscending = value;
                OnPropertyChanged("HotKeySortAscending");
            }
        }

        string _hotKeySortDescending;
        ///<summary>Sort tabs in descending order</summary>
        [global::Bond.Id(59), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string HotKeySortDescending {
            get { return _hotKeySortDescending; }
            set {
                if (string.Equals(_hotKeySortDescending, value)) return;
                _hotKeySortDescending = value;
                OnPropertyChanged("HotKeySortDescending");
            }
        }

        uint _customInactiveTabColor;
        ///<summary>Color of inactive tabs</summary>
        [global::Bond.Id(60)]
        public uint CustomInactiveTabColor {
            get { return _customInactiveTabColor; }
            set {
                if (_customInactiveTabColor == value) return;
                _customInactiveTabColor = value;
                OnPropertyChanged("CustomInactiveTabColor");
            }
        }

        bool _autoFlipObstructedTabs;
        ///<summary>Automatically show tabs if a group is partially obstructed by flipped tabs</summary>
        [global::Bond.Id(70)]
        public bool AutoFlipObstructedTabs {
            get { return _autoFlipObstructedTabs; }
            set {
                if (_autoFlipObstructedTabs == value) return;
                _autoFlipObstructedTabs = value;
                OnPropertyChanged("AutoFlipObstructedTabs");
            }
        }

        ///<summary>Event invoked when a field value changes</summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        ///<summary>Assign property value to field and fire notification</summary>
        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
