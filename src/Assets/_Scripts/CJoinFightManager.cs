/*
 * Tracks which war action (spectate, join, PK or none) the local player has armed, so a later
 * click on another player can act on it. Each Set method toggles its mode: pressing the active
 * mode cancels it, and pressing another one cancels the old mode first. It then checks team
 * status, and for PK the scene flags, before entering the mode and showing a prompt. ClickPlayerDo
 * acts on the player stored by SetClickPlayer, then clears both that player and the mode.
 */
using static WL;
using Game.Data;
using Game.Type;
using Game.Type.Role;

using UnityEngine;

public class CJoinFightManager : MonoBehaviour
{
    public Game.Type.E_WarType JoinType
    {
        get { return m_JoinType; }
        private set { m_JoinType = value; }
    }
    E_WarType m_JoinType;

    //點到的人
    CBasePlayer m_ClickPlayer;

    void Start()
    {

    }

    public void SetGuest()
    {
        //如果已經按觀戰的狀態則取消
        if (JoinType == E_WarType.War_Guest)
        {
            //取消
            CancelSelect();
            return;
        }
        else if (JoinType != E_WarType.War_None)
        {
            // Cancelling first shows the old mode's cancel message and resets the PK button, so a
            // refused request below ends in None mode.
            CancelSelect();
        }

        //隊員不可以觀戰
        if (InGamePlayer.TeamStatus == E_TeamStatus.Member)
        {
            GameManager.FlyMsgManager.AddMsg("隊員不可以觀戰");
            return;
        }

        GameManager.FlyMsgManager.AddMsg("請選擇觀戰對象");
        JoinType = E_WarType.War_Guest;
    }

    public void SetJoin()
    {
        //如果已經按參戰的狀態則取消
        if (JoinType == E_WarType.War_Join)
        {
            //取消
            CancelSelect();
            return;
        }
        else if (JoinType != E_WarType.War_None)
        {
            CancelSelect();
        }

        //隊員不可以參戰
        if (InGamePlayer.TeamStatus == E_TeamStatus.Member)
        {
            GameManager.FlyMsgManager.AddMsg("隊員不可以參戰");
            return;
        }

        GameManager.FlyMsgManager.AddMsg("請選擇參戰對象");
        JoinType = E_WarType.War_Join;
    }

    public void SetPK()
    {
        //如果已經按PK的狀態則取消
        if (JoinType == E_WarType.War_PkMapNPC)
        {
            //取消
            CancelSelect();
            return;
        }
        else if (JoinType != E_WarType.War_None)
        {
            CancelSelect();
        }

        //只有自己是隊長時才可以pk
        if ((DataMgrs.SceneData.FindLimitType(InGamePlayer.SceneNum) & 0x1) != 0)    //不能PK
        {
            // Bit 0x1 of the scene's limit flags forbids PK. It is tested before team status, so a
            // member in such a scene gets this message instead of the member one.
            GameManager.FlyMsgManager.AddMsg("此場景不能PK");
            return;
        }
        else if (InGamePlayer.TeamStatus == E_TeamStatus.Member)
        {
            GameManager.FlyMsgManager.AddMsg("隊員不可以pk,只有隊長才可以PK");
            return;
        }

        GameManager.FlyMsgManager.AddMsg("請選擇PK對象");
        JoinType = E_WarType.War_PkMapNPC;

        // Only PK mode marks the PK button as pressed; CancelSelect sets it back to Normal.
        if (CMainForm.Instance != null)
            CMainForm.Instance.SetPKBtnStatus(UIButtonColor.State.Pressed);
    }

    public void CancelSelect()
    {
        // Nothing is armed, so no cancel message is shown.
        if (JoinType == E_WarType.War_None)
        {
            return;
        }

        // Fallback text for any mode without its own case below.
        string _msg = "取消選取";
        switch (JoinType)
        {
            case E_WarType.War_Guest:
                _msg = "取消觀戰";
                break;
            case E_WarType.War_Join:
                _msg = "取消參戰";
                break;
            case E_WarType.War_PkMapNPC:
                _msg = "取消PK";

                if (CMainForm.Instance != null)
                    CMainForm.Instance.SetPKBtnStatus(UIButtonColor.State.Normal);

                break;
        }
        GameManager.FlyMsgManager.AddMsg(_msg);

        ClearSelect();
    }

    public void ClearSelect()
    {
        JoinType = E_WarType.War_None;
    }

    public void ClearSelectPlayer()
    {
        m_ClickPlayer = null;
    }

    public void SetClickPlayer(CBasePlayer clickPlayer)
    {
        m_ClickPlayer = clickPlayer;
    }

    public void ClickPlayerDo(int idx)
    {
        if (m_ClickPlayer == null)
            return;

        // 0 forces spectate and 1 forces join; any other index keeps the current mode.
        if (idx == 0)
        {
            JoinType = E_WarType.War_Guest;
            
        }
        else if (idx == 1)
        {
            JoinType = E_WarType.War_Join;
            
        }
        // The mode is set before this call and cleared right after, so it only lasts for this one
        // click.
        m_ClickPlayer.OnClickPlayer();
        ClearSelectPlayer();
        ClearSelect();
    }
}
