// Stand-in for the WPF runtime under Mono (PresentationFramework): empty shells of the types
// that the project's non-UI code must load (base classes, field types, signature types), so that
// its logic runs and is tested here. No behaviour: WPF windows are not run.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
    }

    public class Window : Controls.ContentControl
    {
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
    }

    public class ItemsControl : Control
    {
    }

    public abstract class Panel : FrameworkElement
    {
    }

    public class Grid : Panel
    {
    }

    public class DataGrid : Primitives.MultiSelector
    {
    }

    public struct DataGridCellInfo
    {
    }

    public class ListBox : Primitives.Selector
    {
    }

    public class ComboBox : Primitives.Selector
    {
    }

    public class TextBox : Primitives.TextBoxBase
    {
    }

    public class TextBlock : FrameworkElement
    {
    }

    public class Button : Primitives.ButtonBase
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
    }

    public abstract class MultiSelector : Selector
    {
    }

    public abstract class TextBoxBase : Control
    {
    }

    public abstract class ButtonBase : ContentControl
    {
    }

    public class Popup : FrameworkElement
    {
    }
}

namespace System.Windows.Interop
{
    /// <summary>
    /// Only a shown window has a handle, and no window is shown here.
    /// </summary>
    public sealed class WindowInteropHelper
    {
        public WindowInteropHelper(Window window)
        {
            throw new NotSupportedException("WPF windows do not run here.");
        }

        public IntPtr Handle
        {
            get { throw new NotSupportedException("WPF windows do not run here."); }
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
