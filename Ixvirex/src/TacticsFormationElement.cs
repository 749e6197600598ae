/*
 * Serializable data record for a tactics formation: index, position array, four stat bonuses, and
 * two groups each holding BreakArmy, Offer, OfferMath and OfferVariable values.
 */
using System;

[Serializable]
public class TacticsFormationElement : Element
{
	public int Index;
    public int[] FormationPosition;
    public int HpPlus;
    public int AtkPlus;
    public int DefPlus;
    public int SpdPlus;
    public string BreakArmy1;
    public string Offer1;
    public string OfferMath1;
    public float OfferVariable1;
    public string BreakArmy2;
    public string Offer2;
    public string OfferMath2;
    public float OfferVariable2;

    public TacticsFormationElement()
    {
    }
}
