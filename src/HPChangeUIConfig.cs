/*
 * Holds inspector-editable settings for HP change text: font sizes, symbol colours and text
 * colours, all as six-digit hex RGB strings. TextColors rebuilds a lookup from HPChangeValueType
 * to text colour on each read, drawing only from colorCodeText. FontSize and SymbolColorCode are
 * kept alongside but are not read by the code here.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HPChangeUIConfig
{
    /// <summary>
    /// With the defaults, crit and special attack text are 1.5 times normal size (90 against 60).
    /// </summary>
    [System.Serializable]
    public class FontSize
    {
        public int normal = 60;
        public int crit = 90;
        public int specialAtk = 90;
        public int small = 40;
    }

    /// <summary>
    /// Every symbol colour defaults to white until set in the inspector.
    /// </summary>
    [System.Serializable]
    public class SymbolColorCode
    {
        public string immune = "FFFFFF";
        public string absorb = "FFFFFF";
        public string crit = "FFFFFF";
        public string block = "FFFFFF";
        public string breakAttack = "FFFFFF";
        public string backAttack = "FFFFFF";
        public string breakTP = "FFFFFF";

        public string hitBlood = "FFFFFF";
        public string recSPOnKill = "FFFFFF";
        public string recHPOnDam = "FFFFFF";
        public string recHPOnBlo = "FFFFFF";
        public string recSPOnDam = "FFFFFF";
        public string recSPOnBlo = "FFFFFF";

        public string recSPCommon = "FFFFFF";
        public string recTPCommon = "FFFFFF";
        public string damSPCommon = "FFFFFF";

        public string restrain = "FFFFFF";
    }

    [System.Serializable]
    public class TextColorCode
    {
        /// <summary>
        /// This field, spelled as it stands, backs the None entry in Cache.
        /// </summary>
        public string defualt = "FFFFFF";
        public string treat = "00FF00";

        public string playerDamage = "FF0000";

        public string playerAttack = "FFFFFF";
        public string playerCrit = "FFFF00";

        public string petAttack = "FFA500";

        public string playerBreakAttack = "FFFF00";
        public string playerBackAttack = "FFFF00";

        public string playerSP = "0099DD";
        public string playerTP = "FF44FF";

        public string immune = "0000FF";
        public string absorb = "F0F0F0";
        public string block = "A5A5A5";

        public string restrain = "FF7500";
    }

    public FontSize fontSize;
    public SymbolColorCode colorCodeSymbol;
    public TextColorCode colorCodeText;

    /// <summary>
    /// It is public and readable directly, but it stays empty until Cache runs. TextColors is the
    /// accessor that always returns a filled map.
    /// </summary>
    public Dictionary<HPChangeValueType, string> textColors = new Dictionary<HPChangeValueType, string>();

    /// <summary>
    /// Calls Cache on every read, so edits to colorCodeText show up on the next access, at the cost
    /// of ten dictionary writes each time.
    /// </summary>
    public Dictionary<HPChangeValueType, string> TextColors
    {
        get
        {
            Cache();
            return textColors;
        }
    }

    /// <summary>
    /// Indexer assignment overwrites existing keys, so repeated calls neither throw nor grow the
    /// map. Only ten types get entries, and the immune, absorb, block and restrain text colours are
    /// never placed in it. It needs colorCodeText to be assigned.
    /// </summary>
    public void Cache()
    {
        textColors[HPChangeValueType.None] = colorCodeText.defualt;
        textColors[HPChangeValueType.Treat] = colorCodeText.treat;
        textColors[HPChangeValueType.PlayerDamage] = colorCodeText.playerDamage;
        textColors[HPChangeValueType.PlayerAttack] = colorCodeText.playerAttack;
        textColors[HPChangeValueType.PlayerCrit] = colorCodeText.playerCrit;
        textColors[HPChangeValueType.PetAttack] = colorCodeText.petAttack;
        textColors[HPChangeValueType.PlayerBreakAttack] = colorCodeText.playerBreakAttack;
        textColors[HPChangeValueType.PlayerBackAttack] = colorCodeText.playerBackAttack;
        textColors[HPChangeValueType.PlayerSP] = colorCodeText.playerSP;
        textColors[HPChangeValueType.PlayerTP] = colorCodeText.playerTP;
    }
}
