// Stand-in for the WPF part of Caliburn.Micro (the package "Caliburn.Micro", which no registry here
// serves; its core, Caliburn.Micro.Core 5, is served and used). This file holds the bootstrapper and
// the platform provider that Core's Screen, IoC and Execute call into: work runs on the WPF
// dispatcher, a view's first Loaded and next LayoutUpdated reach the model, and a screen's
// TryCloseAsync closes its window, setting DialogResult when the window is a dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Base of an application's bootstrapper: Initialize sets up IoC and the platform provider,
    /// runs Configure, and with useApplication hooks the WPF Application's startup, exit and
    /// unhandled-exception events to the overridable handlers.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        /// <summary>
        /// The application this bootstrapper is tied to (Application.Current at Initialize).
        /// </summary>
        protected Application Application { get; set; }

        public void Initialize()
        {
            PlatformProvider.Current = new DispatcherPlatformProvider(Dispatcher.CurrentDispatcher);
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            if (_useApplication)
            {
                Application = Application.Current;
                Application.Startup += OnStartup;
                Application.Exit += OnExit;
                Application.DispatcherUnhandledException += OnUnhandledException;
            }

            Configure();
        }

        protected virtual void Configure()
        {
        }

        protected abstract object GetInstance(Type serviceType, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type serviceType);

        protected abstract void BuildUp(object instance);

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Shows the view of the container's TViewModel as the application's main window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null));
        }
    }

    /// <summary>
    /// The platform provider that Core's Screen, PropertyChangedBase and Execute use.
    /// </summary>
    internal sealed class DispatcherPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherPlatformProvider(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            return _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Views are attached as they are located, never as generated wrappers.
        /// </summary>
        public object GetFirstNonGeneratedView(object view)
        {
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }
            EventHandler layoutUpdated = null;
            layoutUpdated = (sender, e) =>
            {
                element.LayoutUpdated -= layoutUpdated;
                handler(element);
            };
            element.LayoutUpdated += layoutUpdated;
        }

        /// <summary>
        /// Closes each window among the model's views: a view that is a window, or whose logical
        /// parent is the window that WindowManager wrapped around it. A dialog gets the result as
        /// its DialogResult, which closes it and becomes ShowDialog's return value.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken =>
            {
                // A copy, because closing deactivates the model, which may clear its views.
                foreach (var view in views.ToList())
                {
                    var window = view as Window ?? (view as FrameworkElement)?.Parent as Window;
                    if (window == null)
                    {
                        continue;
                    }
                    if (dialogResult != null && WindowManager.Dialogs.Contains(window))
                    {
                        window.DialogResult = dialogResult;
                    }
                    else
                    {
                        window.Close();
                    }
                }
                return Task.CompletedTask;
            };
        }
    }
}
