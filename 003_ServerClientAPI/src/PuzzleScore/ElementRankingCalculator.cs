/*
 * A Calculator whose element CanAggregate is true only for the element equal to
 * GlobalParamObject.SpecialRankingAttribution cast to ELEMENT; everything else is inherited.
 */
namespace PuzzleScore
{
 /// <summary>属性別のスコアの比率を表すClass</summary>
 class ElementRankingCalculator : Calculator
 {
  public ElementRankingCalculator()
  {
  }
  
  /// <summary>集計オブジェクトか確認する</summary>
  /// <returns>
  /// true：集計可 false：集計不可
  /// </returns>
  public override bool CanAggregate( ELEMENT element )
  {
   ELEMENT selectElement = (ELEMENT)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution;
   return selectElement == element;
  }
 }
}
