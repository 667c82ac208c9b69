/*
 * Shows a modal message box as a WPF window, offered through static Show overloads shaped like
 * MessageBox.Show. Each overload creates a new window and sets the text and title. Some overloads
 * then pass the button set to SetButtons and the image to SetImage. The overload then blocks in
 * ShowDialog and returns theResult. SetButtons stores the button choice in theButtons, which
 * OnSourceInitialized and button_Click read later, so it has to run before ShowDialog. theResult
 * is either preset by SetButtons or written by button_Click just before the window closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace HomeMedia_Main.wpf
{
    /// <summary>
    ///     Interaction logic for WPFMessageBox.xaml
    /// </summary>
    public partial class WPFMessageBox : Window
    {
        /// <summary>
        /// String resource ids passed to LoadString against User32.dll so that button captions come
        /// from the system's own resources; only the OK, Cancel, Yes and No ids are read in
        /// SetButtons.
        /// </summary>
        private const uint OK_CAPTION = 800;
        private const uint CANCEL_CAPTION = 801;
        private const uint ABORT_CAPTION = 802;
        private const uint RETRY_CAPTION = 803;
        private const uint IGNORE_CAPTION = 804;
        private const uint YES_CAPTION = 805;
        private const uint NO_CAPTION = 806;
        private const uint CLOSE_CAPTION = 807;
        private const uint HELP_CAPTION = 808;
        private const uint TRYAGAIN_CAPTION = 809;
        private const uint CONTINUE_CAPTION = 810;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int LoadString(IntPtr hInstance,
            uint uID, StringBuilder lpBuffer, int nBufferMax);

        [DllImport("kernel32")]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height,
            uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hwnd, uint msg,
            IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool DeleteMenu(IntPtr hMenu, uint position, uint flags);

        /// <summary>
        /// Win32 constants for the extended-style, window-position, icon and system-menu calls made
        /// in OnSourceInitialized.
        /// </summary>
        private const int GWL_EXSTYLE = (-20);
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        private const uint SC_CLOSE = 0xF060;

        /// <summary>
        /// Starts as MessageBoxResult.None, so a window closed without a button click and without a
        /// preset returns None.
        /// </summary>
        private MessageBoxResult theResult;
        /// <summary>
        /// Defaults to MessageBoxButton.OK, which is what button_Click sees for overloads that
        /// never call SetButtons.
        /// </summary>
        private MessageBoxButton theButtons;

        /// <summary>
        ///     Initializes a new instance of the <see cref="WPFMessageBox" /> class.
        /// </summary>
        private WPFMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once the native window handle exists, during ShowDialog, which is why the Win32
        /// calls here are made here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            try
            {
                var hwnd = new WindowInteropHelper(this).Handle;
                // Reads the current extended style and ORs in WS_EX_DLGMODALFRAME so the other
                // style bits are kept.
                int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
                SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_DLGMODALFRAME);
                // A style change does not repaint the frame by itself; SWP_FRAMECHANGED forces
                // that, while the other flags keep the position, size and z-order unchanged.
                SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0,
                    SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);

                // YesNo has no button marked IsCancel, so the Close command is removed from the
                // system menu and the dialog must be answered with Yes or No.
                if (theButtons == MessageBoxButton.YesNo)
                {
                    IntPtr hMenu = GetSystemMenu(hwnd, false);
                    if (hMenu != IntPtr.Zero)
                        DeleteMenu(hMenu, SC_CLOSE, 0x0);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Sets captions, visibility, default and cancel roles for the chosen button set, and
        /// records the set in theButtons. button1 always carries the last or negative choice (OK
        /// alone, Cancel or No), button2 the next, and button3 is used only by YesNoCancel.
        /// </summary>
        private void SetButtons(MessageBoxButton button)
        {
            string strOK = string.Empty;
            string strCancel = string.Empty;
            string strYes = string.Empty;
            string strNo = string.Empty;

            try
            {
                // One 256-character buffer is reused for all four LoadString calls; each result is
                // copied out with ToString before the next call.
                var theBuf = new StringBuilder(256);
                IntPtr instanceHandle = LoadLibrary(Path.Combine(Environment.SystemDirectory, "User32.dll"));
                LoadString(instanceHandle, OK_CAPTION, theBuf, theBuf.Capacity);
                strOK = theBuf.ToString();
                // A leading "&" is the access-key marker in the resource text; only that first
                // character is dropped, so "&Yes" becomes "Yes".
                if (strOK != null && strOK.StartsWith("&"))
                    strOK = strOK.Substring(1);

                LoadString(instanceHandle, CANCEL_CAPTION, theBuf, theBuf.Capacity);
                strCancel = theBuf.ToString();
                if (strCancel != null && strCancel.StartsWith("&"))
                    strCancel = strCancel.Substring(1);

                LoadString(instanceHandle, YES_CAPTION, theBuf, theBuf.Capacity);
                strYes = theBuf.ToString();
                if (strYes != null && strYes.StartsWith("&"))
                    strYes = strYes.Substring(1);

                LoadString(instanceHandle, NO_CAPTION, theBuf, theBuf.Capacity);
                strNo = theBuf.ToString();
                if (strNo != null && strNo.StartsWith("&"))
                    strNo = strNo.Substring(1);
            }
            catch
            {
                // ignored
            }

            switch (button)
            {
                // With OK alone, button1 is both default and cancel, so Enter and Esc both dismiss
                // it. If no caption was loaded, button1 keeps the content it already had.
                case MessageBoxButton.OK:
                    if (!string.IsNullOrEmpty(strOK))
                        button1.Content = strOK;
                    button1.IsDefault = true;
                    button1.IsCancel = true;
                    button1.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    if (!string.IsNullOrEmpty(strOK))
                        button2.Content = strOK;
                    else
                        button2.Content = "OK";
                    button2.Visibility = Visibility.Visible;
                    button2.IsDefault = true;
                    button2.Focus();
                    if (!string.IsNullOrEmpty(strCancel))
                        button1.Content = strCancel;
                    else
                        button1.Content = "Cancel";
                    button1.IsCancel = true;
                    // Preset so that closing the window without clicking a button reports Cancel
                    // rather than None.
                    theResult = MessageBoxResult.Cancel;
                    break;
                case MessageBoxButton.YesNo:
                    if (!string.IsNullOrEmpty(strYes))
                        button2.Content = strYes;
                    else
                        button2.Content = "Yes";
                    button2.Visibility = Visibility.Visible;
                    if (!string.IsNullOrEmpty(strNo))
                        button1.Content = strNo;
                    else
                        button1.Content = "No";
                    // No, not Yes, is the default, so pressing Enter answers No.
                    button1.IsDefault = true;
                    button1.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (!string.IsNullOrEmpty(strYes))
                        button3.Content = strYes;
                    else
                        button3.Content = "Yes";
                    button3.Visibility = Visibility.Visible;
                    button3.IsDefault = true;
                    button3.Focus();
                    if (!string.IsNullOrEmpty(strNo))
                        button2.Content = strNo;
                    else
                        button2.Content = "No";
                    button2.Visibility = Visibility.Visible;
                    if (!string.IsNullOrEmpty(strCancel))
                        button1.Content = strCancel;
                    else
                        button1.Content = "Cancel";
                    button1.IsCancel = true;
                    // Same Cancel preset as OKCancel, for a close without a click.
                    theResult = MessageBoxResult.Cancel;
                    break;
            }
            theButtons = button;
        }

        /// <summary>
        /// Maps four MessageBoxImage values to system GDI icons. Error, Stop, Warning and
        /// Information share values with Hand, Exclamation and Asterisk, so they hit the same
        /// cases. Any other value, such as None, leaves msgIcon untouched.
        /// </summary>
        private void SetImage(MessageBoxImage image)
        {
            Icon theIcon = null;
            switch (image)
            {
                case MessageBoxImage.Asterisk:
                    theIcon = SystemIcons.Information;
                    break;
                case MessageBoxImage.Hand:
                    theIcon = SystemIcons.Error;
                    break;
                case MessageBoxImage.Exclamation:
                    theIcon = SystemIcons.Warning;
                    break;
                case MessageBoxImage.Question:
                    theIcon = SystemIcons.Question;
                    break;
            }

            if (theIcon != null)
            {
                // Converts the GDI icon handle to a WPF BitmapSource; Int32Rect.Empty takes the
                // whole icon.
                msgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(theIcon.Handle, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                msgIcon.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared click handler for all three buttons. The result is derived from theButtons plus
        /// the sender: for YesNoCancel, button1 gives Cancel, button2 gives No and button3 gives
        /// Yes. Close then ends ShowDialog in the Show overload.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            switch (theButtons)
            {
                // Any button under OK yields OK, including calls that never ran SetButtons, since
                // theButtons then still holds OK.
                case MessageBoxButton.OK:
                    theResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.OKCancel:
                    if (sender == button1)
                        theResult = MessageBoxResult.Cancel;
                    else
                        theResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.YesNo:
                    if (sender == button1)
                        theResult = MessageBoxResult.No;
                    else
                        theResult = MessageBoxResult.Yes;
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (sender == button1)
                        theResult = MessageBoxResult.Cancel;
                    else if (sender == button2)
                        theResult = MessageBoxResult.No;
                    else
                        theResult = MessageBoxResult.Yes;
                    break;
            }
            Close();
        }

        /// <summary>
        /// Simplest overload: no caption, no SetButtons call and no image, centred on the screen.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            var win = new WPFMessageBox {WindowStartupLocation = WindowStartupLocation.CenterScreen};
            win.msgBlock.Text = messageBoxText;
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            var win = new WPFMessageBox {WindowStartupLocation = WindowStartupLocation.CenterScreen, Title = caption};
            win.msgBlock.Text = messageBoxText;
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText)
        {
            var win = new WPFMessageBox();
            // The owner is used only when it is non-null and visible; otherwise the window is
            // centred on the screen instead.
            if (owner != null && owner.IsVisible)
                win.Owner = owner;
            else
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.msgBlock.Text = messageBoxText;
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var win = new WPFMessageBox {WindowStartupLocation = WindowStartupLocation.CenterScreen, Title = caption};
            win.msgBlock.Text = messageBoxText;
            // Must come before ShowDialog so that theButtons is set when OnSourceInitialized and
            // button_Click read it.
            win.SetButtons(button);
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            var win = new WPFMessageBox();
            if (owner != null && owner.IsVisible)
                win.Owner = owner;
            else
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Title = caption;
            win.msgBlock.Text = messageBoxText;
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon)
        {
            var win = new WPFMessageBox {WindowStartupLocation = WindowStartupLocation.CenterScreen, Title = caption};
            win.msgBlock.Text = messageBoxText;
            win.SetButtons(button);
            // SetButtons and SetImage touch separate controls, so their order here does not
            // matter.
            win.SetImage(icon);
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption,
            MessageBoxButton button)
        {
            var win = new WPFMessageBox();
            if (owner != null && owner.IsVisible)
                win.Owner = owner;
            else
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Title = caption;
            win.msgBlock.Text = messageBoxText;
            win.SetButtons(button);
            win.ShowDialog();
            return win.theResult;
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon)
        {
            // Fullest overload: it combines the owner rule, caption, button set and image, each
            // applied before the blocking ShowDialog.
            var win = new WPFMessageBox();
            if (owner != null && owner.IsVisible)
                win.Owner = owner;
            else
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Title = caption;
            win.msgBlock.Text = messageBoxText;
            win.SetButtons(button);
            win.SetImage(icon);
            win.ShowDialog();
            return win.theResult;
        }
    }
}
