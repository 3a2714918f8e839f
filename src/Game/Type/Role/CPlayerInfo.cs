/*
 * Holds one player's client-side state: level, class, stats, position, appearance, a 45-byte color
 * palette and seven equipment objects, mostly as public fields that other code sets. OnEnable
 * resets ID, fills the palette with color 4 and creates the equipment instances. OnDestroy drops
 * references and passes the equipment array to g_Func.gDeleteThings before the base teardown runs.
 * Setting Lv also asks the main form, when one exists, to refresh all player info. ID, MaxHp,
 * MaxSp, SceneNum and Role are virtual, so a subclass can replace how they are stored.
 */
using System;
using UnityEngine;
using Game.Utility;
using Game.Type.Thing;

namespace Game.Type.Role
{
    public class CPlayerInfo : CBaseClientObj
    {
        private CRoleAction m_cRoleMono;

        /// <summary>
        /// Backing field for Lv; writing it directly skips the main-form refresh.
        /// </summary>
        private byte m_byLv;
        public byte Degree;
        public E_CareerType Job;
        public byte Element;

        public int Hp;
        public int Sp;
        public int Exp;

        public int Gold;

        public byte Sex;
        public byte Face;
        public byte HeadStyle;
        public byte BodyStyle;
        /// <summary>
        /// Seven slots, allocated in OnEnable; the field is null before that and again after
        /// OnDestroy.
        /// </summary>
        public TEquip[] Equip;

        //****本地變數****
        public String Name = string.Empty;
        public int Patt1 = 444444444;
        public int Patt2 = 444444444;
        
        public byte Direction;
        public ushort DestY;
        public ushort DestX;

        public ushort DataSceneNum;

        /// <summary>
        /// A struct, so assigning it to another variable copies all 45 bytes, and edits to the copy
        /// do not reach the player.
        /// </summary>
        public rPallet PlayerPallet;

        public ushort Int;
        public ushort Str;
        public ushort Con;
        public ushort Agi;
        public ushort Wis;

        public ushort SpringHp;
        public ushort SpringSp;

        public byte NowFloorIdx;

        public virtual int ID
        {
            get;
            set;
        }

        public byte Lv
        {
            get
            {
                return m_byLv;
            }
            // Every assignment triggers the refresh, even one that writes the current value.
            // Before the main form exists, only the field changes.
            set
            {
                this.m_byLv = value;
                if (CMainForm.Instance != null)
                {
                    CMainForm.Instance.RefreshAllPlayerInfo();
                }
            }
        }

        public virtual int MaxHp
        {
            get;
            set;
        }

        public virtual int MaxSp
        {
            get;
            set;
        }

        public virtual ushort SceneNum
        {
            get;
            set;
        }

        /// <summary>
        /// Only stores the reference; nothing here creates or destroys the role object.
        /// </summary>
        public virtual CRoleAction Role
        {
            get
            {
                return m_cRoleMono;
            }
            set
            {
                m_cRoleMono = value;
            }
        }

        protected override void OnEnable()
        {
            // The base setup runs before this class resets its fields.
            base.OnEnable();

            ID = 0;

            // Default color 4 goes into all 45 channels; a default rPallet would be all zeros
            // instead.
            PlayerPallet = new rPallet(4);

            Equip = new TEquip[7];
            for (int i = 0; i < Equip.Length; i++)
            {
                // Each slot gets its own instance, so slots do not share equipment state.
                Equip[i] = ScriptableObject.CreateInstance<TEquip>();
            }
        }

        protected override void OnDestroy()
        {
            // After destroy, Name is null rather than the empty string it starts with, so later
            // readers must check for null.
            Name = null;
            m_cRoleMono = null;
            // The array is handed over before the field is cleared, so the call still receives the
            // equipment objects.
            g_Func.gDeleteThings(Equip);
            Equip = null;

            // Base teardown runs last, after this class has dropped its own references.
            base.OnDestroy();
        }
    }

