/*
 * Shows a black screen while the player sleeps. PlaySleepEffect registers the mask with this
 * manager as its owner and sets a flag, and Update removes the mask once the event manager no
 * longer reports IsLiving.
 */
using UnityEngine;
using Game.Logic;

/// <summary>
/// 全遊戲的畫面效果 : 住宿睡覺時的黑幕
/// </summary>
public class CEffectManager : CBaseManage
{
	private const string C_SleepSound = "wav0151";

	private bool m_bSleeping = false;

	/// <summary>
	/// 住宿睡覺 : 黑幕蓋上, 睡完(CEventManage.IsLiving 結束)後拿掉
	/// </summary>
	public void PlaySleepEffect()
	{
		if (UIHandle.BlackMask != null)
			UIHandle.BlackMask.RegisterAppear(this);
		m_bSleeping = true;
		WL.PlaySEB(C_SleepSound);
	}

	void Update()
	{
		if (!m_bSleeping)
			return;
		// If GameManager or EventManage is missing, the wait ends and the mask is removed on this
		// Update.
		if (WL.GameManager != null && WL.GameManager.EventManage != null && WL.GameManager.EventManage.IsLiving)
			return;
		StopSleepEffect();
	}

	private void StopSleepEffect()
	{
		m_bSleeping = false;
		if (UIHandle.BlackMask != null)
			UIHandle.BlackMask.LeaveRegDisappear(this);
	}

	public override void ResetOnLogout()
	{
		if (m_bSleeping)
			StopSleepEffect();
	}
}
