/*
 * On click, starts EDUTeacherUtil.exe from the Mapa folder under the current directory, with that
 * folder as its working directory, then closes the app.
 */
using System.Diagnostics;
using System.IO;
using SelbeRio.Events;
using SelbeRio.Interface;
using SelbeRio.Interface.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class MapaButton : MonoBehaviour
{

    private bool canClick = true;

    void Start()
    {
        this.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doClick;
    }

    private void doClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {

            // The path is relative to the process's current directory and uses Windows backslash
            // separators.
            DirectoryInfo dir = new DirectoryInfo(".");

            ProcessStartInfo startInfo = new ProcessStartInfo(dir.FullName + "\\Mapa\\EDUTeacherUtil.exe");

            startInfo.WorkingDirectory = dir.FullName + "\\Mapa\\";

            Process.Start(startInfo);
            
            InterfaceCloseButton.CloseApp();
        }
    }
}
