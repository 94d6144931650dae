/*
 * Saves and restores the promo_codes preference as JSON for the save system. GetDataInJson reads
 * it from ObscuredPrefs and LoadDataFromJson writes it back, so a stored "ABC" travels as
 * {"promo_codes":"ABC"}. GetData and LoadData are empty virtual hooks for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJson;
using CodeStage.AntiCheat.ObscuredTypes;

public class AdditionalSerizableObjectsExample : MonoBehaviour, ISerializableObjectJson
{
    //Additional serializable variables
    protected Dictionary<string, object> jsonDataDict;

    #region Json
    //Implement json serialization if you need
    public virtual string GetDataInJson()
    {
        // A new dictionary is built on each call, so jsonDataDict holds only the most recently
        // built or parsed data.
        jsonDataDict = new Dictionary<string, object>();
        jsonDataDict.Add("promo_codes", ObscuredPrefs.GetString("promo_codes", string.Empty));

        return Json.Serialize(jsonDataDict);
    }

    public virtual void LoadDataFromJson(string jsonData)
    {
        if (!string.IsNullOrEmpty(jsonData))
        {
            jsonDataDict = Json.Deserialize(jsonData) as Dictionary<string, object>;

            // Without the key, the stored promo codes keep their current value.
            if (jsonDataDict.ContainsKey("promo_codes"))
                ObscuredPrefs.SetString("promo_codes", jsonDataDict["promo_codes"] as string);
        }
    }
    #endregion

    //Implement this if you have additional serializble componetns
    #region Overrided
    public virtual object GetData()
    {
        return null;
    }

    public virtual void LoadData(object list)
    {
    }
    #endregion
}
