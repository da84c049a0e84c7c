/*
 * One stored installation and location pair with a checked flag, serialized by
 * DataContractSerializer as part of a project's filter settings.
 */
using System.Runtime.Serialization;

namespace Autodesk.Mechatronics.CommonCtrls
{
    [DataContract(Name = "PersInstLoc", Namespace = "http://schemas.example/electromechanical")]
    internal class PersInstLoc : PersistentObject
    {

        #region Data Members
        
            private string _installation;
            private string _location;
            /// <summary>
            /// New pairs start checked. DataContractSerializer does not run this initializer, so a
            /// loaded pair takes IsChecked from the stream.
            /// </summary>
            private bool _isChecked = true;
            
        #endregion Data Members
        
        #region Constructor

            /// <summary>
            /// Stores the codes as given, without the undefined-marker replacement that
            /// InsLocSettingData applies. DataContractSerializer needs no parameterless constructor
            /// to read this type.
            /// </summary>
            public PersInstLoc(string insCode, string locCode)
            {
                _installation = insCode;
                _location = locCode;
            }

        #endregion Constructor

        #region Properties

            [DataMember(Name = "Installation", Order = 0)]
            public string Installation
            {
                get { return _installation; }
                set { SetProperty(ref _installation, value, "Installation"); }
            }

            [DataMember(Name = "Location", Order = 1)]
            public string Location
            {
                get { return _location; }
                set { SetProperty(ref _location, value, "Location"); }
            }
            [DataMember(Name = "IsChecked", Order = 2)]
            public bool IsChecked
            {
                get { return _isChecked; }
                set { SetProperty(ref _isChecked, value, "IsChecked"); }
            }
        #endregion Properties
	}
}
