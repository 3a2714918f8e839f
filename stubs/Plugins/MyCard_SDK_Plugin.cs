// Stands in for the MyCard payment SDK plug-in: BuyMyCard runs as a coroutine, waits a frame for the SDK's answer and reports the order unpaid.
using System.Collections;
using UnityEngine;

public class MyCard_SDK_Plugin : MonoBehaviour
{
	public IEnumerator BuyMyCard(int amount)
	{
		yield return null;
		Debug.Log("MyCard: " + amount + " not paid");
	}
}
