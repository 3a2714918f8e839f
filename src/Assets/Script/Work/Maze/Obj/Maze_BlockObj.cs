/*
 * Handles per-frame culling of one maze sprite. The sprite's screen rectangle is computed once,
 * the first frame the sprite exists and is enabled. After that, the sprite is switched on only
 * while that rectangle is on screen. For block pieces, the parent panel is also switched with it
 * and given AdjFix as its depth while visible.
 */
using UnityEngine;

namespace Game.Logic
{
    public class Maze_BlockObj : MonoBehaviour
    {
        public bool IsBlock;
        public UIPanel Panel_Parent;

        private Rect m_rcShow = new Rect(0, 0, 0, 0);
        private UISprite m_UISpriteBlock;
        /// <summary>
        /// Set once the rectangle has been computed. Later moves of the object do not update it.
        /// </summary>
        private bool FRcComplete;
        public int AdjFix;

        public UISprite UISpriteBlock
        {
            get
            {
                return m_UISpriteBlock;
            }
            set
            {
                m_UISpriteBlock = value;
            }
        }

        void CheckRCShowComplete()
        {
            if (FRcComplete) return;
            if (!UISpriteBlock) return;
            if (!UISpriteBlock.enabled) return;

            // Blocks are centred vertically on the position, while other pieces extend a full
            // height below it. For example, a 64x32 sprite at (0, 100) gives y 84 as a block and y
            // 68 otherwise.
            if (IsBlock)
            {
                m_rcShow = new Rect(this.transform.localPosition.x,
                    this.transform.localPosition.y - UISpriteBlock.height / 2,
                    UISpriteBlock.width,
                    UISpriteBlock.height);
            }
            else
            {
                m_rcShow = new Rect(this.transform.localPosition.x,
                    this.transform.localPosition.y - UISpriteBlock.height,
                    UISpriteBlock.width,
                    UISpriteBlock.height);
            }
            FRcComplete = true;
        }

        void Update()
        {
            if (!UISpriteBlock) return;
            CheckRCShowComplete();

            // Until the rectangle is computed, this tests the initial zero rectangle.
            bool isInScreen = WL.isInScreen(m_rcShow);
            if (UISpriteBlock.enabled != isInScreen)
            {
                UISpriteBlock.enabled = isInScreen;
            }

            if (IsBlock && Panel_Parent)
            {
                if (isInScreen)
                {
                    // Depth is fixed to AdjFix rather than derived from position, and it is
                    // written only while the piece is on screen and only when it changes.
                    int newDepth = AdjFix;

                    if (Panel_Parent.depth != newDepth)
                    {
                        Panel_Parent.depth = newDepth;
                    }
                }

                if (Panel_Parent.enabled != isInScreen)
                {
                    Panel_Parent.enabled = isInScreen;
                }
            }
        }
    }
}
