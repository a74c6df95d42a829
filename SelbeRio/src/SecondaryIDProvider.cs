/*
 * Supplies an ID of type HW_ID_2 built from hardware values. RequestID starts one background task
 * that collects CPU, disk serial, GPU, RAM capacity, product UUID and PCI adapter MAC values. It
 * tries wmic.exe first, then a PowerShell Get-CimInstance script. A coroutine polls that task each
 * frame and dispatches its string, or INVALID_ID. The result of the PowerShell availability probe
 * is cached in two fields, so powershell.exe is probed at most once per instance.
 */
using SelbeRio.Common;
using SelbeRio.Common.Logging;
using SelbeRio.Interface.DRM.Code.IDProviders;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

public class SecondaryIDProvider : IDProviderBase
{


    PlatformIDType PlatformIDType = PlatformIDType.CreateNew("HW_ID_2", false);

    /// <summary>
    /// Later RequestID calls reuse this single task, so the hardware lookup runs at most once per
    /// instance.
    /// </summary>
    Task<string> MainTask;

    public override void RequestID()
    {
        if (MainTask == null)
        {
            MainTask = Task.Factory.StartNew(TryGetHWInfo);
        }

        // A new monitor coroutine starts on every call, so each request gets its own dispatch even
        // if the task has already finished.
        StandaloneCoroutineHelper.StartCoroutine(MonitorTask(MainTask), "WINDOWS_HARDWARE_ID_MONITOR", StandaloneCoroutineHelper.DestroyMode.DELAYED);
    }

    private System.Collections.IEnumerator MonitorTask(Task<string> windowsTask)
    {
        while (!windowsTask.IsCompleted && !windowsTask.IsFaulted && !windowsTask.IsCanceled)
        {
            yield return null;
        }

        // TryGetHWInfo catches the WMIC and PowerShell failures itself and returns INVALID_ID.
        // This branch covers exceptions outside those catches, such as one from
        // HWHashRep.ToString.
        if (windowsTask.IsFaulted || windowsTask.IsCanceled)
        {
            UnityEngine.Debug.LogError("Fetching ID Failed!");
            DispatchIDRecived(INVALID_ID);
        }
        else
        {
            var _ = windowsTask.Result;
            DispatchIDRecived(windowsTask.Result);
        }
    }


    /// <summary>
    /// Runs on a worker thread. WMIC is skipped when edu_disable_wmic or edu_disable_wmic.txt
    /// exists in the user's Documents folder. PowerShell is tried whenever hw is still null.
    /// Exceptions from either source are swallowed, so control moves on to the next source or to
    /// INVALID_ID.
    /// </summary>
    private string TryGetHWInfo()
    {
        bool usedPowerShell = false;


        HWHashRep hw = null;

        var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (!File.Exists(documentsPath + "/edu_disable_wmic") && !File.Exists(documentsPath + "/edu_disable_wmic.txt"))
        {
            try
            {
                hw = GetHWInfoWMIC();
            }
            catch (Exception e) { e.ToString(); }
        }

        if(hw == null)
        {
            try {
                hw = GetHwInfoPS();
                // This is set even when GetHwInfoPS returns null, but it is only read below when
                // hw is non-null.
                usedPowerShell = true;
            }
            catch (Exception e) { e.ToString(); }
        }

        if(hw != null)
        {
            UnityEngine.Debug.Log("used powershell: " + usedPowerShell.ToString());
            // Logs which source supplied the values, then passes that flag, together with true, to
            // HWHashRep.ToString.
            return hw.ToString(true, usedPowerShell);
        }

        EDULogger.Log("Failed to get hardware info", "DRM");
        return INVALID_ID;
    }

