/*
 * JSON shape of a card reply, an IDs array read with LitJson.
 */
using System;
using LitJson;

[Serializable]
public class TreeIndex
{
    public int[] IDs;

    public static TreeIndex CreateFromJSON(string jsonString)
    {
        return JsonMapper.ToObject<TreeIndex>(jsonString);
    } 
}
