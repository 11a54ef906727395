using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 화면전환 처리하는 컴포넌트는 이 인터페이스를 상속할 것.
/// </summary>
public interface IScreenTransition
{
    /// <summary>
    /// InitializeSceneで使われている引数
    /// </summary>
    /// <param name="parameters"></param>
    void SetParameters(Dictionary<string ,object> parameters);
}
