// Stands in for the Alipay payment plug-in: takes the order and answers it unpaid (no payment app here, no money moves).
using UnityEngine;

public class CAlipayPlugin : MonoBehaviour
{
	public string LastOrder { get; private set; }
	public bool LastPaid { get; private set; }

	public void doAlipayBuyGold(string userId, string dbNo, string serverId, string account, string money, string subject)
	{
		LastOrder = "uid=" + userId + "&db=" + dbNo + "&server=" + serverId + "&account=" + account + "&money=" + money + "&subject=" + subject;
		LastPaid = false;
		Debug.Log("Alipay: " + subject + " (" + money + ") not paid");
	}
}
