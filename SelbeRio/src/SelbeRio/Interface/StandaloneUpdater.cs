/*
 * Runs an in-app update when the version check reports a newer version on the server. It asks the
 * user, checks free space in the downloads folder, downloads the installer through CurlHelper
 * while a native progress bar shows progress and ETA, then hands the installer to
 * Tools\Updater.exe and quits. CheckForUpdates is the entry point: InternalVersionCheck does the
 * synchronous part, and the Curl event handlers finish the work later. ErrorMessage is shared
 * state: each failing step stores localized text, often with a numeric suffix, and ShowFallback
 * shows it before offering the product web page instead. During the download, clicks pass through
 * FilterClicks, and every ending path clears that filter.
 */
using System;
using System.IO;
using Common;
using SelbeRio.Common;
using SelbeRio.Data;
using SelbeRio.Data.Curl;
using SelbeRio.Events;
using SelbeRio.Interface.Standalone;
using SelbeRio.Visual.Native;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;


namespace SelbeRio.Interface
{
    public class StandaloneUpdater : MonoBehaviour
    {
        /// <summary>
        /// Set to true only when InternalVersionCheck reaches its end; every early return leaves it
        /// false, which makes CheckForUpdates show the fallback.
        /// </summary>
        private bool SuccessfullyChecked = false;
        private CurlHelper Curl;
        private string FinalSetupPath;
        private GameObject InterfaceCloseButton;
        /// <summary>
        /// Holds the last error text for ShowFallback; while it is empty, only the generic failure
        /// message is shown.
        /// </summary>
        private string ErrorMessage{get;set;} = "";
        /// <summary>
        /// Raised just before Application.Quit once the downloaded installer has been handed to the
        /// updater.
        /// </summary>
        public event Action OnDownloadComplete;
        public void CheckForUpdates(GameObject interfaceCloseButton)
        {
            InterfaceCloseButton = interfaceCloseButton;

            InternalVersionCheck();

            // The fallback is shown only for a failed check while an update is pending; a user who
            // declines, or a state with no update, stays silent.
            if (!SuccessfullyChecked)
            {
                if (VersionCheck.State == VersionCheckState.NEWER_ON_SERVER)
                {
                    Debug.Log("[UPDATE]Version check failed");
                    MouseEventProccessor.Instance.MouseEventFilter = null;
                    ShowFallback();
                }
            }
            
        }
        private void InternalVersionCheck()
        {
            SuccessfullyChecked = false;
            
            if (VersionCheck.State == VersionCheckState.NEWER_ON_SERVER)
            {
                var serverVersion = VersionCheck.LastResponse;
                if (serverVersion.Data != null && serverVersion.Data.IsValid())
                {
                    string title = LanguageProvider.currentLanguage.getText("UPDATE_QUESTION_TITLE");
                    string message = LanguageProvider.currentLanguage.getText("UPDATE_QUESTION_NEW_VERSION_EXISTS");
                    string acceptOption = LanguageProvider.currentLanguage.getText("UPDATE_QUESTION_DOWNLOAD_NOW");
                    string cancelOption = LanguageProvider.currentLanguage.getText("UPDATE_QUESTION_IGNORE_FOR_7_DAYS");
                    
                    bool ignoreChecked;

                    // Accepting leads to the space check and download; cancelling only logs, yet
                    // still counts as a successful check.
                    if (NativeTaskDialog.ShowTaskDialog("UPDATE", 604800, title, message, acceptOption, cancelOption, out ignoreChecked))
                    {
                        Debug.Log("[UPDATE]User accepted update");
                        // Check if there is enough disk space for the download;
                        string directoryPath = GetDownloadsFolder();
                        // Required free space is twice the package size plus 300 MiB, in the same
                        // units as AvailableFreeSpace: a Size of 200,000,000 needs more than
                        // 714,572,800 free bytes.
                        var requestedSize = serverVersion.Data.Size * 2 + 300 * 1024 * 1024;
                        if (!Directory.Exists(directoryPath))
                        {
                            Debug.Log("[UPDATE]Creating downloads directory: "+directoryPath);
                            try
                            {
                                Directory.CreateDirectory(directoryPath);
                                Debug.Log("[UPDATE]Downloads directory created: "+directoryPath);
                            }
                            catch
                            {
                                Debug.Log("[UPDATE]Error creating downloads directory");
                                this.ErrorMessage =
                                    LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_FOLDER_ERROR");
                                return;
                            }
                        }

                        DriveInfo targetDrive = null;
                        try
                        {
                            targetDrive = new DriveInfo(directoryPath);
                            if(targetDrive == null)
                            {
                                Debug.Log("[UPDATE]Error creating drive info");
                                throw new IOException("[UPDATE]Error creating drive");   
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log("[UPDATE]Error creating drive info: "+e);
                            this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_SPACE_DETECTION_ERROR");
                            return;
                        }
                        // The comparison is strict, so free space exactly equal to requestedSize
                        // also takes the no-space branch.
                        if (targetDrive.AvailableFreeSpace > requestedSize)
                        {
                            InternalDownloadStates status = DownloadUpdate();
                            if (status != InternalDownloadStates.OK)
                            {
                                Debug.Log("[UPDATE]Error downloading update");
                                // Only these two states set code (4) and return early, leaving
                                // SuccessfullyChecked false so the caller shows the fallback.
                                if (status == InternalDownloadStates.LOCAL_FILE_ERROR || status == InternalDownloadStates.ALLREADY_SHOWING)
                                {
                                    this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR")+"(4)";
                                    return;
                                }
                            }
                            Debug.Log("[UPDATE]Downloading update");
                            // From here until a final Curl state or a cancel, only clicks accepted
                            // by FilterClicks get through.
                            MouseEventProccessor.Instance.MouseEventFilter = this.FilterClicks;
                        }
                        else
                        {
                            this.ErrorMessage = string.Format(LanguageProvider.currentLanguage.getText("UPDATE_NO_DISK_SPACE_ERROR"), targetDrive.Name);
                            Debug.Log("[UPDATE]Not enough space for download");
                            // The fallback is shown here directly, and the method then goes on to
                            // mark the check successful, so CheckForUpdates does not show it a
                            // second time.
                            ShowFallback();
                        }
                    }
                    else
                    {
                        Debug.Log("[UPDATE]User declined update");
                    }
                }
                else
                {
                    Debug.Log("[UPDATE]Invalid version data");
                    this.ErrorMessage =
                        LanguageProvider.currentLanguage.getText("UPDATE_ERROR_SERVERS_VERSION") 
                        + LanguageProvider.currentLanguage.getText("UPDATE_ERROR_TITLE");
                    return;
                }
            }
            else
            {
                Debug.Log("[UPDATE]No update available: " + VersionCheck.State);
            }
            
            SuccessfullyChecked = true;
        }

        /// <summary>
        /// Returns true only for the given close button when one was passed in; otherwise for
        /// objects whose name contains "close" or "exit" in any case, so "BtnExit" passes and an
        /// unnamed object does not.
        /// </summary>
        private bool FilterClicks(Behaviour target)
        {
            if (InterfaceCloseButton != null)
            {
                return target.gameObject == InterfaceCloseButton;
            }
            if (target.gameObject == null || target.gameObject.name == null || target.gameObject.name.Length == 0)
            {
                return false;
            }
            string[] closeNameParts = new string[]
            {
                "close",
                "exit"
            };
            
            foreach (string part in closeNameParts)
            {
                if (target.gameObject.name.ToLower().Contains(part))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Result of DownloadUpdate; OK means the transfer started and the progress bar is showing.
        /// </summary>
        private enum InternalDownloadStates
        {
            ALLREADY_SHOWING,
            LOCAL_FILE_ERROR,
            CURL_ERROR,
            OK,
        }
        
        /// <summary>
        /// Refuses to start while a progress bar is already showing, so two downloads cannot share
        /// it.
        /// </summary>
        private InternalDownloadStates DownloadUpdate()
        {
            if(NativeProgressBar.Instance.IsShowing)
            {
                return InternalDownloadStates.ALLREADY_SHOWING;
            }
            Curl = new CurlHelper();
            var updateURL = VersionCheck.LastResponse.Data.URL;
            //Construct the output path, in DOWNLOADS folder;
            string outPath = Path.Combine(GetDownloadsFolder(), Path.GetFileName(new Uri(updateURL).AbsolutePath));
            Curl.Init(updateURL, new FileInfo(outPath));

            if(Curl.State == CurlState.LOCAL_ERROR || Curl.State == CurlState.NETWORK_ERROR)
            {
                Debug.LogError("[UPDATE]Error starting download");
                this.ErrorMessage =LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") + "(1)";
                return InternalDownloadStates.LOCAL_FILE_ERROR;
            }

            // Handlers are attached after Init has been checked but before Download starts, so no
            // state, progress or ETA event from the transfer is missed.
            Curl.StateChanged += CurlOnStateChanged;
            Curl.Progress += CurlOnProgress;
            Curl.ETAChanged += CurlOnETAChanged;
            Curl.Download(true);
            // The cancel handler, the progress bar and FinalSetupPath are set only when the
            // download really started; slot 0 of the bar holds the status line and slot 2 the ETA.
            if (Curl.IsNormalState())
            {
                NativeProgressBar.Instance.OnCancel += OnProgressBarCanceled;
                NativeProgressBar.Instance.Show(LanguageProvider.currentLanguage.getText("UPDATE_QUESTION_TITLE"), 100);
                NativeProgressBar.Instance.SetText(LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOADING"), 0);
                NativeProgressBar.Instance.SetText(this.GetETAText(LanguageProvider.currentLanguage.getText("UPDATE_ETA_CALCULATING")), 2);
                FinalSetupPath = outPath;
                return InternalDownloadStates.OK;
            }
            return InternalDownloadStates.CURL_ERROR;
        }


        private void CurlOnProgress(CurlHelper target, int precent)
        {
            // Keeps the bar within 0 to 100, the maximum passed to Show: 120 shows as 100 and -5
            // as 0.
            precent = Mathf.Clamp(precent, 0, 100);
            NativeProgressBar.Instance.UpdateProgress(precent);
        }

        private void CurlOnETAChanged(CurlHelper target, string eta)
        {
            NativeProgressBar.Instance.SetText(GetETAText(eta),2);
        }

        /// <summary>
        /// Handles every state change: COMPLETED launches the updater and quits, error states map
        /// to codes (1) and (2), WORKING needs nothing, and any other state only records code (3).
        /// </summary>
        private void CurlOnStateChanged(CurlHelper target)
        {
            Debug.Log("[UPDATE]CURL state changed: "+target.State);
            switch (target.State)
            {
                case CurlState.COMPLETED:
                {
                    MouseEventProccessor.Instance.MouseEventFilter = null;
                    NativeProgressBar.Instance.Close();
                    if (LaunchSetupAfterExit())
                    {
                        // Copying the delegate first means the null check and the call use the
                        // same invocation list.
                        Action delegatesCopy = OnDownloadComplete;
                        
                        if (delegatesCopy != null)
                        {
                            delegatesCopy();
                        }
                        // The app quits only after the updater process was confirmed running; if
                        // the launch fails, the fallback is shown instead.
                        Application.Quit();
                    }
                    else
                    {                        
                        Debug.LogError("[UPDATE]Error launching setup");
                        ShowFallback();
                    }
                    break;
                }
                case CurlState.NETWORK_ERROR:
                case CurlState.LOCAL_ERROR:
                    MouseEventProccessor.Instance.MouseEventFilter = null;
                    this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") + "(1)";
                    ShowFallback();
                    break;
                case CurlState.CURL_ERROR:
                    MouseEventProccessor.Instance.MouseEventFilter = null;
                    this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") + "(2)";
                    ShowFallback();
                    break;
                case CurlState.WORKING:
                    break;
                default:
                    this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") + "(3)";
                    Debug.LogError("[UPDATE]Invalid CURL state: " + Enum.GetName(typeof(CurlState), target.State));
                    break;
            }
        }

        /// <summary>
        /// Stops the transfer and detaches all Curl handlers so no later state change can open a
        /// second fallback or reach the closed bar.
        /// </summary>
        private void OnProgressBarCanceled()
        {
            Debug.Log("[UPDATE]Download canceled");
            this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_USER_CANCELLING");
            MouseEventProccessor.Instance.MouseEventFilter = null;
            Curl.Cancel();
            Curl.StateChanged -= CurlOnStateChanged;
            Curl.Progress -= CurlOnProgress;
            Curl.ETAChanged -= CurlOnETAChanged;
            ShowFallback();
        }

        /// <summary>
        /// Blank or null ETA text falls back to the calculating text: "  2 min " becomes the
        /// UPDATE_ETA prefix plus "2 min".
        /// </summary>
        private string GetETAText(string eta)
        {
            Debug.Log("[UPDATE]ETA: "+eta);
            string prefix = LanguageProvider.currentLanguage.getText("UPDATE_ETA");
            eta = eta?.Trim();
            string final = LanguageProvider.currentLanguage.getText("UPDATE_ETA_CALCULATING");
            if (!string.IsNullOrEmpty(eta))
            {
                final = eta;
            }
            return prefix + final;
        }

        /// <summary>
        /// Closes any open progress bar first so the message box is not left behind it.
        /// </summary>
        private void ShowFallback()
        {
            if (NativeProgressBar.Instance.IsShowing)
            {
                NativeProgressBar.Instance.Close();
            }
            var baseMessage = LanguageProvider.currentLanguage.getText("UPDATE_AUTO_FAILED_MESSAGE");
            var errorMessage = LanguageProvider.currentLanguage.getText("UPDATE_ERROR") + this.ErrorMessage;
            // With an error, the text is UPDATE_ERROR, then ErrorMessage, a newline and the base
            // message; without one, only the base message.
            if(NativeMessageBox.ShowYesNoDialog(string.IsNullOrEmpty(ErrorMessage) ? baseMessage : errorMessage + "\n" + baseMessage,
                   LanguageProvider.currentLanguage.getText("UPDATE_AUTO_FAILED_TITLE"))){
                // The random cache_guard value makes each opened address different.
                Application.OpenURL(
                    "https://publisher.example/index.php?page=product&ID=" +
                    ProductConfig.getInstance().PRODUCT_ID+"&cache_guard="+Random.value.ToString());
            }
            else
            {
                Debug.Log("[UPDATE]User declined to open the URL");
            }
        }
        /// <summary>
        /// Shell32 export used to look up a known folder by GUID; its return code is not checked,
        /// and a blank result is handled by GetDownloadsFolder.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStruct)] 
            System.Guid rfid, 
            uint dwFlags, 
            IntPtr hToken, 
            out IntPtr ppszPath);
        /// <summary>
        /// Asks shell32 for the known folder with the fixed GUID and falls back to
        /// UserProfile\Downloads when the call throws or returns a blank path.
        /// </summary>
        private string GetDownloadsFolder()
        {
            try
            {
                IntPtr pathPtr;
                SHGetKnownFolderPath(new System.Guid("374DE290-123F-4565-9164-39C4925E467B"), 0, IntPtr.Zero, out pathPtr);
                string path = System.Runtime.InteropServices.Marshal.PtrToStringUni(pathPtr);
                // The shell allocates the returned string, so it is copied into a managed string
                // first and the native buffer is freed right after.
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pathPtr);
    
                if (!string.IsNullOrWhiteSpace(path))
                    return path.Trim();
            }
            catch { /* fallback below */ }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }
        /// <summary>
        /// Shows a completion dialog, then starts Tools\Updater.exe, found relative to the working
        /// directory, with this process's PID and the installer path. It returns true only if the
        /// updater started and is still running.
        /// </summary>
        private bool LaunchSetupAfterExit()
        {

            System.Threading.Thread.Sleep(1000);
            NativeMessageBox.ShowInfoDialog(
                LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_COMPLETE"),
                LanguageProvider.currentLanguage.getText("UPDATE_COMPLETE_TITLE"));
            

            
            int parentPID = System.Diagnostics.Process.GetCurrentProcess().Id;
            // For PID 1234 and an installer at C:\D\setup.exe the arguments are /PID=1234
            // /INSTALLER="C:\D\setup.exe"; the quotes keep paths with spaces intact.
            string commandLineArgs = $"/PID={parentPID} /INSTALLER=\"{FinalSetupPath}\"";
            
            // Get path to Updater.exe
            FileInfo updaterPath = new FileInfo(Path.Combine(".", "Tools", "Updater.exe"));
            
            // Verify the updater exists
            if(!File.Exists(updaterPath.FullName))
            {
                Debug.Log("[ERROR] Updater.exe not found at: " + updaterPath.FullName);
                this.ErrorMessage = LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") + "(6)";
                return false;
            }
            
            Debug.Log("[UPDATE]Launching setup with args: "+commandLineArgs + " file: "+updaterPath.FullName);
            // Create process to launch setup
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
            {
                FileName = updaterPath.FullName,
                Arguments = commandLineArgs,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = true,
            };
            
            // Launch the setup process
            try
            {
                var process =System.Diagnostics.Process.Start(startInfo);
                Debug.Log("[UPDATE]Setup launcher started");
                // An updater that has already exited counts as a failure, even though no
                // ErrorMessage is set for that case.
                return process != null && !process.HasExited;
            }
            catch(Exception e)
            {
                Debug.Log("[UPDATE]Error starting setup launcher: "+e.Message);
                this.ErrorMessage =LanguageProvider.currentLanguage.getText("UPDATE_DOWNLOAD_ERROR") +"(5)";
                return false;
            }
        }

    }
}
