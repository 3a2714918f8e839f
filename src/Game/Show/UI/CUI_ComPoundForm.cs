/*
 * Runs a compounding window on top of an item grid. The player clicks inventory cells to fill
 * slots 1 to 5 of CompoundItemAry. OnCompound checks the combination and sends a request built in
 * SendStr, and server replies arrive through RevMixMsg and RevMagciSparInlay. Slot choice is
 * mirrored in the separate item form through UI_ItemForm.ItemImage[...].SelectedKind, where 1
 * marks an item placed in a slot, so every path that empties a slot also resets that mark.
 * LinkAllObj must run first, through OnCreateDo; after a send, Update drives CheckCompounding,
 * which flies the result icon onto its grid cell.
 */
using Game.Utility;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game.Show.UI
{
    /// <summary>
    /// Slot, material sprite and label arrays all hold six entries so they can be indexed by slot
    /// number 1 to 5; entry 0 exists but the selection and send code never fills it.
    /// </summary>
    public class CUI_ComPoundForm : Game.Show.UI.CUI_ItemGridForm
    {
        // UIHandle 的 視窗.Instance : 即視窗本身
        public CUI_ComPoundForm Instance { get { return this; } }
        /// <summary>
        /// Request body built by OnCompound: mode character, used slot count, main material index,
        /// then each sub-material index. It is kept in a field so ConformToMixThing can send it
        /// after the confirm dialog closes.
        /// </summary>
        private string SendStr;
        /// <summary>
        /// Item id of the compound result reported by RevMixMsg; 0 means no result is waiting for
        /// the fly animation.
        /// </summary>
        private ushort MixThingId;
        /// <summary>
        /// Inventory index of that result, used to find both its cell in this grid and its cell in
        /// the item form; 0 means none.
        /// </summary>
        private byte MixThingIdx;
        /// <summary>
        /// Read by OnCompound to choose the mode character when no lucky-bag rule applies.
        /// </summary>
        private bool LearnMiddleCompound;
        private bool isCheckMiddle;
        private bool LearnHighCompound;
        /// <summary>
        /// Read only when LearnHighCompound is set: 3 and 2 pick their own mode characters and any
        /// other value falls back to 14.
        /// </summary>
        private byte SelectCompSkIdx;
        private GameObject Form_Compound;
        private GameObject Go_Active;
        private GameObject Bg_Compound;
        private UIButton Btn_Close1;
        private UIButton Btn_Close2;
        private UIButton Btn_Compound;
        private UISpriteAnimation SprAnimation;
        private UISprite FlyItem;
        private Vector3 vTargetVec;
        private Vector3 vTargetPos;
        /// <summary>
        /// Filled at indexes 1 to 5 by LinkAllObj; index 0 stays null, which SetMatSprShow skips.
        /// </summary>
        private UISprite[] CompMats;
        private UILabel[] ComLabels;
        private UISprite CheckBg;
        /// <summary>
        /// True while the icon is flying; it also keeps CheckCompounding from restarting the flight
        /// on later frames while the animation still shows frame 14.
        /// </summary>
        private bool bCanShowFlyItem;
        /// <summary>
        /// Grid index to select automatically the next time the window becomes visible;
        /// OnShowStateChange uses it once and Disappear resets it to 0.
        /// </summary>
        private byte m_byMagicSparIndex;
        /// <summary>
        /// Local start point for every flight of the result icon.
        /// </summary>
        private readonly Vector3 C_vIniFlyPos = new Vector3(285f, 30f, 0f);
        /// <summary>
        /// Slot objects, created in LinkAllObj; MixIdx holds the player inventory index placed in
        /// the slot and 0 marks an empty slot.
        /// </summary>
        private TComImage[] CompoundItemAry = new TComImage[6];

        public CUI_ComPoundForm()
        {
        }

        /// <summary>
        /// Called every frame from Update. In phase one, once the box animation is playing and
        /// reaches frame index 14 (0xe) with no flight running, it shows FlyItem with the result's
        /// small picture at 1.5 scale from C_vIniFlyPos and aims it at the result's cell. In phase
        /// two it moves the icon until it is within 2.4 units, then snaps it in place, hides it,
        /// reveals the real cells and clears the pending result.
        /// </summary>
        private void CheckCompounding()
        {
            // Unity's object test: returns when the animation component was never found or has
            // been destroyed.
            if (!this.SprAnimation)
            {
                return;
            }
            if (this.SprAnimation.isPlaying && !this.bCanShowFlyItem && this.SprAnimation.Index == 0xe)
            {
                if (this.FlyItem != null)
                {
                    this.bCanShowFlyItem = true;
                    g_Func.SetGOActive(this.FlyItem.gameObject, true);
                    if (this.MixThingId != 0)
                    {
                        ushort itemSmallPic = Game.Data.DataMgrs.ItemData.GetItemSmallPic(this.MixThingId);
                        // The atlas is fetched only on the first flight; later flights only change
                        // the sprite name.
                        if (this.FlyItem.atlas == null)
                        {
                            this.FlyItem.atlas = WL.GameManager.AtlasManager.GetAtlas_Item(this.FlyItem, itemSmallPic, null);
                        }
                        this.FlyItem.spriteName = itemSmallPic.ToString();
                        this.FlyItem.MakePixelPerfect();
                        this.FlyItem.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                        this.FlyItem.transform.localPosition = this.C_vIniFlyPos;
                        // The target is the result's cell in this form's grid, addressed by the
                        // inventory index the server sent.
                        this.vTargetPos = this.ItemImage[this.MixThingIdx].Go_Item.transform.localPosition;
                        this.vTargetVec = this.vTargetPos - this.FlyItem.transform.localPosition;
                        this.vTargetVec = this.vTargetVec.normalized;
                    }
                }
            }
            if (this.bCanShowFlyItem)
            {
                if (!this.FlyItem.gameObject.activeSelf)
                {
                    g_Func.SetGOActive(this.FlyItem.gameObject, true);
                }
                // The icon moves 300 units per second and is re-aimed after every step. At 60
                // frames per second a step is 5 units, so from 150 units away the flight lasts
                // about 30 frames.
                if ((this.FlyItem.transform.localPosition - this.vTargetPos).magnitude > 2.4f)
                {
                    this.FlyItem.transform.localPosition += (Vector3) ((this.vTargetVec * 300f) * Time.deltaTime);
                    this.vTargetVec = this.vTargetPos - this.FlyItem.transform.localPosition;
                    this.vTargetVec = this.vTargetVec.normalized;
                }
                else
                {
                    // Snapping to the exact target removes any leftover offset before the icon is
                    // hidden. SetCompoundingItemShow(true) then reveals the cells RevMixMsg hid,
                    // and clearing MixThingId and MixThingIdx leaves nothing for the next frame.
                    this.FlyItem.transform.localPosition = this.vTargetPos;
                    g_Func.SetGOActive(this.FlyItem.gameObject, false);
                    this.bCanShowFlyItem = false;
                    this.SetCompoundingItemShow(true);
                    this.MixThingId = 0;
                    this.MixThingIdx = 0;
                }
            }
        }

        /// <summary>
        /// Scans item form cells 1 to 50 and resets each non-null cell marked 1 (picked for
        /// compounding) back to 0. Cells with other marks keep them.
        /// </summary>
        private void ClearAllSelectItem()
        {
            for (int i = 1; i < 0x33; i++)
            {
                if (((Game.Logic.UIHandle.UI_ItemForm.ItemImage[i] == null) || (Game.Logic.UIHandle.UI_ItemForm.ItemImage[i].SelectedKind == 1)) && (Game.Logic.UIHandle.UI_ItemForm.ItemImage[i] != null))
                {
                    Game.Logic.UIHandle.UI_ItemForm.ItemImage[i].SelectedKind = 0;
                }
            }
        }

        /// <summary>
        /// Empties every used slot among 1 to 5 through the single-slot overload, so each item's
        /// mark in the item form is cleared as well.
        /// </summary>
        private void ClearMixItem()
        {
            for (int i = 1; i <= 5; i++)
            {
                if (this.CompoundItemAry[i].MixIdx != 0)
                {
                    this.ClearMixItem((byte) i);
                }
            }
        }

        /// <summary>
        /// Clears the mark on the referenced inventory cell only while it is still 1, then drops
        /// the slot's reference so MixIdx returns to 0. The caller must pass a slot with a non-zero
        /// MixIdx.
        /// </summary>
        private void ClearMixItem(byte byMixIdx)
        {
            if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[this.CompoundItemAry[byMixIdx].MixIdx].SelectedKind == 1)
            {
                Game.Logic.UIHandle.UI_ItemForm.ItemImage[this.CompoundItemAry[byMixIdx].MixIdx].SelectedKind = 0;
            }
            this.CompoundItemAry[byMixIdx].SetReferencesItem((byte) 0, null);
        }

        /// <summary>
        /// Reset for when the window is hidden while shown. It rewinds and pauses the animation,
        /// empties the slots and marks, cancels any flight, moves the icon back, restores hidden
        /// result cells and redraws the material sprites. All of this sits inside the animation
        /// null check, so without the animation object only Go_Active is hidden.
        /// </summary>
        private void CloseCompoundUI()
        {
            if (base.m_oShow)
            {
                if (this.Go_Active != null)
                {
                    g_Func.SetGOActive(this.Go_Active, false);
                }
                if (this.SprAnimation != null)
                {
                    this.SprAnimation.ResetToBeginning();
                    this.SprAnimation.Pause();
                    this.ClearMixItem();
                    this.ClearAllSelectItem();
                    this.MixThingId = 0;
                    g_Func.SetGOActive(this.FlyItem.gameObject, false);
                    this.FlyItem.transform.localPosition = new Vector3(153f, 173f, 0f);
                    this.SetCompoundingItemShow(true);
                    this.bCanShowFlyItem = false;
                    this.MixThingIdx = 0;
                    this.SetMatSprShow();
                }
            }
        }

        /// <summary>
        /// Accept callback for the dialog opened by OnCompound. It sends the SendStr already built
        /// there with message 0x17 and repeats the post-send steps of OnCompound's direct path, so
        /// the two must be kept in step.
        /// </summary>
        private void ConformToMixThing()
        {
            WL.GameManager.FConnect.SedMessage(0x17, this.SendStr);
            // Rewinding the box animation at 4 frames per second leads to frame 14, which
            // CheckCompounding waits for before it starts the fly icon.
            this.SprAnimation.framesPerSecond = 4;
            this.SprAnimation.ResetToBeginning();
            this.ClearMixItem();
            this.ClearAllSelectItem();
            this.SetMatSprShow();
            CMainForm.Instance.ShowPopItemInfo(false, null, Game.Type.E_PopInfoShowkind.None, true);
        }

        /// <summary>
        /// Decline callback for the same dialog; the slots and marks stay as they were, so the
        /// player can change the choice.
        /// </summary>
        private void Deny()
        {
        }

        /// <summary>
        /// Acts only while shown. Besides the base hide, it closes the item info popup and drops
        /// any pending auto-select index.
        /// </summary>
        public override void Disappear()
        {
            if (base.m_oShow)
            {
                base.Disappear();
                if (CMainForm.Instance != null)
                {
                    CMainForm.Instance.ShowPopItemInfo(false, null, Game.Type.E_PopInfoShowkind.None, true);
                }
                this.mbyMagicSparIndex = 0;
            }
        }

        /// <summary>
        /// Init callback passed to DoCreateGrids. It binds click, drag-end and drag-start on the
        /// grid's UIEventTrigger to SelectItem, onDragEnd and onDragStart, each receiving
        /// go_ItemGrid as its gameObject argument.
        /// </summary>
        private void FirstGridInitDelg()
        {
            UIEventTrigger component = this.go_ItemGrid.GetComponent<UIEventTrigger>();
            if (component != null)
            {
                // EventDelegate finds the target method by its string name, so renaming
                // SelectItem, onDragEnd or onDragStart breaks these bindings without a compile
                // error.
                EventDelegate item = new EventDelegate(this, "SelectItem");
                item.parameters[0] = new EventDelegate.Parameter((UnityEngine.Object) this.go_ItemGrid, "gameObject");
                component.onClick.Add(item);
                item = new EventDelegate(this, "onDragEnd");
                item.parameters[0] = new EventDelegate.Parameter((UnityEngine.Object) this.go_ItemGrid, "gameObject");
                component.onDragEnd.Add(item);
                item = new EventDelegate(this, "onDragStart");
                item.parameters[0] = new EventDelegate.Parameter((UnityEngine.Object) this.go_ItemGrid, "gameObject");
                component.onDragStart.Add(item);
            }
            this.ItemImage[1].GroupedToggle.group = 0x66;
        }

        /// <summary>
        /// Locates every child under the form root by path and binds the buttons. Close buttons
        /// call Disappear, the check box calls DoCheck and the compound button calls OnCompound.
        /// Go_SetActive must exist, because Go_Active is read right after its lookup with no check.
        /// </summary>
        private void LinkAllObj()
        {
            if (this.FShowObj)
            {
                this.Form_Compound = this.FShowObj;
                // Moves the form root to z 400 in local space.
                this.Form_Compound.transform.localPosition = new Vector3(0f, 0f, 400f);
                Transform transform = this.Form_Compound.transform.Find("Go_SetActive");
                if (transform != null)
                {
                    this.Go_Active = transform.gameObject;
                }
                Transform node = this.Go_Active.transform.Find("Bg_Compound");
                if (node != null)
                {
                    this.Bg_Compound = node.gameObject;
                    node = this.Bg_Compound.transform.Find("Btn_Close1");
                    if (node != null)
                    {
                        this.Btn_Close1 = node.GetComponent<UIButton>();
                        if (this.Btn_Close1 != null)
                        {
                            this.Btn_Close1.onClick.Add(new EventDelegate(this, "Disappear"));
                        }
                    }
                    node = this.Bg_Compound.transform.Find("Btn_Close2");
                    if (node != null)
                    {
                        this.Btn_Close2 = node.GetComponent<UIButton>();
                        if (this.Btn_Close2 != null)
                        {
                            this.Btn_Close2.onClick.Add(new EventDelegate(this, "Disappear"));
                        }
                    }
                    node = this.Bg_Compound.transform.Find("Btn_CheckBox");
                    if (node != null)
                    {
                        UIEventTrigger component = node.GetComponent<UIEventTrigger>();
                        if (component != null)
                        {
                            component.onClick.Add(new EventDelegate(this, "DoCheck"));
                            node = node.transform.Find("Bg");
                            if (node != null)
                            {
                                this.CheckBg = node.GetComponent<UISprite>();
                            }
                        }
                    }
                    node = this.Bg_Compound.transform.Find("Btn_Compound");
                    if (node != null)
                    {
                        this.Btn_Compound = node.GetComponent<UIButton>();
                        if (this.Btn_Compound != null)
                        {
                            this.Btn_Compound.onClick.Add(new EventDelegate(this, "OnCompound"));
                        }
                    }
                }
                // Slot objects are created before the grid is built so later callbacks can read
                // MixIdx safely.
                for (int i = 0; i < this.CompoundItemAry.Length; i++)
                {
                    this.CompoundItemAry[i] = new TComImage();
                }
                // Builds the body-item grid under Go_Active with grid arguments 10 and 5, calling
                // FirstGridInitDelg to wire its events.
                base.DoCreateGrids(this.Go_Active, new Game.Type.ProcOfVoid(this.FirstGridInitDelg), Game.Type.E_FormType.Compound, Game.Type.E_Itemkind.Body, 0f, 0f, 10, 5, false, true);
                transform = this.Go_Active.transform.Find("Items/FlyItem");
                if (transform != null)
                {
                    this.FlyItem = transform.GetComponent<UISprite>();
                    // The icon is turned on here; CloseCompoundUI and the end of each flight hide
                    // it again.
                    g_Func.SetGOActive(this.FlyItem.gameObject, true);
                }
                transform = this.Go_Active.transform.Find("Box/BoxSprite");
                if (transform != null)
                {
                    this.SprAnimation = transform.GetComponent<UISpriteAnimation>();
                    if (this.SprAnimation != null)
                    {
                        // Set not to loop and paused, so the box animation plays once per rewind
                        // that follows a send.
                        this.SprAnimation.loop = false;
                        this.SprAnimation.Pause();
                        this.SprAnimation.EndReturn = true;
                    }
                }
                this.ComLabels = new UILabel[6];
                this.CompMats = new UISprite[6];
                // Material sprites are named Material1 to Material5 ("{0:D}" formats j without
                // padding), one per slot. Each is enlarged 1.5 times and starts as NoColor with an
                // empty quantity label.
                for (int j = 1; j < 6; j++)
                {
                    string nodeName = string.Format("Box/Material{0:D}", j);
                    transform = this.Go_Active.transform.Find(nodeName);
                    if (transform != null)
                    {
                        transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                        this.CompMats[j] = transform.GetComponent<UISprite>();
                        if (this.CompMats[j] != null)
                        {
                            this.CompMats[j].spriteName = "NoColor";
                        }
                        transform = transform.Find("quant");
                        if (transform != null)
                        {
                            this.ComLabels[j] = transform.GetComponent<UILabel>();
                            if (this.ComLabels[j] != null)
                            {
                                this.ComLabels[j].text = string.Empty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks slots 1 to 5 and sends a compound request. One pass counts used slots, Kind 20
        /// items (luckyBagCount), SpecialAbility 0x95 items, career capes, mix scrolls, equipment
        /// and magic spar. The first used slot becomes the main material and the rest become
        /// 1-based sub-materials. The checks then run in order; each failure shows a message and
        /// returns. On success it sends message 0x17 at once, or asks first when an equipment item
        /// already holds a spar.
        /// </summary>
        private void OnCompound()
        {
            int slot;
            int k;
            byte[] subMatIdxs = new byte[6];
            byte subMatCount = 0;
            byte mainMatIdx = 0;
            byte matCount = 0;
            byte usedSlotCount = 0;
            byte equipCount = 0;
            byte[] equipIdxs = new byte[6];
            byte sparCount = 0;
            byte[] sparIdxs = new byte[6];
            int capeCount = 0;
            int scrollCount = 0;
            string str = string.Empty;
            byte luckyBagCount = 0;
            byte specialCount = 0;
            Game.Data.COneItemData data;
            Cplayer inGamePlayer = WL.InGamePlayer;
            // A scene number of 0x2714 stops compounding with a message before any slot is read.
            if (inGamePlayer.SceneNum == 0x2714)
            {
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("關監中, 不得合成", 1.5f);
            }
            else
            {
                // Cleared before building so an earlier request is never reused.
                this.SendStr = string.Empty;
                for (slot = 1; slot <= 5; slot++)
                {
                    if (this.CompoundItemAry[slot].MixIdx == 0)
                    {
                        continue;
                    }
                    usedSlotCount = (byte) (usedSlotCount + 1);
                    data = Game.Data.DataMgrs.ItemData.GetOneItem(inGamePlayer.Thing[this.CompoundItemAry[slot].MixIdx].ID);
                    // An item whose data has id 0 ends the whole attempt with no message.
                    if (data.ID == 0)
                    {
                        return;
                    }
                    // Any non-zero code from IsCanCompound rejects the item. SelectItem shows a
                    // separate message per code; here one message names the item.
                    if (Game.Data.DataMgrs.ItemData.IsCanCompound(data.ID) != 0)
                    {
                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg(data.Name + "不可以合成", 2f);
                        return;
                    }
                    if (data.Kind == 20)
                    {
                        luckyBagCount = (byte) (luckyBagCount + 1);
                    }
                    if (data.SpecialAbility == 0x95)
                    {
                        specialCount = (byte) (specialCount + 1);
                    }
                    if (Game.Data.DataMgrs.ItemData.IsCareerCape(data.ID))
                    {
                        capeCount++;
                    }
                    if (Game.Data.DataMgrs.ItemData.IsMixScroll(data.ID) != 0)
                    {
                        // A scroll may not be the main material, which is always the first used
                        // slot, and a scroll stack must hold exactly one.
                        if (slot == 1)
                        {
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("主材質不可是鍊金百科", 2f);
                            return;
                        }
                        if (inGamePlayer.Thing[this.CompoundItemAry[slot].MixIdx].Quant != 1)
                        {
                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("只能搭配一個鍊金百科使用", 2f);
                            return;
                        }
                        scrollCount++;
                    }
                    if (Game.Data.DataMgrs.ItemData.IsEquipItemId(data.ID))
                    {
                        equipCount = (byte) (equipCount + 1);
                        equipIdxs[equipCount] = (byte) this.CompoundItemAry[slot].MixIdx;
                    }
                    else if (Game.Data.DataMgrs.ItemData.IsMagicSpar(data.ID))
                    {
                        // Adds the whole stack quantity rather than 1, so a single stack of two
                        // already counts as 2 and fails the one-spar rule below. An index is
                        // stored only while the count stays below 5.
                        sparCount = (byte) (sparCount + inGamePlayer.Thing[this.CompoundItemAry[slot].MixIdx].Quant);
                        if (sparCount < 5)
                        {
                            sparIdxs[sparCount] = (byte) this.CompoundItemAry[slot].MixIdx;
                        }
                    }
                    // Every used slot is a material. For example, with slots 1, 3 and 4 used, slot
                    // 1's item becomes mainMatIdx and subMatIdxs[1] and [2] receive the items in
                    // slots 3 and 4, giving subMatCount 2.
                    matCount = (byte) (matCount + 1);
                    if (matCount == 1)
                    {
                        mainMatIdx = (byte) this.CompoundItemAry[slot].MixIdx;
                    }
                    else
                    {
                        subMatCount = (byte) (subMatCount + 1);
                        subMatIdxs[subMatCount] = (byte) this.CompoundItemAry[slot].MixIdx;
                    }
                }
                // Any spar clears specialCount, so the lucky-bag rule below then depends on
                // luckyBagCount alone.
                if (sparCount != 0)
                {
                    specialCount = 0;
                }
                // The order is: at least two used slots, at most one scroll, then at least two
                // materials that are not scrolls. For example, two used slots with one scroll pass
                // the first two checks and fail the third, since 2 - 1 = 1.
                if (usedSlotCount <= 1)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("至少要兩種以上的原料", 2f);
                }
                else if (scrollCount >= 2)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("只能搭配一個鍊金百科使用", 2f);
                }
                else if ((usedSlotCount - scrollCount) <= 1)
                {
                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("除鍊金百科之外，原料至少要兩個以上", 2f);
                }
                else if (mainMatIdx != 0)
                {
                    // Always true here, since each used slot adds to matCount and every slot after
                    // the first adds to subMatCount.
                    if ((subMatCount + 1) == usedSlotCount)
                    {
                        // When lucky bags or the special ability appear, every used slot must be
                        // of that same type. For example, 3 used slots holding 2 lucky bags fails
                        // (2 != 3) and the slots and marks are cleared. A pass sets mode 0x73.
                        if ((luckyBagCount != 0) || (specialCount != 0))
                        {
                            if ((luckyBagCount != usedSlotCount) && (specialCount != usedSlotCount))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("福袋物品無法與其他物品進行合成", 2f);
                                this.ClearMixItem();
                                this.ClearAllSelectItem();
                                return;
                            }
                            str = Game.Connect.CBaseConnect.ByteToChar(0x73);
                        }
                        else if (this.LearnHighCompound)
                        {
                            if (this.SelectCompSkIdx == 3)
                            {
                                str = Game.Connect.CBaseConnect.ByteToChar(0x65);
                            }
                            else if (this.SelectCompSkIdx == 2)
                            {
                                str = Game.Connect.CBaseConnect.ByteToChar(0x57);
                            }
                            else
                            {
                                str = Game.Connect.CBaseConnect.ByteToChar(14);
                            }
                        }
                        else if (this.LearnMiddleCompound)
                        {
                            if (!this.isCheckMiddle)
                            {
                                str = Game.Connect.CBaseConnect.ByteToChar(14);
                            }
                            else
                            {
                                str = Game.Connect.CBaseConnect.ByteToChar(0x57);
                            }
                        }
                        else
                        {
                            str = Game.Connect.CBaseConnect.ByteToChar(14);
                        }
                        // Each value becomes one character through ByteToChar. For example, mode
                        // 14, main index 7 and sub indexes 12 and 30 produce the characters for
                        // 14, 3, 7, 12 and 30.
                        this.SendStr = str + Game.Connect.CBaseConnect.ByteToChar(usedSlotCount) + Game.Connect.CBaseConnect.ByteToChar(mainMatIdx);
                        for (k = 1; k <= subMatCount; k++)
                        {
                            this.SendStr = this.SendStr + Game.Connect.CBaseConnect.ByteToChar(subMatIdxs[k]);
                        }
                        // Inlay rules: exactly one spar unit, one equipment item and two used
                        // slots in total. The equipment must not already hold a spar. Fit type 6
                        // items need spec 0x8e; for other fit types, kind 11 is refused, and a
                        // kind 0x36 spar needs fit type 3 and a spec other than 0x89.
                        if (sparCount > 0)
                        {
                            if ((sparCount > 1) || ((equipCount != 1) || (usedSlotCount != 2)))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("魔晶石鑲嵌條件為一件未鑲嵌的裝備與一顆魔晶石喔! ", 3f);
                                return;
                            }
                            if (equipCount == 1)
                            {
                                if (inGamePlayer.Thing[equipIdxs[equipCount]].MagicSparId != 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[equipIdxs[equipCount]].ID) + " ]已經鑲嵌過了", 2f);
                                    return;
                                }
                                if (Game.Data.DataMgrs.ItemData.GetFitType(inGamePlayer.Thing[equipIdxs[equipCount]].ID) == 6)
                                {
                                    if (Game.Data.DataMgrs.ItemData.GetSpec(inGamePlayer.Thing[equipIdxs[equipCount]].ID) != 0x8e)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[equipIdxs[equipCount]].ID) + " ]為特殊物品, 不得鑲嵌", 2f);
                                        return;
                                    }
                                }
                                else
                                {
                                    if (Game.Data.DataMgrs.ItemData.GetKind(inGamePlayer.Thing[equipIdxs[equipCount]].ID) == 11)
                                    {
                                        Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[equipIdxs[equipCount]].ID) + " ]為槍類物品, 不得鑲嵌", 2f);
                                        return;
                                    }
                                    if (Game.Data.DataMgrs.ItemData.GetKind(inGamePlayer.Thing[sparIdxs[sparCount]].ID) == 0x36)
                                    {
                                        if (Game.Data.DataMgrs.ItemData.GetFitType(inGamePlayer.Thing[equipIdxs[equipCount]].ID) != 3)
                                        {
                                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[equipIdxs[equipCount]].ID) + " ]非武器類, 不得鑲嵌爆擊水晶", 2f);
                                            return;
                                        }
                                        if (Game.Data.DataMgrs.ItemData.GetSpec(inGamePlayer.Thing[equipIdxs[equipCount]].ID) == 0x89)
                                        {
                                            Game.Logic.UIHandle.AC_shortMsgForm.showMsg("[ " + Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[equipIdxs[equipCount]].ID) + " ]含有爆擊功能, 不得鑲嵌", 2f);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // A career cape is allowed only when the slots also hold exactly one spar
                        // unit.
                        if (capeCount > 0)
                        {
                            if ((capeCount != 1) || (sparCount != 1))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("職業披風只能與魔晶石進行合成", 2f);
                                return;
                            }
                        }
                        // When any equipment already holds a spar, a dialog asks first; accepting
                        // runs ConformToMixThing, which sends the SendStr built above.
                        if (equipCount > 0)
                        {
                            for (slot = 1; slot <= equipCount; slot++)
                            {
                                if (inGamePlayer.Thing[equipIdxs[slot]].MagicSparId != 0)
                                {
                                    Game.Logic.UIHandle.AC_shortMsgForm.showMsg(new System.Action(this.ConformToMixThing), new System.Action(this.Deny), "有合成原料鑲有魔晶石, 要繼續嗎? ", true);
                                    return;
                                }
                            }
                        }
                        // Direct send path, used when no confirmation is needed; after sending it
                        // rewinds the animation, empties the slots and marks, and closes the info
                        // popup.
                        WL.GameManager.FConnect.SedMessage(0x17, this.SendStr);
                        this.SprAnimation.framesPerSecond = 4;
                        this.SprAnimation.ResetToBeginning();
                        this.ClearMixItem();
                        this.ClearAllSelectItem();
                        this.SetMatSprShow();
                        CMainForm.Instance.ShowPopItemInfo(false, null, Game.Type.E_PopInfoShowkind.None, true);
                    }
                }
            }
        }

        /// <summary>
        /// LinkAllObj must run first so the slots and grid exist before any later callback touches
        /// them.
        /// </summary>
        public override void OnCreateDo()
        {
            this.LinkAllObj();
            Game.Logic.UIHandle.UI_ThrowOrDropNumForm.TriggerAllCheckedBox();
        }

        /// <summary>
        /// After the base handles the drop, the item form's cell images are redrawn so moved items
        /// appear right away.
        /// </summary>
        protected override void onDragEnd(GameObject go, CustomDragDropItem TargetItem = null)
        {
            base.onDragEnd(go, null);
            this.SetCompoundFormContents();
        }

        /// <summary>
        /// Redraws the images and sets Go_Active to match visibility. Hiding runs CloseCompoundUI.
        /// Showing selects the cell named by mbyMagicSparIndex once, only if it is inside ItemImage
        /// and its cell object exists, and then clears the index.
        /// </summary>
        public override void OnShowStateChange()
        {
            this.SetCompoundFormContents();
            g_Func.SetGOActive(this.Go_Active, base.Visible);
            if (!base.Visible)
            {
                this.CloseCompoundUI();
            }
            else if (this.mbyMagicSparIndex > 0)
            {
                if ((this.mbyMagicSparIndex < this.ItemImage.Length) && ((this.ItemImage[this.mbyMagicSparIndex] != null) && (this.ItemImage[this.mbyMagicSparIndex].Go_Item != null)))
                {
                    this.SelectItem(this.ItemImage[this.mbyMagicSparIndex].Go_Item);
                }
                this.mbyMagicSparIndex = 0;
            }
        }

        /// <summary>
        /// Handles an inlay reply. It reads an inventory index byte and a spar id word from
        /// strPacket, advancing iPos, stores the id on that item, shows a message naming both, and
        /// empties the slots. With no player nothing is read, so iPos stays where it was.
        /// </summary>
        public void RevMagciSparInlay(string strPacket, ref int iPos)
        {
            Cplayer inGamePlayer = WL.InGamePlayer;
            if (inGamePlayer != null)
            {
                byte index = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
                ushort magicSparId = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
                inGamePlayer.Thing[index].MagicSparId = magicSparId;
                string name = Game.Data.DataMgrs.ItemData.GetName(magicSparId);
                string itemName = Game.Data.DataMgrs.ItemData.GetName(inGamePlayer.Thing[index].ID);
                Game.Logic.UIHandle.AC_shortMsgForm.showMsg(name + "已經鑲嵌到[ " + itemName + " ]", 1f);
                this.ClearMixItem();
            }
        }

        /// <summary>
        /// Handles a compound result made of records counted as (Data.Length - 1) / 4, each a word
        /// item id, a skipped byte and a byte inventory index. For example, 9 characters give 2
        /// records. Each record's cells are hidden until the fly icon lands, and only the last
        /// record stays pending for CheckCompounding.
        /// </summary>
        public void RevMixMsg(string Data)
        {
            // A result still waiting from an earlier reply has its cells revealed and is cleared
            // before the new records are read.
            if (this.MixThingIdx != 0)
            {
                this.SetCompoundingItemShow(true);
                this.MixThingIdx = 0;
                this.MixThingId = 0;
            }
            // Reading starts at position 1, after the leading character.
            int iPos = 1;
            int count = (Data.Length - 1) / 4;
            for (byte i = 1; i <= count; i = (byte) (i + ((byte) 1)))
            {
                ushort thingId = (ushort) Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eWord, ref iPos);
                Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eByte, ref iPos);
                byte thingIdx = (byte) Game.Connect.CBaseConnect.PacketReadOne(Data, Game.Connect.E_PacketReadType.eByte, ref iPos);
                this.MixThingId = thingId;
                this.MixThingIdx = thingIdx;
                // While the window is hidden no flight can run, so the result is dropped and its
                // cells are left visible.
                if (this.Go_Active.activeSelf)
                {
                    g_Func.SetGOActive(this.ItemImage[this.MixThingIdx].Go_Item, false);
                    if (((Game.Logic.UIHandle.UI_ItemForm != null) && (Game.Logic.UIHandle.UI_ItemForm.Go_Active != null)) && Game.Logic.UIHandle.UI_ItemForm.Go_Active.activeSelf)
                    {
                        g_Func.SetGOActive(Game.Logic.UIHandle.UI_ItemForm.ItemImage[this.MixThingIdx].Go_Item, false);
                    }
                }
                else
                {
                    this.MixThingId = 0;
                    this.MixThingIdx = 0;
                }
            }
            this.ClearMixItem();
        }

        /// <summary>
        /// Click handler for a grid cell whose GameObject name is its index. It shows the item info
        /// popup, where cells 1 to 25 and 26 to 50 differ only in the last argument. Then it either
        /// takes an item already in a slot back out, or checks the item and places it in the first
        /// empty slot.
        /// </summary>
        public void SelectItem(GameObject go_itemGridIdx)
        {
            if (this.FShowObj != null)
            {
                string name = go_itemGridIdx.name;
                int result = 0;
                bool flag = int.TryParse(name, out result);
                if (!flag)
                {
                    WL.DebugLog.AddLog("無效索引值");
                }
                else
                {
                    Cplayer inGamePlayer = WL.InGamePlayer;
                    if ((result > 0) && (result < 0x1a))
                    {
                        CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[result], Game.Type.E_PopInfoShowkind.Compound, true);
                    }
                    else if ((result <= 50) && (result > 0x19))
                    {
                        CMainForm.Instance.ShowPopItemInfo(true, this.ItemImage[result], Game.Type.E_PopInfoShowkind.Compound, false);
                    }
                    Game.Logic.UIHandle.UI_ItemForm.UpdateItemImage();
                    for (int i = 1; i <= 5; i++)
                    {
                        // Clicking an item already in a slot removes it and returns early, so a
                        // second click undoes the first.
                        if ((result == this.CompoundItemAry[i].MixIdx) && (Game.Logic.UIHandle.UI_ItemForm.ItemImage[result].SelectedKind == 1))
                        {
                            Game.Logic.UIHandle.UI_ItemForm.ItemImage[result].SelectedKind = 0;
                            this.CompoundItemAry[i].SetReferencesItem(0, null);
                            Game.Logic.UIHandle.UI_ItemForm.UpdateItemImage();
                            this.SetMatSprShow();
                            return;
                        }
                    }
                    // An empty cell (ID 0) shows the popup but is never placed in a slot.
                    if (Game.Logic.UIHandle.UI_ItemForm.ItemImage[result].ID != 0)
                    {
                        // Codes not listed here, including 0, go on to the lock checks.
                        switch (Game.Data.DataMgrs.ItemData.IsCanCompound((ushort) this.ItemImage[result].ID))
                        {
                            case 2:
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("大尺寸物品, 不可以合成", 2f);
                                return;

                            case 3:
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("不是物品類, 不可以合成", 2f);
                                return;

                            case 4:
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("主材質為0 , 不可以合成", 2f);
                                return;

                            case 1:
                            case 5:
                            case 6:
                            case 0xff:
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("此物品不可以合成", 2f);
                                return;
                        }
                        // The process goes on only when the lock check returns 0, and an item that
                        // is not idle is refused. If slots 1 to 5 are all full, SetMixItem finds
                        // no free slot and nothing changes.
                        if (WL.GameManager.ThingManage.IsClientLockCheck(result, true, 0) == 0)
                        {
                            if (!WL.GameManager.ThingManage.ThingIsIdle(result))
                            {
                                Game.Logic.UIHandle.AC_shortMsgForm.showMsg("物品鎖定中,無法執行操作", 2f);
                            }
                            else
                            {
                                this.SetMixItem((byte) result, inGamePlayer.Thing[result].Quant);
                                this.SetMatSprShow();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the item form's cell images only once the window object exists.
        /// </summary>
        private void SetCompoundFormContents()
        {
            if (this.FShowObj != null)
            {
                Game.Logic.UIHandle.UI_ItemForm.UpdateItemImage();
            }
        }

        /// <summary>
        /// Sets the result's cell visibility in both the item form and this grid, changing a cell
        /// only while it is inactive. It is called with true to reveal cells hidden by RevMixMsg;
        /// with no pending result it does nothing.
        /// </summary>
        private void SetCompoundingItemShow(bool bShow)
        {
            if (this.MixThingIdx != 0)
            {
                if (((Game.Logic.UIHandle.UI_ItemForm.Go_Active != null) && !Game.Logic.UIHandle.UI_ItemForm.ItemImage[this.MixThingIdx].Go_Item.activeSelf) && (Game.Logic.UIHandle.UI_ItemForm.Go_Active != null))
                {
                    g_Func.SetGOActive(Game.Logic.UIHandle.UI_ItemForm.ItemImage[this.MixThingIdx].Go_Item, bShow);
                }
                if (((this.Go_Active != null) && !this.ItemImage[this.MixThingIdx].Go_Item.activeSelf) && (this.Go_Active != null))
                {
                    g_Func.SetGOActive(this.ItemImage[this.MixThingIdx].Go_Item, bShow);
                }
            }
        }

        /// <summary>
        /// Draws the slot icons. A slot with both an item id and an inventory index shows the
        /// item's small picture and its number; any other slot shows NoColor with empty text. The
        /// atlas is looked up for every slot, empty ones included.
        /// </summary>
        private void SetMatSprShow()
        {
            for (int i = 0; i < this.CompoundItemAry.Length; i++)
            {
                if (this.CompMats[i] != null)
                {
                    ushort itemSmallPic = Game.Data.DataMgrs.ItemData.GetItemSmallPic((ushort) this.CompoundItemAry[i].ID);
                    this.CompMats[i].atlas = WL.GameManager.AtlasManager.GetAtlas_Item(this.CompMats[i], itemSmallPic, null);
                    if ((this.CompoundItemAry[i].ID != 0) && (this.CompoundItemAry[i].MixIdx != 0))
                    {
                        this.CompMats[i].spriteName = itemSmallPic.ToString();
                        this.ComLabels[i].text = this.CompoundItemAry[i].number.ToString();
                    }
                    else
                    {
                        this.CompMats[i].spriteName = "NoColor";
                        this.ComLabels[i].text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the check box background to fully opaque when checked and fully transparent
        /// otherwise; it does nothing while the window is hidden.
        /// </summary>
        public void SetQuantCheckBox(bool bChecked)
        {
            if (base.m_oShow)
            {
                Color color = this.CheckBg.color;
                if (bChecked)
                {
                    color.a = 1f;
                    this.CheckBg.color = color;
                }
                else
                {
                    color.a = 0f;
                    this.CheckBg.color = color;
                }
            }
        }

        /// <summary>
        /// Marks the inventory cell as picked (1) in the item form and points slot byMixIdx at that
        /// player item; it returns true.
        /// </summary>
        private bool SetMixItem(byte byItemIdx, byte byMixIdx, byte byMixQuant)
        {
            bool flag = false;
            Game.Logic.UIHandle.UI_ItemForm.ItemImage[byItemIdx].SelectedKind = 1;
            this.CompoundItemAry[byMixIdx].SetReferencesItem(byItemIdx, WL.InGamePlayer.Thing[byItemIdx]);
            flag = true;
            return flag;
        }

        /// <summary>
        /// Places the item in the first empty slot; returns false when slots 1 to 5 are all used.
        /// </summary>
        private bool SetMixItem(byte byItemIdx, byte byMixQuant)
        {
            bool flag = false;
            byte mixEmptyPos = this.GetMixEmptyPos();
            if (mixEmptyPos != 0)
            {
                if (this.SetMixItem(byItemIdx, mixEmptyPos, byMixQuant))
                {
                    flag = true;
                }
            }
            return flag;
        }

        private void Start()
        {
            base.m_bCloseDestroyed = true;
        }

        /// <summary>
        /// Unity calls this once per frame, which drives the fly animation through
        /// CheckCompounding.
        /// </summary>
        private void Update()
        {
            this.CheckCompounding();
        }

        /// <summary>
        /// Scans slots 1 to 5 in order and returns the first one with MixIdx 0, or 0 when all are
        /// used; slot 0 is never returned.
        /// </summary>
        private byte GetMixEmptyPos()
        {
            byte emptyPos = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (this.CompoundItemAry[i].MixIdx == 0)
                {
                    emptyPos = (byte) i;
                    break;
                }
            }
            return emptyPos;
        }

        /// <summary>
        /// The grid reads the player's inventory array and gets null before any player exists.
        /// </summary>
        protected override Game.Type.Thing.CBaseThing[] FRefThingAry
        {
            get
            {
                if (WL.InGamePlayer != null)
                {
                    return WL.InGamePlayer.Thing;
                }
                return null;
            }
        }

        public override float C_GridStartX
        {
            get
            {
                return -367f;
            }
        }

        public override float C_GridStartY
        {
            get
            {
                return 115f;
            }
        }

        public byte mbyMagicSparIndex
        {
            get
            {
                return this.m_byMagicSparIndex;
            }
            set
            {
                this.m_byMagicSparIndex = value;
            }
        }

        public override string MyObjName
        {
            get
            {
                return "Form_Compound";
            }
        }
    }
}
