/*
 * Records, per turn, the two block type values shown, the two placement indices and whether the
 * wastebasket was used. ConvertInfo flattens a list of these records into one delimited string.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class TurnInfo
{
    public int[] shownBlockType;
    public int[] placeBlockIndex;
    public bool isUseWastebasket;

    public TurnInfo()
    {
        shownBlockType = new int[2];
        // Placement indices start at -1, and shown types at 0.
        placeBlockIndex = new int[2] { -1, -1 };
        isUseWastebasket = false;
    }

    /// <summary>
    /// Each turn becomes "type0,type1,index0,index1,w", with w 1 or 0, and turns are joined by "|".
    /// A single default turn gives "0,0,-1,-1,0". An empty list gives an empty string.
    /// </summary>
    public static string ConvertInfo(List<TurnInfo> turnInfo)
    {
        StringBuilder infoStrBuild = new StringBuilder();

        for (int i = 0; i < turnInfo.Count; i++)
        {
            infoStrBuild.Append(turnInfo[i].shownBlockType[0]);
            infoStrBuild.Append(",");
            infoStrBuild.Append(turnInfo[i].shownBlockType[1]);
            infoStrBuild.Append(",");
            infoStrBuild.Append(turnInfo[i].placeBlockIndex[0]);
            infoStrBuild.Append(",");
            infoStrBuild.Append(turnInfo[i].placeBlockIndex[1]);
            infoStrBuild.Append(",");
            if (turnInfo[i].isUseWastebasket)
                infoStrBuild.Append(1);
            else
                infoStrBuild.Append(0);

            if (i != turnInfo.Count - 1)
                infoStrBuild.Append("|");
        }

        return infoStrBuild.ToString();
    }
}
