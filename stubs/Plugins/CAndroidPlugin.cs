// Stands in for the game's Android Java plug-in: reports the free RAM of this machine in MB.
using System;

public static class CAndroidPlugin
{
	// 可用記憶體(MB)
	public static long GetFreeRamSize()
	{
		GCMemoryInfo info = GC.GetGCMemoryInfo();
		long lFree = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
		if (lFree < 0)
			lFree = 0;
		return lFree / (1024 * 1024);
	}
}
