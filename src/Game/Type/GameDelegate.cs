using UnityEngine;

namespace Game.Type {
	//無參數的回呼
	public delegate void ProcOfVoid();

	//帶 Vector2 的回呼
	public delegate void ProcOfVoidWithV2(Vector2 v2Value);

	//圖集下載後的回呼
	public delegate void ProcOfVoidWihtSprite(UISprite uiSprite);

	//接收 iTween 的 Vector2 數值 (方法名見 giTweenConst)
	public interface iTweenVector2ToInterface {
		void OniTweenStart();
		void OniTweenUpdate(Vector2 v2Parameter);
		void OniTweenComplete();
	}

	//可設定快捷列的介面
	public interface IHotKeySetter {
	}
}
