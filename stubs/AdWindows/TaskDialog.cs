// Stand-in for the CAD host's UI library: the task dialog. Its templates are read as plain XML
// from a XAML resource dictionary (no WPF), and Show shows a WinForms dialog with the template's
// buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Autodesk.Windows
{
    public enum TaskDialogNotification
    {
        HyperlinkClicked
    }

    public class ActiveTaskDialog
    {
    }

    public class TaskDialogCallbackArgs : EventArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public string Hyperlink { get; set; }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public class TaskDialogButton
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    public class TaskDialog
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Set by a test to answer every dialog without showing it. Otherwise the environment
        /// variable ACE_TASKDIALOG_ANSWER, when set, answers with its number (for tries from the
        /// start program); else the dialog is shown.
        /// </summary>
        public static Func<TaskDialog, int> PresetAnswer { get; set; }

        public string TemplateKey { get; private set; }
        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string ContentText { get; set; }
        public List<TaskDialogButton> Buttons { get; } = new List<TaskDialogButton>();
        public TaskDialogCallback Callback { get; set; }

        /// <summary>
        /// Reads the template of the key from a resource dictionary named by a URI of the form
        /// "/Assembly;component/File.xaml" (a resource embedded in that assembly under the file
        /// name) and fills the values into the {placeholders} of its texts; a placeholder with no
        /// value becomes empty.
        /// </summary>
        public static TaskDialog CreateFromFile(Uri source, string templateKey, Dictionary<string, string> values)
        {
            XElement template = LoadDictionary(source).Elements()
                .FirstOrDefault(e => (string)e.Attribute(XName.Get("Key", XamlNamespace)) == templateKey);
            if (template == null)
            {
                throw new KeyNotFoundException("No task dialog template " + templateKey + " in " + source);
            }
            Func<string, string> fill = name =>
            {
                string text = (string)template.Attribute(name) ?? "";
                // "{}" opens an attribute that starts with a brace, as in XAML.
                text = text.StartsWith("{}") ? text.Substring(2) : text;
                return Regex.Replace(text, @"\{(\w+)\}", m => values != null && values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : "");
            };
            TaskDialog dialog = new TaskDialog
            {
                TemplateKey = templateKey,
                WindowTitle = fill("WindowTitle"),
                MainInstruction = fill("MainInstruction"),
                ContentText = fill("ContentText")
            };
            foreach (XElement button in template.Descendants().Where(e => e.Name.LocalName == "TaskDialogButton"))
            {
                dialog.Buttons.Add(new TaskDialogButton { Id = (int)button.Attribute("Id"), Text = (string)button.Attribute("Text") });
            }
            return dialog;
        }

        private static XElement LoadDictionary(Uri source)
        {
            Match parts = Regex.Match(source.OriginalString, @"^/?([^;/]+);component/(.+)$");
            if (!parts.Success)
            {
                throw new ArgumentException("Not a resource URI: " + source);
            }
            string assemblyName = parts.Groups[1].Value;
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                ?? Assembly.Load(assemblyName);
            using (Stream stream = assembly.GetManifestResourceStream(parts.Groups[2].Value))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No resource " + parts.Groups[2].Value + " in " + assemblyName);
                }
                return XElement.Load(stream);
            }
        }

        public int Show(IWin32Window owner)
        {
            if (PresetAnswer != null)
            {
                return PresetAnswer(this);
            }
            string answer = Environment.GetEnvironmentVariable("ACE_TASKDIALOG_ANSWER");
            if (!string.IsNullOrEmpty(answer))
            {
                Console.WriteLine("Task dialog " + TemplateKey + ": " + MainInstruction + " " + ContentText + " -> " + answer);
                return int.Parse(answer);
            }
            using (Form form = BuildForm())
            {
                form.ShowDialog(owner);
                return (int)form.Tag;
            }
        }

        public int Show(IntPtr owner)
        {
            return Show(owner == IntPtr.Zero ? null : Control.FromHandle(owner));
        }

        /// <summary>
        /// A form with the title, the main instruction, the content and one button per template
        /// button, right-aligned below the texts; closing it without a button gives 2 (cancel).
        /// The form is laid out by measure, as Mono's automatic sizing leaves no room for texts
        /// that wrap and cuts the buttons off.
        /// </summary>
        private Form BuildForm()
        {
            Form form = new Form
            {
                Text = WindowTitle,
                Tag = (int)DialogResult.Cancel,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                StartPosition = FormStartPosition.CenterParent
            };
            int width = 0, y = 12;
            Font bold = new Font(form.Font.FontFamily, form.Font.Size * 1.3f, FontStyle.Bold);
            foreach (Label label in new[] { new Label { Text = MainInstruction, Font = bold }, new Label { Text = ContentText, Font = form.Font } })
            {
                label.Size = TextRenderer.MeasureText(label.Text, label.Font, new Size(420, 0), TextFormatFlags.WordBreak) + new Size(4, 2);
                label.Location = new Point(12, y);
                form.Controls.Add(label);
                width = Math.Max(width, label.Width);
                y += label.Height + 6;
            }
            List<Button> buttons = new List<Button>();
            foreach (TaskDialogButton button in Buttons)
            {
                Button control = new Button { Text = button.Text, Tag = button.Id };
                control.Size = new Size(Math.Max(75, TextRenderer.MeasureText(button.Text, form.Font).Width + 20), 25);
                control.Click += (sender, e) => { form.Tag = ((Control)sender).Tag; form.Close(); };
                buttons.Add(control);
            }
            width = Math.Max(width, buttons.Sum(b => b.Width + 6));
            int x = 12 + width;
            for (int i = buttons.Count - 1; i >= 0; i--)
            {
                x -= buttons[i].Width;
                buttons[i].Location = new Point(x, y + 6);
                x -= 6;
            }
            form.Controls.AddRange(buttons.ToArray());
            form.ClientSize = new Size(width + 24, y + 6 + 25 + 12);
            return form;
        }
    }
}
