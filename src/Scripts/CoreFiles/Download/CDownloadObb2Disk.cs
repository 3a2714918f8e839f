/*
 * MonoBehaviour with a single private package-name constant and no behaviour.
 */
using UnityEngine;

public class CDownloadObb2Disk : MonoBehaviour {
    private const string C_STR_PackageName = "com.mironex.ugonline";
}
