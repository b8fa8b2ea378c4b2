using System;
using System.IO;
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// A temporary file that a remote viewer's audio or video callback appends its data to.
    /// </summary>
    public class TemporaryFile
    {
        #region Fields
        /// <summary>
        /// Log that file errors are written to.
        /// </summary>
        protected ILog _log;

        /// <summary>
        /// The open file; null before CreateFile and after CloseFile.
        /// </summary>
        private FileStream _stream;

        /// <summary>
        /// Guards the stream, because the callbacks write on the API's thread while the recorder
        /// closes the file on its own.
        /// </summary>
        private readonly object _syncRoot = new object();
        #endregion

        #region Properties
        /// <summary>
        /// Gets the path of the file, or null when none was created.
        /// </summary>
        public string Filepath { get; private set; }

        /// <summary>
        /// Gets or sets whether any data has been written since the file was created.
        /// </summary>
        public bool HasWrittenData { get; protected set; }
        #endregion

        #region Constructors
        public TemporaryFile(ILog log)
        {
            _log = log;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a new, uniquely named file with the given extension in the folder.
        /// </summary>
        public bool CreateFile(string folder, string extension)
        {
            lock (_syncRoot)
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    string filepath = Path.Combine(folder, Guid.NewGuid().ToString("N") + "." + extension);
                    _stream = new FileStream(filepath, FileMode.CreateNew, FileAccess.Write, FileShare.Read);
                    Filepath = filepath;
                    HasWrittenData = false;
                    return true;
                }
                catch (Exception ex)
                {
                    _log.ToolException(ex, "Unable to create a temporary file in {0}.", folder);
                    return false;
                }
            }
        }

        /// <summary>
        /// Appends the data to the file; data arriving while no file is open is dropped.
        /// </summary>
        public void WriteToFile(byte[] data)
        {
            lock (_syncRoot)
            {
                if (_stream == null || data == null)
                {
                    return;
                }

                _stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Closes the file so that it can be read.
        /// </summary>
        public void CloseFile()
        {
            lock (_syncRoot)
            {
                _stream?.Dispose();
                _stream = null;
            }
        }

        /// <summary>
        /// Closes and deletes the file.
        /// </summary>
        public void DeleteFile()
        {
            CloseFile();
            lock (_syncRoot)
            {
                if (Filepath == null)
                {
                    return;
                }

                try
                {
                    File.Delete(Filepath);
                }
                catch (Exception ex)
                {
                    _log.ToolExceptionAsWarning(ex, "Unable to delete the temporary file {0}.", Filepath);
                }

                Filepath = null;
                HasWrittenData = false;
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.ConsoleRemoteViewer.TemporaryFile {Class}
} // LORVIVIO.Editor.Controls.ConsoleRemoteViewer {Namespace}
