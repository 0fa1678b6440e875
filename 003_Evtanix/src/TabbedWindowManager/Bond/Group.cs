using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Bond;

namespace Evtanix.TabbedWindowManager.Bond
{
    [GeneratedCode("gbc", "0.12.1.0")]
    [Schema]
    public class Group : IDataErrorInfo, INotifyPropertyChanged
    {
        private List<string> forbiddenNames;
        private string name;
        private bool isEnabled;
        private bool setPosition;
        private WindowState windowState;
        private int x;
        private int y;
        private uint width;
        private uint height;
        private ObservableCollection<WindowFilter> windowFilters;
        private SortBy sortBy;
        private bool sortDescending;

        public List<string> ForbiddenNames
        {
            get { return forbiddenNames; }
            set
            {
                if (value == forbiddenNames)
                {
                    return;
                }

                forbiddenNames = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("ForbiddenNames");
            }
        }

        public string this[string propertyName]
        {
            get
            {
                propertyName = propertyName ?? string.Empty;
                if (propertyName == string.Empty || propertyName == "Name")
                {
                    if (string.IsNullOrEmpty(Name))
                        return "Name must not be empty";
                    if (Name != Name.Trim())
                        return "Invalid Name";
                    if (Name.Length > 100)
                        return "Name too long";
                    if (ForbiddenNames != null && ForbiddenNames.Contains(Name))
                        return "Name already in use";
                }
                if (propertyName == string.Empty || propertyName == "WindowFilters")
                {
                    if (WindowFilters == null || WindowFilters.Count == 0)
                        return "There must be at least one inclusion rule";
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                return this[string.Empty];
            }
        }

        [Id(1), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("Name");
            }
        }

        [Id(2)]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }

                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        [Id(3)]
        public bool SetPosition
        {
            get { return setPosition; }
            set
            {
                if (setPosition == value)
                {
                    return;
                }

                setPosition = value;
                OnPropertyChanged("SetPosition");
            }
        }

        [Id(4)]
        public WindowState WindowState
        {
            get { return windowState; }
            set
            {
                if (windowState == value)
                {
                    return;
                }

                windowState = value;
                OnPropertyChanged("WindowState");
            }
        }

        [Id(5)]
        public int X
        {
            get { return x; }
            set
            {
                if (x == value)
                {
                    return;
                }

                x = value;
                OnPropertyChanged("X");
            }
        }

        [Id(6)]
        public int Y
        {
            get { return y; }
            set
            {
                if (y == value)
                {
                    return;
                }

                y = value;
                OnPropertyChanged("Y");
            }
        }

        [Id(7)]
        public uint Width
        {
            get { return width; }
            set
            {
                if (width == value)
                {
                    return;
                }

                width = value;
                OnPropertyChanged("Width");
            }
        }

        [Id(8)]
        public uint Height
        {
            get { return height; }
            set
            {
                if (height == value)
                {
                    return;
                }

                height = value;
                OnPropertyChanged("Height");
            }
        }

        [Id(9)]
        public ObservableCollection<WindowFilter> WindowFilters
        {
            get { return windowFilters; }
            set
            {
                if (value == windowFilters)
                {
                    return;
                }

                windowFilters = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("WindowFilters");
            }
        }

        [Id(10)]
        public SortBy SortBy
        {
            get { return sortBy; }
            set
            {
                if (sortBy == value)
                {
                    return;
                }

                sortBy = value;
                OnPropertyChanged("SortBy");
            }
        }

        [Id(11)]
        public bool SortDescending
        {
            get { return sortDescending; }
            set
            {
                if (sortDescending == value)
                {
                    return;
                }

                sortDescending = value;
                OnPropertyChanged("SortDescending");
            }
        }

        public Group()
            : this("Evtanix.TabbedWindowManager.Bond.Group", "Group")
        {
        }

        protected Group(string fullName, string name)
        {
            Name = "";
            IsEnabled = true;
            SetPosition = false;
            WindowState = WindowState.Normal;
            Width = 300;
            Height = 300;
            WindowFilters = new ObservableCollection<WindowFilter>();
            SortBy = SortBy.Filter;
            SortDescending = false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
