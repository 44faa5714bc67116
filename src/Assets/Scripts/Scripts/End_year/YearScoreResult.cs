/*
 * Holds one year's scoring inputs and results as plain fields, which the end-of-year panel
 * displays.
 */
using UnityEngine;

public class YearScoreResult
{
    public int Year;

    public int GoldPaid;
    public int TotalBuilt;
    public int DiversityCount;
    public int ActiveCount;
    public float Efficiency;
    public float DiversityFactor;
    public float EfficiencyFactor;
    public int MaxChainLevel;
    public float ChainFactor;
    public int YearScore;

}