    /// <summary>
    /// Fifteen appearance parts with three channels each, A to C. _Orna1 and Orna1 are separate
    /// fields.
    /// </summary>
    public struct rPallet
    {
       public byte HatColorA;
       public byte HatColorB;
       public byte HatColorC;

       public byte HairColorA;
       public byte HairColorB;
       public byte HairColorC;

       public byte DermaColorA;
       public byte DermaColorB;
       public byte DermaColorC;

       public byte ClothesColorA;
       public byte ClothesColorB;
       public byte ClothesColorC;

       public byte Orna1ColorA;
       public byte Orna1ColorB;
       public byte Orna1ColorC;

       public byte Orna2ColorA;
       public byte Orna2ColorB;
       public byte Orna2ColorC;

       public byte Orna3ColorA;
       public byte Orna3ColorB;
       public byte Orna3ColorC;

       public byte Orna4ColorA;
       public byte Orna4ColorB;
       public byte Orna4ColorC;

       public byte ShoeColorA;
       public byte ShoeColorB;
       public byte ShoeColorC;

       public byte WeaponBaseColorA;
       public byte WeaponBaseColorB;
       public byte WeaponBaseColorC;

       public byte WeaponOrna1ColorA;
       public byte WeaponOrna1ColorB;
       public byte WeaponOrna1ColorC;

       public byte HandRingColorA;
       public byte HandRingColorB;
       public byte HandRingColorC;

       public byte Clothes2ColorA;
       public byte Clothes2ColorB;
       public byte Clothes2ColorC;

       public byte _Orna1ColorA;
       public byte _Orna1ColorB;
       public byte _Orna1ColorC;

       public byte Shoe2ColorA;
       public byte Shoe2ColorB;
       public byte Shoe2ColorC;

       /// <summary>
       /// A struct constructor here must assign every field, hence the full list. All 45 get the
       /// same value; for example, rPallet(4) sets each one to 4.
       /// </summary>
       public rPallet(byte byDftClr)
       {
          HatColorA = byDftClr;
          HatColorB = byDftClr;
          HatColorC = byDftClr;

          HairColorA = byDftClr;
          HairColorB = byDftClr;
          HairColorC = byDftClr;

          DermaColorA = byDftClr;
          DermaColorB = byDftClr;
          DermaColorC = byDftClr;

          ClothesColorA = byDftClr;
          ClothesColorB = byDftClr;
          ClothesColorC = byDftClr;

          Orna1ColorA = byDftClr;
          Orna1ColorB = byDftClr;
          Orna1ColorC = byDftClr;

          Orna2ColorA = byDftClr;
          Orna2ColorB = byDftClr;
          Orna2ColorC = byDftClr;

          Orna3ColorA = byDftClr;
          Orna3ColorB = byDftClr;
          Orna3ColorC = byDftClr;

          Orna4ColorA = byDftClr;
          Orna4ColorB = byDftClr;
          Orna4ColorC = byDftClr;

          ShoeColorA = byDftClr;
          ShoeColorB = byDftClr;
          ShoeColorC = byDftClr;

          WeaponBaseColorA = byDftClr;
          WeaponBaseColorB = byDftClr;
          WeaponBaseColorC = byDftClr;

          WeaponOrna1ColorA = byDftClr;
          WeaponOrna1ColorB = byDftClr;
          WeaponOrna1ColorC = byDftClr;

          HandRingColorA = byDftClr;
          HandRingColorB = byDftClr;
          HandRingColorC = byDftClr;

          Clothes2ColorA = byDftClr;
          Clothes2ColorB = byDftClr;
          Clothes2ColorC = byDftClr;

          _Orna1ColorA = byDftClr;
          _Orna1ColorB = byDftClr;
          _Orna1ColorC = byDftClr;

          Shoe2ColorA = byDftClr;
          Shoe2ColorB = byDftClr;
          Shoe2ColorC = byDftClr;
       }
    }


}
