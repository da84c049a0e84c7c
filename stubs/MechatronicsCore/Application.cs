// Stand-in for the Electromechanical link engine's application objects: the host sets the active
// application, and each application holds the project's identity, its link state and the design.
using System;

namespace Autodesk.Mechatronics.Core
{
    public class ApplicationMgr
    {
        private static readonly ApplicationMgr _instance = new ApplicationMgr();
        private Application _activeApplication;

        public static ApplicationMgr Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// True when the engine runs inside the electrical product, false inside the mechanical
        /// CAD peer. The host sets it once at start.
        /// </summary>
        public bool IsAceHost { get; set; }

        /// <summary>
        /// Setting it raises OnApplicationSwitched with the new application as sender.
        /// </summary>
        public Application ActiveApplication
        {
            get { return _activeApplication; }
            set
            {
                _activeApplication = value;
                EventHandler handler = OnApplicationSwitched;
                if (handler != null)
                    handler(value, EventArgs.Empty);
            }
        }

        public event EventHandler OnApplicationSwitched;
    }

    public class Application
    {
        private string _projectName;
        private string _projectLocalGuid;

        public Application(string projectName, string projectLocalGuid)
        {
            _projectName = projectName;
            _projectLocalGuid = projectLocalGuid;
        }

        public Design CurrentDesign { get; set; }

        /// <summary>
        /// True while the project is linked with its peer project.
        /// </summary>
        public bool IsLinked { get; set; }

        public void GetProjectName(ref string name)
        {
            name = _projectName;
        }

        public void GetProjectLocalGUID(ref string guid)
        {
            guid = _projectLocalGuid;
        }

        /// <summary>
        /// Breaks the link of the local component with this id: both sides keep their component,
        /// each with its own id only. False when there is no such linked component.
        /// </summary>
        public bool UnlinkComponent(UIntPtr localId)
        {
            if (CurrentDesign == null)
                return false;
            Component local = CurrentDesign.FindComponent(localId, false);
            if (local == null || !local.Id.IsLinked)
                return false;
            Component peer = CurrentDesign.FindComponent(local.Id.PeerId, true);
            local.Id = new CompositeElementId { LocalId = localId };
            if (peer != null)
                peer.Id = new CompositeElementId { PeerId = peer.Id.PeerId };
            return true;
        }

        /// <summary>
        /// Stands for the engine's exchange with the peer project: stamps the design's sync time
        /// and raises OnDesignSynchronized, which the browser waits for after its OnSync.
        /// </summary>
        public void SynchronizeDesign()
        {
            if (CurrentDesign != null)
                CurrentDesign.LastSynchronizedTime = DateTime.UtcNow.Ticks;
            EventHandler handler = OnDesignSynchronized;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler OnDesignLoaded;
        public event EventHandler OnDesignUnloaded;
        public event EventHandler OnProjectActivating;
        public event EventHandler OnProjectActivated;
        public event EventHandler OnProjectLinked;
        public event EventHandler OnProjectUnlinked;
        public event EventHandler OnDesignSynchronized;
    }
}
