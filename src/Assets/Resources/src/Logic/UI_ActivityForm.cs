/*
 * Activity window form whose only behaviour is wiring its Btn_X_Close button to Disappear when the
 * form is created.
 */
using UnityEngine;
using Game.Logic; 
using Game.Utility;
using Game.Connect;

public class CUI_ActivityForm : CBaseForm
{
    private UIButton m_Btn_X = null;
    public override string MyObjName
    {
        get { return "Form_Activity"; }
    }

    public override void OnCreateDo()
    {
        if (!m_oShow) return;
        Transform go = m_oShow.transform.FindChild("Btn_X_Close");
        if (go != null)
        {
            m_Btn_X = go.gameObject.GetComponent<UIButton>();
            if (m_Btn_X != null)
            {
                // The EventDelegate names its target method by the string "Disappear", so renaming
                // that method would break this binding.
                m_Btn_X.onClick.Add(new EventDelegate(this, "Disappear"));
            }
        }
    }

    //當顯示狀態切換時
    public override void OnShowStateChange()
    {

    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 每禎啟動
    /// </summary>
    void Update()
    {
    }
}
