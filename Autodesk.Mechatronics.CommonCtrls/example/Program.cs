// Example: the Location View palette over a small linked design, hosted in a WinForms window the
// way a CAD host hosts it in a palette. WPF: built here, runs on Windows.
using System;
using System.Windows.Forms;
using Autodesk.Mechatronics.CommonCtrls;
using Autodesk.Mechatronics.Core;
using Application = Autodesk.Mechatronics.Core.Application;

namespace BrowserExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Design design = new Design();
            design.Locations.Add(new InstallationLocation { InstallationCode = "A1", LocationCode = "CAB1" });
            design.DocumentLocations.Add(design.Locations[0]);

            // A relay linked on both sides, whose catalog number differs, and a terminal of the
            // electrical side only, wired to the relay.
            Component relay = Comp(new Component(), 1, 101, "K1", "CR-100");
            Component peerRelay = Comp(new Component(), 1, 101, "K1", "CR-200");
            Terminal terminal = (Terminal)Comp(new Terminal { TagStrip = "X1" }, 2, 0, "X1", "TB-1");
            terminal.Levels.Add(new TerminalLevel { Number = "1", ExternalPin = terminal.Pins[0], InternalPin = terminal.Pins[1] });
            design.LocalComponents.Add(relay);
            design.LocalComponents.Add(terminal);
            design.PeerComponents.Add(peerRelay);
            design.LocalWires.Add(new DirectedWire
            {
                Id = new CompositeElementId { LocalId = (UIntPtr)10 },
                Name = "100",
                FromCompId = new CompositeElementId { LocalId = (UIntPtr)1 },
                FromPin = relay.Pins[0],
                ToCompId = new CompositeElementId { LocalId = (UIntPtr)2 },
                ToPin = terminal.Pins[0],
            });

            ApplicationMgr.Instance.IsAceHost = true;
            Application app = new Application("Example", "{6F1D2C3B-0000-4000-8000-000000000001}")
            {
                CurrentDesign = design,
                IsLinked = true,
            };
            ApplicationMgr.Instance.ActiveApplication = app;

            Form form = new Form { Text = "Location View", Width = 900, Height = 500 };
            BrowserWFHost host = new BrowserWFHost { Dock = DockStyle.Fill };
            host.Browser.OnComponentSelected += (s, e) => Console.WriteLine("Selected " + e.LocalId + "/" + e.PeerId);
            // The host's part: sync through the engine, and reload the design (re-setting the active
            // application) after a refresh or an unlink.
            host.Browser.OnSync += (s, e) => { app.SynchronizeDesign(); host.Browser.StopSyncAnimation(); };
            host.Browser.OnLocalRefresh += (s, e) => { ApplicationMgr.Instance.ActiveApplication = app; host.Browser.StopRefreshAnimation(); };
            host.Browser.OnComponentUnlinked += (s, e) => ApplicationMgr.Instance.ActiveApplication = app;
            form.Controls.Add(host);
            form.FormClosing += (s, e) => host.Browser.Save();
            System.Windows.Forms.Application.Run(form);
        }

        static Component Comp(Component comp, int localId, int peerId, string tag, string catalog)
        {
            comp.Id = new CompositeElementId { LocalId = (UIntPtr)localId, PeerId = (UIntPtr)peerId };
            comp.Name = tag;
            comp.DisplayName = tag;
            comp.CatalogNumber = catalog;
            comp.Category = "CR";
            comp.Location = new InstallationLocation { InstallationCode = "A1", LocationCode = "CAB1" };
            comp.Pins.Add(new ComponentPin { Name = "13", Position = 1 });
            comp.Pins.Add(new ComponentPin { Name = "14", Position = 2 });
            return comp;
        }
    }
}
