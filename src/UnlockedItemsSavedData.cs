/*
 * Tracks which weapons, shields, skills and skins the player owns, with one list per kind of
 * UnlockedItem, keyed by string id. Each add method looks the id up first and appends only when it
 * is missing, so ids stay unique within a list. Upgrades change the stored level in place. Adding
 * a weapon, shield or skill posts gearBought, and an upgrade posts gearUpgraded, both through
 * NotificationCenter.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class UnlockedItem { 
    public string id;

    /// <summary>
    /// Holds only the id; UnlockedShield and UnlockedSkill add a level field.
    /// </summary>
    public UnlockedItem(string id) {
        this.id = id;
    }
}

[Serializable]
public class UnlockedItemsSavedData {
    /// <summary>
    /// The constructor creates all four lists empty, so lookups on a fresh object return null
    /// instead of throwing.
    /// </summary>
    public List<UnlockedWeapon> unlockedWeapons;
    public List<UnlockedShield> unlockedShields;
    public List<UnlockedSkill> unlockedSkills;
    public List<UnlockedSkin> unlockedSkins;

    public UnlockedItemsSavedData() {
        unlockedWeapons = new List<UnlockedWeapon>();
        unlockedShields = new List<UnlockedShield>();
        unlockedSkills = new List<UnlockedSkill>();
        unlockedSkins = new List<UnlockedSkin>();
    }

    public void addUnlockedWeapon(string id) {
        // A repeated add does nothing and posts nothing, so loading code can call this for an id
        // that may already be owned.
        if (getUnlockedWeapon(id) == null) {
            UnlockedWeapon unlockedWeapon = new UnlockedWeapon(id);
            unlockedWeapons.Add(unlockedWeapon);
            NotificationCenter.DefaultCenter.PostNotification(null, "gearBought");
        }
    }

    /// <summary>
    /// Sets the level directly rather than adding to it. An unknown id only writes a log line and
    /// posts nothing.
    /// </summary>
    public void updateUnlockedWeapon(string id, int level) {
        UnlockedWeapon unlockedWeapon = getUnlockedWeapon(id);
        if (unlockedWeapon != null) {
            unlockedWeapon.level = level;
            NotificationCenter.DefaultCenter.PostNotification(null, "gearUpgraded");
        }
        else {
            Debug.Log("ERROR: No existe el arma con id " + id + ". No se puede actualizar.");
        }
    }

    /// <summary>
    /// Linear search by exact, case-sensitive string equality that returns the first match, or null
    /// when there is none.
    /// </summary>
    public UnlockedWeapon getUnlockedWeapon(string id) {
        for (int i = 0; i < unlockedWeapons.Count; i++) {
            if (unlockedWeapons[i].id.Equals(id)) {
                return unlockedWeapons[i];
            }
        }
        return null;
    }

    public void addUnlockedShield(string id) {
        if (getUnlockedShield(id) == null) {
            UnlockedShield unlockedShield = new UnlockedShield(id);
            unlockedShields.Add(unlockedShield);
            NotificationCenter.DefaultCenter.PostNotification(null, "gearBought");
        }
    }

    public void updateUnlockedShield(string id, int level) {
        UnlockedShield unlockedShield = getUnlockedShield(id);
        if (unlockedShield != null) {
            unlockedShield.level = level;
            NotificationCenter.DefaultCenter.PostNotification(null, "gearUpgraded");
        }
        else {
            Debug.Log("ERROR: No existe el escudo con id " + id + ". No se puede actualizar.");
        }
    }

    public UnlockedShield getUnlockedShield(string id) {
        for (int i = 0; i < unlockedShields.Count; i++) {
            if (unlockedShields[i].id.Equals(id)) {
                return unlockedShields[i];
            }
        }
        return null;
    }

    public void addUnlockedSkill(string id) {
        if (getUnlockedSkill(id) == null) {
            UnlockedSkill unlockedSkill = new UnlockedSkill(id);
            unlockedSkills.Add(unlockedSkill);
            NotificationCenter.DefaultCenter.PostNotification(null, "gearBought");
        }
    }

    public void updateUnlockedSkill(string id, int level) {
        UnlockedSkill unlockedSkill = getUnlockedSkill(id);
        if (unlockedSkill != null) {
            unlockedSkill.level = level;
            NotificationCenter.DefaultCenter.PostNotification(null, "gearUpgraded");
        }
        else {
            Debug.Log("ERROR: No existe la skill con id " + id + ". No se puede actualizar.");
        }
    }

    public UnlockedSkill getUnlockedSkill(string id) {
        for (int i = 0; i < unlockedSkills.Count; i++) {
            if (unlockedSkills[i].id.Equals(id)) {
                return unlockedSkills[i];
            }
        }
        return null;
    }

    public void addUnlockedSkin(string id) {
        // Unlike the other add methods, a new skin posts no notification.
        if (getUnlockedSkin(id) == null) {
            UnlockedSkin unlockedSkin = new UnlockedSkin(id);
            unlockedSkins.Add(unlockedSkin);
        }
    }

    public UnlockedSkin getUnlockedSkin(string id) {
        for (int i = 0; i < unlockedSkins.Count; i++) {
            if (unlockedSkins[i].id.Equals(id)) {
                return unlockedSkins[i];
            }
        }
        return null;
    }
}

[Serializable]
public class UnlockedShield : UnlockedItem {
    public int level;

    /// <summary>
    /// New shields start at level 1 rather than 0.
    /// </summary>
    public UnlockedShield(string id) : base(id) {
        this.level = 1;
    }
}

[Serializable]
public class UnlockedSkill : UnlockedItem {
    public int level;

    /// <summary>
    /// New skills start at level 1, as shields do.
    /// </summary>
    public UnlockedSkill(string id) : base(id) {
        this.level = 1;
    }
}
