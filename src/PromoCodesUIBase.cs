using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJson;
using UnityEngine;

/// <summary>
/// Base of a promo code window: checks an entered code against the issued codes, remembers the
/// used ones in ObscuredPrefs "promo_codes" (one string, codes separated by ';') and grants the
/// reward the subclass gives.
/// </summary>
public abstract class PromoCodesUIBase : MonoBehaviour
{
    public const string UsedCodesKey = "promo_codes";
    private const char Separator = ';';

    /// <summary>
    /// The issued codes: a TextAsset under Resources holding {"codes": [...]}.
    /// </summary>
    public string codesResource = "Misc/PromoCodes";
    public CurrencyCost defaultReward;

    /// <summary>
    /// The last code entered.
    /// </summary>
    protected string tmpCode;

    private List<string> issuedCodes;

    /// <summary>
    /// Accepts an issued code that has not been used yet; otherwise error tells why.
    /// </summary>
    protected virtual bool CheckGenerationCodes(string code, out string error)
    {
        if (!GetIssuedCodes().Contains(code))
        {
            error = "Wrong code";
            return false;
        }

        if (GetUsedCodes().Contains(code))
        {
            error = "Code already used";
            return false;
        }

        error = string.Empty;
        return true;
    }

    /// <summary>
    /// Marks the code as used, so it is refused the next time.
    /// </summary>
    protected void SaveCode(string code)
    {
        var used = GetUsedCodes();
        if (used.Contains(code))
            return;

        used.Add(code);
        ObscuredPrefs.SetString(UsedCodesKey, string.Join(Separator.ToString(), used.ToArray()));
    }

    public abstract void Reward();

    private List<string> GetUsedCodes()
    {
        return ObscuredPrefs.GetString(UsedCodesKey, string.Empty)
            .Split(new[] { Separator }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    private List<string> GetIssuedCodes()
    {
        if (issuedCodes == null)
        {
            issuedCodes = new List<string>();
            var asset = Resources.Load<TextAsset>(codesResource);
            var data = asset != null ? Json.Deserialize(asset.text) as Dictionary<string, object> : null;
            if (data != null && data.ContainsKey("codes"))
                issuedCodes.AddRange(((List<object>)data["codes"]).Select(c => c as string));
        }
        return issuedCodes;
    }
}
