using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Bond;
using Evtanix.TabbedWindowManager.Gui;

namespace Evtanix.TabbedWindowManager.Bond
{
    [Schema]
    [GeneratedCode("gbc", "0.12.1.0")]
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
                if (propertyName == string.Empty || propertyName == "ProcessName")
                {
                    if (ProcessName.Length > 255)
                        return "Process name too long";
                    if (ProcessNameMatchType == MatchType.MatchesRegex || ProcessNameMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(ProcessName) && !AppUtils.IsValidRegex(ProcessName))
                            return "Invalid regex";
                    }
                }
                if (propertyName == string.Empty || propertyName == "CmdLine")
                {
                    if (CmdLine.Length > 1000)
                        return "Arguments too long";
                    if (CmdLineMatchType == MatchType.MatchesRegex || CmdLineMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(CmdLine) && !AppUtils.IsValidRegex(CmdLine))
                            return "Invalid regex";
                    }
                }
                if (propertyName == string.Empty || propertyName == "Title")
                {
                    if (Title.Length > 1000)
                        return "Window title too long";
                    if (TitleMatchType == MatchType.MatchesRegex || TitleMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(Title) && !AppUtils.IsValidRegex(Title))
                            return "Invalid regex";
                    }
                }
                if (propertyName == string.Empty || propertyName == "ClassName")
                {
                    if (ClassName.Length > 1000)
                        return "Class name too long";
                    if (ClassNameMatchType == MatchType.MatchesRegex || ClassNameMatchType == MatchType.DoesNotMatchRegex)
                    {
                        if (!string.IsNullOrEmpty(ClassName) && !AppUtils.IsValidRegex(ClassName))
                            return "Invalid regex";
                    }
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

        [Id(3), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string ProcessName
        {
            get { return processName; }
            set
            {
                if (string.Equals(processName, value, StringComparison.Ordinal))
                {
                    return;
                }

                processName = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("ProcessName");
            }
        }

        [Id(4), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string CmdLine
        {
            get { return cmdLine; }
            set
            {
                if (string.Equals(cmdLine, value, StringComparison.Ordinal))
                {
                    return;
                }

                cmdLine = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("CmdLine");
            }
        }

        [Id(5)]
        public MatchType CmdLineMatchType
        {
            get { return cmdLineMatchType; }
            set
            {
                if (cmdLineMatchType == value)
                {
                    return;
                }

                cmdLineMatchType = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("CmdLineMatchType");
            }
        }

        [Id(6), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("Title");
            }
        }

        [Id(7)]
        public MatchType TitleMatchType
        {
            get { return titleMatchType; }
            set
            {
                if (titleMatchType == value)
                {
                    return;
                }

                titleMatchType = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("TitleMatchType");
            }
        }

        [Id(8), global::Bond.Type(typeof(global::Bond.Tag.wstring))]
        public string ClassName
        {
            get { return className; }
            set
            {
                if (string.Equals(className, value, StringComparison.Ordinal))
                {
                    return;
                }

                className = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("ClassName");
            }
        }

        [Id(9)]
        public MatchType ClassNameMatchType
        {
            get { return classNameMatchType; }
            set
            {
                if (classNameMatchType == value)
                {
                    return;
                }

                classNameMatchType = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("ClassNameMatchType");
            }
        }

        [Id(10)]
        public MatchType ProcessNameMatchType
        {
            get { return processNameMatchType; }
            set
            {
                if (processNameMatchType == value)
                {
                    return;
                }

                processNameMatchType = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("Error");
                OnPropertyChanged("ProcessNameMatchType");
            }
        }

        public WindowFilter()
            : this("Evtanix.TabbedWindowManager.Bond.WindowFilter", "WindowFilter")
        {
        }

        protected WindowFilter(string fullName, string name)
        {
            Name = "";
            IsEnabled = true;
            ProcessName = "";
            CmdLine = "";
            CmdLineMatchType = MatchType.Equals;
            Title = "";
            TitleMatchType = MatchType.Equals;
            ClassName = "";
            ClassNameMatchType = MatchType.Equals;
            ProcessNameMatchType = MatchType.Equals;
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
