/*
 * Defines the AEDbEditor command, which opens EditorForm as a modal dialog, and a shared
 * ResourceManager over the assembly's Properties.Resources strings.
 */
using Autodesk.Windows;
using System.Reflection;
using System.Windows.Forms;


namespace Autodesk.Electrical
{   
    public class AeDBEditor
    {
        public static System.Resources.ResourceManager RM = new System.Resources.ResourceManager("Autodesk.Electrical.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());

        [Autodesk.AutoCAD.Runtime.CommandMethod("AEDbEditor")]
        public static void aedbeditor()
        {
            EditorForm aedbeditor = new EditorForm();
            // The form is always constructed, but it is shown only when it reports no connection
            // error.
            if (!aedbeditor.DBConnError)
            {
                aedbeditor.ShowDialog();
            }
        }

    }
}
