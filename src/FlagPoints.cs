/*
 * Places flag and signal models on child transforms tagged FlagMountPoint or SignalMountPoint.
 * Init collects those transforms into two Point lists and hides their marker meshes. SpawnFlags
 * and SwitchFlag then instantiate item prefabs as children of those points and record which item
 * each point holds. A flag item is copied onto every flag point, while a signal takes a single
 * point. SwitchFlag tracks a preview in lastSignalPoint: a signal placed with hasItem false is
 * shown until a later call clears it or makes it owned. Start and SpawnFlags run Init first if it
 * has not run yet.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlagPoints : MonoBehaviour
{
    /// <summary>
    /// Per-mount record: the mount object, the item shown on it, whether that item is owned
    /// (hasItem) rather than a preview, and the instantiated model.
    /// </summary>
    private class Point
    {
        public GameObject go;
        public FlagInventoryItem flag;
        public bool hasItem;

        public GameObject spawned;

        /// <summary>
        /// Removes the model and marks the point as holding no item, so it counts as free again.
        /// </summary>
        public void Clear()
        {
            Destroy(spawned);                    
            hasItem = false;
            flag = null;
        }
    }
    /// <summary>
    /// Point currently showing a signal preview placed with hasItem false; null when there is none.
    /// </summary>
    private Point lastSignalPoint;


    private List<Point> flagFilledPoints = new List<Point>();

    private List<Point> signalFilledPoints = new List<Point>();
    /// <summary>
    /// Guards Init so that Start and SpawnFlags do not add the same mount points a second time.
    /// </summary>
    private bool inited;

    private void Start()
    {
        if (!inited)
            Init();
    }

    public void Init()
    {
        // GetComponentsInChildren also returns this object's own Transform, so a tagged root would
        // become a point as well.
        var all = GetComponentsInChildren<Transform>();
        foreach (var cur in all)
        {
            if (cur.tag == "FlagMountPoint")
            {
                var point = new Point();
                point.go = cur.gameObject;
                flagFilledPoints.Add(point);

                MeshRenderer renderer = cur.GetComponent<MeshRenderer>();
                if (renderer != null)
                    renderer.enabled = false;
            }
        }

        // Signal points keep hierarchy order; SwitchFlag and SpawnFlags take the first suitable
        // one in this order.
        foreach (var cur in all)
        {
            if (cur.tag == "SignalMountPoint")
            {
                var point = new Point();
                point.go = cur.gameObject;
                signalFilledPoints.Add(point);

                MeshRenderer renderer = cur.GetComponent<MeshRenderer>();
                if (renderer != null)
                    renderer.enabled = false;
            }
        }
        inited = true;
    }

    /// <summary>
    /// Shows the given item on its mounts and returns the transform it sits on, or null. The
    /// hasItem argument only matters for signals, where it separates an owned item from a preview.
    /// </summary>
    public Transform SwitchFlag(FlagInventoryItem flag, bool hasItem)
    {
        if (flag.itemType == ItemTypeEnum.Flag)
        {
            // A flag item with no prefab removes every flag model and returns the last flag point;
            // Last throws if there are no flag points.
            if (flag.flagGO == null)
            {
                foreach (var cur in flagFilledPoints)
                {
                    Destroy(cur.spawned);                    
                    cur.flag = null;
                }

                return flagFilledPoints.Last().go.transform;
            }

            // If this flag is already on a point, that point is returned without spawning
            // anything.
            var free = flagFilledPoints.FirstOrDefault(x => x.flag != null && x.flag == flag);

            if (free == null)
            {
                // Otherwise every flag point gets a new copy of the prefab, and free ends up as
                // the last point. With no flag points free stays null, and null is returned.
                foreach (var cur in flagFilledPoints)
                {
                    Destroy(cur.spawned);
                    cur.spawned = GameObject.Instantiate(flag.flagGO, cur.go.transform);
                    cur.flag = flag;

                    free = cur;
                }
            }

            return free != null ? free.go.transform : null;
        }
        else if (flag.itemType == ItemTypeEnum.Signal)
        {
            // A signal with no prefab only clears the current preview; owned signals stay in
            // place.
            if (flag.flagGO == null)
            {
                if (lastSignalPoint != null)
                {
                    Destroy(lastSignalPoint.spawned);                    
                    lastSignalPoint.flag = null;
                }

                return null;
            }

            var exist = signalFilledPoints.FirstOrDefault(x => x.flag != null && x.flag == flag);

            if (exist != null)
            {
                // A preview becoming owned keeps the model already in place and releases the
                // preview marker. If the signal is a preview and hasItem is false, neither branch
                // runs and the method returns null.
                if (!exist.hasItem && hasItem)
                {
                    exist.hasItem = true;
                    if (lastSignalPoint == exist)
                        lastSignalPoint = null;
                    return exist.go.transform;
                }

                // Already owned: an outstanding preview is cleared and this point is returned.
                if (exist.hasItem)
                {
                    if (lastSignalPoint != null)
                    {
                        lastSignalPoint.Clear();
                        lastSignalPoint = null;
                    }
                    return exist.go.transform;
                }
            }
            else
            {
                // A new signal takes the first point without an owned item; a point showing a
                // preview counts as free, so its model is replaced. With every point owned, null
                // is returned.
                var free = signalFilledPoints.FirstOrDefault(x => !x.hasItem);

                if (free != null)
                {
                    if (free.spawned != null)
                        Destroy(free.spawned);

                    free.spawned = GameObject.Instantiate(flag.flagGO, free.go.transform);
                    free.flag = flag;
                    free.hasItem = hasItem;

                    // An unowned signal is remembered as the preview so a later call can clear it;
                    // an owned one on the preview's point ends the preview.
                    if (!hasItem)
                        lastSignalPoint = free;
                    else if (lastSignalPoint == free)
                        lastSignalPoint = null;

                    return free.go.transform;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Places owned items from an inventory array. Null entries are skipped through Unity's
    /// object-to-bool check.
    /// </summary>
    public void SpawnFlags(FlagInventoryItem[] flags)
    {
        if (!inited)
            Init();

        foreach (var cur in flags)
        {
            if (cur)
            {
                if (cur.itemType == ItemTypeEnum.Flag)
                {
                    // Every empty flag point receives this flag, so the first flag in the array
                    // fills all flag points and later flags find none empty.
                    foreach (var p in flagFilledPoints)
                    {
                        if (p.spawned == null)
                        {
                            p.spawned = GameObject.Instantiate(cur.flagGO, p.go.transform);
                            p.flag = cur;
                            p.hasItem = true;
                        }
                    }
                }
                else if (cur.itemType == ItemTypeEnum.Signal)
                {
                    // Each signal takes the next point without a model; extra signals only log an
                    // error.
                    var p = signalFilledPoints.FirstOrDefault(x => x.spawned == null);
                    if (p == null)
                        Debug.LogError("No signal points");
                    else
                    {
                        p.spawned = GameObject.Instantiate(cur.flagGO, p.go.transform);
                        p.flag = cur;
                        p.hasItem = true;
                    }
                }
            }
        }
    }
}
