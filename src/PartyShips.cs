/*
 * Serializable holder for an array of Ship objects.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class PartyShips
{
    public Ship[]  arr;

    public PartyShips()
    {

    }
}
