/*
 * Serializable save entry that pairs a sail uid with a symbol uid and two colours, using -1 to
 * mark an unset uid.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveSailSymbol
{
    public int sailUID;
    public int symbolUID;
    public Color color1;
    public Color color2;

    private bool isCreated;
    
    public SaveSailSymbol()
    {
        if (isCreated) return;
        
        sailUID = -1;
        symbolUID = -1;
        isCreated = true;
    }
    
    /// <summary>
    /// Copies every field from save, so a null save throws.
    /// </summary>
    public SaveSailSymbol(SaveSailSymbol save)
    {
        if (!isCreated)
        {
            sailUID = -1;
            symbolUID = -1;
            isCreated = true;
        }
        sailUID = save.sailUID;
        symbolUID = save.symbolUID;
        color1 = save.color1;
        color2 = save.color2;
    }
}
