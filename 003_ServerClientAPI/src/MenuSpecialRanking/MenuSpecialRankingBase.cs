/*
 * Base component for special ranking menu screens. It caches its root transform in Awake, keeps a
 * parameter dictionary handed between screens with a typed lookup, keeps a stack of cached
 * objects, and stretches the background on 5:8 displays. Subclasses switch screens through
 * ChangeScreen, which always passes a non-null dictionary on to the menu root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace MenuSpecialRanking
{
    public class MenuSpecialRankingBase : MonoBehaviour ,IScreenTransition
{
	[SerializeField] protected ButtonObject buttonBack = null;	// 戻るボタン
	
	protected Dictionary<string, object> parameters = new Dictionary<string, object>();	// 引数保持用
	protected Transform myTransform;													// 自身のルートオブジェクト

	protected Stack<object> cachedData;		// キャッシュデータ
	
	protected const string RANKING_TYPE = "RankingType";									// 夢のダイバーのランキングタイプ(時間/HP/距離)
	public const string GROUP_RANKING_DETAIL = "GroupRankingDetail";						// グループランキング詳細
	
	private void Awake()
	{
        myTransform = transform;
   
	}

	private void Start()
	{
	}

	

	private void Update()
	{
	}
	
	/// <summary>
	/// 引数指定なしの場合ダミーをセットして画面遷移
	/// </summary>
	/// <param name="subMenu"></param>
	protected void ChangeScreen(Constant.SUB_MENU subMenu, Dictionary<string, object> parameters = null, bool isTopMenu = false)
	{
		// A missing dictionary is replaced with an empty one, so the menu root never receives
		// null.
		if (parameters == null)
			parameters = new Dictionary<string, object>();

		Menu.MenuSubRoot.ChangeMenu((int)subMenu, isTopMenu, 20, parameters);
	}
	
	public void SetParameters( Dictionary<string, object> parameters ) 
	{
		// Assigning the same instance again is a no-op.
		if( this.parameters == parameters ) return;
		this.parameters = parameters;
	}
	
	/// <summary>
	/// Returns default(T) when the dictionary is null, the key is absent, or the stored value is
	/// null. A stored value of another type throws InvalidCastException at the cast.
	/// </summary>
	public T GetParameter<T>( string key )
	{
		object o = null;
		if( parameters != null && parameters.ContainsKey( key ) ) o = parameters[ key ];
		return o != null ? (T) o : default(T) ;
	}
	
	protected void PushChache( object chache )
	{
		if( cachedData == null )
		{
			cachedData = new Stack<object>();
		}
		cachedData.Push( chache );
	}

	/// <summary>
	/// The stack is created empty when missing, so popping before any push throws
	/// InvalidOperationException from Stack.Pop.
	/// </summary>
	protected void PopChache()
	{
		if( cachedData == null )
		{
			cachedData = new Stack<object>();
		}
		cachedData.Pop();
	}	
	
	
	/// <summary>
	/// Depends on myTransform, which is set in Awake, so it must not be called before Awake has
	/// run.
	/// </summary>
	protected void SetBackgroundAspect()
	{
		// サイズ調整 5:8
		if( RootViewController.aspect5x8 )
		{
			MenuUtil.WidgetSize( myTransform.gameObject, "bg/bg_img", (int) RootViewController.fw, (int) RootViewController.fh );
		}	
	}
}
}
