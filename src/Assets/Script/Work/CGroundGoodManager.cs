/*
 * Keeps the table of items lying on the ground in the current scene and builds their on-screen
 * objects. Three packet handlers feed it. RevInitSceneThing queues the scene's existing items, and
 * Update builds them after about a second. RevThrowThingToScene places a thrown item in the first
 * free table index, and RevDelGdThing destroys the item at a given index. Each item is a clone of
 * the Goods panel carrying an OneGoodItem, a BoxCollider and a click trigger, and is recorded in a
 * CGdThing at its index.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Data;
using Game.Utility;

using Game.Connect;

using Game.Type;

namespace Game.Logic
{
    public class CGroundGoodManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds to wait after the initial scene list arrives before building it.
        /// </summary>
        private const float C_CheckCDTime = 1f;
        private GameObject ParentObj;
        private UIPanel m_Good;
        private CGdThing[] m_GdThing;
        /// <summary>
        /// Items queued by RevInitSceneThing that have not been built yet.
        /// </summary>
        private List<TOneGoodItemInfo> m_GdInfo = new List<TOneGoodItemInfo>(); 
        private float m_fCheckTime = 0f;
        /// <summary>
        /// Index of the slot being filled; SetOneGoodObj sets it before it is used.
        /// </summary>
        private int m_iAryIdx;

        //取得GameObject
        public GameObject Parent_Good
        {
            get
            {
                if (ParentObj == null)
                {
                    // Looked up by name on first use and cached. Lookups are repeated while it is
                    // still null.
                    ParentObj = g_Func.FindGameObj("Goods");
                }
                return ParentObj;
            }
        }

        public UIPanel Pn_Good
        {
            get
            {
                if (m_Good == null && Parent_Good != null)
                {
                    m_Good = Parent_Good.GetComponentInChildren<UIPanel>();
                }
                return m_Good;
            }
        }

        
        /// <summary>
        /// Lazily allocated with 256 entries. Index 0 is never used, since the search starts at 1
        /// and deletes of index 0 are ignored.
        /// </summary>
        public CGdThing[] GdThing
        {
            get
            {
                if (m_GdThing == null)
                    m_GdThing = new CGdThing[256];
                return m_GdThing;
            }
            private set
            {
                m_GdThing = value;
            }
        }

        public void ClearGdThing()
        {
            // After this, the next read of GdThing allocates a fresh empty table.
            GdThing = null;
        }

        //增加某道具物件
        private void SetOneGoodObj(int iID, ushort wIdx, ushort wX, ushort wY, int iBaseOffSetY)
        {
            // Any exception while building the item is logged, and the slot is left as it was.
            try
            {
                if (GdThing != null)
                {
                    if (GdThing[wIdx] != null)
                    {
                        // A slot that already holds the same item ID is not rebuilt, so a repeated
                        // packet does not create a duplicate object.
                        if (GdThing[wIdx].ID == iID)  
                            return;
                    }
                }

                m_iAryIdx = wIdx;
                //從iID找出道具資料
                COneItemData itemData = DataMgrs.ItemData.GetOneItem(iID);
                if(itemData.ID == 0)
                {
                    return;
                }
                    
                if (!Pn_Good)
                    return;
                // Each ground item is a clone of the Goods panel. The first UISprite under the
                // clone shows the item.
                UIPanel goodPanel = CDupFunc.CloneGameObject<UIPanel>(Pn_Good.gameObject, Vector3.zero);
                UISprite goodSprite = goodPanel.GetComponentInChildren<UISprite>();

                UIAtlas tempAtlas;
                // AdjBoxCollider is passed as the callback for when the sprite's image is ready.
                // If the callback runs before the collider is added below, it finds no collider,
                // and the size set here applies instead.
                tempAtlas = WL.GameManager.AtlasManager.GetAtlas_Item(goodSprite, itemData.BoySGID, AdjBoxCollider);
                if (goodSprite == null) return;
                goodSprite.atlas = tempAtlas;
                goodSprite.spriteName = "" + itemData.BoySGID;

                goodSprite.MakePixelPerfect();

                // Packet y is negated because on-screen y grows upward. For example, wX 100 and wY
                // 50 give a local position of (100, -50).
                goodPanel.transform.localPosition = new Vector3((float)wX, (float)(-wY));
                goodPanel.transform.parent = Parent_Good.transform;

                OneGoodItem mvGood = goodPanel.gameObject.AddComponent<OneGoodItem>();
                mvGood.Parent_Obj = Parent_Good;
                mvGood.GoodPanel = goodPanel;
                mvGood.SpriteGood = goodSprite;
                mvGood.EveAryIdx = m_iAryIdx;
                mvGood.BaseOffSetY = iBaseOffSetY;

                // The click area starts at the sprite's current pixel size. AdjBoxCollider resizes
                // it if the image arrives later.
                BoxCollider boxCollider = goodPanel.gameObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(goodSprite.width, goodSprite.height);

                UIEventTrigger eventTrigger = goodPanel.gameObject.AddComponent<UIEventTrigger>();
                eventTrigger.onClick.Add(new EventDelegate(mvGood, "OnClickMe"));

                CGdThing cGdThing = new CGdThing();
                cGdThing.AddItem(goodPanel.gameObject, iID, m_iAryIdx);
                // The record is stored at the same index that the OneGoodItem sends back when it
                // is clicked.
                GdThing[m_iAryIdx] = cGdThing;
            }
            catch (System.Exception e)
            {
                WL.DebugLog.AddErrLog(this, e);
            }
        }

        //當照片被讀出後，會觸發
        private void AdjBoxCollider( UISprite uiGoodSprite)
        {
            if (uiGoodSprite == null)
                return;
            // The collider is looked up on the sprite's parent, which is where SetOneGoodObj adds
            // it when the sprite is a child of the cloned panel.
            BoxCollider boxCollider = uiGoodSprite.transform.parent.gameObject.GetComponent<BoxCollider>();
            if(boxCollider != null)
                boxCollider.size = new Vector3(uiGoodSprite.width, uiGoodSprite.height);
        }

        //刪除某道具物件
        public void RevDelGdThing(string strPacket, ref int iPos)
        {
            ushort wIdx = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);

            // Index 0 is never a valid table entry, so nothing is deleted.
            if (wIdx == 0) return;
            DelItem(wIdx);
        }

        //物品丟出到地面上
        public void RevThrowThingToScene(string strPacket, ref int iPos)
        {
            ushort wItemID = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
            ushort wX = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
            ushort wY = CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
            int iBaseOffSetY = CBaseConnect.PacketReadOne<int>(strPacket, ref iPos, 0);
            // One more byte is read and discarded when the packet length is not 11, so iPos ends
            // past that byte.
            if (strPacket.Length != 11)
                CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);

            // The server's item index is not read here. The item takes the first free local index
            // instead.
            AddItem(wItemID, wX, wY, iBaseOffSetY);
        }

        //跟伺服器要求場景動態物件資訊（我進入場景後，它會傳現有的物件來）
        public void RevInitSceneThing(string strPacket, ref int iPos)
        {
            // A new scene list replaces any batch not yet built and restarts the one-second wait.
            m_GdInfo.Clear();
            m_fCheckTime = 0f;
            // Records are read back to back until iPos reaches the end of the packet. Each record
            // is a byte kind, a ushort index, an int item ID, ushort X and Y, and an int offset.
            while (strPacket.Length > iPos)
            {
                TOneGoodItemInfo tmpGdData;
                tmpGdData = new TOneGoodItemInfo();
                tmpGdData.Kind = Game.Connect.CBaseConnect.PacketReadOne<byte>(strPacket, ref iPos, 0);
                tmpGdData.Idx = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
                tmpGdData.ItemID = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos, 0);
                tmpGdData.X = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
                tmpGdData.Y = Game.Connect.CBaseConnect.PacketReadOne<ushort>(strPacket, ref iPos, 0);
                tmpGdData.BaseOffSetY = Game.Connect.CBaseConnect.PacketReadOne<int>(strPacket, ref iPos, 0);
                    
                // All fields are read for every record to keep iPos aligned, but only records of
                // kind 3 are queued.
                if (tmpGdData.Kind == 3)
                    m_GdInfo.Add(tmpGdData);
            }

        }

        public void CreateAllGroundGood()
        {
            for (int i = 0; i < m_GdInfo.Count; i++)
            {
                SetOneGoodObj(m_GdInfo[i].ItemID, m_GdInfo[i].Idx, m_GdInfo[i].X, m_GdInfo[i].Y, m_GdInfo[i].BaseOffSetY);
            }
            // The queue is emptied after building, which also stops Update from running again
            // until the next scene list.
            m_GdInfo.Clear();
        }

        void Update()
        {
            if (m_GdInfo == null) return;
            if (m_GdInfo.Count <= 0) return;

            // Once the timer has passed the wait, Update does nothing more for this batch.
            if (m_fCheckTime > C_CheckCDTime) return;

            m_fCheckTime += UnityEngine.Time.deltaTime;

            // At 60 frames per second this fires after about 60 frames. If the Goods panel is
            // still missing, the timer restarts and the check repeats every second.
            if (m_fCheckTime >= C_CheckCDTime)
            {
                if (Pn_Good != null)
                {
                    CreateAllGroundGood();
                }
                else
                    m_fCheckTime = 0f;
            }
        }

        private void DelItem(ushort wIdx)
        {
            if (wIdx == 0) return;
            if (GdThing[wIdx] != null)
            {
                if (GdThing[wIdx].GroundThing != null)
                {
                    // The shown object is destroyed, and the record is reset to ID 0 so the index
                    // can be reused.
                    g_Func.DestroyAndGC(GdThing[wIdx].GroundThing, false, false, false);
                }
                GdThing[wIdx].DelItem();
            }
        }

        private void AddItem(int iItemID, ushort wX, ushort wY, int iBaseOffSetY)
        {
            ushort uFindEmpty = FindGdThingEmpty();
            // When all 255 entries are in use, the thrown item is not shown.
            if (uFindEmpty == 0)
                return;
            SetOneGoodObj(iItemID, uFindEmpty, wX, wY, iBaseOffSetY);
        }

        /// <summary>
        /// Returns the first index from 1 to 255 that has no record or whose record has ID 0, or
        /// returns 0 when every index is taken.
        /// </summary>
        private ushort FindGdThingEmpty()
        {
            for (ushort wi = 1; wi <= 255; wi++)
            {
                if (GdThing[wi] != null)
                {
                    if (GdThing[wi].ID == 0)
                        return wi;
                }
                else
                    return wi;
            }
            //尋找失敗：滿的
            return 0;
        }

        /// <summary>
        /// Reports whether any occupied slot's item uses the named atlas. For example, BoySGID 305
        /// matches Atlas_Item_305.
        /// </summary>
        public bool IsInGoodThingAtlas(string atalsName)
        {
            for (ushort wi = 1; wi <= 255; wi++)
            {
                if (GdThing[wi] == null)
                    continue;
                if (GdThing[wi].ID == 0)
                    continue;

                COneItemData itemData = DataMgrs.ItemData.GetOneItem(GdThing[wi].ID);
                if (atalsName == "Atlas_Item_" + itemData.BoySGID)
                    return true;
            }
            return false;
        }


    }
}
