/*
 * Keeps a trigger BoxCollider on a role, sized to the largest of a list of sprites and centered on
 * the main sprite, and brightens those sprites while the pointer hovers over it. Sprites join
 * through MainSprite or AddSpriteToList, which switch their atlas materials to a brightness
 * shader. Update re-measures the collider only after Start has seen a playing sprite animation on
 * the main sprite, and caches sizes per sprite name. AddTrigger lets other components hook hover
 * and click events.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Const;

[RequireComponent(typeof(UIEventTrigger))]
public class CRoleTriggerCtrl : MonoBehaviour 
{
    /// <summary>
    /// Sentinel for FLastGetSpriteName; while it holds this value, UpdateColliderSize does nothing.
    /// </summary>
    const string C_NoUpdate = "No need Update collider size";

	//---
	BoxCollider m_cCollider;
	/// <summary>
	/// Returns null until a main sprite with an atlas exists. Otherwise it adds a trigger collider
	/// if one is missing, but not after OnDestroy has begun, and centers it on creation.
	/// </summary>
	BoxCollider FCollider
	{
		get
		{
			if(null == m_cCollider)
			{
				if(null == m_cMainSprite || null == m_cMainSprite.atlas)
				{
					return null;
				}
				m_cCollider = gameObject.GetComponent<BoxCollider>();
				if(null == m_cCollider)
				{
					if(FDestroied)
					{
						return null;
					}
					m_cCollider = gameObject.AddComponent<BoxCollider>();
					m_cCollider.isTrigger = true;
					DoCalcColliderCenter();
				}
			}
			return m_cCollider;
		}
	}
	UIEventTrigger m_cTrigger;
	UIEventTrigger FEveTrigger
	{
		get
		{
			if(null == m_cTrigger)
			{
				m_cTrigger = gameObject.GetComponent<UIEventTrigger>();
			}
			return m_cTrigger;
		}
	}
	//---///
	bool FDestroied = false;
	//---粗估最合適元件///
	UISprite m_cMainSprite = null;
	public UISprite MainSprite
	{
		get
		{
			return m_cMainSprite;
		}
		set 
		{
			// Replacing the main sprite drops the old one from the list. The new one is passed to
			// AddSpriteToList even when unchanged, which also clears the size cache.
			if(m_cMainSprite != value)
			{
				if(null != m_cMainSprite)
				{
					DelSpriteFromList(m_cMainSprite);
				}
				m_cMainSprite = value;
			}
			if(null != m_cMainSprite)
			{
				AddSpriteToList(m_cMainSprite);
			}
		}
	}
	/// <summary>
	/// The largest width and height among these sprites set the collider size, and each of them
	/// gets the bright shader.
	/// </summary>
	List<UISprite> FAllSpritesList = new List<UISprite>();
	
	//--計算Collider用///
	//--上一次產生Collider的SpriteName///
	string FLastGetSpriteName = C_NoUpdate;
	//--NameSize map///
	Dictionary<string, Vector2> FNameSizeMap = new Dictionary<string, Vector2>();
	//--內部函式///
	void DelSpriteFromList(UISprite cDel)
	{
		if(FAllSpritesList.Contains(cDel))
		{
			FAllSpritesList.Remove(cDel);
		}
		// Any change to the list clears the per-name size cache, since each cached size depends on
		// every listed sprite.
		FNameSizeMap.Clear();
	}
    //--
	static Shader m_tBrightShader = null;
	static Shader FBrightShader
	{
		get
		{
			// Looked up once by name and kept in a static shared by all instances; if the shader
			// is not found, no shader is changed.
			if(!m_tBrightShader)
			{
				m_tBrightShader = Shader.Find("Unlit/Transparent Colored (Bright)");
			}
			return m_tBrightShader;
		}
	}
	//---內部函式///
	void DoChangeUsedShader(UISprite cSp)
	{
		if(!FBrightShader)
		{
			return;
		}
		if(!cSp.atlas)
		{
			return;
		}
		if(!cSp.atlas.spriteMaterial)
		{
			return;

		}
		// Changes the atlas's own material, so every sprite drawn with that material is affected;
		// brightness starts at 1.
		cSp.atlas.spriteMaterial.shader = FBrightShader;
		cSp.atlas.spriteMaterial.SetFloat("_Bright", 1.0f);
	}
	//---///
	public void AddSpriteToList(UISprite cAdd)
	{
		if(!FAllSpritesList.Contains(cAdd))
		{
			// The first sprite added becomes the main sprite when the list is empty.
			if(FAllSpritesList.Count <= 0)
			{
				m_cMainSprite = cAdd;
			}
			FAllSpritesList.Add(cAdd);
			DoChangeUsedShader(cAdd);
		}
		FNameSizeMap.Clear();
	}
	//---///
	public void OnChangeSpriteAtlasDo(UISprite cTar)
	{
		if(!FAllSpritesList.Contains(cTar))
		{
			return;
		}
		// Only the main sprite drives the collider center.
		if(cTar == MainSprite && FCollider)
		{
			DoCalcColliderCenter();
		}
		DoChangeUsedShader(cTar);
		FNameSizeMap.Clear();
	}
	//---///
	public void DoCalcColliderCenter(bool bForceUpdate = false)
	{
		if(null == m_cMainSprite || null == m_cMainSprite.atlas)
		{
			return;
		}
		if(null == m_cCollider)
		{
			return;
		}
		//---Set origin collider center into sprite///
		if(m_cCollider.center == Vector3.zero || bForceUpdate)
		{
			UISpriteData spriteData = m_cMainSprite.GetAtlasSprite();
			if(null != spriteData)
			{
				Vector3 vScale = m_cMainSprite.transform.localScale;
				float fCenterX = (spriteData.paddingLeft - spriteData.paddingRight) / 2f * vScale.x;
				float fCenterY = (spriteData.height / 2f + spriteData.paddingBottom) * vScale.y + m_cMainSprite.transform.localPosition.y;
				m_cCollider.center = new Vector2(fCenterX, fCenterY);
			}
		}
	}
	//---///
	bool UpdateColliderSize()
	{
		// Runs every frame but acts only once Start has replaced the sentinel and the main
		// sprite's name differs from the last one measured.
		if(string.Equals(FLastGetSpriteName, C_NoUpdate))
		{
			return false;
		}
		if(0 >= FAllSpritesList.Count)
		{
			return false;
		}
		if(string.Equals(MainSprite.spriteName, FLastGetSpriteName))
		{
			return false;
		}
		if(!FCollider)
		{
			return false;
		}

		//---To find name size&save into map///
		if(FNameSizeMap.ContainsKey(MainSprite.spriteName))
		{
			FLastGetSpriteName = MainSprite.spriteName;
			m_cCollider.size = FNameSizeMap[FLastGetSpriteName];
			return true;
		}
		else
		{
			// The size is the largest scaled width and the largest scaled height over all listed
			// sprites, cached under the main sprite's name.
			Vector3 vScale = Vector3.zero;
			Vector2 vMaxSize = Vector2.zero;
			//---用所有的Sprite size來做collider///
			for(int i = 0; i < FAllSpritesList.Count; ++i)
			{
				vScale = FAllSpritesList[i].transform.localScale;
				UISpriteData spriteData = FAllSpritesList[i].GetAtlasSprite();
				if(null != spriteData)
				{
					vMaxSize.x = Mathf.Max(vMaxSize.x, spriteData.width * vScale.x);
					vMaxSize.y = Mathf.Max(vMaxSize.y, spriteData.height * vScale.y);
				}
			}
			// When every size is zero nothing is recorded, so the next frame tries again.
			if((vMaxSize.x > 0) ||
			   (vMaxSize.y > 0))
			{
				FLastGetSpriteName = MainSprite.spriteName;
				FNameSizeMap.Add(FLastGetSpriteName, vMaxSize);
				m_cCollider.size = vMaxSize;
			}
		}
		return true;
	}
	//---///
	void Start() 
	{
        FDestroied = false;
		if(MainSprite)
		{
			// A playing animation on the main sprite clears the sentinel and enables per-frame
			// resizing; otherwise UpdateColliderSize never resizes the collider.
			UISpriteAnimation ta = MainSprite.gameObject.GetComponent<UISpriteAnimation>();
			if(ta && ta.enabled)
			{
				if(ta.isPlaying)
				{
					FLastGetSpriteName = string.Empty;
				}
			}
		}
		if(FEveTrigger)
		{
			FEveTrigger.onHoverOver.Add(new EventDelegate(this, "onHoverOverDo"));
			FEveTrigger.onHoverOut.Add(new EventDelegate(this, "onHoverOutDo"));
		}
	}
	
	//---///
	void Update() 
	{
		UpdateColliderSize();
	}
	//---///
	void OnDestroy()
	{
        // Set first so the FCollider getter below cannot add a new collider.
        FDestroied = true;
        if(FCollider)
		{
			Game.Utility.g_Func.DestroyAndGC(m_cCollider, false, true, false);
		}
		if(FEveTrigger)
		{
			Game.Utility.g_Func.DestroyAndGC(m_cTrigger, false, true, false);
		}
	}
	void ChangeSpritesBright(float fVal)
	{
		if((null == FAllSpritesList) || 
		   (0 >= FAllSpritesList.Count))
		{
			return;
		}
		for(int i = 0; i < FAllSpritesList.Count; ++i)
		{
			UISprite ts = FAllSpritesList[i];
			if(!ts)
			{
				continue;
			}
			if(!ts.atlas || !ts.atlas.spriteMaterial)
			{
				continue;
			}
			// Only sprites whose material uses the bright shader are changed.
			if(ts.atlas.spriteMaterial.shader != FBrightShader)
			{
				continue;
			}
			ts.atlas.spriteMaterial.SetFloat("_Bright", fVal);
			Game.Utility.g_Func.SetGOActive(ts.gameObject, false);
			Game.Utility.g_Func.SetGOActive(ts.gameObject, true);
		}
	}
	//---///
	void onHoverOverDo()
	{
		// Hovering raises brightness to 1.5, and leaving restores 1.
		ChangeSpritesBright(1.5f);
	}
	void onHoverOutDo()
	{
		ChangeSpritesBright(1.0f);
	}
	public void AddTrigger(Game.Type.Role.E_TriggerAddType eType, MonoBehaviour oContainer, string strFunctionName)
	{
		// Handlers are bound by method name on oContainer; enum values other than these three add
		// nothing.
		switch(eType)
		{
		case Game.Type.Role.E_TriggerAddType.onHoverOver:
			FEveTrigger.onHoverOver.Add(new EventDelegate(oContainer, strFunctionName));
			break;
		case Game.Type.Role.E_TriggerAddType.onHoverOut:
			FEveTrigger.onHoverOut.Add(new EventDelegate(oContainer, strFunctionName));
			break;
        case Game.Type.Role.E_TriggerAddType.onClick:
            FEveTrigger.onClick.Add(new EventDelegate(oContainer, strFunctionName));
            break;
		}
	}
}
