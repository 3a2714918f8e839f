/*
 * Plays a scripted movie: CallPlayMovie resets state and requests the script download, and
 * AfterDownloadReadSty splits the script into steps while requesting each atlas that a Map, Light,
 * Bath or CG line names. Each atlas request is recorded by name, and each CG request by count
 * only. The Set* callbacks remove one entry as each atlas arrives. Update advances one step per
 * frame only while a movie state is active, the script has been read, and nothing is still
 * pending; after the last step the state becomes End.
 */
using System.Collections.Generic;
using UnityEngine;

using Game.Type;
using Game.Download;

namespace Game.Data
{
	//---------------------------------------------
	// 劇情動畫 : 下載劇本 (.sty) 與其用到的圖集, 一個 Update 演一步
	// 劇本一行一步, "Map 名稱" "Light 名稱" "Bath 名稱" "CG 名稱" 為要先下載的圖集, "//" 為註解
	//---------------------------------------------
	public class CMovieObjDataManager : MonoBehaviour
	{
		public const string C_MovieSubDir = "Movie/";

		/// <summary>
		/// Only OnEvent, OnEvent2 and DebugPlaying count as playing; None and End stop Update from
		/// advancing.
		/// </summary>
		private E_MovieState m_eState = E_MovieState.None;
		private string m_strStyName = string.Empty;
		private List<string> m_tSteps = new List<string>();
		private int m_iStep = 0;
		/// <summary>
		/// Set only after the script callback has run, so Update cannot reach End before the steps
		/// are loaded.
		/// </summary>
		private bool m_bStyRead = false;

		// 劇本用到, 還在下載中的圖集 (CG 圖只計數)
		private List<string> m_tWaitAtlas = new List<string>();
		/// <summary>
		/// CG arrivals come through SetCGAtlas with no record, so they are tracked as a count
		/// instead of by name.
		/// </summary>
		private int m_iWaitCG = 0;

		public bool IsMoviePlaying
		{
			get { return (m_eState == E_MovieState.OnEvent) || (m_eState == E_MovieState.OnEvent2) || (m_eState == E_MovieState.DebugPlaying); }
		}

		//--------------------------------------------------
		void Update()
		{
			// Stops stepping while any atlas or CG image is still pending.
			if (!IsMoviePlaying || !m_bStyRead || (m_tWaitAtlas.Count > 0) || (m_iWaitCG > 0))	return;

			// The counter advances before the check, so a script with 3 steps reaches End on the
			// 3rd ready frame, and a script with no steps ends on the first ready frame.
			if (++m_iStep >= m_tSteps.Count)	m_eState = E_MovieState.End;
		}

		//--------------------------------------------------
		// 開始播放一個劇本
		//--------------------------------------------------
		public void CallPlayMovie(string strStyName, E_MovieState eState)
		{
			// Clears the previous script's steps and pending downloads first; an empty name then
			// leaves the state at None.
			ResetMovieState();
			if (string.IsNullOrEmpty(strStyName))	return;

			m_strStyName = strStyName;
			m_eState = eState;
			// If the download cannot be started, the movie ends at once instead of waiting for a
			// callback that will not come.
			if (WL.CallDownload(strStyName, C_MovieSubDir, E_DownloadType.SinglePrefab, true, (int)E_PrefabUseType.MovieSty) == null)
				m_eState = E_MovieState.End;
		}

		public void DebugCallEndMovie()
		{
			m_eState = E_MovieState.End;
		}

		// 回到沒有劇情的狀態
		public void ResetMovieState()
		{
			m_eState = E_MovieState.None;
			m_strStyName = string.Empty;
			m_tSteps.Clear();
			m_tWaitAtlas.Clear();
			m_iWaitCG = 0;
			m_iStep = 0;
			m_bStyRead = false;
		}

		//--------------------------------------------------
		// 劇本下載完成 : 讀入每一步, 要求下載用到的圖集
		//--------------------------------------------------
		public void AfterDownloadReadSty(COneDownloadRec cDnl)
		{
			// Ignores records for any other file, such as a script requested before the last
			// reset, and records with no bundle.
			if ((cDnl == null) || (cDnl.DownloadFileName != m_strStyName) || (cDnl.CompleteWWW == null) || (cDnl.CompleteWWW.assetBundle == null))	return;

			// Each non-empty line that is not a "//" comment becomes one step, and its atlas
			// request is made at the same moment.
			TextAsset asSty = cDnl.CompleteWWW.assetBundle.Load(cDnl.DownloadFileName) as TextAsset;
			if (asSty != null)
			{
				foreach (string strOne in asSty.text.Split('\n'))
				{
					string strLine = strOne.Trim();
					if ((strLine.Length == 0) || strLine.StartsWith("//"))	continue;

					m_tSteps.Add(strLine);
					CallStepAtlas(strLine);
				}
			}
			// Unload(false) releases the bundle but keeps the loaded text.
			cDnl.CompleteWWW.assetBundle.Unload(false);
			// Marked read even when the text asset is missing, so Update then finds no steps and
			// ends the movie.
			m_bStyRead = true;
		}

		//---------------
		private void CallStepAtlas(string strLine)
		{
			// Splits on spaces and tabs, so "Map  town" gives keyword "Map" and name "town". Lines
			// without a name or with another keyword request nothing.
			string[] aryPart = strLine.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			if (aryPart.Length < 2)	return;

			E_PrefabUseType eUse;
			switch (aryPart[0])
			{
			case "Map":		eUse = E_PrefabUseType.MovieMap;		break;
			case "Light":	eUse = E_PrefabUseType.MovieLight;		break;
			case "Bath":	eUse = E_PrefabUseType.MovieBathPic;	break;
			case "CG":		eUse = E_PrefabUseType.MovieCG;			break;
			default:		return;
			}
			// A request that returns null is not recorded, so the movie does not wait for it.
			if (WL.CallDownload(aryPart[1], C_MovieSubDir, E_DownloadType.SinglePrefab, true, (int)eUse) == null)	return;

			// A name requested twice is added twice and needs two arrivals, because AtlasArrived
			// removes only one entry per call.
			if (eUse == E_PrefabUseType.MovieCG)
				m_iWaitCG++;
			else
				m_tWaitAtlas.Add(aryPart[1]);
		}

		#region 圖集下載完成 (圖集由下載串流保存, 這裡等全部到齊再演)
		public void SetMapAtlas(COneDownloadRec cDnl)		{ AtlasArrived(cDnl); }
		public void SetLightAtlas(COneDownloadRec cDnl)		{ AtlasArrived(cDnl); }
		public void SetBathPicAtlas(COneDownloadRec cDnl)	{ AtlasArrived(cDnl); }

		public void SetCGAtlas()
		{
			// Never goes below zero, even if more CG callbacks arrive than were requested.
			if (m_iWaitCG > 0)	m_iWaitCG--;
		}

		//---------------
		private void AtlasArrived(COneDownloadRec cDnl)
		{
			// Removes the first matching name; an unknown name or a null record changes nothing.
			if (cDnl != null)	m_tWaitAtlas.Remove(cDnl.DownloadFileName);
		}
		#endregion 圖集下載完成
	}
}
