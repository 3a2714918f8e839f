// Stands in for the Alipay payment plug-in: takes the order and answers it unpaid (no payment app here, no money moves).
using UnityEngine;

public class CAlipayPlugin : MonoBehaviour
{
	public void doAlipayBuyGold(string userId, string dbNo, string serverId, string account, string money, string subject)
	{
		Debug.Log("Alipay: " + subject + " (" + money + ") not paid");
	}
}
