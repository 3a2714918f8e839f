/*
 * Holds Inspector-assigned references to the status panel's widgets: head picture, blink sprite,
 * HP and SP bars, element, level, name, plus a second set for the fighting NPC.
 */
using Game.Data;
using Game.Type;
using UnityEngine;
using Game.Type.Role;
using Game.Utility;

class CStatusInfo : CBaseClientObj
{
    public GameObject StatusObj;
    public UISprite HeadPic;
    public UISprite BlinkPic;			//眨眼图
    public UISprite Bar_HP;
    public UISprite Bar_SP;
    public UISprite Element;
    public UILabel LV;
    public UILabel PlayerName;
    public GameObject FNPCStatus;
    public UISprite FNPCHeadPic;	//PVP监控窗口
    public UILabel FNPCLV;
    public UISprite Bar_FNPCHP;
    public UISprite Bar_FNPCSP;
}
