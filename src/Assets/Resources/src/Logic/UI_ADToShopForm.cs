/*
 * Advert form whose Btn_toShop button opens the shop form. When the form is created it also loads
 * the shop form's display object if that is not loaded yet.
 */
using UnityEngine;
using Game.Data;
using Game.Logic;
using Game.Connect;
using Game.Type;
using Game.Type.Thing;

public class CUI_ADToShopForm : CBaseForm
{
    private UIButton m_Btn_ADToShop = null;
    public override string MyObjName
    {
        get { return "Form_ADtoShop"; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {

    }

    public override void OnCreateDo()
    {
        // Nothing is wired until the show object exists.
        if (!m_oShow) return;
        Transform go = m_oShow.transform.FindChild("Btn_toShop");
        if (go != null)
        {
            m_Btn_ADToShop = go.gameObject.GetComponent<UIButton>();
            if (m_Btn_ADToShop != null)
            {
                EventDelegate.Add(m_Btn_ADToShop.onClick, new EventDelegate.Callback(OpenShop));
            }
        }
        if (UIHandle.UI_ShopForm != null)
        {
            if (UIHandle.UI_ShopForm.FShowObj == null)
            {
                // Loads the shop display object ahead of time with a null argument.
                UIHandle.UI_ShopForm.TryLoadShowObj(null);
            }
        }
    }

    //當顯示狀態切換時
    public override void OnShowStateChange()
    {

    }

    private void OpenShop()
    {
        if (UIHandle.UI_ShopForm != null)
        {
            UIHandle.UI_ShopForm.TriggerAppear();
        }
        // Runs after the shop's TriggerAppear, for this advert form.
        TriggerAppear();
    }
}
