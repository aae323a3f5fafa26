/*
 * Design-time property editors that open a modal Windows Forms dialog, one for picking a file path
 * and one for picking a folder. Each returns the chosen path when the user confirms with OK and
 * hands back the incoming value unchanged on any other result, so cancelling leaves the property
 * as it was.
 */
using System.Drawing.Design;
using System.ComponentModel;

namespace System.Data.CData.QuickBooks {

  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
      // The file need not exist yet, so a path for a file still to be created can be picked.
      dialog.CheckFileExists = false;
      System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
      if (dr == System.Windows.Forms.DialogResult.OK) {
        return dialog.FileName;
      } else {
        return value;
      }
    }
  }

  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
      System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
      if (dr == System.Windows.Forms.DialogResult.OK) {
        return dialog.SelectedPath;
      } else {
        return value;
      }
    }
  }
}
