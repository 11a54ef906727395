using UnityEngine;

/// <summary>
/// A row of a reusing list. The UIReuseGrid moves the few rows it has to the rows in view and hands
/// each the data of its row through UpdateData.
/// </summary>
public class UIReuseScrollViewCell : MonoBehaviour
{
	public virtual void UpdateData(IReuseCellData CellData)
	{
	}
}