    /// <summary>
    /// Older form that joins six WMIC queries into one semicolon-separated string. Within each
    /// query, the value lines are Base64-encoded and joined with commas, instead of being returned
    /// as an HWHashRep.
    /// </summary>
    [Obsolete]
    private string GetHWInfoOld()
    {
        string info = "";
        info += GetHWInfoOld("CPU", "Name") + ";";
        info += GetHWInfoOld("DiskDrive", "SerialNumber") + ";";
        info += GetHWInfoOld("path Win32_VideoController", "Name") + ";";
        info += GetHWInfoOld("MemoryChip", "Capacity") + ";";
        info += GetHWInfoOld("nic where \"PNPDeviceID LIKE 'PCI%'\"", "MacAddress") + ";";
        info += GetHWInfoOld("csproduct", "UUID");
        return info;
    }


    [Obsolete]
    private string GetHWInfoOld(string devName, string propName)
    {
        Process Process_wmic = Process.Start(new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"wbem\wmic.exe"))
        {
            CreateNoWindow = true,
            Arguments = devName + " GET " + propName,
            UseShellExecute = false,
            WindowStyle = ProcessWindowStyle.Hidden,
            RedirectStandardOutput = true
        });

        Process_wmic.WaitForExit();

        string line;
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        while ((line = Process_wmic.StandardOutput.ReadLine()) != null)
        {
            if (!string.IsNullOrEmpty(line.Trim()))
            {
                if (!line.Trim().StartsWith(propName))
                {
                    values.Add(SelbeRio.Common.StringUtils.Base64Encode(line.Trim()));
                }
            }


        }
        return string.Join(",", values.ToArray());
    }





    /// <summary>
    /// The six queries run one after another. Any throw, for example a missing wmic.exe, drops the
    /// whole record so that TryGetHWInfo falls back to PowerShell.
    /// </summary>
    private HWHashRep GetHWInfoWMIC()
    {
        return new HWHashRep
        {
            CPUName = GetHWInfoWMIC("CPU", "Name"),
            DiskSerial = GetHWInfoWMIC("DiskDrive", "SerialNumber"),
            GPUName = GetHWInfoWMIC("path Win32_VideoController", "Name"),
            RAMCapacity = GetHWInfoWMIC("MemoryChip", "Capacity"),
            UUID = GetHWInfoWMIC("csproduct", "UUID"),
            MacAddress = GetHWInfoWMIC("nic where \"PNPDeviceID LIKE 'PCI%'\"", "MacAddress"),
        };
    }




    /// <summary>
    /// Runs "wmic &lt;devName&gt; GET &lt;propName&gt;" with no window and returns every non-blank
    /// trimmed line except the header. For example, output lines "SerialNumber", "ABC123" and ""
    /// yield ["ABC123"].
    /// </summary>
    private string[] GetHWInfoWMIC(string devName, string propName)
    {

        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"wbem\wmic.exe");
        if (!File.Exists(path))
        {
            throw new InvalidOperationException("Wmic not found");
        }

        Process Process_wmic = Process.Start(new ProcessStartInfo(path)
        {
            CreateNoWindow = true,
            Arguments = devName + " GET " + propName,
            UseShellExecute = false,
            WindowStyle = ProcessWindowStyle.Hidden,
            RedirectStandardOutput = true,
            
        });

        Process_wmic.WaitForExit();

        string line;
        System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
        while ((line = Process_wmic.StandardOutput.ReadLine()) != null)
        {
            if (!string.IsNullOrEmpty(line.Trim()))
            {
                // The header is recognised by starting with the property name, so a value line
                // that starts with that name would also be dropped.
                if (!line.Trim().StartsWith(propName))
                {
                    values.Add(line.Trim());
                }
            }
        }

        return values.ToArray();

    }



    /// <summary>
    /// Throws first if PowerShell is unusable. A record is built only when the script output splits
    /// into exactly six sections; any other count returns null.
    /// </summary>
    private HWHashRep GetHwInfoPS()
    {

        DoPowerShellCheck();

        // The marker lines split stdout into sections in query order, matching the indices used
        // below. Doubled single quotes escape the quotes inside the -Filter string.
        string script = @"
            (Get-CimInstance -ClassName Win32_Processor).Name;
            Write-Host '___.___.___';
            (Get-CimInstance -ClassName CIM_DiskDrive).SerialNumber;
            Write-Host '___.___.___';
            (Get-CimInstance -ClassName Win32_VideoController).Name;
            Write-Host '___.___.___';
            (Get-CimInstance -ClassName Win32_PhysicalMemory).Capacity;
            Write-Host '___.___.___';
            (Get-CimInstance -ClassName Win32_ComputerSystemProduct).UUID;
            Write-Host '___.___.___';
            (Get-CimInstance -ClassName CIM_NetworkAdapter -Filter 'PNPDeviceID LIKE ''PCI%''').MacAddress;";

        var some = ExecutePowerShellScript(script);

        // Each section is an array of lines because a class can have several instances. For
        // example, two disks give two serial lines in some[1].
        if(some != null && some.Length == 6)
        {
            return new HWHashRep
            {
                CPUName = some[0],
                DiskSerial = some[1],
                GPUName = some[2],
                RAMCapacity = some[3],
                UUID = some[4],
                MacAddress = some[5]
            };

        }


        return null;
    }


    /// <summary>
    /// Splits stdout on the marker, then splits each section on Environment.NewLine, trimming every
    /// piece. On Windows, "A\r\nB\r\n___.___.___\r\nC" becomes [["A","B"],["C"]]. An empty section
    /// becomes [""].
    /// </summary>
    private string[][] ExecutePowerShellScript(string script)
    {
        using (Process process = Process.Start(new ProcessStartInfo("powershell.exe")
        {
            Arguments = "-WindowStyle Hidden -NoProfile -ExecutionPolicy Bypass -Command \"" + script + "\"",
            UseShellExecute = false,
            WindowStyle = ProcessWindowStyle.Hidden,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,

        }))
        {

            process.WaitForExit();
            var arr = process.StandardOutput.ReadToEnd().Split(new string[] { "___.___.___" }, StringSplitOptions.None);
            string[][] arr2 = new string[arr.Length][];
            var newLine = Environment.NewLine;
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = arr[i].Trim();
                arr2[i] = arr[i].Split(new string[] { newLine }, StringSplitOptions.None);
                for (int j = 0; j < arr2[i].Length; j++)
                {
                    arr2[i][j] = arr2[i][j].Trim();
                }
            }
            return arr2;
        }
    }


    /// <summary>
    /// Checks is powershell and all required commands to get hardware info are present on the system
    /// </summary>
    /// <exception cref="InvalidOperationException">If passed we are good. It passed we are thrown exeption that should be catched</exception>
    private void DoPowerShellCheck()
    {
        // Returns normally only when PowerShell has Get-CimInstance; otherwise it throws
        // InvalidOperationException. Only the first call launches a probe, and later calls reuse
        // the cached answer.
        if(HasPowerShellCached && !HasPowerShell)
        {
            throw new InvalidOperationException("Powershell cannot be used");
        }

        if(!HasPowerShellCached)
        {
            // Marked as cached before the probe, so a launch that throws is remembered as
            // unavailable and is not retried.
            HasPowerShellCached = true;
            try
            {


                Process process = Process.Start(new ProcessStartInfo("powershell.exe")
                {
                    Arguments = $"-WindowStyle Hidden -NoProfile -ExecutionPolicy Bypass -Command \"(Get-Command -Name 'Get-CimInstance' -ErrorAction SilentlyContinue) -ne $null\"",
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    

                });


                process.WaitForExit();

                string result = process.StandardOutput.ReadToEnd();

                // The probe prints True or False. Any other output, including empty output, counts
                // as unavailable.
                if(result.Trim() == "True")
                {
                    HasPowerShell = true;
                }
                else
                {
                    HasPowerShell = false;
                }
            }
            catch (Exception e) 
            { 
                e.ToString();
                HasPowerShell = false;
            }
        }

        if(!HasPowerShell)
        {
            throw new InvalidOperationException("Powershell cannot be used");
        }
        
    }

    /// <summary>
    /// HasPowerShell holds a real answer only once HasPowerShellCached is true.
    /// </summary>
    bool HasPowerShellCached = false;
    bool HasPowerShell = false;

    public override PlatformIDType GetIDType()
    {
        return PlatformIDType;
    }
}
