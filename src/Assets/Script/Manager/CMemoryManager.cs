using System;
using UnityEngine;

public class CMemoryManager : MonoBehaviour
{
    const float C_CheckCD = 90;

    /// <summary>
    /// Starts at the current time, so the first Update samples memory at once.
    /// </summary>
    DateTime m_tNextCheckTime = DateTime.Now;
    public bool AutoCheck = true;
    /// <summary>
    /// -1 means not sampled yet, and CanDownloadRoleAtlas then allows downloads.
    /// </summary>
    public long FreeMemory = -1;//单位:M

    public static long GetFreeMemory()
    {
        return CAndroidPlugin.GetFreeRamSize();
    }

    void Update()
    {
        if (!AutoCheck)
            return;

        if (DateTime.Now < m_tNextCheckTime)
            return;
        // The next sample comes 90 seconds later, even while AutoCheck stays on.
        m_tNextCheckTime = DateTime.Now.AddSeconds(C_CheckCD);

        FreeMemory = GetFreeMemory();
    }

    //可用内存小于100M时，禁止下载角色图集。
    public bool CanDownloadRoleAtlas()
    {
        // While WL.IsFighting is true this always allows; e.g. 80 free while not fighting returns
        // false.
        if (FreeMemory != -1 && WL.IsFighting == false && FreeMemory < 100)
            return false;
        return true;
    }
}
