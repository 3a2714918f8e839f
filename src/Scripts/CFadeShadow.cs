/*
 * Draws three trailing copies of a fighter's body sprite. Each LateUpdate puts the body's
 * position, relative to a chosen parent, and its sprite name at the front of two history lists,
 * and each shadow shows an older entry, dimmer and drawn behind the body. Shadow objects are
 * created lazily under that parent, so SetParentTransform must be called before anything shows,
 * and OnDestroy destroys them explicitly. Changing pose or calling Play clears the history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Utility;

/// <summary>
/// 戰鬥角色移動時的殘影 : 延遲跟隨身體圖, 越後面越淡
/// </summary>
public class CFadeShadow : MonoBehaviour
{
	private const int C_ShadowCount = 3;		// 殘影數
	private const int C_FrameGap = 3;			// 每個殘影落後的幀數
	private const float C_StartAlpha = 0.6f;

	private Transform m_trParent;
	private UISprite m_BodySprite;
	private UISprite[] m_aryShadow = new UISprite[C_ShadowCount];
	private List<Vector3> m_lstPos = new List<Vector3>();
	private List<string> m_lstSprName = new List<string>();
	private bool m_bPlaying = false;
	private E_Pose m_ePose = E_Pose.None;
	private bool m_bFaceTurnRight = false;
	private int m_iStep = 0;

	public E_Pose CurrentPose
	{
		get { return m_ePose; }
		set
		{
			// History is cleared only when the pose actually changes, so setting the same pose
			// again keeps the trail but still resets the fixed step to 0.
			if (m_ePose != value)
				ClearHistory();
			m_ePose = value;
			m_iStep = 0;
		}
	}

	public bool CurrentFaceTurnRight
	{
		get { return m_bFaceTurnRight; }
		set
		{
			m_bFaceTurnRight = value;
			for (int i = 0; i < m_aryShadow.Length; i++)
			{
				if (m_aryShadow[i] != null)
					m_aryShadow[i].transform.localScale = new Vector3(value ? -1f : 1f, 1f, 1f);
			}
		}
	}

	/// <summary> 固定的格 (0 為播放中) </summary>
	public int CurrentStep
	{
		get { return m_iStep; }
		set { m_iStep = value; }
	}

	/// <summary>
	/// 殘影放在哪個物件下
	/// </summary>
	public void SetParentTransform(Transform trParent)
	{
		m_trParent = trParent;
		for (int i = 0; i < m_aryShadow.Length; i++)
		{
			if (m_aryShadow[i] != null)
				m_aryShadow[i].transform.parent = trParent;
		}
	}

	/// <summary>
	/// 開始/停止殘影
	/// </summary>
	public void Play(bool bShow)
	{
		m_bPlaying = bShow;
		// Both starting and stopping clear the history and hide every existing shadow, so a new
		// run never shows positions from the previous one.
		ClearHistory();
		for (int i = 0; i < m_aryShadow.Length; i++)
		{
			if (m_aryShadow[i] != null)
				g_Func.SetGOActive(m_aryShadow[i].gameObject, false);
		}
	}

	void LateUpdate()
	{
		if (!m_bPlaying || m_trParent == null || FindBody() == null || m_BodySprite.atlas == null)
			return;
		m_lstPos.Insert(0, m_trParent.InverseTransformPoint(m_BodySprite.transform.position));
		m_lstSprName.Insert(0, m_BodySprite.spriteName);
		// With 3 shadows 3 frames apart this keeps 10 entries, index 0 being this frame; the
		// shadows read indices 3, 6 and 9.
		int iKeep = C_ShadowCount * C_FrameGap + 1;
		if (m_lstPos.Count > iKeep)
		{
			m_lstPos.RemoveRange(iKeep, m_lstPos.Count - iKeep);
			m_lstSprName.RemoveRange(iKeep, m_lstSprName.Count - iKeep);
		}
		for (int i = 0; i < C_ShadowCount; i++)
		{
			int iHis = (i + 1) * C_FrameGap;
			UISprite cShadow = GetShadow(i);
			// A shadow stays hidden until enough frames are recorded, and whenever its old
			// position equals the current one, so a body that stands still shows no trail.
			bool bShow = iHis < m_lstPos.Count && m_lstPos[iHis] != m_lstPos[0];
			g_Func.SetGOActive(cShadow.gameObject, bShow);
			if (!bShow)
				continue;
			cShadow.atlas = m_BodySprite.atlas;
			// While CurrentStep is above 0 the shadows copy the current frame instead of the
			// recorded one.
			cShadow.spriteName = (m_iStep > 0) ? m_BodySprite.spriteName : m_lstSprName[iHis];
			cShadow.MakePixelPerfect();
			cShadow.transform.localPosition = m_lstPos[iHis];
			cShadow.depth = m_BodySprite.depth - 1 - i;
			// Alpha steps down 0.6, 0.4, 0.2 and depth steps down from body depth minus 1, so the
			// oldest shadow is the faintest and furthest back.
			cShadow.alpha = C_StartAlpha * (C_ShadowCount - i) / C_ShadowCount;
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < m_aryShadow.Length; i++)
		{
			if (m_aryShadow[i] != null)
				g_Func.DestroyAndGC(m_aryShadow[i].gameObject, false, false, false);
		}
	}

	private UISprite FindBody()
	{
		if (m_BodySprite != null)
			return m_BodySprite;
		Transform trBody = transform.FindChild("ShowBodyContainer/Body");
		if (trBody == null)
			trBody = transform.FindChild("Body");
		if (trBody != null)
			m_BodySprite = trBody.GetComponent<UISprite>();
		return m_BodySprite;
	}

	private UISprite GetShadow(int iIdx)
	{
		if (m_aryShadow[iIdx] == null)
		{
			GameObject goShadow = new GameObject("FadeShadow_" + iIdx);
			goShadow.transform.parent = m_trParent;
			goShadow.transform.localScale = new Vector3(m_bFaceTurnRight ? -1f : 1f, 1f, 1f);
			m_aryShadow[iIdx] = goShadow.AddComponent<UISprite>();
		}
		return m_aryShadow[iIdx];
	}

	private void ClearHistory()
	{
		m_lstPos.Clear();
		m_lstSprName.Clear();
	}
}
