/*
 * Bindable description of an available update: version, size, version code, level, change log,
 * download link and SHA hash. Each setter goes through ViewModelBase.SetValue on its public
 * backing field, and the fields start with preset values such as version 0.0.1, size 1024 and
 * level Critical.
 */
using ZenviVel.ViewModel;

namespace ZenviVel.Models
{
    public class UpdateViewModel : ViewModelBase
    {
        public UpdateViewModel()
        {
        }

        /// <summary>
        /// The field is public; assigning it directly skips the Version setter and therefore
        /// whatever SetValue does, such as change notification.
        /// </summary>
        public string _version = "0.0.1";
        public string Version
        {
            get { return _version; }
            set
            {
                SetValue(ref _version, value);
            }
        }

        public long _fileSize = 1024;
        public long FileSize
        {
            get { return _fileSize; }
            set
            {
                SetValue(ref _fileSize, value);
            }
        }

        public string _versionCode = "0010";
        public string VersionCode
        {
            get { return _versionCode; }
            set
            {
                SetValue(ref _versionCode, value);
            }
        }

        public UpdateLevel _updateLevel = UpdateLevel.Critical;
        public UpdateLevel UpdateLevel
        {
            get { return _updateLevel; }
            set
            {
                SetValue(ref _updateLevel, value);
            }
        }

        public string _changeLog = "First update";
        public string ChangeLog
        {
            get { return _changeLog; }
            set
            {
                SetValue(ref _changeLog, value);
            }
        }

        /// <summary>
        /// DownloadLink and SHAHash start empty, unlike the other fields, which all have non-empty
        /// defaults.
        /// </summary>
        public string _downloadLink = "";
        public string DownloadLink
        {
            get { return _downloadLink; }
            set
            {
                SetValue(ref _downloadLink, value);
            }
        }

        public string _shaHash = "";
        public string SHAHash
        {
            get { return _shaHash; }
            set
            {
                SetValue(ref _shaHash, value);
            }
        }
    }
}
