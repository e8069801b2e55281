using Avalonia.Media.Imaging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Models.Enums;
using System;
using Path = System.IO.Path;

namespace ZenbeTra.Models
{
    /// <summary>
    /// Holds one recorded file or snapshot with its metadata; properties marked Reactive raise
    /// change notifications so bound views update when they change.
    /// </summary>
    public class FileInformation : ReactiveObject
    {
        #region Properties

        /// <summary>
        /// Device SDK port from where the file has be acquired.
        /// </summary>
        public int SDKPort { get; set; }
        /// <summary>
        /// File path.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// File validation result.
        /// </summary>
        [Reactive]
        public FileValidationResult Validation { get; set; }
        /// <summary>
        /// Duration in seconds
        /// </summary>
        [Reactive]
        public double Duration { get; set; }
        /// <summary>
        /// File length in bytes.
        /// </summary>
        [Reactive]
        public long Length { get; set; }
        /// <summary>
        /// Name, FullName and DirectoryName are set independently of Path and are not derived from
        /// it here.
        /// </summary>
        public string Name { get; set; }
        public string FullName { get; set; }
        public string DirectoryName { get; set; }
        /// <summary>
        /// Thumbnail
        /// </summary>
        [Reactive]
        public Bitmap Bitmap { get; set; }

        /// <summary>
        /// Height, Width and FrameRate below are null until the media has been read.
        /// </summary>
        [Reactive]
        public FileType FileType { get; set; }
        /// <summary>
        /// File creation time.
        /// </summary>
        [Reactive]
        public DateTime? DateTime { get; set; }
        [Reactive]
        public int? Height { get; set; }
        [Reactive]
        public int? Width { get; set; }
        [Reactive]
        public int? FrameRate { get; set; }
        /// <summary>
        /// Checks wether file is DAV or not.
        /// </summary>
        [Reactive]
        public bool IsDAV { get; set; }
        // <summary>
        // Checks wether file is source image file or ZenbeTra video file. 
        // </summary>
        [Reactive]
        public bool IsValid { get; set; }
        /// <summary>
        /// Checks wether file is still being written into. 
        /// </summary>
        [Reactive]
        public bool IsOpen { get; set; }
        /// <summary>
        /// IsFileUsed and IsRecordBeingDownloaded only carry state; nothing in this class sets
        /// them.
        /// </summary>
        [Reactive]
        public bool IsFileUsed { get; set; }
        [Reactive]
        public bool IsRecordBeingDownloaded { get; set; }
        #endregion
        public override string ToString()
        {
            // Shows only the file name, so "C:\rec\cam1.dav" displays as "cam1.dav".
            return System.IO.Path.GetFileName(Path);
        }
    }
}
