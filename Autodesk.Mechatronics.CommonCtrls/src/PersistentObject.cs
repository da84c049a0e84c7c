using System.Runtime.Serialization;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Abstract base class for all classes that need to be persisted
    /// </summary>
    [DataContract]
    internal abstract class PersistentObject : BindableBase, IExtensibleDataObject
    {
        #region Data Members

        /// <summary>
        /// Holds XML elements the current contract does not know, so they are written back on the
        /// next save instead of being lost.
        /// </summary>
        private ExtensionDataObject _extDataObject;

        #endregion Data Members

        #region Properties

        /// <summary>
        /// ExtensionData property needed for serializing IExtensibleDataObject derived types.
        /// </summary>
        public ExtensionDataObject ExtensionData
        {
            get { return _extDataObject; }
            set { _extDataObject = value; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Saves settings to the given stream
        /// </summary>
        /// <param name="stream"></param>
        public void SaveTo(System.IO.Stream stream)
        {
            // A null or read-only stream writes nothing.
            if (stream == null || !stream.CanWrite)
            {
                return;
            }

            // Any serialization failure is swallowed, and the caller gets no sign of it.
            try
            {
                // The runtime type is used, so the derived contract is written; read it back with
                // LoadFrom of that same type.
                DataContractSerializer ser = new DataContractSerializer(this.GetType());
                ser.WriteObject(stream, this);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Loads settings from the given stream
        /// </summary>
        /// <typeparam name="T">Type of the persistent object being deserialized</typeparam>
        /// <param name="stream">The stream object that will be used to deserialize this PersistentObject</param>
        public static T LoadFrom<T>(System.IO.Stream stream) where T : PersistentObject
        {
            if (stream == null || !stream.CanRead)
            {
                return default(T);
            }

            // Null is returned for an unreadable stream, malformed XML, or content whose contract
            // name or namespace does not match T.
            T retVal = default(T);

            try
            {
                DataContractSerializer ser = new DataContractSerializer(typeof(T));
                retVal = (T)ser.ReadObject(stream);
            }
            catch (System.Exception)
            {
            }

            return retVal;
        }
        #endregion Public Methods
    }
}
