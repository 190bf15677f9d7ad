/*
 * Hosts a WPF window inside Revit that watches keys and mouse buttons through an application-level
 * MouseKeyHook source instead of WPF input events. The constructor creates the hook first, then
 * sets a CostSlabViewModel as the DataContext. KeyDown and MouseDownExt record the latest key and
 * button. KeyUp acts only on an Escape that matches the latest key: it either closes the window or
 * consumes the press, depending on EscKeyCancelCount. On close, Comm.SendEscRevitWin runs and the
 * hook is then unsubscribed and disposed.
 */
using BGYCommon;
using Autodesk.Revit.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModels;
using System.Diagnostics;
using Gma.System.MouseKeyHook;
namespace Views
{
    /// <summary>
    /// Interaction logic for CreateCostSlabWin.xaml
    /// </summary>
    public partial class CreateCostSlabWin : WindowsBaseView
    {
        /// <summary>
        /// Created by InitMouseKey, then disposed and set to null by ReleaseMouseKey, so it is null
        /// once the window has closed.
        /// </summary>
        private IKeyboardMouseEvents ikeyboardMouseEvents;
        private CmdRvt cmdRvt;
        public CreateCostSlabWin(ExternalCommandData cdata):base(null)
        {
            InitializeComponent();
            InitMouseKey();
            cmdRvt = new CmdRvt(cdata);
            CostSlabViewModel viewModel = new CostSlabViewModel(this, cdata);
            DataContext = viewModel;
        }
        private void InitMouseKey()
        {
            // AppEvents hooks input for the current process only, so keys pressed while Revit has
            // focus reach these handlers too.
            ikeyboardMouseEvents = Gma.System.MouseKeyHook.Hook.AppEvents();
            // Removing each handler before adding it leaves at most one subscription per handler
            // on this source.
            ikeyboardMouseEvents.KeyDown -= new System.Windows.Forms.KeyEventHandler(i_KeyDown);
            ikeyboardMouseEvents.KeyDown += new System.Windows.Forms.KeyEventHandler(i_KeyDown);

            ikeyboardMouseEvents.KeyUp -= new System.Windows.Forms.KeyEventHandler(i_KeyUp);
            ikeyboardMouseEvents.KeyUp += new System.Windows.Forms.KeyEventHandler(i_KeyUp);
            ikeyboardMouseEvents.MouseDownExt += IkeyboardMouseEvents_MouseDownExt;

        }

        private void IkeyboardMouseEvents_MouseDownExt(object sender, Gma.System.MouseKeyHook.MouseEventExtArgs e)
        {
            LastDown = e.Button;
        }

        private void ReleaseMouseKey()
        {
            ikeyboardMouseEvents.KeyDown -= new System.Windows.Forms.KeyEventHandler(i_KeyDown);
            ikeyboardMouseEvents.KeyUp -= new System.Windows.Forms.KeyEventHandler(i_KeyUp);
            ikeyboardMouseEvents.MouseDownExt -= IkeyboardMouseEvents_MouseDownExt;
            ikeyboardMouseEvents.Dispose();
            ikeyboardMouseEvents = null;
        }
        private void i_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            Debug.WriteLine("i_KeyDown");
            // KeyData includes modifier flags, so Shift+Escape is stored as Escape|Shift and will
            // not match the Escape case on key-up.
            LastKeyDown = e.KeyData;
        }
        public System.Windows.Forms.Keys LastKeyDown { get; set; }
        public System.Windows.Forms.MouseButtons LastDown { get; set; }
        public Gma.System.MouseKeyHook.IKeyboardMouseEvents IKeyboardMouseEvents
        {
            get { return ikeyboardMouseEvents; }
            set { ikeyboardMouseEvents = value; }
        }
        private void i_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            Debug.WriteLine("i_KeyUp:" + e.KeyData.ToString()+":"+this.EscKeyCancelCount.ToString());
            if (e.KeyData == LastKeyDown) // when match the most recent key down change result in return keys sequence
            {
                switch (e.KeyData)
                {
                    case System.Windows.Forms.Keys.Escape:

                        // With a count of 0 the Escape release closes the window; any other count
                        // consumes this release and resets the count to 0. For example, with a
                        // count of 1 the first Escape only resets it and the second one closes.
                        if (this.EscKeyCancelCount == 0)
                        {
                            e.Handled = false;
                            Close();
                        }
                        else
                        {
                            e.Handled = true;
                            this.EscKeyCancelCount = 0;
                        }
                        break;
                }
            }
        }
        private void WindowsBaseView_Closed(object sender, EventArgs e)
        {
            Comm.SendEscRevitWin();
            ReleaseMouseKey();
        }
       
        private void WindowsBaseView_MouseLeave(object sender, MouseEventArgs e)
        {
            Debug.WriteLine("WindowsBaseView_MouseLeave");
            // When the mouse leaves, keyboard focus goes back to the Revit main window through a
            // wrapper around its handle.
            NativeWindow nativeWindow=new NativeWindow(Autodesk.Windows.ComponentManager.ApplicationWindow);
            nativeWindow.SetFocus();
        }
    }
}
