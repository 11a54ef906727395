/*
 * Compares over-dive skill timings by enum equality and hashes each as its integer value.
 */
using System.Collections.Generic;

public class OverDiveSkillTimingComparer : IEqualityComparer<OverDiveSkillTiming>{
    public bool Equals(OverDiveSkillTiming x, OverDiveSkillTiming y)
    {
        return x == y;
    }

    public int GetHashCode(OverDiveSkillTiming obj)
    {
        return (int)obj;
    }
}
