// Stands in for the MyCard payment SDK plug-in: BuyMyCard runs as a coroutine, waits a frame for the SDK's answer and reports the order unpaid.
using System.Collections;
using UnityEngine;

public class MyCard_SDK_Plugin : MonoBehaviour
{
	public int LastAmount { get; private set; }
	public bool IsBuying { get; private set; }
	public bool LastPaid { get; private set; }

	public IEnumerator BuyMyCard(int amount)
	{
		LastAmount = amount;
		LastPaid = false;
		IsBuying = true;
		yield return null;
		IsBuying = false;
		Debug.Log("MyCard: " + amount + " not paid");
	}
}
