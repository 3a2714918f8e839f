/*
 * Bank deposit grid whose slots are bound to the player's BankThing array. Clicking a slot toggles
 * it for withdrawal, and the choice is kept in BankVal by slot number.
 */
using UnityEngine;
using Game.Type;
using Game.Type.Thing;
using Game.Logic;

namespace Game.Show.UI
{
	/// <summary>
	/// 錢莊視窗下方的寄存格子 (格子物件建立在錢莊視窗中)
	/// </summary>
	public class CUI_BankGridForm : CUI_ItemGridForm
	{
		// 選取要提領的格子
		public bool[] BankVal = new bool[CConstanc.CS_MaxBankDepositNum + 1];

		protected override CBaseThing[] FRefThingAry
		{
			get { return (WL.InGamePlayer != null) ? WL.InGamePlayer.BankThing : null; }
		}

		protected override void Awake()
		{
			// Runs before base.Awake, so the base sees ItemImage already sized for bank slots and
			// skips its default body grid.
			OnBeforeAwake(E_Itemkind.Bank, CConstanc.CS_MaxBankDepositNum);
			base.Awake();
		}

		/// <summary>
		/// 第一格的事件 : 點選、拖曳
		/// </summary>
		public void FirstGridInitDelg()
		{
			LinkFirstGridDelg(104);
		}

		/// <summary>
		/// 點選寄存的物品 : 切換是否要提領
		/// </summary>
		private void SelectItem(GameObject goGrid)
		{
			int iNo;
			if (goGrid == null || !int.TryParse(goGrid.name, out iNo) || iNo <= 0 || iNo >= ItemImage.Length)
				return;
			if (ItemImage[iNo].ID == 0)
				return;

			CUI_BankForm cBank = UIHandle.UI_BankForm;
			E_PopInfoShowkind eKind = (cBank.BorS == E_BigOrSmall.small) ? E_PopInfoShowkind.BankSmall : E_PopInfoShowkind.BankBig;
			CMainForm.Instance.ShowPopItemInfo(true, ItemImage[iNo], eKind, iNo <= CConstanc.CS_MaxBankDepositNum / 2);

			// Only Empty and SelectForm toggle; any other selection kind is left as it is, and the
			// display then follows BankVal.
			if (ItemImage[iNo].SelectedKind == E_SelKind.Empty)
			{
				ItemImage[iNo].SelectedKind = E_SelKind.SelectForm;
				BankVal[iNo] = true;
			}
			else if (ItemImage[iNo].SelectedKind == E_SelKind.SelectForm)
			{
				ItemImage[iNo].SelectedKind = E_SelKind.Empty;
				BankVal[iNo] = false;
			}
			ItemImage[iNo].DoSwitchSelectionShow(BankVal[iNo]);
		}
	}
}
