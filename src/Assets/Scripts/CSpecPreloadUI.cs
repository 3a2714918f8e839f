/*
 * Reads a downloaded text list of UI names, one per line, and at once requests each one from
 * "Form/" at top priority, keeping the names whose request was accepted. DoLoadFromDownload passes
 * the record's text to LoadData, which feeds each line to HndOneLine. AfterDownloadUI and
 * FailDownloadUI count finished names against that list and set IsComplete once the count reaches
 * the list size. IsPreLoadUI tells whether a name is on the list.
 */
using System;
using System.Collections.Generic;

using Game.Download;

using UnityEngine;

using Game.Type;

public class CSpecPreloadUI : CBaseBeforeGameStartDownloadObj
{
    private List<string> FDataList = new List<string>();

    public override string MyDownloadFileName
    {
        get { return "Preload_UI.txt"; }
    }

    public override Game.Type.E_TextKind DataUseKind
    {
        get
        {
            return E_TextKind.PreloadUI;
        }
    }

    public override bool DoLoadFromDownload(COneDownloadRec cDnl)
    {
        if (cDnl == null)
        {
            return false;
        }

        // A null record fails the load and leaves the current list as it is.
        return LoadData(cDnl.PureText);
    }

    /// <summary>
    /// 是不是已經下載完成
    /// </summary>
    public bool IsComplete { get; private set; }

    /// <summary>
    /// 讀入資料
    /// </summary>
    /// <param name="strFullData"></param>
    /// <returns></returns>
    private bool LoadData(string strFullData)
    {
        if (string.IsNullOrEmpty(strFullData))
        {
            return false;
        }

        bool bLoadAns = false;
        System.IO.StringReader cReader = new System.IO.StringReader(strFullData);

        if (cReader == null)
        {
            WL.DebugLog.AddErrLog("Create StringReader Failed!");
            return false;
        }

        bLoadAns = false;

        try
        {
            // Clearing first makes a reload replace the earlier names instead of adding to them.
            FDataList.Clear();

            while (cReader.Peek() != -1)
            {
                HndOneLine(cReader.ReadLine());
            }

            bLoadAns = true;
        }
        catch (Exception ex)
        {
            WL.DebugLog.AddErrLog(this, ex);
        }

        return bLoadAns;
    }

    /// <summary>
    /// 處理一行資料
    /// </summary>
    /// <param name="strLine"></param>
    private void HndOneLine(string strLine)
    {
        try
        {
            //先剖開註解部份
            Game.Utility.g_Func.CutStrAfterKey(ref strLine, "//");

            strLine = strLine.Trim();

            if (string.IsNullOrEmpty(strLine))
            {
                return;
            }

            // The name is added before the request and taken out again when CallDownload returns
            // null, so the list holds only names whose download was accepted; Remove drops the
            // first matching entry.
            FDataList.Add(strLine);
            if (WL.CallDownload(strLine, "Form/", (int)EDownloadPriority.Right_Now) == null)
            {
                FDataList.Remove(strLine);
            }
        }
        catch (Exception _e)
        {
            WL.DebugLog.AddErrLog(this, _e);
        }
    }

    /// <summary>
    /// 初始化時呼叫
    /// </summary>
    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        FDataList.Clear();
        FDataList = null;
    }

    private int m_iDownloadUICount = 0;

    /// <summary>
    /// 某一個UI下載完成後呼叫
    /// </summary>
    public void AfterDownloadUI(string strDownloadName)
    {
        // Success and failure both raise the same counter, so IsComplete means every listed name
        // has reported back, not that all of them succeeded; with three names, the third report
        // sets it. With an empty list, the first call of either method sets it, because 0 >= 0.
        if (FDataList.Contains(strDownloadName))
        {
            m_iDownloadUICount++;
        }

        if (m_iDownloadUICount >= FDataList.Count)
        {
            IsComplete = true;
        }
    }

    /// <summary>
    /// 某一個UI下載失敗後呼叫
    /// </summary>
    public void FailDownloadUI(string strDownloadName)
    {
        if (FDataList.Contains(strDownloadName))
        {
            m_iDownloadUICount++;
        }

        if (m_iDownloadUICount >= FDataList.Count)
        {
            IsComplete = true;
        }
    }

    //---------------------------------------------------
    public bool IsPreLoadUI(string strUIName)
    {
        return FDataList.Contains(strUIName);
    }

}
