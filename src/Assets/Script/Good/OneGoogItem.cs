/*
 * Drives one item lying on the ground. CGroundGoodManager adds this component to each cloned item
 * panel and fills in its properties. Each frame, Update hides the sprite while it is off screen
 * and sets the panel depth from its height. A click asks the server to pick the item up.
 */
using UnityEngine;

public class OneGoodItem : MonoBehaviour
{
    private GameObject ParentObj;
    private UIPanel m_Good;
    private UISprite uiSpriteGood;

    private int iAryIdx;
    private int iBaseOffSetY;

    private ushort uDBID;

    public GameObject Parent_Obj
    {
        get
        {
            return ParentObj;
        }
        set
        {
            ParentObj = value;
        }
    }

    public UIPanel GoodPanel
    {
        get
        {
            return m_Good;
        }
        set
        {
            m_Good = value;
        }
    }

    public UISprite SpriteGood
    {
        get
        {
            return uiSpriteGood;
        }
        set
        {
            uiSpriteGood = value;
        }
    }

    public int EveAryIdx
    {
        get
        {
            return iAryIdx;
        }
        set
        {
            iAryIdx = value;
        }
    }

    public int BaseOffSetY
    {
        get
        {
            return iBaseOffSetY;
        }
        set
        {
            iBaseOffSetY = value;
        }
    }

    public ushort DBID
    {
        get
        {
            return uDBID;
        }
        set
        {
            uDBID = value;
        }
    }

    void Update()
    {
        // Until the manager assigns Parent_Obj, no culling or depth sorting happens.
        if (Parent_Obj == null) return;
        // The rectangle is centred on the local position and uses integer halves. For example,
        // position (100, -50) with a 40x20 sprite gives x 80, y -60, width 40, height 20.
        Rect ThingShowRect = new Rect(this.transform.localPosition.x - SpriteGood.width / 2,
            this.transform.localPosition.y - SpriteGood.height / 2,
            SpriteGood.width,
            SpriteGood.height);
        // The enabled flag is written only when it differs, so an item that stays off screen costs
        // no further writes.
        if (!WL.isInScreen(ThingShowRect))
        {
            if (SpriteGood.enabled)
                SpriteGood.enabled = false;
            return;
        }
        if (!SpriteGood.enabled)
            SpriteGood.enabled = true;

        // Items lower on screen (more negative y) get a higher NGUI depth and draw over items
        // above them. For example, y -50 with BaseOffSetY 10 gives depth 60.
        m_Good.depth = -(int)this.transform.localPosition.y + BaseOffSetY;
    }

    public void OnClickMe()
    {
        // Distance is measured in local units between this item and the player's role. Beyond 170,
        // a short message is shown and no request is sent.
        if (Vector3.Distance(this.transform.localPosition, WL.InGamePlayer.Role.transform.localPosition) > 170)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("距離太遠", 1f);
            return;
        }

        // A FindEmpty result of 0 for DBID is taken to mean the inventory has no room, so nothing
        // is sent.
        if (WL.GameManager.ThingManage.FindEmpty(DBID) == 0)
        {
            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品欄位已滿", 1f);
            return;
        }

        // The pickup request names the item by its ground table index, not by its item ID.
        WL.GameManager.FConnect.SedMessage(23, 2, Game.Connect.CBaseConnect.IntToChar(iAryIdx));
    }
}
