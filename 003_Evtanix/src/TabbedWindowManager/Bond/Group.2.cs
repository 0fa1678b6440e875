namespace Evtanix.TabbedWindowManager.Bond
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using global::Bond;
    using global::Bond.Tag;

    /// <summary>
    /// Represents a group of windows.
    /// </summary>
    [GeneratedCode("gbc", "0.4.0.1")]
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
            get
            {
                return this.forbiddenNames;
            }

            set
            {
                if (this.forbiddenNames == value)
                {
                    return;
                }

                this.forbiddenNames = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ForbiddenNames");
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                propertyName = propertyName ?? string.Empty;
                if (propertyName == string.Empty || propertyName == "Name")
                {
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        return "Name must not be empty";
                    }

                    if (this.Name != this.Name.Trim())
                    {
                        return "Invalid Name";
                    }

                    if (this.Name.Length > 100)
                    {
                        return "Name too long";
                    }

                    if (this.ForbiddenNames != null && this.ForbiddenNames.Contains(this.Name))
                    {
                        return "Name already in use";
                    }
                }

                if (propertyName == string.Empty || propertyName == "WindowFilters")
                {
                    if (this.WindowFilters == null || this.WindowFilters.Count == 0)
                    {
                        return "There must be at least one inclusion rule";
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the error message for this object.
        /// </summary>
        public string Error
        {
            get
            {
                return this[string.Empty];
            }
        }
        
        /// <summary>
        /// Name of the group.
        /// </summary>
        /// <remarks>
        /// Field number: 1
        /// </remarks>
        [Id(1), global::Bond.Type(typeof(wstring))]
        public string Name
        {
            get
            {
                return this.name;
            }
            
            set
            {
                if (string.Equals(this.name, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.name = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("Name");
            }
        }
        
        /// <summary>
        /// Whether the group is enabled.
        /// </summary>
        /// <remarks>
        /// Field number: 2
        /// </remarks>
        [Id(2)]
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            
            set
            {
                if (this.isEnabled == value)
                {
                    return;
                }

                this.isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }
        
        /// <summary>
        /// Whether to set the group position.
        /// </summary>
        /// <remarks>
        /// Field number: 3
        /// </remarks>
        [Id(3)]
        public bool SetPosition
        {
            get
            {
                return this.setPosition;
            }
            
            set
            {
                if (this.setPosition == value)
                {
                    return;
                }

                this.setPosition = value;
                this.OnPropertyChanged("SetPosition");
            }
        }
        
        /// <summary>
        /// Group windows state.
        /// </summary>
        /// <remarks>
        /// Field number: 4
        /// </remarks>
        [Id(4)]
        public WindowState WindowState
        {
            get
            {
                return this.windowState;
            }
            
            set
            {
                if (this.windowState == value)
                {
                    return;
                }

                this.windowState = value;
                this.OnPropertyChanged("WindowState");
            }
        }
        
        /// <summary>
        /// Group position left.
        /// </summary>
        /// <remarks>
        /// Field number: 5
        /// </remarks>
        [Id(5)]
        public int X
        {
            get
            {
                return this.x;
            }
            
            set
            {
                if (this.x == value)
                {
                    return;
                }

                this.x = value;
                this.OnPropertyChanged("X");
            }
        }
        
        /// <summary>
        /// Group position top.
        /// </summary>
        /// <remarks>
        /// Field number: 6
        /// </remarks>
        [Id(6)]
        public int Y
        {
            get
            {
                return this.y;
            }
            
            set
            {
                if (this.y == value)
                {
                    return;
                }

                this.y = value;
                this.OnPropertyChanged("Y");
            }
        }
        
        /// <summary>
        /// Width of the group.
        /// </summary>
        /// <remarks>
        /// Field number: 7
        /// </remarks>
        [Id(7)]
        public uint Width
        {
            get
            {
                return this.width;
            }
            
            set
            {
                if (this.width == value)
                {
                    return;
                }

                this.width = value;
                this.OnPropertyChanged("Width");
            }
        }
        
        /// <summary>
        /// Height of the group.
        /// </summary>
        /// <remarks>
        /// Field number: 8
        /// </remarks>
        [Id(8)]
        public uint Height
        {
            get
            {
                return this.height;
            }
            
            set
            {
                if (this.height == value)
                {
                    return;
                }

                this.height = value;
                this.OnPropertyChanged("Height");
            }
        }
        
        /// <summary>
        /// List of filters to match windows.
        /// </summary>
        /// <remarks>
        /// Field number: 9
        /// </remarks>
        [Id(9)]
        public ObservableCollection<WindowFilter> WindowFilters
        {
            get
            {
                return this.windowFilters;
            }
            
            set
            {
                if (this.windowFilters == value)
                {
                    return;
                }

                this.windowFilters = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("WindowFilters");
            }
        }
        
        /// <summary>
        /// Criteria by which to sort the windows.
        /// </summary>
        /// <remarks>
        /// Field number: 10
        /// </remarks>
        [Id(10)]
        public SortBy SortBy
        {
            get
            {
                return this.sortBy;
            }
            
            set
            {
                if (this.sortBy == value)
                {
                    return;
                }

                this.sortBy = value;
                this.OnPropertyChanged("SortBy");
            }
        }
        
        /// <summary>
        /// Whether to sort by descending order.
        /// </summary>
        /// <remarks>
        /// Field number: 11
        /// </remarks>
        [Id(11)]
        public bool SortDescending
        {
            get
            {
                return this.sortDescending;
            }
            
            set
            {
                if (this.sortDescending == value)
                {
                    return;
                }

                this.sortDescending = value;
                this.OnPropertyChanged("SortDescending");
            }
        }

        public Group()
            : this("Evtanix.TabbedWindowManager.Bond.Group", "Group")
        {}

        protected Group(string fullName, string name)
        {
            this.Name = "";
            this.IsEnabled = true;
            this.SetPosition = false;
            this.WindowState = WindowState.Normal;
            this.Width = 300;
            this.Height = 300;
            this.WindowFilters = new ObservableCollection<WindowFilter>();
            this.SortBy = SortBy.Filter;
            this.SortDescending = false;
        }

        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
