/// <summary>
/// Implemented by the data behind reusable table cells.
/// </summary>
public interface IReuseCellData
{
    /// <summary>
    /// 유니크한 index. prerender나 nextProcess등의 판단에 쓰임.
    /// </summary>
    int Index { get; set; }
    /// <summary>
    /// Header 셀 여부. simpleTableView 상 header 섹션에 위치하며 width/height 고정 용으로 사용 됨.
    /// </summary>
    bool Header { get; set; }
}
