/*
 * Holds the filter choices stored for one project: which component states are shown and the list
 * of installation and location pairs. ProjectName and ProjectGUID stay in memory only and are not
 * serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Autodesk.Mechatronics.CommonCtrls
{
    [DataContract(Name = "PerProjectSettings", Namespace = "http://schemas.example/electromechanical")]
    internal class PerProjectSettings : PersistentObject
    {
        /// <summary>
        /// CompState is combined as flags. The default selects all four states; this initializer
        /// does not run when DataContractSerializer reads an instance.
        /// </summary>
        private CompState _compStates = CompState.LocalOnly | CompState.PeerOnly | CompState.Linked | CompState.LinkedModified;
        private string _projectName;       
        private List<PersInstLoc> _instLoc;

        #region Properties

        /// <summary>
        /// Not serialized, so after loading, ProjectName and ProjectGUID stay null until code sets
        /// them.
        /// </summary>
        [IgnoreDataMember]
        public string ProjectName
        {
            get { return _projectName; }
            set { SetProperty(ref _projectName, value, "ProjectName"); }
        }

        [IgnoreDataMember]
        public string ProjectGUID
        {
            get;
            set;
        }

        [DataMember(Name = "ComponentStates", Order = 0)]
        public CompState ComponentStates
        {
            get { return _compStates; }
            set { SetProperty(ref _compStates, value, "ComponentStates"); }
        }

        /// <summary>
        /// Null until assigned or loaded; the class never creates an empty list.
        /// </summary>
        [DataMember(Name = "InstallationLocations", Order = 1)]
        public List<PersInstLoc> InstallationLocations
        {
            get { return _instLoc; }
            set { SetProperty(ref _instLoc, value, "InstallationLocations"); }
        }

        #endregion
    }
}
