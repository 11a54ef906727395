public enum ATTACK_TYPE
{
    /// <summary>
    /// The one-letter Alias is a short code for each attack kind. UNKNOWN is -1, so NORMAL takes
    /// the value 0.
    /// </summary>
    [Alias("U")] UNKNOWN = -1,
    [Alias("N")] NORMAL,    //공격
    [Alias("S")] SKILL,     //스킬
    [Alias("G")] GODDESS,   //여신
    [Alias("H")] HEAL,      //회복
}
