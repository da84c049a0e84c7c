// Stand-in for the CAD host's API: the main window, palette sets, the editor (command line) and
// the usage-data service.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        /// <summary>
        /// The stand-in has no main window, so dialogs it owns have no owner.
        /// </summary>
        public IntPtr Handle { get { return IntPtr.Zero; } }
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x02,
        ShowAutoHideButton = 0x04,
        ShowCloseButton = 0x08
    }

    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000
    }

    public enum StateEventIndex
    {
        Show,
        Hide,
        ThemeChange
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState)
        {
            NewState = newState;
        }

        public StateEventIndex NewState { get; private set; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    /// <summary>
    /// A dockable palette window of the host. The stand-in keeps its state and raises its events;
    /// it draws nothing.
    /// </summary>
    public class PaletteSet : Window
    {
        private readonly List<System.Windows.Forms.Control> m_palettes = new List<System.Windows.Forms.Control>();
        private bool m_visible;

        public PaletteSet(string name, Guid toolId)
        {
            Name = name;
            DockEnabled = DockSides.Left | DockSides.Right | DockSides.Top | DockSides.Bottom;
        }

        public string Name { get; set; }
        public PaletteSetStyles Style { get; set; }
        public Size MinimumSize { get; set; }
        public bool Anchored { get; set; }
        public bool AutoRollUp { get; set; }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }

        public virtual bool KeepFocus { get { return false; } }

        public event PaletteSetStateEventHandler StateChanged;
        public event EventHandler PaletteSetDestroy;

        public bool Visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible != value)
                {
                    m_visible = value;
                    StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
                }
            }
        }

        public void Add(string name, System.Windows.Forms.Control control)
        {
            control.Name = name;
            m_palettes.Add(control);
        }

        public void Close()
        {
            Visible = false;
            PaletteSetDestroy?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The command line: messages go to the console.
    /// </summary>
    public class Editor
    {
        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        /// <summary>
        /// Lets a modal window hand input to the drawing until the result is disposed.
        /// </summary>
        public IDisposable StartUserInteraction(System.Windows.Window window)
        {
            return new UserInteraction();
        }

        private class UserInteraction : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>
    /// The host's usage-data service. It is not part of this stand-in, so it reports itself as not
    /// running and records nothing.
    /// </summary>
    public class CipUtils
    {
        private static readonly CipUtils s_instance = new CipUtils();

        public static CipUtils Instance()
        {
            return s_instance;
        }

        public bool IsOperational()
        {
            return false;
        }

        public void WaypointReachedWithAttributes(string waypoint, string value, Dictionary<string, string> attributes)
        {
        }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public class Color
    {
    }
}

// Namespaces that the plug-ins name in using directives only.
namespace Autodesk.AutoCAD.Geometry { internal class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal class NamespacePlaceholder { } }
namespace Autodesk.AutoCAD.PlottingServices { internal class NamespacePlaceholder { } }
