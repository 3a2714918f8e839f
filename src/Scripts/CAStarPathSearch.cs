/*
 * Finds eight-direction A* paths over map blocks, with straight steps costing 10 and diagonal
 * steps 14. FindPath works in block coordinates and returns the blocks after the start up to the
 * goal. FindMapPath converts map positions to blocks, calls FindPath, and converts each result
 * back to a map position. CanPass asks gGameRuleFunc whether the block read from CMap allows the
 * given traffic way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Type;
using Game.Utility;

/// <summary>
/// 地圖區塊上的 A* 尋路 (八方向)
/// </summary>
public class CAStarPathSearch : MonoBehaviour
{
	/// <summary>
	/// When this many nodes have been expanded the search stops and returns null, which limits the
	/// cost of an unreachable goal on a large map.
	/// </summary>
	private const int C_MaxSearchNode = 40000;		// 一次最多展開的區塊數
	private const int C_StraightCost = 10;
	private const int C_DiagonalCost = 14;

	/// <summary>
	/// Direction d pairs C_DirX[d] with C_DirY[d], going round all eight neighbours starting from
	/// (0,-1).
	/// </summary>
	private static readonly int[] C_DirX = { 0, 1, 1, 1, 0, -1, -1, -1 };
	private static readonly int[] C_DirY = { -1, -1, 0, 1, 1, 1, 0, -1 };

	private class CNode
	{
		public int X;
		public int Y;
		public int G;
		public int H;
		public CNode Parent;
		public int F { get { return G + H; } }
	}

	/// <summary>
	/// 由起點區塊找到終點區塊, 回傳經過的區塊 (不含起點, 找不到回傳 null)
	/// </summary>
	public List<Vector3> FindPath(int iFromX, int iFromY, int iToX, int iToY, E_TrafficWay eWay)
	{
		// An impassable goal fails at once without searching; the same start and goal gives an
		// empty list.
		if (!CanPass(iToX, iToY, eWay))
			return null;
		List<Vector3> lstPath = new List<Vector3>();
		if (iFromX == iToX && iFromY == iToY)
			return lstPath;

		Dictionary<long, CNode> tOpen = new Dictionary<long, CNode>();
		HashSet<long> tClosed = new HashSet<long>();
		CNode cStart = new CNode { X = iFromX, Y = iFromY, G = 0, H = Heuristic(iFromX, iFromY, iToX, iToY) };
		tOpen.Add(Key(iFromX, iFromY), cStart);
		int iSearched = 0;
		while (tOpen.Count > 0 && iSearched < C_MaxSearchNode)
		{
			CNode cCurr = null;
			// Scans the whole open set each step; on equal F the lower H wins, that is, the node
			// estimated closer to the goal.
			foreach (CNode cNode in tOpen.Values)
			{
				if (cCurr == null || cNode.F < cCurr.F || (cNode.F == cCurr.F && cNode.H < cCurr.H))
					cCurr = cNode;
			}
			if (cCurr.X == iToX && cCurr.Y == iToY)
			{
				// Follows parents back to the start, whose Parent is null, inserting at the front
				// so the list runs from the start toward the goal without the start itself.
				for (CNode cBack = cCurr; cBack.Parent != null; cBack = cBack.Parent)
					lstPath.Insert(0, new Vector3(cBack.X, cBack.Y));
				return lstPath;
			}
			long lKey = Key(cCurr.X, cCurr.Y);
			tOpen.Remove(lKey);
			tClosed.Add(lKey);
			++iSearched;

			for (int d = 0; d < C_DirX.Length; d++)
			{
				int iX = cCurr.X + C_DirX[d];
				int iY = cCurr.Y + C_DirY[d];
				long lNext = Key(iX, iY);
				if (tClosed.Contains(lNext) || !CanPass(iX, iY, eWay))
					continue;
				bool bDiagonal = C_DirX[d] != 0 && C_DirY[d] != 0;
				// 斜走不能穿過障礙的轉角
				if (bDiagonal && (!CanPass(cCurr.X + C_DirX[d], cCurr.Y, eWay) || !CanPass(cCurr.X, cCurr.Y + C_DirY[d], eWay)))
					continue;
				// Example: from a node with G 20 a straight neighbour gets G 30 and a diagonal one
				// G 34.
				int iG = cCurr.G + (bDiagonal ? C_DiagonalCost : C_StraightCost);
				CNode cNext;
				if (tOpen.TryGetValue(lNext, out cNext))
				{
					// A cheaper route to a node already open updates its cost and parent; closed
					// nodes are never reopened.
					if (iG < cNext.G)
					{
						cNext.G = iG;
						cNext.Parent = cCurr;
					}
					continue;
				}
				tOpen.Add(lNext, new CNode { X = iX, Y = iY, G = iG, H = Heuristic(iX, iY, iToX, iToY), Parent = cCurr });
			}
		}
		return null;
	}

	/// <summary>
	/// 由地圖座標找路, 回傳每個區塊中心的地圖座標
	/// </summary>
	public List<Vector3> FindMapPath(Vector3 v3FromMap, Vector3 v3ToMap, E_TrafficWay eWay)
	{
		Vector3 v3From = gGameRuleFunc.MapToBlockPos(v3FromMap);
		Vector3 v3To = gGameRuleFunc.MapToBlockPos(v3ToMap);
		List<Vector3> lstBlock = FindPath((int)v3From.x, (int)v3From.y, (int)v3To.x, (int)v3To.y, eWay);
		if (lstBlock == null)
			return null;
		for (int i = 0; i < lstBlock.Count; i++)
			lstBlock[i] = gGameRuleFunc.BlockToMapPos(lstBlock[i], true);
		return lstBlock;
	}

	/// <summary>
	/// 該區塊在此行動方式下能否通過
	/// </summary>
	public static bool CanPass(int iBlockX, int iBlockY, E_TrafficWay eWay)
	{
		return gGameRuleFunc.CheckBlockPass(eWay, CMap.GetBlock(iBlockX, iBlockY));
	}

	private static int Heuristic(int iX, int iY, int iToX, int iToY)
	{
		int iDX = Math.Abs(iToX - iX);
		int iDY = Math.Abs(iToY - iY);
		// Octile distance: for dx 3 and dy 5 it gives 10*5 + 4*3 = 62, the cost of 3 diagonal and
		// 2 straight steps.
		return C_StraightCost * Math.Max(iDX, iDY) + (C_DiagonalCost - C_StraightCost) * Math.Min(iDX, iDY);
	}

	private static long Key(int iX, int iY)
	{
		// X fills the high 32 bits and Y the low 32; casting Y to uint stops a negative Y from
		// setting the high bits.
		return ((long)iX << 32) | (uint)iY;
	}
}
