/*
 * Serializable sail symbol data, where each symbol has a texture and two optionally used default
 * colours, grouped into packs under an eSpecial type.
 */
using System;
using UnityEngine;

[Serializable]
public class SailSymbol
{
    public             Texture        texture;
    public             bool           haveColor1    = true;
    public             Color          defaultColor1;
    public             bool           haveColor2    = true;
    public             Color          defaultColor2;
    /// <summary>
    /// pack and uid are not serialized, so they must be set at runtime.
    /// </summary>
    [NonSerialized] [HideInInspector] public SailSymbolsPack pack;
    [NonSerialized] [HideInInspector] public int           uid;
}

[Serializable]
public class SailSymbolsPack
{
    public eSpecial     type = eSpecial.sailSymbolsFree;
    public SailSymbol[] symbols;
}
