// Stand-in for the WPF runtime under Mono (PresentationCore): empty shells of the types that the
// project's non-UI code must load (base classes, field types, signature types), so that its
// logic runs and is tested here. No behaviour: WPF windows are not run.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }

    public class UIElement : Media.Visual
    {
    }
}

namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
    }
}
