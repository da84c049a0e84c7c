using System;
using System.ComponentModel;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using dbg = Autodesk.AutoCAD.DatabaseServices;
using acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;
namespace Autodesk.Electrical.AceCatalogBrowser
{
    class FileDialogAceHost : FileDialogHost
    {

        #region protected methods
        /// <summary>
        /// In lookup mode the file is picked through the LISP do_use_dlg function; otherwise the
        /// icon menu command is started.
        /// </summary>
        protected override string BrowseFileInternal(string title, string filter, bool isLookupMode, Window win)
        {
            string file = string.Empty;
            
            //Normal Mode dialog.
            if (isLookupMode)
            {
                ResultBuffer args = new ResultBuffer();
                args.Add(new TypedValue((int)LispDataType.Text, "do_use_dlg"));
                // Prompt Text
                if (!string.IsNullOrEmpty(title))
                {
                    args.Add(new TypedValue((int)LispDataType.Text, title));
                }
                else
                {
                    args.Add(new TypedValue((int)LispDataType.Nil));
                }
                string result = acad.Invoke(args).ToString();
                result = ParseLispString(result);
                // Backslashes in the path are doubled before it is returned.
                result = result.Replace("\\", "\\\\");
                file = result;
            }
            else
            {
                file = launchIconMenu(win);    
            }
            
            return file;
      
        }
        #endregion

        /// <summary>
        /// Closes the window and queues the icon menu command to run. ICONMENUCALL signals that no
        /// file path was selected here.
        /// </summary>
        private string launchIconMenu(Window win)
        {
            // Ending the user interactions.
            var ed = acad.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(win))
            {
                win.Close();
                Document doc = acad.DocumentManager.MdiActiveDocument;
                doc.SendStringToExecute("_.AECATALOGBROWSEICONMENU\n", true, false, false);
            }
            return "ICONMENUCALL";
        }
        /// <summary>
        /// This function will parse he string which is come in lisp string format and make it
        /// to c# compatible format , required in case of lookup mode dialog.
        /// </summary>
        /// <param name="lispStr"></param>
        /// <returns></returns>
        private string ParseLispString(string lispStr)
        {
            string colonSepStr = "";
            //Splitting the string by `,` this will give us colon separated two string
            //One ( in our case ) is unnecessary.
            colonSepStr = lispStr.Split(',')[1];

            // Ignoring last 2 elements which will be "]>"
            colonSepStr = colonSepStr.Substring(0, colonSepStr.Length - 2);

            return colonSepStr;
        }
    }
}
