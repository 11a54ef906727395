/*
 * Gathers one colour's gems for a frame in a private list and publishes them to points only at
 * EndPoint, so points keeps the last complete frame while the next is being built.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一色分の宝石の描画。毎フレーム BeginPoint、宝石ごとの SetPoint、EndPoint の順で一度に描く。
/// </summary>
public class gem_2d_eff : MonoBehaviour
{
	// 一つの宝石の描画情報
	public struct GemPoint
	{
		public Vector3 position;
		public int dx;			// 選択時に向く方向
		public int dy;
		public int count;		// 選択の残りフレーム
		public int fade;
		public int selected;
		public float power;		// マルチの強さ(1～3)
	}

	public float sscl = 0.118f;		// 宝石の大きさ
	public Vector3 LightDir;		// 光源の位置
	public List<GemPoint> points = new List<GemPoint>();	// このフレームに描く宝石

	List<GemPoint> building = new List<GemPoint>();

	public void BeginPoint()
	{
		building.Clear();
	}

	public void SetPoint(Vector3 position, int dx, int dy, int count, int fade, int selected, float power)
	{
		GemPoint point = new GemPoint();
		point.position = position;
		point.dx = dx;
		point.dy = dy;
		point.count = count;
		point.fade = fade;
		point.selected = selected;
		point.power = power;
		building.Add(point);
	}

	public void EndPoint()
	{
		// The structs are copied, so later SetPoint calls leave what points holds unchanged.
		points.Clear();
		points.AddRange(building);
	}
}
