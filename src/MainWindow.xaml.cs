/*
 * Hosts the main view with AppVM as its data context. It connects the window's native message loop
 * to the HID device manager, so device notifications sent to this window reach the device layer.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Serialization;
using Consolidator;
using Consolidator.Core;
using Consolidator.Framework;

namespace Consolidator
{
    public partial class MainWindow : Window
    {
        private AppVM _appVM;

        public MainWindow(AppVM appVM)
        {
            InitializeComponent();

            _appVM = appVM;

            DataContext = _appVM;

        }

        /// <summary>
        /// Runs once the native window handle exists, which both the hook and the notification
        /// registration need; in the constructor, no HwndSource would exist yet.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(WndProc));
            _appVM.CommServices.HidDeviceManager.RegisterForDeviceNotifications(source.Handle);

        }

        /// <summary>
        /// Every message is passed to the device manager, which may set handled; the return value
        /// is zero either way.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            _appVM.CommServices.HidDeviceManager.ProcessWindowsMessage(hwnd, msg, wParam, lParam, ref handled);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Hands the page chosen in the tree to the configuration. Null (the tree emptied) and the
        /// page already selected are ignored, so a selection that the view model made itself does
        /// not run OnPageSelect twice.
        /// </summary>
        private void NavTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is NavPageView page && page != _appVM.ConfigVM.SelectedPage)
                _appVM.ConfigVM.SelectedPage = page;
        }

        /// <summary>
        /// A page chosen in an overview's list is selected as the configuration's own handlers do
        /// it: the group is expanded, then the page is selected and highlighted in the tree. Lists
        /// of anything other than pages (the pages' own combo and list boxes) are ignored.
        /// </summary>
        private void ChildPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is NavPageView page && ((FrameworkElement)e.OriginalSource).DataContext is NavPageView group)
            {
                group.IsExpanded = true;
                _appVM.ConfigVM.SelectedPage = page;
                page.IsSelected = true;
            }
        }



    }
}
