/*
 * Re-sends error reports that the file-system fallback saved as binary files, by deserializing
 * every .errorbinary file under each binary fallback root and passing it to the configured
 * connector. ResendAll resets the static counters and collects the distinct root directories.
 * ProcessDirectory then recurses depth-first, and ProcessDirectoryFiles hands each file to
 * ProcessFile. Files are deleted unless the connector answers SoftError, and empty subdirectories
 * are removed after their contents are handled. Progress goes to an optional callback, and all
 * four methods share the static index, total and per-response counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using cz.GarviZo.Error.Core.Configuration;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class ErrorResender
    {
        /// <summary>
        /// Running file position and expected total for progress reports; both are reset at the
        /// start of every ResendAll.
        /// </summary>
        static int index = 0;
        static int totalCount = 0;

        /// <summary>
        /// Per-response tallies; the same dictionary is handed to every ResendErrorBag, so
        /// callbacks see the counts update live.
        /// </summary>
        static Dictionary<eSaveResponse, int> counter = new Dictionary<eSaveResponse, int>();

        /// <param name="notify">Actions: started, starting, sending, processed, error, finished</param>
        public static void ResendAll(Action<ResendErrorBag, eResendErrorStatus> notify = null)
        {
            counter = new Dictionary<eSaveResponse, int>() {
                {eSaveResponse.Success, 0},
                {eSaveResponse.SoftError, 0},
                {eSaveResponse.HardError, 0},
                {eSaveResponse.InternalError, 0}
            };
            index = 0;
            totalCount = 0;

            List<DirectoryInfo> filesToStore = new List<DirectoryInfo>();

            try
            {
                foreach (var handler in ErrorModuleConfiguration.Instance.FallbackHandlers)
                {
                    var fsHandler = handler as FileSystemFallback;
                    if (fsHandler == null)
                    {
                        continue;
                    }

                    // Only binary-format roots are scanned, because only .errorbinary files are
                    // read back.
                    if (fsHandler.PrintFormat != eErrorFormat.Binary)
                    {
                        continue;
                    }

                    // An app-relative root ("~/errors") is where ErrorFileSaver saves it, in the application folder.
                    var dirInfo = new DirectoryInfo(ErrorFileSaver.MapAppRelativePath(fsHandler.PathRoot));
                    // Files are counted in advance only when there is no application virtual path;
                    // otherwise TotalCount stays 0.
                    if (string.IsNullOrEmpty(HttpRuntime.AppDomainAppVirtualPath))
                    {
                        totalCount += dirInfo.EnumerateFiles("*.errorbinary", SearchOption.AllDirectories).Count();
                    }

                    // Roots are compared by full path, so two handlers that share a folder do not
                    // cause its files to be sent twice.
                    if (!filesToStore.Exists(x => x.FullName == dirInfo.FullName))
                    {
                        filesToStore.Add(dirInfo);
                    }
                }

                if (notify != null)
                {
                    notify(null, eResendErrorStatus.Started);
                }

                foreach (var directory in filesToStore)
                {
                    ProcessDirectory(directory, notify);
                }

            }
            catch (Exception e)
            {
            }

            // The final report has an empty file name and a Success response; the real
            // per-response outcome is in ResponseCounter.
            var resendErrorBag= new ResendErrorBag {FullFileName = "", Index = index, TotalCount = totalCount, SaveResponse = eSaveResponse.Success, ResponseCounter = counter};

            if (notify != null)
            {
                notify(resendErrorBag, eResendErrorStatus.Finished);
            }
        }

        static void ProcessDirectory(DirectoryInfo directoryInfo,   Action<ResendErrorBag, eResendErrorStatus> notify)
        {
            // Subdirectories are handled before this folder's own files, and the root folder
            // itself is never deleted.
            foreach (var subDirectory in directoryInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
            {
                ProcessDirectory(subDirectory, notify);

                // Checked after the recursion, so a folder whose files were all sent and deleted
                // is removed too, while one still holding SoftError files is kept.
                if (subDirectory.EnumerateFiles("*", SearchOption.AllDirectories).Count() == 0)
                {
                    subDirectory.Delete(true);
                }
            }
            ProcessDirectoryFiles(directoryInfo, notify);
        }

        static void ProcessDirectoryFiles(DirectoryInfo directoryInfo, Action<ResendErrorBag, eResendErrorStatus> notify)
        {
            foreach (var fileInfo in directoryInfo.EnumerateFiles("*.errorbinary", SearchOption.TopDirectoryOnly))
            {
                // Index is post-incremented, so the first file gets 0 and the shared counter then
                // points at the next file.
                var resendErrorBag = new ResendErrorBag {FullFileName = fileInfo.FullName, Index = index++, TotalCount = totalCount, ResponseCounter = counter};
                var response = ProcessFile(fileInfo, notify, resendErrorBag);

                resendErrorBag.SaveResponse = response;
                // SoftError files stay on disk for a later run; success and hard-error files are
                // removed, so they are not read again.
                if (response != eSaveResponse.SoftError)
                {
                    fileInfo.Delete();
                }

                counter[response]++;

                if (notify != null)
                {
                    notify(resendErrorBag, eResendErrorStatus.Processed);
                }

            }
        }

        static eSaveResponse ProcessFile(FileInfo fileInfo, Action<ResendErrorBag, eResendErrorStatus> notify, ResendErrorBag resendErrorBag)
        {
            if (notify != null)
            {
                notify(resendErrorBag, eResendErrorStatus.Starting);
            }

            // The binder is set before any Deserialize call, so type resolution for the stored
            // object graph goes through ErrorSerializationBinder.
            var bformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bformatter.Binder = new ErrorSerializationBinder();

            // Another attempt follows only an IOException while opening the file, such as a lock
            // held elsewhere. Attempts are 250 ms apart, with at most four tries and about one
            // second of waiting, after which the file counts as a hard error.
            int retries = 4;
            for (int i = 0; i < retries; i++)
            {
                FileStream fs = null;
                try
                {
                    fs = System.IO.File.OpenRead(fileInfo.FullName);
                    // Any failure while deserializing or saving ends at once with HardError and no
                    // retry, because this inner catch takes it before the outer IOException catch
                    // can.
                    try
                    {
                        ErrorBag errorBag = (ErrorBag)bformatter.Deserialize(fs);
                        if (notify != null)
                        {
                            notify(resendErrorBag, eResendErrorStatus.Sending);
                        }

                        return ErrorModuleConfiguration.Instance.Connector.Save(errorBag);
                    }
                    catch (Exception e)
                    {
                        if (notify != null)
                        {
                            notify(resendErrorBag, eResendErrorStatus.Error);
                        }
                        return eSaveResponse.HardError;
                    }
                }
                catch (IOException e)
                {
                    Thread.Sleep(250);
                }
                catch (Exception e)
                {
                    return eSaveResponse.HardError;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }

            return eSaveResponse.HardError;
        }
    }

    public class ResendErrorBag
    {
        /// <summary>
        /// Starts as an empty dictionary, but the resender replaces it with its shared counter.
        /// </summary>
        public Dictionary<eSaveResponse, int> ResponseCounter { get; set; } = new Dictionary<eSaveResponse, int>();

        public string FullFileName { get; set; }
        public int Index { get; set; }
        public int TotalCount { get; set; }
        public eSaveResponse SaveResponse { get; set; }
    }

}
