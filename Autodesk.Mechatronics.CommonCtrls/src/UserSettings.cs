/*
 * Reads the sync-on-save option from the live browser settings when a browser view model exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Mechatronics.CommonCtrls
{
  public class UserSettings
  {
    public static bool IsSyncOnSaveChecked()
    {
      bool result = false;
      if (BrowserViewModel.GetInstance() != null)
      {
        result = BrowserViewModel.GetInstance().BrowserSettings.CrossProjectSettings.IsSyncOnSaveChecked;
      }
      else
      {
        // Without one, the default value of a new settings object is returned.
        CrossProjectSettings crossSettings = new CrossProjectSettings();
        result = crossSettings.IsSyncOnSaveChecked;
      }

      return result;
    }
  }
}
