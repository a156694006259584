/*
 * Serializable modifier pairing an Attr with additive and multiplicative amounts.
 */
using UnityEngine;

[System.Serializable]
public class AttrMod
{
    public float AddMod;
    public float MutiMod;
    public Attr Attr;
}
