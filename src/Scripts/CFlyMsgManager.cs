/*
 * Queues text messages and shows at most five at once as labels under the form root. Each label
 * rises 40 units per second for 2 seconds, fading during its last second, and is then destroyed.
 * AddMsg enqueues a message and fills free slots at once. Update ages and moves the shown labels,
 * drops expired ones, then refills from the queue, so waiting messages appear in arrival order as
 * slots free. On logout both the queue and the shown labels are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Utility;

/// <summary>
/// 飄浮文字 : 畫面中央往上飄的訊息, 同時最多顯示數則, 其餘排隊
/// </summary>
public class CFlyMsgManager : CBaseManage
{
	private const string C_LabelPrefab = "Prefabs/FlyMsgLabel";
	private const int C_MaxShow = 5;
	private const float C_ShowTime = 2f;
	private const float C_FlySpeed = 40f;		// 每秒上升
	private const float C_LineHeight = 30f;

	private class CFlyMsg
	{
		public UILabel Label;
		public float LeftTime;
	}

	private Queue<string> m_tWaitMsg = new Queue<string>();
	private List<CFlyMsg> m_tShowMsg = new List<CFlyMsg>();

	public void AddMsg(string strMsg)
	{
		if (string.IsNullOrEmpty(strMsg))
			return;
		m_tWaitMsg.Enqueue(strMsg);
		ShowWaiting();
	}

	private void ShowWaiting()
	{
		// Stops when the queue is empty or five labels are up; the rest wait for Update to free
		// slots.
		while (m_tWaitMsg.Count > 0 && m_tShowMsg.Count < C_MaxShow)
		{
			string strMsg = m_tWaitMsg.Dequeue();
			GameObject goParent = WL.FormRoot;
			// If the prefab does not load, a bare GameObject with a UILabel is made instead,
			// parented to the form root when there is one.
			GameObject goLabel = g_Func.LoadPrefabFormResources(C_LabelPrefab, (goParent != null) ? goParent.transform : null);
			if (goLabel == null)
			{
				goLabel = new GameObject("FlyMsgLabel");
				if (goParent != null)
					goLabel.transform.parent = goParent.transform;
				goLabel.AddComponent<UILabel>();
			}
			CFlyMsg cMsg = new CFlyMsg();
			cMsg.Label = goLabel.GetComponent<UILabel>();
			if (cMsg.Label == null)
				cMsg.Label = goLabel.AddComponent<UILabel>();
			cMsg.Label.text = strMsg;
			cMsg.LeftTime = C_ShowTime;
			// Starts below the labels already shown, by count: with two up, the new one starts at
			// y = -60.
			goLabel.transform.localPosition = new Vector3(0f, -C_LineHeight * m_tShowMsg.Count, 0f);
			m_tShowMsg.Add(cMsg);
		}
	}

	void Update()
	{
		// Walks backward so RemoveAt does not skip the next entry.
		for (int i = m_tShowMsg.Count - 1; i >= 0; i--)
		{
			CFlyMsg cMsg = m_tShowMsg[i];
			cMsg.LeftTime -= Time.deltaTime;
			// A label destroyed elsewhere is dropped from the list along with expired ones.
			if (cMsg.Label == null || cMsg.LeftTime <= 0f)
			{
				if (cMsg.Label != null)
					g_Func.DestroyAndGC(cMsg.Label.gameObject, false);
				m_tShowMsg.RemoveAt(i);
				continue;
			}
			cMsg.Label.transform.localPosition += new Vector3(0f, C_FlySpeed * Time.deltaTime, 0f);
			// LeftTime / 2 * 2 equals LeftTime, so alpha stays 1 until the last second; at 0.5
			// seconds left it is 0.5.
			cMsg.Label.alpha = Mathf.Clamp01(cMsg.LeftTime / C_ShowTime * 2f);
		}
		// Refills slots freed this frame from the queue.
		ShowWaiting();
	}

	/// <summary>
	/// 登出時清除所有訊息
	/// </summary>
	public void OnLogoutClear()
	{
		m_tWaitMsg.Clear();
		for (int i = 0; i < m_tShowMsg.Count; i++)
		{
			if (m_tShowMsg[i].Label != null)
				g_Func.DestroyAndGC(m_tShowMsg[i].Label.gameObject, false);
		}
		m_tShowMsg.Clear();
	}

	public override void ResetOnLogout()
	{
		OnLogoutClear();
	}
}
