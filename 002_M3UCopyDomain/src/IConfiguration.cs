using System.ComponentModel;

namespace M3U_Copy.Domain
{
    /// <summary>
    /// Configuration contract that both reports validation errors through INotifyDataErrorInfo and
    /// lets callers add or clear them, so bindings see each change.
    /// </summary>
    public interface IConfiguration : INotifyDataErrorInfo, INotifyDataErrorInfoAdd, INotifyPropertyChanged
    {
        /// <summary>
        /// Rechecks the current settings; failures are expected to be recorded as errors against
        /// the named property. Configuration returns true when errors exist.
        /// </summary>
        bool Validate();
        bool Flatten { get; set; }
        bool Hardlink { get; set; }
        bool IgnoreErrors { get; set; }
        string Language { get; set; }
        string MP3UFilename { get; set; }
        bool OnlyRewritePlaylist { get; set; }
        bool RelativePaths { get; set; }
        bool RemoveDrives { get; set; }
        string TargetPath { get; set; }
        bool UseAdministrativeShares { get; set; }
        bool UseUNCPaths { get; set; }
        string MP3UFilenameOut { get; set; }
        M3Us ViewModel { get; set; }
        bool MP3UFilenameChanged { get; set; }
    }
}
