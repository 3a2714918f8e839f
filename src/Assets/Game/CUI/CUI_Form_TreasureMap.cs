/// <summary>
/// 寻求宝藏界面
/// </summary>
public class CUI_Form_TreasureMap: CBaseForm {
    /// <summary>
    /// 构造函数
    /// </summary>
    public CUI_Form_TreasureMap() {

    }

    /// <summary>
    /// UI名称
    /// </summary>
    public override string MyObjName
    { 
        get { return "Form_TreasureMap"; }
    }

    /// <summary>
    /// 创建时执行
    /// </summary>
    public override void OnCreateDo() {
        if (FShowObj == null) {
            return;
        }

        UIButton vDlgButton = Game.Utility.g_Func.GetComponent<UIButton>(FShowObj);
        if (vDlgButton != null) {//隐藏按钮
            // Clearing first keeps repeated creation from stacking duplicate close handlers.
            vDlgButton.onClick.Clear();
            // The handler is bound by method name, so renaming DoDisappear stops the close from
            // working without any compile error.
            vDlgButton.onClick.Add(new EventDelegate(this, "DoDisappear"));
        }
    }

    /// <summary>
    /// 界面显示状态改变
    /// </summary>
    public override void OnShowStateChange() {
        if (FShowObj == null) {
            return;
        }
    }

    /// <summary>
    /// 点击关闭寻宝界面
    /// </summary>
    private void DoDisappear() {
        Disappear();
    }


}
