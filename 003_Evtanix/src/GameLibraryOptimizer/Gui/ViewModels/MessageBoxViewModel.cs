/*
 * Backs a message-box dialog: the constructor maps a WPF MessageBoxButton choice onto Can* flags
 * that enable the matching buttons, and stores the text, caption, icon and a starting result.
 * Every property raises change notification only when its value really changes. Each button method
 * records its MessageBoxResult and then asks Caliburn to close the screen with a dialog result
 * that the window manager hands back to the caller. Read MessageBoxResult after the dialog returns
 * to learn the exact button; a window closed any other way keeps the result passed to the
 * constructor.
 */
using System;
using System.Windows;
using Evtanix.GameLibraryOptimizer.Gui.Models;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;

namespace Evtanix.GameLibraryOptimizer.Gui.ViewModels
{
    class MessageBoxViewModel : Screen
    {
        /// <summary>
        /// Caption defaults to "Error", the button set to OK and the result to None, so a caller
        /// passing only Text gets an OK-only error box.
        /// </summary>
        public MessageBoxViewModel(string Text, string Caption = "Error", MessageBoxButton MessageBoxButton = MessageBoxButton.OK,
            MessageBoxImage MessageBoxImage = MessageBoxImage.None, MessageBoxResult MessageBoxResult = MessageBoxResult.None)
        {
            this.Text = Text;
            this.Caption = Caption;
            // Example: OKCancel sets CanOk and CanCancel and leaves CanYes and CanNo false, so
            // only two buttons are enabled. Any value not listed here leaves every Can flag false
            // and no button usable.
            switch (MessageBoxButton)
            {
                case MessageBoxButton.OK:
                    CanOk = true;
                    break;
                case MessageBoxButton.OKCancel:
                    CanOk = CanCancel = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    CanYes = CanNo = CanCancel = true;
                    break;
                case MessageBoxButton.YesNo:
                    CanYes = CanNo = true;
                    // Only YesNo hides the close button, which leaves Yes and No as the user's
                    // ways to answer.
                    HideCloseButton = true;
                    break;
                default:
                    break;
            }
            this.MessageBoxImage = MessageBoxImage;
            this.MessageBoxResult = MessageBoxResult;
        }

        /// <summary>
        /// Backing field for Width, which stays 350 until a caller sets another value.
        /// </summary>
        int width = 350;

        public string Text
        {
            get { return text; }
            set
            {
                // The comparison is ordinal, so strings that differ only in case count as a change
                // and raise a notification.
                if (string.Equals(text, value, StringComparison.Ordinal))
                    return;
                text = value;
                NotifyOfPropertyChange("Text");
            }
        }
        private string text;

        public string Caption
        {
            get { return caption; }
            set
            {
                if (string.Equals(caption, value, StringComparison.Ordinal))
                    return;
                caption = value;
                NotifyOfPropertyChange("Caption");
            }
        }
        private string caption;

        public bool CanOk
        {
            get { return canOk; }
            // The setters are private, so the button flags are fixed by the constructor's switch
            // and can't be changed by callers.
            private set
            {
                if (canOk == value)
                    return;
                canOk = value;
                NotifyOfPropertyChange("CanOk");
            }
        }
        private bool canOk = false;

        public bool CanCancel
        {
            get { return canCancel; }
            private set
            {
                if (canCancel == value)
                    return;
                canCancel = value;
                NotifyOfPropertyChange("CanCancel");
            }
        }
        private bool canCancel = false;

        public bool CanYes
        {
            get { return canYes; }
            private set
            {
                if (canYes == value)
                    return;
                canYes = value;
                NotifyOfPropertyChange("CanYes");
            }
        }
        private bool canYes = false;

        public bool CanNo
        {
            get { return canNo; }
            private set
            {
                if (canNo == value)
                    return;
                canNo = value;
                NotifyOfPropertyChange("CanNo");
            }
        }
        private bool canNo = false;

        public bool HideCloseButton
        {
            get { return hideCloseButton; }
            private set
            {
                if (hideCloseButton == value)
                    return;
                hideCloseButton = value;
                NotifyOfPropertyChange("HideCloseButton");
            }
        }
        private bool hideCloseButton = false;

        public MessageBoxImage MessageBoxImage
        {
            get { return messageBoxImage; }
            set
            {
                if (messageBoxImage == value)
                    return;
                messageBoxImage = value;
                NotifyOfPropertyChange("MessageBoxImage");
            }
        }
        private MessageBoxImage messageBoxImage;

        public MessageBoxResult MessageBoxResult
        {
            get { return messageBoxResult; }
            set
            {
                if (messageBoxResult == value)
                    return;
                messageBoxResult = value;
                NotifyOfPropertyChange("MessageBoxResult");
            }
        }
        private MessageBoxResult messageBoxResult;

        public int Width
        {
            get { return width; }
            set
            {
                if (width == value)
                    return;
                width = value;
                NotifyOfPropertyChange("Width");
            }
        }
        /// <summary>
        /// IsSelectable starts false and TextWrapping starts as WrapWithOverflow. A caller changes
        /// them after construction, and the view is notified of each change.
        /// </summary>
        public bool IsSelectable
        {
            get { return isSelectable; }
            set
            {
                if (isSelectable == value)
                    return;
                isSelectable = value;
                NotifyOfPropertyChange("IsSelectable");
            }
        }
        private bool isSelectable = false;

        public TextWrapping TextWrapping
        {
            get { return textWrapping; }
            set
            {
                if (textWrapping == value)
                    return;
                textWrapping = value;
                NotifyOfPropertyChange("TextWrapping");
            }
        }
        private TextWrapping textWrapping = TextWrapping.WrapWithOverflow;

        /// <summary>
        /// OK and Yes close with true, No with false and Cancel with null. A caller that checks
        /// only the returned bool therefore sees Cancel as neither yes nor no, while
        /// MessageBoxResult keeps the exact button.
        /// </summary>
        public void Ok()
        {
            MessageBoxResult = MessageBoxResult.OK;
            TryCloseAsync(true);
        }
        public void Cancel()
        {
            MessageBoxResult = MessageBoxResult.Cancel;
            // Null leaves the dialog result unset rather than false.
            TryCloseAsync(null);
        }
        public void Yes()
        {
            MessageBoxResult = MessageBoxResult.Yes;
            TryCloseAsync(true);
        }
        public void No()
        {
            MessageBoxResult = MessageBoxResult.No;
            TryCloseAsync(false);
        }
    }
}
