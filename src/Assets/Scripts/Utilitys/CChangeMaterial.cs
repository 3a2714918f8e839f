/*
 * Lets progress bars tint the skin, eye and hair of a character drawn by two sprites, by writing
 * colour floats into their atlas materials. Start caches the materials, each bar callback writes
 * one channel and re-toggles its sprite, and Update keeps the hair sprite showing the main
 * sprite's name.
 */
using UnityEngine;

public class CChangeMaterial : MonoBehaviour {

    public UIPanel MainPanel = null ;
    public UISprite MainSprite = null;
    Material MainMaterial = null;//主材质
    public UISprite HairSprite = null;
    Material HairMaterial = null;//头发材质


	/// <summary>
	/// A material stays null when its sprite is unassigned, so the callbacks do nothing then or
	/// before Start. The material belongs to the atlas, so a change reaches every sprite drawn from
	/// that atlas.
	/// </summary>
	void Start () {

        if (MainSprite != null ) 
            MainMaterial = MainSprite.atlas.spriteMaterial;
        if (HairSprite != null)
            HairMaterial = HairSprite.atlas.spriteMaterial; 
	}

    void Update () {

        // Runs every frame, so when the main sprite switches name the hair sprite follows on the
        // same frame.
        if (MainSprite != null && HairSprite != null && MainSprite.spriteName != HairSprite.spriteName ) {
            HairSprite.spriteName = MainSprite.spriteName;
        }
    }

    #region change skin

    public void OnSkinRChanged () {

        if (MainMaterial == null ) return;
        // Reads UIProgressBar.current, so it must run inside a bar's change notification. The
        // value 0..1 becomes -0.5..0.5, e.g. 0.75 gives 0.25 and 0.5 gives 0.
        MainMaterial.SetFloat("_SkinColorR", UIProgressBar.current.value - 0.5f);
        // Deactivating then reactivating the object puts the sprite through its disable and enable
        // handling after the material change.
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);

    }

    public void OnSkinGChanged() {

        if (MainMaterial == null ) return;
        MainMaterial.SetFloat("_SkinColorG", UIProgressBar.current.value - 0.5f);
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);
    }

    public void OnSkinBCjanged() {

        if (MainMaterial == null ) return;
        MainMaterial.SetFloat("_SkinColorB", UIProgressBar.current.value - 0.5f);
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);

    }

    #endregion

    #region change eye
    public void OnEyeRChanged() {

        if (MainMaterial == null ) return;
        MainMaterial.SetFloat("_EyeColorR", UIProgressBar.current.value - 0.5f);
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);

    }

    public void OnEyeGChanged() {

        if (MainMaterial == null ) return;
        MainMaterial.SetFloat("_EyeColorG", UIProgressBar.current.value - 0.5f);
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);
    }

    public void OnEyeBChanged() {

        if (MainMaterial == null ) return;
        MainMaterial.SetFloat("_EyeColorB", UIProgressBar.current.value - 0.5f);
        MainSprite.gameObject.SetActive(false);
        MainSprite.gameObject.SetActive(true);

    }

    #endregion

    #region change hair

    public void OnHairRChanged () {

        // Hair channels use the hair material and re-toggle the hair sprite instead.
        if (HairMaterial == null ) return ; 
        HairMaterial.SetFloat("_HairColorR", UIProgressBar.current.value - 0.5f);
        HairSprite.gameObject.SetActive(false);
        HairSprite.gameObject.SetActive(true);

    }

    public void OnHairGChanged () {

        if (HairMaterial == null ) return ; 
        HairMaterial.SetFloat("_HairColorG", UIProgressBar.current.value - 0.5f);
        HairSprite.gameObject.SetActive(false);
        HairSprite.gameObject.SetActive(true);
    }

    public void OnHairBChanged () {

        if (HairMaterial == null ) return ;
        HairMaterial.SetFloat("_HairColorB", UIProgressBar.current.value - 0.5f);
        HairSprite.gameObject.SetActive(false);
        HairSprite.gameObject.SetActive(true);

    }

    #endregion 
}
