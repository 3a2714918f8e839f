// Stands in for the WeChat Pay plug-in: takes the order (money in cents) and answers it unpaid (no payment app here, no money moves).
using UnityEngine;

public class CWeixinPlugin : MonoBehaviour
{
	public string LastOrder { get; private set; }
	public bool LastPaid { get; private set; }

	public void doWeiXinBuyGold(string userId, string dbNo, string serverId, string account, string moneyCents, string subject)
	{
		LastOrder = "uid=" + userId + "&db=" + dbNo + "&server=" + serverId + "&account=" + account + "&total_fee=" + moneyCents + "&body=" + subject;
		LastPaid = false;
		Debug.Log("WeiXin: " + subject + " (" + moneyCents + ") not paid");
	}
}
