using UnityEngine;
using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unity component that extracts a zip archive held in memory on a background thread and exposes a
/// fractional progress value that can be polled from the main thread.
/// </summary>
public class UnZipThreadManager : MonoBehaviour
{
    ThreadWorker worker;
    Thread thread;

    /// <summary>
    /// Starts extraction right away; the callback receives true if extraction failed and false if
    /// it finished, and it runs on the worker thread rather than Unity's main thread.
    /// </summary>
    public void Initialize(byte[] data, string outFolder, Action<bool> act)
    {
        worker = new ThreadWorker(data, outFolder, act);
        thread = new Thread( worker.DoWork);
        thread.IsBackground = true;
        thread.Priority = System.Threading.ThreadPriority.BelowNormal;
        thread.Start();
    }

    /// <summary>
    /// Only drops the references so Progress reports 1; an extraction still running keeps going and
    /// still invokes its callback.
    /// </summary>
    public void Clear()
    {
        worker = null;
        thread = null;
    }

    public float Progress
    {
        get
        {
            // Before Initialize or after Clear there is no worker, so progress reads as complete.
            return worker != null ? worker.Progress : 1.0f;
        }
    }

    private class ThreadWorker
    {
        private enum STATUS
        {
            RUN,
            COMPLETE,
            FAILURE,
        }

        private Action<bool> completeCallback;
        private byte[] data;
        private string outFolder;
        private STATUS status = STATUS.RUN;
        private int totalFileCount = 0;
        private int progressFileCount = 0;

        public ThreadWorker(byte[] data, string outFolder, Action<bool> act)
        {
            this.data = data;
            this.outFolder = outFolder;
            this.completeCallback = act;
        }

        /// <summary>
        /// Written by the worker thread after each file and read by the manager's Progress getter
        /// on the caller's thread.
        /// </summary>
        public float Progress { get; set; }

        public void DoWork()
        {
            MemoryStream msInput = new MemoryStream(data);
            ZipInputStream zis = new ZipInputStream(msInput);
            FileStream fos = null;
            try
            {
            // A separate pre-pass over the same bytes supplies the denominator for Progress.
            totalFileCount = GetFileCount();
            progressFileCount = 0;
            if (!Directory.Exists(outFolder))
            {
                Directory.CreateDirectory(outFolder);
            }
            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
            while ((theEntry = zis.GetNextEntry()) != null)
            {
                if (!theEntry.IsDirectory)
                {
                    // Only the file name is kept, so folders inside the archive are flattened into
                    // outFolder.
                    string fileName = Path.GetFileName(theEntry.Name);
                    string path = Path.Combine(outFolder, fileName);
                    // FileMode.Create truncates an existing file, so two entries with the same
                    // file name in different archive folders leave only the later one.
                    fos = new FileStream(path, FileMode.Create, FileAccess.Write);
                    byte[] buffer = new byte[2048];
                    int size;
                    while ((size = zis.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        try
                        {
                            fos.Write(buffer, 0, size);
                        }
                        catch (Exception)
                        {
                            // A failed write reports failure and stops extraction, leaving earlier
                            // files on disk.
                            completeCallback(true);
                            fos.Close();
                            msInput.Close();
                            zis.Close();
                            return;
                        }

                    }
                    fos.Close();
                    progressFileCount += 1;
                    // Example: with 4 files, Progress becomes 0.75 after the third; with 0 files
                    // it stays 0 even on success.
                    if (totalFileCount > 0)
                    {
                        Progress = (float)progressFileCount / totalFileCount;
                    }
                }
            }
            }
            catch (Exception)
            {
                // Also covers failures in the counting pass or in directory creation, before any
                // file is opened.
                if (fos != null)
                {
                    fos.Close();
                }
                msInput.Close();
                zis.Close();
                completeCallback(true);
                return;
            }

            msInput.Close();
            zis.Close();
            completeCallback(false);
        }

        /// <summary>
        /// Counts non-directory entries by walking the archive once from its own stream.
        /// </summary>
        private int GetFileCount()
        {
            MemoryStream msInput = new MemoryStream(data);
            ZipInputStream zis = new ZipInputStream(msInput);
            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
            int fileCount = 0;
            while ((theEntry = zis.GetNextEntry()) != null)
            {
                if (!theEntry.IsDirectory)
                {
                    fileCount += 1;
                }
            }

            msInput.Close();
            zis.Close();

            return fileCount;
        }
    }
}
