/*
 * Keeps another player's role visibility in step with the main player: DoUpdate rechecks it
 * against CMap.PlayerSeenRect, and DoCheckPlayerSeen sets a flag that forces that recheck every
 * frame.
 */
using UnityEngine;

using Game.Type.Role;

public class COtherPlayer : CBasePlayer
{
    const float C_WaitRefreshCD = 0.3f;
    float m_fWaitRefreshCD;                 //每0.3秒更新一次 條狀燈
    /// <summary>
    /// Set by DoCheckPlayerSeen when the panel's alpha state and the seen result disagree.
    /// </summary>
    bool m_bNeedCheckOverLap = false;       //20150421 AOI 更新
    public COtherPlayer() { }

    protected override void OnEnable()
    {
        base.OnEnable();
        Hum_Kind = E_HumKind.Players;
    }

    public override void DoUpdate(Cplayer MainPPL)
    {
        base.DoUpdate(MainPPL);
        if (Role == null)
            return;

        // Team members skip the timed refresh but still get the flag-driven check below.
        if (TeamStatus != E_TeamStatus.Member && Role != null && MainPPL.Role != null)
        {
            if (MainPPL.Role.IsWalking)                             //當主角生態在走動表現時
            {
                if (m_fWaitRefreshCD == 0.0f)
                    Role.DoCheckShow(CMap.PlayerSeenRect, false);
                else
                {
                    // From 0.1, frame times add up until the total passes 0.3, then the counter
                    // returns to 0 so the next walking frame refreshes.
                    m_fWaitRefreshCD += Time.deltaTime;             //累積 0.3秒後更新           
                    if (m_fWaitRefreshCD > C_WaitRefreshCD)
                        m_fWaitRefreshCD = 0.0f;
                }
            }
            else//主角從移動停下來      0 則立即更新
            {
                // A nonzero counter means a refresh is pending, so stopping runs it at once.
                if (m_fWaitRefreshCD != 0.0f)
                {
                    m_fWaitRefreshCD = 0.0f;
                    Role.DoCheckShow(CMap.PlayerSeenRect, false);
                }
            }
        }
        
        //角色超出螢幕後
        if (m_bNeedCheckOverLap)
            Role.DoCheckShow(CMap.PlayerSeenRect, false);
    }
    //20150421 更新 AOI
    public void DoCheckPlayerSeen(Vector3 target)
    {
        if (Role == null)
            return;

        // Alpha 1.0 is the starting state compared with the seen result.
        bool IsFromHide = Role.PanelThisObj.alpha == 1.0f;                     
        if (IsFromHide == Role.DoCheckPlayerSeen(target))                        
            m_bNeedCheckOverLap = false;                                  //存在不需訊息  
        else
            m_bNeedCheckOverLap = true;
    }  
}
