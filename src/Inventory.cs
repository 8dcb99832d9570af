/*
 * Holds the player's guns in a list with a current selection, an ammo pool keyed by ammo type
 * name, and a ring of holster slots. Selection clamps any requested index into the list and calls
 * OnSelect only when the index changes; Scroll moves relative to the current index. When the
 * player picks up a gun already owned by name, its magazine goes into the pool and the gun is
 * hidden. Saving turns the ammo into parallel name and count arrays and each gun into its own JSON
 * string. Loading adds the saved ammo and respawns each gun through the owner's pick-up path.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Inventory : MonoBehaviour
{
    private const int MAXSelectables = 5;

    public int selectionIndex;

    /// <summary>
    /// Upper limit checked by PutInInventory.
    /// </summary>
    [SerializeField]
    private int MaxGuns = 99;

    [SerializeField]
    public List<Gun> Guns = new List<Gun>();

    [SerializeField]
    private Transform[] ref_Holsters;
    /// <summary>
    /// Next holster slot to use; wraps around ref_Holsters.
    /// </summary>
    private int holsterIdx;

    public Dictionary<string, int> AmmoByTypes = new Dictionary<string, int>();

    public Transform rGunPosition;

    public Gun Select(int _index)
    {
        if (Guns.Count == 0)
        {
            return null;
        }

        // Requests out of range are clamped, so Scroll never wraps: with 3 guns, Scroll(1) from
        // index 2 stays on 2 and Select(-1) gives 0.
        _index = Mathf.Clamp(_index, 0, Guns.Count - 1);

        // Selecting the current index again returns that gun without calling OnSelect.
        if (selectionIndex == _index)
        {
            selectionIndex = _index;
            return GetGun(selectionIndex);
        }

        Gun newGun = Guns[_index];

        // A null entry is still selected and returned, only without OnSelect.
        if (newGun)
        {
            newGun.OnSelect();
        }

        selectionIndex = _index;

        return newGun;
    }

    public Gun GetGunWithName(string _WeaponName)
    {

        foreach (var gun in Guns)
        {
            if (gun.GunName.Equals(_WeaponName))
            {
                return gun;
            }
        }

        return null;
    }

    /// <summary> returns -1 if not found </summary>
    public int GetWeaponINDEXWithName(string _WeaponName)
    {
        for (int i = 0; i < Guns.Count; i++)
        {
            if (Guns[i].GunName.Equals(_WeaponName))
            {
                return i;
            }
        }

        return -1;
    }

    public Gun GetGun(int Index)
    {
        return Guns[Index];
    }

    public int GetGunCount()
    {
        return Guns.Count;
    }

    public bool ExtractAmmoIfOwnedAlready(Gun gun, Gun selected, FirstPersonCharacter _player)
    {

        Gun found = null;

        // The selected gun is checked first, so a duplicate of it matches without searching the
        // list.
        if (selected != null && selected.GunName == gun.GunName)
        {
            found = selected;
        }
        else
        {
            found = GetGunWithName(gun.GunName);
        }

        if (found != null)
        {
            // The magazine of the gun being picked up goes into the pool; for example, 12 rounds
            // of an owned type add 12 to that count.
            AddAmmo(gun.bulletsInMagazine, gun.AmmoType);
            gun.bulletsInMagazine = 0;
            gun.gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    public bool PutInInventory(Gun gun)
    {
        if (gun == null || Guns.Count >= MaxGuns)
        {
            return false;
        }

        Guns.Add(gun);

        return true;
    }

    public void RemoveFromInventory(Gun gun)
    {
        Guns.Remove(gun);
    }

    //Cycle
    public bool PutInHolster(Gun gun)
    {
        // The current slot is used before advancing, so with 3 holsters guns go to slots 0, 1, 2,
        // 0. An empty ref_Holsters throws here.
        Transform holster = ref_Holsters[holsterIdx];

        holsterIdx++;
        holsterIdx %= ref_Holsters.Length;

        gun.OnHolster();
        gun.transform.SetParent(holster);
        gun.transform.SetPositionAndRotation(holster.position, holster.rotation);

        return true;
    }

    public int GetAmmoCount(string ammoType)
    {
        if (AmmoByTypes.ContainsKey(ammoType))
        {
            return AmmoByTypes[ammoType];
        }

        return 0;
    }


    //returns the amount used
    public int UseAmmo(int amount, string ammoType)
    {
        if (AmmoByTypes.ContainsKey(ammoType))
        {
            // Hands out at most what is held and never less than zero: asking for 30 when 12 are
            // held takes 12 and leaves 0.
            int amt = Mathf.Clamp(amount, 0, AmmoByTypes[ammoType]);
            AmmoByTypes[ammoType] -= amt;

            return  amt;
        }

        return 0;
    }

    public void AddAmmo(int amount, string ammotype)
    {
        // Creates the entry on first use and otherwise adds to it.
        if (!AmmoByTypes.ContainsKey(ammotype))
        {
            AmmoByTypes.Add(ammotype, amount);
        }
        else
        {
            AmmoByTypes[ammotype] += amount;
        }
    }

    public Gun Scroll(int dir)
    {
        return Select(selectionIndex + dir);
    }

    [System.Serializable]
    private struct InventorySaveData
    {
        public string [] AmmoTypeNames;
        public int[] AmmoTypeCounts;
        public int selectionIndex;
        public List<string> Items;

        public InventorySaveData(Dictionary<string, int> _AmmoByTypes, int _selectionIdx, List<Gun> _guns)
        {
            // Keys and Values of the same unmodified Dictionary enumerate in matching order, so
            // index i in both arrays describes one ammo type.
            AmmoTypeNames = new string[_AmmoByTypes.Count];
            AmmoTypeCounts = new int[AmmoTypeNames.Length];
            var i = 0;
            foreach (var item in _AmmoByTypes.Keys)
            {
                AmmoTypeNames[i] = item;
                i++;
            }
            i = 0;
            foreach (var item in _AmmoByTypes.Values)
            {
                AmmoTypeCounts[i] = item;
                i++;
            }

            selectionIndex = _selectionIdx;

            Items = new List<string>();
            foreach (var gun in _guns)
            {
                Items.Add(gun.Serialize());
            }
        }
    }

    public string Serialize()
    {
        return JsonUtility.ToJson(new InventorySaveData(AmmoByTypes, selectionIndex, Guns));
    }

    public void Deserialize(string SaveDataSerialized, FirstPersonCharacter Parent)
    {
        InventorySaveData saveData = JsonUtility.FromJson<InventorySaveData>(SaveDataSerialized);
        // Saved counts are added to any ammo already held; they do not replace it.
        for (int i = 0; i < saveData.AmmoTypeNames.Length; i++)
        {
            AddAmmo(saveData.AmmoTypeCounts[i], saveData.AmmoTypeNames[i]);
        }

        selectionIndex = saveData.selectionIndex;

        foreach (var item in saveData.Items)
        {
            var g = SaveManager.SpawnSavedObject(item);
            // The error is only logged, and PickUp still receives whatever GetComponent returned.
            if (g.GetComponent<PickUpable>() == null)
            {
                Debug.LogError("Inventory Item is not a Gun: " + g);
            }

            Parent.PickUp(g.GetComponent<PickUpable>(), false, 0f);
        }
    }
}
