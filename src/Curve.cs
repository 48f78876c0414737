using UnityEngine;




/// <summary>
/// Point.
/// 
/// 相机路径节点
/// </summary>
public class Point
{
    public double x;
    public double y;
    public double z;
    /// <summary>
    /// Narrows the double coordinates to float, because Vector3 stores only single precision.
    /// </summary>
    public Vector3 ToVector3()
    {
        return new Vector3((float)x, (float)y, (float)z);
    }
}

/// <summary>
/// Curve item.
/// 
/// 曲线项目
/// </summary>
public class CurveItem
{
    public string id;
    public Point[] points;
}
/// <summary>
/// Curve items.
/// 
/// 曲线项目集合
/// </summary>
public class CurveItems
{
    public CurveItem[] curveItems;
}
