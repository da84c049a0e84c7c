// Stand-in for the WPF runtime under Mono (WindowsFormsIntegration): empty shells of the types
// that the project's non-UI code must load (here a field type of the catalog grid's WinForms
// host), so that its logic runs and is tested here. No behaviour: WPF content is not run.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Forms.Integration
{
    public class ElementHost : Control
    {
    }
}
