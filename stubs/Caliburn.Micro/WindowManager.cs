// Stand-in for the WPF part of Caliburn.Micro (the package "Caliburn.Micro", which no registry here
// serves). This file holds the window manager: it shows a model's located and bound view as a
// window or a modal dialog, activates the model before and deactivates (closes) it after, and asks
// the model's IGuardClose before the window closes.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        /// <summary>
        /// Shows the model's view as a modal dialog and returns its DialogResult once it closes.
        /// Each setting sets the window's property of the same name.
        /// </summary>
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        /// <summary>
        /// Shows the model's view as a window and returns at once.
        /// </summary>
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        /// <summary>
        /// The windows shown by ShowDialog and not yet closed: only those take a DialogResult.
        /// </summary>
        internal static readonly HashSet<Window> Dialogs = new HashSet<Window>();

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, true, context, settings);
            Activate(rootModel);
            return window.ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, false, context, settings);
            // A window shown while no main window is open becomes the main window, so the root
            // view is the main window even after a dialog was shown first.
            var application = Application.Current;
            if (application != null && application.MainWindow?.IsVisible != true)
            {
                application.MainWindow = window;
            }
            Activate(rootModel);
            window.Show();
        }

        private static void Activate(object rootModel)
        {
            // A screen's activation finishes synchronously on the UI thread; an unfinished one is
            // left to run, since waiting here would block the dispatcher that it needs.
            var activation = ScreenExtensions.TryActivateAsync(rootModel);
            if (activation.IsCompleted)
            {
                activation.GetAwaiter().GetResult();
            }
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewModelBinder.CreateView(rootModel, context);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, DataContext = rootModel };
            if (isDialog)
            {
                Dialogs.Add(window);
                window.Owner = InferOwner(window);
            }
            if (string.IsNullOrEmpty(window.Title) && rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty))
            {
                window.SetBinding(Window.TitleProperty, nameof(IHaveDisplayName.DisplayName));
            }
            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }

            var closeConfirmed = false;
            window.Closing += async (sender, e) =>
            {
                if (closeConfirmed || !(rootModel is IGuardClose guard))
                {
                    return;
                }
                var canClose = guard.CanCloseAsync(CancellationToken.None);
                if (canClose.IsCompleted)
                {
                    e.Cancel = !canClose.GetAwaiter().GetResult();
                    return;
                }
                // The window stays open while the model decides, then closes with the dialog
                // result that it was closing with.
                e.Cancel = true;
                var dialogResult = window.DialogResult;
                if (!await canClose)
                {
                    return;
                }
                closeConfirmed = true;
                if (dialogResult != null && window.DialogResult != dialogResult)
                {
                    window.DialogResult = dialogResult;
                }
                else
                {
                    window.Close();
                }
            };
            window.Closed += (sender, e) =>
            {
                Dialogs.Remove(window);
                _ = ScreenExtensions.TryDeactivateAsync(rootModel, true);
            };
            return window;
        }

        /// <summary>
        /// A dialog's owner is the application's active window, else its open main window.
        /// </summary>
        private static Window InferOwner(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive && x != window);
            var main = application.MainWindow;
            return active ?? (main != window && main?.IsVisible == true ? main : null);
        }
    }
}
