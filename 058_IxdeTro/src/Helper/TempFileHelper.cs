/*
 * Creates uniquely named temporary files in one directory and tries to delete them all on Dispose.
 * TempFileHelper records only the paths, so the caller must close the streams it returns.
 * TempFileOwnerHelper also records the streams and closes them before the base deletes the files.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IxdeTro.Helper
{
    class TempFileHelper : IDisposable
    {
        private readonly string _tempFilesPath;
        private List<string> _listFiles = new List<string>();

        public TempFileHelper(string tempFilesPath)
        {
            // Trailing slashes are stripped so joining with "/" gives one separator; for example,
            // "C:\tmp\" becomes "C:\tmp", giving "C:\tmp/<guid>".
            _tempFilesPath = tempFilesPath.TrimEnd(new char[] { '/', '\\' });
        }

        public virtual void Dispose()
        {
            try
            {
                // One try surrounds the whole loop, so the first failed delete ends the loop
                // silently and leaves the remaining files in place.
                _listFiles.ForEach(filePath =>
                {
                    File.Delete(filePath);
                });
            }
            catch(Exception) { }
        }

        public virtual Stream MakeTempStream()
        {
            string path = (_tempFilesPath + "/" + Guid.NewGuid().ToString());
            // Draws a new GUID name until no existing file has that name.
            while (File.Exists(path))
                path = (_tempFilesPath + "/" + Guid.NewGuid().ToString());
            _listFiles.Add(path);
            return new FileStream(path, FileMode.Create, FileAccess.ReadWrite); ;
        }
    }
    
    class TempFileOwnerHelper : TempFileHelper
    {
        private List<Stream> _listStreams = new List<Stream>();

        public TempFileOwnerHelper(string tempFilesPath) : base(tempFilesPath) {}
        public override void Dispose()
        {
            // Streams are closed first so the files are no longer open when the base deletes them.
            _listStreams.ForEach(fileStream =>
            {
                fileStream.Dispose();
            });
            base.Dispose();
        }

        public override Stream MakeTempStream()
        {
            var stream = base.MakeTempStream();
            _listStreams.Add(stream);
            return stream;
        }
    }

}
