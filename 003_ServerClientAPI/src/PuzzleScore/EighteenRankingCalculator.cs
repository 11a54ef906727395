/*
 * A Calculator whose parameterless CanAggregate is true only while GameFieldGoddessManager reports
 * a goddess present; all calculations are inherited.
 */
namespace PuzzleScore
{
 public class EighteenRankingCalculator : Calculator
 {
  public EighteenRankingCalculator()
  {
  }
  
  /// <summary>集計オブジェクトか確認する</summary>
  /// <returns>
  /// true：集計可 false：集計不可
  /// </returns>
  public override bool CanAggregate()
  {
   if( SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.goddessExist )
   {
    return true;
   }
   
   return false;
  }
 }
}
