using System.Runtime.InteropServices;


/// <summary>
/// Pack 1 removes padding, so field order and types fix the byte layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct rdRE_Furniture
{
    /// <summary>
    /// Array lengths must equal each SizeConst; call this before marshalling.
    /// </summary>
    public void initial()
    {
        ContentIdxAry = new ushort[11];
        Yube          = new byte[7];
    }

    public ushort ID;
    public int X;
    public int Y;
    public int Z;
    public byte Direction;
    public ushort VenderIdx;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
    public ushort[] ContentIdxAry; //컨텐츠 인덱스 정보

    public int CanUseNum; //비용을 내고 구입하는 가구의 경우 누적 결제 회수
    public int UsePay; //결제해야 할 비용
    public byte FloorIdx; //가구의 층
    public byte UseStatus; //가구타입
    public byte Damage;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]	
    public byte[] Yube;
}
