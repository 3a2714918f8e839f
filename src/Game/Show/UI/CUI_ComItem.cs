/*
 * Holds a reference to the CThing shown in one grid slot. number and ID read through to that thing
 * and give 0 when none is set. SetReferencesItem stores the slot index together with the thing.
 */
using UnityEngine;
using Game.Type;
using Game.Type;
using Game.Type.Role;
using Game.Logic;
using Game.Type.Thing;

namespace Game.Show.UI
{
    public struct TComImage
    {
        public CThing Thing;

        /// <summary>
        /// 裡面包含的Item數快
        /// </summary>
        public int number
        {
            get { return (Thing == null) ? 0 : Thing.Quant; }
        }

        public int ID
        {
            get { return (Thing == null) ? 0 : Thing.ID; }
        }

        /// <summary>
        /// 設定一個該Image Obj要顯示的CItem
        /// </summary>
        /// <param name="cThingSrc"></param>
        public void SetReferencesItem(int iGridIdx, CThing cThingSrc)
        {
            MixIdx = iGridIdx;
            Thing = cThingSrc;
        }
        public int MixIdx;
    }
}
