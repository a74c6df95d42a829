/*
 * Shows a native yes/no task dialog with a checkbox that lets the user suppress the question, and
 * stores that choice in PlayerPrefs under the given ID. A suppression may carry an expiry time in
 * Unix seconds. That expiry is checked and cleared before deciding whether to show the dialog.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SelbeRio.Visual.Native
{
    public class NativeTaskDialog
    {
        const int MB_YES = 6;
        const int MB_NO = 7;

        [DllImport("TaskDialog", CharSet = CharSet.Unicode)]
        static extern int ShowTaskDialogWithCheckbox(
            string title,
            string instruction,
            string content,
            string checkboxText,
            out bool checkboxChecked);

        public static bool ShowTaskDialog(
            string ID,
            int expireAfter,
            string title,
            string instruction,
            string content,
            string checkboxText,
            out bool checkboxChecked)
        {
            // If supression ID expired, delete it
            if (PlayerPrefs.HasKey("SURPRESS_EXPIRE_" + ID))
            {
                int expireTime = PlayerPrefs.GetInt("SURPRESS_EXPIRE_" + ID);
                // Seconds since the Unix epoch, truncated to int; this is the same clock used when
                // the expiry was written.
                int currentTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

                // Once the stored time has passed, both keys are removed, so the dialog shows
                // again on this same call.
                if (expireTime < currentTime)
                {
                    PlayerPrefs.DeleteKey("SURPRESS_EXPIRE_" + ID);
                    PlayerPrefs.DeleteKey("SURPRESS_ID_" + ID);
                }
            }

            // Check if the task dialog should be suppressed
            if (PlayerPrefs.HasKey("SURPRESS_ID_" + ID))
            {
                Debug.LogWarning($"Question with ID {ID} was suppressed");
                // A suppressed question reports a checked box and a false result without showing
                // anything.
                checkboxChecked = true;
                return false;
            }

            // Show the task dialog
            int result = ShowTaskDialogWithCheckbox(
                title, instruction, content, checkboxText, out bool checkboxIsChecked);

            // If checkbox is checked, remember the suppression ID
            if (checkboxIsChecked)
            {
                PlayerPrefs.SetInt($"SURPRESS_ID_{ID}", 1);

                // A negative expireAfter stores no expiry, so the suppression lasts until its key
                // is deleted. For example, expireAfter 3600 at time 1,000,000 stores 1,003,600.
                if (expireAfter >= 0)
                {
                    int currentTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                    PlayerPrefs.SetInt($"SURPRESS_EXPIRE_{ID}", currentTime + expireAfter);
                }
            }
            checkboxChecked = checkboxIsChecked;

            // Return result of the dialog
            return result == MB_YES;
        }
    }
}
