// Stands in for the WeChat Pay plug-in: takes the order (money in cents) and answers it unpaid (no payment app here, no money moves).
using UnityEngine;

public class CWeixinPlugin : MonoBehaviour
{
	public void doWeiXinBuyGold(string userId, string dbNo, string serverId, string account, string moneyCents, string subject)
	{
		Debug.Log("WeiXin: " + subject + " (" + moneyCents + ") not paid");
	}
}
