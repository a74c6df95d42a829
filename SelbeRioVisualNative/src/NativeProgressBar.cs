/*
 * Wraps a native progress dialog library in one Unity component that persists across scenes.
 * Callers get the component through Instance, call Show, optionally SetText and UpdateProgress,
 * and finally Close. Every call except Show does nothing while no dialog is open. A coroutine
 * polls the native dialog for cancellation and raises OnCancel.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SelbeRio.Visual.Native
{
    public class NativeProgressBar : MonoBehaviour
    {
        /// <summary>
        /// Created lazily by Instance; its GameObject survives scene loads, so one dialog state is
        /// shared by all callers.
        /// </summary>
        static NativeProgressBar _Instance;
        bool _IsShowing;

        [DllImport("ProgressDialog", CharSet = CharSet.Unicode)]
        private static extern void ShowProgressDialog(string title, int total);
        [DllImport("ProgressDialog")]
        private static extern void UpdateProgress(int value, int total);
        [DllImport("ProgressDialog")]
        private static extern void CloseProgressDialog();
        [DllImport("ProgressDialog")]
        private static extern bool CheckUserCanceled();
        [DllImport("ProgressDialog", CharSet = CharSet.Unicode)]
        private static extern void SetProgressText(int lineIndex, string text);

        public static NativeProgressBar Instance
        {
            get
            {
                if (_Instance == null)
                {
                    var go       = new GameObject("NATIVE_PROGRESS_BAR");
                    DontDestroyOnLoad(go);
                    _Instance = go.AddComponent<NativeProgressBar>();
                }
                return _Instance;
            }
        }

        public bool IsShowing => _IsShowing;
        public event Action OnCancel;
        /// <summary>
        /// Total from the Show call that opened the dialog; UpdateProgress reuses it so callers
        /// pass only the current value.
        /// </summary>
        int MaxValue;

        /// <summary>
        /// Polling starts as soon as the component is added and runs once per frame while the
        /// application plays; the native cancel flag is queried only while a dialog is shown.
        /// </summary>
        void Awake() => StartCoroutine(MonitorProgressbar());
        IEnumerator MonitorProgressbar()
        {
            while (Application.isPlaying)
            {
                if (_IsShowing && CheckUserCanceled())
                    OnCancel?.Invoke();
                yield return null;
            }
        }
        public void Show(string title, int total)
        {
            // A Show call while the dialog is already open is ignored entirely, so its title and
            // total are discarded.
            if (!_IsShowing)
            {
                ShowProgressDialog(title, total);
                MaxValue = total;
                _IsShowing = true;
            }
        }

        /// <summary>
        /// Sets a line of text in the progress dialog.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="lineIndex">0&lt;=lineIndex&lt;=3</param>
        public void SetText(string text, int lineIndex = 0)
        {
            if (lineIndex < 0 || lineIndex > 3)
                throw new ArgumentOutOfRangeException ("lineIndex", "lineIndex must be between 0 and 2");
            if (_IsShowing)
                SetProgressText(lineIndex, text);
        }

        /// <summary>
        /// Updates the progress value
        /// </summary>
        public void UpdateProgress(int value)
        {
            if (_IsShowing)
                UpdateProgress(value, MaxValue);
        }

        /// <summary>
        /// Closes the progress dialog
        /// </summary>
        public void Close()
        {
            if (_IsShowing)
            {
                CloseProgressDialog();
                _IsShowing = false;
            }
        }
        /// <summary>
        /// Closes the native dialog on quit so it does not stay open after the application ends.
        /// </summary>
        private void OnApplicationQuit() => Close();
    }
}
