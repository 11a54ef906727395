/// <summary>
/// The scroll view of a reusing list: an NGUI scroll view whose clip offset the UIReuseGrid under it
/// reads to know which rows are in view.
/// </summary>
public class UIReuseScrollView : UIScrollView
{
}
