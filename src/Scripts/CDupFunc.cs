/*
 * Static helpers that clone a GameObject beside its source, or give one sprite its own copy of its
 * atlas and material. The material copies are kept in a static list until ReleaseDupMaterials
 * destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 複製物件/圖集的共用函式
/// </summary>
public static class CDupFunc
{
	// 複製出來的材質, 換場景或結束時釋放
	private static List<Material> m_DupMaterials = new List<Material>();

	/// <summary>
	/// 複製物件到同一父物件下, 放在v3LocalPos, 傳回複本上的T元件
	/// </summary>
	public static T CloneGameObject<T>(GameObject goSrc, Vector3 v3LocalPos) where T : Component
	{
		if (goSrc == null)
			return null;
		// Instantiating with the source's parent makes the clone a sibling, so v3LocalPos is in
		// the same space as the source's own local position.
		GameObject goNew = Object.Instantiate(goSrc, goSrc.transform.parent) as GameObject;
		goNew.transform.localPosition = v3LocalPos;
		// Returns null if the clone has no T component; the clone still exists in the scene.
		return goNew.GetComponent<T>();
	}

	/// <summary>
	/// 讓sprite改用獨立的圖集與材質(換色時不影響其他人)
	/// </summary>
	public static UIAtlas DuplicateAtlasAndMat(UISprite cSprite)
	{
		if (cSprite == null || cSprite.atlas == null)
			return null;
		UIAtlas cSrc = cSprite.atlas;
		UIAtlas cDup = Object.Instantiate(cSrc) as UIAtlas;
		if (cSrc.spriteMaterial != null)
		{
			Material cMat = new Material(cSrc.spriteMaterial);
			cDup.spriteMaterial = cMat;
			m_DupMaterials.Add(cMat);
		}
		// Only this sprite is pointed at the copy; other sprites keep using the original atlas and
		// material.
		cSprite.atlas = cDup;
		return cDup;
	}

	public static void ReleaseDupMaterials()
	{
		foreach (Material cMat in m_DupMaterials)
		{
			if (cMat != null)
				Object.Destroy(cMat);
		}
		m_DupMaterials.Clear();
	}
}
