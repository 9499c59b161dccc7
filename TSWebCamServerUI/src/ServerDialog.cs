/*
 * Builds the server dialog's controls and forwards each user action to the host's callback through
 * Report, as a UIEventCallbackID number with an optional pointer. The host fills and reads the
 * controls through UIWrapper, which finds them by Name, so the names set here are what native code
 * must pass. Selection changes pass a new four-byte block holding the index, the host's Action
 * button passes its name, and other actions pass a null pointer. UIWrapper.UpdateTrayStatus
 * reaches the tray icon through UpdateTrayStatus.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TWUIFramework.Controls;

namespace TSWebCamServerUI
{
   /// <summary>
   /// The server's dialog, made by UIWrapper.Dialog_Ctr. The host reaches its controls by name and
   /// hears of each user action through its callback, with the action's UIEventCallbackID.
   /// </summary>
   public class ServerDialog : Form
   {
      // Kept for the dialog's lifetime: native code holds a pointer to this delegate.
      private readonly UIWrapper.UIEventCallback callback;
      private readonly NotifyIcon trayIcon = new NotifyIcon();

      public ServerDialog(IntPtr data, UIWrapper.UIEventCallback callback)
      {
         this.callback = callback;
         // A null pointer keeps the form's default caption.
         if (data != IntPtr.Zero)
            Text = Marshal.PtrToStringAnsi(data);
         ClientSize = new Size(400, 250);
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MaximizeBox = false;

         TwListBox users = new TwListBox();
         users.Name = "listBoxUsers";
         users.SetBounds(10, 10, 250, 195);
         // Each change allocates a new block through IntToPtr, so the callback must free it on
         // every event.
         users.SelectedIndexChanged += delegate { Report(UIWrapper.UIEventCallbackID.LBSelIndexChanged, UIWrapper.IntToPtr(users.SelectedIndex)); };
         Controls.Add(users);

         ComboBox comboBox = new ComboBox();
         comboBox.Name = "comboBox";
         comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
         comboBox.SetBounds(10, 215, 250, 25);
         comboBox.SelectedIndexChanged += delegate { Report(UIWrapper.UIEventCallbackID.CBSelIndexChanged, UIWrapper.IntToPtr(comboBox.SelectedIndex)); };
         Controls.Add(comboBox);

         AddButton("buttonClearUser", "Clear user", 10, UIWrapper.UIEventCallbackID.ClearUser);
         AddButton("buttonClearAll", "Clear all", 40, UIWrapper.UIEventCallbackID.ClearAll);
         AddButton("buttonSaveForAll", "Save for all", 70, UIWrapper.UIEventCallbackID.SaveForAll);
         AddButton("buttonAction", "Action", 100, UIWrapper.UIEventCallbackID.OnButtonClick);
         // Enter and Esc click these buttons, so the keys report OK and Cancel just as a mouse
         // click does.
         AcceptButton = AddButton("buttonOK", "OK", 185, UIWrapper.UIEventCallbackID.OK);
         CancelButton = AddButton("buttonCancel", "Cancel", 215, UIWrapper.UIEventCallbackID.Cancel);

         trayIcon.Icon = Icon;
         trayIcon.ContextMenu = new ContextMenu(new MenuItem[] {
            new MenuItem("Status", delegate { Report(UIWrapper.UIEventCallbackID.Status, IntPtr.Zero); }) });
         trayIcon.Visible = true;
      }

      public void UpdateTrayStatus(string status)
      {
         trayIcon.Text = status;
      }

      protected override void Dispose(bool disposing)
      {
         // The tray icon is not in Controls, so the form would not dispose it; disposing it also
         // removes it from the notification area.
         if (disposing)
            trayIcon.Dispose();
         base.Dispose(disposing);
      }

      /// <summary>
      /// A button on the right that reports id; the host's own button (OnButtonClick) hands on its
      /// Name as ANSI text.
      /// </summary>
      private Button AddButton(string name, string text, int top, UIWrapper.UIEventCallbackID id)
      {
         Button button = new Button();
         button.Name = name;
         button.Text = text;
         button.SetBounds(280, top, 110, 25);
         // Only OnButtonClick allocates here, and the callback must free the name's ANSI copy.
         button.Click += delegate { Report(id, id == UIWrapper.UIEventCallbackID.OnButtonClick ? Marshal.StringToHGlobalAnsi(name) : IntPtr.Zero); };
         Controls.Add(button);
         return button;
      }

      private void Report(UIWrapper.UIEventCallbackID id, IntPtr data)
      {
         // The callback's return value is ignored.
         callback((int)id, data);
      }
   }
}
