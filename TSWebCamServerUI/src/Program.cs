/*
 * Connects native code to WinForms dialogs by way of static entry points that take raw pointers
 * and integer ids. Program hooks assembly resolution so the TWUIFramework library loads from the
 * executing assembly's folder, and Initialize must run before any of that library's types is
 * needed. Dialog_Ctr builds a form by type name, stores it in a shared map and returns its key.
 * Every later call passes that key back to find the form and, through a recursive name search, a
 * control on it. Strings arrive as ANSI pointers and leave as BSTRs, and unknown ids or control
 * names show an error box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace TSWebCamServerUI
{
   static class Program
   {
      /// <summary>
      /// Presents a native window handle as an IWin32Window, the type WinForms takes wherever an
      /// owner window is expected.
      /// </summary>
      private class WindowWrapper : IWin32Window
      {
         private IntPtr _hwnd;

         public WindowWrapper(IntPtr handle)
         {
            _hwnd = handle;
         }

         public IntPtr Handle
         {
            get { return _hwnd; }
         }
      }
    
      /// <summary>
      /// The runtime raises AssemblyResolve only after its own probing fails, so the handler must
      /// be attached before the first TWUIFramework type is touched.
      /// </summary>
      public static void Initialize()
      {
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
      }

      /// <summary>
      /// CodeBase is a file URI whose path is escaped, so it is unescaped first, for example
      /// turning %20 back into a space, before the directory is taken.
      /// </summary>
      static string AssemblyDirectory
      {
         get
         {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
         }
      }

      /// <summary>
      /// Names containing ".resource" are excluded so satellite resource lookups fall through.
      /// Returning null for any other name, or when the file is missing, lets the load fail as
      /// usual.
      /// </summary>
      static Assembly AssemblyResolveEventHandler(object sender, ResolveEventArgs args)
      {
          var dllName = "";
          
          if(args != null && args.Name.Contains("TWUIFramework") && !args.Name.Contains(".resource"))
          {
            dllName = AssemblyDirectory + "\\TWUIFramework.dll";

            if (File.Exists(dllName))
            {
               return Assembly.LoadFrom(dllName);
            }
          }

          return null;
      }
   }

   public static class UIWrapper
   {
    /// <summary>
    /// Holds each dialog from Dialog_Ctr until CloseDialog removes it. Every other method finds its
    /// form through this map.
    /// </summary>
    private static Dictionary<int, Form> dialogMap = new Dictionary<int, Form>();

   /// <summary>
   /// StdCall lets native code hand over a function pointer matching this signature. Forms receive
   /// it in their constructor along with the data pointer.
   /// </summary>
   [UnmanagedFunctionPointer(CallingConvention.StdCall)]
   public delegate IntPtr UIEventCallback(int id, IntPtr data);

   /// <summary>
   /// Members take the default values 0 through 8 in declaration order, so reordering them changes
   /// the numbers native code sees.
   /// </summary>
   internal enum UIEventCallbackID
   {
      OK,
      Cancel,
      ClearAll,
      ClearUser,
      SaveForAll,
      Status,
      LBSelIndexChanged,
      OnButtonClick,
      CBSelIndexChanged
   }


      /// <summary>
      /// Allocates 4 bytes of unmanaged memory holding val in machine byte order, for example 1
      /// becomes 01 00 00 00 on little-endian hardware. Nothing here frees it, so the receiver must
      /// release it with FreeHGlobal.
      /// </summary>
      public static IntPtr IntToPtr(int val)
      {
          IntPtr ptr = Marshal.AllocHGlobal(4);
          byte[] tmp = BitConverter.GetBytes(val);
          Marshal.Copy(tmp, 0, ptr, tmp.Length);
         return ptr;
      }
         /// <summary>
         /// buttons and icon are cast directly to the WinForms enums, so native code must pass
         /// those enums' numeric values.
         /// </summary>
         public static void ShowMessageBox(IntPtr ptrHwndParent, IntPtr ptrMessage, IntPtr ptrCaption, int buttons, int icon)
      {
         string message = Marshal.PtrToStringAnsi(ptrMessage);
         string caption = Marshal.PtrToStringAnsi(ptrCaption);

         TWUIFramework.Forms.TwMessageBox.Show(message, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);
      }


      public static int Dialog_Ctr(string namespaceClassName, IntPtr ptrData, UIEventCallback callback)
      {
         // Type.GetType needs an assembly-qualified name unless the type lives in this assembly or
         // mscorlib. The type must have a constructor taking (IntPtr, UIEventCallback).
         var dialogObj = (Form) Activator.CreateInstance(Type.GetType(namespaceClassName), ptrData, callback);

         // The window handle, truncated to 32 bits, is the dialog id handed back to native code.
         // Reading Handle forces the window to be created here. A second dialog with the same
         // handle value as a dialog not closed through CloseDialog makes Add throw.
         dialogMap.Add(dialogObj.Handle.ToInt32(), dialogObj);

         return dialogObj.Handle.ToInt32();
      }

      /// <summary>
      /// ShowDialog is modal and does not return until the form closes.
      /// </summary>
      public static void ShowDialog(int id)
      {
         if (dialogMap.ContainsKey(id))
          dialogMap[id].ShowDialog();
         else
            TWUIFramework.Forms.TwMessageBox.Show("Invalid dialog identifier.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      public static void Hide(int id)
      {
         if (dialogMap.ContainsKey(id))
            dialogMap[id].Hide();
         else
            TWUIFramework.Forms.TwMessageBox.Show("Invalid dialog identifier.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      /// <summary>
      /// Calling Show and then Hide when visible is 0 creates the form but keeps it off screen.
      /// Application.Run then runs a message loop on this thread, so this call blocks until
      /// CloseDialog calls Application.Exit.
      /// </summary>
      public static void Show(int id, int visible)
      {
         if (dialogMap.ContainsKey(id))
         {
            dialogMap[id].Show();
            dialogMap[id].BringToFront();
            
            if (visible == 0)
            {
                dialogMap[id].Hide();
            }

            System.Windows.Forms.Application.Run();
         }
         else
            TWUIFramework.Forms.TwMessageBox.Show("Invalid dialog identifier.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      public static void CloseDialog(int id)
      {
         if (dialogMap.ContainsKey(id) && dialogMap[id].IsDisposed == false)
         {
            // Invoke runs Close on the thread that owns the form, the one blocked in Show, and
            // waits for it. Exit then ends the message loop that Show started.
            dialogMap[id].Invoke(new MethodInvoker(() => { dialogMap[id].Close(); }));
            System.Windows.Forms.Application.Exit();
            // A closed dialog leaves the map, so a later dialog may reuse its handle value as id.
            dialogMap.Remove(id);
         }
      }

    /// <summary>
    /// The cast throws InvalidCastException when the id belongs to a form other than ServerDialog.
    /// </summary>
    public static void UpdateTrayStatus(int dialogId, IntPtr intPtrItemValue)
    {
        if (dialogMap.ContainsKey(dialogId))
        {
            string itemValue = Marshal.PtrToStringAnsi(intPtrItemValue);

         var dialog = (ServerDialog)dialogMap[dialogId];
         dialog.UpdateTrayStatus(itemValue);
            }
        else
            TWUIFramework.Forms.TwMessageBox.Show("Invalid dialog identifier.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// A null from GetControl passes the cast and reaches the null check, but a control of another
    /// type makes the cast throw. The result is the appended item's position, or -1 on lookup
    /// failure.
    /// </summary>
    public static int AddComboBoxItem(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItemValue)
    {
        var control = (ComboBox) GetControl(dialogId, intPtrControlName);

        if (control != null)
        {
            string itemValue = Marshal.PtrToStringAnsi(intPtrItemValue); 
            control.Items.Add(itemValue);
            return control.Items.Count - 1;
        }

        return -1;
    }

      public static void DeleteComboBoxItem(int dialogId, IntPtr intPtrControlName, int index)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         // Only the upper bound is checked, so with 3 items an index of 3 does nothing.
         if (control != null && index < control.Items.Count)
         {
            control.Items.RemoveAt(index);
         }
      }

      public static int InsertComboBoxItem(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItemValue, int index)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            string itemValue = Marshal.PtrToStringAnsi(intPtrItemValue);
            // Insert throws when index lies outside 0 through Count. The returned value is the
            // index the caller passed.
            control.Items.Insert(index, itemValue);
            return index;
         }

         return -1;
      }

      public static void SelectComboBoxIndex(int dialogId, IntPtr intPtrControlName, int index)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         if (control != null && index < control.Items.Count)
         {
            // An index of -1 passes the check and clears the selection.
            control.SelectedIndex = index;
         }
      }

      public static void SelectComboBoxItem(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItemString)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);
            // Contains compares with Equals, so the text must match an entry exactly, including
            // case.
            string item = Marshal.PtrToStringAnsi(intPtrItemString);

         if (control != null && control.Items.Contains(item))
         {
            control.SelectedItem = item;
         }
      }

      public static IntPtr GetComboBoxSelectedItem(int dialogId, IntPtr intPtrControlName)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         if (control != null && control.SelectedItem != null)
         {
            // StringToBSTR allocates, and the caller must free the result with SysFreeString. An
            // empty BSTR is still allocated when nothing is selected.
            return Marshal.StringToBSTR((string)control.SelectedItem);
         }

         return Marshal.StringToBSTR("");
      }

      public static int GetComboBoxSelectedIndex(int dialogId, IntPtr intPtrControlName)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            // -1 means either no selection or a failed lookup, so the caller cannot tell them
            // apart.
            return control.SelectedIndex;
         }

         return -1;
      }

      public static int GetComboBoxIndexOf(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItem)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);
            string item = Marshal.PtrToStringAnsi(intPtrItem);

         // Returns the position of the first matching entry.
         if (control != null && control.Items.Contains(item))
         {
            return control.Items.IndexOf(item);
         }

         return -1;
      }

      public static void RemoveComboBoxItems(int dialogId, IntPtr intPtrControlName)
      {
         var control = (ComboBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            control.Items.Clear();
            // Invalidate queues a repaint so the cleared list is drawn at once.
            control.Invalidate();
         }
      }

      public static void AddListBoxItem(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItemValue)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            string itemValue = Marshal.PtrToStringAnsi(intPtrItemValue);
            control.AddItem(itemValue);
         }
      }

      public static void SelectListBoxIndex(int dialogId, IntPtr intPtrControlName, int index)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);

         // TwListBox exposes Items as an array, hence Length. The explicit Invalidate redraws the
         // new selection.
         if (control != null && index < control.Items.Length)
         {
            control.SelectedIndex = index;
            control.Invalidate();
         }
      }

      public static void SelectListBoxItem(int dialogId, IntPtr intPtrControlName, IntPtr intPtrItemString)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);
            string item = Marshal.PtrToStringAnsi(intPtrItemString);
            // The items are copied into a List to get Contains and IndexOf. A duplicate entry
            // resolves to its first occurrence.
            var list = control != null ? new List<string>(control.Items) : null;

         if (control != null && list.Contains(item))
         {
            control.SelectedIndex = list.IndexOf(item);
         }
      }

      public static void RemoveListBoxItems(int dialogId, IntPtr intPtrControlName)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            control.ClearAll();
         }
      }

      public static int GetListBoxSelectedIndex(int dialogId, IntPtr intPtrControlName)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);

         if (control != null)
         {
            return control.SelectedIndex;
         }

         return -1;
      }

      public static IntPtr GetListBoxSelectedItem(int dialogId, IntPtr intPtrControlName)
      {
         var control = (TWUIFramework.Controls.TwListBox)GetControl(dialogId, intPtrControlName);

         if (control != null && control.SelectedIndex >= 0)
         {
            // The BSTR must be freed by the caller. Unlike the combo box version, this returns
            // IntPtr.Zero rather than an empty string when nothing is selected.
            return Marshal.StringToBSTR(control.Items[control.SelectedIndex]);
         }

         return IntPtr.Zero;
      }

      /// <summary>
      /// Callers rely on the null result after the error box has been shown and then skip their
      /// work.
      /// </summary>
      private static Control GetControl(int dialogId, IntPtr intPtrControlName)
      {
         if (dialogMap.ContainsKey(dialogId))
         {
            string itemName = Marshal.PtrToStringAnsi(intPtrControlName);
            var control = FindControl(dialogMap[dialogId], itemName);

            if (control != null)
            {
               return control;
            }

            TWUIFramework.Forms.TwMessageBox.Show("Control " + itemName + " not found.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
         else
            TWUIFramework.Forms.TwMessageBox.Show("Invalid dialog identifier.", "General Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);

         return null;
      }

      /// <summary>
      /// Depth-first search that checks each control and then its descendants before the next
      /// sibling. A match nested under an earlier sibling therefore wins over a later direct child
      /// with the same name.
      /// </summary>
      static Control FindControl(Control container, string name)
      {
         foreach (Control control in container.Controls)
         {
            if (control.Name == name)
            {
               return control;
            }
            else if (control.Controls.Count > 0)
            {
               var c = FindControl(control, name);
               if (c != null)
                  return c;
            }
         }

         return null;
      }
   }

}
