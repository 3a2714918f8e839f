/*
 * Holds one entry of the ground-item table: the shown object, its item ID and its index. The
 * setters are private, so AddItem and DelItem are the only writers. The ID of 0 that DelItem
 * leaves behind is what lets the slot be found as free again.
 */
using UnityEngine;

public class CGdThing
{
    private GameObject gObj_GroundThing;
    private int m_iID;
    private int m_iIndex;

    public GameObject GroundThing
    {
        get
        {
            return gObj_GroundThing;
        }
        private set
        {
            gObj_GroundThing = value;
        }
    }

    public int ID
    {
        get
        {
            return m_iID;
        } 
        private set
        {
            m_iID = value;
        }
    }

    public int Index
    {
        get
        {
            return m_iIndex;
        }
        private set
        {
            m_iIndex = value;
        }
    }

    public void AddItem(GameObject gameObject, int iID, int iIndex)
    {
        GroundThing = gameObject;
        ID = iID;
        Index = iIndex;
    }

    public void DelItem()
    {
        GroundThing = null;
        ID = 0;
        Index = 0;
    }
}
