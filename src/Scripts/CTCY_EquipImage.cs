public partial class CTCY_EquipImage
{
	//裝備格 (同 Equip 陣列的索引)
	public enum E_ImageBodyType
	{
		E_ImgHead = 1,		//頭
		E_ImgBody = 2,		//身體
		E_ImgLeftHand = 3,	//武器
		E_ImgUpper = 4,		//手臂
		E_ImgShoe = 5,		//鞋子
		E_ImgFace = 6		//特殊
	}
}
