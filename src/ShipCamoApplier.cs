/*
 * Drives shader parameters on a vehicle's materials: camouflage texture, decals, damage values, a
 * damage zone mask and a highlight shader swap. GenerateMaterialList walks every MeshRenderer
 * below this object, plus any added through AddAditionalMesh, and caches their material instances
 * by object name and slot, keeping camo-capable ones in a second map. Setting Camouflage builds
 * that cache when it is empty and applies either decals or a camo texture. SetSize collects
 * DamageFirePoint transforms into bow, middle and stern sections, and SetDamage later spawns fire
 * prefabs on sections whose value falls below 0.35.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipCamoApplier : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and looked up on the first Highlight call.
    /// </summary>
    private static Shader draftShader = null;

    public const string WEAPON_SHADER_NAME = "Vehicle Multilayer";
    public const string WEAPON_LAYER = "Player";


    public const string _CAMO_TEX = "_CamoTex";
    public const string CAMO_TEX = "CAMO_TEX";
    public const string DECALS_TEX = "_DecalTex";
    public const string DAMAGE = "_Health";
    public const string CAMO_TEX_ON = "CAMO_TEX_ON";
    public const string DRAFT_SHADER = "BralaVik/Outline_ZTest";

    /// <summary>
    /// Values of the CAMO_TEX material property; disabled marks a material that is left out of
    /// camouflage.
    /// </summary>
    private enum CAMO_TEX_ENUM
    {
        off = 0, on = 1, disabled = 2
    }

    private CamoInventoryItem _camouflage;
    public GameObject eliteVisual;

    private Vector3 damagePaint;
    private Vector3 damageFire;
    /// <summary>
    /// Original shader per material key, saved by Highlight so it can be restored.
    /// </summary>
    private Dictionary<string, Shader> defaultShaders = new Dictionary<string, Shader>();

    /// <summary>
    /// Keys are object name plus material slot, such as Hull_1; objects that share a name and slot
    /// keep only the first material.
    /// </summary>
    private Dictionary<string, Material> Materials = new Dictionary<string, Material>();
    private Dictionary<string, Material> CamoMaterials = new Dictionary<string, Material>();
    /// <summary>
    /// Renderers added after the cache is first built are not picked up, because the cache is built
    /// only while it is empty.
    /// </summary>
    private MeshRenderer[] additionalMeshes = new MeshRenderer[0];
    private bool firstGenerate = true;

    public CamoInventoryItem Camouflage
    {
        get
        {
            return _camouflage;
        }
        set
        {
            // The material cache is built lazily on the first assignment.
            if (Materials.Count == 0) GenerateMaterialList();

            _camouflage = value;
            OnCamoInstalled(_camouflage);
        }
    }

    /// <summary>
    /// A camo with decals only sets decals and leaves camo textures untouched; a camo without
    /// decals sets or switches off the camo texture.
    /// </summary>
    private void OnCamoInstalled(CamoInventoryItem newCamo)
    {
        if (newCamo.Decals != null)
            SetDecals(newCamo);
        else
            SetCamouflage(newCamo);
    }

    private void GenerateMaterialList()
    {
        if (Materials == null)
            Materials = new Dictionary<string, Material>();

        if (CamoMaterials == null)
            CamoMaterials = new Dictionary<string, Material>();

        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        if (additionalMeshes.Length > 0)
            meshes = meshes.Concat(additionalMeshes).ToArray();

        foreach (MeshRenderer meshRenderer in meshes)
        {
            if (meshRenderer == null) continue;
            // Renderer.materials returns per-renderer material instances, so changes here do not
            // reach shared material assets.
            for (int i = 0; i < meshRenderer.materials.Length; i++)
            {
                Material mat = meshRenderer.materials[i];

                string nm = meshRenderer.gameObject.name + "_" + i;
                if (mat != null)
                {
                    // Materials whose CAMO_TEX is set to disabled never receive camouflage.
                    if (mat.HasProperty(CAMO_TEX) && mat.GetInt(CAMO_TEX) != (int)CAMO_TEX_ENUM.disabled && !CamoMaterials.ContainsKey(nm))
                    {
                        CamoMaterials.Add(nm, mat);
                    }

                    if (!Materials.ContainsKey(nm))
                    {
                        Materials.Add(nm, mat);
                    }
                }
            }
        }
    }

    public void Init()
    {
        if (Materials.Count == 0) GenerateMaterialList();
    }


    #region Requests
    private void SetCamouflage(CamoInventoryItem camo)
    {
        if (CamoMaterials == null) return;
        foreach (var mat in CamoMaterials)
        {
            if (mat.Value == null) continue;

            // size comes from SetSize and stays 0 until it is set.
            mat.Value.SetFloat("_ShipLength", size);
            if (camo.Texture != null)
            {
                mat.Value.SetInt(CAMO_TEX, (int)CAMO_TEX_ENUM.on);
                mat.Value.EnableKeyword(CAMO_TEX_ON);
                mat.Value.DisableKeyword("CAMO_TEX_OFF");
                mat.Value.SetTexture(_CAMO_TEX, camo.Texture);
            }
            else
            {
                mat.Value.SetInt(CAMO_TEX, (int)CAMO_TEX_ENUM.off);
                mat.Value.EnableKeyword("CAMO_TEX_OFF");
                mat.Value.DisableKeyword(CAMO_TEX_ON);
            }
        }
    }

    private void SetDecals(CamoInventoryItem camo)
    {
        if (Materials == null) return;

        foreach (var mat in Materials)
        {
            if (mat.Value == null) continue;

            if (camo.Decals != null)
                mat.Value.SetTexture(DECALS_TEX, camo.Decals);
            else
                mat.Value.SetTexture(DECALS_TEX, null);
        }
    }
    #endregion

    /// <summary>
    /// damageVars holds one value per section (x bow, y middle, z stern), used both by the shader
    /// and by the fire effects.
    /// </summary>
    public void SetDamage(Vector3 damageVars)
    {
        if (Materials == null) return;

        foreach (var mat in Materials)
        {
            if (mat.Value == null) continue;

            mat.Value.SetVector(DAMAGE, damageVars);
        }
        SetDamageFire(damageVars);
    }

    public class DamagePoint
    {
        public int section;
        public Transform pos;
        public GameObject spawned;

        public Material mat;
    }

    private List<DamagePoint> damageFirePoints = new List<DamagePoint>();

    private void SetDamageFire(Vector3 damageVars)
    {
        // Fire effects are skipped when Quality is 0.
        if (SingletonObject<Settings>.Instance.Quality == 0) return;

        var shipInventoryItem = GetComponent<ShipInventoryItem>();
        if (!shipInventoryItem)
            return;

        var shipEffect = shipInventoryItem.shipEffect;

        if (!shipEffect)
            return;

        var go = shipEffect.damageFirePrefab;

        if (!go)
            return;

        // Section i+1 reads component i. Example: damageVars.y = 0.2 spawns fire on middle points
        // and sets _DamagePower to 0.4. Values at or above 0.35 leave an existing fire and its
        // power unchanged.
        for (int i = 0; i < 3; i++)
        {
            foreach (var point in damageFirePoints)
            {
                if (damageVars[i] < 0.35 && point.section == (i + 1))
                {
                    if (point.spawned == null && go)
                    {
                        point.spawned = GameObject.Instantiate(go, point.pos);
                        MeshRenderer rend = point.spawned.GetComponentInChildren<MeshRenderer>(true);
                        point.mat = rend.material;
                    }

                    if (point.mat)
                        point.mat.SetFloat("_DamagePower", damageVars[i] * 2);
                }
            }
        }
    }

    /// <summary>
    /// Zeroes one mask channel by position along the ship: below 0.33 clears z, below 0.66 clears
    /// y, otherwise x. Example: 0.5 gives (1,0,1).
    /// </summary>
    public void SetDamageMask(float position)
    {
        foreach (var mat in Materials)
        {
            if (mat.Value == null) continue;

            Vector3 mask = new Vector3(1, 1, 1);
            if (position < 0.33f)
            {
                mask.z = 0;
            }
            else if (position < 0.66f)
            {
                mask.y = 0;
            }
            else
            {
                mask.x = 0;
            }
            mat.Value.SetVector("_DamageZone", mask);
        }
    }

    public int size { get; set; }

    public void SetSize(int size)
    {
        this.size = size;
        var all = GetComponentsInChildren<Transform>();
        foreach (var cur in all)
        {
            if (cur.tag == "DamageFirePoint")
            {
                var point = new DamagePoint();
                point.pos = cur;
                // Maps local z from -size/2..size/2 onto 0..1; size 100 and z 30 give 0.8, which
                // is section 1. Each call appends to damageFirePoints without clearing it.
                var relativePosition = (size / 2f + cur.localPosition.z) / size;

                if (relativePosition > 0.66)
                {
                    //три сектора: 1 - нос, 2 - центр 3 - задница
                    point.section = 1;
                }
                else if (relativePosition > 0.33)
                {
                    point.section = 2;
                }
                else
                {
                    point.section = 3;
                }

                damageFirePoints.Add(point);
            }
        }
    }

    #region Elite
    public bool IsElite()
    {
        return eliteVisual && eliteVisual.activeSelf;
    }

    /// <summary>
    /// With final set, a non-elite visual is destroyed, so later calls find eliteVisual null and do
    /// nothing.
    /// </summary>
    public void SetElite(bool isElite, bool final)
    {
        if (eliteVisual)
        {
            if (final)
            {
                if (isElite)
                    eliteVisual.SwitchActive(true);
                else
                    GameObject.Destroy(eliteVisual);
            }
            else
            {
                eliteVisual.SwitchActive(isElite);
            }
        }
    }
    #endregion

    public void Highlight(bool on)
    {
        // Shader.Find returns null when the path is not found; draftShader then stays null and the
        // lookup runs again on the next call.
        if (draftShader == null) draftShader = Shader.Find(DRAFT_SHADER);

        if (on)
        {
            foreach (var m in Materials)
            {
                // Each material's own shader is remembered once, so turning on twice keeps it.
                if (m.Value.shader != draftShader) defaultShaders[m.Key] = m.Value.shader;
                m.Value.shader = draftShader;
                m.Value.SetFloat("_BlinkSpeed", SingletonObject<ShopManager>.Instance.draftBlinkSpeed);
                m.Value.SetVector("_BlinkColor", SingletonObject<ShopManager>.Instance.draftColor);
            }
        }
        else
        {
            foreach (var m in Materials)
            {
                // Only materials with a saved shader are restored; defaultShaders is kept, and the
                // next highlight refreshes it.
                if (defaultShaders.TryGetValue(m.Key, out var shader)) m.Value.shader = shader;
            }
        }
    }

    public DamagePoint[] GetFirePoints()
    {
        return damageFirePoints.ToArray();
    }

    /// <summary>
    /// Appends the renderer of go; if go has no MeshRenderer, null is added, which
    /// GenerateMaterialList skips.
    /// </summary>
    public void AddAditionalMesh(GameObject go)
    {
        List<MeshRenderer> meshes = additionalMeshes.ToList();
        meshes.Add(go.GetComponent<MeshRenderer>());
        additionalMeshes = meshes.ToArray();
    }
}
