/*
 * Plays looping background music on one AudioSource and sound effects round-robin across four
 * more. Both volumes are clamped to 0..1 and saved in PlayerPrefs. A clip is looked for first in a
 * local cache, then in the downloaded streams, and is otherwise requested for download. The music
 * name and any effect names that could not play are remembered, so PlayWaiting can retry them
 * after a single clip or a bundle finishes. System switch flags can turn music or effects off.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Logic;
using Game.Download;

/// <summary>
/// 聲音播放 : 背景音樂(BGM)與音效(SEB), 音量記在 PlayerPrefs, 沒有的聲音先下載再播
/// </summary>
public class CAudioManager : CBaseManage
{
	private const string C_SoundSubDir = "Sound/";
	private const string C_BGMVolKey = "BGMVol";
	private const string C_SEBVolKey = "SEBVol";
	//同時播放的音效數
	private const int C_SEBSourceCount = 4;

	private AudioSource m_BGMSource = null;
	private AudioSource[] m_arySEBSource = new AudioSource[C_SEBSourceCount];
	/// <summary>
	/// Index of the effect source to use next. It wraps around, so a fifth effect in quick
	/// succession reuses the first source and cuts off whatever it was playing.
	/// </summary>
	private int m_iNextSEB = 0;
	private Dictionary<string, AudioClip> m_tClipMap = new Dictionary<string, AudioClip>();
	//下載中, 下載完要播的聲音
	private string m_strWaitBGM = string.Empty;
	/// <summary>
	/// Each effect name is queued at most once.
	/// </summary>
	private List<string> m_tWaitSEB = new List<string>();

	private float m_fBGMVol = 1f;
	private float m_fSEBVol = 1f;

	public string NowBGM { get; private set; }

	public float BGMVol
	{
		get { return m_fBGMVol; }
	}

	public float SEBVol
	{
		get { return m_fSEBVol; }
	}

	void Awake()
	{
		NowBGM = string.Empty;
		// A volume of 1 is used when nothing was saved yet.
		m_fBGMVol = PlayerPrefs.GetFloat(C_BGMVolKey, 1f);
		m_fSEBVol = PlayerPrefs.GetFloat(C_SEBVolKey, 1f);
		m_BGMSource = gameObject.AddComponent<AudioSource>();
		m_BGMSource.loop = true;
		m_BGMSource.volume = m_fBGMVol;
		for (int i = 0; i < m_arySEBSource.Length; i++)
		{
			m_arySEBSource[i] = gameObject.AddComponent<AudioSource>();
			m_arySEBSource[i].volume = m_fSEBVol;
		}
	}

	#region 開關與音量
	private static bool IsFlagOpen(ESwitchFlag eFlag)
	{
		CSystemFlagManager cFlag = Flags.Systems;
		// With no flag manager the sound counts as on; only an explicit Close status turns it off.
		return cFlag == null || cFlag.GetSwitchFlagStatus((int)eFlag) != (byte)ESystemFlagStatus.Close;
	}

	public void ChangeBGMVolum(float fAdd)
	{
		// Example: a volume of 0.9 plus 0.2 clamps to 1, and any step that would go below zero
		// clamps to 0.
		m_fBGMVol = Mathf.Clamp01(m_fBGMVol + fAdd);
		m_BGMSource.volume = m_fBGMVol;
		PlayerPrefs.SetFloat(C_BGMVolKey, m_fBGMVol);
	}

	public void ChangeSEBVolum(float fAdd)
	{
		m_fSEBVol = Mathf.Clamp01(m_fSEBVol + fAdd);
		for (int i = 0; i < m_arySEBSource.Length; i++)
			m_arySEBSource[i].volume = m_fSEBVol;
		PlayerPrefs.SetFloat(C_SEBVolKey, m_fSEBVol);
	}

	/// <summary>
	/// 音樂開關改變後 : 關閉時停止, 打開時重播目前的音樂
	/// </summary>
	public void RefreshBGMSwitch()
	{
		if (!IsFlagOpen(ESwitchFlag.Flag_BGM))
			m_BGMSource.Stop();
		else if (!string.IsNullOrEmpty(NowBGM))
			PlayBGM(NowBGM);
	}
	#endregion

	#region 播放
	public void PlayBGM(string strName)
	{
		if (string.IsNullOrEmpty(strName))
			return;
		// NowBGM is stored even when music is off or the clip is missing, so RefreshBGMSwitch or a
		// finished download can start it later.
		NowBGM = strName;
		if (!IsFlagOpen(ESwitchFlag.Flag_BGM))
			return;
		AudioClip cClip = GetClip(strName);
		if (cClip == null)
		{
			m_strWaitBGM = strName;
			return;
		}
		m_strWaitBGM = string.Empty;
		// This keeps the same track from restarting at its beginning when it is already playing.
		if (m_BGMSource.clip == cClip && m_BGMSource.isPlaying)
			return;
		m_BGMSource.clip = cClip;
		m_BGMSource.Play();
	}

	public void StopBGM()
	{
		NowBGM = string.Empty;
		m_strWaitBGM = string.Empty;
		m_BGMSource.Stop();
	}

	public void PlaySEB(string strName)
	{
		if (string.IsNullOrEmpty(strName) || !IsFlagOpen(ESwitchFlag.Flag_SEB))
			return;
		AudioClip cClip = GetClip(strName);
		if (cClip == null)
		{
			// A missing clip has already been requested by GetClip; the name waits here for
			// PlayWaiting.
			if (!m_tWaitSEB.Contains(strName))
				m_tWaitSEB.Add(strName);
			return;
		}
		AudioSource cSource = m_arySEBSource[m_iNextSEB];
		m_iNextSEB = (m_iNextSEB + 1) % m_arySEBSource.Length;
		cSource.clip = cClip;
		cSource.Play();
	}

	/// <summary>
	/// 取得聲音 : 已下載的資料中找, 沒有時下載
	/// </summary>
	private AudioClip GetClip(string strName)
	{
		AudioClip cClip;
		if (m_tClipMap.TryGetValue(strName, out cClip) && cClip != null)
			return cClip;
		if (WL.GameManager != null && WL.GameManager.StreamManager != null)
			cClip = WL.GameManager.StreamManager.GetTObjInStream<AudioClip>(strName, E_DownloadType.None);
		if (cClip != null)
		{
			m_tClipMap[strName] = cClip;
			return cClip;
		}
		// Null is returned while the download runs, which makes PlayBGM and PlaySEB queue the
		// name.
		if (WL.GameManager != null && WL.GameManager.CheckCanDownload(strName))
			WL.CallDownload(strName, C_SoundSubDir, E_DownloadType.SingleAudioClip, true, 0);
		return null;
	}
	#endregion

	#region 下載完成
	/// <summary>
	/// 多個聲音的包裝檔下載完成 : 等待中的聲音重新播放
	/// </summary>
	public bool AfterAudioSourceDownload(COneDownloadRec cDownload)
	{
		// The bundle is not read here. Music is retried through GetClip, but effects replay only
		// if their name is already in the clip cache.
		PlayWaiting();
		return true;
	}

	/// <summary>
	/// 單一聲音下載完成
	/// </summary>
	public bool AfterSingleAudioDownload(COneDownloadRec cDownload)
	{
		if (cDownload == null || cDownload.CompleteWWW == null)
			return false;
		string strName = cDownload.DownloadFileName;
		AssetBundle cBundle = cDownload.CompleteWWW.assetBundle;
		// The clip is loaded from the bundle under the download file name, which also becomes its
		// cache key.
		AudioClip cClip = (cBundle != null) ? cBundle.Load(strName, typeof(AudioClip)) as AudioClip : null;
		if (cClip != null)
			m_tClipMap[strName] = cClip;
		PlayWaiting();
		return cClip != null;
	}

	private void PlayWaiting()
	{
		if (!string.IsNullOrEmpty(m_strWaitBGM))
			PlayBGM(m_strWaitBGM);
		// The loop walks backwards so RemoveAt does not skip entries; names whose clip is still
		// not cached stay queued.
		for (int i = m_tWaitSEB.Count - 1; i >= 0; i--)
		{
			string strName = m_tWaitSEB[i];
			if (!m_tClipMap.ContainsKey(strName))
				continue;
			m_tWaitSEB.RemoveAt(i);
			PlaySEB(strName);
		}
	}
	#endregion

	public override void ResetOnLogout()
	{
		// Volumes, cached clips and NowBGM survive logout; only pending playback is dropped.
		m_tWaitSEB.Clear();
		m_strWaitBGM = string.Empty;
	}
}
