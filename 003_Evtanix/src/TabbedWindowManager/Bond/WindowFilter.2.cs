namespace Evtanix.TabbedWindowManager.Bond
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using global::Bond;
    using global::Bond.Tag;
    using Evtanix.TabbedWindowManager.Gui;

    /// <summary>
    /// Represents a filter to match one or more windows.
    /// </summary>
    [GeneratedCode("gbc", "0.4.0.1")]
    [Schema]
    public class WindowFilter : IDataErrorInfo, INotifyPropertyChanged
    {
        private List<string> forbiddenNames;
        private string name;
        private bool isEnabled;
        private string processName;
        private string cmdLine;
        private MatchType cmdLineMatchType;
        private string title;
        private MatchType titleMatchType;
        private string className;
        private MatchType classNameMatchType;
        private MatchType processNameMatchType;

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

                if (propertyName == string.Empty || propertyName == "ProcessName")
                {
                    if (this.ProcessName.Length > 255)
                    {
                        return "Process name too long";
                    }

                    if (this.ProcessNameMatchType == MatchType.MatchesRegex || this.ProcessNameMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(this.ProcessName) && !AppUtils.IsValidRegex(this.ProcessName))
                        {
                            return "Invalid regex";
                        }
                    }
                }

                if (propertyName == string.Empty || propertyName == "CmdLine")
                {
                    if (this.CmdLine.Length > 1000)
                    {
                        return "Arguments too long";
                    }

                    if (this.CmdLineMatchType == MatchType.MatchesRegex || this.CmdLineMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(this.CmdLine) && !AppUtils.IsValidRegex(this.CmdLine))
                        {
                            return "Invalid regex";
                        }
                    }
                }

                if (propertyName == string.Empty || propertyName == "Title")
                {
                    if (this.Title.Length > 1000)
                    {
                        return "Window title too long";
                    }

                    if (this.TitleMatchType == MatchType.MatchesRegex || this.TitleMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(this.Title) && !AppUtils.IsValidRegex(this.Title))
                        {
                            return "Invalid regex";
                        }
                    }
                }

                if (propertyName == string.Empty || propertyName == "ClassName")
                {
                    if (this.ClassName.Length > 1000)
                    {
                        return "Class name too long";
                    }

                    if (this.ClassNameMatchType == MatchType.MatchesRegex || this.ClassNameMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(this.ClassName) && !AppUtils.IsValidRegex(this.ClassName))
                        {
                            return "Invalid regex";
                        }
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
        /// Name of the window filter.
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
        /// Whether the window filter is enabled.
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
        /// Process name to match the window.
        /// </summary>
        /// <remarks>
        /// Field number: 3
        /// </remarks>
        [Id(3), global::Bond.Type(typeof(wstring))]
        public string ProcessName
        {
            get
            {
                return this.processName;
            }
            
            set
            {
                if (string.Equals(this.processName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.processName = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ProcessName");
            }
        }
        
        /// <summary>
        /// Command-line to match the window.
        /// </summary>
        /// <remarks>
        /// Field number: 4
        /// </remarks>
        [Id(4), global::Bond.Type(typeof(wstring))]
        public string CmdLine
        {
            get
            {
                return this.cmdLine;
            }
            
            set
            {
                if (string.Equals(this.cmdLine, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.cmdLine = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("CmdLine");
            }
        }
        
        /// <summary>
        /// Match type for command-line arguments.
        /// </summary>
        /// <remarks>
        /// Field number: 5
        /// </remarks>
        [Id(5)]
        public MatchType CmdLineMatchType
        {
            get
            {
                return this.cmdLineMatchType;
            }
            
            set
            {
                if (this.cmdLineMatchType == value)
                {
                    return;
                }

                this.cmdLineMatchType = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("CmdLineMatchType");
            }
        }
        
        /// <summary>
        /// Window title to match.
        /// </summary>
        /// <remarks>
        /// Field number: 6
        /// </remarks>
        [Id(6), global::Bond.Type(typeof(wstring))]
        public string Title
        {
            get
            {
                return this.title;
            }
            
            set
            {
                if (string.Equals(this.title, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.title = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("Title");
            }
        }
        
        /// <summary>
        /// Match type for window title.
        /// </summary>
        /// <remarks>
        /// Field number: 7
        /// </remarks>
        [Id(7)]
        public MatchType TitleMatchType
        {
            get
            {
                return this.titleMatchType;
            }
            
            set
            {
                if (this.titleMatchType == value)
                {
                    return;
                }

                this.titleMatchType = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("TitleMatchType");
            }
        }
        
        /// <summary>
        /// Window class name to match.
        /// </summary>
        /// <remarks>
        /// Field number: 8
        /// </remarks>
        [Id(8), global::Bond.Type(typeof(wstring))]
        public string ClassName
        {
            get
            {
                return this.className;
            }
            
            set
            {
                if (string.Equals(this.className, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.className = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ClassName");
            }
        }
        
        /// <summary>
        /// Match type for window class name.
        /// </summary>
        /// <remarks>
        /// Field number: 9
        /// </remarks>
        [Id(9)]
        public MatchType ClassNameMatchType
        {
            get
            {
                return this.classNameMatchType;
            }
            
            set
            {
                if (this.classNameMatchType == value)
                {
                    return;
                }

                this.classNameMatchType = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ClassNameMatchType");
            }
        }
        
        /// <summary>
        /// Match type for process name.
        /// </summary>
        /// <remarks>
        /// Field number: 10
        /// </remarks>
        [Id(10)]
        public MatchType ProcessNameMatchType
        {
            get
            {
                return this.processNameMatchType;
            }
            
            set
            {
                if (this.processNameMatchType == value)
                {
                    return;
                }

                this.processNameMatchType = value;
                this.OnPropertyChanged("Item");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ProcessNameMatchType");
            }
        }

        public WindowFilter()
            : this("Evtanix.TabbedWindowManager.Bond.WindowFilter", "WindowFilter")
        {}

        protected WindowFilter(string fullName, string name)
        {
            this.Name = "";
            this.IsEnabled = true;
            this.ProcessName = "";
            this.CmdLine = "";
            this.CmdLineMatchType = MatchType.Equals;
            this.Title = "";
            this.TitleMatchType = MatchType.Equals;
            this.ClassName = "";
            this.ClassNameMatchType = MatchType.Equals;
            this.ProcessNameMatchType = MatchType.Equals;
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
