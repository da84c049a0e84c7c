/*
 * Builds the check-box entries shown in the filter window. SettingData supplies a bool Value with
 * change notification, an abstract display Name and an optional image. CompFilterSettingData maps
 * one CompState to a label and an image from Util or StringResource. InsLocSettingData shows an
 * installation and location pair as "=installation+location". It uses Util.UndefinedMarker in
 * place of any missing code.
 */
using System;
using Autodesk.Mechatronics.CommonCtrls.Resources;
using System.Windows.Media;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal abstract class SettingData : BindableBase
    {
        #region Private Members
        private bool _value;
        #endregion

        #region Constructor

        /// <summary>
        /// Assigns the field directly, so the initial value raises no PropertyChanged.
        /// </summary>
        public SettingData(bool value)
        {
            _value = value;
        }

        #endregion

        #region Public Properties

        public abstract string Name
        {
            get;
        }

        public virtual ImageSource ImageSource
        {
            get { return null; }
        }

        public bool Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, "Value"); }
        }
        #endregion
    }

    internal class CompFilterSettingData : SettingData
    {
        #region Private Members
        private CompState _state;
        #endregion

        #region Constructor

        public CompFilterSettingData(CompState state, bool value = false)
            : base(value)
        {
            _state = state;
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Only the four single states have a label. Any other value, such as two flags combined
        /// like LocalOnly | Linked, gives null.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (_state)
                {
                    case CompState.LocalOnly:
                        return Util.LocalCompsMarker;

                    case CompState.PeerOnly:
                        return Util.UnlinkedCompsMarker;

                    case CompState.Linked:
                        return StringResource.LinkedComps;

                    case CompState.LinkedModified:
                        return StringResource.LinkedWithDiffComps;
                }

                return null;
            }
        }

        /// <summary>
        /// Follows the same mapping as Name; states outside the four give a null image.
        /// </summary>
        public override ImageSource ImageSource
        {
            get
            {
                switch (_state)
                {
                    case CompState.LocalOnly:
                        return Util.LocalCompImageSource;

                    case CompState.PeerOnly:
                        return Util.PeerCompImageSource;

                    case CompState.Linked:
                        return Util.LinkedCompImageSource;

                    case CompState.LinkedModified:
                        return Util.ModifiedCompImageSource;
                }

                return null;
            }
        }

        public CompState State
        {
            get { return _state; }
        }
        #endregion
    }

    internal class InsLocSettingData : SettingData
    {
        #region Private Members
        private string _insCode;
        private string _locCode;
        #endregion

        #region Constructor

        /// <summary>
        /// A null or empty code is first replaced by Util.UndefinedMarker. Both codes then pass
        /// through ConvertToWellFormedAcText, so InstallationCode and LocationCode return the
        /// converted text, not the raw arguments.
        /// </summary>
        public InsLocSettingData(string insCode, string locCode, bool value = false)
            : base(value)
        {
            if (String.IsNullOrEmpty(insCode))
            {
                _insCode = Util.UndefinedMarker;
            }
            else
            {
                _insCode = insCode;
            }

            if (String.IsNullOrEmpty(locCode))
            {
                _locCode = Util.UndefinedMarker;
            }
            else
            {
                _locCode = locCode;
            }

            _insCode = AcTextBlock.ConvertToWellFormedAcText(_insCode);
            _locCode = AcTextBlock.ConvertToWellFormedAcText(_locCode);
        }

        #endregion

        #region Public Properties

        public override string Name
        {
            get
            {
                // For example, codes "A1" and "B2", if unchanged by the conversion, give "=A1+B2".
                // A missing installation code gives "=" followed by the undefined marker, then
                // "+B2".
                return "=" + _insCode + "+" + _locCode;
            }
        }

        public string InstallationCode
        {
            get { return _insCode; }
        }

        public string LocationCode
        {
            get { return _locCode; }
        }

        #endregion
    }
}
